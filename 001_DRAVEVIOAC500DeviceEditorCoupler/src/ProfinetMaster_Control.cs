/*
 * Shows a connector's host parameters in an editor page (a station name, an address/subnet/gateway
 * set, a first/last address range with its own subnet and gateway, and a watchdog time) and writes
 * each edit straight back. Reload looks each parameter up by its numeric id, parses the stored
 * text into the matching control, and sets bIsLoading so the controls' change events do not write
 * those same values back. Each change handler does the reverse: it converts the control's value to
 * text and assigns it to the parameter, with bAllowReload cleared so the frame's ParameterChanged
 * event does not run Reload mid-write. ConnectorEditorFrame and ConnectorId must be set before
 * Reload or any handler runs, because both look up the connector through them.
 */
using System;
using System.Windows.Forms;

using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using DRAVEVIO.AC500.DeviceEditor_Couplers.Properties;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    /// <summary>
    /// Acts as both the connector editor and its only page, so the host asks this one object for
    /// its pages and also shows it.
    /// </summary>
    public class ProfinetMaster_Control : UserControl, IEditorPage, IConnectorEditor
    {
        #region defines

		private System.Windows.Forms.GroupBox gbxWatchdog;
		private System.Windows.Forms.NumericUpDown updownTime;
		private System.Windows.Forms.CheckBox chkWatchdog;
		private System.Windows.Forms.Label lblTime;
		private System.Windows.Forms.GroupBox gbxIdentification;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ipAddress;
		private System.Windows.Forms.TextBox txtStationName;
		private System.Windows.Forms.Label lblStationsname;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl subNetMask;
		private System.Windows.Forms.Label lblIPAddress;
		private System.Windows.Forms.Label lblGateway;
		private System.Windows.Forms.Label lblSubnetmask;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl defaultGateway;
		private System.Windows.Forms.PictureBox picProfinet;
		private System.Windows.Forms.GroupBox gbxSlaveSettings;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl defaultGatewaySlave;
		private System.Windows.Forms.Label lblGatewaySlave;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ipAddressFirstSlave;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ipAddressLastSlave;
		private System.Windows.Forms.Label lblIPAddressFirstSlave;
		private System.Windows.Forms.Label lblSubnetmaskSlave;
		private System.Windows.Forms.Label lblIPAddressLastSlave;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl subNetMaskSlave;

        /// <summary>
        /// Kept from the constructor; Reload and the handlers get their connector from
        /// ConnectorEditorFrame and ConnectorId instead.
        /// </summary>
        private IDeviceObject _deviceObject;
        private IConnector _connector;

        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Cleared by each write handler for the length of its parameter write, so a
		/// ParameterChanged notification in that window skips Reload and does not refill the
		/// controls under the user.
		/// </summary>
		private bool bAllowReload = true;
		/// <summary>
		/// True while Reload fills the controls; every change handler returns at once when it is
		/// set, so loading never writes values back.
		/// </summary>
		private bool bIsLoading = false;

		/// <summary>
		/// Ids passed to GetParameter on the host parameter set; Reload and the write handlers must
		/// use the same id for each field.
		/// </summary>
		private const long PN_STATION_NAME = 130;
		private const long PN_HA_IP_ADDRESS = 256;
		private const long PN_HA_SUBNETMASK = 257;
		private const long PN_HA_DEFAULTGW = 258;
		private const long PN_SL_FRS_IP_ADDRESS = 384;
		private const long PN_SL_LST_IP_ADDRESS = 385;
		private const long PN_SL_SUBNETMASK = 386;
		private const long PN_SL_DEFAULTGW = 387;
		private const long PN_HA_WATCHDOG = 512;

        #endregion

        public ProfinetMaster_Control(IDeviceObject deviceObject, IConnector connector)
        {
            _deviceObject = deviceObject;
            _connector = connector;
            // controls initialization (Windows designer generated)
            InitializeComponent();

			// The watchdog group is hidden and the picture is moved up to the identification
			// group, but Reload still loads the watchdog parameter into the hidden controls.
			gbxWatchdog.Visible = false;
			picProfinet.Top = gbxIdentification.Top + 20;
        }

        #region designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfinetMaster_Control));
            this.gbxWatchdog = new System.Windows.Forms.GroupBox();
            this.updownTime = new System.Windows.Forms.NumericUpDown();
            this.chkWatchdog = new System.Windows.Forms.CheckBox();
            this.lblTime = new System.Windows.Forms.Label();
            this.gbxIdentification = new System.Windows.Forms.GroupBox();
            this.ipAddress = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.txtStationName = new System.Windows.Forms.TextBox();
            this.lblStationsname = new System.Windows.Forms.Label();
            this.subNetMask = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.lblGateway = new System.Windows.Forms.Label();
            this.lblSubnetmask = new System.Windows.Forms.Label();
            this.defaultGateway = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.picProfinet = new System.Windows.Forms.PictureBox();
            this.gbxSlaveSettings = new System.Windows.Forms.GroupBox();
            this.defaultGatewaySlave = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.lblGatewaySlave = new System.Windows.Forms.Label();
            this.ipAddressFirstSlave = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.ipAddressLastSlave = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.lblIPAddressFirstSlave = new System.Windows.Forms.Label();
            this.lblSubnetmaskSlave = new System.Windows.Forms.Label();
            this.lblIPAddressLastSlave = new System.Windows.Forms.Label();
            this.subNetMaskSlave = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
            this.gbxWatchdog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updownTime)).BeginInit();
            this.gbxIdentification.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProfinet)).BeginInit();
            this.gbxSlaveSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxWatchdog
            // 
            this.gbxWatchdog.Controls.Add(this.updownTime);
            this.gbxWatchdog.Controls.Add(this.chkWatchdog);
            this.gbxWatchdog.Controls.Add(this.lblTime);
            resources.ApplyResources(this.gbxWatchdog, "gbxWatchdog");
            this.gbxWatchdog.Name = "gbxWatchdog";
            this.gbxWatchdog.TabStop = false;
            // 
            // updownTime
            // 
            resources.ApplyResources(this.updownTime, "updownTime");
            this.updownTime.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.updownTime.Name = "updownTime";
            this.updownTime.ValueChanged += new System.EventHandler(this.updownTime_ValueChanged);
            // 
            // chkWatchdog
            // 
            resources.ApplyResources(this.chkWatchdog, "chkWatchdog");
            this.chkWatchdog.Name = "chkWatchdog";
            this.chkWatchdog.UseVisualStyleBackColor = true;
            this.chkWatchdog.CheckedChanged += new System.EventHandler(this.chkWatchdog_CheckedChanged);
            // 
            // lblTime
            // 
            resources.ApplyResources(this.lblTime, "lblTime");
            this.lblTime.Name = "lblTime";
            // 
            // gbxIdentification
            // 
            this.gbxIdentification.Controls.Add(this.ipAddress);
            this.gbxIdentification.Controls.Add(this.txtStationName);
            this.gbxIdentification.Controls.Add(this.lblStationsname);
            this.gbxIdentification.Controls.Add(this.subNetMask);
            this.gbxIdentification.Controls.Add(this.lblIPAddress);
            this.gbxIdentification.Controls.Add(this.lblGateway);
            this.gbxIdentification.Controls.Add(this.lblSubnetmask);
            this.gbxIdentification.Controls.Add(this.defaultGateway);
            resources.ApplyResources(this.gbxIdentification, "gbxIdentification");
            this.gbxIdentification.Name = "gbxIdentification";
            this.gbxIdentification.TabStop = false;
            // 
            // ipAddress
            // 
            this.ipAddress.BackColor = System.Drawing.SystemColors.Window;
            this.ipAddress.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipAddress.Field1Enabled = true;
            this.ipAddress.Field2Enabled = true;
            this.ipAddress.Field3Enabled = true;
            this.ipAddress.Field4Enabled = true;
            resources.ApplyResources(this.ipAddress, "ipAddress");
            this.ipAddress.MaximumSize = new System.Drawing.Size(185, 20);
            this.ipAddress.MinimumSize = new System.Drawing.Size(185, 20);
            this.ipAddress.Name = "ipAddress";
            this.ipAddress.TextBox1Value = "";
            this.ipAddress.TextBox2Value = "";
            this.ipAddress.TextBox3Value = "";
            this.ipAddress.TextBox4Value = "";
            this.ipAddress.Value = "...";
            this.ipAddress.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.ipAddress_IPChangedEvent);
            // 
            // txtStationName
            // 
            resources.ApplyResources(this.txtStationName, "txtStationName");
            this.txtStationName.Name = "txtStationName";
            this.txtStationName.TextChanged += new System.EventHandler(this.txtStationName_TextChanged);
            // 
            // lblStationsname
            // 
            resources.ApplyResources(this.lblStationsname, "lblStationsname");
            this.lblStationsname.Name = "lblStationsname";
            // 
            // subNetMask
            // 
            this.subNetMask.BackColor = System.Drawing.SystemColors.Window;
            this.subNetMask.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.subNetMask.Field1Enabled = true;
            this.subNetMask.Field2Enabled = true;
            this.subNetMask.Field3Enabled = true;
            this.subNetMask.Field4Enabled = true;
            resources.ApplyResources(this.subNetMask, "subNetMask");
            this.subNetMask.MaximumSize = new System.Drawing.Size(185, 20);
            this.subNetMask.MinimumSize = new System.Drawing.Size(185, 20);
            this.subNetMask.Name = "subNetMask";
            this.subNetMask.TextBox1Value = "";
            this.subNetMask.TextBox2Value = "";
            this.subNetMask.TextBox3Value = "";
            this.subNetMask.TextBox4Value = "";
            this.subNetMask.Value = "...";
            this.subNetMask.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.subNetMask_IPChangedEvent);
            // 
            // lblIPAddress
            // 
            resources.ApplyResources(this.lblIPAddress, "lblIPAddress");
            this.lblIPAddress.Name = "lblIPAddress";
            // 
            // lblGateway
            // 
            resources.ApplyResources(this.lblGateway, "lblGateway");
            this.lblGateway.Name = "lblGateway";
            // 
            // lblSubnetmask
            // 
            resources.ApplyResources(this.lblSubnetmask, "lblSubnetmask");
            this.lblSubnetmask.Name = "lblSubnetmask";
            // 
            // defaultGateway
            // 
            this.defaultGateway.BackColor = System.Drawing.SystemColors.Window;
            this.defaultGateway.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.defaultGateway.Field1Enabled = true;
            this.defaultGateway.Field2Enabled = true;
            this.defaultGateway.Field3Enabled = true;
            this.defaultGateway.Field4Enabled = true;
            resources.ApplyResources(this.defaultGateway, "defaultGateway");
            this.defaultGateway.MaximumSize = new System.Drawing.Size(185, 20);
            this.defaultGateway.MinimumSize = new System.Drawing.Size(185, 20);
            this.defaultGateway.Name = "defaultGateway";
            this.defaultGateway.TextBox1Value = "";
            this.defaultGateway.TextBox2Value = "";
            this.defaultGateway.TextBox3Value = "";
            this.defaultGateway.TextBox4Value = "";
            this.defaultGateway.Value = "...";
            this.defaultGateway.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.defaultGateway_IPChangedEvent);
            // 
            // picProfinet
            // 
            resources.ApplyResources(this.picProfinet, "picProfinet");
            this.picProfinet.Name = "picProfinet";
            this.picProfinet.TabStop = false;
            // 
            // gbxSlaveSettings
            // 
            this.gbxSlaveSettings.Controls.Add(this.defaultGatewaySlave);
            this.gbxSlaveSettings.Controls.Add(this.lblGatewaySlave);
            this.gbxSlaveSettings.Controls.Add(this.ipAddressFirstSlave);
            this.gbxSlaveSettings.Controls.Add(this.ipAddressLastSlave);
            this.gbxSlaveSettings.Controls.Add(this.lblIPAddressFirstSlave);
            this.gbxSlaveSettings.Controls.Add(this.lblSubnetmaskSlave);
            this.gbxSlaveSettings.Controls.Add(this.lblIPAddressLastSlave);
            this.gbxSlaveSettings.Controls.Add(this.subNetMaskSlave);
            resources.ApplyResources(this.gbxSlaveSettings, "gbxSlaveSettings");
            this.gbxSlaveSettings.Name = "gbxSlaveSettings";
            this.gbxSlaveSettings.TabStop = false;
            // 
            // defaultGatewaySlave
            // 
            this.defaultGatewaySlave.BackColor = System.Drawing.SystemColors.Window;
            this.defaultGatewaySlave.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.defaultGatewaySlave.Field1Enabled = true;
            this.defaultGatewaySlave.Field2Enabled = true;
            this.defaultGatewaySlave.Field3Enabled = true;
            this.defaultGatewaySlave.Field4Enabled = true;
            resources.ApplyResources(this.defaultGatewaySlave, "defaultGatewaySlave");
            this.defaultGatewaySlave.MaximumSize = new System.Drawing.Size(185, 20);
            this.defaultGatewaySlave.MinimumSize = new System.Drawing.Size(185, 20);
            this.defaultGatewaySlave.Name = "defaultGatewaySlave";
            this.defaultGatewaySlave.TextBox1Value = "";
            this.defaultGatewaySlave.TextBox2Value = "";
            this.defaultGatewaySlave.TextBox3Value = "";
            this.defaultGatewaySlave.TextBox4Value = "";
            this.defaultGatewaySlave.Value = "...";
            this.defaultGatewaySlave.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.defaultGatewaySlave_IPChangedEvent);
            // 
            // lblGatewaySlave
            // 
            resources.ApplyResources(this.lblGatewaySlave, "lblGatewaySlave");
            this.lblGatewaySlave.Name = "lblGatewaySlave";
            // 
            // ipAddressFirstSlave
            // 
            this.ipAddressFirstSlave.BackColor = System.Drawing.SystemColors.Window;
            this.ipAddressFirstSlave.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipAddressFirstSlave.Field1Enabled = true;
            this.ipAddressFirstSlave.Field2Enabled = true;
            this.ipAddressFirstSlave.Field3Enabled = true;
            this.ipAddressFirstSlave.Field4Enabled = true;
            resources.ApplyResources(this.ipAddressFirstSlave, "ipAddressFirstSlave");
            this.ipAddressFirstSlave.MaximumSize = new System.Drawing.Size(185, 20);
            this.ipAddressFirstSlave.MinimumSize = new System.Drawing.Size(185, 20);
            this.ipAddressFirstSlave.Name = "ipAddressFirstSlave";
            this.ipAddressFirstSlave.TextBox1Value = "";
            this.ipAddressFirstSlave.TextBox2Value = "";
            this.ipAddressFirstSlave.TextBox3Value = "";
            this.ipAddressFirstSlave.TextBox4Value = "";
            this.ipAddressFirstSlave.Value = "...";
            this.ipAddressFirstSlave.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.ipAddressFirstSlave_IPChangedEvent);
            // 
            // ipAddressLastSlave
            // 
            this.ipAddressLastSlave.BackColor = System.Drawing.SystemColors.Window;
            this.ipAddressLastSlave.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipAddressLastSlave.Field1Enabled = true;
            this.ipAddressLastSlave.Field2Enabled = true;
            this.ipAddressLastSlave.Field3Enabled = true;
            this.ipAddressLastSlave.Field4Enabled = true;
            resources.ApplyResources(this.ipAddressLastSlave, "ipAddressLastSlave");
            this.ipAddressLastSlave.MaximumSize = new System.Drawing.Size(185, 20);
            this.ipAddressLastSlave.MinimumSize = new System.Drawing.Size(185, 20);
            this.ipAddressLastSlave.Name = "ipAddressLastSlave";
            this.ipAddressLastSlave.TextBox1Value = "";
            this.ipAddressLastSlave.TextBox2Value = "";
            this.ipAddressLastSlave.TextBox3Value = "";
            this.ipAddressLastSlave.TextBox4Value = "";
            this.ipAddressLastSlave.Value = "...";
            this.ipAddressLastSlave.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.ipAddressLastSlave_IPChangedEvent);
            // 
            // lblIPAddressFirstSlave
            // 
            resources.ApplyResources(this.lblIPAddressFirstSlave, "lblIPAddressFirstSlave");
            this.lblIPAddressFirstSlave.Name = "lblIPAddressFirstSlave";
            // 
            // lblSubnetmaskSlave
            // 
            resources.ApplyResources(this.lblSubnetmaskSlave, "lblSubnetmaskSlave");
            this.lblSubnetmaskSlave.Name = "lblSubnetmaskSlave";
            // 
            // lblIPAddressLastSlave
            // 
            resources.ApplyResources(this.lblIPAddressLastSlave, "lblIPAddressLastSlave");
            this.lblIPAddressLastSlave.Name = "lblIPAddressLastSlave";
            // 
            // subNetMaskSlave
            // 
            this.subNetMaskSlave.BackColor = System.Drawing.SystemColors.Window;
            this.subNetMaskSlave.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.subNetMaskSlave.Field1Enabled = true;
            this.subNetMaskSlave.Field2Enabled = true;
            this.subNetMaskSlave.Field3Enabled = true;
            this.subNetMaskSlave.Field4Enabled = true;
            resources.ApplyResources(this.subNetMaskSlave, "subNetMaskSlave");
            this.subNetMaskSlave.MaximumSize = new System.Drawing.Size(185, 20);
            this.subNetMaskSlave.MinimumSize = new System.Drawing.Size(185, 20);
            this.subNetMaskSlave.Name = "subNetMaskSlave";
            this.subNetMaskSlave.TextBox1Value = "";
            this.subNetMaskSlave.TextBox2Value = "";
            this.subNetMaskSlave.TextBox3Value = "";
            this.subNetMaskSlave.TextBox4Value = "";
            this.subNetMaskSlave.Value = "...";
            this.subNetMaskSlave.IPChangedEvent += new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl.IPChangedEventHandler(this.subNetMaskSlave_IPChangedEvent);
            // 
            // ProfinetMaster_Control
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbxSlaveSettings);
            this.Controls.Add(this.picProfinet);
            this.Controls.Add(this.gbxWatchdog);
            this.Controls.Add(this.gbxIdentification);
            this.Name = "ProfinetMaster_Control";
            this.gbxWatchdog.ResumeLayout(false);
            this.gbxWatchdog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updownTime)).EndInit();
            this.gbxIdentification.ResumeLayout(false);
            this.gbxIdentification.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProfinet)).EndInit();
            this.gbxSlaveSettings.ResumeLayout(false);
            this.gbxSlaveSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region overrides
        /// <summary>
        /// Hides the <see cref="GenericEditor_Control"/>.
        /// </summary>
        public bool HideGenericEditor
        {
            // Returning true tells the host to show only this page in place of the generic
            // parameter editor.
            get { return true; }
        }
        /// <summary>
        /// Returns the editor pages for the device. 
        /// </summary>
        public IEditorPage[] Pages
        {
            get
            {
                // A one-element array holding this control, which is its own single editor page.
                IEditorPage[] pages = new IEditorPage[1];
                pages[0] = this;
                return pages;
            }
        }

        public void Reload()
        {
			// Reload passes false to GetConnector, while the write handlers pass true.
			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, false);
			IParameterSet parameterSet = conn.HostParameterSet;
			// Set before any control changes, so the TextChanged, IPChanged and ValueChanged
			// events raised below return early.
			bIsLoading = true;
			
			//station name
			IParameter param = null;
			// With no host parameter set, nothing is loaded and the controls keep their current
			// values.
			if (parameterSet == null) return;
			param = parameterSet.GetParameter(PN_STATION_NAME); 
			if (null != param)
			{
				String strStation = ((IDataElement)param).Value;
				// Station names are stored in single quotes; 'PLC1' loads as PLC1, and text
				// without both quotes loads unchanged.
				if (strStation.StartsWith("'") && strStation.EndsWith("'"))
					txtStationName.Text = strStation.Substring(1, strStation.Length - 2);
				else
					txtStationName.Text = strStation;
			}
			//ip address
			IConverterFromIEC fromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			// Filled in by GetInteger on each call and reused for every token of every address.
			TypeClass typeClass = default(TypeClass);
			object value = null;
			// Starts all zero, so a stored array with fewer than four elements leaves the trailing
			// bytes 0.
			byte[] ipArray = new byte[4];
			String strArray = "";

			param = parameterSet.GetParameter(PN_HA_IP_ADDRESS); 
			if (param != null)
			{
				strArray = ((IDataElement)param).Value;
				// Splitting on the brackets and commas and dropping empty entries turns
				// "[192,168,0,10]" into four tokens, which GetInteger parses as integer literals
				// before each is converted to a byte.
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				ipAddress.SetAddressBytes(ipArray);
			}

			param = parameterSet.GetParameter(PN_HA_SUBNETMASK);
			if (param != null)
			{
				// A fresh array for each parameter keeps bytes from the previous address out of
				// this one when fewer than four tokens are stored.
				ipArray = new byte[4];
				strArray = ((IDataElement)param).Value;
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				subNetMask.SetAddressBytes(ipArray);
			}

			param = parameterSet.GetParameter(PN_HA_DEFAULTGW);
			if (param != null)
			{
				ipArray = new byte[4];
				strArray = ((IDataElement)param).Value;
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				defaultGateway.SetAddressBytes(ipArray);
			}

			param = parameterSet.GetParameter(PN_SL_FRS_IP_ADDRESS);
			if (param != null)
			{
				ipArray = new byte[4];
				strArray = ((IDataElement)param).Value;
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				ipAddressFirstSlave.SetAddressBytes(ipArray);
			}

			param = parameterSet.GetParameter(PN_SL_LST_IP_ADDRESS);
			if (param != null)
			{
				ipArray = new byte[4];
				strArray = ((IDataElement)param).Value;
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				ipAddressLastSlave.SetAddressBytes(ipArray);
			}

			param = parameterSet.GetParameter(PN_SL_SUBNETMASK);
			if (param != null)
			{
				ipArray = new byte[4];
				strArray = ((IDataElement)param).Value;
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				subNetMaskSlave.SetAddressBytes(ipArray);
			}

			param = parameterSet.GetParameter(PN_SL_DEFAULTGW);
			if (param != null)
			{
				ipArray = new byte[4];
				strArray = ((IDataElement)param).Value;
				string[] arrSplit = strArray.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arrSplit.Length; i++)
				{
					fromIEC.GetInteger(arrSplit[i], ref value, ref typeClass);
					ipArray[i] = Convert.ToByte(value);
				}
				defaultGatewaySlave.SetAddressBytes(ipArray);
			}

			//Watchdog time
			param = parameterSet.GetParameter(PN_HA_WATCHDOG);
			if (null != param)
			{
				strArray = ((IDataElement)param).Value;
				// Both an empty string and "0" mean the watchdog is off; the two write handlers
				// produce one or the other.
				if (strArray == "" || strArray == "0")
				{
					chkWatchdog.Checked = false;
					updownTime.Value = 0;
				}
				else
				{
					int nValue = 0;
					// Text that does not parse leaves nValue at 0, and the checkbox is still
					// checked because the stored text was neither empty nor "0".
					try
					{
						nValue = Convert.ToInt32(strArray);
					}
					catch { }
					chkWatchdog.Checked = true;
					updownTime.Value = nValue;
				}
			}
			
			// Set here because chkWatchdog_CheckedChanged returns early during loading and so
			// never enables or disables the spin box itself.
			updownTime.Enabled = chkWatchdog.Checked;
			bIsLoading = false;
		}

        /// <summary>
        /// Every edit is written to its parameter as it happens, so nothing is pending when the
        /// host asks for a save.
        /// </summary>
        public void Save(bool bCommit)
        {
            // Nothing to do here
        }

        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }


        public System.Drawing.Icon Icon
        {
            get { return null; }
        }

        public string PageName
        {
            get { return Resources.PageName_PNIO_Master; }
        }

        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get { return _connectorFrame; }
            // Detaches Param_Changed from the old frame before attaching it to the new one, so
            // only one frame drives Reload. A null value detaches the handler but leaves the old
            // frame stored.
            set
            {
                if (_connectorFrame != null)
                {
                    _connectorFrame.ParameterChanged -= new ParameterChangedEventHandler(Param_Changed);
                }

                if (value == null)
                    return;
                _connectorFrame = value;
                _connectorFrame.ParameterChanged += new ParameterChangedEventHandler(Param_Changed);

            }
        }

        private IConnectorEditorFrame _connectorFrame;
        private int _iConnectorId;
        public int ConnectorId
        {
            get { return _iConnectorId; }
            set { _iConnectorId = value; }
        }

        /// <summary>
        /// Returns no filter delegate.
        /// </summary>
        public HideParameterDelegate GetParameterFilter()
        {
            return null;
        }


        #endregion

        /// <summary>
        /// Reloads the controls if parameter changes occur.
        /// </summary>
        private void Param_Changed(object sender, ParameterChangedEventArgs e)
        {
            // Skipped while a write handler has bAllowReload cleared; at any other time an outside
            // parameter change refreshes all fields.
            if (bAllowReload)
                Reload();
        }

        #region IEditorPage Members


        public string PageIdentifier
        {
			// A fixed identifier for this page.
			get { return "DRAVEVIO_PNIO_Master_ConfigPage"; }
        }

        #endregion

		private void txtStationName_TextChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;

			// Write handlers pass true to GetConnector, unlike Reload.
			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				//station name
				IParameter param = conn.HostParameterSet.GetParameter(PN_STATION_NAME); ;
				if (null != param)
				{
					String strStation = txtStationName.Text;
					// Quotes are added only when the text has neither a leading nor a trailing
					// quote: PLC1 is stored as 'PLC1', while 'PLC1 or 'PLC1' is stored as typed.
					if (!strStation.StartsWith("'") && !strStation.EndsWith("'"))
					{
						strStation = "'" + txtStationName.Text + "'";
					}
					((IDataElement)param).Value = strStation;
				}
				bAllowReload = true;
			}
		}

		private void ipAddress_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_HA_IP_ADDRESS);
				if (null != param)
				{
					// The converter runs in hexadecimal display mode, so each byte is written as
					// the integer literal that mode produces.
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = ipAddress.GetAddressInBytes();
					String strArray = "[";
					// Builds the array text in the same bracket-and-comma form Reload splits, e.g.
					// bytes 192,168,0,10 become "[" + four literals joined by commas + "]".
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i== 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Same write-back as the address handler, for the subnet mask parameter.
		/// </summary>
		private void subNetMask_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_HA_SUBNETMASK);
				if (null != param)
				{
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = subNetMask.GetAddressInBytes();
					String strArray = "[";
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i == 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Same write-back as the address handler, for the default gateway parameter.
		/// </summary>
		private void defaultGateway_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_HA_DEFAULTGW);
				if (null != param)
				{
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = defaultGateway.GetAddressInBytes();
					String strArray = "[";
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i == 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// A value is stored only while the checkbox is checked; an unchecked box stores an empty
		/// string, which Reload treats as off.
		/// </summary>
		private void updownTime_ValueChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_HA_WATCHDOG);
				if (null != param)
				{
					// For example, checked with 100 in the spin box stores "100", and Reload reads
					// it back as checked with 100.
					if (chkWatchdog.Checked)
						((IDataElement)param).Value = updownTime.Value.ToString();
					else
						((IDataElement)param).Value = "";
				}
				bAllowReload = true;
			}
		}

		private void chkWatchdog_CheckedChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			// Runs before the connector lookup, so the spin box follows the checkbox even when the
			// lookup returns null.
			updownTime.Enabled = chkWatchdog.Checked;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_HA_WATCHDOG);
				if (null != param)
				{
					if (chkWatchdog.Checked)
						((IDataElement)param).Value = updownTime.Value.ToString();
					else
					{
						((IDataElement)param).Value = "0";
						// If the spin box held a non-zero value, this raises
						// updownTime_ValueChanged, which sees the box unchecked and writes an
						// empty string over the "0" just stored; Reload reads either one as off.
						updownTime.Value = 0;
					}
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Same write-back as the address handler, for the first address of the range.
		/// </summary>
		private void ipAddressFirstSlave_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_SL_FRS_IP_ADDRESS);
				if (null != param)
				{
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = ipAddressFirstSlave.GetAddressInBytes();
					String strArray = "[";
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i == 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Same write-back as the address handler, for the last address of the range.
		/// </summary>
		private void ipAddressLastSlave_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_SL_LST_IP_ADDRESS);
				if (null != param)
				{
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = ipAddressLastSlave.GetAddressInBytes();
					String strArray = "[";
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i == 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Same write-back as the address handler, for the range's subnet mask.
		/// </summary>
		private void subNetMaskSlave_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_SL_SUBNETMASK);
				if (null != param)
				{
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = subNetMaskSlave.GetAddressInBytes();
					String strArray = "[";
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i == 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Same write-back as the address handler, for the range's default gateway.
		/// </summary>
		private void defaultGatewaySlave_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;

			IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (null != conn)
			{
				bAllowReload = false;
				IParameter param = conn.HostParameterSet.GetParameter(PN_SL_DEFAULTGW);
				if (null != param)
				{
					IConverterToIEC toIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] ipArray = new byte[4];
					ipArray = defaultGatewaySlave.GetAddressInBytes();
					String strArray = "[";
					for (int i = 0; i < 4; i++)
					{
						String str = toIEC.GetInteger((Object)ipArray[i], TypeClass.Byte);
						strArray = strArray + str;
						if (i == 3)
							strArray = strArray + "]";
						else
							strArray = strArray + ",";
					}
					((IDataElement)param).Value = strArray;
				}
				bAllowReload = true;
			}
		}
    }
}
