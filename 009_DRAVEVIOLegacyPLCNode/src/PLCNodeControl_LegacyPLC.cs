using System;
using System.Runtime.InteropServices;

namespace DRAVEVIO.LegacyPLCNode
{
    public delegate void XmlCompletedEventHandler(object sender, XmlCompletedArgs e);

    public enum DiagnosticFlags
    {
        CF_DISABLE = 0,
        CF_ENABLE 
    }
    public static class FileSizeConst
    {
        /// <summary>
        /// bytes in file sizes for config files
        /// </summary>
        public const int PARAMETERSIZE = 16;
        /// <summary>
        /// Sizes are in bytes and must match the layout of the config files that are written or
        /// read.
        /// </summary>
        public const int HEADERSIZE = 24;
        public const int CONNECTORSIZE = 20;
    }

    /// <summary>
    /// Struct for Gateway Dialog parameters
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GHDialogParameters
    {
        /// <summary>
        /// Laid out in order as the gateway library declares it, so it matches on 32 and 64 bit.
        /// </summary>
        public GHGatewayParameters gpIn;
        public GHGatewayParameters gpOut;
        public IntPtr hdtUser;
        public IntPtr hddCurrent;
        /// <summary>
        /// The caption is passed as a pointer to its text.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string pszCaption;
    }
    /// <summary>
    /// Struct for Gateway transport parameters
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GHGatewayParameters
    {
        public UInt32 ulType;
        public UInt32 ulDataSize;
        public IntPtr pData;
        /// <summary>
        /// The password is passed as a pointer to its text, as the gateway library expects.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string pszPassword;
    }

    interface IProfiNetParameter
    {
        byte[] GetMemberByteWise();
    }

    #region Common Enumerations
    /// <summary>
    /// direction of the PDOs
    /// </summary>
    enum InputOutputsTypes
    {
        Receive,
        Transmit
    }

    /// <summary>
    /// name suffixes of the mapping objects
    /// </summary>
    static class ObjectNamesConst
    {
        public const string MODULE_MAPPING = "_Module_Mapping";
        public const string MAPPING_STRUCTURE = "_Mapping_Structure";
    }

    /// <summary>
    /// different types of PDOs - static for CAN, but in case of PN they must be dynamically created
    /// </summary>
    enum PdoTypes
    {
        DigInputs,
        DigOutputs,
        AnaInputs,
        AnaOutputs,
        Encoder,
        /// <summary>
        /// The last value serves as the fallback when the PDO type can't be determined.
        /// </summary>
        Unkonwn
    }
    /// <summary>
    /// Allows to define tristate functionality on top of any other enum
    /// </summary>
    enum Tristate
    {
        /// <summary>
        /// The tristate value means "leave as it is". CalcCobID then neither sets nor clears the
        /// disable bit itself.
        /// </summary>
        on, off, tristate
    }
    #endregion
}
