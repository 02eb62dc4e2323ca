using System;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// One of the two 32-bit records of an EtherCAT connector: ID 1 points to the exported
    /// EtherCAT data, ID 2 holds its size (see IoEtherCATParameterValue).
    /// </summary>
    public class IoConfigParameterEtherCat : IoConfigParameter
    {
        public IoConfigParameterEtherCat(IoEtherCatConnector connector, int nID)
            : base(connector)
        {
            _nParameterId = nID;
            _dataType = TypeClass.DWord;
            _sLengthInBits = 32;
        }
    }
}
