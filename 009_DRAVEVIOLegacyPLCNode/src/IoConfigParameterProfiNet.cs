using System;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Parameter record of a PROFINET module whose data is the byte stream of a module parameter
    /// (ID 0x201) or of the input/output counts (ID 0x300).
    /// </summary>
    public class IoConfigParameterProfiNet : IoConfigParameter
    {
        private IProfiNetParameter _profiNetParameter;

        internal IoConfigParameterProfiNet(IoConfigConnector connector, IProfiNetParameter profiNetParameter, int nID)
            : base(connector)
        {
            _profiNetParameter = profiNetParameter;
            _nParameterId = nID;
            _flags = Flags.Pointer;
            _dataType = TypeClass.Array;
            _sLengthInBits = (short)(GetProfiNetParameterByteStream().Length * 8);
        }

        /// <summary>
        /// The parameter's members, big-endian, as they are written to the data area.
        /// </summary>
        public byte[] GetProfiNetParameterByteStream()
        {
            return _profiNetParameter.GetMemberByteWise();
        }
    }
}
