using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Orders host parameters by their position in the device description.
    /// </summary>
    public class ParameterInDevDescComparer : IComparer<IParameter6>
    {
        #region IComparer<IParameter6> Members

        public int Compare(IParameter6 x, IParameter6 y)
        {
            return x.IndexInDevDesc.CompareTo(y.IndexInDevDesc);
        }

        #endregion
    }
}
