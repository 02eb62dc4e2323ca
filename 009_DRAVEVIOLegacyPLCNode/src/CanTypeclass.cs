namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// CANopen data type codes of a PDO entry and of an EDS object.
    /// </summary>
    public enum CanTypeclass
    {
        C_BOOL = 0x01,
        eCanSigned16 = 0x03,
        C_UINT = 0x06,
        COMPLEX_TYPE = 0x20
    }
}
