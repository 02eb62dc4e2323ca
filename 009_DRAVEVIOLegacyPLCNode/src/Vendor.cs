namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Simple class for vendor definitions
    /// </summary>
    public class Vendor
    {
        /// <summary>
        /// DRAVEVIO Vendor id
        /// </summary>
        public const string DRAVEVIO = "1020";
    }
}
