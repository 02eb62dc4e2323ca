/*
 * Shows and edits the sub-elements of a connector's host parameter 0x200 on one page: station
 * name, addresses, send clock, reduction ratio, VLAN settings, watchdog time and RT class. Reload
 * copies the stored values into the controls while bIsLoading is set, so change handlers that fire
 * during loading return early. After that, each control's handler writes only its own sub-element
 * at once, clearing bAllowReload around the write so the frame's ParameterChanged event does not
 * reload the page. ConnectorEditorFrame and ConnectorId must be set before Reload or any edit,
 * because every path fetches the connector through them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.ComponentModel;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
	/// <summary>
	/// Serves as its own editor page: Pages returns this object as the single page, and Save is
	/// empty because nothing is buffered.
	/// </summary>
	public class ProfinetSlave_Control : UserControl, IEditorPage, IConnectorEditor, IBaseDeviceEditor, IEditorPageAppearance
	{
		private IDeviceObject _deviceObject;
		private IConnector _connector;
		private IConnectorEditorFrame _connectorFrame;
		/// <summary>
		/// Set by the host through ConnectorId and passed to GetConnector on every read and write.
		/// </summary>
		private int _iConnectorId;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout; texts, positions and list items come from the resource file. The
		/// maxima set here bound the editors: VLAN ID 0 to 32767, priority 0 to 7 and watchdog time
		/// 0 to 65535. It also attaches every change handler, the only route from the controls to
		/// the parameters; the station name is written on Leave rather than on each keystroke.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfinetSlave_Control));
			this.updownVlanID = new System.Windows.Forms.NumericUpDown();
			this.updownVlanPrio = new System.Windows.Forms.NumericUpDown();
			this.lblVLANid = new System.Windows.Forms.Label();
			this.lblVLANprio = new System.Windows.Forms.Label();
			this.lblReducRatio = new System.Windows.Forms.Label();
			this.lblSendClock = new System.Windows.Forms.Label();
			this.cboReducRatio = new System.Windows.Forms.ComboBox();
			this.cboSendClock = new System.Windows.Forms.ComboBox();
			this.lblStationsname = new System.Windows.Forms.Label();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.lblSubnetmask = new System.Windows.Forms.Label();
			this.defaultGateway = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
			this.lblGateway = new System.Windows.Forms.Label();
			this.subNetMask = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
			this.ipAddress = new DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl();
			this.txtStationName = new StringTextBox();
			this.gbxParameter = new System.Windows.Forms.GroupBox();
			this.lblRtClass = new System.Windows.Forms.Label();
			this.cboRtClass = new System.Windows.Forms.ComboBox();
			this.gbxIdentification = new System.Windows.Forms.GroupBox();
			this.gbxWatchdog = new System.Windows.Forms.GroupBox();
			this.updownTime = new System.Windows.Forms.NumericUpDown();
			this.chkWatchdog = new System.Windows.Forms.CheckBox();
			this.lblTime = new System.Windows.Forms.Label();
			this.picProfinet = new System.Windows.Forms.PictureBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.updownVlanID)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.updownVlanPrio)).BeginInit();
			this.gbxParameter.SuspendLayout();
			this.gbxIdentification.SuspendLayout();
			this.gbxWatchdog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.updownTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picProfinet)).BeginInit();
			this.SuspendLayout();
			// 
			// updownVlanID
			// 
			resources.ApplyResources(this.updownVlanID, "updownVlanID");
			this.updownVlanID.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.updownVlanID.Name = "updownVlanID";
			this.toolTip.SetToolTip(this.updownVlanID, resources.GetString("updownVlanID.ToolTip"));
			this.updownVlanID.ValueChanged += new System.EventHandler(this.updownVlanID_ValueChanged);
			// 
			// updownVlanPrio
			// 
			resources.ApplyResources(this.updownVlanPrio, "updownVlanPrio");
			this.updownVlanPrio.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
			this.updownVlanPrio.Name = "updownVlanPrio";
			this.toolTip.SetToolTip(this.updownVlanPrio, resources.GetString("updownVlanPrio.ToolTip"));
			this.updownVlanPrio.ValueChanged += new System.EventHandler(this.updownVlanPrio_ValueChanged);
			// 
			// lblVLANid
			// 
			resources.ApplyResources(this.lblVLANid, "lblVLANid");
			this.lblVLANid.Name = "lblVLANid";
			// 
			// lblVLANprio
			// 
			resources.ApplyResources(this.lblVLANprio, "lblVLANprio");
			this.lblVLANprio.Name = "lblVLANprio";
			// 
			// lblReducRatio
			// 
			resources.ApplyResources(this.lblReducRatio, "lblReducRatio");
			this.lblReducRatio.Name = "lblReducRatio";
			// 
			// lblSendClock
			// 
			resources.ApplyResources(this.lblSendClock, "lblSendClock");
			this.lblSendClock.Name = "lblSendClock";
			// 
			// cboReducRatio
			// 
			this.cboReducRatio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboReducRatio.FormattingEnabled = true;
			this.cboReducRatio.Items.AddRange(new object[] {
            resources.GetString("cboReducRatio.Items"),
            resources.GetString("cboReducRatio.Items1"),
            resources.GetString("cboReducRatio.Items2"),
            resources.GetString("cboReducRatio.Items3"),
            resources.GetString("cboReducRatio.Items4"),
            resources.GetString("cboReducRatio.Items5"),
            resources.GetString("cboReducRatio.Items6"),
            resources.GetString("cboReducRatio.Items7"),
            resources.GetString("cboReducRatio.Items8"),
            resources.GetString("cboReducRatio.Items9")});
			resources.ApplyResources(this.cboReducRatio, "cboReducRatio");
			this.cboReducRatio.Name = "cboReducRatio";
			this.toolTip.SetToolTip(this.cboReducRatio, resources.GetString("cboReducRatio.ToolTip"));
			this.cboReducRatio.SelectedIndexChanged += new System.EventHandler(this.cboReducRatio_SelectedIndexChanged);
			// 
			// cboSendClock
			// 
			this.cboSendClock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSendClock.FormattingEnabled = true;
			this.cboSendClock.Items.AddRange(new object[] {
            resources.GetString("cboSendClock.Items"),
            resources.GetString("cboSendClock.Items1"),
            resources.GetString("cboSendClock.Items2"),
            resources.GetString("cboSendClock.Items3"),
            resources.GetString("cboSendClock.Items4")});
			resources.ApplyResources(this.cboSendClock, "cboSendClock");
			this.cboSendClock.Name = "cboSendClock";
			this.toolTip.SetToolTip(this.cboSendClock, resources.GetString("cboSendClock.ToolTip"));
			this.cboSendClock.SelectedIndexChanged += new System.EventHandler(this.cboSendClock_SelectedIndexChanged);
			// 
			// lblStationsname
			// 
			resources.ApplyResources(this.lblStationsname, "lblStationsname");
			this.lblStationsname.Name = "lblStationsname";
			// 
			// lblIPAddress
			// 
			resources.ApplyResources(this.lblIPAddress, "lblIPAddress");
			this.lblIPAddress.Name = "lblIPAddress";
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
			// lblGateway
			// 
			resources.ApplyResources(this.lblGateway, "lblGateway");
			this.lblGateway.Name = "lblGateway";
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
			this.txtStationName.Leave += new System.EventHandler(this.txtStationName_Leave);
			// 
			// gbxParameter
			// 
			this.gbxParameter.Controls.Add(this.lblRtClass);
			this.gbxParameter.Controls.Add(this.cboRtClass);
			this.gbxParameter.Controls.Add(this.updownVlanPrio);
			this.gbxParameter.Controls.Add(this.updownVlanID);
			this.gbxParameter.Controls.Add(this.lblVLANid);
			this.gbxParameter.Controls.Add(this.cboSendClock);
			this.gbxParameter.Controls.Add(this.lblReducRatio);
			this.gbxParameter.Controls.Add(this.lblVLANprio);
			this.gbxParameter.Controls.Add(this.cboReducRatio);
			this.gbxParameter.Controls.Add(this.lblSendClock);
			resources.ApplyResources(this.gbxParameter, "gbxParameter");
			this.gbxParameter.Name = "gbxParameter";
			this.gbxParameter.TabStop = false;
			// 
			// lblRtClass
			// 
			resources.ApplyResources(this.lblRtClass, "lblRtClass");
			this.lblRtClass.Name = "lblRtClass";
			// 
			// cboRtClass
			// 
			this.cboRtClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboRtClass.FormattingEnabled = true;
			this.cboRtClass.Items.AddRange(new object[] {
            resources.GetString("cboRtClass.Items"),
            resources.GetString("cboRtClass.Items1"),
            resources.GetString("cboRtClass.Items2"),
            resources.GetString("cboRtClass.Items3")});
			resources.ApplyResources(this.cboRtClass, "cboRtClass");
			this.cboRtClass.Name = "cboRtClass";
			this.toolTip.SetToolTip(this.cboRtClass, resources.GetString("cboRtClass.ToolTip"));
			this.cboRtClass.SelectedIndexChanged += new System.EventHandler(this.cboRtClass_SelectedIndexChanged);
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
			this.updownTime.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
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
			// picProfinet
			// 
			resources.ApplyResources(this.picProfinet, "picProfinet");
			this.picProfinet.Name = "picProfinet";
			this.picProfinet.TabStop = false;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.picProfinet);
			this.Controls.Add(this.gbxWatchdog);
			this.Controls.Add(this.gbxIdentification);
			this.Controls.Add(this.gbxParameter);
			this.Name = "ProfinetSlave_Control";
			((System.ComponentModel.ISupportInitialize)(this.updownVlanID)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.updownVlanPrio)).EndInit();
			this.gbxParameter.ResumeLayout(false);
			this.gbxParameter.PerformLayout();
			this.gbxIdentification.ResumeLayout(false);
			this.gbxIdentification.PerformLayout();
			this.gbxWatchdog.ResumeLayout(false);
			this.gbxWatchdog.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.updownTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picProfinet)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.ComponentModel.IContainer components = null;

		private NumericUpDown updownVlanID;
		private NumericUpDown updownVlanPrio;
		private Label lblVLANid;
		private Label lblVLANprio;
		private Label lblReducRatio;
		private Label lblSendClock;
		private ComboBox cboReducRatio;
		private ComboBox cboSendClock;
		private Label lblStationsname;
		private Label lblIPAddress;
		private Label lblSubnetmask;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl defaultGateway;
		private Label lblGateway;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl subNetMask;
		private DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ipAddress;
		private TextBox txtStationName;
		private GroupBox gbxParameter;
		private Label lblRtClass;
		private ComboBox cboRtClass;
		private GroupBox gbxIdentification;
		private GroupBox gbxWatchdog;
		private Label lblTime;
		private NumericUpDown updownTime;
		private CheckBox chkWatchdog;
		private PictureBox picProfinet;
		private ToolTip toolTip;


		/// <summary>
		/// Only stores the arguments and builds the controls, which keep their designer values
		/// until the host calls Reload.
		/// </summary>
		public ProfinetSlave_Control(IDeviceObject deviceObject, IConnector connector)
		{
			this._deviceObject = deviceObject;
			this._connector = connector;
			InitializeComponent();
		}

		/// <summary>
		/// Each write handler clears this around its parameter write, so Param_Changed skips Reload
		/// and does not overwrite the controls mid-edit.
		/// </summary>
		private bool bAllowReload = true;
		/// <summary>
		/// True while Reload fills the controls; every change handler returns at once when it is
		/// set, so loading never writes back to the parameters.
		/// </summary>
		private bool bIsLoading = false;

		#region IEditorPage

		/// <summary>
		/// hide the generic editor
		/// </summary>
		public bool HideGenericEditor
		{
			get { return true; }
		}

		/// <summary>
		/// Builds a new one-element array on each call, holding this control.
		/// </summary>
		public IEditorPage[] Pages
		{
			get 
			{
				IEditorPage[] pages = new IEditorPage[1];
				pages[0] = this;
				return pages;
			}
		}

		/// <summary>
		/// Reloads the page.
		/// </summary>
		public void Reload()
		{
			// The local shadows the _connector field, so the connector is fetched fresh from the
			// frame on each reload.
			IConnector _connector = ConnectorEditorFrame.GetConnector(ConnectorId, false);
			IParameterSet hostParameterSet = _connector.HostParameterSet;
			bIsLoading = true;
			if (hostParameterSet == null)
			{
				return;
			}

			// get the parameters of the paramter group
			IParameter paramGroup = null;

			{
				// Sub-element layout used throughout: [2] holds the addresses ([0] IP, [1] mask,
				// [2] gateway) and [4] the quoted station name; [3] is the RT class index, [4] the
				// VLAN ID, [5] the VLAN priority, [6] the send clock, [7] the reduction ratio and
				// [8] the watchdog time.
				paramGroup = hostParameterSet.GetParameter(0x200L);
				if (paramGroup != null)
				{
					string result="";
					// The stored name is shown; the default is used only when no value is stored.
					if(paramGroup.SubElements[2].SubElements[4].Value != null)
						result=paramGroup.SubElements[2].SubElements[4].Value;
					else
						result=paramGroup.SubElements[2].SubElements[4].DefaultValue;
					// The name is stored in single quotes, which are stripped for display only
					// when both ends carry one, so 'abc' shows as abc.
					if(result.StartsWith("'")&&result.EndsWith("'"))
						this.txtStationName.Text = result.Substring(1,result.Length-2);
					else
						this.txtStationName.Text = result;

					IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
					byte[] a = new byte[4];
					string value0 = paramGroup.SubElements[2].SubElements[0].Value;
					// An address is stored as an IEC array such as [16#C0,16#A8,16#00,16#01];
					// splitting on brackets and commas yields the four parts, and part i fills
					// byte i.
					string[] valueparts = value0.Split(new Char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
					object objVal = null;
					TypeClass myType = default(TypeClass);
					for(int i=0;i<valueparts.Length;i++)
					{
						// Only hex literals are converted; a part without 16# leaves its byte at
						// 0.
						if (valueparts[i].Contains("16#"))
						{
							converter.GetInteger(valueparts[i], ref objVal, ref myType);
							a[i] = System.Convert.ToByte(objVal);
						}
					}
					ipAddress.SetAddressBytes(a);

					a = new byte[4];
					value0 = paramGroup.SubElements[2].SubElements[1].Value;
					valueparts = value0.Split(new Char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < valueparts.Length; i++)
					{
						if (valueparts[i].Contains("16#"))
						{
							converter.GetInteger(valueparts[i], ref objVal, ref myType);
							a[i] = System.Convert.ToByte(objVal);
						}
					}
					subNetMask.SetAddressBytes(a);

					a = new byte[4];
					value0 = paramGroup.SubElements[2].SubElements[2].Value;
					valueparts = value0.Split(new Char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < valueparts.Length; i++)
					{
						if (valueparts[i].Contains("16#"))
						{
							converter.GetInteger(valueparts[i], ref objVal, ref myType);
							a[i] = System.Convert.ToByte(objVal);
						}
					}
					defaultGateway.SetAddressBytes(a);

					result = paramGroup.SubElements[6].Value;
					int sendclock = 32;
					try { sendclock = Convert.ToInt32(result); }
					catch { }
					// The stored send clock is 32 times the list value (see
					// cboSendClock_SelectedIndexChanged), and these ranges map it onto the five
					// items. For example, 32, which is also the fallback when parsing fails, falls
					// in 24 to 47 and selects index 2, while anything from 96 up selects index 4.
					if (sendclock < 12) this.cboSendClock.SelectedIndex = 0;
					else if (sendclock < 24) this.cboSendClock.SelectedIndex = 1;
					else if (sendclock < 48) this.cboSendClock.SelectedIndex = 2;
					else if (sendclock < 96) this.cboSendClock.SelectedIndex = 3;
					else if (sendclock > 95) this.cboSendClock.SelectedIndex = 4;
					result = paramGroup.SubElements[7].Value;
					int reductionRatio = 1;
					try { reductionRatio = Convert.ToInt32(result); }
					catch { }
					// On a DropDownList combo, assigning Text selects the item whose text equals
					// the number, so the stored ratio, or 1 if it cannot be parsed, has to match
					// one of the listed strings.
					this.cboReducRatio.Text = reductionRatio.ToString();

					result = paramGroup.SubElements[5].Value;
					int vlanPrio = 0;
					try { vlanPrio = Convert.ToInt32(result); }
					catch { }
					// NumericUpDown throws for values outside Minimum..Maximum, so the stored
					// priority must lie in 0 to 7, and the VLAN ID below must lie in 0 to 32767.
					this.updownVlanPrio.Value = vlanPrio;
					result = paramGroup.SubElements[4].Value;
					int vlanId = 0;
					try { vlanId = Convert.ToInt32(result); }
					catch { }
					this.updownVlanID.Value = vlanId;
					result = paramGroup.SubElements[8].Value;
					// An empty or "0" entry means the watchdog is off. Any other value turns it
					// on, and a value that fails to parse still checks the box, with time 0.
					if (result == "" || result == "0")
					{
						this.chkWatchdog.Checked = false;
						this.updownTime.Value = 0;
					}
					else
					{
						int watchDog = 0;
						try { watchDog = Convert.ToInt32(result); }
						catch { }
						this.chkWatchdog.Checked = true;
						this.updownTime.Value = watchDog;
					}
					// Set here explicitly because chkWatchdog_CheckedChanged, which normally makes
					// updownTime follow the box, returns early while loading.
					this.updownTime.Enabled = this.chkWatchdog.Checked;
					result = paramGroup.SubElements[3].Value;
					int rtclass = 1;
					try { rtclass = Convert.ToInt32(result); }
					catch { }
					// The stored value is used directly as the list index, falling back to 1 if it
					// cannot be parsed.
					this.cboRtClass.SelectedIndex = rtclass;
				}
			}
			bIsLoading = false;
		}

		/// <summary>
		/// Saves the page.
		/// </summary>
		public void Save(bool bCommit)
		{
			// empty, because every change is written to the parameters as soon as a control changes
		}

		/// <summary>
		/// return the name of the editor page
		/// </summary>
		public string PageName
		{
			get { return Properties.Resources.PageName_PNIO_Slave; }
		}

		/// <summary>
		/// return the Control object for this IEditorPage interface
		/// </summary>
		public System.Windows.Forms.Control Control { get { return (Control)this; } }

		public System.Drawing.Icon Icon { get { return null; } }

		#endregion

		#region IConnectorEditor implementation
		/// <summary>
		/// Implements the ConnectorEditorFrame property of the IConnecterEditor interface.
		/// </summary>
		public IConnectorEditorFrame ConnectorEditorFrame
		{
			get { return _connectorFrame; }
			// The handler is detached from the previous frame before the new one is attached, so a
			// frame is never subscribed twice.
			set 
			{
				if (_connectorFrame != null)
				{
					(_connectorFrame as IParameterSetEditorFrame).ParameterChanged -= new ParameterChangedEventHandler(Param_Changed);
				}

				// A null value leaves the old frame in the field, already unsubscribed.
				if (value == null)
					return;

				_connectorFrame = value;
				(_connectorFrame as IParameterSetEditorFrame).ParameterChanged += new ParameterChangedEventHandler(Param_Changed);
			}
		}

		/// <summary>
		/// Implements the ConnectorId property of the IConnecterEditor interface.
		/// </summary>
		public int ConnectorId
		{
			get { return _iConnectorId; }
			set { _iConnectorId = value; }
		}
		public HideParameterDelegate GetParameterFilter()
		{
			return null;
		}

		/// <summary>
		/// Keeps the page current when parameters change elsewhere, except while one of this page's
		/// own handlers is writing.
		/// </summary>
		private void Param_Changed(object sender, ParameterChangedEventArgs e)
		{
			if (bAllowReload)
				Reload();
		}

		#endregion

		#region IBaseDeviceEditor Members


		public string PageIdentifier
		{
			get { return "DRAVEVIO_PNIO_Slave_ConfigPage"; }
		}


		#endregion

		/// <summary>
		/// Runs when focus leaves the box, so the name is written once per edit rather than on
		/// every keystroke.
		/// </summary>
		private void txtStationName_Leave(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					string stationName = this.txtStationName.Text;
					// The stored name is compared without its quotes, so leaving the box with
					// unchanged text triggers neither station-list call.
					string stationNameOld = param.SubElements[2].SubElements[4].Value.Trim('\'');
					string stationNameDefault = param.SubElements[2].SubElements[4].DefaultValue.Trim('\'');
					IDeviceObject dev = ConnectorEditorFrame.GetAssociatedDeviceObject(false);
					// Only a real rename updates the station list and runs the name check, both
					// keyed by the associated device object's GUID.
					if (stationName != stationNameOld)
					{
						DeviceEditorCouplers.UpdateStationList(stationName, stationNameOld, dev.MetaObject.ObjectGuid);
						DeviceEditorCouplers.CheckProfinetSlaveStationName(stationName, stationNameOld, dev.MetaObject.ObjectGuid);
					}
					// The name is wrapped in quotes only when it neither starts nor ends with one,
					// so abc is stored as 'abc', while text already starting or ending with a
					// quote is kept as typed.
					if (!stationName.StartsWith("'") && !stationName.EndsWith("'"))
					{
						stationName = "'" + this.txtStationName.Text + "'";
					}
					param.SubElements[2].SubElements[4].Value = stationName;
				}
				this.bAllowReload = true;
			}
		}

		/// <summary>
		/// Rebuilds the whole four-byte address string from the control rather than patching one
		/// byte. The subnet mask and gateway handlers below repeat this for sub-elements 1 and 2.
		/// </summary>
		private void ipAddress_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					// Requests hexadecimal output, matching Reload, which converts only the parts
					// containing 16#.
					IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] addr = new byte[4];
					addr = ipAddress.GetAddressInBytes();
					string result = "[";
					// Joins the four bytes as [b0,b1,b2,b3]: a comma follows each of the first
					// three and a closing bracket follows the fourth.
					for (int i = 0; i < 4; i++)
					{
						string addrPart = converter.GetInteger(addr[i], TypeClass.Byte);
						result += addrPart;
						if (i == 3) result += "]";
						else result += ",";
					}
					param.SubElements[2].SubElements[0].Value = result;
				}
				this.bAllowReload = true;
			}
		}

		private void subNetMask_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] addr = new byte[4];
					addr = subNetMask.GetAddressInBytes();
					string result = "[";
					for (int i = 0; i < 4; i++)
					{
						string addrPart = converter.GetInteger(addr[i], TypeClass.Byte);
						result += addrPart;
						if (i == 3) result += "]";
						else result += ",";
					}
					param.SubElements[2].SubElements[1].Value = result;
				}
				this.bAllowReload = true;
			}
		}

		private void defaultGateway_IPChangedEvent(DRAVEVIO_IPAddressControlLibrary.DRAVEVIO_IPAddressUserControl ctrl, DRAVEVIO_IPAddressControlLibrary.IPChangedEventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
					byte[] addr = new byte[4];
					addr = defaultGateway.GetAddressInBytes();
					string result = "[";
					for (int i = 0; i < 4; i++)
					{
						string addrPart = converter.GetInteger(addr[i], TypeClass.Byte);
						result += addrPart;
						if (i == 3) result += "]";
						else result += ",";
					}
					param.SubElements[2].SubElements[2].Value = result;
				}
				this.bAllowReload = true;
			}
		}

		private void cboSendClock_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					// The list text is read as a decimal number, with a comma or dot accepted,
					// then multiplied by 32 and rounded to an integer. An item "1" is stored as 32
					// and "0,5" as 16, which Reload maps back to index 1.
					param.SubElements[6].Value = Convert.ToInt32(Convert.ToDouble(this.cboSendClock.Text.Replace(',', '.'), CultureInfo.InvariantCulture) * 32.0).ToString();
				}
				this.bAllowReload = true;
			}
		}

		private void cboReducRatio_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					// The item text itself is stored, which is what Reload assigns back to the
					// combo's Text.
					param.SubElements[7].Value = this.cboReducRatio.Text;
				}
				this.bAllowReload = true;
			}
		}

		private void updownVlanPrio_ValueChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					param.SubElements[5].Value = this.updownVlanPrio.Value.ToString();
				}
				this.bAllowReload = true;
			}
		}

		private void updownVlanID_ValueChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					param.SubElements[4].Value = this.updownVlanID.Value.ToString();
				}
				this.bAllowReload = true;
			}
		}

		/// <summary>
		/// While the box is unchecked, any time change stores an empty string, which Reload reads
		/// as watchdog off.
		/// </summary>
		private void updownTime_ValueChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					if (this.chkWatchdog.Checked) param.SubElements[8].Value = this.updownTime.Value.ToString();
					else param.SubElements[8].Value = "";
				}
				this.bAllowReload = true;
			}
		}

		/// <summary>
		/// Makes the time editor follow the box, then stores the current time when checked, or "0"
		/// when unchecked.
		/// </summary>
		private void chkWatchdog_CheckedChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			this.updownTime.Enabled = this.chkWatchdog.Checked;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					if (this.chkWatchdog.Checked) param.SubElements[8].Value = this.updownTime.Value.ToString();
					else
					{
						param.SubElements[8].Value = "0";
						// If the time was not already 0, this raises updownTime_ValueChanged. With
						// the box now unchecked, that handler replaces the "0" with an empty
						// string; Reload treats both as off.
						this.updownTime.Value = 0;
					}
				}
				this.bAllowReload = true;
			}	
		}

		private void cboRtClass_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bIsLoading) return;
			IConnector co = ConnectorEditorFrame.GetConnector(ConnectorId, true);
			if (co != null)
			{
				this.bAllowReload = false;
				IParameter param = co.HostParameterSet.GetParameter(0x200);
				if (param != null)
				{
					// Stores the selected position rather than the item text, matching Reload's
					// use of the stored number as an index.
					param.SubElements[3].Value = this.cboRtClass.SelectedIndex.ToString();
				}
				this.bAllowReload = true;
			}	
		}
	}
}
