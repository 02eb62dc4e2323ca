using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core;

namespace DRAVEVIO.ProfinetScan
{
    /// <summary>
    /// Holds one coupler's GUID and the GUIDs of its slave devices in the primary project.
    /// </summary>
    class Coupler
    {
        /// <summary>
        /// list of slave guids
        /// </summary>
        List<Guid> slaveDevices = new List<Guid>();
        public List<Guid> SlaveDevices
        {
            get { return slaveDevices; }
            set { slaveDevices = value; }
        }
        private bool pingable;
        public bool Pingable
        {
            get { return pingable; }
            set { pingable = value; }
        }
        private Guid couplerGuid;
        public Guid CouplerGuid
        {
            get { return couplerGuid; }
            set { couplerGuid = value; }
        }

        /// <summary>
        /// reads all slave device guids and store them in SlaveDeviceGuids
        /// </summary>
        internal void SetSlaveDevices(int slaveDeviceLevel)
        {
            //only if slavedevices are re4quested
            if (slaveDeviceLevel <= 0)
            {
                // Zero or negative levels leave SlaveDevices unchanged.
                return;
            }

            //bus controller must be the first slave device
            int projectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            // Level 1 reads the coupler itself, so its direct children become the slave devices.
            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, CouplerGuid);

            //descent to requested slave device level
            for (int slaveDeviceLevelCounter = 1; slaveDeviceLevelCounter < slaveDeviceLevel; slaveDeviceLevelCounter++)
            {
                // Each pass descends only into the first child; if a level has no children or its
                // first GUID is empty, meta stays put and later passes repeat the same check.
                if (meta != null && meta.SubObjectGuids.Length > 0)
                {
                    Guid newStartingPointGuid = meta.SubObjectGuids[0];
                    if (newStartingPointGuid != Guid.Empty)
                    {
                        meta = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, newStartingPointGuid);
                    }
                }
            }

            //fetch all guids of slave drives on next slave device level
            if (meta != null)
            {
                // Children that cannot be read are skipped, so SlaveDevices may hold fewer GUIDs
                // than SubObjectGuids; repeated calls append without clearing.
                foreach (Guid guid in meta.SubObjectGuids)
                {
                    IMetaObject slaveDriveMeta = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid);
                    if (slaveDriveMeta != null)
                    {
                        SlaveDevices.Add(guid);
                    }
                }
            }
        }
    }
}
