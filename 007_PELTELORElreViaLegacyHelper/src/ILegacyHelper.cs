/*
 * Declares a two-method contract: one call advances progress, the other stops it.
 */
namespace PELTELOR.ElreVia.LegacyHelper
{
    public interface ILegacyHelper
    {
        void PerformProgress();

        void StopProgress();
    }
}
