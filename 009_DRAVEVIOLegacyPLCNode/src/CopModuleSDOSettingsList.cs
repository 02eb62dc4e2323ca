/*
 * Keeps SDO settings per module id, each entry holding an id, an SDO index and a bit length. Add
 * refuses an id that is already stored, so each id appears at most once. The lookups scan the list
 * in insertion order and return -1 when the id is absent. The position indexer and the enumerator
 * expose the entries in that same order.
 */
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.LegacyPLCNode
{
    class CopModuleSDOSettingsList : IEnumerable
    {
        /// <summary>
        /// Immutable entry: its values are fixed by the constructor and have no setters.
        /// </summary>
        internal class CopModuleSDOSettings
        {
            int _nId;
            int _nSDOIndex;
            int _nBitLength;

            internal CopModuleSDOSettings(int nId,int nSDOIndex,int nBitSize)
            {
                _nId = nId;
                _nSDOIndex = nSDOIndex;
                _nBitLength = nBitSize;
            }

            internal int Id
            {
                get
                {
                    return _nId;
                }
            }

            internal int SDOIndex
            {
                get
                {
                    return _nSDOIndex;
                }
            }

            internal int BitLength
            {
                get
                {
                    return _nBitLength;
                }
            }

        }

        List<CopModuleSDOSettings> _copSettingsList = new List<CopModuleSDOSettings>();

        internal void Clear()
        {
            _copSettingsList.Clear();
        }

        /// <summary>
        /// Linear scan over all entries, so its cost grows with the number of modules.
        /// </summary>
        internal bool Contains(int nId)
        {
            foreach (CopModuleSDOSettings settings in _copSettingsList)
            {
                if (settings.Id == nId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false and leaves the list unchanged on a duplicate id, so the first settings
        /// stored for an id win.
        /// </summary>
        internal bool Add(int nId, int nSDOIndex, int nBitSize)
        {
            if (Contains(nId))
                return false;

            _copSettingsList.Add(new CopModuleSDOSettings(nId, nSDOIndex, nBitSize));
            return true;
        }

        /// <summary>
        /// -1 can only mean "no entry for this id", because a stored entry always returns its own
        /// index.
        /// </summary>
        internal int SDOIindex(int nId)
        {
            foreach (CopModuleSDOSettings module in _copSettingsList)
            {
                if (nId == module.Id)
                    return module.SDOIndex;
            }
            return -1;
        }

        internal int BitSize(int nId)
        {
            foreach (CopModuleSDOSettings module in _copSettingsList)
            {
                if (nId == module.Id)
                    return module.BitLength;
            }
            return -1;
        }

        /// <summary>
        /// Indexes by list position, not by module id; out-of-range positions throw as List does.
        /// </summary>
        public CopModuleSDOSettings this[int index]
        {
            get
            {
                return _copSettingsList[index];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _copSettingsList.GetEnumerator();
        }
    }
}
