/*
 * List of CanModuleWrapper objects backed by a private List. It implements IList so callers can
 * treat it as an ordinary collection. It adds a lookup and a removal by the device object Guid
 * that each wrapper carries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class CanModuleWrapperList : IList<CanModuleWrapper>
    {
        internal bool ContainsModule(Guid deviceObjectGuid)
        {
            // Guid.Empty is rejected with ArgumentException rather than matched, since wrappers
            // built from a device object without a Guid report that value.
            if (deviceObjectGuid == Guid.Empty)
                throw new ArgumentException("deviceObjectGuid");

            foreach (CanModuleWrapper wrapper in _list)
            {
                if (wrapper.DeviceObjectGuid == deviceObjectGuid)
                    return true;
            }
            return false;
        }

        #region IList<CanModulWrapper> Members

        public int IndexOf(CanModuleWrapper item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, CanModuleWrapper item)
        {
            _list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public CanModuleWrapper this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                // Null is refused, and assigning the instance already at the index does nothing.
                // Otherwise the old item is removed and the new one inserted at the same position,
                // so Count is unchanged.
                if (value == null)
                    throw new ArgumentNullException();

                if (_list[index] == value)
                    return;

                this.RemoveAt(index);
                this.Insert(index, value);
            }
        }

        #endregion

        #region ICollection<CanModulWrapper> Members

        public void Add(CanModuleWrapper item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(CanModuleWrapper item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(CanModuleWrapper[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            // Always writable: Add, Insert and Remove go straight to the inner list without any
            // duplicate or null checks.
            get { return false; }
        }

        public bool Remove(CanModuleWrapper item)
        {
            return _list.Remove(item);
        }

        #endregion

        #region IEnumerable<CanModulWrapper> Members

        public IEnumerator<CanModuleWrapper> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Removes only the first wrapper whose Guid matches. When none matches, Remove(null) runs,
        /// which returns false as long as no null entry was added.
        /// </summary>
        internal bool RemoveModule(Guid moduleGuid)
        {
            CanModuleWrapper removeModule = null;
            foreach (CanModuleWrapper module in _list)
            {
                if (module.DeviceObjectGuid.Equals(moduleGuid))
                {
                    removeModule = module;
                    break;
                }
            }
            return Remove(removeModule);
        }

        private List<CanModuleWrapper> _list = new List<CanModuleWrapper>();

    }
}
