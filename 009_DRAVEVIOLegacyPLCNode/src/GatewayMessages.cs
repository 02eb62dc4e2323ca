/*
 * Hosts the gateway calls in a hidden window. The constructor creates a device description handle
 * and a device table handle. SetConfigurationSettings shows the gateway parameter dialog and, only
 * on OK, copies the chosen settings into m_gd, m_dd and m_dt. LoginToDevice connects with m_gd and
 * opens a channel on m_dd that posts WM_GATEWAYMESSAGE to this window, and LogoutFromDevice closes
 * that channel and disconnects. ScanCurrentNode builds a big-endian byte image of the root
 * connector and returns a fixed one-device list. TestGateway calls settings, login, scan and
 * logout in that order.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceScan;
using PELTELOR.ElreVia.LegacyHelper;
using DRAVEVIO.OnlineDiagnostics.OnlineAccess;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Form which handles the gateway messages when scanning for devices
    /// This form is needed since the DTMs are COM objects which send their 
    /// messages to the window they are running in
    /// </summary>
    public class GatewayMessages : Form
    {
        private const int WM_USER = 0x0400;					//User defined Message
        /// <summary>
        /// Passed as the notification message id when the channel is opened, so gateway messages
        /// reach WndProc with this id.
        /// </summary>
        private const int WM_GATEWAYMESSAGE = 0x3733;
        /// <summary>
        /// Sentinel stored in m_ulChannel when no channel is open. LoginToDevice tests for it.
        /// </summary>
        private const uint COMM_BAD_CHANNEL = uint.MaxValue;				//Return value for a invalid channel

        /// <summary>
        /// Device description handle. A duplicate goes into the dialog, and the result is assigned
        /// back only on OK.
        /// </summary>
        private IntPtr m_dd;
        /// <summary>
        /// Device table handle, handled the same way as m_dd.
        /// </summary>
        private IntPtr m_dt;
        /// <summary>
        /// Gateway connection details. They are filled only when the settings dialog returns OK and
        /// are read by LoginToDevice.
        /// </summary>
        private GHGatewayParameters m_gd;	     // Gateway connection details
        /// <summary>
        /// Current channel. It is 0 until LoginToDevice or LogoutFromDevice sets it.
        /// </summary>
        private uint m_ulChannel;
        //delegate for VariableList update
        private delegate void ScanV23(uint ulChannel, IntPtr pbyData, uint ulSize);
        /// <summary>
        /// Buffer size passed when the channel is opened. It stays 0 unless SetTargetBufferSize
        /// changes it.
        /// </summary>
        private uint m_ulBufferSize=0; //target buffer in Bytes

        public GatewayMessages()
        {
            m_dd = GatewayAccess.GHndDevDescCreate(string.Empty, string.Empty, string.Empty);       // Device description
            m_dt = GatewayAccess.GHndDevTabCreate();                       // Default device table
        }

        /// <summary>
        /// Handles the gateway messages
        /// </summary>
        protected override void WndProc(ref Message msg)
        {
            // Only messages addressed to this window are inspected, and every message is still
            // passed on to the base handler.
            if (this.Handle == msg.HWnd)
            {
                int ulMessage = (int)msg.WParam;
            }
            base.WndProc(ref msg);
        }

        /// <summary>
        /// Creates the device list for the current node
        /// </summary>
        public List<ScannerDeviceItem> ScanCurrentNode(IConnector5 rootConnector)
        {
            byte[] bArray = this.GetByteArray(rootConnector);
            List<ScannerDeviceItem> l = new List<ScannerDeviceItem>();
            // The returned list always holds this one fixed item, whatever the root connector
            // contains.
            ScannerDeviceItem dev = new ScannerDeviceItem();
            // The vendor part of DeviceType must match Vendor.DRAVEVIO ("1020"), which
            // Configuration checks by splitting the id at the space.
            dev.iDeviceType = 33500;
            dev.iVendorId = 1020;
            dev.DeviceType = "1020 0001";
            // Each additional parameter carries an id, a value string, a length, a type and a
            // column name. Only the second sets a column index.
            DeviceScanAdditionalParameters par = new DeviceScanAdditionalParameters();
            par.lParameterID = 10600;
            par.stValue = Convert.ToString(0);
            par.wLen = 8;
            par.wType = 2;
            par.stColumnName = "test";
            dev.AdditionalParams.Add(par);
            par = new DeviceScanAdditionalParameters();
            par.lParameterID = 10601;
            par.stValue = Convert.ToString(1);
            par.wLen = 16;
            par.wType = 3;
            par.stColumnName = "test";
            par.nColumnIndex = 2;
            dev.AdditionalParams.Add(par);
            l.Add(dev);
            return l;
        }


        /// <summary>
        /// The result is a 20-byte connector record followed by 16 bytes per parameter. For
        /// example, 2 parameters give 20 + 32 = 52 bytes. The wrapper uses index -1, no parent and
        /// an empty path.
        /// </summary>
        private byte[] GetByteArray(IConnector5 rootConnector)
        {
            IoConfigConnector connector = new IoConfigConnector(rootConnector, -1, null, string.Empty);
            byte[] connByteArray = this.GetByteArrayOfConnector(connector);
            byte[] paramByteArray = this.GetByteArrayOfParameters(connector);
            byte[] bufferByteArray = new byte[connByteArray.Length + paramByteArray.Length];
            Array.Copy(connByteArray, bufferByteArray, connByteArray.Length);
            // The parameter block is copied directly after the connector record.
            Array.Copy(paramByteArray, 0, bufferByteArray, connByteArray.Length, paramByteArray.Length);
            return bufferByteArray;
        }

        private byte[] GetByteArrayOfConnector(IoConfigConnector connector)
        {
            // The record size matches the 20 bytes per connector that Configuration reserves.
            // Fields are written from offset 0, and any bytes not written stay zero.
            byte[] desArray = new byte[20];
            int Offset = 0;
            byte[] arrayConnectorModuleType = BitConverter.GetBytes(connector.ConnectorModuleType);
            // Reversing turns the little-endian bytes that BitConverter gives on typical x86 hosts
            // into big-endian order, like the rest of the file format.
            Array.Reverse(arrayConnectorModuleType);
            byte[] arrayDiagnosticFlag = BitConverter.GetBytes(connector.DiagnosticFlag);
            Array.Reverse(arrayDiagnosticFlag);
            byte[] arrayNumberOfParameters = BitConverter.GetBytes(connector.NumberOfParameters);
            Array.Reverse(arrayNumberOfParameters);
            byte[] arrayOffsetToParameterList = BitConverter.GetBytes(connector.OffsetToParameterList);
            Array.Reverse(arrayOffsetToParameterList);
            byte[] arrayOffsetToFatherNode = BitConverter.GetBytes(connector.OffsetToFatherNode);
            Array.Reverse(arrayOffsetToFatherNode);

            Array.Copy(arrayConnectorModuleType, 0, desArray, Offset, arrayConnectorModuleType.Length);
            Offset += arrayConnectorModuleType.Length;
            Array.Copy(arrayDiagnosticFlag, 0, desArray, Offset, arrayDiagnosticFlag.Length);
            Offset += arrayDiagnosticFlag.Length;
            Array.Copy(arrayNumberOfParameters, 0, desArray, Offset, arrayNumberOfParameters.Length);
            Offset += arrayNumberOfParameters.Length;
            return desArray;
        }

        private byte[] GetByteArrayOfParameters(IoConfigConnector rootConnector)
        {
            // The buffer holds 16 bytes per parameter. With 3 parameters it is 48 bytes, and
            // parameter i lands at byte i * 16.
            byte[] bufferByteArray = new byte[rootConnector.NumberOfParameters * 16];
            for (int i = 0; i < rootConnector.NumberOfParameters; i++)
            {
                IIoConfigParameter par = rootConnector.Parameters[i];
                byte[] parByteArray = new byte[16];
                int OffsetParamtoer = 0;

                byte[] arrayID = BitConverter.GetBytes(par.ID);
                Array.Reverse(arrayID);
                byte[] arrayValueOrPointer = BitConverter.GetBytes(par.ValueOrPointer);
                Array.Reverse(arrayValueOrPointer);
                byte[] arrayDatatype = BitConverter.GetBytes(par.DataType);
                Array.Reverse(arrayDatatype);
                byte[] arrayLengthInBits = BitConverter.GetBytes(par.LengthInBits);
                Array.Reverse(arrayLengthInBits);
                // Flag is cast to int so it serializes as a 4-byte value like the other fields.
                byte[] arrayFlag = BitConverter.GetBytes((int)par.Flag);
                Array.Reverse(arrayFlag);

                Array.Copy(arrayID, 0, parByteArray, OffsetParamtoer, arrayID.Length);
                OffsetParamtoer += arrayID.Length;
                Array.Copy(arrayValueOrPointer, 0, parByteArray, OffsetParamtoer, arrayValueOrPointer.Length);
                OffsetParamtoer += arrayValueOrPointer.Length;
                Array.Copy(arrayDatatype, 0, parByteArray, OffsetParamtoer, arrayDatatype.Length);
                OffsetParamtoer += arrayDatatype.Length;
                Array.Copy(arrayLengthInBits, 0, parByteArray, OffsetParamtoer, arrayLengthInBits.Length);
                OffsetParamtoer += arrayLengthInBits.Length;
                Array.Copy(arrayFlag, 0, parByteArray, OffsetParamtoer, arrayFlag.Length);
                OffsetParamtoer += arrayFlag.Length;

                // Exactly 16 bytes of each parameter record are copied into its slot.
                Array.Copy(parByteArray, 0, bufferByteArray, i * 16, 16);
            }
            return bufferByteArray;
        }
        /// <summary>
        /// End scan Service
        /// </summary>
        public void EndScanService(IAsyncResult asyncResult)
        {
        }
        /// <summary>
        /// set configuration settings for connecting to the Gateway
        /// </summary>
        public void SetConfigurationSettings()
        {
            // Set up the current variables into a format the DTMs understand
            IntPtr dd_Default = IntPtr.Zero;
            IntPtr dt_Default = IntPtr.Zero;
            // These default handles live only for this call and are destroyed in the finally
            // block.
            GHGatewayParameters Gpdefault = new GHGatewayParameters();

            IntPtr hddTest = IntPtr.Zero;

            try
            {
                dd_Default = GatewayAccess.GHndDevDescCreate(string.Empty, string.Empty, string.Empty);                //...there is no DLL-Export
                dt_Default = GatewayAccess.GHndDevTabCreate();    //and no mehod for copying device description objects.

                GatewayAccess.GHndClientInitGP(ref Gpdefault);

                GHDialogParameters Dpin = new GHDialogParameters();
                IntPtr dpTest = Marshal.AllocHGlobal(Marshal.SizeOf(Dpin));
                Marshal.StructureToPtr(Dpin, dpTest, false);

                GatewayAccess.GHndClientInitGP(ref Dpin.gpIn);
                GatewayAccess.GHndClientInitGP(ref Dpin.gpOut);
                // The dialog works on duplicates, so cancelling leaves m_dd and m_dt unchanged.
                Dpin.hddCurrent = GatewayAccess.GHndDevDescDuplicate(m_dd);
                Dpin.hdtUser = GatewayAccess.GHndDevTabDuplicate(m_dt);
                Dpin.pszCaption = null;

                // The dialog result is compared with the Win32 IDOK value, 1.
                if (GatewayAccess.GHndClientParameterDialog(this.Handle, ref Dpin) == (IntPtr)DialogBoxCommandIDs.IDOK)
                {
                    // Copy the results over the current values

                    GatewayAccess.GHndClientCopyGP(ref m_gd, ref Dpin.gpOut);
                    // On OK the dialog's chosen description and table are assigned into the member
                    // handles. The dialog's parameter sets and duplicate handles are then
                    // released.
                    GatewayAccess.GHndDevDescAssign(m_dd, Dpin.hddCurrent);
                    GatewayAccess.GHndDevTabAssign(m_dt, Dpin.hdtUser);
                    GatewayAccess.GHndClientClearGP(ref Dpin.gpIn);
                    GatewayAccess.GHndClientClearGP(ref Dpin.gpOut);

                    GatewayAccess.GHndDevDescDestroy(Dpin.hddCurrent);
                    GatewayAccess.GHndDevTabDestroy(Dpin.hdtUser);
                }
                else
                {
                    // The result is not IDOK, so exit....
                    return;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Remember to tidy up refs to all HNDs that have been created
                GatewayAccess.GHndDevDescDestroy(dd_Default);
                // Runs on OK, on cancel and on exceptions alike.
                GatewayAccess.GHndDevTabDestroy(dt_Default);
            }
        }
        /// <summary>
        /// Login to the Device  
        /// </summary>
        public void LoginToDevice()
        {
            // The channel is opened only if the gateway connect returns a non-zero handle;
            // otherwise m_ulChannel is set to COMM_BAD_CHANNEL.
            if (GatewayAccess.GHndClientConnectGatewayPassword(this.Handle, "", ref m_gd) !=
                 System.IntPtr.Zero)
            {
                // Opens the channel on the current device description with this window as the
                // message target.
                SetChannel(GatewayAccess.GHndSymOpenChannelEx(m_dd, 0, this.Handle,
                       (uint)WM_GATEWAYMESSAGE, m_ulBufferSize));
            }
            else
            {
                SetChannel(COMM_BAD_CHANNEL);
            }
            // If the connect failed, m_ulChannel now holds COMM_BAD_CHANNEL.
            if (GetChannel() == COMM_BAD_CHANNEL)
            {
                // The error is shown to the user before the exception leaves. TestGateway's
                // finally then still calls LogoutFromDevice.
                SystemInstances.Engine.MessageService.Error(Properties.Resources.ERRBADCHANNEL);
                throw new Exception();
            }
        }
        /// <summary>
        /// Logout from the device
        /// </summary>
        public void LogoutFromDevice()
        {
            // Closes the channel and fetches the logout result for the same channel, then resets
            // it to the sentinel and disconnects. Through TestGateway this also runs after a
            // failed login.
            GatewayAccess.GHndSymCloseChannel(GetChannel());
            GatewayAccess.GHndSymLogoutResult(GetChannel());
            SetChannel(COMM_BAD_CHANNEL);
            GatewayAccess.GHndClientDisconnectGateway();
        }
        private uint GetChannel()
        {
            return m_ulChannel;
        }
        private void SetChannel(uint ulChannel)
        {
            m_ulChannel = ulChannel;
        }
        /// <summary>
        /// Defines the size of the target buffer ( Max data which can be read at once)
        /// </summary>
        private void SetTargetBufferSize(uint ulBufferSize)
        {
            m_ulBufferSize = ulBufferSize;
        }
    }

    /// <summary>
    /// Has no members. TestGateway creates one during a scan.
    /// </summary>
    public class ScanResult
    {
    }

    /// <summary>
    /// Standard Win32 dialog result ids. SetConfigurationSettings uses IDOK.
    /// </summary>
    internal static class DialogBoxCommandIDs
    {
        public static int IDOK = 1;
        public static int IDCANCEL = 2;
        public static int IDABORT = 3;
        public static int IDRETRY = 4;
        public static int IDIGNORE = 5;
        public static int IDYES = 6;
        public static int IDNO = 7;
    }
}
