/*
 * Edits one EtherCAT slave connector's parameters in a WinForms page: station addresses,
 * distributed-clock Sync0/Sync1 timing, expert timeouts and start-up checks, cyclic unit control
 * and station alias, and, while online, the slave's live state. Reload copies the connector's host
 * parameters and the master's cycle time into the controls with _bReloadActive set, so the change
 * handlers raised meanwhile write nothing back. Outside a reload, most handlers write straight
 * into a modifiable connector, while the DC handlers set _bChange and leave most DC writes to
 * Save. The sSync0/sSync1 strings carry DC state shared by Reload, UpdateControlsSync0/1,
 * ShowDcComboBox, Save and the selection handler. Frame parameter changes and master changes
 * noticed in Paint set _bReload, and the next Paint runs a single Reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.LanguageModel;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Acts as the editor page control and its appearance (name, icon, identifier); the host
    /// reaches the control through Control and feeds it ConnectorId, ConnectorEditorFrame and
    /// Editor before Reload can run.
    /// </summary>
    public class EthercatSlaveEditorPage : UserControl, IEditorPage, IEditorPageAppearance
	{
        /// <summary>
        /// Frame that hands out the connector, read-only or modifiable by the bool argument, and
        /// raises ParameterChanged; assigned through ConnectorEditorFrame, which also subscribes
        /// the page.
        /// </summary>
        private IConnectorEditorFrame	_ParentFrame;

        /// <summary>
        /// Id passed to every GetConnector call, so all reads and writes here target this one
        /// connector.
        /// </summary>
        private int _ConnectorId;
        /// <summary>
        /// Backing field of bExpertstate only; it is separate from _bAutoConfig, which Reload and
        /// the Paint handler derive from the master's auto-config parameter.
        /// </summary>
        private bool bAutoconfig;
        private Label label1;
        private Label label2;
        private NumericUpDown _numAutoIncAdr;
        private NumericUpDown _numETCAdr;
        private GroupBox groupBox1;
        private GroupBox _grpDistributedClock;
        private TextBox _tbSlaveState;
        private Label label5;
        private GroupBox groupBox3;
        private CheckBox _ckbDCEnable;
        private TextBox _tbCycleTime;
        private Label label6;
        private NumericUpDown _numCycleTimeSync0;
        private ComboBox _cbSync0UnitCycle;
        private RadioButton _rbSync0UserDefined;
        private CheckBox _ckBSync0;
        private RadioButton _rbSync0UnitCycle;
        private Label label4;
        private GroupBox _grpSync0;
        private IContainer components;
        private GroupBox groupBox5;
        private CheckBox _ckbExpert;
        private GroupBox _gBTimeouts;
        private Label _lblms3;
        private Label _lblPreop;
        private NumericUpDown _numPreopSafe;
        private Label _lblms2;
        private Label _lblInit;
        private NumericUpDown _numInitPreop;
        private Label _lblms1;
        private Label _lblSDO;
        private NumericUpDown _numSDOAccess;
        private GroupBox _gbStartCheck;
        private CheckBox _ckbProductID;
        private CheckBox _ckbVendorID;
        private PictureBox pictureBox1;
        private GroupBox _grpSync1;
        private NumericUpDown _numCycleTimeSync1;
        private ComboBox _cbSync1UnitCycle;
        private RadioButton _rbSync1UserDefined;
        private RadioButton _rbSync1UnitCycle;
        private Label label3;
        private CheckBox _ckbSync1;
        private Label label7;
        private ComboBox _cbSelectDC;
        private NumericUpDown _numShiftTime1;
        private Label label9;
        private NumericUpDown _numShiftTime0;
        private Label label8;
        private GroupBox _gbCyclicUnitControl;
        private CheckBox _ckbLatchUnit1;
        private CheckBox _ckbLatchUnit0;
        private CheckBox _ckbCyclicUnit;
        private GroupBox _grpStationAlias;
        private CheckBox _ckbStationAlias;
        private NumericUpDown _numStationAlias;
		private Panel panel3;
        private Panel _panelExpert;
        private Panel _panelDiagnosis;
        private Panel _panelSettings;
        /// <summary>
        /// Shows the "value not allowed" marker next to the Sync1 cycle time box; it is cleared
        /// again by a successful write in either cycle time handler.
        /// </summary>
        private ErrorProvider errorProvider;
        /// <summary>
        /// Supplies the device description helper (XmlHelper), the master connector and the online
        /// flag; Reload and ShowExpertSettings read _editor.XmlHelper directly, so this must be set
        /// before the first Reload.
        /// </summary>
        private EthercatSlaveConnectorEditor _editor;

        /// <summary>
        /// Reads and writes bAutoconfig and nothing else; no other member shown here depends on it.
        /// </summary>
        public bool bExpertstate
        {
            get { return bAutoconfig; }
            set { bAutoconfig = value; }
        }

        /// <summary>
        /// Builds the controls only; no connector data is loaded until Reload runs.
        /// </summary>
        public EthercatSlaveEditorPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The host embeds the page itself, so the control returned is this instance.
        /// </summary>
        public Control Control
        {
            get
            {
                return this;
            }
        }

		#region Designer generated Code

		/// <summary>
		/// Designer-generated layout: sizes, texts and positions come from the resource file, and
		/// event handlers are wired here. The three cyclic unit checkboxes share one handler, and
		/// the numeric boxes get their ranges later, in Reload and ShowExpertSettings, not here.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatSlaveEditorPage));
            this._numAutoIncAdr = new System.Windows.Forms.NumericUpDown();
            this._numETCAdr = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._grpDistributedClock = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this._cbSelectDC = new System.Windows.Forms.ComboBox();
            this._grpSync1 = new System.Windows.Forms.GroupBox();
            this._numShiftTime1 = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this._numCycleTimeSync1 = new System.Windows.Forms.NumericUpDown();
            this._cbSync1UnitCycle = new System.Windows.Forms.ComboBox();
            this._rbSync1UserDefined = new System.Windows.Forms.RadioButton();
            this._rbSync1UnitCycle = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this._ckbSync1 = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this._tbCycleTime = new System.Windows.Forms.TextBox();
            this._ckbDCEnable = new System.Windows.Forms.CheckBox();
            this._grpSync0 = new System.Windows.Forms.GroupBox();
            this._numShiftTime0 = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this._numCycleTimeSync0 = new System.Windows.Forms.NumericUpDown();
            this._cbSync0UnitCycle = new System.Windows.Forms.ComboBox();
            this._rbSync0UserDefined = new System.Windows.Forms.RadioButton();
            this._rbSync0UnitCycle = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this._ckBSync0 = new System.Windows.Forms.CheckBox();
            this._tbSlaveState = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._ckbExpert = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this._ckbProductID = new System.Windows.Forms.CheckBox();
            this._ckbVendorID = new System.Windows.Forms.CheckBox();
            this._gbStartCheck = new System.Windows.Forms.GroupBox();
            this._gBTimeouts = new System.Windows.Forms.GroupBox();
            this._lblms3 = new System.Windows.Forms.Label();
            this._lblPreop = new System.Windows.Forms.Label();
            this._numPreopSafe = new System.Windows.Forms.NumericUpDown();
            this._lblms2 = new System.Windows.Forms.Label();
            this._lblInit = new System.Windows.Forms.Label();
            this._numInitPreop = new System.Windows.Forms.NumericUpDown();
            this._lblms1 = new System.Windows.Forms.Label();
            this._lblSDO = new System.Windows.Forms.Label();
            this._numSDOAccess = new System.Windows.Forms.NumericUpDown();
            this._grpStationAlias = new System.Windows.Forms.GroupBox();
            this._ckbStationAlias = new System.Windows.Forms.CheckBox();
            this._numStationAlias = new System.Windows.Forms.NumericUpDown();
            this._gbCyclicUnitControl = new System.Windows.Forms.GroupBox();
            this._ckbLatchUnit1 = new System.Windows.Forms.CheckBox();
            this._ckbLatchUnit0 = new System.Windows.Forms.CheckBox();
            this._ckbCyclicUnit = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this._panelExpert = new System.Windows.Forms.Panel();
            this._panelDiagnosis = new System.Windows.Forms.Panel();
            this._panelSettings = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._numAutoIncAdr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numETCAdr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.groupBox1.SuspendLayout();
            this._grpDistributedClock.SuspendLayout();
            this._grpSync1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numShiftTime1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numCycleTimeSync1)).BeginInit();
            this._grpSync0.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numShiftTime0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numCycleTimeSync0)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox5.SuspendLayout();
            this._gbStartCheck.SuspendLayout();
            this._gBTimeouts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numPreopSafe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numInitPreop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numSDOAccess)).BeginInit();
            this._grpStationAlias.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numStationAlias)).BeginInit();
            this._gbCyclicUnitControl.SuspendLayout();
            this.panel3.SuspendLayout();
            this._panelExpert.SuspendLayout();
            this._panelDiagnosis.SuspendLayout();
            this._panelSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // _numAutoIncAdr
            // 
            resources.ApplyResources(this._numAutoIncAdr, "_numAutoIncAdr");
            this._numAutoIncAdr.Name = "_numAutoIncAdr";
            this._numAutoIncAdr.TextChanged += new System.EventHandler(this._tbAutoIncAdr_TextChanged);
            // 
            // _numETCAdr
            // 
            resources.ApplyResources(this._numETCAdr, "_numETCAdr");
            this._numETCAdr.Name = "_numETCAdr";
            this._numETCAdr.TextChanged += new System.EventHandler(this._tbETCAdr_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._numAutoIncAdr);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._numETCAdr);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _grpDistributedClock
            // 
            this._grpDistributedClock.Controls.Add(this.label7);
            this._grpDistributedClock.Controls.Add(this._cbSelectDC);
            this._grpDistributedClock.Controls.Add(this._grpSync1);
            this._grpDistributedClock.Controls.Add(this.label6);
            this._grpDistributedClock.Controls.Add(this._tbCycleTime);
            this._grpDistributedClock.Controls.Add(this._ckbDCEnable);
            this._grpDistributedClock.Controls.Add(this._grpSync0);
            resources.ApplyResources(this._grpDistributedClock, "_grpDistributedClock");
            this._grpDistributedClock.Name = "_grpDistributedClock";
            this._grpDistributedClock.TabStop = false;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // _cbSelectDC
            // 
            this._cbSelectDC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbSelectDC.FormattingEnabled = true;
            resources.ApplyResources(this._cbSelectDC, "_cbSelectDC");
            this._cbSelectDC.Name = "_cbSelectDC";
            this._cbSelectDC.SelectedIndexChanged += new System.EventHandler(this._cbSelectDC_SelectedIndexChanged);
            // 
            // _grpSync1
            // 
            this._grpSync1.Controls.Add(this._numShiftTime1);
            this._grpSync1.Controls.Add(this.label9);
            this._grpSync1.Controls.Add(this._numCycleTimeSync1);
            this._grpSync1.Controls.Add(this._cbSync1UnitCycle);
            this._grpSync1.Controls.Add(this._rbSync1UserDefined);
            this._grpSync1.Controls.Add(this._rbSync1UnitCycle);
            this._grpSync1.Controls.Add(this.label3);
            this._grpSync1.Controls.Add(this._ckbSync1);
            resources.ApplyResources(this._grpSync1, "_grpSync1");
            this._grpSync1.Name = "_grpSync1";
            this._grpSync1.TabStop = false;
            // 
            // _numShiftTime1
            // 
            resources.ApplyResources(this._numShiftTime1, "_numShiftTime1");
            this._numShiftTime1.Name = "_numShiftTime1";
            this._numShiftTime1.TextChanged += new System.EventHandler(this._tbShiftTime1_TextChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // _numCycleTimeSync1
            // 
            resources.ApplyResources(this._numCycleTimeSync1, "_numCycleTimeSync1");
            this._numCycleTimeSync1.Name = "_numCycleTimeSync1";
            this._numCycleTimeSync1.TextChanged += new System.EventHandler(this._tbCycleTimeSync1_TextChanged);
            // 
            // _cbSync1UnitCycle
            // 
            this._cbSync1UnitCycle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._cbSync1UnitCycle, "_cbSync1UnitCycle");
            this._cbSync1UnitCycle.Items.AddRange(new object[] {
            resources.GetString("_cbSync1UnitCycle.Items"),
            resources.GetString("_cbSync1UnitCycle.Items1"),
            resources.GetString("_cbSync1UnitCycle.Items2"),
            resources.GetString("_cbSync1UnitCycle.Items3"),
            resources.GetString("_cbSync1UnitCycle.Items4"),
            resources.GetString("_cbSync1UnitCycle.Items5"),
            resources.GetString("_cbSync1UnitCycle.Items6"),
            resources.GetString("_cbSync1UnitCycle.Items7"),
            resources.GetString("_cbSync1UnitCycle.Items8"),
            resources.GetString("_cbSync1UnitCycle.Items9"),
            resources.GetString("_cbSync1UnitCycle.Items10"),
            resources.GetString("_cbSync1UnitCycle.Items11"),
            resources.GetString("_cbSync1UnitCycle.Items12"),
            resources.GetString("_cbSync1UnitCycle.Items13"),
            resources.GetString("_cbSync1UnitCycle.Items14")});
            this._cbSync1UnitCycle.Name = "_cbSync1UnitCycle";
            this._cbSync1UnitCycle.SelectedIndexChanged += new System.EventHandler(this._cbSync1UnitCycle_SelectedIndexChanged);
            // 
            // _rbSync1UserDefined
            // 
            resources.ApplyResources(this._rbSync1UserDefined, "_rbSync1UserDefined");
            this._rbSync1UserDefined.Name = "_rbSync1UserDefined";
            this._rbSync1UserDefined.CheckedChanged += new System.EventHandler(this._rbSync1UserDefined_CheckedChanged);
            // 
            // _rbSync1UnitCycle
            // 
            resources.ApplyResources(this._rbSync1UnitCycle, "_rbSync1UnitCycle");
            this._rbSync1UnitCycle.Name = "_rbSync1UnitCycle";
            this._rbSync1UnitCycle.CheckedChanged += new System.EventHandler(this._rbSync1UnitCycle_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _ckbSync1
            // 
            resources.ApplyResources(this._ckbSync1, "_ckbSync1");
            this._ckbSync1.Name = "_ckbSync1";
            this._ckbSync1.CheckedChanged += new System.EventHandler(this._ckbSync1_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _tbCycleTime
            // 
            resources.ApplyResources(this._tbCycleTime, "_tbCycleTime");
            this._tbCycleTime.Name = "_tbCycleTime";
            this._tbCycleTime.ReadOnly = true;
            // 
            // _ckbDCEnable
            // 
            resources.ApplyResources(this._ckbDCEnable, "_ckbDCEnable");
            this._ckbDCEnable.Name = "_ckbDCEnable";
            this._ckbDCEnable.CheckedChanged += new System.EventHandler(this._ckbDCEnable_CheckedChanged);
            // 
            // _grpSync0
            // 
            this._grpSync0.Controls.Add(this._numShiftTime0);
            this._grpSync0.Controls.Add(this.label8);
            this._grpSync0.Controls.Add(this._numCycleTimeSync0);
            this._grpSync0.Controls.Add(this._cbSync0UnitCycle);
            this._grpSync0.Controls.Add(this._rbSync0UserDefined);
            this._grpSync0.Controls.Add(this._rbSync0UnitCycle);
            this._grpSync0.Controls.Add(this.label4);
            this._grpSync0.Controls.Add(this._ckBSync0);
            resources.ApplyResources(this._grpSync0, "_grpSync0");
            this._grpSync0.Name = "_grpSync0";
            this._grpSync0.TabStop = false;
            // 
            // _numShiftTime0
            // 
            resources.ApplyResources(this._numShiftTime0, "_numShiftTime0");
            this._numShiftTime0.Name = "_numShiftTime0";
            this._numShiftTime0.TextChanged += new System.EventHandler(this._tbShiftTime0_TextChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _numCycleTimeSync0
            // 
            resources.ApplyResources(this._numCycleTimeSync0, "_numCycleTimeSync0");
            this._numCycleTimeSync0.Name = "_numCycleTimeSync0";
            this._numCycleTimeSync0.TextChanged += new System.EventHandler(this._tbCycleTimeSync0_TextChanged);
            // 
            // _cbSync0UnitCycle
            // 
            this._cbSync0UnitCycle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._cbSync0UnitCycle, "_cbSync0UnitCycle");
            this._cbSync0UnitCycle.Items.AddRange(new object[] {
            resources.GetString("_cbSync0UnitCycle.Items"),
            resources.GetString("_cbSync0UnitCycle.Items1"),
            resources.GetString("_cbSync0UnitCycle.Items2"),
            resources.GetString("_cbSync0UnitCycle.Items3"),
            resources.GetString("_cbSync0UnitCycle.Items4"),
            resources.GetString("_cbSync0UnitCycle.Items5"),
            resources.GetString("_cbSync0UnitCycle.Items6"),
            resources.GetString("_cbSync0UnitCycle.Items7"),
            resources.GetString("_cbSync0UnitCycle.Items8"),
            resources.GetString("_cbSync0UnitCycle.Items9"),
            resources.GetString("_cbSync0UnitCycle.Items10"),
            resources.GetString("_cbSync0UnitCycle.Items11"),
            resources.GetString("_cbSync0UnitCycle.Items12"),
            resources.GetString("_cbSync0UnitCycle.Items13"),
            resources.GetString("_cbSync0UnitCycle.Items14")});
            this._cbSync0UnitCycle.Name = "_cbSync0UnitCycle";
            this._cbSync0UnitCycle.SelectedIndexChanged += new System.EventHandler(this._cbSync0UnitCycle_SelectedIndexChanged);
            // 
            // _rbSync0UserDefined
            // 
            resources.ApplyResources(this._rbSync0UserDefined, "_rbSync0UserDefined");
            this._rbSync0UserDefined.Name = "_rbSync0UserDefined";
            this._rbSync0UserDefined.CheckedChanged += new System.EventHandler(this._rbSync0UserDefined_CheckedChanged);
            // 
            // _rbSync0UnitCycle
            // 
            resources.ApplyResources(this._rbSync0UnitCycle, "_rbSync0UnitCycle");
            this._rbSync0UnitCycle.Name = "_rbSync0UnitCycle";
            this._rbSync0UnitCycle.CheckedChanged += new System.EventHandler(this._rbSync0UnitCycle_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _ckBSync0
            // 
            resources.ApplyResources(this._ckBSync0, "_ckBSync0");
            this._ckBSync0.Name = "_ckBSync0";
            this._ckBSync0.CheckedChanged += new System.EventHandler(this._ckBSync0_CheckedChanged);
            // 
            // _tbSlaveState
            // 
            resources.ApplyResources(this._tbSlaveState, "_tbSlaveState");
            this._tbSlaveState.Name = "_tbSlaveState";
            this._tbSlaveState.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._tbSlaveState);
            this.groupBox3.Controls.Add(this.label5);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Strings.logo;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // _ckbExpert
            // 
            resources.ApplyResources(this._ckbExpert, "_ckbExpert");
            this._ckbExpert.Name = "_ckbExpert";
            this._ckbExpert.CheckedChanged += new System.EventHandler(this._ckbExpert_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this._ckbExpert);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // _ckbProductID
            // 
            resources.ApplyResources(this._ckbProductID, "_ckbProductID");
            this._ckbProductID.Name = "_ckbProductID";
            this._ckbProductID.CheckedChanged += new System.EventHandler(this._ckbProductID_CheckedChanged);
            // 
            // _ckbVendorID
            // 
            resources.ApplyResources(this._ckbVendorID, "_ckbVendorID");
            this._ckbVendorID.Name = "_ckbVendorID";
            this._ckbVendorID.CheckedChanged += new System.EventHandler(this._ckbVendorID_CheckedChanged);
            // 
            // _gbStartCheck
            // 
            this._gbStartCheck.Controls.Add(this._ckbProductID);
            this._gbStartCheck.Controls.Add(this._ckbVendorID);
            resources.ApplyResources(this._gbStartCheck, "_gbStartCheck");
            this._gbStartCheck.Name = "_gbStartCheck";
            this._gbStartCheck.TabStop = false;
            // 
            // _gBTimeouts
            // 
            this._gBTimeouts.Controls.Add(this._lblms3);
            this._gBTimeouts.Controls.Add(this._lblPreop);
            this._gBTimeouts.Controls.Add(this._numPreopSafe);
            this._gBTimeouts.Controls.Add(this._lblms2);
            this._gBTimeouts.Controls.Add(this._lblInit);
            this._gBTimeouts.Controls.Add(this._numInitPreop);
            this._gBTimeouts.Controls.Add(this._lblms1);
            this._gBTimeouts.Controls.Add(this._lblSDO);
            this._gBTimeouts.Controls.Add(this._numSDOAccess);
            resources.ApplyResources(this._gBTimeouts, "_gBTimeouts");
            this._gBTimeouts.Name = "_gBTimeouts";
            this._gBTimeouts.TabStop = false;
            // 
            // _lblms3
            // 
            resources.ApplyResources(this._lblms3, "_lblms3");
            this._lblms3.Name = "_lblms3";
            // 
            // _lblPreop
            // 
            resources.ApplyResources(this._lblPreop, "_lblPreop");
            this._lblPreop.Name = "_lblPreop";
            // 
            // _numPreopSafe
            // 
            resources.ApplyResources(this._numPreopSafe, "_numPreopSafe");
            this._numPreopSafe.Name = "_numPreopSafe";
            this._numPreopSafe.ValueChanged += new System.EventHandler(this._numPreopSafe_ValueChanged);
            // 
            // _lblms2
            // 
            resources.ApplyResources(this._lblms2, "_lblms2");
            this._lblms2.Name = "_lblms2";
            // 
            // _lblInit
            // 
            resources.ApplyResources(this._lblInit, "_lblInit");
            this._lblInit.Name = "_lblInit";
            // 
            // _numInitPreop
            // 
            resources.ApplyResources(this._numInitPreop, "_numInitPreop");
            this._numInitPreop.Name = "_numInitPreop";
            this._numInitPreop.ValueChanged += new System.EventHandler(this._numInitPreop_ValueChanged);
            // 
            // _lblms1
            // 
            resources.ApplyResources(this._lblms1, "_lblms1");
            this._lblms1.Name = "_lblms1";
            // 
            // _lblSDO
            // 
            resources.ApplyResources(this._lblSDO, "_lblSDO");
            this._lblSDO.Name = "_lblSDO";
            // 
            // _numSDOAccess
            // 
            resources.ApplyResources(this._numSDOAccess, "_numSDOAccess");
            this._numSDOAccess.Name = "_numSDOAccess";
            this._numSDOAccess.ValueChanged += new System.EventHandler(this._numSDOAccess_ValueChanged);
            // 
            // _grpStationAlias
            // 
            this._grpStationAlias.Controls.Add(this._ckbStationAlias);
            this._grpStationAlias.Controls.Add(this._numStationAlias);
            resources.ApplyResources(this._grpStationAlias, "_grpStationAlias");
            this._grpStationAlias.Name = "_grpStationAlias";
            this._grpStationAlias.TabStop = false;
            // 
            // _ckbStationAlias
            // 
            resources.ApplyResources(this._ckbStationAlias, "_ckbStationAlias");
            this._ckbStationAlias.Name = "_ckbStationAlias";
            this._ckbStationAlias.UseVisualStyleBackColor = true;
            this._ckbStationAlias.CheckedChanged += new System.EventHandler(this._ckbStationAlias_CheckedChanged);
            // 
            // _numStationAlias
            // 
            resources.ApplyResources(this._numStationAlias, "_numStationAlias");
            this._numStationAlias.Name = "_numStationAlias";
            this._numStationAlias.ValueChanged += new System.EventHandler(this._numStationAlias_ValueChanged);
            // 
            // _gbCyclicUnitControl
            // 
            this._gbCyclicUnitControl.Controls.Add(this._ckbLatchUnit1);
            this._gbCyclicUnitControl.Controls.Add(this._ckbLatchUnit0);
            this._gbCyclicUnitControl.Controls.Add(this._ckbCyclicUnit);
            resources.ApplyResources(this._gbCyclicUnitControl, "_gbCyclicUnitControl");
            this._gbCyclicUnitControl.Name = "_gbCyclicUnitControl";
            this._gbCyclicUnitControl.TabStop = false;
            // 
            // _ckbLatchUnit1
            // 
            resources.ApplyResources(this._ckbLatchUnit1, "_ckbLatchUnit1");
            this._ckbLatchUnit1.Name = "_ckbLatchUnit1";
            this._ckbLatchUnit1.UseVisualStyleBackColor = true;
            this._ckbLatchUnit1.CheckedChanged += new System.EventHandler(this._ckbCyclicUnit_CheckedChanged);
            // 
            // _ckbLatchUnit0
            // 
            resources.ApplyResources(this._ckbLatchUnit0, "_ckbLatchUnit0");
            this._ckbLatchUnit0.Name = "_ckbLatchUnit0";
            this._ckbLatchUnit0.UseVisualStyleBackColor = true;
            this._ckbLatchUnit0.CheckedChanged += new System.EventHandler(this._ckbCyclicUnit_CheckedChanged);
            // 
            // _ckbCyclicUnit
            // 
            resources.ApplyResources(this._ckbCyclicUnit, "_ckbCyclicUnit");
            this._ckbCyclicUnit.Name = "_ckbCyclicUnit";
            this._ckbCyclicUnit.UseVisualStyleBackColor = true;
            this._ckbCyclicUnit.CheckedChanged += new System.EventHandler(this._ckbCyclicUnit_CheckedChanged);
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this._panelExpert);
            this.panel3.Controls.Add(this._panelDiagnosis);
            this.panel3.Controls.Add(this._panelSettings);
            this.panel3.Name = "panel3";
            // 
            // _panelExpert
            // 
            this._panelExpert.Controls.Add(this._grpStationAlias);
            this._panelExpert.Controls.Add(this._gbStartCheck);
            this._panelExpert.Controls.Add(this._gbCyclicUnitControl);
            this._panelExpert.Controls.Add(this._gBTimeouts);
            resources.ApplyResources(this._panelExpert, "_panelExpert");
            this._panelExpert.Name = "_panelExpert";
            // 
            // _panelDiagnosis
            // 
            this._panelDiagnosis.Controls.Add(this.groupBox3);
            resources.ApplyResources(this._panelDiagnosis, "_panelDiagnosis");
            this._panelDiagnosis.Name = "_panelDiagnosis";
            // 
            // _panelSettings
            // 
            this._panelSettings.Controls.Add(this._grpDistributedClock);
            this._panelSettings.Controls.Add(this.groupBox5);
            this._panelSettings.Controls.Add(this.groupBox1);
            this._panelSettings.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this._panelSettings, "_panelSettings");
            this._panelSettings.Name = "_panelSettings";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel3);
            this.Name = "EthercatSlaveEditorPage";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EthercatSlaveEditorPage_Paint);
            ((System.ComponentModel.ISupportInitialize)(this._numAutoIncAdr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numETCAdr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this._grpDistributedClock.ResumeLayout(false);
            this._grpDistributedClock.PerformLayout();
            this._grpSync1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._numShiftTime1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numCycleTimeSync1)).EndInit();
            this._grpSync0.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._numShiftTime0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numCycleTimeSync0)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this._gbStartCheck.ResumeLayout(false);
            this._gBTimeouts.ResumeLayout(false);
            this._gBTimeouts.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numPreopSafe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numInitPreop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numSDOAccess)).EndInit();
            this._grpStationAlias.ResumeLayout(false);
            this._grpStationAlias.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numStationAlias)).EndInit();
            this._gbCyclicUnitControl.ResumeLayout(false);
            this._gbCyclicUnitControl.PerformLayout();
            this.panel3.ResumeLayout(false);
            this._panelExpert.ResumeLayout(false);
            this._panelDiagnosis.ResumeLayout(false);
            this._panelSettings.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// The page shows no icon of its own.
		/// </summary>
		public Icon Icon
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
                return Strings.EtherCATSlavePageName;
            }
		}

        /// <summary>
        /// Set by the owner; besides Reload, the expert handler passes it to UpdatePages on the
        /// frame.
        /// </summary>
        internal EthercatSlaveConnectorEditor Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        #region Online Communication

        /// <summary>
        /// One slot per watched variable, named relative to the device; slot 0 is empty and every
        /// loop over the watches starts at 1, so only slot 1, the slave state word, is ever
        /// watched.
        /// </summary>
        private string[] _varname = {
                                            "",
                                            "m_wSlaveStateAct",
                                        };

        /// <summary>
        /// Rebuilds the online watches: the device's object name plus a dot forms the prefix, so a
        /// device named "Slave1" watches "Slave1.m_wSlaveStateAct". Called by SetupWatchParameters
        /// during Reload and again on every operating-state change.
        /// </summary>
        public void PrepareWatchParameter()
        {
            String stFBName = String.Empty;

            // The watch array is kept between calls, so CreateWatchParameter can release the
            // watch already held in each slot.
            _numVars = _varname.Length;
            // The array is only reallocated when its size differs, so watches held from an earlier
            // call stay in their slots and CreateWatchParameter can release them.
            if (_ovr == null || _ovr.Length != _numVars)
                _ovr = new IOnlineVarRef[_numVars];

            IDeviceObject deviceObj = this.ConnectorEditorFrame.GetAssociatedDeviceObject(false);
            if (deviceObj != null)
            {
                stFBName = deviceObj.MetaObject.Name + ".";
            }

            // Without a device object the prefix stays empty and no watch is touched, so any watch
            // from an earlier call stays active.
            if (stFBName != String.Empty)
            {
                for (int i = 1; i < _numVars; ++i)
                    CreateWatchParameter(stFBName, i);
            }
        }

        /// <summary>
        /// Replaces the watch in one slot: the old watch is unsubscribed and released, then a new
        /// one is resolved in the primary project's active application and shown at once.
        /// </summary>
        private void CreateWatchParameter(string stFBName, int nIndex)
        {
            // Create Watchvalues 
            Guid deviceGuid;
            // With no primary project open nothing happens, and the slot keeps whatever watch it
            // had.
            IProject pRPrimary = SystemInstances.Engine.Projects.PrimaryProject;
            if (pRPrimary != null)
            {
                deviceGuid = pRPrimary.ActiveApplication;
                if (_ovr[nIndex] != null)
                {
                    // Unsubscribing before Release keeps a released watch from calling
                    // OnOvrChanged again.
                    _ovr[nIndex].Changed -= new OnlineVarRefEventHandler(this.OnOvrChanged);
                    _ovr[nIndex].Release();
                    _ovr[nIndex] = null;
                }
                IVarRef pVarRef = null;
                //Catch exception, because not all values can be read if e.g. slave is deactivated
                try
                {
                    // Resolution or watch creation can throw, for example for a deactivated slave;
                    // the catch below then leaves the slot null.
                    pVarRef = SystemInstances.LanguageModelMgr.GetVarReference(deviceGuid, stFBName + _varname[nIndex]);
                    _ovr[nIndex] = SystemInstances.OnlineMgr.CreateWatch(pVarRef);
                    _ovr[nIndex].Changed += new OnlineVarRefEventHandler(this.OnOvrChanged);
                    // Called directly so the state box shows the current value without waiting for
                    // the first Changed event.
                    OnOvrChanged(_ovr[nIndex]);
                }
                catch
                {
                    // Any half-created watch is unsubscribed and released, so a null slot is the
                    // only trace of a failed setup.
                    if (_ovr[nIndex] != null)
                    {
                        _ovr[nIndex].Changed -= new OnlineVarRefEventHandler(this.OnOvrChanged);
                        _ovr[nIndex].Release();
                        _ovr[nIndex] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the slot whose watch raised the event and writes the slave state to _tbSlaveState.
        /// A non-Ok watch state is shown in angle brackets, for example "&lt; " plus the state name
        /// plus " &gt;".
        /// </summary>
        private void OnOvrChanged(_3S.CoDeSys.Core.Online.IOnlineVarRef varRef)
        {
			for ( int i = 1; i < _numVars; ++i) 
			{
                if (varRef == _ovr[i])
                {
                    if (varRef.State != VarRefState.Ok)
                    {
                        _tbSlaveState.Text = "< " + varRef.State.ToString() + " >";
                    }
                    else
                    {
                        ushort nValue;
                        int iValue = 0;
                        // Only a UInt16 value is decoded; any other value type leaves iValue at 0,
                        // which falls to the default case and clears the box.
                        if (varRef.Value.GetType() == typeof(System.UInt16))
                        {
                            nValue = (ushort)varRef.Value;
                            iValue = nValue;
                        }
                        
                        // Only the low four bits select the state: 0x0014 masks to 4 and shows
                        // SafeOperational, 0x0012 masks to 2 and shows Preoperational.
                        iValue = iValue & 0x0f;

                        // Only 1, 2, 3, 4 and 8 have a text; any other masked value, 0 included,
                        // empties the box.
                        switch (iValue)
                        {
                            case 1:
                                _tbSlaveState.Text = Strings.OperationMode_Init;
                                break;
                            case 2:
                                _tbSlaveState.Text = Strings.OperationMode_Preoperational;
                                break;
                            case 3:
                                _tbSlaveState.Text = Strings.OperationMode_BootStrap;
                                break;
                            case 4:
                                _tbSlaveState.Text = Strings.OperationMode_SafeOperational;
                                break;
                            case 8:
                                _tbSlaveState.Text = Strings.OperationMode_Operational;
                                break;
                            default:
                                _tbSlaveState.Text = "";
                                break;
                        }
                    }
                }
			}
        }

        /// <summary>
        /// An operating-state change can make the watched variable newly resolvable or stale, so
        /// all watches are created again.
        /// </summary>
        private void OnOperatingChange(object sender, OnlineEventArgs e)
        {
            this.PrepareWatchParameter();
        }

        /// <summary>
        /// Events for an unknown application guid are ignored; a stopped application clears the
        /// state text, since the last value shown would no longer be current.
        /// </summary>
        private void OnApplicationStateChanged(object sender, OnlineEventArgs e)
        {
            IOnlineApplication pOnlApp = SystemInstances.OnlineMgr.GetApplication(e.GuidObject);
            if (pOnlApp == null) return;
            if (pOnlApp.ApplicationState == ApplicationState.STOP)
            {
                _tbSlaveState.Text = string.Empty;
            }
        }

        /// <summary>
        /// Stores the auto-increment position that ETCHelper computes for this device in
        /// _iSlaveOffset, then rebuilds the watches. Reload wraps the call in an empty catch, so a
        /// failure here only leaves the offset and watches as they were.
        /// </summary>
        private void SetupWatchParameters()
        {
            IMetaObject pMyObject = ConnectorEditorFrame.GetAssociatedDeviceObject(false).MetaObject;
            if (pMyObject != null)
            {
                // Reload turns this offset into the addresses shown when the master uses auto
                // configuration.
                _iSlaveOffset = ETCHelper.CalculateAutoAddress(pMyObject.ObjectGuid, pMyObject.ProjectHandle);
                this.PrepareWatchParameter();
            }
        }
        #endregion

        /// <summary>
        /// Copies the connector's parameters, the device description's DC options and the master's
        /// settings into the controls. Every control write happens with _bReloadActive set, so
        /// handlers that fire meanwhile return early and nothing is written back; the rest of the
        /// page reads its state from the fields filled here.
        /// </summary>
        public void Reload()
		{
            // set max. values for upDown boxes
            this._numAutoIncAdr.Minimum = -65535;
            // Auto-increment addresses count down from 0, so only zero and negative values up to
            // -65535 are accepted.
            this._numAutoIncAdr.Maximum = 0;
            this._numETCAdr.Minimum = 0;
            this._numETCAdr.Maximum = 65535;
            this._numCycleTimeSync0.Minimum = 0;
            this._numCycleTimeSync0.Maximum = 4294967295;
            this._numCycleTimeSync1.Minimum = 0;
            this._numCycleTimeSync1.Maximum = 4294967295;
            // Shift times may be negative; they are stored as the unsigned bit pattern of a signed
            // value, so the full Int32 range is allowed.
            this._numShiftTime0.Minimum = Int32.MinValue;
            this._numShiftTime0.Maximum = Int32.MaxValue;
            this._numShiftTime1.Minimum = Int32.MinValue;
            this._numShiftTime1.Maximum = Int32.MaxValue;


            // Set before any control is touched, so the change handlers raised by the assignments
            // below ignore them.
            this._bReloadActive = true;
            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, false);

            // Without a connector nothing is loaded.
            if (con == null) return;
            try
            {
                this.SetupWatchParameters();
            }
            catch { }

            uint uiValue;
            // Both factor lists are rebuilt from scratch on each Reload, so repeated reloads add
            // no duplicates.
            _cbSync0UnitCycle.Items.Clear();
            _cbSync1UnitCycle.Items.Clear();

            #region SyncUnitCycle Factors
            // Sync0 factors multiply or divide the master cycle time; a negative number marks a
            // divisor, so -4 is shown as "/ 4". Sync1 factors only multiply.
            IDistributedClockFactor dcF;

            List<IDistributedClockFactor> lsCycleFactors = new List<IDistributedClockFactor>();
            List<IDistributedClockFactor> lsUnitcycleAdd = new List<IDistributedClockFactor>();
            lsCycleFactors.Add(new IDistributedClockFactor(16, "x 16"));
            lsCycleFactors.Add(new IDistributedClockFactor(10, "x 10"));
            lsCycleFactors.Add(new IDistributedClockFactor(8, "x 8"));
            lsCycleFactors.Add(new IDistributedClockFactor(5, "x 5"));
            lsCycleFactors.Add(new IDistributedClockFactor(4, "x 4"));
            lsCycleFactors.Add(new IDistributedClockFactor(3, "x 3"));
            lsCycleFactors.Add(new IDistributedClockFactor(2, "x 2"));
            lsCycleFactors.Add(new IDistributedClockFactor(1, "x 1"));
            lsCycleFactors.Add(new IDistributedClockFactor(-16, "/ 16"));
            lsCycleFactors.Add(new IDistributedClockFactor(-10, "/ 10"));
            lsCycleFactors.Add(new IDistributedClockFactor(-8, "/ 8"));
            lsCycleFactors.Add(new IDistributedClockFactor(-5, "/ 5"));
            lsCycleFactors.Add(new IDistributedClockFactor(-4, "/ 4"));
            lsCycleFactors.Add(new IDistributedClockFactor(-3, "/ 3"));
            lsCycleFactors.Add(new IDistributedClockFactor(-2, "/ 2"));
            lsCycleFactors.Add(new IDistributedClockFactor(-1, "/ 1"));

            // Sync1 offers "x 1" through "x 1024" before any device-specific factors are added.
            for (int i = 1; i <= 1024; i++)
            {
                string stF = "x " + i.ToString();
                lsUnitcycleAdd.Add(new IDistributedClockFactor(i, stF));
            }


            // Factors from the device description are added when not already present. A Sync0
            // factor of 0 means the cycle-time factor field is used instead: 3 becomes "x 3" and
            // -4 becomes "/ 4".
            if (_editor.XmlHelper.HasDistributedClock())
            {
                // Kept in _dcsettings; ShowDcComboBox and the selection handler use this list, and
                // its order gives the combo indices.
                this._dcsettings = _editor.XmlHelper.DistributedClockSettings;
                string stFactor;
                foreach (DistributedClockItem dc in this._dcsettings)
                {
                    stFactor = String.Empty;
                    if (dc.bSync0FactorSpecified)
                    {
                        if (dc.iSync0Factor == 0)
                        {
                            int iCycleSync0 = dc.iCycleTimeSync0Factor;
                            if (iCycleSync0 >= 0)
                                stFactor = "x " + iCycleSync0.ToString();
                            else
                                stFactor = "/ " + ((-1 * iCycleSync0)).ToString();
                            dcF = new IDistributedClockFactor(iCycleSync0, stFactor);
                        }
                        else
                        {
                            stFactor = "x " + dc.iSync0Factor.ToString();
                            dcF = new IDistributedClockFactor(dc.iSync0Factor, stFactor);
                        }
                        if (!lsCycleFactors.Contains(dcF))
                            lsCycleFactors.Add(dcF);
                    }
                    if (dc.bSync1FactorSpecified)
                    {
                        if (dc.iSync1Factor == 0)
                        {
                            int iCycleSync1 = dc.iCycleTimeSync1Factor;
                            if (iCycleSync1 >= 0)
                                stFactor = "x " + iCycleSync1.ToString();
                            else
                                stFactor = "/ " + ((-1 * iCycleSync1)).ToString();
                            dcF = new IDistributedClockFactor(iCycleSync1, stFactor);
                        }
                        else
                        {
                            stFactor = "x " + dc.iSync1Factor.ToString();
                            dcF = new IDistributedClockFactor(dc.iSync1Factor, stFactor);
                        }
                        if (!lsUnitcycleAdd.Contains(dcF))
                            lsUnitcycleAdd.Add(dcF);
                    }
                }
            }

            // Sorted with the factor type's own ordering, so the combo order does not follow
            // insertion order.
            lsCycleFactors.Sort();
            _cbSync0UnitCycle.Items.AddRange(lsCycleFactors.ToArray());                        

            lsUnitcycleAdd.Sort();
            _cbSync1UnitCycle.Items.AddRange(lsUnitcycleAdd.ToArray());
            #endregion
            string stValue;
            // The physical address is copied as text; an empty stored value leaves the box
            // unchanged.
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_PHYSADRPARAADR))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_PHYSADRPARAADR).Value;
                if (stValue.Length != 0)
                    _numETCAdr.Text = stValue;
            }

            // The auto-increment address is stored as an unsigned bit pattern. "4294967293" parses
            // to 4294967293 and the cast to int gives -3; unparsable text gives 0, and a value
            // outside -65535..0 is rejected by Value and swallowed, keeping the old one.
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_AUTOINCPARAADR))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_AUTOINCPARAADR).Value;
                if (stValue.Length != 0)
                {
                    uiValue = 0;
                    UInt32.TryParse(stValue, out uiValue);
                    int iValue = (int)uiValue;
                    try
                    {
                        this._numAutoIncAdr.Value = iValue;
                    }
                    catch { }
                }
            }
            // "1" or "true" in any letter case checks the box; any other text, or an empty value,
            // unchecks it; a missing parameter leaves it untouched.
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_ENABLE))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_ENABLE).Value;
                if (stValue.Length != 0)
                {
                    if ((stValue == "1") ||
                        (stValue.ToLowerInvariant() == "true"))
                        _ckbDCEnable.Checked = true;
                    else
                        _ckbDCEnable.Checked = false;
                }
                else
                    _ckbDCEnable.Checked = false;
            }

            // load Sync0 Factor
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC0CYCLEFACTOR))
                sSync0CycleFactor = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC0CYCLEFACTOR).Value;
            else
                sSync0CycleFactor = ETCConstants.ETC_DEFAULTSYNC0FACTOR;
            // Save wraps factor strings in single quotes, so a stored "'x 2'" becomes "x 2", the
            // form used in the combos and the Update methods.
            sSync0CycleFactor = sSync0CycleFactor.Replace("\'", "");

            // load Sync1 Factor
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC1CYCLEFACTOR))
                sSync1CycleFactor = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC1CYCLEFACTOR).Value;
            else
                sSync1CycleFactor = ETCConstants.ETC_DEFAULTSYNC0FACTOR;
            sSync1CycleFactor = sSync1CycleFactor.Replace("\'", "");

            // load sync0 shiftfactor
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR))
            {
                // Shift factors are read only when present; otherwise the field keeps its previous
                // value.
                sSync0ShiftFactor = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR).Value;
                sSync0ShiftFactor = sSync0ShiftFactor.Replace("\'", "");
            }
            // load sync1 shiftfactor
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR))
            {
                sSync1ShiftFactor = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR).Value;
                sSync1ShiftFactor = sSync1ShiftFactor.Replace("\'", "");
            }

            // Cycle times are kept as raw strings; UpdateControlsSync0/1 either show them or
            // replace them with values derived from the factors.
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC0CYCLETIME))
                sSync0CylceTime = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC0CYCLETIME).Value;
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC1CYCLETIME))
                sSync1CylceTime = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC1CYCLETIME).Value;

            // load sync0 shift time
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC0SHIFTTIME))
            {
                // Same bit-pattern load as the auto-increment address: "4294967291" turns into -5.
                // An unparsable value yields 0.
                UInt32.TryParse(con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC0SHIFTTIME).Value, out uiValue);
                int iVal = (int)uiValue;
                try
                {
                    _numShiftTime0.Value = iVal;
                }
                catch { }
            }

            // load sync1 shift time
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SYNC1SHIFTTIME))
            {
                UInt32.TryParse(con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SYNC1SHIFTTIME).Value, out uiValue);
                int iVal = (int)uiValue;
                try
                {
                    _numShiftTime1.Value = iVal;
                }
                catch { }
            }
             
            // Load DC Sync0 On/Off
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_ENABLE_SYNC0))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_ENABLE_SYNC0).Value;
                if (stValue.Length != 0)
                {
                    if ((stValue == "1") ||
                        (stValue.ToLowerInvariant() == "true"))
                        _ckBSync0.Checked = true;
                    else
                        _ckBSync0.Checked = false;
                }
                else
                    _ckBSync0.Checked = false;
            }

            // Load DC Sync1 On/Off
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_ENABLE_SYNC1))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_ENABLE_SYNC1).Value;
                if (stValue.Length != 0)
                {
                    if ((stValue == "1") ||
                        (stValue.ToLowerInvariant() == "true"))
                        _ckbSync1.Checked = true;
                    else
                        _ckbSync1.Checked = false;
                }
                else
                    _ckbSync1.Checked = false;
            }
            
            //start checkboxes
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_EXPERTSETTINGS))
            {
                // Compared case-insensitively with "TRUE", the form bool.ToString writes in the
                // expert handler ("True"/"False").
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_EXPERTSETTINGS).Value;
                if (stValue != null && stValue.Length != 0)
                    _ckbExpert.Checked = string.Compare(stValue, "TRUE", StringComparison.OrdinalIgnoreCase) == 0;
            }

            // get dc setting
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_SETTING))
            {
                // Index into _dcsettings of the last chosen DC setting, used by ShowDcComboBox to
                // confirm a match. TryParse writes 0 on failure, so unparsable text selects index
                // 0, not -1.
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_SETTING).Value;
                if (!String.IsNullOrEmpty(stValue))
                {
                    Int32.TryParse(stValue, out _iSelectedDCSetting);
                }
            }

            // get cyclic unit control
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_DC_CYCLICUNITCONTROL))
            {
                // Bit 0 is the cyclic unit, bit 4 latch unit 0 and bit 5 latch unit 1; for example
                // "49" (0x31) checks all three boxes and "16" only latch unit 0. This mirrors the
                // byte built in _ckbCyclicUnit_CheckedChanged.
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_DC_CYCLICUNITCONTROL).Value;
                if (!String.IsNullOrEmpty(stValue))
                {
                    byte stCucVal = 0;
                    Byte.TryParse(stValue, out stCucVal);
                    _ckbCyclicUnit.Checked = (stCucVal & 0x01) != 0;
                    _ckbLatchUnit0.Checked = (stCucVal & 0x10) != 0;
                    _ckbLatchUnit1.Checked = (stCucVal & 0x20) != 0;
                }
            }

            // The master's cycle time is shown read-only; it is the base for every Sync0/Sync1
            // cycle time derived from a factor.
            IConnector conMaster = null;
            if (_editor != null)
                conMaster = _editor.GetConnectorMaster();
            if (conMaster != null)
            {
                IParameter param = conMaster.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_MASTER_CYCLETIME);
                if (param != null)
                    this._tbCycleTime.Text = param.Value;
                // Only bit 0 of the master's auto-config value counts: "3" turns auto config on
                // and "2" turns it off. Unparsable text yields 0, which is off.
                param = conMaster.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_AUTOCONFIG);
                if (param != null)
                {
                    Int32 m;
                    Int32.TryParse(param.Value, out m);
                    this._bAutoConfig = ((m & 1) != 0);
                }

                // With auto configuration the addresses follow the slave position: offset 2 gives
                // physical address 1003 and auto-increment address -2. The boxes are then locked,
                // and because reload is active these derived values are not written to the
                // connector.
                if (_bAutoConfig)
                {
                    try
                    {
                        this._numETCAdr.Enabled = false;
                        this._numETCAdr.Value = this._iSlaveOffset + 1001;
                        this._numAutoIncAdr.Enabled = false;
                        this._numAutoIncAdr.Value = this._iSlaveOffset * (-1);

                    }
                    catch { }
                }
                else
                {
                    this._numETCAdr.Enabled = true;
                    this._numAutoIncAdr.Enabled = true;
                }
            }
            // Diagnosis is shown only while the editor is online; the login and logout handlers
            // keep this up to date afterwards.
            if (_editor != null && _editor.IsOnline)
            {
                _panelDiagnosis.Visible = true;
            }
            else
            {
                _panelDiagnosis.Visible = false;
            }

            // get StationAlias
            if (this._editor.XmlHelper.StationAlias != 0)
            {
                // The station alias group is used only when the device description gives a nonzero
                // StationAlias; otherwise the whole group is disabled.
                this._numStationAlias.Minimum = 0;
                this._numStationAlias.Maximum = 65535;
                // Read without modifying, so a missing parameter is not created here and the
                // result is null.
                IParameter stAliasParam = this.GetStationAliasParameter(false);
                UInt16 stAliasVal;
                if (stAliasParam != null)
                {
                    this._ckbStationAlias.Checked = stAliasParam.Download;
                    this._numStationAlias.Enabled = stAliasParam.Download;
                    UInt16.TryParse(stAliasParam.Value, out stAliasVal);
                }
                else
                {
                    // With no stored parameter, the alias shows the physical address, for example
                    // 1003, and stays locked until the checkbox is ticked.
                    this._numStationAlias.Enabled = false;
                    stAliasVal = (UInt16)this._numETCAdr.Value;
                }
                // A stored alias above 65535 fails to parse, giving 0; a rejected Value assignment
                // is swallowed.
                try { this._numStationAlias.Value = stAliasVal; }
                catch { }
            }
            else
                this._grpStationAlias.Enabled = false;

            // Runs while reload is still active, so the start-check and timeout values it loads
            // are not written back.
            this.ShowExpertSettings();

            this._bReloadActive = false;
        }

        /// <summary>
        /// Shows or hides the expert controls from the expert checkbox, loads start checks and
        /// timeouts, and enables the DC controls. Called at the end of Reload and from the expert
        /// handler, whose call runs outside a reload, so values loaded here are then written back
        /// by the controls' own handlers.
        /// </summary>
        private void ShowExpertSettings()
        {
            this._lblInit.Visible = _ckbExpert.Checked;
            this._lblPreop.Visible = _ckbExpert.Checked;
            this._lblSDO.Visible = _ckbExpert.Checked;
            this._lblms1.Visible = _ckbExpert.Checked;
            this._lblms2.Visible = _ckbExpert.Checked;
            this._lblms3.Visible = _ckbExpert.Checked;
            this._gbStartCheck.Visible = _ckbExpert.Checked;
            this._gBTimeouts.Visible = _ckbExpert.Checked;
            this._gbCyclicUnitControl.Visible = _ckbExpert.Checked;
            this._grpStationAlias.Visible = _ckbExpert.Checked;
            this._panelExpert.Visible = _ckbExpert.Checked;
            this._ckbProductID.Visible = _ckbExpert.Checked;
            this._ckbVendorID.Visible = _ckbExpert.Checked;
            this._numInitPreop.Visible = _ckbExpert.Checked;
            this._numPreopSafe.Visible = _ckbExpert.Checked;
            this._numSDOAccess.Visible = _ckbExpert.Checked;
            // The ranges are set before the values below are assigned, so stored timeouts from 0
            // to 100000 fit.
            this._numInitPreop.Minimum = 0;
            this._numInitPreop.Maximum = 100000;
            this._numPreopSafe.Minimum = 0;
            this._numPreopSafe.Maximum = 100000;
            this._numSDOAccess.Minimum = 0;
            this._numSDOAccess.Maximum = 100000;

            // start checkboxes, timeouts
            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, false);
            string stValue;
            // The connector is not null-checked: Reload returns before this point without one, and
            // the expert handler calls this only inside its own null check.
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_CHECKPRODUCTID))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_CHECKPRODUCTID).Value;
                if (stValue != null && stValue.Length != 0)
                    _ckbProductID.Checked = string.Compare(stValue, "TRUE",StringComparison.OrdinalIgnoreCase ) == 0;
            }
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_CHECKVENDORID))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_CHECKVENDORID).Value;
                if (stValue != null && stValue.Length != 0)
                    _ckbVendorID.Checked = string.Compare(stValue, "TRUE",StringComparison.OrdinalIgnoreCase) == 0;
            }
            ulong uiValue;
            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_SDOTIMEOUT))
            {

                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_SDOTIMEOUT).Value;
                if (stValue != null && stValue.Length != 0)
                {
                    // Unparsable text yields 0. Missing parameters fall back to 1000, 3000 and
                    // 10000 below.
                    UInt64.TryParse(stValue, out uiValue);
                    _numSDOAccess.Value = uiValue;
                }
            }
            else
            {
                _numSDOAccess.Value = 1000;
            }

            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_INITPREOPTIMEOUT))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_INITPREOPTIMEOUT).Value;
                if (stValue != null && stValue.Length != 0)
                {
                    UInt64.TryParse(stValue, out uiValue);
                    _numInitPreop.Value = uiValue;
                }
            }
            else
            {
                _numInitPreop.Value = 3000;
            }

            if (con.HostParameterSet.Contains((int)ETCConstants.ETC_PREOPOPTIMEOUT))
            {
                stValue = con.HostParameterSet.GetParameter((int)ETCConstants.ETC_PREOPOPTIMEOUT).Value;
                if (stValue != null && stValue.Length != 0)
                {
                    UInt64.TryParse(stValue, out uiValue);
                    _numPreopSafe.Value = uiValue;
                }
            }
            else
            {
                _numPreopSafe.Value = 10000;
            }

            // The DC setting combo is only usable when the device description defines DC settings.
            bool hasDC = this._editor.XmlHelper.HasDistributedClock();
            if (hasDC)
            {
                this._cbSelectDC.Enabled = true;
                this.ShowDcComboBox();
            }
            else
                this._cbSelectDC.Enabled = false;
            // Distributed Clock gb
            this._grpSync0.Enabled = _ckbExpert.Checked;
            // Sync groups and the DC enable box can only be changed in expert mode.
            this._grpSync1.Enabled = _ckbExpert.Checked;
            this._ckbDCEnable.Enabled = _ckbExpert.Checked;
            // Sync0 runs first because a Sync1 "x" factor multiplies sSync0CylceTime, which
            // UpdateControlsSync0 may have just derived.
            this.UpdateControlsSync0();
            this.UpdateControlsSync1();
            // Runs even without DC settings; then _dcsettings is empty, the combo is disabled, and
            // the combo ends up empty.
            this.ShowDcComboBox();
        }

        /// <summary>
        /// Writes the DC settings that the DC handlers only flagged: enable flags, shift times,
        /// selected DC setting, cycle factors and shift factors. Nothing happens unless bCommit is
        /// true and SetProjectChange has set _bChange.
        /// </summary>
        public void Save(bool bCommit)
        {
            if (bCommit && _bChange)
            {
                // Cleared before writing, so the ParameterChanged events these writes raise find
                // _bChange false and schedule a Reload on the next Paint.
                _bChange = false;

                IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
                if (con != null)
                {
                    // The DC enable and Sync0 enable parameters are read without a Contains check,
                    // so the connector must already hold them; Sync1 enable and the rest are
                    // created when missing.
                    IParameter param = null;

                    // store Sync Data
                    if (_ckbDCEnable.Checked)
                        ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_ENABLE)).Value = "1";
                    else
                        ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_ENABLE)).Value = "0";

                    if (_ckBSync0.Checked) ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_ENABLE_SYNC0)).Value = "1";
                    else ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_ENABLE_SYNC0)).Value = "0";

                    // A missing Sync1 enable parameter is added to the Distributed_Clocks section
                    // as a BOOL, then set like the others.
                    if (!con.HostParameterSet.Contains((Int32)ETCConstants.ETC_ENABLE_SYNC1))
                    {
                        param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_ENABLE_SYNC1, ETCConstants.ETC_NAME_DC_SYNC1_ENABLE, "std:BOOL");
                        if (param != null)
                        {
                            if (_ckbSync1.Checked) ((IDataElement)param).Value = "1";
                            else ((IDataElement)param).Value = "0";
                        }
                    }
                    else
                    {
                        if (_ckbSync1.Checked) ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_ENABLE_SYNC1)).Value = "1";
                        else ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_ENABLE_SYNC1)).Value = "0";
                    }

                    // The signed shift time is written as its unsigned bit pattern to match the
                    // DWORD parameter type. For example -5 is stored as "4294967291", and Reload
                    // turns it back into -5.
                    // The shown text counts: under Mono, Value lags behind typed text until the box is left.
                    Int32 iShiftVal;
                    if (!Int32.TryParse(this._numShiftTime0.Text, out iShiftVal)) iShiftVal = (Int32)this._numShiftTime0.Value;

                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0SHIFTTIME))
                    {
                        param = con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0SHIFTTIME);
                    }
                    else
                    {
                        param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_SYNC0SHIFTTIME, ETCConstants.ETC_NAME_DC_SYNC0SHIFTTIME, "std:DWORD");
                    }
                    if (param != null) {
                        // Reinterprets the signed value as unsigned, the reverse of the cast in
                        // Reload.
                        UInt32 uiShiftVal = (UInt32)iShiftVal;
                        ((IDataElement)param).Value = uiShiftVal.ToString();
                    }

                    if (!Int32.TryParse(this._numShiftTime1.Text, out iShiftVal)) iShiftVal = (Int32)this._numShiftTime1.Value;

                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1SHIFTTIME))
                    {
                        param = con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1SHIFTTIME);
                    }
                    else
                    {
                        param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_SYNC1SHIFTTIME, ETCConstants.ETC_NAME_DC_SYNC1SHIFTTIME, "std:DWORD");
                    }
                    if (param != null)
                    {
                        UInt32 uiShiftVal = (UInt32)iShiftVal;
                        ((IDataElement)param).Value = uiShiftVal.ToString();
                    }

                    // The selected DC setting index is kept in a WORD parameter created without
                    // download, so it is stored with the project but not downloaded; -1 means no
                    // setting was chosen.
                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SETTING))
                    {
                        param = con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SETTING);
                    }
                    else
                    {
                        // Add Parameter
                        param = con.HostParameterSet.AddParameter((Int32)ETCConstants.ETC_DC_SETTING, "DCSetting", AccessRight.None, AccessRight.None, ChannelType.None, "std:WORD");
                        // SetDownload is only available through IParameter5, so a parameter
                        // without it keeps the default download flag.
                        if (param != null && param is IParameter5)
                        {
                            (param as IParameter5).SetDownload(false);
                        }
                    }
                    if (param != null)
                    {
                        ((IDataElement)param).Value = _iSelectedDCSetting.ToString();
                    }

                    // Set Sync Cycle Factors
                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0CYCLEFACTOR))
                        ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0CYCLEFACTOR)).Value = "\'" + sSync0CycleFactor + "\'";
                    else {
                        // Factors are saved in single quotes: "x 2" becomes "'x 2'", and an empty
                        // user-defined factor becomes "''", which Reload turns back into "".
                        param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_SYNC0CYCLEFACTOR, ETCConstants.ETC_NAME_DC_SYNC0_FACTOR, "std:STRING");
                        if(param != null) ((IDataElement)param).Value = "\'" + sSync0CycleFactor + "\'";
                    }

                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1CYCLEFACTOR))
                        ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1CYCLEFACTOR)).Value = "\'" + sSync1CycleFactor + "\'";
                    else {
                        param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_SYNC1CYCLEFACTOR, ETCConstants.ETC_NAME_DC_SYNC1_FACTOR, "std:STRING");
                        if (param != null) ((IDataElement)param).Value = "\'" + sSync1CycleFactor + "\'";
                    }
                    // Set Shift Factors
                    if (!String.IsNullOrEmpty(sSync0ShiftFactor))
                    {
                        // An empty shift factor removes the parameter below, so after the next
                        // Reload the shift time is again typed in directly.
                        if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR))
                            ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR)).Value = "\'" + sSync0ShiftFactor + "\'";
                        else
                        {
                            param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR, ETCConstants.ETC_NAME_DC_SHIFT0_FACTOR, "std:STRING");
                            if (param != null)
                            {
                                // Newly created shift factor parameters are not downloaded, unlike
                                // the cycle factors created above.
                                if (param is IParameter5) (param as IParameter5).SetDownload(false);
                                ((IDataElement)param).Value = "\'" + sSync0ShiftFactor + "\'";
                            }
                        }
                    }
                    else
                    {
                        if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR))
                            con.HostParameterSet.RemoveParameter((Int32)ETCConstants.ETC_DC_SYNC0SHIFTFACTOR);
                    }

                    if (!String.IsNullOrEmpty(sSync1ShiftFactor))
                    {
                        if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR))
                            ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR)).Value = "\'" + sSync1ShiftFactor + "\'";
                        else
                        {
                            param = CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR, ETCConstants.ETC_NAME_DC_SHIFT1_FACTOR, "std:STRING");
                            if (param != null)
                            {
                                if (param is IParameter5) (param as IParameter5).SetDownload(false);
                                ((IDataElement)param).Value = "\'" + sSync1ShiftFactor + "\'";
                            }
                        }
                    }
                    else
                    {
                        if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR))
                            con.HostParameterSet.RemoveParameter((Int32)ETCConstants.ETC_DC_SYNC1SHIFTFACTOR);
                    }
                }

            }
        }

        /// <summary>
        /// Writes the physical address text as typed, straight into the connector; the parameter
        /// must already exist, as there is no Contains check.
        /// </summary>
        private void _tbETCAdr_TextChanged(object sender, System.EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null)
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_PHYSADRPARAADR)).Value = _numETCAdr.Text;
            }
        }

        private void _tbAutoIncAdr_TextChanged(object sender, System.EventArgs e)
        {
            if (_bReloadActive)
                return;

            // This is the reverse of the load in Reload: the negative address is stored as its
            // unsigned bit pattern. For example -3 is written as "4294967293". The typed text is
            // read, not Value, which under Mono lags behind it; text that is no number yet is skipped.
            Int32 iTyped;
            if (!Int32.TryParse(_numAutoIncAdr.Text, out iTyped)) return;
            uint val = (uint)iTyped;

            // The connector is fetched only after the text has parsed, so partial input such as
            // "-" requests no modifiable connector.
            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null)
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_AUTOINCPARAADR)).Value = val.ToString();
            }
        }

        /// <summary>
        /// Setting a frame stores it and subscribes _ehParameterChanged to its ParameterChanged
        /// event; setting null while a frame is held unsubscribes that frame.
        /// </summary>
        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get
            {
                return _ParentFrame;
            }
            set
            {
                if (value == null && _ParentFrame != null)
                {
                    _ParentFrame.ParameterChanged -= new ParameterChangedEventHandler(this._ehParameterChanged);
                    
                }
                else
                {
                    this._ParentFrame = value;
                    _ParentFrame.ParameterChanged += new ParameterChangedEventHandler(this._ehParameterChanged);
                }
            }
        }

        /// <summary>
        /// Id of the connector this page edits, passed to each GetConnector call.
        /// </summary>
        public int ConnectorId
        {
            get
            {
                return _ConnectorId;
            }
            set
            {
                _ConnectorId = value;
            }
        }

        /// <summary>
        /// Shows diagnosis after a device login even without a Reload; Reload sets the same
        /// visibility from _editor.IsOnline.
        /// </summary>
        private void OnlineMgr_AfterDeviceLogin(object sender, OnlineEventArgs e)
        {
            this._panelDiagnosis.Visible = true;
        }

        private void OnlineMgr_AfterDeviceLogout(object sender, OnlineEventArgs e)
        {
            this._panelDiagnosis.Visible = false;
        }

        /// <summary>
        /// The global online events are subscribed only while the window handle exists;
        /// OnHandleDestroyed removes exactly these four, so a recreated handle adds each of them
        /// again only once.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            SystemInstances.OnlineMgr.ApplicationStateChanged += new ApplicationStateChangedEventHandler(this.OnApplicationStateChanged);
            SystemInstances.OnlineMgr.OperatingStateChanged += new OperatingStateChangedEventHandler(this.OnOperatingChange);
            SystemInstances.OnlineMgr.AfterDeviceLogin += new AfterDeviceLoginEventHandler(this.OnlineMgr_AfterDeviceLogin);
            SystemInstances.OnlineMgr.AfterDeviceLogout += new AfterDeviceLogoutEventHandler(this.OnlineMgr_AfterDeviceLogout);
            // The base call comes after the subscriptions, so handlers are in place before
            // anything raised during handle creation.
            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // After unsubscribing, every watch still held is released, so no Changed event reaches
            // a control without a handle.
            base.OnHandleDestroyed(e);
            SystemInstances.OnlineMgr.ApplicationStateChanged -= new ApplicationStateChangedEventHandler(this.OnApplicationStateChanged);
            SystemInstances.OnlineMgr.OperatingStateChanged -= new OperatingStateChangedEventHandler(this.OnOperatingChange);
            SystemInstances.OnlineMgr.AfterDeviceLogin -= new AfterDeviceLoginEventHandler(this.OnlineMgr_AfterDeviceLogin);
            SystemInstances.OnlineMgr.AfterDeviceLogout -= new AfterDeviceLogoutEventHandler(this.OnlineMgr_AfterDeviceLogout);
            // Slot 0 is never filled, so it is simply skipped as null.
            if (_ovr != null)
            {
                for (Int32 i = 0; i < _ovr.Length; i++)
                {
                    if (_ovr[i] != null)
                    {
                        _ovr[i].Changed -= new OnlineVarRefEventHandler(this.OnOvrChanged);
                        _ovr[i].Release();
                        _ovr[i] = null;
                    }
                }
            }
        }

        #region Check Parameter Change

        /// <summary>
        /// Set by frame parameter changes and by master changes noticed in Paint; consumed by
        /// Paint, which runs Reload once.
        /// </summary>
        private bool _bReload = false;
        /// <summary>
        /// Set by SetProjectChange from the DC handlers and cleared by Save; while set, frame
        /// changes no longer schedule a reload.
        /// </summary>
        private bool _bChange = false;

        /// <summary>
        /// Watch per _varname slot, owned by this page: created in CreateWatchParameter and
        /// released there or in OnHandleDestroyed.
        /// </summary>
        private IOnlineVarRef[] _ovr;
        /// <summary>
        /// Number of slots in use; matches _varname.Length once PrepareWatchParameter has run.
        /// </summary>
        private int _numVars;
        /// <summary>
        /// Slave position from ETCHelper; Reload maps it to physical address offset + 1001 and
        /// auto-increment address -offset.
        /// </summary>
        int _iSlaveOffset;
        /// <summary>
        /// Last seen bit 0 of the master's auto-config value; Paint compares the current master
        /// value with it to decide on a reload.
        /// </summary>
        bool _bAutoConfig;
        /// <summary>
        /// Guard for all change handlers: true during Reload and while ShowDcComboBox selects an
        /// item, so programmatic control changes are not treated as user edits.
        /// </summary>
        private bool _bReloadActive;
        /// <summary>
        /// Shared by both Update methods, so neither can run again, nor can the other start, while
        /// one is changing controls whose events call back into them.
        /// </summary>
        private bool _bUpdateRecursive;

        private void _ehParameterChanged(object sender, ParameterChangedEventArgs e)
        {
            // Parameter changes from the frame are only flagged. The reload happens on the next
            // Paint so several changes cause one Reload. While the page holds settings not yet saved
            // (its own writes of the SYNC cycle times raise this too) it does not reload: that would drop them.
            if (!_bChange) _bReload = true;
        }

        /// <summary>
        /// Checks the master on each paint: a change of auto-config bit 0 or of the cycle time
        /// text, for example from "2000" to "4000", schedules a reload, and any pending reload then
        /// runs once.
        /// </summary>
        private void EthercatSlaveEditorPage_Paint(object sender, PaintEventArgs e)
        {
            IConnector conMaster = null;
            if (_editor != null)
                conMaster = _editor.GetConnectorMaster();

            if (conMaster != null)
            {
                string stNewVal;
                // Empty values are ignored; unparsable text counts as 0, which means auto config
                // off.
                if (conMaster.HostParameterSet.Contains((int)ETCConstants.ETC_AUTOCONFIG))
                {
                    stNewVal = conMaster.HostParameterSet.GetParameter((int)ETCConstants.ETC_AUTOCONFIG).Value;
                    if (stNewVal.Length != 0)
                    {
                        bool newAutoConfig;
                        Int32 m;
                        Int32.TryParse(stNewVal, out m);
                        newAutoConfig = ((m & 1) != 0);
                        if (newAutoConfig != this._bAutoConfig) _bReload = true;
                    }
                }

                if (conMaster.HostParameterSet.Contains((int)ETCConstants.ETC_MASTER_CYCLETIME))
                {
                    stNewVal = conMaster.HostParameterSet.GetParameter((int)ETCConstants.ETC_MASTER_CYCLETIME).Value;
                    if (stNewVal.Length != 0 && stNewVal != this._tbCycleTime.Text)
                        _bReload = true;
                }

            }

            if (_bReload)
            {
                this.Reload();
                // Cleared only after Reload returns, so any reload request raised during Reload is
                // dropped rather than run again.
                _bReload = false;
            }
        }
        #endregion
        #region DistributedClock

        /// <summary>
        /// Sync0 cycle time as a string in the same unit as the master cycle time text; empty means
        /// none has been stored yet.
        /// </summary>
        private string sSync0CylceTime = "";
        /// <summary>
        /// Sync0 factor without quotes, such as "x 4" or "/ 2"; empty means the cycle time is user
        /// defined.
        /// </summary>
        private string sSync0CycleFactor = "";
        /// <summary>
        /// Sync1 cycle time string; in factor mode it is derived from the Sync0 time or from the
        /// master.
        /// </summary>
        private string sSync1CylceTime = "";
        /// <summary>
        /// Sync1 factor in the same form as Sync0's; empty means user defined.
        /// </summary>
        private string sSync1CycleFactor = "";
        /// <summary>
        /// Sync0 shift factor such as "x 1"; when set, the shift time is derived and its box is
        /// locked, and when empty the shift time is typed in.
        /// </summary>
        private string sSync0ShiftFactor = "";
        /// <summary>
        /// Sync1 shift factor, used the same way as the Sync0 one.
        /// </summary>
        private string sSync1ShiftFactor = "";

        /// <summary>
        /// Derives the Sync0 cycle time and the control states from the DC, Sync0 and expert
        /// checkboxes and the shared Sync0 strings, then writes a changed cycle time to the
        /// connector when no reload is running.
        /// </summary>
        private void UpdateControlsSync0()
        {
            if (_bUpdateRecursive)
                return;

            _bUpdateRecursive = true;
            Int32 iCycleTime;
            if (this._ckbDCEnable.Checked)
            {
                // In user-defined mode the stored time is kept; an empty or zero time falls back
                // to the master cycle time, so with master 1000 an empty field becomes "1000".
                if (sSync0CycleFactor == "")
                {
                    this._rbSync0UserDefined.Checked = true;
                    Int32.TryParse(sSync0CylceTime, out iCycleTime);
                    if ((sSync0CylceTime == "") || (iCycleTime == 0))
                    {
                        sSync0CylceTime = this._tbCycleTime.Text;
                    }
                }
                else
                {
                    // Factor mode: "x 4" with master 1000 gives "4000", and "/ 3" gives "333",
                    // since integer division drops the rest.
                    this._rbSync0UnitCycle.Checked = true;
                    char[] delimiterChars = { ' ' };
                    string[] strings = null;
                    strings = sSync0CycleFactor.Split(delimiterChars, 2);
                    if (strings != null)
                    {
                        Int32 iCycleTimeMaster = 0;
                        Int32.TryParse(_tbCycleTime.Text, out iCycleTimeMaster);
                        Int32 iFactor = 0;
                        Int32.TryParse(strings[1], out iFactor);
                        if (strings[0] == "x")
                        {
                            sSync0CylceTime = (iCycleTimeMaster * iFactor).ToString();
                        }
                        else
                        {
                            // A divisor of 0 leaves the previous cycle time in place.
                            if (iFactor != 0)
                                sSync0CylceTime = (iCycleTimeMaster / iFactor).ToString();
                        }
                    }
                }
                // Only a changed time is pushed to the box and, outside a reload, to an existing
                // parameter; during Reload the box alone is updated.
                if (this._numCycleTimeSync0.Text != sSync0CylceTime)
                {
                    this._numCycleTimeSync0.Text = sSync0CylceTime;
                    if (!this._bReloadActive)
                    {
                        IConnector conDc = _ParentFrame.GetConnector(this.ConnectorId, true);
                        if (conDc != null && conDc.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME))
                        {
                            ((IDataElement)conDc.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME)).Value = sSync0CylceTime;
                        }
                    }
                }
                // The cycle time box is editable only in user-defined mode with expert settings
                // on; factor mode always locks it.
                if (this._rbSync0UserDefined.Checked && _ckbExpert.Checked)
                    this._numCycleTimeSync0.Enabled = true;
                else
                    this._numCycleTimeSync0.Enabled = false;
                this._cbSync0UnitCycle.Text = sSync0CycleFactor;
            }
            else
            {
                // With DC disabled the box and the factor text are emptied, but sSync0CylceTime
                // and sSync0CycleFactor are kept for when DC is enabled again.
                this._numCycleTimeSync0.Enabled = false;
                this._numCycleTimeSync0.Text = "";
                this._cbSync0UnitCycle.Text = "";
            }


            // check for shiftTime factor
            if (!String.IsNullOrEmpty(sSync0ShiftFactor))
            {
                // A shift factor scales the shown Sync0 cycle time: cycle 4000 with "/ 4" gives a
                // shift of 1000, and "x 2" gives 8000. A divisor of 0 leaves the shift time
                // unchanged.
                char[] delimiterChars = { ' ' };
                string[] strings = null;
                strings = sSync0ShiftFactor.Split(delimiterChars, 2);
                if (strings != null)
                {
                    Int32 iFactor = 0;
                    Int32.TryParse(strings[1], out iFactor);
                    if (strings[0] == "x")
                    {
                        this._numShiftTime0.Value =
                            this._numCycleTimeSync0.Value * iFactor;
                    }
                    else
                    {
                        if (iFactor != 0)
                            this._numShiftTime0.Value =
                                this._numCycleTimeSync0.Value / iFactor;
                    }
                }
            }


            this._ckBSync0.Enabled = this._ckbDCEnable.Checked;
            // The shift time can only be typed in when DC and Sync0 are on and no shift factor
            // drives it.
            this._numShiftTime0.Enabled = this._ckbDCEnable.Checked && this._ckBSync0.Checked && String.IsNullOrEmpty(sSync0ShiftFactor);
            this._rbSync0UnitCycle.Enabled = _ckbExpert.Checked && this._ckbDCEnable.Checked && this._ckBSync0.Checked;
            this._rbSync0UserDefined.Enabled = _ckbExpert.Checked && this._ckbDCEnable.Checked && this._ckBSync0.Checked;
            // The factor combo needs expert mode, DC, Sync0 and the unit-cycle radio button all
            // active.
            this._cbSync0UnitCycle.Enabled = _ckbExpert.Checked && this._ckbDCEnable.Checked && this._ckBSync0.Checked && this._rbSync0UnitCycle.Checked;

            _bUpdateRecursive = false;
        }

        /// <summary>
        /// Same steps as UpdateControlsSync0 for Sync1, except that "x n" multiplies the Sync0 time
        /// while "/ n" divides the master time, and during a reload a changed time can still be
        /// written.
        /// </summary>
        private void UpdateControlsSync1()
        {
            if (_bUpdateRecursive)
                return;

            _bUpdateRecursive = true;
            Int32 iCycleTime;
            if (this._ckbDCEnable.Checked)
            {
                if (sSync1CycleFactor == "")
                {
                    this._rbSync1UserDefined.Checked = true;
                    Int32.TryParse(sSync1CylceTime, out iCycleTime);
                    if ((sSync1CylceTime == "") || (iCycleTime == 0))
                    {
                        sSync1CylceTime = this._tbCycleTime.Text;
                    }
                }
                else
                {
                    this._rbSync1UnitCycle.Checked = true;
                    char[] delimiterChars = { ' ' };
                    string[] strings = null;
                    strings = sSync1CycleFactor.Split(delimiterChars, 2);
                    if (strings != null)
                    {
                        Int32 iFactor = 0;
                        Int32.TryParse(strings[1], out iFactor);
                        // With Sync0 at 2000, "x 2" gives 4000; this is why Sync0 must be updated
                        // first. With master 1000, "/ 2" gives 500.
                        if (strings[0] == "x")
                        {
                            Int32 iSync0Time;
                            Int32.TryParse(this.sSync0CylceTime, out iSync0Time);
                            sSync1CylceTime = (iSync0Time * iFactor).ToString();
                        }
                        else
                        {
                            if (iFactor != 0)
                            {
                                Int32 iCycleTimeMaster = 0;
                                Int32.TryParse(_tbCycleTime.Text, out iCycleTimeMaster);
                                sSync1CylceTime = (iCycleTimeMaster / iFactor).ToString();
                            }
                        }
                    }
                }
                if (this._numCycleTimeSync1.Text != sSync1CylceTime )
                {
                    this._numCycleTimeSync1.Text = sSync1CylceTime;
                    if (!this._bReloadActive)
                    {
                        // Outside a reload, a missing Sync1 cycle time parameter is created in the
                        // Distributed_Clocks section and filled.
                        IConnector conDc = _ParentFrame.GetConnector(this.ConnectorId, true);
                        if (conDc != null && conDc.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME))
                        {
                            ((IDataElement)conDc.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME)).Value = sSync1CylceTime;
                        }
                        else
                        {
                            IParameter param = this.CreateSyncParameter(conDc, ETCConstants.ETC_DC_SYNC1CYCLETIME,
                               ETCConstants.ETC_NAME_DC_SYNC1CYCLETIME, "std:DWORD");
                            if (param != null)
                            {
                                ((IDataElement)param).Value = sSync1CylceTime;
                            }
                        }
                    }
                    else
                    {
                        // During a reload the connector is first read without modifying, and a
                        // modifiable one is requested only when the stored time differs from the
                        // derived one, for example after the master cycle time changed.
                        IConnector conDc = _ParentFrame.GetConnector(this.ConnectorId, false);
                        if (conDc.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME) &&
                            ((IDataElement)conDc.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME)).Value != sSync1CylceTime)
                        {
                            conDc = _ParentFrame.GetConnector(this.ConnectorId, true);
                            ((IDataElement)conDc.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME)).Value = sSync1CylceTime;
                        }
                    }
                }
                if (this._rbSync1UserDefined.Checked && _ckbExpert.Checked)
                    this._numCycleTimeSync1.Enabled = true;
                else
                    this._numCycleTimeSync1.Enabled = false;
                this._cbSync1UnitCycle.Text = sSync1CycleFactor;
            }
            else
            {
                this._numCycleTimeSync1.Enabled = false;
                this._numCycleTimeSync1.Text = "";
                this._cbSync1UnitCycle.Text = "";
            }


            // check for shiftTime factor
            if (!String.IsNullOrEmpty(sSync1ShiftFactor))
            {
                // As for Sync0: a shift factor scales the shown Sync1 cycle time; a divisor of 0
                // leaves the shift time as it is.
                char[] delimiterChars = { ' ' };
                string[] strings = null;
                strings = sSync1ShiftFactor.Split(delimiterChars, 2);
                if (strings != null)
                {
                    Int32 iFactor = 0;
                    Int32.TryParse(strings[1], out iFactor);
                    if (strings[0] == "x")
                    {
                        this._numShiftTime1.Value =
                            this._numCycleTimeSync1.Value * iFactor;
                    }
                    else
                    {
                        if (iFactor != 0)
                            this._numShiftTime1.Value =
                                this._numCycleTimeSync1.Value / iFactor;
                    }
                }
            }


            // The Sync1 controls follow the same rules as the Sync0 ones, gated by the Sync1
            // checkbox.
            this._ckbSync1.Enabled = this._ckbDCEnable.Checked;
            this._numShiftTime1.Enabled = this._ckbDCEnable.Checked && this._ckbSync1.Checked && String.IsNullOrEmpty(sSync1ShiftFactor);
            this._rbSync1UnitCycle.Enabled = _ckbExpert.Checked && this._ckbDCEnable.Checked && this._ckbSync1.Checked;
            this._rbSync1UserDefined.Enabled = _ckbExpert.Checked && this._ckbDCEnable.Checked && this._ckbSync1.Checked;
            this._cbSync1UnitCycle.Enabled = _ckbExpert.Checked && this._ckbDCEnable.Checked && this._ckbSync1.Checked && this._rbSync1UnitCycle.Checked;

            _bUpdateRecursive = false;
        }

        /// <summary>
        /// DC settings from the device description, filled by Reload; a position in this list
        /// equals the index of the matching combo item, as items are added in the same order and
        /// the user-defined entry is appended last.
        /// </summary>
        List<DistributedClockItem> _dcsettings = new List<DistributedClockItem>();
        /// <summary>
        /// -1 until a setting is chosen or loaded from the DC setting parameter.
        /// </summary>
        int _iSelectedDCSetting = -1;

        /// <summary>
        /// Rebuilds the DC setting combo and selects the first setting that matches the current
        /// controls, or appends and selects the user-defined entry when none does. Any exception is
        /// swallowed, leaving the combo as far as it got.
        /// </summary>
        private void ShowDcComboBox()
        {
            try
            {
                // Cleared each time, so items always follow _dcsettings and the user-defined entry
                // is re-added only when needed.
                _cbSelectDC.Items.Clear();

                bool bfoundSetting = false;
                bool bUsingDefinedSetting = false;
                bool bSelectedSettingFound = false;

                bool bEquals = false;
                foreach (DistributedClockItem dc in this._dcsettings)
                {
                    bEquals = true;
                    int iIndex;
                    // sync settings must be stored even if all values are similar!
                    iIndex = _cbSelectDC.Items.Add(dc.stDescription);
                    // Matching stops once an item has been selected and the stored
                    // _iSelectedDCSetting index has matched; later settings are only listed.
                    if (!bUsingDefinedSetting || !bSelectedSettingFound)
                    {
                        if (this._ckBSync0.Checked)
                        {
                            string stFactor = string.Empty;
                            if (dc.bSync0FactorSpecified)
                            {
                                if (dc.iSync0Factor == 0)
                                {
                                    int iCycleSync0 = dc.iCycleTimeSync0Factor;
                                    if (iCycleSync0 >= 0)
                                        stFactor = "x " + iCycleSync0.ToString();
                                    else
                                        stFactor = "/ " + ((-1 * iCycleSync0)).ToString();
                                }
                                else
                                {
                                    stFactor = "x " + dc.iSync0Factor.ToString();
                                }
                            }
                            // The controls hold times a thousand times smaller than the
                            // description's values: a shift time of 5 matches an iShiftTimeSync0
                            // of 5000.
                            Int32 iShiftTimeFactor0 = (int)this._numShiftTime0.Value;
                            UInt32 iCycleTimeFactor0 = (UInt32)this._numCycleTimeSync0.Value;

                            // With a factor in the description, Sync0 differs when the factor
                            // strings differ or user-defined mode is on; without one, when the
                            // cycle time times 1000 differs from iSync0Factor. A shift time
                            // differing times 1000 also counts, unless the description gives a
                            // shift factor.
                            if (((stFactor != this.sSync0CycleFactor ||
                                this._rbSync0UserDefined.Checked) && dc.bSync0FactorSpecified) ||
                                (!dc.bSync0FactorSpecified && ((UInt32)(iCycleTimeFactor0 * 1000) != (dc.iSync0Factor)) ||
                                    ((Int64)iShiftTimeFactor0 * 1000 != dc.iShiftTimeSync0 && !dc.bShiftTime0FactorSpecified)))
                                bEquals = false;
                        }

                        if (this._ckbSync1.Checked)
                        {
                            string stFactor = string.Empty;
                            if (dc.iSync1Factor == 0)
                            {
                                int iCycleSync1 = dc.iCycleTimeSync1Factor;
                                if (iCycleSync1 >= 0)
                                    stFactor = "x " + iCycleSync1.ToString();
                                else
                                    stFactor = "/ " + ((-1 * iCycleSync1)).ToString();
                            }
                            else
                            {
                                stFactor = "x " + dc.iSync1Factor.ToString();
                            }

                            Int32 iShiftTimeFactor1 = (int)this._numShiftTime1.Value;
                            UInt32 iCycleTimeFactor1 = (UInt32)this._numCycleTimeSync1.Value;
                            // Same rule for Sync1, except that an iSync1Factor of 0 without a
                            // factor accepts any cycle time.
                            if (((stFactor != this.sSync1CycleFactor ||
                                this._rbSync1UserDefined.Checked) && dc.bSync1FactorSpecified) ||
                                (!dc.bSync1FactorSpecified && ((UInt32)(iCycleTimeFactor1 * 1000) != (dc.iSync1Factor) &&
                                dc.iSync1Factor != 0) || ((Int64)iShiftTimeFactor1 * 1000 != dc.iShiftTimeSync1 &&
                                !dc.bShiftTime1FactorSpecified)))
                                bEquals = false;
                        }

                        // The selection below must not trigger _cbSelectDC_SelectedIndexChanged as
                        // a user choice, so the reload guard is set and restored afterwards, even
                        // on an exception.
                        bool bOldLoadFact = this._bReloadActive;
                        try
                        {
                            this._bReloadActive = true;
                            // A setting matches only when all three enable flags equal the
                            // checkboxes and no value differs.
                            if (dc.bDCEnabled == this._ckbDCEnable.Checked &&
                                dc.bSync0Enabled == this._ckBSync0.Checked &&
                                dc.bSync1Enabled == this._ckbSync1.Checked &&
                                bEquals)
                            {
                                // The first match becomes the selection, and any user-defined
                                // entry is removed.
                                if (!bSelectedSettingFound)
                                {

                                    string stText = Strings.UserDefinedDCSettings;
                                    if (this._cbSelectDC.Items.Contains(stText))
                                        this._cbSelectDC.Items.Remove(stText);
                                    this._cbSelectDC.SelectedIndex = iIndex;
                                    bfoundSetting = true;
                                    bUsingDefinedSetting = true;
                                }
                                // Matching the stored index stops the search, so the chosen
                                // setting wins over later equal ones.
                                if (iIndex == this._iSelectedDCSetting)
                                {
                                    bSelectedSettingFound = true;
                                }
                            }
                        }
                        finally
                        {
                            _bReloadActive = bOldLoadFact;
                        }
                    }
                }
                // The user-defined entry is used when nothing matched but settings exist, or when
                // the combo is enabled and no defined setting is in use.
                if ((!bfoundSetting && this._cbSelectDC.Items.Count > 0) || (!bUsingDefinedSetting && this._cbSelectDC.Enabled))
                {
                    string stText = Strings.UserDefinedDCSettings;
                    if (!this._cbSelectDC.Items.Contains(stText))
                        this._cbSelectDC.Items.Add(stText);
                    this._cbSelectDC.SelectedItem = stText;
                }
            }
            catch { }
        }

        /// <summary>
        /// Marks DC edits as pending for Save and asks the frame for the connector in modify mode;
        /// the returned connector is not used here.
        /// </summary>
        private void SetProjectChange()
        {
            _bChange = true;

            _ParentFrame.GetConnector(this.ConnectorId, true);
            
        }

        /// <summary>
        /// DC enable affects both sync groups, so both are refreshed before the combo is matched
        /// again.
        /// </summary>
        private void _ckbDCEnable_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            
            this.SetProjectChange();
            UpdateControlsSync0();
            UpdateControlsSync1();
            this.ShowDcComboBox();
        }

        private void _ckBSync0_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;


            this.SetProjectChange();
            this.UpdateControlsSync0();
            this.ShowDcComboBox();
        }

        /// <summary>
        /// Switching to unit-cycle mode without a factor uses the default factor with its quotes
        /// removed, so it compares equal to the combo items.
        /// </summary>
        private void _rbSync0UnitCycle_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            if (this._rbSync0UnitCycle.Checked)
            {
                if (this.sSync0CycleFactor == "")
                    this.sSync0CycleFactor = ETCConstants.ETC_DEFAULTSYNC0FACTOR.Replace("\'", "");
                this._cbSync0UnitCycle.Text = sSync0CycleFactor;
                this.SetProjectChange();
                this.UpdateControlsSync0();
                this.ShowDcComboBox();
            }
        }

        /// <summary>
        /// Adds a parameter to the connector in the Distributed_Clocks section, with read-write
        /// access, no channel and the given IEC type, described by stName. Returns null if no
        /// section could be obtained.
        /// </summary>
        private IParameter CreateSyncParameter(IConnector con, long lId, string stName, String stType)
        {
            IParameterSection2 pSec = null;
            IParameterSet2 parSet = null;
            IStringTable st = null;
            try
            {
                parSet = (IParameterSet2)con.HostParameterSet;
                st = parSet.StringTable;
            }
            catch { }
            // The section is looked up or created each time, so all DC parameters created here
            // share one section.
            pSec = SectionHelper.GetOrCreateSection(parSet, null, "Distributed_Clocks");
            if (pSec != null)
            {
                // An empty owner and a description built from stName alone, with no resource key,
                // are placed in the connector's string table.
                IStringRef stOwner = st.CreateStringRef(String.Empty, String.Empty, String.Empty);
                IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, stName);
                IParameter newParam = null;
                newParam = parSet.AddParameter(lId, stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, stType, pSec);

                return newParam;
            }

            return null;
        }

        /// <summary>
        /// Choosing a Sync0 factor updates Sync1 as well, because a Sync1 "x" factor multiplies the
        /// Sync0 time derived from it.
        /// </summary>
        private void _cbSync0UnitCycle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            if (_cbSync0UnitCycle.SelectedIndex >= 0)
            {
                this.sSync0CycleFactor = _cbSync0UnitCycle.Items[_cbSync0UnitCycle.SelectedIndex].ToString();
                this.SetProjectChange();
                UpdateControlsSync0();
                UpdateControlsSync1();
                this.ShowDcComboBox();
            }
        }

        /// <summary>
        /// User-defined mode drops both the cycle factor and the shift factor, so the cycle time
        /// and shift time boxes become editable.
        /// </summary>
        private void _rbSync0UserDefined_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            if (this._rbSync0UserDefined.Checked)
            {
                this.sSync0CycleFactor = "";
                this.sSync0ShiftFactor = string.Empty;
                this._cbSync0UnitCycle.Text = sSync0CycleFactor;
                this.SetProjectChange();
                UpdateControlsSync0();
                this.ShowDcComboBox();
            }
        }

        /// <summary>
        /// Stores a typed Sync0 cycle time in the field and in an existing parameter. Empty or
        /// non-numeric text, or text outside the UInt32 range, makes Parse throw and is silently
        /// skipped.
        /// </summary>
        private void _tbCycleTimeSync0_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            try
            {
                // The text just set, not Value: under Mono, Value lags behind a text set by code.
                uint val = uint.Parse(this._numCycleTimeSync0.Text);
                IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
                if (con != null)
                {
                    // The field is updated only together with an existing parameter; without the
                    // parameter the typed value is not kept.
                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME))
                    {
                        sSync0CylceTime = val.ToString();
                        ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME)).Value = sSync0CylceTime;
                    }
                    this.errorProvider.SetError(_numCycleTimeSync0, null);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Propagates a master cycle time into one slave connector: the Sync0 cycle time, an SDO
        /// start-up entry tied to it, and IDN start-up entries 1 and 2. Each SDO or IDN entry is
        /// handled in its own try, so one bad entry does not stop the rest.
        /// </summary>
        public void UpdateSlaveData(IConnector con, Int32 iMasterCycleTime)
        {
            Int32 numAnte = 0;
            Int32 numIdn = 0;
            #region LanguageModelUtilities
            IConverterFromIEC con1 = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            #endregion

            if (con == null) return;
            if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME))
            {
                String stVal = iMasterCycleTime.ToString();
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME)).Value = stVal;
            }
            String stAnte;
            if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS))
            {
                stAnte = ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS)).Value;
                if (stAnte != null && stAnte != "")
                    Int32.TryParse(stAnte, out numAnte);
            }

            IParameter sdoParam = null;
            // SDO entries sit at consecutive ids from ETC_SDO_START_ADDRESS, their count taken
            // from ETC_NUMBER_OF_SDO_ADDRESS; a missing or unparsable count processes none.
            for (int i = 0; i < numAnte; i++)
            {
                IParameter paramSub;
                Int64 lngValue = ETCConstants.ETC_SDO_START_ADDRESS + i;
                paramSub = con.HostParameterSet.GetParameter(lngValue);
                try
                {
                    #region check SDOCycle
                    if (paramSub != null)
                    {
                        UInt32 dwValue = 0;
                        UInt16 wValue = 0;
                        string valStr;
                        valStr = ((IDataElement)paramSub).SubElements[ETCConstants.CAN_PARAMETER_SDO_INDEX].Value;
                        if (valStr != null && valStr != "")
                        {
                            ConvertHelper.ConvertToUInt32(con1, valStr, out dwValue);
                        }
                        valStr = ((IDataElement)paramSub).SubElements[ETCConstants.CAN_PARAMETER_SDO_SUBINDEX].Value;
                        if (valStr != null && valStr != "")
                        {
                            ConvertHelper.ConvertToUInt16(con1, valStr, out wValue);
                        }

                        // Index 0x60C2 subindex 1 is remembered; when a later entry for subindex 2
                        // carries the value "253", the remembered entry gets the master time
                        // divided by 1000, so 4000 becomes "4". Subindex 1 must come before
                        // subindex 2 for the write to happen.
                        if (dwValue == 24770 && wValue == 1) //0x60C2 SubIndex 1
                            sdoParam = paramSub;
                        if (dwValue == 24770 && wValue == 2 && sdoParam != null)
                        {
                            valStr = ((IDataElement)paramSub).SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value;
                            if (valStr == "253")
                            {
                                Int32 iVal = iMasterCycleTime / 1000;
                                ((IDataElement)sdoParam).SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value = iVal.ToString();
                            }
                        }
                    }
                    #endregion
                }
                catch { }

            }
            if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS))
            {
                stAnte = ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS)).Value;
                if (!String.IsNullOrEmpty(stAnte))
                {
                    Int32.TryParse(stAnte, out numIdn);
                }
            }
            // IDN entries sit at consecutive ids from ETC_IDN_START_ADDRESS; those whose IDN
            // converts to 1 or 2 get the master cycle time unchanged.
            for (int i = 0; i < numIdn; i++)
            {
                IParameter paramSub;
                Int64 lngValue = ETCConstants.ETC_IDN_START_ADDRESS + i;
                paramSub = con.HostParameterSet.GetParameter(lngValue);
                try
                {
                    #region check IDNCycle
                    if (paramSub != null)
                    {
                        UInt32 dwValue = 0;
                        string valStr;
                        valStr = ((IDataElement)paramSub).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_IDN].Value;
                        if (!String.IsNullOrEmpty(valStr))
                        {
                            ConvertHelper.ConvertToUInt32(con1, valStr, out dwValue);
                            if (dwValue == 1 || dwValue == 2)
                            {
                                ((IDataElement)paramSub).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_VALUE].Value = iMasterCycleTime.ToString();
                            }
                        }
                    }
                    #endregion
                }
                catch { }
            }
        }

        /// <summary>
        /// Compares the master cycle time with the slave's Sync0 cycle time, both as stored text;
        /// only when they differ is the slave opened for modification, updated through
        /// UpdateSlaveData and stored back.
        /// </summary>
        public void CheckData(Guid guidSlave, Int32 nProjectHandle)
        {
            // Starts true; false means a mismatch was found. A missing object, connector or
            // parameter leaves it true, so nothing is written.
            bool bFaultCT = true;
            IConnector conM = null;
            IMetaObject ephMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guidSlave);
            if (ephMetaObject != null)
            {
                IDeviceObject ephObj = (IDeviceObject)ephMetaObject.Object;
                if (ephObj.Connectors.Count > 0)
                {
                    IConnector conS = ephObj.Connectors[0];
                    conM = ETCHelper.GetConnectorMaster(guidSlave, nProjectHandle);
                    if (conS != null && conM != null)
                    {
                        // The texts are compared as strings, so "1000" and "01000" count as
                        // different and cause an update.
                        if (conS.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME)
                            && conM.HostParameterSet.Contains((Int32)ETCConstants.ETC_MASTER_CYCLETIME)
                            && ((IDataElement)conM.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_MASTER_CYCLETIME)).Value != ((IDataElement)conS.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC0CYCLETIME)).Value)
                        {
                            bFaultCT = false;
                        }
                    }
                }
            }
            if (!bFaultCT)
            {
                // The object is opened again, this time for modification, because the first access
                // was read-only.
                ephMetaObject = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, guidSlave);
                if (ephMetaObject != null)
                {
                    IDeviceObject ephObj = (IDeviceObject)ephMetaObject.Object;
                    int iCycleTime = 0;
                    if (conM.HostParameterSet.Contains((Int32)ETCConstants.ETC_MASTER_CYCLETIME))
                        Int32.TryParse(((IDataElement)conM.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_MASTER_CYCLETIME)).Value, out iCycleTime);
                    // Only the first connector is updated; an unparsable master time is written as
                    // 0.
                    this.UpdateSlaveData(ephObj.Connectors[0], iCycleTime);
                    // Stores the modified object back through the object manager.
                    SystemInstances.ObjectMgr.SetObject(ephMetaObject, true, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes "True" or "False" for expert mode, creates any missing start-check and timeout
        /// parameters in the General section from the current control values, lets the frame
        /// refresh its pages, and then shows or hides the expert controls.
        /// </summary>
        private void _ckbExpert_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null)
            {
                IParameter param;
                if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_EXPERTSETTINGS))
                    ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_EXPERTSETTINGS)).Value = _ckbExpert.Checked.ToString();
                else
                {
                    // The expert flag is added without access rights, unlike the start-check and
                    // timeout parameters below.
                    param = con.HostParameterSet.AddParameter((Int32)ETCConstants.ETC_EXPERTSETTINGS,
                        "EnableExpertSettings", AccessRight.None, AccessRight.None, ChannelType.None, "std:BOOL");
                    if (param != null)
                    {
                        ((IDataElement)param).Value = _ckbExpert.Checked.ToString();
                    }
                }

                // As in CreateSyncParameter, a failed cast leaves parSet and the string table
                // null.
                IParameterSection2 pSec = null;
                IParameterSet2 parSet = null;
                IStringTable st = null;
                try
                {
                    parSet = (IParameterSet2)con.HostParameterSet;
                    st = parSet.StringTable;
                }
                catch { }
                pSec = SectionHelper.GetOrCreateSection(parSet, null, "General");
                if (pSec != null)
                {
                    IStringRef stOwner = st.CreateStringRef(String.Empty, String.Empty, String.Empty);
                    // Each parameter is created only when missing, so existing values are kept and
                    // the handlers below can find them.
                    if (!con.HostParameterSet.Contains((Int32)ETCConstants.ETC_CHECKPRODUCTID))
                    {
                        IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, ETCConstants.ETC_DESCR_PRODUCTCODECHECK);
                        IParameter newParam1 = null;
                        newParam1 = parSet.AddParameter((ETCConstants.ETC_CHECKPRODUCTID), stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:BOOL", pSec);
                        if (newParam1 != null)
                        {
                            ((IDataElement)newParam1).Value = _ckbProductID.Checked.ToString();
                        }
                    }
                    if (!con.HostParameterSet.Contains((Int32)ETCConstants.ETC_CHECKVENDORID))
                    {
                        IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, ETCConstants.ETC_DESCR_VENDORCODECHECK);
                        IParameter newParam2 = null;
                        newParam2 = parSet.AddParameter((ETCConstants.ETC_CHECKVENDORID), stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:BOOL", pSec);
                        if (newParam2 != null)
                        {
                            ((IDataElement)newParam2).Value = _ckbVendorID.Checked.ToString();
                        }
                    }

                    if (!con.HostParameterSet.Contains((Int32)ETCConstants.ETC_SDOTIMEOUT))
                    {
                        IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, "Timeout SDO Access");
                        IParameter newParam2 = null;
                        newParam2 = parSet.AddParameter((ETCConstants.ETC_SDOTIMEOUT), stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD", pSec);
                        if (newParam2 != null)
                        {
                            ((IDataElement)newParam2).Value = _numSDOAccess.Value.ToString();
                        }
                    }
                    if (!con.HostParameterSet.Contains((Int32)ETCConstants.ETC_INITPREOPTIMEOUT))
                    {
                        IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, "Timeout Init to Preop");
                        IParameter newParam2 = null;
                        newParam2 = parSet.AddParameter((ETCConstants.ETC_INITPREOPTIMEOUT), stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD", pSec);
                        if (newParam2 != null)
                        {
                            ((IDataElement)newParam2).Value = _numInitPreop.Value.ToString();
                        }
                    }
                    if (!con.HostParameterSet.Contains((Int32)ETCConstants.ETC_PREOPOPTIMEOUT))
                    {
                        IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, "Timeout Preop to Safeop");
                        IParameter newParam2 = null;
                        newParam2 = parSet.AddParameter((ETCConstants.ETC_PREOPOPTIMEOUT), stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD", pSec);
                        if (newParam2 != null)
                        {
                            ((IDataElement)newParam2).Value = _numPreopSafe.Value.ToString();
                        }
                    }
                }

                // Lets a frame that supports it rebuild its pages, as the expert setting can
                // change what they show.
                if (_editor != null && this.ConnectorEditorFrame is IParameterSetEditorFrame2)
                {
                    IParameterSetEditorFrame2 baseFrame = (IParameterSetEditorFrame2)this.ConnectorEditorFrame;
                    baseFrame.UpdatePages(_editor);
                }

                // Runs outside a reload, so the values it loads into the controls raise their
                // handlers, which write the same values back.
                this.ShowExpertSettings();

            }
        }

        /// <summary>
        /// Writes only when the parameter exists; the expert handler creates it when expert mode is
        /// switched.
        /// </summary>
        private void _ckbVendorID_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null && con.HostParameterSet.Contains((Int32)ETCConstants.ETC_CHECKVENDORID))
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_CHECKVENDORID)).Value = _ckbVendorID.Checked.ToString();

            }
        }

        private void _ckbProductID_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null && con.HostParameterSet.Contains((Int32)ETCConstants.ETC_CHECKPRODUCTID))
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_CHECKPRODUCTID)).Value = _ckbProductID.Checked.ToString();

            }
        }

        /// <summary>
        /// The three timeout handlers write the box value unchanged, in the same unit the box
        /// shows.
        /// </summary>
        private void _numSDOAccess_ValueChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null && con.HostParameterSet.Contains((Int32)ETCConstants.ETC_SDOTIMEOUT))
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_SDOTIMEOUT)).Value = _numSDOAccess.Value.ToString();

            }
        }

        private void _numInitPreop_ValueChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null && con.HostParameterSet.Contains((Int32)ETCConstants.ETC_INITPREOPTIMEOUT))
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_INITPREOPTIMEOUT)).Value = _numInitPreop.Value.ToString();

            }
        }

        private void _numPreopSafe_ValueChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
            if (con != null && con.HostParameterSet.Contains((Int32)ETCConstants.ETC_PREOPOPTIMEOUT))
            {
                ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_PREOPOPTIMEOUT)).Value = _numPreopSafe.Value.ToString();

            }
        }

        /// <summary>
        /// Refreshes only Sync1, as the Sync0 settings do not depend on it.
        /// </summary>
        private void _ckbSync1_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            this.SetProjectChange();
            this.UpdateControlsSync1();
            this.ShowDcComboBox();
        }

        private void _rbSync1UnitCycle_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            if (this._rbSync1UnitCycle.Checked)
            {
                // The Sync1 unit mode starts from the same default factor constant used for Sync0.
                if (this.sSync1CycleFactor == "")
                    this.sSync1CycleFactor = ETCConstants.ETC_DEFAULTSYNC0FACTOR.Replace("\'", "");
                this._cbSync1UnitCycle.Text = sSync1CycleFactor;
                this.SetProjectChange();
                this.UpdateControlsSync1();
                this.ShowDcComboBox();
            }
        }

        /// <summary>
        /// As for Sync0, user-defined mode drops both Sync1 factors.
        /// </summary>
        private void _rbSync1UserDefined_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            if (this._rbSync1UserDefined.Checked)
            {
                this.sSync1CycleFactor = "";
                this.sSync1ShiftFactor = string.Empty;
                this._cbSync1UnitCycle.Text = sSync1CycleFactor;
                this.SetProjectChange();
                this.UpdateControlsSync1();
                this.ShowDcComboBox();
            }
        }

        private void _cbSync1UnitCycle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._bReloadActive)
                return;

            if (this._cbSync1UnitCycle.SelectedIndex >= 0)
            {
                // The stored factor is the item's text, such as "x 8", without quotes.
                this.sSync1CycleFactor = this._cbSync1UnitCycle.Items[this._cbSync1UnitCycle.SelectedIndex].ToString();
                this.SetProjectChange();
                UpdateControlsSync1();
                this.ShowDcComboBox();
            }
        }

        /// <summary>
        /// Validates and stores a Sync1 cycle time typed in, or set by the DC setting handler,
        /// creating the parameter when missing.
        /// </summary>
        private void _tbCycleTimeSync1_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            try
            {
                // Sync1 must be a multiple of the Sync0 time, allowing a remainder of at most 1;
                // zero is rejected. For example, with Sync0 1000, the value 2001 is accepted and
                // 2500 is rejected. A Sync0 time that parses as 0 makes the modulo throw, and the
                // empty catch then skips the write.
                // The text just set, not Value: under Mono, Value lags behind a text set by code.
                uint val = uint.Parse(this._numCycleTimeSync1.Text);
                uint ui;
                UInt32.TryParse(this.sSync0CylceTime, out ui);
                if (val % ui > 1 ||
                     val == 0)
                {
                    this.errorProvider.SetError(this._numCycleTimeSync1, Strings.Error_Value_not_allowed);
                    return;
                }
                    
                // The field is updated only when the parameter exists or could be created, so it
                // keeps matching the connector.
                IConnector con = _ParentFrame.GetConnector(this.ConnectorId, true);
                if (con != null)
                {
                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME))
                    {
                        sSync1CylceTime = val.ToString();
                        ((IDataElement)con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_SYNC1CYCLETIME)).Value = sSync1CylceTime;
                    }
                    else
                    {
                        IParameter param = this.CreateSyncParameter(con, ETCConstants.ETC_DC_SYNC1CYCLETIME,
                            ETCConstants.ETC_NAME_DC_SYNC1CYCLETIME, "std:DWORD");
                        if (param != null)
                        {
                            sSync1CylceTime = val.ToString();
                            ((IDataElement)param).Value = sSync1CylceTime;
                        }
                    }
                    this.errorProvider.SetError(this._numCycleTimeSync1, null);
                }
            }
            catch
            {
            }

        }
        
        #region SLAVE - specific PDO Mapping settings for oversampling
        /// <summary>
        /// Applies a DC setting's PDO assignment to the slave's PDO mapping. When any sync manager
        /// of the setting lists PDOs, each PDO is first unassigned (iSm = -1), then those in a
        /// listed range get iSm set from their own iSu; every item is saved back.
        /// </summary>
        private void ChangeOversamplingData(DistributedClockItem dcSetting)
        {
            // A setting without sync managers leaves the mapping untouched.
            if (dcSetting.liSm.Count > 0)
            {
                ArrayList PdoData = new ArrayList();
                LoadSavePDOData disableSm = new LoadSavePDOData();
                IConnector conSlave = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);

                // Loads every PDO item of the modifiable slave connector into PdoData, which is
                // also passed back on each mapping save below.
                disableSm.LoadDataFromConfig(PdoData, conSlave);
                foreach (PDOITEM item in PdoData)
                {
                    foreach (DistributedClockSm sm in dcSetting.liSm)
                    {
                        // A sync manager with an empty PDO list does not reset anything.
                        if (sm.liSmPdo.Count > 0)
                        {
                            item.iSm = -1;
                        }
                    }

                    foreach (DistributedClockSm sm in dcSetting.liSm)
                    {
                        foreach (DistributedClockSmPdo smpdo in sm.liSmPdo)
                        {
                            // A range runs from iPdo for iPdoOsFac entries: iPdo 6656 with factor
                            // 4 covers 6656 to 6659. An iPdoOsFac of -1 matches iPdo alone.
                            if ((item.uiIndex >= smpdo.iPdo && item.uiIndex < smpdo.iPdo + smpdo.iPdoOsFac) ||
                                                (smpdo.iPdoOsFac == -1 && item.uiIndex == smpdo.iPdo))
                            {
                                item.iSm = item.iSu;
                            }
                        }
                    }
                    disableSm.SaveSMToConfig(item, conSlave);
                    disableSm.SaveMappingToConfig(PdoData, item, conSlave);
                }
            }
        }

        #endregion //SLAVE - specific PDO Mapping settings for oversampling

        /// <summary>
        /// Applies the DC setting whose description equals the combo text: enable flags, cyclic
        /// unit bits, factors or direct times, and shift settings. No reload is active, so each
        /// control change here also runs its own handler before the final refresh.
        /// </summary>
        private void _cbSelectDC_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            int iIndex = 0;
            foreach (DistributedClockItem dc in this._dcsettings)
            {
                if (dc.stDescription == this._cbSelectDC.Text)
                {
                    // The PDO mapping is changed before the controls, for the matched setting
                    // only.
                    this.ChangeOversamplingData(dc);
                    this._iSelectedDCSetting = iIndex;
                    this._ckbDCEnable.Checked = dc.bDCEnabled;

                    this._ckBSync0.Checked = dc.bSync0Enabled;

                    this._ckbSync1.Checked = dc.bSync1Enabled;

                    this._ckbCyclicUnit.Checked = (dc.byCyclicUnitControl & 0x01) != 0;
                    this._ckbLatchUnit0.Checked = (dc.byCyclicUnitControl & 0x10) != 0;
                    this._ckbLatchUnit1.Checked = (dc.byCyclicUnitControl & 0x20) != 0;

                    // Both radios first switch to unit mode; a setting without a factor switches
                    // back to user-defined below.
                    this._rbSync1UnitCycle.Checked = true;
                    this._rbSync0UnitCycle.Checked = true;

                    if (dc.bSync0FactorSpecified)
                    {

                        if (dc.iSync0Factor == 0)
                        {
                            int iCycleSync0 = dc.iCycleTimeSync0Factor;
                            if (iCycleSync0 >= 0)
                                this._cbSync0UnitCycle.Text = "x " + iCycleSync0.ToString();
                            else
                                this._cbSync0UnitCycle.Text = "/ " + ((-1 * iCycleSync0)).ToString();
                        }
                        else
                        {
                            this._cbSync0UnitCycle.Text = "x " + dc.iSync0Factor.ToString();
                        }
                    }
                    else
                    {
                        this._rbSync0UserDefined.Checked = true;
                        // The description stores times a thousand times larger: an iSync0Factor of
                        // 2000000 shows 2000.
                        this._numCycleTimeSync0.Text = (dc.iSync0Factor / 1000).ToString();
                    }
                    if (dc.bSync1FactorSpecified)
                    {
                        if (dc.iSync1Factor == 0)
                        {
                            int iCycleSync1 = dc.iCycleTimeSync1Factor;
                            if (iCycleSync1 > 0)
                                this._cbSync1UnitCycle.Text = "x " + iCycleSync1.ToString();
                            else
                                this._cbSync1UnitCycle.Text = "/ " + ((-1 * iCycleSync1)).ToString();
                        }
                        else
                        {
                            this._cbSync1UnitCycle.Text = "x " + dc.iSync1Factor.ToString();
                        }
                    }
                    else
                    {
                        this._rbSync1UserDefined.Checked = true;
                        this._numCycleTimeSync1.Text = (dc.iSync1Factor / 1000).ToString();
                    }

                    if (!dc.bShiftTime0FactorSpecified)
                    {
                        // A direct shift time of 5000 shows 5; the shift factor is cleared so the
                        // box is editable again.
                        this._numShiftTime0.Text = (dc.iShiftTimeSync0 / 1000).ToString();
                        this.sSync0ShiftFactor = string.Empty;
                    }
                    else
                    {
                        // A positive factor multiplies and any other value divides: 2 gives "x 2"
                        // and -4 gives "/ 4".
                        int iStFac = dc.iShiftTimeSync0Factor;
                        if (iStFac > 0)
                            this.sSync0ShiftFactor = "x " + iStFac.ToString();
                        else
                            this.sSync0ShiftFactor = "/ " + ((-1 * iStFac)).ToString();
                    }

                    if (!dc.bShiftTime1FactorSpecified)
                    {
                        this._numShiftTime1.Text = (dc.iShiftTimeSync1 / 1000).ToString();
                        this.sSync1ShiftFactor = string.Empty;
                    }
                    else
                    {
                        int iStFac = dc.iShiftTimeSync1Factor;
                        if (iStFac > 0)
                            this.sSync1ShiftFactor = "x " + iStFac.ToString();
                        else
                            this.sSync1ShiftFactor = "/ " + ((-1 * iStFac)).ToString();
                    }

                    // Recomputes times and control states from the values just applied, then
                    // matches the combo again.
                    this.UpdateControlsSync0();
                    this.UpdateControlsSync1();
                    this.ShowDcComboBox();
                    // Called directly to validate and store the Sync1 time, even if the text did
                    // not change.
                    this._tbCycleTimeSync1_TextChanged(sender, e);
                }
                iIndex++;
            }
            // Marks the page changed even when no setting matched, for example when the
            // user-defined entry was chosen.
            this.SetProjectChange();
        }

        /// <summary>
        /// Shift time edits are only flagged; Save writes them, and the combo is matched again
        /// since the shift time is part of each DC setting.
        /// </summary>
        private void _tbShiftTime0_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            this.SetProjectChange();
            this.ShowDcComboBox();
        }

        private void _tbShiftTime1_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            this.SetProjectChange();
            this.ShowDcComboBox();
        }

        #region IUIIdentifier Members

        /// <summary>
        /// Fixed identifier of this page type.
        /// </summary>
        public string PageIdentifier
        {
            get { return "EthercatSlaveEditorPage"; }
        }

        #endregion

        /// <summary>
        /// Shared by all three cyclic unit checkboxes: the byte is rebuilt from all of them, so
        /// cyclic unit and latch unit 1 give 0x21, stored as "33". A missing parameter is created
        /// as a BYTE in the Distributed_Clocks section.
        /// </summary>
        private void _ckbCyclicUnit_CheckedChanged(object sender, EventArgs e)
        {
            if (!_bReloadActive)
            {
                IConnector con = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, true);
                if (con != null)
                {
                    IParameter param = null;
                    if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_DC_CYCLICUNITCONTROL))
                        param = con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_DC_CYCLICUNITCONTROL);
                    else
                    {
                        // Add Parameter
                        param = this.CreateSyncParameter(con, (Int32)ETCConstants.ETC_DC_CYCLICUNITCONTROL,
                            ETCConstants.ETC_NAME_DC_CYCLICUNITCONTROL, "std:BYTE");
                    }
                    if (param != null)
                    {
                        byte val = 0;
                        if (this._ckbCyclicUnit.Checked) val |= 0x01;
                        if (this._ckbLatchUnit0.Checked) val |= 0x10;
                        if (this._ckbLatchUnit1.Checked) val |= 0x20;
                        ((IDataElement)param).Value = val.ToString();
                    }

                }
            }
        }

        private void _ckbStationAlias_CheckedChanged(object sender, EventArgs e)
        {
            // The alias box follows the checkbox even during a reload; only the parameter write
            // below is skipped then.
            this._numStationAlias.Enabled = this._ckbStationAlias.Checked;
            if(!this._bReloadActive)
            {
                // update StationAlias Parameter
                IParameter4 param = GetStationAliasParameter(true) as IParameter4;
                if (param != null) 
                {
                    // The checkbox decides whether the alias is downloaded; the value is written
                    // in either case.
                    param.SetDownload(this._ckbStationAlias.Checked);
                    ((IDataElement)param).Value = this._numStationAlias.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Writes the alias outside a reload, creating the parameter when missing.
        /// </summary>
        private void _numStationAlias_ValueChanged(object sender, EventArgs e)
        {
            if(!this._bReloadActive)
            {
                IParameter param = GetStationAliasParameter(true);
                if(param != null) ((IDataElement)param).Value = this._numStationAlias.Value.ToString();
            }
        }

        /// <summary>
        /// Returns the station alias parameter; with bModify true the connector is opened for
        /// modification and a missing parameter is added as a WORD in the General section.
        /// </summary>
        private IParameter GetStationAliasParameter(bool bModify)
        {
            IConnector con = this.ConnectorEditorFrame.GetConnector(this.ConnectorId, bModify);
            if (con != null)
            {
                if (con.HostParameterSet.Contains((Int32)ETCConstants.ETC_STATIONALIAS))
                    return con.HostParameterSet.GetParameter((Int32)ETCConstants.ETC_STATIONALIAS);
                else if (bModify)
                {
                    IParameterSection2 pSec = null;
                    IParameterSet2 parSet = null;
                    IStringTable st = null;
                    try
                    {
                        parSet = (IParameterSet2)con.HostParameterSet;
                        st = parSet.StringTable;
                    }
                    catch { }
                    pSec = SectionHelper.GetOrCreateSection(parSet, null, "General");
                    if (pSec != null)
                    {
                        IStringRef stOwner = st.CreateStringRef(String.Empty, String.Empty, String.Empty);
                        IStringRef stDescr = st.CreateStringRef(String.Empty, String.Empty, ETCConstants.ETC_DESCR_STATIONALIAS);
                        return parSet.AddParameter((ETCConstants.ETC_STATIONALIAS), stDescr, stOwner, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:WORD", pSec);
                    }
                }
            }
            // Null when there is no connector, when a read-only request finds no parameter, or
            // when no section could be obtained.
            return null;
        }
    }
}
