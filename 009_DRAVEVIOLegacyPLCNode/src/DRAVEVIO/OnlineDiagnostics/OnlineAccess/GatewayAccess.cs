/*
 * Declares the managed signatures of native functions exported by GHandle.dll so that other code
 * can drive the Gateway library. The functions cover channels, client reads and writes, device
 * descriptions, device tables and gateway parameter blocks. The class holds no state, because
 * every member is a static extern binding, so the caller must keep the handles and channel ids
 * these functions return and pass them back. Each binding sets SetLastError, so a caller can read
 * the native error code with Marshal.GetLastWin32Error right after a call. Most functions return
 * an IntPtr, one returns a String and the rest return a UInt32.
 */
using System;
using System.Runtime.InteropServices;
using DRAVEVIO.LegacyPLCNode;

namespace DRAVEVIO.OnlineDiagnostics.OnlineAccess
{
    /// <summary>
    ///  Provides access to the native Gateway library.
    /// </summary>
    class GatewayAccess
    {
        /// <summary>
        /// Type definitions of the Gateway library
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndSymStart(UInt32 channelId); // Handle to existing Gateway module
        /// <summary>
        /// Login takes a channel id of the same type as GHndSymStart; the managed side does not
        /// check the value.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndSymLogin(UInt32 channelId);
        /// <summary>
        /// As with the read call, ulSize is the only length the native code receives for pbyData.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientWrite(UInt32 ulChannel, Byte[] pbyData, UInt32 ulSize);
        /// <summary>
        /// The byte array is passed as a pointer to its first element, so ulSize must not exceed
        /// pbyData.Length.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientRead( UInt32 ulChannel,  Byte[] pbyData, UInt32 ulSize);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndSymCloseChannel(UInt32 ulChannel);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientDisconnectGateway();
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndSymLogoutResult(UInt32 ulChannel);
        /// <summary>
        /// Unlike most bindings here, this one returns a UInt32 rather than an IntPtr; hdd is a
        /// device description handle such as one from GHndDevDescCreate.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern UInt32 GHndSymOpenChannelEx(
                IntPtr hdd,                         // Device description
                UInt32 ulPLCAddress,                // PLC network address
                IntPtr hWndNotify,                  // Notification target window
                UInt32 uMsgNotify,                  // Notification message                
                UInt32 ulBufferSize);               // Data buffer size
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevTabDestroy(IntPtr hdt);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevDescDestroy(IntPtr hdd);
        /// <summary>
        /// The parameter block is passed by reference, so the native function works directly on the
        /// caller's GHGatewayParameters value.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientClearGP(ref GHGatewayParameters pgp);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevTabAssign( IntPtr hddDest, IntPtr hddSrc);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevDescAssign(IntPtr hddDest, IntPtr hddSrc);
        /// <summary>
        /// Both blocks go by reference, destination first and source second, the same order as
        /// GHndDevTabAssign and GHndDevDescAssign.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientCopyGP( ref GHGatewayParameters pgpDst, ref GHGatewayParameters pgpSrc);
        /// <summary>
        /// The dialog receives a parent window handle and a GHDialogParameters block by reference.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientParameterDialog(IntPtr hWndParent, ref GHDialogParameters parms);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern  IntPtr GHndDevTabDuplicate(  IntPtr  hdt );
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevDescDuplicate(IntPtr hdd);
        /// <summary>
        /// Strings are passed as LPStr, that is as ANSI strings.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevDescCreate(     [MarshalAs( UnmanagedType.LPStr) ] String    pszDevice,
                                                                [MarshalAs( UnmanagedType.LPStr) ]   String pszProject,
                                                                [MarshalAs( UnmanagedType.LPStr) ]  String    pszInstance);
        /// <summary>
        /// With no CharSet given, the returned string is read as ANSI, matching the LPStr strings
        /// passed to GHndDevDescCreate.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern String GHndDevDescGetInstanceName(IntPtr hdd);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern UInt32 GHndDevDescGetSize(IntPtr hdd);
        /// <summary>
        /// Save and Load get no length argument, so pData must be large enough for whatever the
        /// native code writes or reads; GHndDevDescGetSize is the size query declared for device
        /// descriptions.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern UInt32 GHndDevDescSave(IntPtr hdd, Byte[] pData);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern UInt32 GHndDevDescLoad(IntPtr hdd, Byte[] pData);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndDevTabCreate();
        /// <summary>
        /// EntryPoint repeats the method name, so renaming the managed method would still bind the
        /// same native export.
        /// </summary>
        [DllImport("GHandle.dll", EntryPoint = "GHndClientConnectGatewayPassword", SetLastError = true)]
        public static extern IntPtr GHndClientConnectGatewayPassword(IntPtr hWndParent,
                                                                                              [MarshalAs(UnmanagedType.LPStr)] String pszProject,
                                                                                              ref GHGatewayParameters pgp); 
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientInitGP(ref GHGatewayParameters pgb);
        /// <summary>
        /// Like the device description Load and Save calls, the gateway parameter load and save
        /// take a byte array without a length.
        /// </summary>
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern IntPtr GHndClientLoadGP(ref GHGatewayParameters pgb, Byte[] pData);
        [DllImport("GHandle.dll", SetLastError = true)]
        public static extern UInt32 GHndClientSaveGP(ref GHGatewayParameters gp, Byte[] pData);
    }
}
