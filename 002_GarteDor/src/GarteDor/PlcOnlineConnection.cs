/*
 * Manages one gateway connection to a controller and forwards scan and configuration commands to a
 * netX diagnostic object. Gateway parameters and a device description are either chosen in a
 * dialog by SetConfigurationSettings or restored from the project by
 * LoadGatewaySettingsFromDeviceObject. Login then connects to the gateway and opens the channel
 * that later writes and reads use. LogintoScanForSlaves logs in and pings the coupler, and
 * InitScanForSlaves creates the DiagObjectNetX that the forwarding methods such as SetLED and
 * ScanForSlaves call into. LogoutFromDevice closes the channel and raises OnLogout. The serial
 * flag, taken from the device name, sets every reply wait to 400 ms instead of 100 ms.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;

namespace GarteDor
{
	public class PlcOnlineConnection
	{
        const int WM_USER = 0x0400;
        /// <summary>
        /// Passed to GHndSymOpenChannelEx as the message id for the parent window.
        /// </summary>
        const int WM_GATEWAYMESSAGE = 0x3733;
        /// <summary>
        /// Marks the channel as not open. LoginToDevice tests against it and LogoutFromDevice
        /// resets Channel to it.
        /// </summary>
        const uint COMM_BAD_CHANNEL = 0xFFFFFFFF;

        public event System.EventHandler OnLogout;
        /// <summary>
        /// Guid of the coupler device object in the primary project, looked up by
        /// LogintoScanForSlaves. It is separate from connectedPlcGuid, which keys the stored
        /// gateway settings.
        /// </summary>
        public Guid connectedGuid;
        public bool bRefreshEndCalled = false;

        /// <summary>
        /// Set when the device description name contains "serial" or "RS232". It lengthens every
        /// wait between a write and a read.
        /// </summary>
        public bool bIsSerialConnection = false;
        /// <summary>
        /// Handle from GHndDevDescCreate in Initialize. It is replaced when saved settings are
        /// loaded, and the dialog works on a duplicate of it.
        /// </summary>
        private nint m_dd;
		private nint m_dt;
		private GHGatewayParameters m_gd;
		private uint m_ulChannel = COMM_BAD_CHANNEL;
        private uint m_ulBufferSize = 0;
        private bool isOnline = false;
        private System.Collections.Generic.List<Guid> slaveDevices = new System.Collections.Generic.List<Guid>();
        private Guid connectedPlcGuid;
        private string instanceName;
        /// <summary>
        /// Set by InitScanForSlaves and null until then.
        /// </summary>
        private DiagObjectNetX DiagObj;

        /// <summary>
        /// Creates the native handles first. If that fails, the exception is logged and rethrown,
        /// so no object is built.
        /// </summary>
        public PlcOnlineConnection( Guid conGuid)
        {
            Initialize();
            this.connectedPlcGuid = conGuid;
        }

        #region ConnectionHandling
        /// <summary>
        /// Shows the gateway parameter dialog on working copies of the current parameters and
        /// handles. Only on OK are the results written back, the serial flag updated and the
        /// settings stored in the project. Returns false on cancel or on any exception, which is
        /// logged.
        /// </summary>
        internal bool SetConfigurationSettings()
        {
            nint m_dd_temp;
            GHDialogParameters dp;
            dp = new GHDialogParameters();
            GatewayAccess.GHndClientInitGP(ref dp.gpIn);
            GatewayAccess.GHndClientInitGP(ref dp.gpOut);

            // Clearing dp.gpIn before the copy makes the dialog start exactly from the current
            // m_gd.
            GatewayAccess.GHndClientClearGP(ref dp.gpIn);
            GatewayAccess.GHndClientCopyGP(ref dp.gpIn, ref m_gd);
            GatewayAccess.GHndClientClearGP(ref dp.gpOut);

			// The dialog edits duplicates, so the real handles change only through the Assign
			// calls after OK.
			dp.hddCurrent = GatewayAccess.GHndDevDescDuplicate(m_dd);
			dp.hdtUser = GatewayAccess.GHndDevTabDuplicate(m_dt);
			dp.pszCaption = IntPtr.Zero;

            nint hParentWindow = SystemInstances.Engine.Frame.ActiveView.Control.Handle;
			try
			{
                if (GatewayAccess.GHndClientParameterDialog(hParentWindow, ref dp) == (IntPtr)DialogBoxCommandIDs.IDOK)
				{
					m_dd_temp = dp.hddCurrent;
                    nint name_ptr = GatewayAccess.GHndDevDescGetName(m_dd_temp);
                    string name_temp = Marshal.PtrToStringAnsi(name_ptr);
                    // IndexOf here is case-sensitive, so a name containing "Serial" or "rs232"
                    // leaves the flag false.
                    if ((-1 != name_temp.IndexOf("serial")) || (-1 != name_temp.IndexOf("RS232")))
                        bIsSerialConnection = true;
                    else
                        bIsSerialConnection = false;

                    // The dialog output becomes the new parameters, and the chosen description and
                    // table are assigned into the existing handles. The dialog's copies are
                    // destroyed only after those assignments have been made.
                    GatewayAccess.GHndClientCopyGP(ref m_gd, ref dp.gpOut);
					GatewayAccess.GHndDevDescAssign(m_dd, dp.hddCurrent);
					GatewayAccess.GHndDevTabAssign(m_dt, dp.hdtUser);
                    GatewayAccess.GHndClientClearGP(ref dp.gpIn);
                    GatewayAccess.GHndClientClearGP(ref dp.gpOut);
                    GatewayAccess.GHndDevDescDestroy(dp.hddCurrent);
                    GatewayAccess.GHndDevTabDestroy(dp.hdtUser);
                    instanceName = GatewayAccess.GHndDevDescGetInstanceName(m_dd);
                    // Saves both blobs under PlcGuid so that LoadGatewaySettingsFromDeviceObject
                    // can restore them later.
                    StoreGatewaySettingsInDeviceObject();
				}
				else
					return (false);
			}
            catch(Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Fatal Error during SetConfigurationSettings(gateway) occured", true);
                return (false);
            }
            return (true);
        }

		/// <summary>
		/// The online flag is set only when LoginToDevice returns true. A thrown error, such as a
		/// bad channel, is logged, shown to the user and returned as false.
		/// </summary>
		internal bool Login()
		{
			bool bLoginResult = false;
			try
			{
                bLoginResult = LoginToDevice();
                if (bLoginResult == true)
                    isOnline = true;

                return (bLoginResult);
			}
			catch(Exception ex)
			{
                ErrorLogging.ReportExcept.ReportException(ex, "Error during Login for Profinet Scan");
                SystemInstances.Engine.MessageService.Error(Properties.Resources.LoginError);
				return(false);
			}
		}

        /// <summary>
        /// This and the following forwarding methods pass the call to DiagObj. Any exception is
        /// logged and returned as false, including the one raised while DiagObj is still null
        /// before InitScanForSlaves.
        /// </summary>
        public bool SetDCPName(ProfinetScanControl ScanCtrl)
        {
            try
            {
                return (DiagObj.SetDCPName(ScanCtrl));
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in SetDCPName");
                return false;
            }
        }

        public bool SetLED(ProfinetScanControl ScanCtrl)
        {
            try
            {
                return (DiagObj.SetLED(ScanCtrl));
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in SetLED");
                return false;
            }
        }

        public bool ResetLED(ProfinetScanControl ScanCtrl)
        {
            try
            {
                return (DiagObj.ResetLED(ScanCtrl));
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in SetLED");
                return false;
            }
        }

        public bool FactoryReset(ProfinetScanControl ScanCtrl)
        {
            try
            {
                return (DiagObj.FactoryReset(ScanCtrl));
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in FactoryReset");
                return false;
            }
        }

        /// <summary>
        /// bwasZero is passed through unchanged.
        /// </summary>
        public bool SetIPAddr(ProfinetScanControl ScanCtrl, bool bwasZero)
        {
            try
            {
                return (DiagObj.SetIPAddr(ScanCtrl, bwasZero));
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in SetIPAddr");
                return false;
            }
        }

        public bool ScanForSlaves()
        {
            try
            {
                return (DiagObj.IssueScanCommand());
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in IssueScanCommand");
                return false;
            }
        }

        public bool DownloadMinimumConfig()
        {
            try
            {
                return (DiagObj.SendMinimumConfig());
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in SendMinimumConfig");
                return false;
            }
        }

        public bool DownloadMinimumConfigEnd()
        {
            try
            {
                return (DiagObj.SendMinimumConfigEnd());
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in SendMinimumConfig");
                return false;
            }
        }

        public bool StartPNETComm()
        {
            try
            {
                return (DiagObj.StartPNETCommunication());
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in StartPNETCommunication");
                return false;
            }
        }

        public bool StopPNETComm()
        {
            try
            {
                return (DiagObj.StopPNETCommunication());
            }
            catch (Exception ex)
            {
                ErrorLogging.ReportExcept.ReportException(ex, "Error in StopPNETCommunication");
                return false;
            }
        }

        /// <summary>
        /// Logs in, then checks whether the coupler object is one of the two accepted device types
        /// and pings it if so. A successful ping returns true and sets couplerIndex, whatever the
        /// login result was. Otherwise the result is simply the login result. An exception from the
        /// project lookup propagates, but only after the cursor has been reset.
        /// </summary>
        public bool LogintoScanForSlaves(ref ushort couplerIndex)
        {
            /* login and searching for correct type of coupler device;
             * return true if success
             */
            bool state = false;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
			
                state = Login();
                IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, connectedGuid);
                _3S.CoDeSys.DeviceObject.IDeviceObject deviceObject = mo.Object as _3S.CoDeSys.DeviceObject.IDeviceObject;
                /* now get the index of coupler device object for further access */
                if ((deviceObject != null) && ((deviceObject.DeviceIdentification.Type == 35690)
                    || (deviceObject.DeviceIdentification.Type == 35770)))
                {
                    DRAVEVIO.ProfinetScan.Coupler tmpCoupler = new DRAVEVIO.ProfinetScan.Coupler();
                    tmpCoupler.CouplerGuid = connectedGuid;
                    tmpCoupler.Pingable = PingCouplerNETX(tmpCoupler.CouplerGuid);
                    if (!tmpCoupler.Pingable)
                    {
                        /* retry */
                        int index = 0;
                        // One first ping plus at most two retries gives three pings at most, each
                        // waiting 100 or 400 ms.
                        while ((index < 2) && (!tmpCoupler.Pingable))   /* maximum two retries */
                        {
                            tmpCoupler.Pingable = PingCouplerNETX(tmpCoupler.CouplerGuid);
                            System.Diagnostics.Trace.WriteLine("Have to retry NETXping");
                            index++;
                        }
                    }
                    if (!tmpCoupler.Pingable)
                        System.Diagnostics.Trace.WriteLine("Ping has failed");
                    else
                    {
                        state = true;
                        // couplerIndex receives the plain object index, while the ping addressed
                        // Index + 1.
                        couplerIndex = (ushort)mo.Index;
                    }
                }
            }
            finally
            {
                Cursor.Current = null;
            }
            return (state);
        }

        /// <summary>
        /// Creates the diagnostic object for this connection and the given coupler index. It
        /// returns true whenever it returns. Exceptions from the constructor propagate, and the
        /// cursor is reset either way.
        /// </summary>
        public bool InitScanForSlaves(ushort couplerIndex)
        {
            Cursor.Current = Cursors.WaitCursor;			
			
            try
            {
				DiagObjectNetX netXObj = new DiagObjectNetX(couplerIndex, this);

				DiagObj = netXObj;
            }
            finally
            {
                Cursor.Current = null;
            }
            return (true);
        }

		/// <summary>
		/// The finally block clears the online flag and raises OnLogout even when closing or
		/// disconnecting throws. In that case the exception still propagates to the caller.
		/// </summary>
		public void LogoutFromDevice()
		{
			try
			{
				// Close the Channel
                GatewayAccess.GHndSymCloseChannel(Channel);
                Channel = COMM_BAD_CHANNEL;

				// CloseConnection
				GatewayAccess.GHndClientDisconnectGateway();
			}
			finally
			{
                isOnline = false;
                if (OnLogout != null)
                    OnLogout(this, EventArgs.Empty);
			}
		}
		#endregion

        #region DataIO
        /// <summary>
        /// Only waits, using the same delays as between the write and the read in PingCouplerNETX.
        /// </summary>
        public void SendMessage()
        {
            if (bIsSerialConnection)
                System.Threading.Thread.Sleep(400);
            else
                System.Threading.Thread.Sleep(100);
        }

		public byte[] ReceiveMessage()
		{
            byte[] ResultArray = new byte[100];
            return ResultArray;
		}

        /// <summary>
        /// The parameter blob is 8 bytes of type and size plus ulDataSize data bytes, so 120 data
        /// bytes give a 128-byte buffer. The device description is then saved at the size it
        /// reports.
        /// </summary>
        private void StoreGatewaySettingsInDeviceObject()
        {
            // save connection parameters and device description
            // The saved gateway parameters are their type and data size (4 bytes each) and the data.
            byte[] gateway_temp= new byte[8 + m_gd.ulDataSize];
            GatewayAccess.GHndClientSaveGP(ref m_gd, gateway_temp);
            DRAVEVIO.ProfinetScan.Utilities.SaveCustomItem("GatewayParameter", gateway_temp, PlcGuid);

            uint size = GatewayAccess.GHndDevDescGetSize(m_dd);
            gateway_temp= new byte[size];
            GatewayAccess.GHndDevDescSave(m_dd, gateway_temp);
            DRAVEVIO.ProfinetScan.Utilities.SaveCustomItem("GatewayDevDesc", gateway_temp, PlcGuid);
        }

        /// <summary>
        /// Restores what StoreGatewaySettingsInDeviceObject saved. If the description item is
        /// missing, it returns false after m_gd has already been loaded, and m_dd is left as it
        /// was.
        /// </summary>
        internal bool LoadGatewaySettingsFromDeviceObject()
        {
            byte[] gateway_temp = DRAVEVIO.ProfinetScan.Utilities.LoadCustomItem("GatewayParameter",PlcGuid);
            if (gateway_temp == null)
                return (false);

            GatewayAccess.GHndClientLoadGP(ref m_gd, gateway_temp);

            gateway_temp = DRAVEVIO.ProfinetScan.Utilities.LoadCustomItem("GatewayDevDesc", PlcGuid);
            if (gateway_temp == null)
                return (false);
            
            m_dd = IntPtr.Zero;
            // A new description handle receives the saved bytes, and the instance name and serial
            // flag are read from it.
            m_dd = GatewayAccess.GHndDevDescCreate(string.Empty, string.Empty, string.Empty);
            uint ert = GatewayAccess.GHndDevDescLoad(m_dd, gateway_temp);
            instanceName = GatewayAccess.GHndDevDescGetInstanceName(m_dd);

            nint name_ptr = GatewayAccess.GHndDevDescGetName(m_dd);
            string name_temp = Marshal.PtrToStringAnsi(name_ptr);
            if ((-1 != name_temp.IndexOf("serial")) || (-1 != name_temp.IndexOf("RS232")))
                bIsSerialConnection = true;
            else
                bIsSerialConnection = false;
            return(true);
        }

        /// <summary>
        /// Returns true when the reply shows an error. Byte 0 must be 0x52, the service byte the
        /// requests send, and bytes 22 and 23 must be zero. "CIF" also needs byte 29 to be zero,
        /// and "NETX" needs byte 48 to be zero. The 72-byte receive buffers cover every byte this
        /// method reads.
        /// </summary>
        private bool CheckMessageForErrors(byte[] array, string type)
        {
           /* we need to check array[0] for various errors */
            if ((array[0] != 0x52) || (array[22] != 0) || (array[23] != 0))
                return (true);   /* general failure */
            else
            {
                if (type == "CIF")
                {
                    if (array[29] != 0)
                        return (true);   /* more detailed CIF failure */
                }
                if (type == "NETX")
                {
                    if (array[48] != 0)
                        return (true);   /* more detailed NETX failure */
                }
            }
            return (false);
        }

        /// <summary>
        /// True when the firmware name contains the substring mapped to the device type. Two of the
        /// types map to the same substring. Any other type uses "@@@@@@", so it passes only if
        /// fwName contains that text.
        /// </summary>
        private bool CheckCouplerPlausibility(IMetaObject mo, string fwName)
        {
            _3S.CoDeSys.DeviceObject.IDeviceObject deviceObject = mo.Object as _3S.CoDeSys.DeviceObject.IDeviceObject;
            if (deviceObject == null)
                return (false);
            string substr = "";
            switch (deviceObject.DeviceIdentification.Type)
            {
                case 35200:
                    substr = "ENOMB";
                    break;
                case 35600:
                    substr = "ENOMB";
                    break;
                case 35550:
                    substr = "DPM";
                    break;
                case 35630:
                    substr = "CAN";
                    break;
                case 35660:
                    substr = "DNM";
                    break;
                default:
                    substr = "@@@@@@";
                    break;
            }
            if (fwName.Contains(substr))
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Builds a 64-byte request: the first 24 bytes of the serialized header, the bytes 0x10
        /// and 0x1E at offsets 52 and 53, and zeros elsewhere. It waits, reads 72 bytes, and counts
        /// the coupler as reachable only if CheckMessageForErrors passes and both 32-bit values at
        /// offsets 64 and 68 are non-zero.
        /// </summary>
        private bool PingCouplerNETX(Guid g)
        {
            IMetaObject moCouplerDevice = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, g);
            SYCON_SRV_HEADER_TYPE syconHeader;
            syconHeader = new SYCON_SRV_HEADER_TYPE();
            syconHeader.byService = 0x52;
            syconHeader.dummy  = new byte[3];
            syconHeader.dummy[0] = 0x01;
            syconHeader.abyGUID_SYCON = new byte[16]{0x11, 0x87, 0x8c, 0x8f, 0xcd, 0xbc, 0xd5, 0x11, 0x88, 0x87, 0x00, 0x40, 0x05, 0xa4, 0xdb, 0xA4};
            syconHeader.usError = 0;
            // Project object index plus one, so index 3 sends 4.
            syconHeader.usID = (ushort)(moCouplerDevice.Index + 1);

			byte[] byteMessage = new byte[0x40];
            byte[] HeaderArray = OnlineDataStructures.StructureToByteArray(syconHeader);
			System.Array.Copy(HeaderArray, 0, byteMessage, 0, 24);
			byteMessage[52] = 0x10;
			byteMessage[53] = 0x1E;

			uint ret = GatewayAccess.GHndClientWrite(Channel, byteMessage, 64);
            if (bIsSerialConnection)
                System.Threading.Thread.Sleep(400);
            else
                System.Threading.Thread.Sleep(100);
            // 72 bytes hold the 64-byte frame plus the two 32-bit values checked below.
            byte[] ReceiveBuffer = new byte[0x48];
			ret = GatewayAccess.GHndClientRead(Channel, ReceiveBuffer, 72);
			if (CheckMessageForErrors(ReceiveBuffer, "NETX") == false)
			{
				ArrayResolver arr = new ArrayResolver(ReceiveBuffer);
				uint address = arr.ToUInt32(64);
				uint version = arr.ToUInt32(68);
				if ((address != 0) && (version != 0))
				{
					return (true);
				}
			}
			return (false);
        }

        /// <summary>
        /// Sends the same request and applies the same reply test as PingCouplerNETX.
        /// </summary>
        private bool ScanForSlavesNETX(Guid g)
        {
            IMetaObject moCouplerDevice = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, g);
            SYCON_SRV_HEADER_TYPE syconHeader;
            syconHeader = new SYCON_SRV_HEADER_TYPE();
            syconHeader.byService = 0x52;
            syconHeader.dummy  = new byte[3];
            syconHeader.dummy[0] = 0x01;
            syconHeader.abyGUID_SYCON = new byte[16]{0x11, 0x87, 0x8c, 0x8f, 0xcd, 0xbc, 0xd5, 0x11, 0x88, 0x87, 0x00, 0x40, 0x05, 0xa4, 0xdb, 0xA4};
            syconHeader.usError = 0;
            syconHeader.usID = (ushort)(moCouplerDevice.Index + 1);

			byte[] byteMessage = new byte[0x40];
            byte[] HeaderArray = OnlineDataStructures.StructureToByteArray(syconHeader);
			System.Array.Copy(HeaderArray, 0, byteMessage, 0, 24);
			byteMessage[52] = 0x10;
			byteMessage[53] = 0x1E;

			uint ret = GatewayAccess.GHndClientWrite(Channel, byteMessage, 64);
            if (bIsSerialConnection)
                System.Threading.Thread.Sleep(400);
            else
                System.Threading.Thread.Sleep(100);
            byte[] ReceiveBuffer = new byte[0x48];
			ret = GatewayAccess.GHndClientRead(Channel, ReceiveBuffer, 72);
			if (CheckMessageForErrors(ReceiveBuffer, "NETX") == false)
			{
				ArrayResolver arr = new ArrayResolver(ReceiveBuffer);
				uint address = arr.ToUInt32(64);
				uint version = arr.ToUInt32(68);
				if ((address != 0) && (version != 0))
				{
					return (true);
				}
			}
			return (false);
        }
        #endregion

        #region privateRegion
        /// <summary>
        /// Connects to the gateway with an empty password and opens a channel only if the connect
        /// returns a non-zero handle. If the connect fails, Channel keeps its previous value,
        /// normally COMM_BAD_CHANNEL, and the method throws. It returns false with a log entry when
        /// GHndSymSetMotorola does not return 1.
        /// </summary>
        private bool LoginToDevice()
        {
			bool bRet = true;
            nint hParentWindow = SystemInstances.Engine.Frame.ActiveView.Control.Handle;

            // open gateway connection
            if(IntPtr.Zero != GatewayAccess.GHndClientConnectGatewayPassword(hParentWindow,"",ref m_gd))
               Channel = GatewayAccess.GHndSymOpenChannelEx(m_dd, 0, hParentWindow, WM_GATEWAYMESSAGE,m_ulBufferSize);

            if(Channel == COMM_BAD_CHANNEL)
			{
				bRet = false;
                throw new Exception(Properties.Resources.BadCommChannel);
			}

            if (((IntPtr)GatewayAccess.GHndSymSetMotorola(Channel, true)).ToInt32() != 1)
			{
				bRet = false;
                ErrorLogging.ReportExcept.ReportException(null, "Error during Initialisation of OnineDiagnostics Plugin, line ", false);
			}
			return bRet;
        }

        /// <summary>
        /// Creates the description and table handles that the dialog and the login later use.
        /// </summary>
        private void Initialize()
        {
            try
            {
                m_dd = GatewayAccess.GHndDevDescCreate(string.Empty, string.Empty, string.Empty);
                m_dt = GatewayAccess.GHndDevTabCreate();
            }
            catch (Exception exc)
            {
                ErrorLogging.ReportExcept.ReportException(exc, "Error during Initialisation of OnineDiagnostics Plugin", true);
                throw(exc);
            }
        }
		#endregion

        #region properties
		internal uint Channel
		{
			get{return m_ulChannel;}
            set{m_ulChannel = value;}
        }

        /// <summary>
        /// Changed only by Login, which sets it, and by LogoutFromDevice, which clears it.
        /// </summary>
        internal bool IsOnline
        {
            get {return isOnline;} 
        }

        /// <summary>
        /// Key under which the gateway settings are saved to and loaded from the project.
        /// </summary>
        internal Guid PlcGuid
        {
            get { return connectedPlcGuid; }
		}
		#endregion
    }
}
