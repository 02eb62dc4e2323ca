/*
 * Declares a PDO wrapper field and a device meta object field; the empty constructor sets neither.
 */
using _3S.CoDeSys.DeviceScan;

namespace DRAVEVIO.LegacyPLCNode
{
    using _3S.CoDeSys.Core;
    using _3S.CoDeSys.Core.Objects;

    class DravevioCanCopManager
    {

        CopPdoWrapper _copWrapper;
        IMetaObject _moCopDevice;

        public DravevioCanCopManager()
        {

        }

    }

}
