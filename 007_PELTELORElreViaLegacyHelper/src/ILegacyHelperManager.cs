/*
 * Exposes one read-only property through which callers get an ILegacyHelper.
 */
namespace PELTELOR.ElreVia.LegacyHelper
{
    public interface ILegacyHelperManager
    {
        ILegacyHelper Helper { get; }
    }
}
