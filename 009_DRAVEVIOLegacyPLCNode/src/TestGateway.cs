/*
 * Implements the device scanner gateway. ScanForDevices creates a hidden GatewayMessages window,
 * runs the gateway settings dialog, logs in, scans the root device's second connector and always
 * logs out in a finally block. The remaining members either do nothing or throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceScan;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Scanner Gateway for scanning and getting information of Devices which connected to CAN-Bus
    /// </summary>
    [TypeGuid("{EC3CFCC6-B54E-4f2e-95C2-FD5CEB6579F8}")]
    public class TestGateway : IScannerGateway
    {
        List<ScannerDeviceItem> IScannerGateway.ScanForDevices(IDeviceObject rootdevice)
        {
            GatewayMessages messages = new GatewayMessages();
            try
            {
                // Show creates the window and its handle, which the gateway calls post messages
                // to. The empty bounds, minimized state and hiding keep it out of sight.
                messages.Bounds = Rectangle.Empty;
                messages.WindowState = FormWindowState.Minimized;
                messages.Show();
                messages.Visible = false;
                // If the user cancels the dialog, this returns quietly and login proceeds with
                // whatever m_gd already holds.
                messages.SetConfigurationSettings();
                messages.LoginToDevice();
                ScanResult scanResult = new ScanResult();
                // Uses the second connector of the root device, cast to IConnector5, which gives
                // null if it is not one.
                return messages.ScanCurrentNode(rootdevice.Connectors[1] as IConnector5);
                
             }
            finally
            {
                // Logout runs on every exit path, including an exception thrown by LoginToDevice.
                messages.LogoutFromDevice();
            }
        }
        public void StartScanning()
        {
        }
        private void CBBeginScanService(IAsyncResult writeFileResult)
        {
            MessageBox.Show("hAAAALLLOo2");
        }
        public void IdentifyDevice(IDeviceObject rootdevice, ScannerDeviceItem scandevice, bool bIdentifyOn) 
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public void NominateDevice(IDeviceObject rootdevice, ScannerDeviceItem scandevice) 
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
