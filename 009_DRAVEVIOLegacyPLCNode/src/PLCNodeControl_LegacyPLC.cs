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
    [StructLayout(LayoutKind.Explicit)]
    public struct GHDialogParameters
    {
        /// <summary>
        /// The offsets assume each GHGatewayParameters is 16 bytes and each IntPtr is 4 bytes,
        /// which holds only for a 32-bit process. Under 64-bit the fields would overlap the native
        /// layout.
        /// </summary>
        [FieldOffset(0)]
        public GHGatewayParameters gpIn;
        [FieldOffset(16)]
        public GHGatewayParameters gpOut;
        [FieldOffset(32)]
        public IntPtr hdtUser;
        [FieldOffset(36)]
        public IntPtr hddCurrent;
        /// <summary>
        /// The caption is marshalled inline as a fixed buffer of 255 characters, so longer captions
        /// are cut off.
        /// </summary>
        [FieldOffset(40), MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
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
        /// The password is marshalled inline as a fixed buffer of 255 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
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
