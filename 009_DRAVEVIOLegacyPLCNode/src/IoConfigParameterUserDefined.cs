using System;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Parameter record with a declared type, e.g. ARRAY[0..2] OF BYTE with the value "[5,1,2]".
    /// Its value does not fit the record, so it is a pointer whose data
    /// IoDravevioProfibusParameterValue writes to the data area.
    /// </summary>
    public class IoConfigParameterUserDefined : IoConfigParameter
    {
        public IoConfigParameterUserDefined(int nID, string stType, short nLengthInBits, IoConfigConnector connector,
                                            string stValue, Flags flags)
            : base(nID, TypeClass.Array, nLengthInBits, connector, stValue, flags | Flags.Pointer, ChannelType.None)
        {
            _stBaseType = stType;
        }

        /// <summary>
        /// The declared value, which is the data this pointer points to.
        /// </summary>
        public override string Value
        {
            get { return _stValue; }
        }
    }
}
