/*
 * Gathers the fixed values that CAN configuration code shares in one abstract holder. These are
 * integer type identifiers, unsigned numeric keys for master and device parameters, PDO, SDO and
 * mapping address bases, and the text names of bitfields, structures and their members. Every
 * member is public static readonly, so the class holds no state that changes after its static
 * initializer runs. That initializer runs the field initializers in textual order. Numeric keys
 * repeat across groups, so a key identifies a parameter only together with its group, and string
 * names only match when spelling and case agree exactly.
 */
using System;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Because the class is abstract and has only static members, it is never instantiated. A type
    /// can derive from it to use these names without the class prefix, or callers can write
    /// CANConstants.Name.
    /// </summary>
    public abstract class CANConstants
    {
        /// <summary>
        /// These fields are static readonly, not const, so readers load them from this assembly at
        /// run time. They cannot appear as case labels in a switch or as attribute arguments. Code
        /// that needs those forms must compare with if statements instead.
        /// </summary>
        public static readonly int CAN_TYPE = 0xF;
        public static readonly int CANOPEN_MANAGER = 0x10;
        public static readonly int LOCAL_DEVICE = 0x11;
        public static readonly int REMOTE_DEVICE = 0x12;
        public static readonly int CAN_MODULE = 0x13;
        public static readonly int CANOPEN_MANAGER2 = 0x15;
        /// <summary>
        /// Master parameter keys. Several of them reuse values from the device group below: 0x0000
        /// and 0x0002 also appear as device keys, and 0x0100 also appears as the PDO auto-config
        /// key. A dictionary keyed only by these numbers would collide.
        /// </summary>
        public static readonly uint CAN_CANBUS_BAUDRATE = 0x0000;                    //Master: Baudrate
        public static readonly uint CAN_CANBUS_NETID = 0x0002;                    //Master: Network ID
        public static readonly uint CAN_CANBUS_FDTBLOCKACCESS = 0x1000;                    //Master/Device: FDT Process data scan enable
        public static readonly uint CAN_SUPPRESS1006H = 0x00FF;
        public static readonly uint CAN_SYNCPERIOD = 0x0100;                    //Master: Sync COBID communication cycle period
        public static readonly uint CAN_SYNCENABLE = 0x0101;                    //Master: Sync COBID enable
        public static readonly uint CAN_SYNCCOBID = 0x0102;                    //Master: Sync COBID number
        public static readonly uint CAN_SYNCWINDOWLENGTH = 0x0103;                    //Master: Sync COBID window length
        public static readonly uint CAN_SYNCENABLECONSUMER = 0x0104;                    //Master: Sync COBID enable consumer
        public static readonly uint CAN_HEARRTBEATTIME = 0x0110;                    //Master: Hearbeat COBID Production Time
        public static readonly uint CAN_HEARRTBEATENABLE = 0x0111;                    //Master: Hearbeat COBID Production Enable
        public static readonly uint CAN_HEARRTBEATNODEID = 0x0112;
        public static readonly uint CAN_HEARRTBEATRATIO = 0x0113;                    //Master: Hearbeat COBID Supervision Time Ratio
        public static readonly uint CAN_CANMANAGERNODEID = 0x0120;                    //Master: Master NodeId

        /// <summary>
        /// Device parameter keys start again from 0x0000. A lookup must already know it is handling
        /// a device, not a master, before it uses one of these values.
        /// </summary>
        public static readonly uint CAN_DEVICE_SUPPORTEDFUNCTIONS = 0x0000;		//Read Only
        public static readonly uint CAN_DEVICE_NODEID = 0x0001;
        public static readonly uint CAN_DEVICE_GENERALOPTIONS = 0x0002;		//Bitfield
        public static readonly uint CAN_DEVICE_GRANULARITY = 0x0003;		//Device: Granualarity for NodeId Ranges
        public static readonly uint CAN_DEVICE_NROFRXPDO = 0x0004;          //Device: Number of Rx PDOs
        public static readonly uint CAN_DEVICE_NROFTXPDO = 0x0005;          //Device: Number of Tx PDOs
        public static readonly uint CAN_DEVICE_NODEIDSAVED = 0x0010;
        /// <summary>
        /// Two settings are declared as pairs: a numeric key and the string parameter name that
        /// goes with it. The same pairing appears for EXPERTSETTINGS. If one half of a pair
        /// changes, its partner must change with it.
        /// </summary>
        public static readonly string CAN_PARAMETER_NODEIDSAVED = "NODEIDSAVED";
        public static readonly uint CAN_DEVICE_EXPERTSETTINGS = 0x0200;
        public static readonly string CAN_PARAMETER_EXPERTSETTINGS = "EXPERTSETTINGS";
        /// <summary>
        /// Shares the value 0x0100 with CAN_SYNCPERIOD. Only the surrounding context tells the two
        /// apart.
        /// </summary>
        public static readonly uint CAN_PDO_AUTOCONFIG = 0x0100;
        /// <summary>
        /// These 32-bit keys all begin with 0x01 and are distinct from one another. The group below
        /// begins with 0x11, so the two groups never overlap in value.
        /// </summary>
        public static readonly uint CAN_DEVICE_DEVICETYPE = 0x01000000;
        public static readonly uint CAN_DEVICE_SYNC = 0x01005000;
        public static readonly uint CAN_DEVICE_SYNCWINDOWLENGTH = 0x01007000;
        public static readonly uint CAN_DEVICE_NODEGUARDING = 0x0100C000;
        public static readonly uint CAN_DEVICE_TIMESTAMP = 0x01012000;
        public static readonly uint CAN_DEVICE_EMERGENCY = 0x01014000;
        public static readonly uint CAN_DEVICE_GENERICEMCYCOBID = 0x01014001;
        public static readonly uint CAN_DEVICE_INHIBITTIME = 0x01015000;
        public static readonly uint CAN_DEVICE_HEARTBEATPRODUCERTIME = 0x01017000;
        public static readonly uint CAN_DEVICE_RESETNODE_SUBINDEX = 0x01011000;

        public static readonly uint CAN_DEVICE_HEARTBEATCONSUMER1 = 0x11016010;
        public static readonly uint CAN_DEVICE_CHECKVENDORDID = 0x11018010;
        public static readonly uint CAN_DEVICE_CHECKPRODUCTNUMBER = 0x11018020;
        public static readonly uint CAN_DEVICE_CHECKREVISIONNUMBER = 0x11018030;


        /// <summary>
        /// The counts are uint, like the address constants. Arithmetic that mixes a count with an
        /// address therefore stays unsigned and needs no cast.
        /// </summary>
        public static readonly uint CAN_PDORECEIVE_NUMBER_SUPPORTED = 4;
        public static readonly uint CAN_PDORECEIVE_START_ADDRESS = 0x01400000;
        public static readonly uint CAN_PDORECEIVE_MAPPING_START_ADDRESS = 0x11600010;
        /// <summary>
        /// Worked arithmetic: adding the per-parameter step once to the receive mapping start gives
        /// 0x11600010 + 0x10 = 0x11600020. Adding the per-PDO step instead gives 0x11601010. The
        /// two steps therefore change different hex digits.
        /// </summary>
        public static readonly uint CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM = 0x00000010;
        public static readonly uint CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO = 0x00001000;
        public static readonly uint CAN_PDOTRANSMIT_NUMBER_SUPPORTED = 5;
        public static readonly uint CAN_PDOTRANSMIT_START_ADDRESS = 0x01800000;
        public static readonly uint CAN_PDOTRANSMIT_MAPPING_START_ADDRESS = 0x11A00010;
        public static readonly uint CAN_NUMBER_OF_SDO_ADDRESS = 0x20000000;
        public static readonly uint CAN_SDO_START_ADDRESS = 0x20001000;
        /// <summary>
        /// 0x80000001 is larger than int.MaxValue, so it only fits as uint. An unchecked cast to
        /// int turns it into -2147483647, and a checked cast throws OverflowException.
        /// </summary>
        public static readonly uint CAN_MAPPING_MODULE_GUID = 0x80000001;

        /// <summary>
        /// Bitfield name first, then the names of its individual flags. The flag strings keep the
        /// FLAG_ prefix, and the bitfield string keeps the plural FLAGS_ prefix.
        /// </summary>
        public static readonly string CAN_BITFIELD_FLAGS_Options = "FLAGS_Options";
        public static readonly string CAN_GENERALOPTIONS_FLAG_DCF_WRITE = "FLAG_DCF_Write";
        public static readonly string CAN_GENERALOPTIONS_FLAG_CREATEALLSDOS = "FLAG_CreateAllSDOs";
        public static readonly string CAN_GENERALOPTIONS_FLAG_OPTIONAL = "FLAG_Optional";
        public static readonly string CAN_GENERALOPTIONS_FLAG_NOTINITIALIZE = "FLAG_NotInitialize";
        public static readonly string CAN_GENERALOPTIONS_FLAG_RESETNODE = "FLAG_ResetNode";

        /// <summary>
        /// Names of the flags inside the supported-functions bitfield, which goes with the
        /// read-only device key 0x0000 above. Each baud-rate entry carries its number only in the
        /// text, such as Baudrate_125. Code that needs the number has to parse it from the string.
        /// </summary>
        public static readonly string CAN_BITFIELD_SUPPORTED_FUNCTIONS = "FLAGS_SupportedFunctions";
        public static readonly string CAN_SUPPORTED_NODEGUARDING_SUPPORTED = "Nodeguarding_Supported";
        public static readonly string CAN_SUPPORTED_HEARTBEATCONSUMING_SUPPORTED = "HeartbeatConsuming_Supported";
        public static readonly string CAN_SUPPORTED_HEARTBEATPRODUCING_SUPPORTED = "HeartbeatProducing_Supported";
        public static readonly string CAN_SUPPORTED_TIMESTAMP_SUPPORTED = "TimeStamp_Supported";
        public static readonly string CAN_SUPPORTED_TIME29BITCOBID = "Time29BitCOBID";
        public static readonly string CAN_SUPPORTED_TIMEHIGHRESOLUTION = "TimeHighResolution";
        public static readonly string CAN_SUPPORTED_SYNC_SUPPORTED = "Sync_Supported";
        public static readonly string CAN_SUPPORTED_SYNC29BITCOBID = "Sync29BitCOBID";
        public static readonly string CAN_SUPPORTED_SYNCWINDOWLENGTHAVAILABLE = "SyncWindowLengthAvailable";
        public static readonly string CAN_SUPPORTED_EMCY_SUPPORTED = "EMCY_Supported";
        public static readonly string CAN_SUPPORTED_EMCY29BITCOBID = "EMCY29BitCOBID";
        public static readonly string CAN_SUPPORTED_BAUDRATE_10 = "Baudrate_10";
        public static readonly string CAN_SUPPORTED_BAUDRATE_20 = "Baudrate_20";
        public static readonly string CAN_SUPPORTED_BAUDRATE_50 = "Baudrate_50";
        public static readonly string CAN_SUPPORTED_BAUDRATE_100 = "Baudrate_100";
        public static readonly string CAN_SUPPORTED_BAUDRATE_125 = "Baudrate_125";
        public static readonly string CAN_SUPPORTED_BAUDRATE_250 = "Baudrate_250";
        public static readonly string CAN_SUPPORTED_BAUDRATE_500 = "Baudrate_500";
        public static readonly string CAN_SUPPORTED_BAUDRATE_800 = "Baudrate_800";
        public static readonly string CAN_SUPPORTED_BAUDRATE_1000 = "Baudrate_1000";
        public static readonly string CAN_SUPPORTED_SIMPLEBOOTUPMASTER = "SimpleBootupMaster";
        public static readonly string CAN_SUPPORTED_SIMPLEBOOTUPSLAVE = "SimpleBootupSlave";
        public static readonly string CAN_SUPPORTED_RXPDOS = "RXPDOs";
        public static readonly string CAN_SUPPORTED_TXPDOS = "TXPDOs";
        public static readonly string CAN_SUPPORTED_RXPDOMAPPING = "RXPDOMapping";
        public static readonly string CAN_SUPPORTED_TXPDOMAPPING = "TXPDOMapping";
        public static readonly string CAN_SUPPORTED_DYNAMICCHANNELSSUPPORTED = "DynamicChannelsSupported";
        public static readonly string CAN_SUPPORTED_GROUPMESSAGINGSUPPORTED = "GroupMessagingSupported";
        public static readonly string CAN_SUPPORTED_INHIBITTIME_AVAILABLE = "InhibitTimeAvailable";

        public static readonly string CAN_STRUCT_NODEGUARDING = "Struct_NodeGuardingParameters";
        public static readonly string CAN_NODEGUARDING_GUARDTIME = "GuardTime";
        public static readonly string CAN_NODEGUARDING_LIFETIMEFACTOR = "LifeTimeFactor";

        public static readonly string CAN_STRUCT_EMERGENCY = "Struct_EMCYParameters";
        public static readonly string CAN_EMERGENCY_ENABLE = "EMCYEnable";
        public static readonly string CAN_EMERGENCY_GENERICEMCYCOBID = "GenericEMCYCOBID";
        public static readonly string CAN_EMERGENCY_EMCYCOBID = "EMCYCOBID";

        public static readonly string CAN_HEARTBEAT_CONSUMING_NODE_ID = "HeartbeatConsumingNodeID";
        public static readonly string CAN_HEARTBEAT_CONSUMING_HEARTBEATTIME = "HeartbeatTime";
        public static readonly string CAN_STRUCT_HEARTBEAT = "Struct_HeartbeatConsumingParameters";

        public static readonly string CAN_STRUCT_TIMESTAMP = "Struct_TimeStampParameters";
        public static readonly string CAN_PARAMETER_TIMESTAMP_TIME_CONSUMING_ENABLE = "TimeConsumingEnable";
        public static readonly string CAN_PARAMETER_TIMESTAMP_TIME_PRODUCING_ENABLE = "TimeProducingEnable";
        public static readonly string CAN_PARAMETER_TIMESTAMP_TIME_PRODUCING_COBID = "TimeProducingCOBID";

        public static readonly string CAN_STRUCT_SYNC = "Struct_SyncParameters";
        public static readonly string CAN_SYNC_SYNCCOBID = "SyncCOBID";
        public static readonly string CAN_SYNC_COMMCYCLEPERIOD = "CommCyclePeriod";

        public static readonly string CAN_NAME_GENERIC_COBID = "Generic COBID";
        public static readonly string CAN_NAME_SETTINGS = "Settings";

        public static readonly string CAN_STRUCT_PDO_COMMUNICATION_PARAMETER = "Struct_PDOCommunicationParameter";
        public static readonly string CAN_STRUCT_PDO_PARAMETER = "Struct_PDOParameters";
        public static readonly string CAN_STRUCT_PDO_MAPPING = "Struct_PDOMappingEntry";

        public static readonly string CAN_STRUCT_SDO = "Struct_SDOParameters";
        public static readonly string CAN_PARAMETER_SDO_INDEX = "Index";
        public static readonly string CAN_PARAMETER_SDO_SUBINDEX = "Subindex";
        public static readonly string CAN_PARAMETER_SDO_VALUE = "Value";
        public static readonly string CAN_PARAMETER_SDO_SIZE = "Size";
        public static readonly string CAN_PARAMETER_SDO_ABORTIFERROR = "AbortIfError";
        public static readonly string CAN_PARAMETER_SDO_JUMPTOLINE = "JumpToLine";
        public static readonly string CAN_PARAMETER_SDO_LINE = "Line";

        /// <summary>
        /// Note that this value contains spaces ("Number of Params"), unlike the other parameter
        /// names. Any matching against it must keep the spaces.
        /// </summary>
        public static readonly string CAN_PARAMETER_PDO_NUMBER = "Number of Params";
        /// <summary>
        /// "Index" appears three times: for SDO, PDO and PDO mapping. Comparing a name against
        /// "Index" alone cannot tell those structures apart. The PDO subindex is spelled
        /// "Subindex", while the mapping subindex is spelled "SubIndex". A case-sensitive
        /// comparison treats them as different names.
        /// </summary>
        public static readonly string CAN_PARAMETER_PDO_INDEX = "Index";
        public static readonly string CAN_PARAMETER_PDO_SUBINDEX = "Subindex";
        public static readonly string CAN_PARAMETER_PDO_STARTBIT = "Startbit";
        public static readonly string CAN_PARAMETER_PDO_ENDBIT = "Endbit";
        public static readonly string CAN_BITFIELD_PDO_PARAMETER = "FLAGS_PDOParameters";
        public static readonly string CAN_PARAMETER_PDO_COBID = "COBID";
        public static readonly string CAN_PARAMETER_PDO_TRANSMISSIONTYPE = "TransmissionType";
        public static readonly string CAN_PARAMETER_PDO_INHIBITTIME = "InhibitTime";
        public static readonly string CAN_PARAMETER_PDO_EVENTTIME = "EventTimer";
        public static readonly string CAN_PARAMETER_PDO_PARAMETERAVAILABLE = "PDOParameterAvailable";
        public static readonly string CAN_PARAMETER_PDO_INHIBITTIMEAVAILABLE = "PDOInhibitTimeAvailable";
        public static readonly string CAN_PARAMETER_PDO_EVENTTIMEAVAILABLE = "PDOEventTimerAvailable";

        public static readonly string CAN_PARAMETER_PDO_MAPPING_INDEX = "Index";
        public static readonly string CAN_PARAMETER_PDO_MAPPING_SUBINDEX = "SubIndex";
        public static readonly string CAN_PARAMETER_PDO_MAPPING_OBJECTLENGTH = "ObjectLength";

        public static readonly string PREFIX_COMMON = "Common";
        public static readonly string INTERFACE_EDS = "EDS";
        public static readonly string FILEID_NATIVEDESCRIPTION = "NativeDescription";
        /// <summary>
        /// Built from the three strings above, giving "Common.File.EDS.NativeDescription". Static
        /// readonly initializers run in textual order, so this line must stay below its parts.
        /// Moved above them, it would concatenate nulls, which C# treats as empty text.
        /// </summary>
        public static readonly string FILEKEY_COMMON_EDS = PREFIX_COMMON + ".File." + INTERFACE_EDS + "." + FILEID_NATIVEDESCRIPTION;

        /// <summary>
        /// Structure names for signed and unsigned integers of 24, 40, 48 and 56 bits. These widths
        /// have no built-in .NET integer type of the same size.
        /// </summary>
        public static readonly string CAN_STRUCT_SIGNED24 = "Struct_Signed24";
        public static readonly string CAN_STRUCT_UNSIGNED24 = "Struct_Unsigned24";
        public static readonly string CAN_STRUCT_SIGNED40 = "Struct_Signed40";
        public static readonly string CAN_STRUCT_UNSIGNED40 = "Struct_Unsigned40";
        public static readonly string CAN_STRUCT_SIGNED48 = "Struct_Signed48";
        public static readonly string CAN_STRUCT_UNSIGNED48 = "Struct_Unsigned48";
        public static readonly string CAN_STRUCT_SIGNED56 = "Struct_Signed56";
        public static readonly string CAN_STRUCT_UNSIGNED56 = "Struct_Unsigned56";

        /// <summary>
        /// The node-guarding defaults are int, while the heartbeat defaults are ushort. Both
        /// heartbeat values, 200 and 150, fit in ushort. Assigning them to int fields needs no
        /// cast, but going the other way does.
        /// </summary>
        public static readonly int CAN_NODEGUARDING_LIFETIME_DEFAULT = 2;
        public static readonly int CAN_NODEGUARDING_GUARDTIME_DEFAULT = 200;
        public static readonly ushort CAN_HEARTBEATTIME_DEFAULT = 200;
        public static readonly ushort CAN_HEARTBEATRATIO_DEFAULT = 150;

        /// <summary>
        /// Name, version and vendor of a required library, kept as three separate strings. A check
        /// that compares them must use all three together.
        /// </summary>
        public static readonly string REQUIREDLIB_CANCONFIG = "CanConfig";
        public static readonly string REQUIREDLIB_CANCONFIG_VERSION = "3.3.0.20";
        public static readonly string REQUIREDLIB_CANCONFIG_VENDOR = "3S - Smart Software Solutions GmbH";

        public static readonly string REMOTEDEVICE_FB_NAME = "CANRemoteDevice";
        /// <summary>
        /// The value keeps its $( ) wrapper as literal text. Nothing in this class substitutes a
        /// device name into it.
        /// </summary>
        public static readonly string REMOTEDEVICE_FB_BASENAME = "$(DeviceName)";
        public static readonly string REMOTEDEVICE_FB_INITIALIZE_METHOD = "Initialize";

        /// <summary>
        /// Names of the range types used for node ID ranges, entry counts and granularity. The
        /// granularity range goes with the device granularity key 0x0003 above.
        /// </summary>
        public static readonly string CAN_RANGETYPE_NODEID = "RangeNodeID";
        public static readonly string CAN_RANGETYPE_NO_OF_ENTRIES = "RangeNumberOfEntries";
        public static readonly string CAN_RANGETYPE_GRANULARITY = "RangeGranularity";

        /// <summary>
        /// The constant names end in BYTE1 to BYTE7, but the values are "Item1" to "Item7".
        /// Anything matching structure members works with the Item text.
        /// </summary>
        public static readonly string CAN_STRUCT_BYTE1 = "Item1";
        public static readonly string CAN_STRUCT_BYTE2 = "Item2";
        public static readonly string CAN_STRUCT_BYTE3 = "Item3";
        public static readonly string CAN_STRUCT_BYTE4 = "Item4";
        public static readonly string CAN_STRUCT_BYTE5 = "Item5";
        public static readonly string CAN_STRUCT_BYTE6 = "Item6";
        public static readonly string CAN_STRUCT_BYTE7 = "Item7";
    }
}
