/*
 * Collects numeric device, connector and parameter ids, EtherCAT and PROFINET category ids and
 * positions, and status colors. It also has two helpers that map a device to a depth in the
 * project tree. GetSlaveDeviceLevel maps three communication module device ids to level 2.
 * GetMasterCouplerIndexForSlave climbs from a PROFIBUS or CANopen slave device to the object two
 * levels up and returns its index.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Objects;
using static _3S.CoDeSys.Core.SystemInstances;
using System.Drawing;

namespace GarteDor
{
    public class OnlineDiagnosticConstants
    {
        public const int PlcDeviceId = 0x00001000;
        public const int CouplerDeviceId = 0x0000012C;

        // CAA Device IDs
        public const int InternalEthernetDevice = 0x00008980;

        public const int InternalEthernetConnector = 0x00008987;
        public const int CM572Device = 0x00008ADE;
        public const int CM572Connector = 0x000089E6;
        public const int CM575Device = 0x00008B4C;
        public const int CM575Connector = 0x000089E9;
        public const int CM577Device = 0x00008B10;
        public const int CM577Connector = 0x000089EB;
        public const int CM578Device = 0x00008B2E;
        public const int CM578Connector = 0x000089EC;
        public const int CM579PNIODevice = 0x00008B6A;
        public const int CM579PNIOConnector = 0x000089EF;
        public const int CM579EthCatDevice = 0x00008BBA;
        public const int CM579EthCatConnector = 0x000089F7;

        public const int MaxSlaveNodes = 126;
        public const int MaxCANNodes = 128;
        public const int ProfibusSlaveDevice = 0x00000021;
        public const int CanOpenSlaveDevice = 0x000000012;
        public const int DeviceNetSlaveDevice = -1;
        public const int ProfinetSlaveDevice = 0x00000051;
        public const int ProfibusSlaveAddressParameterId = 0x00050001;
        public const int DeviceNetSlaveAddressParameterId = -1;
        public const int CanOpenSlaveAddressParameterId = 0x00000001;

        public const string CIF = "CIF";

        public const string NETX = "NETX";

        public const int EtherCATMASTERVersion = 0;
        public const int EtherCATIniBatchStatus = 2;

        public const int EtherCATLowLevelErrorCounter = 0x00001700;
        public const int EtherCATPacketCounterAPTasK = 0x00001601;
        public const int EtherCATPacketCounterStack = 0x00001701;
        public const int EtherCATDPMstatistic = 0x00001602;
        public const int EtherCATInternalStackState = 0x00001703;
        public const int EtherCATInternalStatusAPTask = 0x00001603;
        /// <summary>
        /// Shares 0x00001602 with EtherCATDPMstatistic, so both names give the same id.
        /// </summary>
        public const int EtherCATDPMStatistic = 0x00001602;
        // EtherCAT Descriptions
        public const int EtherCATInternalStackStatePosition = 1;
        public const int EtherCATDPMStatisticPosition = 2;
        public const int EtherCATCategoryInternalStateAPTaskPosition = 3;

        //Profinet Constants
        public const int ProfiNETCategoryIPEthernetStatusPosition = 1;
        public const int ProfiNETIPEthernetStatus = 0x00000301;

        #region Colors

        /// <summary>
        /// The colors are static fields rather than constants, so assigning one changes it for
        /// every user; Diagnosis and Offline are both yellow, Ok and Operate both lime.
        /// </summary>
        public static System.Drawing.Color Reset = System.Drawing.Color.LightGray;
        public static System.Drawing.Color Error = System.Drawing.Color.Red;
        public static System.Drawing.Color Ok = System.Drawing.Color.Lime;
        public static System.Drawing.Color Diagnosis = System.Drawing.Color.Yellow;
        public static System.Drawing.Color NotFound = System.Drawing.Color.Cyan;
        public static System.Drawing.Color Offline = System.Drawing.Color.Yellow;
        public static System.Drawing.Color Operate = System.Drawing.Color.Lime;

        #endregion

        /// <summary>
        /// Returns 2 for the CM572, CM575 and CM578 device ids and -1 for any other id.
        /// </summary>
        internal static int GetSlaveDeviceLevel(int deviceId)
        {
            int lvl = -1;
            switch (deviceId)
            {
                case OnlineDiagnosticConstants.CM572Device:
                case OnlineDiagnosticConstants.CM575Device:
                case OnlineDiagnosticConstants.CM578Device:
                lvl = 2;
                break;
            }

            return lvl;
        }

        internal static int GetMasterCouplerIndexForSlave(IDeviceObject dev)
        {
            int _subsystemLevel = -1;
            // Only PROFIBUS and CANopen slave types set a depth; for any other type the level
            // stays -1, the loop below does not run and the device's own Index is returned.
            switch (dev.DeviceIdentification.Type)
            {
                case ProfibusSlaveDevice:
                case CanOpenSlaveDevice:
                _subsystemLevel = 2;
                break;
            }

            IMetaObject mo = dev.MetaObject;
            IMetaObject parentMo = null;
            // Requires an open primary project.
            int handle = Engine.Projects.PrimaryProject.Handle;
            // For a CANopen slave the loop reads the parent and then the grandparent, so the
            // returned Index belongs to the object two levels above the slave.
            for (int i = 0; i < _subsystemLevel; i++)
            {
                parentMo = ObjectMgr.GetObjectToRead(handle, mo.ParentObjectGuid);
                mo = parentMo;
            }

            return mo.Index;
        }


    }
}
