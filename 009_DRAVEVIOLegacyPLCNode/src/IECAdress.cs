/*
 * Declares an internal class IECAdress with only an empty constructor.
 */
namespace DRAVEVIO.LegacyPLCNode
{
    class IECAdress
    {
        #region Constructors

        public IECAdress()
        {
        }
        #endregion
    }
}
