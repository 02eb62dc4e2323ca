using _3S.CoDeSys.DeviceObject;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LegacyHelper
{

    /// <summary>
    /// Values are not flags throughout. Fieldbus families sit in the low byte: the high nibble
    /// names the family and the low nibble the role, so 0x22 is 0x20 | 0x2. Passive module types
    /// use codes of 0x8000 and above. Test a family by masking off the low nibble; the PCI entries
    /// keep six bits for the family instead.
    /// </summary>
    public enum ConnectorType
    {
        /// <summary>
        /// 0x1000 and 0x2000 lie outside the low byte and the family masks, so combining them with
        /// a family code leaves the family test unchanged.
        /// </summary>
        CT_PROGRAMMABLE = 0x1000,
        CT_PARAMETRIZABLE = 0x2000,
        /// <summary> 0x10: All CAN master types start with 0x10 (down to 4 bits) </summary>
        CT_CAN_MASTER = 0x0010,
        /// <summary> 0x11: Pseudo-slave for master, but everything behind a slave, including other masters </summary>
        CT_CAN_SLAVE = 0x0010 | 0x0001,
        /// <summary> 0x12: Normal CAN device </summary>
        CT_CAN_DEVICE = 0x0010 | 0x0002,
        /// <summary> 0x20: All PROFIBUS master types start with 0x20 (down to 4 bits) </summary>
        CT_PROFIBUS_MASTER = 0x0020,
        /// <summary> 0x21: Pseudo-slave for master, but everything behind a slave, including other masters </summary>
        CT_PROFIBUS_SLAVE = 0x0020 | 0x0001,
        /// <summary> 0x22: Normal PROFIBUS device </summary>
        CT_PROFIBUS_DEVICE = 0x0020 | 0x0002,
        /// <summary> 0x23: Slot device (needed for creating a list of available modules) </summary>
        CT_PROFIBUS_MOD_MASTER = 0x0020 | 0x0003,
        /// <summary> 0x24: Slot device (needed for creating a list of available modules) </summary>
        CT_PROFIBUS_MOD_SLAVE = 0x0020 | 0x0004,
        /// <summary> 0x30: All DeviceNet master types start with 0x30 (down to 4 bits) </summary>
        CT_DEVICENET_MASTER = 0x0030,
        /// <summary> 0x31: Pseudo-slave for master, but everything behind a slave, including other masters </summary>
        CT_DEVICENET_SLAVE = 0x0030 | 0x0001,
        /// <summary> 0x32: Normal DeviceNet device </summary>
        CT_DEVICENET_DEVICE = 0x0030 | 0x0002,
        /// <summary> 0x40: All ETHERCAT master types start with 0x40 (down to 4 bits) </summary>
        CT_ETHERCAT_MASTER = 0x0040,
        /// <summary> 0x41: Pseudo-slave for master, but everything behind a slave, including other masters </summary>
        CT_ETHERCAT_SLAVE = 0x0040 | 0x0001,
        /// <summary> 0x42: Normal ETHERCAT device </summary>
        CT_ETHERCAT_DEVICE = 0x0040 | 0x0002,
        /// <summary> 0x52: PROFINET slot device </summary>
        CT_PROFINET_MODULE = 0x0050 | 0x0002,
        /// <summary> 0x100: All generic PCI master types start with 0x100 (down to 6 bits) </summary>
        CT_PCI_MASTER = 0x0100,
        /// <summary> 0x101: Pseudo-slave for master, but everything behind a slave, including other masters </summary>
        CT_PCI_SLAVE = 0x0100 | 0x0001,
        /// <summary> 0x81EC: AC31 DRAVEVIO FBP passive module </summary>
        CT_ABBFBPMODULE = 0x81EC,
        /// <summary> 0x81CE: DC505 DRAVEVIO FBP passive module </summary>
        CT_ABBFBPDC505 = 0x81CE,
        /// <summary> 0x8C6E: DRAVEVIO AC31 PROFIBUS DP passive module </summary>
        CT_ABBPDPMODULEPARENT = 0x8C6E,
        /// <summary> 0x8C6F: PROFIBUS DP passive module for DC505 </summary>
        CT_PDPDC505MODULE = 0x8C6F,
        /// <summary> 0x8C78: CIP Networks PROFINET IO passive module </summary>
        CT_CIPNETPNIOMODULE = 0x8C78,
        /// <summary> 0x8C79: Passive PROFINET IO slot device </summary>
        CT_PNIOMODULE = 0x8C79,
        /// <summary> 0x8C7A: CIP Networks N501 PROFINET IO module </summary>
        CT_CIPN501IOMODULE = 0x8C7A,
        /// <summary> 0x8C82: DRAVEVIO AC31 CAN passive module </summary>
        CT_ABBCOPMODULEPARENT = 0x8C82,
        /// <summary> 0x8C83: CAN passive module for DC505 </summary>
        CT_COPDC505MODULE = 0x8C83,
        /// <summary> 0x8C8C: DRAVEVIO AC31 DeviceNet for DN master </summary>
        CT_ABBDNMODULEPARENT = 0x8C8C,
        /// <summary> 0x8C8D: DeviceNet-module for DC505 </summary>
        CT_DNDC505MODULE = 0x8C8D,
        /// <summary> 0x8412: AC31 Profibus-slave module </summary>
        CT_AI581S = 0x8412,
        /// <summary> 0x80FC: Generic I/O bus module (e.g. for PC104) </summary>
        CT_IOBUSMODULETYPE = 0x80FC,
        // Module types of the connectors in the device descriptions, as the configuration
        // writer of the legacy PLC node sorts them (the fieldbus ones are written into the
        // configuration file as their family code).
        CAN_VI = 0x9010,
        CAN_VI_MASTER = 0x9011,
        CAN_VI_SLAVE = 0x9012,
        DP2BASE = 0x9013,
        PROFIBUS = 0x0020,
        PROFIBUS_EXT = 0x9020,
        PROFIBUS_EXT_MASTER = 0x9021,
        ABBDRIVEPROFIBUS = 0x9022,
        ETHERCAT = 0x0040,
        PROFINET = 0x0050,
        PROFINET_SLAVE = 0x0051,
        PROFINET_EXT = 0x9050,
        PROFINET_EXT_MASTER = 0x9051,
        BUSSAFETY_FIRST = 0x9100,
        BUSSAFETY_LAST = 0x91FF
    }

    /// <summary>
    /// Describes the value in a parameter object (address type = point or value).
    /// </summary>
    public enum Flags
    {
        /// <summary>
        /// The two values do not share a bit, so a parameter can hold both. IsPointer and
        /// ValueOrPointer should be read against whichever bit is set.
        /// </summary>
        Pointer = 0x02,
        Value = 0x04,
        // Flags of the legacy PLC node's configuration parameters.
        PAFF_IS_INPUT_BIT = 0x01,
        PAFF_INIT_DONE_BIT = 0x08,
        FLAG_IEC_VISIBLE = 0x10,
        FLAG_3S_PROTECTED = 0x20,
        /// <summary> A user-defined parameter is written as a pointer to its data. </summary>
        eCg_IoPm_UserDefined = 0x40 | Pointer
    }

    /// <summary>
    /// Interface to IoConfigConnectorClass
    /// </summary>
    public interface IIoConfigConnector
    {
        /// <summary>
        /// Adds / deletes parameters to be in sync with the current IConnector5 object
        /// </summary>
        void UpdateParameters(IConnector5 connector, string stPath);
        /// <summary>
        /// Function to set the parent connector
        /// </summary>
        void SetParent(IIoConfigConnector parent);
        /// <summary>
        /// Returns the first found real IConnector
        /// </summary>
        IConnector ParentConnector { get; }
        // Attributes
        IConnector5 Connector { get; }
        /// <summary>
        /// Returns the index of the connector in his parent connector list
        /// </summary>
        int ConnectorIndex { get; }
        /// <summary>
        /// Returns or sets the connector module type of this connector
        /// </summary>
        int ConnectorModuleType { get; set; }
        /// <summary>
        /// Returns the diagnostic address of the device which is enlisted on this connector
        /// </summary>
        int DiagnosticFlag { get; }
        /// <summary>
        /// sets / returns the offset to the first parameter-element of this connector
        /// </summary>
        int OffsetToParameterList { get; set; }
        /// <summary>
        /// returns the number of parameter-elements of this connector
        /// </summary>
        int NumberOfParameters { get; }
        /// <summary>
        /// returns the offset to the parent-identifier of this connector
        /// </summary>
        int OffsetToFatherNode { get; }
        // Attributs
        List<IIoConfigParameter> Parameters { get; }

        /// <summary>
        /// returns a parameter-list sorted by the parameter.
        /// </summary>
        List<IIoConfigParameter> GetParameterSorted();
        /// <summary>
        /// returns a parameter-list in the order of the element id's in the description file
        /// </summary>
        List<IIoConfigParameter> GetParametersInDescriptionFileOrder();

        /// <summary>
        /// Both overloads take the same arguments. Use the V23 variant only where the target layout
        /// asks for it, because the two may store the parameter differently.
        /// </summary>
        void AddParameter(IParameter6 param, string stPath);
		void AddV23Parameter(IParameter6 param, string stPath);
    }

    /// <summary>
    /// Interface for IoConfigParameterClass
    /// </summary>
    public interface IIoConfigParameter
    {
        /// <summary>
        /// Get/Set the Index of the parameter's position in the list.
        /// This index is greater that the last when an a parameter is added.
        /// </summary>
        long ParameterOrderIndex { get; set; }
        /// <summary>
        /// Returns the connector which owns the parameter
        /// </summary>
        IIoConfigConnector Connector { get; }

        /// <summary>
        /// returns true when the parameter is a pointer
        /// </summary>
        bool IsPointer { get; }

        /// <summary>
        /// Marks a parameter that describes an I/O channel rather than a plain setting. Keep it in
        /// step with ChannelTyp.
        /// </summary>
        bool IsChannel { get; set; }

        /// <summary>
        /// Position of this parameter in the written legacy file. It is set during output, so read
        /// it only after the connector's OffsetToParameterList is known.
        /// </summary>
        int FilePosition { get; set; }

        /// <summary>
        /// sets/returns/ the value or offset to the pointer of the parameter
        /// </summary>
        int ValueOrPointer { get; set; }
        /// <summary>
        /// returns the value of the pointer (only for pointers)
        /// </summary>
        string Value { get; }
        /// <summary>
        /// returns the data type of the parameter. (number data-type e.g. 03,04,08)
        /// </summary>
        short DataType { get; }
        /// <summary>
        /// returns the parameter id
        /// </summary>
		int ID { get; }
        /// <summary>
        /// returns the basetype of the parameter
        /// </summary>
        
		string BaseType { get; }
        /// <summary>
        /// sets/returns the length in bits of the parameter. (needed when dla1 = 0xFF);
        /// </summary>
		short LengthInBits { get; set; }
        /// <summary>
        /// sets/returns the flags describing whether the parameter is a pointer or value.
        /// </summary>
        Flags Flag { get; set; }


        /// <summary>
        /// Name ends in "Typ" and must stay as it is, since implementers bind to this exact member
        /// name.
        /// </summary>
        ChannelType ChannelTyp { get; }

    }
}
