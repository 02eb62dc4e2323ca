/*
 * Declares native functions of GHandle.dll that managed code calls as static methods; the class
 * keeps no state, so all handles and buffers are owned by the caller. IntPtr results and
 * parameters carry native handles as opaque values the marshaller never inspects. Each declaration
 * sets SetLastError, so Marshal.GetLastWin32Error right after a call returns the error code the
 * native function left.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GarteDor
{
    #region gateway access functions

    internal class GatewayAccess
    {
        
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndSymStart(uint channelId);

        /// <summary>
        /// bMotorola is marshalled by default as a 4-byte Win32 BOOL, nonzero for true.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndSymSetMotorola(uint ulChannelId, bool bMotorola);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndSymLogin(uint channelId);

        /// <summary>
        /// byte[] arguments are pinned and passed as a pointer to the first element, so ulSize must
        /// not exceed the array length because the native side sees only the pointer.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndClientWrite(uint ulChannel, byte[] pbyData, uint ulSize);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndClientRead(uint ulChannel, byte[] pbyData, uint ulSize);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndSymCloseChannel(uint ulChannel);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientDisconnectGateway();

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndSymLogoutResult(uint ulChannel);
        
        /// <summary>
        /// The returned uint has the same type as the ulChannel parameters of the read, write and
        /// close calls; ulPLCAddress and ulBufferSize pass as 32-bit unsigned values.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndSymOpenChannelEx(IntPtr hdd,
                        uint ulPLCAddress, IntPtr hWndNotify,
                        uint uMsgNotify, uint ulBufferSize);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevTabDestroy(IntPtr hdt);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevDescDestroy(IntPtr hdd);




        /// <summary>
        /// ref passes a pointer to the caller's GHGatewayParameters, and whatever native code
        /// writes into it is copied back into that struct after the call.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientClearGP(ref GHGatewayParameters pgp);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevTabAssign(IntPtr hddDest, IntPtr hddSrc);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevDescAssign(IntPtr hddDest, IntPtr hddSrc);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientCopyGP(ref GHGatewayParameters pgpDst, ref GHGatewayParameters pgpSrc);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientParameterDialog(IntPtr hWndParent, ref GHDialogParameters parms);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevTabDuplicate(IntPtr hdt);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevDescGetName(IntPtr hdt);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevDescDuplicate(IntPtr hdd);

        /// <summary>
        /// Strings are marshalled as LPStr, that is as ANSI strings.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevDescCreate(
            [MarshalAs(UnmanagedType.LPStr)] string pszDevice,
            [MarshalAs(UnmanagedType.LPStr)] string pszProject,
            [MarshalAs(UnmanagedType.LPStr)] string pszInstance);

        /// <summary>
        /// A string return makes the marshaller copy the native ANSI text into a new managed string
        /// and then release the native buffer with CoTaskMemFree.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern String GHndDevDescGetInstanceName(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr hdd);

        /// <summary>
        /// SysInt marshals hdd as a pointer-sized native integer, the same as an unannotated
        /// IntPtr.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndDevDescGetSize(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr hdd);

        /// <summary>
        /// pData goes to native code as a bare pointer with no length, so the array must be large
        /// enough for everything the native side writes into it.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndDevDescSave(IntPtr hdd, byte[] pData);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndDevDescLoad(IntPtr hdd, byte[] pData);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndDevTabCreate();

        /// <summary>
        /// pszProject is passed as a null-terminated ANSI copy, so characters outside the system
        /// code page are replaced during conversion.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientConnectGatewayPassword(IntPtr hWndParent, [MarshalAs(UnmanagedType.LPStr)] string pszProject, ref GHGatewayParameters pgp);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientInitGP(ref GHGatewayParameters pgb);


        /// <summary>
        /// pData is passed without a length, so the array must hold everything the native side
        /// reads from it.
        /// </summary>
        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GHndClientLoadGP(ref GHGatewayParameters pgb, byte[] pData);

        [DllImport("GHandle.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern uint GHndClientSaveGP(ref GHGatewayParameters gp, byte[] pData);
    }

    #endregion
}
