/*
 * Holds one I/O configuration parameter: its ID, type class, bit length, flags and channel kind,
 * plus its value both as text and as an integer. The full constructor derives the channel flag
 * from the channel type. It then uses that flag together with the Pointer flag to decide whether
 * the text value is parsed into ValueOrPointer. Value hides the text of pointer parameters, and
 * FilePosition and ParameterOrderIndex are left for callers to fill in. Two protected helpers let
 * derived classes check a device for a safety description file and parse a type declaration
 * string.
 */
using System;
using PELTELOR.ElreVia.GarnoRen;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;

namespace DRAVEVIO.LegacyPLCNode
{
    public class IoConfigParameter:IIoConfigParameter
    {
        /// <summary>
        /// Parsed number for plain and channel parameters; for pointer parameters that are not
        /// channels, the constructor leaves it at 0 for a caller to set.
        /// </summary>
        protected int _nValueOrPointer;
        protected Flags _flags;
        protected TypeClass _dataType;
        protected int _nParameterId;
        protected IoConfigConnector _connector = null;
        protected short _sLengthInBits;
        protected int _nFilePosition;
        protected string _stValue;
        protected bool _bIsChannel = false;
        protected ChannelType _channelType = ChannelType.None;
        protected string _stBaseType = string.Empty;
        protected long _nParameterOrderIndex;
        protected bool _bIsUnion;
        
        /// <summary>
        /// Sets only the connector; flags, type and value keep their defaults, so IsPointer is
        /// false and Value returns null until something assigns them.
        /// </summary>
        public IoConfigParameter(IoConfigConnector connector)
        {
            _connector = connector;
        }
        
        public IoConfigParameter(int nID, TypeClass dataType, short nLengthInBits, IoConfigConnector connnector, 
                                 string stValue, PELTELOR.ElreVia.LegacyHelper.Flags flags, ChannelType channel)
        {
            _nParameterId = nID;
            _connector = connnector;
            _dataType = dataType;
            _sLengthInBits = nLengthInBits;
            // Flags and channel type must be stored before the parse below, which reads IsPointer
            // and _bIsChannel.
            _flags = flags;
            _channelType = channel;
            
            // Only Input and Output count as channels; None and any other kind do not.
            if (channel == ChannelType.Input || channel == ChannelType.Output)
                _bIsChannel = true;
            else
                _bIsChannel = false;
            
            _stValue = stValue;
                       
            // check if parameter is a pointer or had a not numeric value
            if (!IsPointer || _bIsChannel)
            {
                // convert value to int
                try
                {
                    // For example "12" gives 12; null, empty, non-numeric or out-of-range text
                    // ends in the catch and gives 0.
                    _nValueOrPointer = int.Parse(_stValue);
                }
                catch (Exception)
                {
                    _nValueOrPointer = 0;
                }
            }
        }

        /// <summary>
        /// check the safety informationen of contained module level 1
        /// </summary>
        /// <returns>true if safety module</returns>
        protected bool IsSafetyModule(IConnector con)
        {
            if (con == null)
                throw new ArgumentNullException();

            IRepositoryFileReference safetySDD = null;

            IDeviceObject device = con.GetDeviceObject();
            // Looks up the common safety file key in the device's additional files; a non-null
            // reference there is what marks a safety module.
            safetySDD = device.DeviceInfo.AdditionalFiles[SafetyFileAndDirHelper.FILEKEY_COMMON_SAFETYSDD];

            if (safetySDD != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// if a parameter is an element in a array or structure, then
        /// the order index is the index in this structure or array
        /// </summary>
        public long ParameterOrderIndex
        {
            get { return _nParameterOrderIndex; }
            set { _nParameterOrderIndex = value; }
        }

        public IIoConfigConnector Connector
        {
            get { return _connector; }
        }

        public bool IsPointer
        {
            // True only when every bit of Flags.Pointer is set in _flags.
            get { return ((_flags & Flags.Pointer) == Flags.Pointer); }
        }

        /// <summary>
        /// channel parameter like a2d or d2a
        /// </summary>
        public bool IsChannel
        {
            get { return _bIsChannel; }
            set { _bIsChannel = value; }
        }

        /// <summary>
        /// get or set file position, where parameter is stored in config binary
        /// </summary>
        public int FilePosition
        {
            get { return _nFilePosition; }
            set { _nFilePosition = value; }
        }

        public int ValueOrPointer
        {
            get { return _nValueOrPointer; }
            set { _nValueOrPointer = value; }
        }

        /// <summary>
        /// extract the datatype from datatype string
        /// </summary>
        /// <param name="stDataType">datatype of the parameter</param>
        protected ICompiledType GetDatatype(string stDataType)
        {
            // scanner zerlegt datatype in eine tokenfolge
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stDataType, false, false, false, false);
            IParser parser = SystemInstances.LanguageModelMgr.CreateParser(scanner);

            // Scanner and parser come from the language model manager; the result describes the
            // declared type, such as its class and size.
            ICompiledType type = parser.ParseTypeDeclaration();

            return type;
        }
        
        
        public virtual string Value
        {
            get
            {
                // Pointer parameters report an empty string, so writers that use Value see no
                // initial text for them.
                if (IsPointer == false)
                {
                    return _stValue;
                }
                else
                    return string.Empty;
            }
        }

        public short DataType
        {
            // Exposes the TypeClass enum value as its underlying number.
            get { return (short)_dataType; }
        }
  
        public Flags Flag
        {
            get { return _flags; }
            set { _flags = value; }
        }
        
        public int ID
        {
            get { return _nParameterId; }
        }

        public string BaseType
        {
            // Empty in this class, since nothing here assigns _stBaseType.
            get { return _stBaseType; }
        }

        public short LengthInBits
        {
            get { return _sLengthInBits; }
            set { _sLengthInBits = value; }
        }

        public ChannelType ChannelTyp
        {
            get { return _channelType; }
        }
    }
}
