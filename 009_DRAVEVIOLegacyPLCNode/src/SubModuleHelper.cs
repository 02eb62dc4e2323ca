using System;
using System.Collections;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using static _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.Core;

namespace DRAVEVIO.LegacyPLCNode
{
    public class SubModuleHelper
    {
        ArrayList _subModules;     /// current all children of a device branch stored in arraylist _subModules
                             /// arraylist has class RemoteModules as list items

        private class Comparer : IComparer
        {
            /// <summary>
            /// Orders modules by ascending module number, taken from the meta object index.
            /// </summary>
            public int Compare(object x, object y)
            {
                RemoteModules vx = (RemoteModules)x;
                RemoteModules vy = (RemoteModules)y;
                if (vx.uiModuleNumber == vy.uiModuleNumber)
                    return 0;
                else if (vx.uiModuleNumber < vy.uiModuleNumber)
                    return -1;
                else
                    return 1;
            }
        }


        /// <summary>
        /// get the count of the submodules = devices
        /// </summary>
        public int GetSubModuleCount
        {
            get
            {
                if (_subModules != null)
                {
                    return _subModules.Count;
                }
                else
                    return 0;

            }
        }

        /// <summary>
        /// return one submodule stored in RemoteModules class
        /// </summary>
        /// <param name="iIndex"> index of the submodule</param>
        /// <returns> instance of the RemoteModules class</returns>
        public RemoteModules GetSubModule(int iIndex)
        {
            return _subModules[iIndex] as RemoteModules;
        }


        /// <summary>
        /// load submodules from the device container for the resource container
        /// must be called after the load function
        /// </summary>
        /// <param name="device"></param>
        public void LoadSubModules(IDeviceObject device)
        {
            /// meta object from the container, children can be get with the SubObjectGuids list
            IMetaObject metaObject = device.MetaObject;
            if (metaObject == null)
                return;

            // The children are read again on every call, so renamed, replaced or moved children
            // are never served from an old list.
            _subModules = new ArrayList();

                for (int i = 0; i < metaObject.SubObjectGuids.Length; i++)
                {
                        /// instance of the class RemoteModules where informations will be stored
                        RemoteModules module = new RemoteModules();

                        /// every child will be read from the container and device characteristics will be stored in class vars
                        IMetaObject m = ObjectMgr.GetObjectToRead(metaObject.ProjectHandle, metaObject.SubObjectGuids[i]);
                        // Every child is cast to a device object. A child that is not a device
                        // throws InvalidCastException.
                        IDeviceObject dev = (IDeviceObject)m.Object;
                        module.stModuleName = dev.DeviceInfo.Name;             /// info from template file
                        module.stModuleVendor = dev.DeviceInfo.Vendor;
                        // The module is newly created, so this is always its default plus one, and
                        // does not count across modules.
                        module.uiModuleID++;
                        module.uiModuleNumber = (UInt32)m.Index;		/// to be sorted by the module number
                        module.stConfigName = m.Name;              /// device name in configuration
                        module.iProjectHandle = metaObject.ProjectHandle;
                        module.guidObject = metaObject.SubObjectGuids[i];
                        _subModules.Add(module);
                }
            // ArrayList.Sort is unstable, so modules with equal numbers may end up in any order.
            _subModules.Sort(new Comparer());
        }
    }
}
