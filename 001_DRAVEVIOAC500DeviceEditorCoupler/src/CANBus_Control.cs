/*
 * Edits a connector's CAN bus host parameters in a WinForms page: baud rate (id 0), network number
 * (id 2), three on/off flags (11600–11602) and a 32-bit acceptance mask and code (11603, 11604).
 * Reload reads the connector from the editor frame and fills the controls. It sets bIsLoading
 * while it does so, and the change handlers check that flag so they do not write the values back.
 * Each handler fetches the connector, writes one parameter and clears bAllowReload around the
 * write, so the frame's ParameterChanged event does not trigger a Reload. The mask and code are
 * shown as four hex byte boxes each and stored as decimal strings of the 32-bit value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using DRAVEVIO.AC500.DeviceEditor_Couplers.Properties;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    /// <summary>
    /// Acts both as the connector editor and as its only page: Pages returns this control, and
    /// HideParameter removes from the generic editor the seven parameter ids this page edits.
    /// </summary>
    public class CANBus_Control : UserControl, IEditorPage, IConnectorEditor, IBaseDeviceEditor, IEditorPageAppearance
    {
        /// <summary>
        /// Disposes the designer container, and with it the tooltip component, only on an explicit
        /// dispose and not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }                

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CANBus_Control));
            this.chkStopInError = new System.Windows.Forms.CheckBox();
            this.chkSendStartNode = new System.Windows.Forms.CheckBox();
            this.chkEnable29bitCobID = new System.Windows.Forms.CheckBox();
            this.lblAcceptanceMask = new System.Windows.Forms.Label();
            this.lblAcceptanceCode = new System.Windows.Forms.Label();
            this.lblBit28 = new System.Windows.Forms.Label();
            this.lblBit0 = new System.Windows.Forms.Label();
            this.lblUnitKBit = new System.Windows.Forms.Label();
            this.lblBaudrate = new System.Windows.Forms.Label();
            this.cboBaudrate = new System.Windows.Forms.ComboBox();
            this.upDownNetwork = new System.Windows.Forms.NumericUpDown();
            this.lblNetwork = new System.Windows.Forms.Label();
            this.txtMaskByte3 = new HexaTextBox();
            this.txtMaskByte2 = new HexaTextBox();
            this.txtMaskByte0 = new HexaTextBox();
            this.txtMaskByte1 = new HexaTextBox();
            this.txtCodeByte0 = new HexaTextBox();
            this.txtCodeByte1 = new HexaTextBox();
            this.txtCodeByte2 = new HexaTextBox();
            this.txtCodeByte3 = new HexaTextBox();
            this.gbxNodeSettings = new System.Windows.Forms.GroupBox();
            this.gbxBusSettings = new System.Windows.Forms.GroupBox();
            this.gbx29BitCobID = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.upDownNetwork)).BeginInit();
            this.gbxNodeSettings.SuspendLayout();
            this.gbxBusSettings.SuspendLayout();
            this.gbx29BitCobID.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // chkStopInError
            // 
            resources.ApplyResources(this.chkStopInError, "chkStopInError");
            this.chkStopInError.Name = "chkStopInError";
            this.chkStopInError.UseVisualStyleBackColor = true;
            this.chkStopInError.CheckedChanged += new System.EventHandler(this.chkStopInError_CheckedChanged);
            // 
            // chkSendStartNode
            // 
            resources.ApplyResources(this.chkSendStartNode, "chkSendStartNode");
            this.chkSendStartNode.Name = "chkSendStartNode";
            this.chkSendStartNode.UseVisualStyleBackColor = true;
            this.chkSendStartNode.CheckedChanged += new System.EventHandler(this.chkSendStartNode_CheckedChanged);
            // 
            // chkEnable29bitCobID
            // 
            resources.ApplyResources(this.chkEnable29bitCobID, "chkEnable29bitCobID");
            this.chkEnable29bitCobID.Name = "chkEnable29bitCobID";
            this.chkEnable29bitCobID.UseVisualStyleBackColor = true;
            this.chkEnable29bitCobID.CheckedChanged += new System.EventHandler(this.chkEnable29bitCobID_CheckedChanged);
            // 
            // lblAcceptanceMask
            // 
            resources.ApplyResources(this.lblAcceptanceMask, "lblAcceptanceMask");
            this.lblAcceptanceMask.Name = "lblAcceptanceMask";
            // 
            // lblAcceptanceCode
            // 
            resources.ApplyResources(this.lblAcceptanceCode, "lblAcceptanceCode");
            this.lblAcceptanceCode.Name = "lblAcceptanceCode";
            // 
            // lblBit28
            // 
            resources.ApplyResources(this.lblBit28, "lblBit28");
            this.lblBit28.Name = "lblBit28";
            // 
            // lblBit0
            // 
            resources.ApplyResources(this.lblBit0, "lblBit0");
            this.lblBit0.Name = "lblBit0";
            // 
            // lblUnitKBit
            // 
            resources.ApplyResources(this.lblUnitKBit, "lblUnitKBit");
            this.lblUnitKBit.Name = "lblUnitKBit";
            // 
            // lblBaudrate
            // 
            resources.ApplyResources(this.lblBaudrate, "lblBaudrate");
            this.lblBaudrate.Name = "lblBaudrate";
            // 
            // cboBaudrate
            // 
            this.cboBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBaudrate.FormattingEnabled = true;
            this.cboBaudrate.Items.AddRange(new object[] {
            resources.GetString("cboBaudrate.Items"),
            resources.GetString("cboBaudrate.Items1"),
            resources.GetString("cboBaudrate.Items2"),
            resources.GetString("cboBaudrate.Items3"),
            resources.GetString("cboBaudrate.Items4"),
            resources.GetString("cboBaudrate.Items5"),
            resources.GetString("cboBaudrate.Items6"),
            resources.GetString("cboBaudrate.Items7"),
            resources.GetString("cboBaudrate.Items8")});
            resources.ApplyResources(this.cboBaudrate, "cboBaudrate");
            this.cboBaudrate.Name = "cboBaudrate";
            this.cboBaudrate.SelectedIndexChanged += new System.EventHandler(this.cboBaudrate_SelectedIndexChanged);
            // 
            // upDownNetwork
            // 
            resources.ApplyResources(this.upDownNetwork, "upDownNetwork");
            this.upDownNetwork.Maximum = new decimal(new int[] {
            -1,
            0,
            0,
            0});
            this.upDownNetwork.Name = "upDownNetwork";
            this.upDownNetwork.ValueChanged += new System.EventHandler(this.upDownNetwork_ValueChanged);
            // 
            // lblNetwork
            // 
            resources.ApplyResources(this.lblNetwork, "lblNetwork");
            this.lblNetwork.Name = "lblNetwork";
            // 
            // gbxNodeSettings
            // 
            this.gbxNodeSettings.Controls.Add(this.chkStopInError);
            this.gbxNodeSettings.Controls.Add(this.chkSendStartNode);
            resources.ApplyResources(this.gbxNodeSettings, "gbxNodeSettings");
            this.gbxNodeSettings.Name = "gbxNodeSettings";
            this.gbxNodeSettings.TabStop = false;
            // 
            // gbxBusSettings
            // 
            this.gbxBusSettings.Controls.Add(this.cboBaudrate);
            this.gbxBusSettings.Controls.Add(this.lblBaudrate);
            this.gbxBusSettings.Controls.Add(this.lblUnitKBit);
            this.gbxBusSettings.Controls.Add(this.lblNetwork);
            this.gbxBusSettings.Controls.Add(this.upDownNetwork);
            resources.ApplyResources(this.gbxBusSettings, "gbxBusSettings");
            this.gbxBusSettings.Name = "gbxBusSettings";
            this.gbxBusSettings.TabStop = false;
            // 
            // gbx29BitCobID
            // 
            this.gbx29BitCobID.Controls.Add(this.chkEnable29bitCobID);
            this.gbx29BitCobID.Controls.Add(this.lblAcceptanceMask);
            this.gbx29BitCobID.Controls.Add(this.lblAcceptanceCode);
            this.gbx29BitCobID.Controls.Add(this.txtCodeByte0);
            this.gbx29BitCobID.Controls.Add(this.lblBit28);
            this.gbx29BitCobID.Controls.Add(this.txtCodeByte1);
            this.gbx29BitCobID.Controls.Add(this.lblBit0);
            this.gbx29BitCobID.Controls.Add(this.txtCodeByte2);
            this.gbx29BitCobID.Controls.Add(this.txtMaskByte3);
            this.gbx29BitCobID.Controls.Add(this.txtCodeByte3);
            this.gbx29BitCobID.Controls.Add(this.txtMaskByte2);
            this.gbx29BitCobID.Controls.Add(this.txtMaskByte0);
            this.gbx29BitCobID.Controls.Add(this.txtMaskByte1);
            resources.ApplyResources(this.gbx29BitCobID, "gbx29BitCobID");
            this.gbx29BitCobID.Name = "gbx29BitCobID";
            this.gbx29BitCobID.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // txtCodeByte0
            // 
            resources.ApplyResources(this.txtCodeByte0, "txtCodeByte0");
            this.txtCodeByte0.Name = "txtCodeByte0";
            this.txtCodeByte0.Leave += new System.EventHandler(this.txtCodeByte0_Leave);
            // 
            // txtCodeByte1
            // 
            resources.ApplyResources(this.txtCodeByte1, "txtCodeByte1");
            this.txtCodeByte1.Name = "txtCodeByte1";
            this.txtCodeByte1.Leave += new System.EventHandler(this.txtCodeByte1_Leave);
            // 
            // txtCodeByte2
            // 
            resources.ApplyResources(this.txtCodeByte2, "txtCodeByte2");
            this.txtCodeByte2.Name = "txtCodeByte2";
            this.txtCodeByte2.Leave += new System.EventHandler(this.txtCodeByte2_Leave);
            // 
            // txtMaskByte3
            // 
            resources.ApplyResources(this.txtMaskByte3, "txtMaskByte3");
            this.txtMaskByte3.Name = "txtMaskByte3";
            this.txtMaskByte3.Leave += new System.EventHandler(this.txtMaskByte3_Leave);
            // 
            // txtCodeByte3
            // 
            resources.ApplyResources(this.txtCodeByte3, "txtCodeByte3");
            this.txtCodeByte3.Name = "txtCodeByte3";
            this.txtCodeByte3.Leave += new System.EventHandler(this.txtCodeByte3_Leave);
            // 
            // txtMaskByte2
            // 
            resources.ApplyResources(this.txtMaskByte2, "txtMaskByte2");
            this.txtMaskByte2.Name = "txtMaskByte2";
            this.txtMaskByte2.Leave += new System.EventHandler(this.txtMaskByte2_Leave);
            // 
            // txtMaskByte0
            // 
            resources.ApplyResources(this.txtMaskByte0, "txtMaskByte0");
            this.txtMaskByte0.Name = "txtMaskByte0";
            this.txtMaskByte0.Leave += new System.EventHandler(this.txtMaskByte0_Leave);
            // 
            // txtMaskByte1
            // 
            resources.ApplyResources(this.txtMaskByte1, "txtMaskByte1");
            this.txtMaskByte1.Name = "txtMaskByte1";
            this.txtMaskByte1.Leave += new System.EventHandler(this.txtMaskByte1_Leave);
            // 
            // CANBus_Control
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.gbx29BitCobID);
            this.Controls.Add(this.gbxBusSettings);
            this.Controls.Add(this.gbxNodeSettings);
            this.Name = "CANBus_Control";
            ((System.ComponentModel.ISupportInitialize)(this.upDownNetwork)).EndInit();
            this.gbxNodeSettings.ResumeLayout(false);
            this.gbxNodeSettings.PerformLayout();
            this.gbxBusSettings.ResumeLayout(false);
            this.gbx29BitCobID.ResumeLayout(false);
            this.gbx29BitCobID.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Container that owns the ToolTip created in InitializeComponent and is released in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region Designer Components
        private CheckBox chkStopInError;
        private CheckBox chkSendStartNode;
        private System.Windows.Forms.CheckBox chkEnable29bitCobID;
        private System.Windows.Forms.Label lblAcceptanceMask;
        private System.Windows.Forms.Label lblAcceptanceCode;
        private System.Windows.Forms.Label lblBit28;
        private System.Windows.Forms.Label lblBit0;
        private System.Windows.Forms.Label lblUnitKBit;
        private System.Windows.Forms.Label lblBaudrate;
        private System.Windows.Forms.ComboBox cboBaudrate;
        private System.Windows.Forms.NumericUpDown upDownNetwork;
        private System.Windows.Forms.Label lblNetwork;
        /// <summary>
        /// Mask byte boxes, where 3 is the most significant byte and 0 the least, in both Reload
        /// and the Leave handlers.
        /// </summary>
        private HexaTextBox txtMaskByte3;
        private HexaTextBox txtMaskByte2;
        private HexaTextBox txtMaskByte0;
        private HexaTextBox txtMaskByte1;
        /// <summary>
        /// Code byte boxes, ordered like the mask boxes from byte 3 (high) to byte 0 (low).
        /// </summary>
        private HexaTextBox txtCodeByte0;
        private HexaTextBox txtCodeByte1;
        private HexaTextBox txtCodeByte2;
        private HexaTextBox txtCodeByte3;
        private System.Windows.Forms.GroupBox gbxNodeSettings;
        private System.Windows.Forms.GroupBox gbxBusSettings;
        private System.Windows.Forms.GroupBox gbx29BitCobID;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolTip toolTips;
        #endregion

        #region Properties
        /// <summary>
        /// Stored by the constructor, but no code in this class reads it.
        /// </summary>
        private IDeviceObject _deviceObject = null;
        /// <summary>
        /// Used only by InitializeTexts for tooltips; Reload and the handlers get the connector
        /// from ConnectorEditorFrame instead.
        /// </summary>
        private IConnector _connector = null;
        private IConnectorEditorFrame _connectorFrame = null;
        /// <summary>
        /// Id passed to ConnectorEditorFrame.GetConnector by Reload and every change handler.
        /// </summary>
        private int _iConnectorId = 0;
        /// <summary>
        /// False while a handler on this page writes a parameter, so the resulting ParameterChanged
        /// event does not reload the controls mid-edit.
        /// </summary>
        private bool bAllowReload = true;
        /// <summary>
        /// True while Reload fills the controls, so their Changed events, which fire on
        /// programmatic changes too, are not written back as user edits.
        /// </summary>
        private bool bIsLoading = false;
        #endregion

        #region Konstruktor
        /// <summary>
        /// Stores the device object and connector before building the controls. InitializeComponent
        /// must run before InitializeTexts because the tooltip component and labels must exist
        /// first.
        /// </summary>
        public CANBus_Control(IDeviceObject deviceObject, IConnector connector)
        {
            _deviceObject = deviceObject;
            _connector = connector;
            InitializeComponent();
            InitializeTexts();
        }

        /// <summary>
        /// Sets hover help for the controls. The network tooltip reuses parameter 2's own
        /// description, and all the others come from resources. If the connector has no host
        /// parameter set, no tooltip is set at all.
        /// </summary>
        private void InitializeTexts()
        {
            IParameterSet _parameterSet = _connector.HostParameterSet;

            if (_parameterSet == null)
                return;

            IParameter deviceParam = null;

            deviceParam = _parameterSet.GetParameter(2);
            if (deviceParam != null)
            {
                toolTips.SetToolTip(this.lblNetwork, deviceParam.Description);
                toolTips.SetToolTip(this.upDownNetwork, deviceParam.Description);
            }
            toolTips.SetToolTip(this.lblBaudrate, Resources.Tooltip_CAN_Baudrate);
            toolTips.SetToolTip(this.cboBaudrate, Resources.Tooltip_CAN_Baudrate);
            toolTips.SetToolTip(this.chkStopInError, Resources.Tooltip_StopInError);
            toolTips.SetToolTip(this.chkSendStartNode, Resources.Tooltip_SendStartNode);
            toolTips.SetToolTip(this.chkEnable29bitCobID, Resources.Tooltip_Enable29Bit);
            toolTips.SetToolTip(this.lblAcceptanceMask, Resources.Tooltip_AcceptanceMask);
            toolTips.SetToolTip(this.txtMaskByte0, Resources.Tooltip_AcceptanceMask);
            toolTips.SetToolTip(this.txtMaskByte1, Resources.Tooltip_AcceptanceMask);
            toolTips.SetToolTip(this.txtMaskByte2, Resources.Tooltip_AcceptanceMask);
            toolTips.SetToolTip(this.txtMaskByte3, Resources.Tooltip_AcceptanceMask);
            toolTips.SetToolTip(this.lblAcceptanceCode, Resources.Tooltip_AcceptanceCode);
            toolTips.SetToolTip(this.txtCodeByte0, Resources.Tooltip_AcceptanceCode);
            toolTips.SetToolTip(this.txtCodeByte1, Resources.Tooltip_AcceptanceCode);
            toolTips.SetToolTip(this.txtCodeByte2, Resources.Tooltip_AcceptanceCode);
            toolTips.SetToolTip(this.txtCodeByte3, Resources.Tooltip_AcceptanceCode);
        }
        #endregion

        #region privat Funktion SetAcceptanceTextEnable()
        ///<summary>
        ///Setzt den Eobable Status der Acceptance Textboxen auf den gewünschten Status
        ///</summary>
        ///<param name="bEnable">true/false(disable) </param>
        private void SetAcceptanceTextEnable(bool bEnable)
        {
            // Called from Reload and from the 29-bit checkbox handler, so the eight acceptance
            // boxes are editable only while that checkbox is checked.
            txtCodeByte0.Enabled = bEnable;
            txtCodeByte1.Enabled = bEnable;
            txtCodeByte2.Enabled = bEnable;
            txtCodeByte3.Enabled = bEnable;
            txtMaskByte0.Enabled = bEnable;
            txtMaskByte1.Enabled = bEnable;
            txtMaskByte2.Enabled = bEnable;
            txtMaskByte3.Enabled = bEnable;
        }

        /// <summary>
        /// Joins the byte boxes high byte first, a one-digit box padded to two digits.
        /// </summary>
        private static string JoinHexBytes(params TextBox[] boxes)
        {
            // Example: boxes "1F", "F", "0", "AB" give "1F0F00AB", because each one-digit box is
            // padded to two digits. An empty box adds nothing, and longer text is copied
            // unchanged.
            string strJoined = "";
            foreach (TextBox box in boxes)
                strJoined += box.Text.Length == 1 ? "0" + box.Text : box.Text;
            return strJoined;
        }
        #endregion
        #region Eigenschaften/Funktionen des IConnectorEditor-Interfaces

        /// <summary>
        /// The generic editor stays visible, but the parameters shown on this page are hidden from
        /// it through GetParameterFilter.
        /// </summary>
        public bool HideGenericEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Builds a new one-element array on each get, holding this control as the single editor
        /// page.
        /// </summary>
        public IEditorPage[] Pages
        {
            get
            {
                IEditorPage[] pageArray = new IEditorPage[1];
                pageArray[0] = (IEditorPage)this;
                return pageArray;
            }
        }
        #endregion
        #region Eigenschaften/Funktionen des IEditorPage-Interfaces
        /// <summary>
        /// Loads the CAN bus settings from the connector parameters into the controls.
        /// </summary>
        public void Reload()
        {
            // Passes false here, while the handlers that write a parameter pass true. The frame
            // must be set before Reload is called, because it is dereferenced without a check.
            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, false);
            IParameterSet parameterSet = connector.HostParameterSet;
            IParameter deviceParam = null;

            // Set before any control is touched, because setting Text, Value or Checked below
            // raises the handlers that would otherwise write each value straight back.
            bIsLoading = true;

            if (parameterSet == null)
                return;
            //Load Baudrate from Connector
            deviceParam = parameterSet.GetParameter(0);            
            if (deviceParam != null)
            {
                try
                {
                    // Any exception from assigning the stored text to the drop-down list is
                    // swallowed, so the remaining parameters still load.
                    cboBaudrate.Text = deviceParam.Value;
                }
                catch { }
            }
            //Load Network ID
            deviceParam = parameterSet.GetParameter(2);
            string strNet = "";
            if (deviceParam != null)
            {
                strNet = deviceParam.Value;
                // An empty value shows as 0. Otherwise Convert.ToUInt32 parses the decimal text.
                // The designer sets Maximum to 4294967295, so any uint fits the up-down control.
                if (strNet == "") upDownNetwork.Value = 0;
                else upDownNetwork.Value = Convert.ToUInt32(strNet);

            }
            //StopInError
            deviceParam = parameterSet.GetParameter(11600);
            if (deviceParam != null)
            {
                // Only the exact text "0" unchecks the box; any other value, including an empty
                // string, checks it. The same rule applies to the next two flags.
                if (deviceParam.Value == "0")
                    chkStopInError.Checked = false;
                else 
                    chkStopInError.Checked = true;
            }

            //SendStartNode
            deviceParam = parameterSet.GetParameter(11601);
            if (deviceParam != null)
            {
                if (deviceParam.Value == "0")
                    chkSendStartNode.Checked = false;
                else
                    chkSendStartNode.Checked = true;
            }

            //Enable29BitCobID
            deviceParam = parameterSet.GetParameter(11602);
            if (deviceParam != null)
            {
                if (deviceParam.Value == "0")
                    chkEnable29bitCobID.Checked = false;
                else
                    chkEnable29bitCobID.Checked = true;
            }
            // Runs even when parameter 11602 is missing, so the boxes follow whatever state the
            // checkbox already has.
            SetAcceptanceTextEnable(chkEnable29bitCobID.Checked);

            // Scratch buffer, replaced by the array from BitConverter.GetBytes and reused for the
            // acceptance code below.
            byte[] mask = new byte[4];

            //Setting Acceptance Mask
            deviceParam = parameterSet.GetParameter(11603);
            if (deviceParam != null)
            {
                // BitConverter returns bytes in machine order, low byte first on little-endian
                // Windows. For example, "536870911" = 0x1FFFFFFF gives FF, FF, FF, 1F, so box 0
                // shows "FF" and box 3 shows "1F". ToString("X") drops the leading zero, so 0x05
                // becomes "5" and is padded to "05".
                mask = BitConverter.GetBytes(Convert.ToUInt32(deviceParam.Value));
                //Byte 0
                txtMaskByte0.Text = mask[0].ToString("X");
                if (txtMaskByte0.Text.Length == 1 )
                    txtMaskByte0.Text = "0" + txtMaskByte0.Text;
                //Byte 1
                txtMaskByte1.Text = mask[1].ToString("X");
                if (txtMaskByte1.Text.Length == 1)
                    txtMaskByte1.Text = "0" + txtMaskByte1.Text;
                //Byte 2
                txtMaskByte2.Text = mask[2].ToString("X");
                if (txtMaskByte2.Text.Length == 1)
                    txtMaskByte2.Text = "0" + txtMaskByte2.Text;
                //Byte 3
                txtMaskByte3.Text = mask[3].ToString("X");
                if (txtMaskByte3.Text.Length == 1)
                    txtMaskByte3.Text = "0" + txtMaskByte3.Text;
            }
            //Setting Acceptance Code
            deviceParam = parameterSet.GetParameter(11604);
            if (deviceParam != null)
            {
                // Same split as for the mask. A stored code of "2047" = 0x000007FF fills boxes 3
                // to 0 with "00", "00", "07", "FF".
                mask = BitConverter.GetBytes(Convert.ToUInt32(deviceParam.Value));
                //Byte 0
                txtCodeByte0.Text = mask[0].ToString("X");
                if (txtCodeByte0.Text.Length == 1)
                    txtCodeByte0.Text = "0" + txtCodeByte0.Text;
                //Byte 1
                txtCodeByte1.Text = mask[1].ToString("X");
                if (txtCodeByte1.Text.Length == 1)
                    txtCodeByte1.Text = "0" + txtCodeByte1.Text;
                //Byte 2
                txtCodeByte2.Text = mask[2].ToString("X");
                if (txtCodeByte2.Text.Length == 1)
                    txtCodeByte2.Text = "0" + txtCodeByte2.Text;
                //Byte 3
                txtCodeByte3.Text = mask[3].ToString("X");
                if (txtCodeByte3.Text.Length == 1)
                    txtCodeByte3.Text = "0" + txtCodeByte3.Text;
            }
            // Cleared only after every control is filled, so from here on user edits go through
            // the handlers again.
            bIsLoading = false;
        }

        /// <summary>
        /// Has nothing to do, because every handler writes its parameter as soon as the control
        /// changes.
        /// </summary>
        public void Save(bool bCommit)
        {

        }

        /// <summary>
        /// The page's visual is this control itself.
        /// </summary>
        public Control Control
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Returns null, so the page supplies no icon.
        /// </summary>
        public Icon Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The tab title comes from resources.
        /// </summary>
        public string PageName
        {
            get
            {
                return Resources.PageName_CANbus;
            }
        }
        #endregion
        #region Eigenschaften/Funktionen des IConnectorEditor-Interfaces
        /// <summary>
        /// Holds the frame that supplies connectors and raises ParameterChanged; Reload and all
        /// handlers depend on it being set.
        /// </summary>
        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get
            {
                return _connectorFrame;
            }

            set
            {
                // Detaches from the old frame first, so setting the property again does not
                // subscribe Param_Changed twice. A null value only does this detach.
                if (_connectorFrame != null)
                    _connectorFrame.ParameterChanged -= new ParameterChangedEventHandler(this.Param_Changed);

                if (value == null)
                    return;

                _connectorFrame = value;

                _connectorFrame.ParameterChanged += new ParameterChangedEventHandler(this.Param_Changed);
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

        /// <summary>
        /// The frame calls this delegate for each parameter to decide whether the generic editor
        /// hides it.
        /// </summary>
        public HideParameterDelegate GetParameterFilter()
        {
            return new HideParameterDelegate(this.HideParameter);
        }

        /// <summary>
        /// Returns true for ids 0, 2 and 11600–11604, exactly the parameters Reload and the
        /// handlers edit, so they do not also appear in the generic editor.
        /// </summary>
        private bool HideParameter(int nParameterId, string[] componentPath)
        {
            if (nParameterId.Equals(2) || nParameterId.Equals(0) || nParameterId.Equals(11600) || nParameterId.Equals(11601) || nParameterId.Equals(11604) || nParameterId.Equals(11603) || nParameterId.Equals(11602))
                return true;
            else
                return false;
        }
        #endregion
        #region Parameteränderungen
        /// <summary>
        /// Any parameter change reported by the frame, from another editor or an undo, reloads the
        /// whole page unless this page's own handler is the writer.
        /// </summary>
        private void Param_Changed(object sender, ParameterChangedEventArgs e)
        {
            //Nur bei Änderung von Parametern, ausgenommen durch eigene Controls, neu laden
            if (bAllowReload)
                this.Reload();
        }        
        #endregion

        #region IEditorPageAppearance Member
        /// <summary>
        /// Fixed identifier string returned for this page.
        /// </summary>
        public string PageIdentifier
        {
            get { return ("DRAVEVIO_CANBus_ConfigPage"); }
        }        

        #endregion
                
        #region EventHandler 
        /// <summary>
        /// Writes the selected baud rate text unchanged to parameter 0. Like every handler below,
        /// it skips while Reload runs, passes true to GetConnector and does nothing if no connector
        /// is returned.
        /// </summary>
        private void cboBaudrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            // Passes true here, unlike Reload, which passes false; every handler that writes does
            // the same.
            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                // Cleared just around the write, because setting Value raises ParameterChanged
                // synchronously enough to call Reload and overwrite the control being edited.
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(0);
                if (deviceParam != null)
                {
                    deviceParam.Value = cboBaudrate.Text;
                }
                bAllowReload = true;
            }
        }
        /// <summary>
        /// Stores the network number as plain decimal text, e.g. 5 becomes "5"; a rejected write is
        /// swallowed.
        /// </summary>
        private void upDownNetwork_ValueChanged(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(2);
                if (deviceParam != null)
                {
                    try { deviceParam.Value = upDownNetwork.Value.ToString(); }
                    catch { };
                }
                bAllowReload = true;
            }
        }
        /// <summary>
        /// Stores "1" or "0" in parameter 11600, the same form that Reload reads back.
        /// </summary>
        private void chkStopInError_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11600);
                if (deviceParam != null)
                {
                    try
                    {
                        if (chkStopInError.Checked) deviceParam.Value = "1";
                        else deviceParam.Value = "0";
                    }
                    catch { };
                }
                bAllowReload = true;
            }
        }
        /// <summary>
        /// Stores "1" or "0" in parameter 11601.
        /// </summary>
        private void chkSendStartNode_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11601);
                if (deviceParam != null)
                {
                    try
                    {
                        if (chkSendStartNode.Checked) deviceParam.Value = "1";
                        else deviceParam.Value = "0";
                    }
                    catch { };
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Stores "1" or "0" in parameter 11602, then enables or disables the eight acceptance
        /// boxes to match.
        /// </summary>
        private void chkEnable29bitCobID_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11602);
                if (deviceParam != null)
                {
                    try
                    {
                        if (chkEnable29bitCobID.Checked) deviceParam.Value = "1";
                        else deviceParam.Value = "0";
                        SetAcceptanceTextEnable(chkEnable29bitCobID.Checked);
                    }
                    catch { };
                }
                bAllowReload = true;
            }
        }
        
        /// <summary>
        /// Runs when focus leaves a box, not on each keystroke. Each of the four mask handlers
        /// rebuilds the whole 32-bit value from all four boxes, so editing any one box rewrites
        /// parameter 11603.
        /// </summary>
        private void txtMaskByte3_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11603);
                try
                {
                    // The boxes are joined high byte first so the hex string reads as a normal
                    // number, e.g. "1F"+"FF"+"FF"+"FF" parses to 0x1FFFFFFF and is stored as the
                    // decimal "536870911". This only works when every box holds two digits, so a
                    // one-digit box is padded before joining.
                    string strMask = JoinHexBytes(txtMaskByte3, txtMaskByte2, txtMaskByte1, txtMaskByte0);

                    // Text that is not hex, more than eight digits (overflow) or all boxes empty
                    // makes Parse throw. The catch then leaves the parameter as it was.
                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same as the byte 3 handler: it joins all four mask boxes high byte first and stores the
        /// decimal value in 11603.
        /// </summary>
        private void txtMaskByte2_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11603);
                try
                {
                    string strMask = JoinHexBytes(txtMaskByte3, txtMaskByte2, txtMaskByte1, txtMaskByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same as the byte 3 handler for mask byte 1, so the four mask boxes always produce one
        /// identical value.
        /// </summary>
        private void txtMaskByte1_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11603);
                try
                {
                    string strMask = JoinHexBytes(txtMaskByte3, txtMaskByte2, txtMaskByte1, txtMaskByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same as the byte 3 handler for the low mask byte; focus leaving any mask box triggers a
        /// full rewrite of 11603.
        /// </summary>
        private void txtMaskByte0_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11603);
                try
                {
                    string strMask = JoinHexBytes(txtMaskByte3, txtMaskByte2, txtMaskByte1, txtMaskByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same steps as the mask handlers, but for parameter 11604 and the code boxes. For
        /// example, "00", "00", "07", "FF" joins to 0x000007FF and is stored as "2047".
        /// </summary>
        private void txtCodeByte3_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11604);
                try
                {
                    // Joins high byte first, box 3 down to box 0, mirroring how Reload split the
                    // value across the boxes.
                    string strMask = JoinHexBytes(txtCodeByte3, txtCodeByte2, txtCodeByte1, txtCodeByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same as the code byte 3 handler: it rebuilds and stores the full acceptance code in
        /// 11604.
        /// </summary>
        private void txtCodeByte2_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11604);
                try
                {
                    string strMask = JoinHexBytes(txtCodeByte3, txtCodeByte2, txtCodeByte1, txtCodeByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same as the code byte 3 handler for byte 1; invalid or overflowing hex leaves 11604
        /// unchanged through the catch.
        /// </summary>
        private void txtCodeByte1_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11604);
                try
                {
                    string strMask = JoinHexBytes(txtCodeByte3, txtCodeByte2, txtCodeByte1, txtCodeByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same as the code byte 3 handler for the low code byte; leaving any code box rewrites all
        /// 32 bits of 11604.
        /// </summary>
        private void txtCodeByte0_Leave(object sender, EventArgs e)
        {
            if (bIsLoading)
                return;

            IConnector connector = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter deviceParam = connector.HostParameterSet.GetParameter(11604);
                try
                {
                    string strMask = JoinHexBytes(txtCodeByte3, txtCodeByte2, txtCodeByte1, txtCodeByte0);

                    uint iMask = uint.Parse(strMask, NumberStyles.HexNumber);
                    deviceParam.Value = iMask.ToString();
                }
                catch { };
                bAllowReload = true;
            }
        }         
        #endregion
        
    }
}
