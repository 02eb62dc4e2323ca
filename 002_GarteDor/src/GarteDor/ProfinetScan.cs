using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Commands;
using PELTELOR.ElreVia.GarnoRen;

namespace GarteDor
{
/// <summary>
/// Contains structures used to access the Endpoint functions.
/// </summary>
    #region Structures used to access Endpoint functions

    /// <summary>
    /// Structure for SYCON command message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SYCON_CMD_MSG
    {
        /// <summary>
        /// Receive MBX of SYCON system
        /// </summary>
        public byte rx;
        /// <summary>
        /// Sends MBX of SYCON system
        /// </summary>
        public byte tx;
        /// <summary>
        /// Length
        /// </summary>
        public byte ln;
        /// <summary>
        /// Number
        /// </summary>
        public byte nr;
        /// <summary>
        /// Application
        /// </summary>
        public byte a;
        /// <summary>
        /// Function
        /// </summary>
        public byte f;
        /// <summary>
        /// Bus
        /// </summary>
        public byte b;
        /// <summary>
        /// Error
        /// </summary>
        public byte e;
    }

    /// <summary>
    /// Structure for SYCON message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SYCON_SRV_HEADER_TYPE
    {
        /// <summary>
        /// Service
        /// </summary>
        public byte byService;
        /// <summary>
        /// Dummy array holding 3 bytes, used to match alignment
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] dummy;
        /// <summary>
        /// 16 byte array holding GUID SYCON
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] abyGUID_SYCON;
        /// <summary>
        /// Indicates either request or response for a SYCON system or scan
        /// </summary>
        public ushort usID;
        /// <summary>
        /// Indicates any error 
        /// </summary>
        public ushort usError;
    }


    /// <summary>
    /// Structure representing SYCON initialize tree scanner message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PNMDATASET1_NETX_MSG
    {
        /// <summary>
        /// Controller Id in Profidrive-TypeId-List
        /// </summary>
        public uint ulTrCntrId;
        /// <summary>
        /// IO-device Id in Profidrive-TypeId-List
        /// </summary>
        public uint ulTrDevId;
        /// <summary>
        /// Application process Id in Profidrive-TypeId-List
        /// </summary>
        public uint ulTrApId;
        /// <summary>
        /// Module id of ParameterModul
        /// </summary>
        public uint ulTrModId;
        /// <summary>
        /// Submodule Id of ParameterModul
        /// </summary>
        public uint ulTrSubModId;
        /// <summary>
        /// Number of IDs (IDs to ask for data for IO-module)
        /// </summary>
        public uint ulTrIdCnt;
        /// <summary>
        /// ID
        /// </summary>
        public uint ulTrId;
        /// <summary>
        /// System Flags((not used), allways set to 0)
        /// </summary>
        public uint ulSystemFlags;
        /// <summary>
        /// Communication watchdog (values from PROFINET-Standard)
        /// </summary>
        public uint wlWdgTime;
        /// <summary>
        /// Length of TypeOfStation string (-1:not used)
        /// </summary>
        public ushort usTypeOfStationLen;
        /// <summary>
        /// Alignment
        /// </summary>
        public ushort usAlign;
    }

    /// <summary>
    /// Structure representing IP address and id of the device that a user has selected
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PNMDATASET2_NETX_MSG
    {
        /// <summary>
        /// VendorId of PROFINET device (as given by MSM)
        /// </summary>
        public ushort usVendorId;
        /// <summary>
        /// DeviceId of PROFINET device
        /// </summary>
        public ushort usDeviceId;
        /// <summary>
        /// User specified IP Address of PROFINET IO device
        /// </summary>
        public uint ulIPADDR;
        /// <summary>
        /// Netmask for PROFINET IO device
        /// </summary>
        public uint ulNetmask;
        /// <summary>
        /// Gateway for PROFINET IO device
        /// </summary>
        public uint ulGateway;
        /// <summary>
        /// Other flags
        /// </summary>
        public uint ulIPFlags;
    }

    /// <summary>
    /// Structure representing SYCON message for tree scanner etc.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SYCON_NETX_MSG
    {
        /// <summary>
        /// destination
        /// </summary>
        public uint dest;
        /// <summary>
        /// SRC
        /// </summary>
        public uint src;
        /// <summary>
        /// Destination Id
        /// </summary>
        public uint destId;
        /// <summary>
        /// Source Id
        /// </summary>
        public uint srcId;
        /// <summary>
        /// Length
        /// </summary>
        public uint length;
        /// <summary>
        /// Id
        /// </summary>
        public uint id;
        /// <summary>
        /// Status
        /// </summary>
        public uint status;
        /// <summary>
        /// Command
        /// </summary>
        public uint cmd;
        /// <summary>
        /// Extension
        /// </summary>
        public uint extension;
        /// <summary>
        /// Rout
        /// </summary>
        public uint rout;
    }

    #endregion

}
