using System;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Parameter record of a host parameter from the device description. Plain numbers of up to
    /// 32 bits are stored as values in the record; bitfields, structures, arrays, strings and
    /// wider types are pointers whose data IoDevDescParameterValue writes to the data area.
    /// </summary>
    public class IoConfigParameterDevDesc : IoConfigParameter
    {
        private IParameter6 _parameter;

        public IoConfigParameterDevDesc(IParameter6 parameter, IoConfigConnector connector)
            : base(connector)
        {
            _parameter = parameter;
            _nParameterId = (int)parameter.Id;
            _sLengthInBits = (short)parameter.GetBitSize();
            _channelType = parameter.ChannelType;
            _stValue = parameter.Value;
            _flags = Flags.Pointer;
            _dataType = TypeClass.Pointer;

            // Structured parameters have no base type; reading it throws.
            try
            {
                _stBaseType = parameter.BaseType;
                _dataType = GetDatatype(_stBaseType).Class;
            }
            catch
            {
            }

            if (!parameter.HasSubElements && _sLengthInBits <= 32)
            {
                switch (_dataType)
                {
                    case TypeClass.Bool:
                    case TypeClass.Bit:
                        _flags = Flags.Value;
                        _nValueOrPointer = (_stValue.ToUpperInvariant() == "TRUE" || _stValue == "1") ? 1 : 0;
                        break;
                    case TypeClass.SInt:
                    case TypeClass.Int:
                    case TypeClass.DInt:
                    case TypeClass.USInt:
                    case TypeClass.UInt:
                    case TypeClass.UDInt:
                    case TypeClass.Byte:
                    case TypeClass.Word:
                    case TypeClass.DWord:
                        _flags = Flags.Value;
                        _nValueOrPointer = (int)ScannerHelper.ReadFromScanner(_stValue);
                        break;
                }
            }
        }

        /// <summary>
        /// The host parameter this record was made from.
        /// </summary>
        public IParameter6 Parameter
        {
            get { return _parameter; }
        }
    }
}
