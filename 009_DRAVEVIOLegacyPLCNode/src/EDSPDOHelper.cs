using System.Collections;
using _3S.CoDeSys;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.EdsFiles;
using System.Windows.Forms;
using DRAVEVIO.LegacyPLCNode.Properties;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// current pdo item class 
    /// </summary>
    public class PDOITEM
    {
        /// <summary>
        /// memorie address tag
        /// </summary>
        public uint uiTag;

        /// <summary>
        /// item index 
        /// </summary>
        public uint uiIndex;
        /// <summary>
        /// subindex for item 
        /// </summary>
        public ushort usSubIndex;
        /// <summary>
        /// name of item 
        /// </summary>
        public string stName;
        /// <summary>
        /// lenght of item 
        /// </summary>
        public uint uiLength;
        /// <summary>
        /// in the normal case its configurable all pdo are only prepared in the eds file 
        /// </summary>
        public bool bReadOnly = false;
        /// <summary>
        /// in the normal case its configurable all pdo are only prepared in the eds file 
        /// mostly used for rpdo 
        /// </summary>
        public bool bMappingReadOnly = false;
    }

    /// <summary>
    /// class to store all settings for a pdo completely as described in the specification 
    /// CIA301 A.2 Structure of a PDO-object dictionary entry
    /// </summary>
    public class PDOData
    {
        /// <summary>
        /// normal cob_id 
        /// </summary>
        public uint uiCobID;
        /// <summary>
        /// the PDO Transmission type, described in 9.3.14 (CANOpen);
        /// </summary>
        public ushort usTransmissionType;

        //optional value
        /// <summary>
        /// flag if the optional PDO inhibit time is available 
        /// </summary>
        public bool bPDOInhibitTimeAvailable;
        /// <summary>
        /// flag if the optional PDO event timer is available 
        /// </summary>
        public bool bPDOEventTimerAvailable;

        //optional value
        /// <summary>
        /// the optional PDO inhibit time 
        /// </summary>
        public uint uiInhibitTime;
        /// <summary>
        /// the optional PDO event timer value, can also have the name event_timer or eventTimer 
        /// </summary>
        public uint uiEventTimer;

        //not used
        /// <summary>
        /// not used
        /// </summary>
        public uint uiTransmissionMinValue;
        /// <summary>
        /// not used
        /// </summary>
        public uint uiTransmissionMaxValue;
    }

    /// <summary>
    /// class that includes the pdo mapping for every pdo
    /// </summary>
    public class PDOMapping
    {
        /// <summary>
        /// the index of the mapped pdo 
        /// </summary>
        public uint uiIndex;
        /// <summary>
        /// the subindex of the mapped pdo 
        /// </summary>
        public ushort usSubIndex;
        /// <summary>
        /// the length in bits of the mapped pdo 
        /// </summary>
        public uint uiLength;
        /// <summary>
        /// the name of the mapped pdo 
        /// </summary>
        public string stName;
        /// <summary>
        /// defines the start bit of the mapped pdo (only used when pdo mapping is defined in the eds file)
        /// </summary>
        public ushort usStartbit;
        /// <summary>
        /// defines the end bit of the mapped pdo (only used when pdo mapping is defined in the eds file)
        /// </summary>
        public ushort usEndbit;
    }

    /// <summary>
    /// predefined connection set with all settings from the eds file for one pdo 
    /// </summary>
    public class PDOEntry
    {
        /// <summary>
        /// the generic cob-id of a pdo is the host parameter following the pdo's own parameter
        /// </summary>
        public const int OFFSET_PDOINDEX = 1;

        /// <summary>
        /// normal pdo communication structure 
        /// </summary>
        public PDOData pdodata;

        /// <summary>
        /// the cob-id in the structure above can contain the term $NODEID, so to have a more generic cobID we will build this string need for the configuration of the node 
        /// </summary>
        public string stGenericCobID;

        /// <summary>
        /// number of mappings for this pdo
        /// </summary>
        public uint uiNumberOfPdoMapping = 0;

        /// <summary>
        /// pdo mapping structure 
        /// </summary>
        public ArrayList pdomapping = new ArrayList();

        /// <summary>
        /// the startup file doesn't not include PDO entries, when they are predefined in the eds-file for TPDO's
        /// this is used for the pdomapping parameter at the UI 
        /// </summary>
        public bool bReadOnly = false;
        /// <summary>
        ///  in the normal case its configurable all pdo mapping are only prepared in the eds file 
        /// </summary>
        public bool bMappingReadOnly = false;

        /// <summary>
        /// contains the remote node number
        /// </summary>
        public string stDeviceName;

        /// <summary>
        /// remote node id extracted from the $NODEID
        /// </summary>
        public ushort usNodeId;

        /// <summary>
        /// calculated cob_id value 
        /// </summary>
        public uint uiPDOIndex;

        /// <summary>
        /// suggested cob_id value
        /// </summary>
        public uint uiSuggestedCobID;

        /// <summary>
        /// This field is internal, so it can only be set from within this assembly.
        /// </summary>
        internal PdoTypes pdoType;
    }

    /// <summary>
    /// class storing informations related to sdo items 
    /// </summary>
    public class SDOITEM
    {
        /// <summary>
        /// startup line in file for this item 
        /// </summary>
        public uint uiLine;
        /// <summary>
        /// index of the sdo item 
        /// </summary>
        public uint uiIndex;
        /// <summary>
        /// subindex of the sdo item 
        /// </summary>
        public ushort usSubIndex;
        /// <summary>
        /// size of the sdo item in bits 
        /// </summary>
        public uint uiSize;
        /// <summary>
        /// name from the eds file 
        /// </summary>
        public string sName;
        /// <summary>
        /// datatype of this sdo item  from the eds file 
        /// </summary>
        public string sDataType;
        /// <summary>
        /// value of the sdo ite for hardware config 
        /// </summary>
        public string sValue;
        /// <summary>
        /// default value of the sdo item from the eds file 
        /// </summary>
        public string sDefault;
        /// <summary>
        /// flags from the eds file (rw) or something
        /// </summary>
        public string sFlags;
        /// <summary>
        /// an additional comment for this sdo item from the hardware config 
        /// </summary>
        public string sComment;
        /// <summary>
        /// real sdo flag from the hardware file for aborting the transmission 
        /// </summary>
        public bool bAbortWhenError;
        /// <summary>
        /// jump to the next line flag (is never realy used -> only a option at the dialog window
        /// </summary>
        public bool bJumpLineWhenError;
        /// <summary>
        /// flag is never used
        /// </summary>
        public uint uiJumpLine;
        /// <summary>
        /// item is readonly 
        /// </summary>
        public bool bReadOnly;
        /// <summary>
        /// startbit of the item needed for modules 
        /// </summary>
        public uint uiStartBit;
        /// <summary>
        /// endbit of the item needed for modules 
        /// </summary>
        public uint uiEndBit;
        /// <summary>
        /// is a mappa
        /// </summary>
        public bool bIsMappable;
        /// <summary>
        /// is a rw item or only readonly 
        /// </summary>
        public bool bIsWritable;
        /// <summary>
        /// has an module in the remote device 
        /// </summary>
        public RemoteModules module;
        /// <summary>
        /// costruktor for the class that holds all informations to configure the sdo item and to check flags 
        /// </summary>
        public SDOITEM()
        {
            uiLine = 0;
            uiIndex = 0;
            usSubIndex = 0;
            uiSize = 0;
            sName = "";
            sDataType = "";
            sValue = "";
            sDefault = "";
            sFlags = "";
            sComment = "";
            bAbortWhenError = false;
            bJumpLineWhenError = false;
            uiJumpLine = 0;
            bReadOnly = false;
            uiStartBit = 0;
            uiEndBit = 0;
            bIsMappable = false;
            bIsWritable = false;
            module = null;
        }
    }

}
