/*
 * Edits a device connector's slave settings by mapping the host parameters 0x00050000, 0x00050001
 * and 0x00050002 onto numeric fields, checkboxes and drop-down lists. Reload reads the parameters
 * into the controls with bIsLoading set, so the change handlers fired by those assignments return
 * early. Each handler then writes its control's new value straight back into the parameter, with
 * bAllowReload cleared so that the frame's ParameterChanged event does not reload the page
 * mid-write. ConnectorEditorFrame and ConnectorId must be set before Reload or any handler runs,
 * since every read and write fetches the connector through them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DRAVEVIO.AC500.DeviceEditor_Couplers.Properties;

using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
	/// <summary>
	/// Serves as both the connector editor and its single editor page, handing itself out as Pages
	/// and as Control.
	/// </summary>
	public class ProfibusSlave_Control : System.Windows.Forms.UserControl
		, IEditorPage, IConnectorEditor
	{
		private System.Windows.Forms.Label lblStationAddress;
		/// <summary>
		/// The designer limits this field to 0..126, and Reload clamps stored addresses into that
		/// range.
		/// </summary>
		private System.Windows.Forms.NumericUpDown upDownAddress;
		/// <summary>
		/// The designer limits this field to 0..255, which Reload also clamps to.
		/// </summary>
		private System.Windows.Forms.NumericUpDown upDownTSDR;
		private System.Windows.Forms.Label lblTSDR;
		private System.Windows.Forms.Label lblTime;
		/// <summary>
		/// The designer sets a range of 20..650250 in steps of 10; 650250 equals 255*255*10, the
		/// largest product of the two stored factors.
		/// </summary>
		private System.Windows.Forms.NumericUpDown upDownWdTime;
		private System.Windows.Forms.CheckBox chkWatchdog;
		private System.Windows.Forms.GroupBox gbxParameter;
		private System.Windows.Forms.GroupBox gbxIdentification;
		private System.Windows.Forms.GroupBox gbxWatchdog;
		private System.Windows.Forms.GroupBox gbxUserParameter;
		private System.Windows.Forms.Label lblDPV1;
		private System.Windows.Forms.ComboBox cboDPV1;
		private System.Windows.Forms.Label lblDiagnosis;
		private System.Windows.Forms.ComboBox cboDiagnosis;
		private System.Windows.Forms.Label lblBlockParameter;
		private System.Windows.Forms.ComboBox cboBlockParameter;
		private System.Windows.Forms.Button btnDefaultValues;
		private System.Windows.Forms.PictureBox picProfibus;
		private System.Windows.Forms.CheckBox chkFreezeReq;
		private System.Windows.Forms.CheckBox chkSyncReq;
		private System.Windows.Forms.CheckBox chkUnlock;
		private System.Windows.Forms.CheckBox chkLock;
		
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Cleared around each write into the parameters so that Param_Changed skips Reload while a
		/// handler is still editing.
		/// </summary>
		private bool bAllowReload = true;
		private IDeviceObject _deviceObject;
		private IConnector _connector;
		private IConnectorEditorFrame _connectorFrame;
		/// <summary>
		/// Passed to ConnectorEditorFrame.GetConnector on every read and write.
		/// </summary>
		private int _iConnectorId;
		private System.Windows.Forms.Button btnGroups;
		/// <summary>
		/// Set while Reload pushes values into the controls so that the change handlers do not
		/// write them back.
		/// </summary>
		private bool bIsLoading = false;

		/// <summary>
		/// Keeps the given objects; the controls stay at their designer defaults until Reload runs.
		/// </summary>
		public ProfibusSlave_Control(IDeviceObject deviceObject, IConnector connector)
		{		
			_deviceObject = deviceObject;
			_connector = connector;
			// Erforderlich für die Windows Form-Designerunterstützung
			InitializeComponent();
		}
		
		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component-Designer-generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfibusSlave_Control));
			this.lblStationAddress = new System.Windows.Forms.Label();
			this.upDownAddress = new System.Windows.Forms.NumericUpDown();
			this.upDownTSDR = new System.Windows.Forms.NumericUpDown();
			this.lblTSDR = new System.Windows.Forms.Label();
			this.lblTime = new System.Windows.Forms.Label();
			this.upDownWdTime = new System.Windows.Forms.NumericUpDown();
			this.chkWatchdog = new System.Windows.Forms.CheckBox();
			this.gbxParameter = new System.Windows.Forms.GroupBox();
			this.chkUnlock = new System.Windows.Forms.CheckBox();
			this.chkLock = new System.Windows.Forms.CheckBox();
			this.chkSyncReq = new System.Windows.Forms.CheckBox();
			this.chkFreezeReq = new System.Windows.Forms.CheckBox();
			this.gbxIdentification = new System.Windows.Forms.GroupBox();
			this.gbxWatchdog = new System.Windows.Forms.GroupBox();
			this.gbxUserParameter = new System.Windows.Forms.GroupBox();
			this.btnDefaultValues = new System.Windows.Forms.Button();
			this.lblDiagnosis = new System.Windows.Forms.Label();
			this.cboDiagnosis = new System.Windows.Forms.ComboBox();
			this.lblBlockParameter = new System.Windows.Forms.Label();
			this.cboBlockParameter = new System.Windows.Forms.ComboBox();
			this.lblDPV1 = new System.Windows.Forms.Label();
			this.cboDPV1 = new System.Windows.Forms.ComboBox();
			this.picProfibus = new System.Windows.Forms.PictureBox();
			this.btnGroups = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.upDownAddress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownTSDR)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownWdTime)).BeginInit();
			this.gbxParameter.SuspendLayout();
			this.gbxIdentification.SuspendLayout();
			this.gbxWatchdog.SuspendLayout();
			this.gbxUserParameter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picProfibus)).BeginInit();
			this.SuspendLayout();
			// 
			// lblStationAddress
			// 
			resources.ApplyResources(this.lblStationAddress, "lblStationAddress");
			this.lblStationAddress.Name = "lblStationAddress";
			// 
			// upDownAddress
			// 
			resources.ApplyResources(this.upDownAddress, "upDownAddress");
			this.upDownAddress.Maximum = new decimal(new int[] {
																   126,
																   0,
																   0,
																   0});
			this.upDownAddress.Name = "upDownAddress";
			this.upDownAddress.ValueChanged += new System.EventHandler(this.upDownAddress_ValueChanged);
			// 
			// upDownTSDR
			// 
			resources.ApplyResources(this.upDownTSDR, "upDownTSDR");
			this.upDownTSDR.Maximum = new decimal(new int[] {
																255,
																0,
																0,
																0});
			this.upDownTSDR.Name = "upDownTSDR";
			this.upDownTSDR.ValueChanged += new System.EventHandler(this.upDownTSDR_ValueChanged);
			// 
			// lblTSDR
			// 
			resources.ApplyResources(this.lblTSDR, "lblTSDR");
			this.lblTSDR.Name = "lblTSDR";
			// 
			// lblTime
			// 
			resources.ApplyResources(this.lblTime, "lblTime");
			this.lblTime.Name = "lblTime";
			// 
			// upDownWdTime
			// 
			this.upDownWdTime.Increment = new System.Decimal(new int[] {
																		   10,
																		   0,
																		   0,
																		   0});
			resources.ApplyResources(this.upDownWdTime, "upDownWdTime");
			this.upDownWdTime.Maximum = new System.Decimal(new int[] {
																		 650250,
																		 0,
																		 0,
																		 0});
			this.upDownWdTime.Minimum = new System.Decimal(new int[] {
																		 20,
																		 0,
																		 0,
																		 0});
			this.upDownWdTime.Name = "upDownWdTime";
			this.upDownWdTime.Value = new System.Decimal(new int[] {
																	   20,
																	   0,
																	   0,
																	   0});
			this.upDownWdTime.ValueChanged += new System.EventHandler(this.upDownWdTime_ValueChanged);
			// 
			// chkWatchdog
			// 
			resources.ApplyResources(this.chkWatchdog, "chkWatchdog");
			this.chkWatchdog.Name = "chkWatchdog";
			this.chkWatchdog.UseVisualStyleBackColor = true;
			this.chkWatchdog.CheckedChanged += new System.EventHandler(this.chkWatchdog_CheckedChanged);
			// 
			// gbxParameter
			// 
			this.gbxParameter.Controls.Add(this.chkUnlock);
			this.gbxParameter.Controls.Add(this.upDownTSDR);
			this.gbxParameter.Controls.Add(this.chkLock);
			this.gbxParameter.Controls.Add(this.lblTSDR);
			this.gbxParameter.Controls.Add(this.chkSyncReq);
			this.gbxParameter.Controls.Add(this.chkFreezeReq);
			resources.ApplyResources(this.gbxParameter, "gbxParameter");
			this.gbxParameter.Name = "gbxParameter";
			this.gbxParameter.TabStop = false;
			// 
			// chkUnlock
			// 
			resources.ApplyResources(this.chkUnlock, "chkUnlock");
			this.chkUnlock.Name = "chkUnlock";
			this.chkUnlock.UseVisualStyleBackColor = true;
			this.chkUnlock.CheckedChanged += new System.EventHandler(this.chkUnlock_CheckedChanged);
			// 
			// chkLock
			// 
			resources.ApplyResources(this.chkLock, "chkLock");
			this.chkLock.Name = "chkLock";
			this.chkLock.UseVisualStyleBackColor = true;
			this.chkLock.CheckedChanged += new System.EventHandler(this.chkLock_CheckedChanged);
			// 
			// chkSyncReq
			// 
			resources.ApplyResources(this.chkSyncReq, "chkSyncReq");
			this.chkSyncReq.Name = "chkSyncReq";
			this.chkSyncReq.UseVisualStyleBackColor = true;
			this.chkSyncReq.CheckedChanged += new System.EventHandler(this.chkSyncReq_CheckedChanged);
			// 
			// chkFreezeReq
			// 
			resources.ApplyResources(this.chkFreezeReq, "chkFreezeReq");
			this.chkFreezeReq.Name = "chkFreezeReq";
			this.chkFreezeReq.UseVisualStyleBackColor = true;
			this.chkFreezeReq.CheckedChanged += new System.EventHandler(this.chkFreezeReq_CheckedChanged);
			// 
			// gbxIdentification
			// 
			this.gbxIdentification.Controls.Add(this.upDownAddress);
			this.gbxIdentification.Controls.Add(this.lblStationAddress);
			resources.ApplyResources(this.gbxIdentification, "gbxIdentification");
			this.gbxIdentification.Name = "gbxIdentification";
			this.gbxIdentification.TabStop = false;
			// 
			// gbxWatchdog
			// 
			this.gbxWatchdog.Controls.Add(this.chkWatchdog);
			this.gbxWatchdog.Controls.Add(this.lblTime);
			this.gbxWatchdog.Controls.Add(this.upDownWdTime);
			resources.ApplyResources(this.gbxWatchdog, "gbxWatchdog");
			this.gbxWatchdog.Name = "gbxWatchdog";
			this.gbxWatchdog.TabStop = false;
			// 
			// gbxUserParameter
			// 
			this.gbxUserParameter.Controls.Add(this.btnDefaultValues);
			this.gbxUserParameter.Controls.Add(this.lblDiagnosis);
			this.gbxUserParameter.Controls.Add(this.cboDiagnosis);
			this.gbxUserParameter.Controls.Add(this.lblBlockParameter);
			this.gbxUserParameter.Controls.Add(this.cboBlockParameter);
			this.gbxUserParameter.Controls.Add(this.lblDPV1);
			this.gbxUserParameter.Controls.Add(this.cboDPV1);
			resources.ApplyResources(this.gbxUserParameter, "gbxUserParameter");
			this.gbxUserParameter.Name = "gbxUserParameter";
			this.gbxUserParameter.TabStop = false;
			// 
			// btnDefaultValues
			// 
			resources.ApplyResources(this.btnDefaultValues, "btnDefaultValues");
			this.btnDefaultValues.Name = "btnDefaultValues";
			this.btnDefaultValues.UseVisualStyleBackColor = true;
			this.btnDefaultValues.Click += new System.EventHandler(this.btnDefaultValues_Click);
			// 
			// lblDiagnosis
			// 
			resources.ApplyResources(this.lblDiagnosis, "lblDiagnosis");
			this.lblDiagnosis.Name = "lblDiagnosis";
			// 
			// cboDiagnosis
			// 
			this.cboDiagnosis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDiagnosis.FormattingEnabled = true;
			this.cboDiagnosis.Items.AddRange(new object[] {
															   resources.GetString("cboDiagnosis.Items"),
															   resources.GetString("cboDiagnosis.Items1")});
			resources.ApplyResources(this.cboDiagnosis, "cboDiagnosis");
			this.cboDiagnosis.Name = "cboDiagnosis";
			this.cboDiagnosis.SelectedIndexChanged += new System.EventHandler(this.cboDiagnosis_SelectedIndexChanged);
			// 
			// lblBlockParameter
			// 
			resources.ApplyResources(this.lblBlockParameter, "lblBlockParameter");
			this.lblBlockParameter.Name = "lblBlockParameter";
			// 
			// cboBlockParameter
			// 
			this.cboBlockParameter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboBlockParameter.FormattingEnabled = true;
			this.cboBlockParameter.Items.AddRange(new object[] {
																   resources.GetString("cboBlockParameter.Items"),
																   resources.GetString("cboBlockParameter.Items1")});
			resources.ApplyResources(this.cboBlockParameter, "cboBlockParameter");
			this.cboBlockParameter.Name = "cboBlockParameter";
			this.cboBlockParameter.SelectedIndexChanged += new System.EventHandler(this.cboBlockParameter_SelectedIndexChanged);
			// 
			// lblDPV1
			// 
			resources.ApplyResources(this.lblDPV1, "lblDPV1");
			this.lblDPV1.Name = "lblDPV1";
			// 
			// cboDPV1
			// 
			this.cboDPV1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDPV1.FormattingEnabled = true;
			this.cboDPV1.Items.AddRange(new object[] {
														 resources.GetString("cboDPV1.Items"),
														 resources.GetString("cboDPV1.Items1")});
			resources.ApplyResources(this.cboDPV1, "cboDPV1");
			this.cboDPV1.Name = "cboDPV1";
			this.cboDPV1.SelectedIndexChanged += new System.EventHandler(this.cboDPV1_SelectedIndexChanged);
			// 
			// picProfibus
			// 
			resources.ApplyResources(this.picProfibus, "picProfibus");
			this.picProfibus.Name = "picProfibus";
			this.picProfibus.TabStop = false;
			// 
			// btnGroups
			// 
			resources.ApplyResources(this.btnGroups, "btnGroups");
			this.btnGroups.Name = "btnGroups";
			this.btnGroups.UseVisualStyleBackColor = true;
			this.btnGroups.Click += new System.EventHandler(this.btnGroups_Click);
			// 
			// ProfibusSlave_Control
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnGroups);
			this.Controls.Add(this.picProfibus);
			this.Controls.Add(this.gbxUserParameter);
			this.Controls.Add(this.gbxWatchdog);
			this.Controls.Add(this.gbxIdentification);
			this.Controls.Add(this.gbxParameter);
			this.Name = "ProfibusSlave_Control";
			((System.ComponentModel.ISupportInitialize)(this.upDownAddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownTSDR)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.upDownWdTime)).EndInit();
			this.gbxParameter.ResumeLayout(false);
			this.gbxParameter.PerformLayout();
			this.gbxIdentification.ResumeLayout(false);
			this.gbxWatchdog.ResumeLayout(false);
			this.gbxWatchdog.PerformLayout();
			this.gbxUserParameter.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picProfibus)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion		

		
		#region IConnectorEditor Member

		public bool HideGenericEditor
		{
			get
			{
				// Returning true hides the generic editor, so only this page edits the connector.
				return true;
			}
		}

		public IEditorPage[] Pages
		{
			get
			{
				return new IEditorPage[]{this};
			}
		}

		public void Reload()
		{
			// Reads through the frame, so ConnectorEditorFrame must already be set.
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,false);
			IParameterSet parameterSet = connector.HostParameterSet;

			// set flag
			bIsLoading = true;

			if(parameterSet == null)
				return;
			IParameter param = null;
			param = parameterSet.GetParameter(0x00050000);
			if(param != null)
			{
				string sValue = "";
				int iValue;
				
				// sync watchdog time & tsdr
				sValue = param.SubElements[3].Value;
				// Falls back to 11 when the stored text does not convert.
				iValue = 11;
				try
				{
					iValue = Convert.ToInt32(sValue);
				}
				catch {}
				// Clamps out-of-range values and clears bIsLoading so the handler call below
				// writes the clamped value back. For example, a stored 300 is shown as 255, and
				// 255 is written into SubElements[3].
				if(iValue > upDownTSDR.Maximum)
				{
					iValue = (int)upDownTSDR.Maximum;
					bIsLoading = false;
				}
				else if(iValue < upDownTSDR.Minimum)
				{
					iValue = (int)upDownTSDR.Minimum;
					bIsLoading = false;
				}
				upDownTSDR.Value = iValue;

				if(!bIsLoading)
					upDownTSDR_ValueChanged(null,null);
				// Sets loading again so the remaining assignments don't trigger writes.
				bIsLoading = true;

				sValue = param.SubElements[1].Value;
				int mu = 1;
				try
				{
					mu = Convert.ToInt32(sValue);
				}
				catch {};
				sValue = param.SubElements[2].Value;
				int cl = 20;
				try
				{
					cl = Convert.ToInt32(sValue);
				}
				catch {};
				// The shown time is the product of SubElements[1] and SubElements[2] times 10. For
				// example, 2 and 150 give 3000, which the write handler splits back into the same
				// pair.
				upDownWdTime.Value = mu*cl*10;

				// sync enable checkboxes
				sValue = param.SubElements[0].Value;
				// With the fallback 0xb8, bits 0x80, 0x20, 0x10 and 0x8 are set, so lock, sync,
				// freeze and watchdog start checked and unlock starts clear.
				int enables = 0xb8;
				try
				{
					enables = Convert.ToInt32(sValue);
				}
				catch {};
				bool wdEnable = true;
				// Each flag is read by masking one bit and shifting it down to 0 or 1.
				wdEnable = Convert.ToBoolean((enables & 0x8)>>3);
				chkWatchdog.Checked = wdEnable;
				upDownWdTime.Enabled = wdEnable;
				bool lockEnable = true;
				lockEnable = Convert.ToBoolean((enables & 0x80)>>7);
				chkLock.Checked = lockEnable;
				bool unlockEnable = false;
				unlockEnable = Convert.ToBoolean((enables & 0x40)>>6);
				chkUnlock.Checked = unlockEnable;
				bool syncEnable = true;
				syncEnable = Convert.ToBoolean((enables & 0x20)>>5);
				chkSyncReq.Checked = syncEnable;
				bool freezeEnable = true;
				freezeEnable = Convert.ToBoolean((enables & 0x10)>>4);
				chkFreezeReq.Checked = freezeEnable;
				
				// get IEC converter from language model
				IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
				
				// mode of operation, watchdog setting, error handling & synchronisation groups
				sValue = param.SubElements[6].SubElements[0].Value;
				// Splits a bracketed list such as "[16#80,0,0,1,0]" into its bare tokens.
				string [] endValueStrings = sValue.Split(new char[]{'[',',',']'}, StringSplitOptions.RemoveEmptyEntries);
				object value = null;
				TypeClass type = default(TypeClass);
				for(int i = 0; i < endValueStrings.Length; i++)
				{
					// Tokens in IEC hex notation are replaced by their decimal text so
					// Convert.ToInt32 can parse them below.
					if(endValueStrings[i].Contains("16#"))
					{
						value = null;
						converter.GetInteger(endValueStrings[i],ref value,ref type);
						endValueStrings[i] = Convert.ToString(value);
					}
				}
				int iInteger = 1;
				try
				{
					// The DPV1 index is the first element shifted right by 7. For example, 16#80
					// (128) gives index 1.
					iInteger = Convert.ToInt32(endValueStrings[0]) >> 7;
				}
				catch{};
				cboDPV1.SelectedIndex = iInteger;

				iInteger = 0;
				try
				{
					// A missing token or non-numeric text leaves the fallback value, because the
					// exception is swallowed.
					iInteger = Convert.ToInt32(endValueStrings[3]);
				}
				catch{};
				cboBlockParameter.SelectedIndex = iInteger;

				iInteger = 1;
				try
				{
					iInteger = Convert.ToInt32(endValueStrings[4]);
				}
				catch{};
				cboDiagnosis.SelectedIndex = iInteger;
			}

			// Loads the address with the same clamp-and-write-back rule as the TSDR value.
			param = parameterSet.GetParameter(0x00050001);
			if(param != null)
			{
				string sValue = "";
				sValue = param.Value;
				int iValue = 1;
				try
				{
					iValue = Convert.ToInt32(sValue);
				}
				catch{};
				if(iValue > upDownAddress.Maximum)
				{
					iValue = (int)upDownAddress.Maximum;
					bIsLoading = false;
				}
				else if(iValue < upDownAddress.Minimum)
				{
					iValue = (int)upDownAddress.Minimum;
					bIsLoading = false;
				}
				upDownAddress.Value = iValue;

				if(!bIsLoading)
					upDownAddress_ValueChanged(null,null);
				bIsLoading = true;
			}

			param = parameterSet.GetParameter(0x00050002);
			if(param != null)
			{
				// Unlike the reads above, this conversion is not inside a try block, so
				// non-numeric text throws out of Reload.
				int iValue = Convert.ToInt32(param.SubElements[0].Value);

				// This selects index 0 when bits 1 to 3 of the first sub-element are clear and
				// index 1 otherwise.
				if((iValue & 0xf1) == iValue)
					cboDPV1.SelectedIndex = 0;
				else
					cboDPV1.SelectedIndex = 1;
				
				// Writes the parsed number back in plain decimal form.
				param.SubElements[0].Value = iValue.ToString();
			}

			// reset load flag
			bIsLoading = false;
		}

		/// <summary>
		/// Every edit is written into the parameters as soon as its control changes, so there is
		/// nothing left to save here.
		/// </summary>
		public void Save(bool bCommit)
		{
		}

		public System.Windows.Forms.Control Control
		{
			get
			{
				return this;
			}
		}

		public System.Drawing.Icon Icon
		{
			get
			{
				return null;
			}
		}

		public string PageName
		{
			get
			{
				return Resources.PageName_PB_Slave;
			}
		}

		public IConnectorEditorFrame ConnectorEditorFrame
		{
			get
			{
				return this._connectorFrame;
			}
			set
			{
				// Detaches the old frame's handler first, so replacing the frame never leaves two
				// subscriptions.
				if(this._connectorFrame != null)
				{
					// unregister events
					this._connectorFrame.ParameterChanged -= new ParameterChangedEventHandler(this.Param_Changed);
				}

				// A null value only detaches the handler; the old frame reference stays in the
				// field.
				if(value == null)
					return;
				this._connectorFrame = value;
				this._connectorFrame.ParameterChanged += new ParameterChangedEventHandler(this.Param_Changed);
			}
		}

		public int ConnectorId
		{
			get
			{
				return _iConnectorId;
			}
			set
			{
				_iConnectorId = value;
			}
		}

		public HideParameterDelegate GetParameterFilter()
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Refreshes the page after outside parameter changes, but not after this control's own
		/// writes.
		/// </summary>
		private void Param_Changed(object sender, ParameterChangedEventArgs e)
		{
			if(bAllowReload)
				Reload();
		}

		#region IEditorPage Member

		public string PageIdentifier
		{
			get
			{
				return "DRAVEVIO_PB_Slave_ConfigPage";
			}
		}

		#endregion

		/// <summary>
		/// All handlers below share one pattern: skip while loading, fetch the connector, block
		/// reloads, write the parameter, then allow reloads again.
		/// </summary>
		private void upDownAddress_ValueChanged(object sender, System.EventArgs e)
		{
			// check if activ
			if(bIsLoading)
				return;
			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050001);
				if(param != null)
				{
					param.Value = this.upDownAddress.Value.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void upDownTSDR_ValueChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					// SubElements[3] holds the TSDR value that Reload reads back.
					param.SubElements[3].Value = this.upDownTSDR.Value.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void chkWatchdog_CheckedChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// Updates the enabled state before the write, so it still changes even when no
			// connector is found.
			upDownWdTime.Enabled = chkWatchdog.Checked;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					bool isChecked = this.chkWatchdog.Checked;
					// The flag is toggled by adding or subtracting the bit. This relies on the
					// stored bit being in the opposite state, which Reload keeps in sync with the
					// checkbox. For example, unchecking with 0xb8 stored gives 0xb0.
					int iValue = Convert.ToInt32(param.SubElements[0].Value);
					if(isChecked)
					{
						iValue += 0x8;
					}
					else
					{
						iValue -= 0x8;
					}
					param.SubElements[0].Value = iValue.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void upDownWdTime_ValueChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					try
					{
						// Works in units of 10. For example, 3010 becomes 301, so cl = 301/255+1 =
						// 2 and mu = 150.
						int iValue = Convert.ToInt32(upDownWdTime.Value)/10;

						int cl = 1;
						int mu = 20;

						// Picking cl this way keeps mu at most 255. The cap at 255 is reached only
						// at the maximum value 65025, which gives 255*255.
						cl = (iValue/255) + 1;
						if(cl == 256)
							cl = 255;
						mu = iValue/cl;

						// cl goes to SubElements[1] and mu to SubElements[2]; Reload multiplies
						// the two back together, so their order does not change the result.
						param.SubElements[1].Value = cl.ToString();
						param.SubElements[2].Value = mu.ToString();
						// Snaps the field to the stored product, so 3010 becomes 3000. This raises
						// ValueChanged once more, but that pass computes the same factors and
						// leaves the value unchanged.
						upDownWdTime.Value = cl*mu*10;
					}
					catch{};
				}
				bAllowReload = true;
			}
		}

		private void cboDPV1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				
				if(param != null)
				{
					string value;
					value = param.SubElements[6].SubElements[0].Value;
					string [] endValueStrings = value.Split(new char[]{'[',',',']'}, StringSplitOptions.RemoveEmptyEntries);
					if(endValueStrings.Length > 0)
					{
						// Puts the selected index into bit 7 and keeps the low 7 bits. For
						// example, index 1 with an old "5" gives 133.
						endValueStrings[0] = ((cboDPV1.SelectedIndex << 7) + (Convert.ToInt32(endValueStrings[0]) & 0x7f)).ToString();
						// Rebuilds the bracketed list, with the other tokens written back exactly
						// as they were read.
						string newValue = "[";
						for(int i = 0; i < endValueStrings.Length; i++)
						{
							newValue += endValueStrings[i];
							if(i == endValueStrings.Length - 1)
								newValue += "]";
							else
								newValue += ",";
						}
						param.SubElements[6].SubElements[0].Value = newValue;
					}
				}

				// Also updates the other parameter: index 0 clears bits 1 to 3 with the mask 0xf1,
				// and index 1 applies XOR with 0xe, flipping those three bits.
				param = connector.HostParameterSet.GetParameter(0x00050002);

				int iValue;
				if(param != null)
				{
					iValue = Convert.ToInt32(param.SubElements[0].Value);
					if(cboDPV1.SelectedIndex == 0)
						iValue = (iValue & 0xf1);
					else
						iValue = iValue ^ 0xe;					
					param.SubElements[0].Value = iValue.ToString();
				}
				bAllowReload = true;
			}
		}

		private void cboBlockParameter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					string value;
					value = param.SubElements[6].SubElements[0].Value;
					string [] endValueStrings = value.Split(new char[]{'[',',',']'}, StringSplitOptions.RemoveEmptyEntries);
					if(endValueStrings.Length > 0)
					{
						// Only the fourth token changes; a list with fewer than four tokens throws
						// here.
						endValueStrings[3] = cboBlockParameter.SelectedIndex.ToString();
						string newValue = "[";
						for(int i = 0; i < endValueStrings.Length; i++)
						{
							newValue += endValueStrings[i];
							if(i == endValueStrings.Length - 1)
								newValue += "]";
							else
								newValue += ",";
						}
						param.SubElements[6].SubElements[0].Value = newValue;
					}
				}
				bAllowReload = true;
			}
		}

		private void cboDiagnosis_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			
			// check if running
			if(bIsLoading)
				return;
			
			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					string value;
					value = param.SubElements[6].SubElements[0].Value;
					string [] endValueStrings = value.Split(new char[]{'[',',',']'}, StringSplitOptions.RemoveEmptyEntries);
					if(endValueStrings.Length > 0)
					{
						// Only the fifth token changes; the list is rebuilt the same way as in the
						// other handlers.
						endValueStrings[4] = cboDiagnosis.SelectedIndex.ToString();
						string newValue = "[";
						for(int i = 0; i < endValueStrings.Length; i++)
						{
							newValue += endValueStrings[i];
							if(i == endValueStrings.Length - 1)
								newValue += "]";
							else
								newValue += ",";
						}
						param.SubElements[6].SubElements[0].Value = newValue;
					}
				}
				bAllowReload = true;
			}
		}

		/// <summary>
		/// Reads the default list rather than the current value, and applies it only to the three
		/// drop-down lists.
		/// </summary>
		private void btnDefaultValues_Click(object sender, System.EventArgs e)
		{
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,false);
			IParameterSet parameterSet = connector.HostParameterSet;
		
			if(parameterSet == null)
				return;

			IParameter param = null;
			param = parameterSet.GetParameter(0x00050000);
			if(param != null)
			{
				string sValue = "";

				// get IEC converter from language model
				IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
				
				// mode of operation, watchdog setting, error handling & synchronisation groups
				sValue = param.SubElements[6].SubElements[0].DefaultValue;
				string [] endValueStrings = sValue.Split(new char[]{'[',',',']'}, StringSplitOptions.RemoveEmptyEntries);
				object value = null;
				TypeClass type = default(TypeClass);
				for(int i = 0; i < endValueStrings.Length; i++)
				{
					if(endValueStrings[i].Contains("16#"))
					{
						value = null;
						converter.GetInteger(endValueStrings[i],ref value,ref type);
						endValueStrings[i] = Convert.ToString(value);
					}
				}
				int iInteger = 1;
				try
				{
					iInteger = Convert.ToInt32(endValueStrings[0]) >> 7;
				}
				catch{};
				// bIsLoading is false here, so when the index actually changes, the drop-down
				// handler writes the new selection into the parameter.
				cboDPV1.SelectedIndex = iInteger;

				iInteger = 0;
				try
				{
					iInteger = Convert.ToInt32(endValueStrings[3]);
				}
				catch{};
				cboBlockParameter.SelectedIndex = iInteger;

				iInteger = 1;
				try
				{
					iInteger = Convert.ToInt32(endValueStrings[4]);
				}
				catch{};
				cboDiagnosis.SelectedIndex = iInteger;
			}
		}

		private void chkSyncReq_CheckedChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					bool isChecked = this.chkSyncReq.Checked;
					int iValue = Convert.ToInt32(param.SubElements[0].Value);
					if(isChecked)
					{
						iValue += 0x20;
					}
					else
					{
						iValue -= 0x20;
					}
					param.SubElements[0].Value = iValue.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void chkFreezeReq_CheckedChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					bool isChecked = this.chkFreezeReq.Checked;
					int iValue = Convert.ToInt32(param.SubElements[0].Value);
					if(isChecked)
					{
						iValue += 0x10;
					}
					else
					{
						iValue -= 0x10;
					}
					param.SubElements[0].Value = iValue.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void chkLock_CheckedChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					bool isChecked = this.chkLock.Checked;
					int iValue = Convert.ToInt32(param.SubElements[0].Value);
					if(isChecked)
					{
						iValue += 0x80;
					}
					else
					{
						iValue -= 0x80;
					}
					param.SubElements[0].Value = iValue.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void chkUnlock_CheckedChanged(object sender, System.EventArgs e)
		{
			// check if running
			if(bIsLoading)
				return;

			// do connector stuff
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			if(connector != null)
			{
				bAllowReload = false;
				IParameter param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					bool isChecked = this.chkUnlock.Checked;
					int iValue = Convert.ToInt32(param.SubElements[0].Value);
					if(isChecked)
					{
						iValue += 0x40;
					}
					else
					{
						iValue -= 0x40;
					}
					param.SubElements[0].Value = iValue.ToString();	
				}
				bAllowReload = true;
			}
		}

		private void btnGroups_Click(object sender, System.EventArgs e)
		{
			// The dialog is filled from SubElements[5] and written back only if confirmed.
			PB_Groups_Dlg dlg = new PB_Groups_Dlg();
			int iValue = 0;
			
			IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId,true);

			IParameter param;

			if(connector != null)
			{
				bAllowReload = false;
				
				param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					try
					{
						iValue = Convert.ToInt32(param.SubElements[5].Value);
					}
					catch{}
					// A non-numeric stored value passes 0 to the dialog.
					dlg.SetGroups(iValue);
				}
				bAllowReload = true;
			}

			// Shows the dialog modally, so the code below runs only after it closes.
			dlg.ShowDialog();

			// only save if user pressed ok button
			if(dlg.bOK_Done && connector != null)
			{
				iValue = dlg.GetGroups();
				param = connector.HostParameterSet.GetParameter(0x00050000);
				if(param != null)
				{
					// This write runs with bAllowReload true, so a ParameterChanged event it
					// raises lets Param_Changed reload the page.
					param.SubElements[5].Value = iValue.ToString();
				}
			}
		}
	}
}
