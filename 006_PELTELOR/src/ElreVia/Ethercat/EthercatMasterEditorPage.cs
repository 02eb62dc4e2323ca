/*
 * Edits the host parameters of an EtherCAT master connector as a device editor page. Reload copies
 * each parameter from the connector into the controls while _bReloadActive is set, which keeps the
 * change handlers from writing back. Afterwards each handler writes its control's value into the
 * connector that the frame hands out for modification. A ParameterChanged event from the frame
 * only sets _bReload, and the next Paint performs the reload. When online, one watched variable of
 * the device instance fills the last-message box; its watch is created in PrepareWatchParameter
 * and released in OnHandleDestroyed. A committed Save pushes a changed cycle time into the sync,
 * shift, SDO and IDN parameters of the master's sub-objects and their sub-objects, and
 * recalculates the manual configuration after an address change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Online;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Page shown inside a connector editor frame. ConnectorEditorFrame and ConnectorId choose the
    /// connector that every read and write uses, and Editor supplies the online state, so all three
    /// must be set before Reload runs.
    /// </summary>
    public class EthercatMasterEditorPage : UserControl, IEditorPage, IEditorPageAppearance
    {
        /// <summary>
        /// Frame that hands out connectors and raises ParameterChanged; it is assigned through the
        /// ConnectorEditorFrame property, which also subscribes to that event.
        /// </summary>
        private _3S.CoDeSys.DeviceEditor.IConnectorEditorFrame _ParentFrame;

        private System.Windows.Forms.TextBox _DeviceDest;
        private System.Windows.Forms.TextBox _DeviceSource;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox _checkBroadcast;
        private System.Windows.Forms.Button _btnBrowse;
        private PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl _OutAdress;
        private System.Windows.Forms.Label label6;
        private PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl _InAdress;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox _checkAutoconfig;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox _tbLastMessage;
        private System.Windows.Forms.Label label11;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox _grpOptions;
        private System.Windows.Forms.CheckBox _ckbUseLRW;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel _panelDC;
        private System.Windows.Forms.Panel _panelMacAddress;
        private System.Windows.Forms.Panel _panelDiagnosis;
        private System.Windows.Forms.Panel _panelAddresses;
        private System.Windows.Forms.RadioButton _rbSelectByName;
        private System.Windows.Forms.RadioButton _rbSelectByMac;
        private System.Windows.Forms.TextBox _tbNetworkName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox _ckbTaskMessage;
        private System.Windows.Forms.CheckBox _ckbAutoRestart;
        private System.Windows.Forms.PictureBox pictureBox1;
        
        /// <summary>
        /// Owning editor; Reload and OnLoad read its IsOnline flag to decide whether diagnosis is
        /// shown and whether monitoring is resumed.
        /// </summary>
        private EthercatMasterConnectorEditor _editor;
        
        /// <summary>
        /// True only while Reload fills the controls; every change handler returns early, or skips
        /// its write, while it is set, so loading values never writes them back.
        /// </summary>
        private bool _bReloadActive = false;

        /// <summary>
        /// Online watches indexed like _varname; slot 0 stays null because PrepareWatchParameter
        /// and OnOvrChanged both start at index 1.
        /// </summary>
        private IOnlineVarRef[] _ovr;

        /// <summary>
        /// Number of watch slots, copied from _varname.Length by PrepareWatchParameter;
        /// OnOvrChanged loops up to it.
        /// </summary>
        private int _numVars = 0;
        /// <summary>
        /// Variable names relative to the device instance; index 0 is an empty placeholder, so only
        /// the second entry is watched, as "&lt;device name&gt;.m_sLastMessage".
        /// </summary>
        private string[] _varname = new string[] { "", "m_sLastMessage" };

        /// <summary>
        /// Set by the address fields and the LRW checkbox; Save consumes it to recalculate the
        /// manual configuration, and it stays set while autoconfig is on.
        /// </summary>
        private bool _bAddressChange = false;
        /// <summary>
        /// Set by the frame's ParameterChanged event; the Paint handler reloads and clears it, so
        /// external changes appear on the next repaint.
        /// </summary>
        private bool _bReload = false;
        /// <summary>
        /// Set whenever the cycle time spinner changes; the parameterless UpdateSlaveData checks it
        /// on a committed Save and clears it before propagating.
        /// </summary>
        private bool _bCycleTimeChange = false;

        // Expertstate
        public bool bExpertstate
        {
            // Reads and writes the same flag as autoconfig; setting it changes only the field, not
            // the checkbox, the stored parameter or the enabled state of the address controls.
            get
            {
                return bAutoconfig;
            }
            set
            {
                bAutoconfig = value;
            }
        }
        /// <summary>
        /// Mirrors bit 0 of the ETC_AUTOCONFIG parameter; updateAutoconfig, Save and the autoconfig
        /// handler all decide on it.
        /// </summary>
        private bool bAutoconfig = false;


        public EthercatMasterEditorPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The page is its own control, so the frame embeds this instance directly.
        /// </summary>
        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Text, positions and sizes come from the resource file through ApplyResources; the code
        /// itself creates the controls, nests them in group boxes and panels, and wires each input
        /// to its change handler. _rbSelectByMac starts checked, so selection by MAC address is the
        /// default until Reload reads the stored choice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatMasterEditorPage));
            this._DeviceDest = new System.Windows.Forms.TextBox();
            this._DeviceSource = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._checkBroadcast = new System.Windows.Forms.CheckBox();
            this._btnBrowse = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this._checkAutoconfig = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._rbSelectByName = new System.Windows.Forms.RadioButton();
            this._rbSelectByMac = new System.Windows.Forms.RadioButton();
            this._tbNetworkName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this._tbLastMessage = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this._grpOptions = new System.Windows.Forms.GroupBox();
            this._ckbTaskMessage = new System.Windows.Forms.CheckBox();
            this._ckbUseLRW = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this._panelAddresses = new System.Windows.Forms.Panel();
            this._panelDiagnosis = new System.Windows.Forms.Panel();
            this._panelDC = new System.Windows.Forms.Panel();
            this._panelMacAddress = new System.Windows.Forms.Panel();
            this._ckbAutoRestart = new System.Windows.Forms.CheckBox();
            this._OutAdress = new PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl();
            this._InAdress = new PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this._grpOptions.SuspendLayout();
            this.panel1.SuspendLayout();
            this._panelAddresses.SuspendLayout();
            this._panelDiagnosis.SuspendLayout();
            this._panelDC.SuspendLayout();
            this._panelMacAddress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._OutAdress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._InAdress)).BeginInit();
            this.SuspendLayout();
            // 
            // _DeviceDest
            // 
            resources.ApplyResources(this._DeviceDest, "_DeviceDest");
            this._DeviceDest.Name = "_DeviceDest";
            this._DeviceDest.TextChanged += new System.EventHandler(this._DeviceDest_TextChanged);
            // 
            // _DeviceSource
            // 
            resources.ApplyResources(this._DeviceSource, "_DeviceSource");
            this._DeviceSource.Name = "_DeviceSource";
            this._DeviceSource.TextChanged += new System.EventHandler(this._DeviceSource_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _checkBroadcast
            // 
            resources.ApplyResources(this._checkBroadcast, "_checkBroadcast");
            this._checkBroadcast.Name = "_checkBroadcast";
            this._checkBroadcast.CheckedChanged += new System.EventHandler(this._checkBroadcast_CheckedChanged);
            // 
            // _btnBrowse
            // 
            resources.ApplyResources(this._btnBrowse, "_btnBrowse");
            this._btnBrowse.Name = "_btnBrowse";
            this._btnBrowse.Click += new System.EventHandler(this._btnBrowse_Click);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // _checkAutoconfig
            // 
            resources.ApplyResources(this._checkAutoconfig, "_checkAutoconfig");
            this._checkAutoconfig.Name = "_checkAutoconfig";
            this._checkAutoconfig.CheckedChanged += new System.EventHandler(this._checkAutoconfig_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._rbSelectByName);
            this.groupBox1.Controls.Add(this._rbSelectByMac);
            this.groupBox1.Controls.Add(this._tbNetworkName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._btnBrowse);
            this.groupBox1.Controls.Add(this._checkBroadcast);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this._DeviceSource);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this._DeviceDest);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _rbSelectByName
            // 
            resources.ApplyResources(this._rbSelectByName, "_rbSelectByName");
            this._rbSelectByName.Name = "_rbSelectByName";
            this._rbSelectByName.UseVisualStyleBackColor = true;
            this._rbSelectByName.CheckedChanged += new System.EventHandler(this._rbSelectByName_CheckedChanged);
            // 
            // _rbSelectByMac
            // 
            resources.ApplyResources(this._rbSelectByMac, "_rbSelectByMac");
            this._rbSelectByMac.Checked = true;
            this._rbSelectByMac.Name = "_rbSelectByMac";
            this._rbSelectByMac.TabStop = true;
            this._rbSelectByMac.UseVisualStyleBackColor = true;
            this._rbSelectByMac.CheckedChanged += new System.EventHandler(this._rbSelectByMac_CheckedChanged);
            // 
            // _tbNetworkName
            // 
            resources.ApplyResources(this._tbNetworkName, "_tbNetworkName");
            this._tbNetworkName.Name = "_tbNetworkName";
            this._tbNetworkName.TextChanged += new System.EventHandler(this._tbNetworkName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this._OutAdress);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this._InAdress);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // _tbLastMessage
            // 
            resources.ApplyResources(this._tbLastMessage, "_tbLastMessage");
            this._tbLastMessage.Name = "_tbLastMessage";
            this._tbLastMessage.ReadOnly = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Strings.logo;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.numericUpDown1);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // _grpOptions
            // 
            this._grpOptions.Controls.Add(this._ckbAutoRestart);
            this._grpOptions.Controls.Add(this._ckbTaskMessage);
            this._grpOptions.Controls.Add(this._ckbUseLRW);
            resources.ApplyResources(this._grpOptions, "_grpOptions");
            this._grpOptions.Name = "_grpOptions";
            this._grpOptions.TabStop = false;
            // 
            // _ckbTaskMessage
            // 
            resources.ApplyResources(this._ckbTaskMessage, "_ckbTaskMessage");
            this._ckbTaskMessage.Name = "_ckbTaskMessage";
            this._ckbTaskMessage.UseVisualStyleBackColor = true;
            this._ckbTaskMessage.CheckedChanged += new System.EventHandler(this._ckbTaskMessage_CheckedChanged);
            // 
            // _ckbUseLRW
            // 
            resources.ApplyResources(this._ckbUseLRW, "_ckbUseLRW");
            this._ckbUseLRW.Name = "_ckbUseLRW";
            this._ckbUseLRW.UseVisualStyleBackColor = true;
            this._ckbUseLRW.CheckedChanged += new System.EventHandler(this._ckbUseLRW_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._panelAddresses);
            this.panel1.Controls.Add(this._panelDiagnosis);
            this.panel1.Controls.Add(this._panelDC);
            this.panel1.Controls.Add(this._panelMacAddress);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _panelAddresses
            // 
            this._panelAddresses.Controls.Add(this.groupBox2);
            resources.ApplyResources(this._panelAddresses, "_panelAddresses");
            this._panelAddresses.Name = "_panelAddresses";
            // 
            // _panelDiagnosis
            // 
            resources.ApplyResources(this._panelDiagnosis, "_panelDiagnosis");
            this._panelDiagnosis.Controls.Add(this.label11);
            this._panelDiagnosis.Controls.Add(this._tbLastMessage);
            this._panelDiagnosis.Name = "_panelDiagnosis";
            // 
            // _panelDC
            // 
            this._panelDC.Controls.Add(this._grpOptions);
            this._panelDC.Controls.Add(this.groupBox3);
            resources.ApplyResources(this._panelDC, "_panelDC");
            this._panelDC.Name = "_panelDC";
            // 
            // _panelMacAddress
            // 
            resources.ApplyResources(this._panelMacAddress, "_panelMacAddress");
            this._panelMacAddress.Controls.Add(this.groupBox1);
            this._panelMacAddress.Name = "_panelMacAddress";
            // 
            // _ckbAutoRestart
            // 
            resources.ApplyResources(this._ckbAutoRestart, "_ckbAutoRestart");
            this._ckbAutoRestart.Name = "_ckbAutoRestart";
            this._ckbAutoRestart.UseVisualStyleBackColor = true;
            this._ckbAutoRestart.CheckedChanged += new System.EventHandler(this._ckbAutoRestart_CheckedChanged);
            // 
            // _OutAdress
            // 
            this._OutAdress.Hexadecimal = true;
            resources.ApplyResources(this._OutAdress, "_OutAdress");
            this._OutAdress.Name = "_OutAdress";
            this._OutAdress.TextChanged += new System.EventHandler(this._OutAdress_TextChanged);
            // 
            // _InAdress
            // 
            this._InAdress.Hexadecimal = true;
            resources.ApplyResources(this._InAdress, "_InAdress");
            this._InAdress.Name = "_InAdress";
            this._InAdress.TextChanged += new System.EventHandler(this._InAdress_TextChanged);
            // 
            // EthercatMasterEditorPage
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this._checkAutoconfig);
            this.Name = "EthercatMasterEditorPage";
            resources.ApplyResources(this, "$this");
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EthercatMasterEditorPage_Paint);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this._grpOptions.ResumeLayout(false);
            this._grpOptions.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this._panelAddresses.ResumeLayout(false);
            this._panelDiagnosis.ResumeLayout(false);
            this._panelDiagnosis.PerformLayout();
            this._panelDC.ResumeLayout(false);
            this._panelMacAddress.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._OutAdress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._InAdress)).EndInit();
            this.ResumeLayout(false);

        }


        /// <summary>
        /// The page supplies no icon of its own.
        /// </summary>
        public System.Drawing.Icon Icon
        {
            get { return null; }
        }

        public string PageName
        {
            get
            {
                // Tab caption comes from the localized string resources.
                return Strings.EtherCATMasterPageName;
            }
        }

        /// <summary>
        /// Must be assigned before Reload, which dereferences it at its end to set the diagnosis
        /// panel's visibility.
        /// </summary>
        internal EthercatMasterConnectorEditor Editor
        {
            get
            {
                return _editor;
            }
            set
            {
                _editor = value;
            }
        }


        /// <summary>
        /// Fills every control from the connector's host parameters, then rebuilds the online
        /// watches. Parameters that are absent disable or hide their controls; values that fail to
        /// parse leave defaults or earlier values in place, since most parse errors are ignored.
        /// </summary>
        public void Reload()
        {
            // The ranges are set before any Value is assigned below, so any 32-bit process image
            // address can be loaded.
            _InAdress.Minimum = 0;
            _InAdress.Maximum = 0xFFFFFFFF;
            _OutAdress.Minimum = 0;
            _OutAdress.Maximum = 0xFFFFFFFF;

            // The assignments below raise TextChanged and CheckedChanged; with this flag set those
            // handlers return without writing the same values back.
            _bReloadActive = true;

            IMetaObject objDevice = ConnectorEditorFrame.GetAssociatedDeviceObject(false).MetaObject;
            if (objDevice == null)
                return;

            int nProjectHandle = objDevice.ProjectHandle;
            System.Guid guidDevice = objDevice.ObjectGuid;
            


            SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Translated);
            SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true);
            // Parses IEC integer literals; it is used below for the process image addresses, which
            // are stored in IEC form.
            IConverterFromIEC helper = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            // Layout is batched until ResumeLayout near the end, so hiding panels and toggling
            // controls causes only one relayout.
            SuspendLayout();

            TypeClass outTyp = default(TypeClass);
            object outValue = null;

            // The connector is fetched with false here because Reload only reads; the handlers
            // pass true before they change a parameter.
            IConnector con = _ParentFrame.GetConnector(ConnectorId, false);
            if (con == null)
                return;

            // Re-enabled on each reload; whether the box ends checked depends on the stored
            // destination below.
            _checkBroadcast.Enabled = true;

            string temp;

            // Exceptions in the MAC block are swallowed, so a malformed parameter leaves the MAC
            // fields as they were and the rest of the reload still runs.
            try
            {
                // Each MAC address is stored as two 32-bit words in separate parameters; the MAC
                // panel is shown only if all four exist and is hidden otherwise.
                if (con.HostParameterSet.Contains(ETCConstants.ETC_MACADR1) &&
                    con.HostParameterSet.Contains(ETCConstants.ETC_MACADR2) &&
                    con.HostParameterSet.Contains(ETCConstants.ETC_MACADRDEST1) &&
                    con.HostParameterSet.Contains(ETCConstants.ETC_MACADRDEST2))
                {
                    MacAddress macSource = new MacAddress();
                    MacAddress macDest = new MacAddress();
                    UInt32 u32Value;

                    temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR1).Value;
                    if (temp.Length > 0)
                    {
                        // A failed TryParse sets u32Value to 0, so an unparsable word contributes
                        // zeros to the address rather than aborting.
                        UInt32.TryParse(temp, out u32Value);
                        macSource.FirstDWord = u32Value;
                    }

                    temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR2).Value;
                    if (temp.Length > 0)
                    {                        
                        UInt32.TryParse(temp, out u32Value);
                        macSource.SecondDWord = u32Value;
                    }

                    temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST1).Value;
                    if (temp.Length > 0)
                    {
                        UInt32.TryParse(temp, out u32Value);
                        macDest.FirstDWord = u32Value;
                    }

                    temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST2).Value;
                    if (temp.Length > 0)
                    {
                        UInt32.TryParse(temp, out u32Value);
                        macDest.SecondDWord = u32Value;
                    }

                    // Only an address that MacAddress accepts is shown, in dashed form; an invalid
                    // one leaves the text box unchanged.
                    if (macSource.IsValid)
                    {                        
                        _DeviceSource.Text = macSource.GetDashedMacAddress();
                    }

                    if (macDest.IsValid)
                    {
                        _DeviceDest.Text = macDest.GetDashedMacAddress();
                        // A destination of all ones is treated as broadcast: the checkbox is
                        // ticked and the destination field locked. Its CheckedChanged handler
                        // returns early because _bReloadActive is still set.
                        if (macDest.GetMacAddress().CompareTo("FFFFFFFFFFFF") == 0)
                        {
                            _checkBroadcast.Checked = true;
                            _DeviceDest.Enabled = false;
                        }
                        else
                            _DeviceDest.Enabled = true;
                    }
                }
                else
                    _panelMacAddress.Visible = false;
            }
            catch { }

            
            bool bValue;
            // LRW is optional: without the parameter the checkbox is disabled; with it, the output
            // address is editable only while LRW is off.
            if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_USELRW))
            {
                _ckbUseLRW.Enabled = true;
                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_USELRW).Value;

                // Boolean.TryParse accepts "True" or "False" in any letter case; any other text
                // yields false, and false does not change the checkbox here.
                Boolean.TryParse(temp, out bValue);
                if (bValue)
                    _ckbUseLRW.Checked = true;
                _OutAdress.Enabled = !_ckbUseLRW.Checked;
            }
            else
                _ckbUseLRW.Enabled = false;
            
            
            // Unlike the checks above, the address parameters are read without Contains and are
            // expected to exist.
            temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEINADR).Value;
            if (temp.Length > 0)
            {
                try
                {
                    helper.GetInteger(temp, ref outValue, ref outTyp);
                    // The unboxing cast succeeds only if GetInteger boxed a ulong; any other boxed
                    // type, or a literal that fails to parse, throws and is swallowed, leaving the
                    // field's previous value.
                    ulong adress = (ulong)outValue;
                    _InAdress.Value = (decimal)adress;
                }
                catch { }
            }

            temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEOUTADR).Value;
            if (temp.Length > 0)
            {
                try
                {
                    helper.GetInteger(temp, ref outValue, ref outTyp);
                    ulong adress = (ulong)outValue;
                    _OutAdress.Value = (decimal)adress;
                }
                catch { }

            }

            // The autoconfig parameter is a bit set, and only bit 0 drives the checkbox. The
            // second assignment decides the final state: "5" parses to 5 with bit 0 set, so the
            // box is checked; "4" or a non-numeric text, which parses to 0, leaves it unchecked.
            temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG).Value;
            if (temp.Length > 0)
            {
                _checkAutoconfig.Checked = true;
            }

            int iValue;
            Int32.TryParse(temp, out iValue);
            _checkAutoconfig.Checked = bAutoconfig = (iValue & 1) == 0 ? false : true;

            // Applies the autoconfig and LRW state to the address fields and the address panel.
            updateAutoconfig();

            // The range and step are set before the stored value is assigned below, which is
            // clamped to this range.
            numericUpDown1.Minimum = 0;
            numericUpDown1.Maximum = 10000;
            numericUpDown1.Increment = 100;
            if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_CYCLETIME))
            {
                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_CYCLETIME).Value;
                // Set as Value, kept within 0..10000: Mono's NumericUpDown takes a Text set before
                // its handle exists as display only and keeps Value 0 (the up button then gives 100).
                decimal dCycleTime;
                if (temp.Length > 0 && decimal.TryParse(temp, out dCycleTime))
                    numericUpDown1.Value = Math.Min(numericUpDown1.Maximum, Math.Max(numericUpDown1.Minimum, dCycleTime));
            }

            // A stored value selects by name when it parses as true and by MAC otherwise; without
            // the parameter the whole choice, including the name box, is disabled.
            if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME))
            {
                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME).Value;

                if (!string.IsNullOrEmpty(temp))
                {
                    bool bRes;
                    Boolean.TryParse(temp, out bRes);
                    _rbSelectByMac.Checked = !bRes;
                    _rbSelectByName.Checked = bRes;
                    // A button already in its state raises no CheckedChanged, so the fields are set here too.
                    _tbNetworkName.Enabled = bRes;
                    _DeviceSource.Enabled = !bRes;
                }
            }
            else
            {
                _tbNetworkName.Enabled = false;
                _rbSelectByMac.Enabled = false;
                _rbSelectByName.Enabled = false;
            }

            if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_NETWORKNAME))
            {
                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_NETWORKNAME).Value;

                if (!string.IsNullOrEmpty(temp))
                {
                    // The name is stored as an IEC string in apostrophes, which are stripped for
                    // display: a stored 'Local' shows as Local. _tbNetworkName_TextChanged adds
                    // them back on write.
                    _tbNetworkName.Text = temp.Replace("'", "");
                }
            }

            if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_ENABLETASKMESSAGE))
            {
                // An empty value leaves the checkbox as it is; a present parameter keeps the box
                // enabled.
                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_ENABLETASKMESSAGE).Value;

                if (!string.IsNullOrEmpty(temp))
                {
                    bool bRes;
                    Boolean.TryParse(temp, out bRes);
                    _ckbTaskMessage.Checked = bRes;
                }
            }
            else
                _ckbTaskMessage.Enabled = false;

            if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_SLAVEAUTORESTART))
            {
                // Same rule as the task message option: empty keeps the current state, a missing
                // parameter disables the box.
                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_SLAVEAUTORESTART).Value;

                if (!string.IsNullOrEmpty(temp))
                {
                    bool bRes;
                    Boolean.TryParse(temp, out bRes);
                    _ckbAutoRestart.Checked = bRes;
                }
            }
            else
                _ckbAutoRestart.Enabled = false;

            // Ends the batch started by SuspendLayout above.
            ResumeLayout();

            // Cleared before PrepareWatchParameter, whose immediate OnOvrChanged call only sets
            // the read-only message box.
            _bReloadActive = false;

            PrepareWatchParameter();

            // The last-message box is shown only while the editor is online; the login and logout
            // handlers toggle it afterwards.
            _panelDiagnosis.Visible = _editor.IsOnline;
        }


        /// <summary>
        /// Assigning a frame stores it and subscribes _ehParameterChanged to its ParameterChanged
        /// event; assigning null while a frame is set unsubscribes that handler from the current
        /// frame.
        /// </summary>
        public _3S.CoDeSys.DeviceEditor.IConnectorEditorFrame ConnectorEditorFrame
        {
            get
            {
                return _ParentFrame;
            }
            set
            {
                if (value == null && _ParentFrame != null)
                {
                    _ParentFrame.ParameterChanged -= new ParameterChangedEventHandler(_ehParameterChanged);
                }
                else
                {
                    _ParentFrame = value;
                    _ParentFrame.ParameterChanged += new ParameterChangedEventHandler(_ehParameterChanged);
                }
            }
        }


        private int _ConnectorId = 0;
        /// <summary>
        /// Selects which connector of the frame every GetConnector call in this page uses.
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
        /// Creates an online watch for each named variable of the device instance. The array is
        /// reallocated only when its length differs, so existing watches survive and are released
        /// one by one in CreateWatchParameter before being recreated. With no associated device the
        /// prefix stays empty and no watch is created.
        /// </summary>
        public void PrepareWatchParameter()
        {
            string stFBName = string.Empty;

            _numVars = _varname.Length;
            if (_ovr == null || _ovr.Length != _numVars)
                _ovr = new IOnlineVarRef[_numVars];

            _3S.CoDeSys.DeviceObject.IDeviceObject iDevice = ConnectorEditorFrame.GetAssociatedDeviceObject(false);

            if (iDevice != null)
            {
                // Builds the instance prefix from the device object's name, e.g. a device named
                // Master gives "Master." and the watch "Master.m_sLastMessage".
                stFBName = iDevice.MetaObject.Name + ".";
            }

            if (stFBName != string.Empty)
            {
                for (int i = 1; i < _numVars; i++)
                    CreateWatchParameter(stFBName, i);
            }
        }

        /// <summary>
        /// Replaces the watch in one slot. Watches are resolved in the primary project's active
        /// application, so without a primary project nothing changes. Any failure in resolving or
        /// creating the watch is swallowed and leaves the slot null.
        /// </summary>
        private void CreateWatchParameter(string stFBName, int nIndex)
        {
            Guid appGuid;
            IProject primaryProject = SystemInstances.Engine.Projects.PrimaryProject;
            if (primaryProject != null)
            {
                appGuid = primaryProject.ActiveApplication;

                // The old watch is detached and released first, so a rebuilt watch does not leave
                // a second handler or a leaked watch behind.
                if (_ovr[nIndex] != null)
                {
                    _ovr[nIndex].Changed -= new OnlineVarRefEventHandler(OnOvrChanged);
                    _ovr[nIndex].Release();
                    _ovr[nIndex] = null;
                }

                IVarRef varRef = null;
                try
                {
                    varRef = SystemInstances.LanguageModelMgr.GetVarReference(appGuid, stFBName + _varname[nIndex]);
                    _ovr[nIndex] = SystemInstances.OnlineMgr.CreateWatch(varRef);

                    _ovr[nIndex].Changed += new OnlineVarRefEventHandler(OnOvrChanged);
                    // Called once directly so the message box shows the current value without
                    // waiting for the first change.
                    OnOvrChanged(_ovr[nIndex]);
                }
                catch { }
            }
        }


        /// <summary>
        /// Finds which slot raised the event by reference. A watch whose state is not Ok shows its
        /// state in angle brackets, for example "&lt; " + state + " &gt;". An Ok watch updates the
        /// box only when its value is a string; values of other types are ignored.
        /// </summary>
        private void OnOvrChanged(IOnlineVarRef varRef)
        {
            for (int i = 1; i < _numVars; i++)
            {
                if (varRef == _ovr[i])
                {
                    if (varRef.State != VarRefState.Ok)
                    {
                        _tbLastMessage.Text = "< " + varRef.State.ToString() + " >";
                    }
                    else
                    {
                        if (varRef.Value.GetType() == typeof(string))
                        {
                            string stValue = (string)varRef.Value;
                            _tbLastMessage.Text = stValue;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A change of operating state rebuilds the watches, since the variable may have to be
        /// resolved again.
        /// </summary>
        private void OnOperatingChange(object sender, OnlineEventArgs e)
        {
            this.PrepareWatchParameter();
        }


        /// <summary>
        /// Only unloading the application clears the message; other state changes and unknown
        /// application guids leave it as is.
        /// </summary>
        private void OnApplicationStateChanged(object sender, OnlineEventArgs e)
        {
            IOnlineApplication app = SystemInstances.OnlineMgr.GetApplication(e.GuidObject);
            if (app == null)
                return;
            if (app.ApplicationState == ApplicationState.Unloaded)
            {
                _tbLastMessage.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shows the diagnosis panel after a login; Reload applies the same rule through
        /// _editor.IsOnline.
        /// </summary>
        private void OnlineMgr_AfterDeviceLogin(object sender, OnlineEventArgs e)
        {
            _panelDiagnosis.Visible = true;
        }


        private void OnlineMgr_AfterDeviceLogout(object sender, OnlineEventArgs e)
        {
            _panelDiagnosis.Visible = false;
        }


        /// <summary>
        /// Global online events are subscribed when the window handle is created and removed in
        /// OnHandleDestroyed, so each handle lifetime adds and removes exactly one set of handlers.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            SystemInstances.OnlineMgr.ApplicationStateChanged += new ApplicationStateChangedEventHandler(this.OnApplicationStateChanged);
            SystemInstances.OnlineMgr.OperatingStateChanged += new OperatingStateChangedEventHandler(this.OnOperatingChange);
            SystemInstances.OnlineMgr.AfterDeviceLogin += new AfterDeviceLoginEventHandler(this.OnlineMgr_AfterDeviceLogin);
            SystemInstances.OnlineMgr.AfterDeviceLogout += new AfterDeviceLogoutEventHandler(this.OnlineMgr_AfterDeviceLogout);
            base.OnHandleCreated(e);        
        }


        /// <summary>
        /// Besides unsubscribing, every watch is detached and released and its slot nulled, so a
        /// later PrepareWatchParameter starts from empty slots.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            SystemInstances.OnlineMgr.ApplicationStateChanged -= new ApplicationStateChangedEventHandler(this.OnApplicationStateChanged);
            SystemInstances.OnlineMgr.OperatingStateChanged -= new OperatingStateChangedEventHandler(this.OnOperatingChange);
            SystemInstances.OnlineMgr.AfterDeviceLogin -= new AfterDeviceLoginEventHandler(this.OnlineMgr_AfterDeviceLogin);
            SystemInstances.OnlineMgr.AfterDeviceLogout -= new AfterDeviceLogoutEventHandler(this.OnlineMgr_AfterDeviceLogout);

            if (_ovr != null)
            {
                for (int i = 0; i < _ovr.Length; i++)
                {
                    if (_ovr[i] != null)
                    {
                        _ovr[i].Changed -= new OnlineVarRefEventHandler(OnOvrChanged);
                        _ovr[i].Release();
                        _ovr[i] = null;
                    }
                }
            }
        }


        /// <summary>
        /// When the page loads while the editor is online, monitoring is resumed on every watch
        /// that exists.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_editor != null && _editor.IsOnline)
            {
                foreach (IOnlineVarRef r in _ovr)
                {
                    if (r != null)
                        r.ResumeMonitoring();
                }
            }
        }


        /// <summary>
        /// Only sets a flag; the actual Reload runs in the next Paint, so several parameter changes
        /// in a row cause a single reload.
        /// </summary>
        private void _ehParameterChanged(object sender, ParameterChangedEventArgs e)
        {
            _bReload = true;
        }

        /// <summary>
        /// Checking writes the all-ones address into both destination words and locks the field.
        /// Unchecking only unlocks the field and keeps the stored destination until the user edits
        /// it.
        /// </summary>
        private void _checkBroadcast_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            if (_checkBroadcast.Checked)
            {
                MacAddress macDest = new MacAddress("FF-FF-FF-FF-FF-FF");

                // Setting the text also raises _DeviceDest_TextChanged, which parses the same
                // address and writes the same two words again.
                _DeviceDest.Text = macDest.GetDashedMacAddress();
                _DeviceDest.Enabled = false;

                IConnector con = _ParentFrame.GetConnector(ConnectorId, true);
                if (con != null)
                {
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST1).Value = macDest.FirstDWord.ToString();
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST2).Value = macDest.SecondDWord.ToString();
                }
            }
            else
                _DeviceDest.Enabled = true;
        }


        /// <summary>
        /// Validates the typed destination on each keystroke. An invalid address shows the error
        /// icon and writes nothing; a valid one clears the icon, stores both words and rewrites the
        /// text in dashed form.
        /// </summary>
        private void _DeviceDest_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;
            

            MacAddress macDest = new MacAddress(_DeviceDest.Text);

            if (!macDest.IsValid)
            {
                errorProvider1.SetError(_DeviceDest, Strings.Wrong_MACAddress);
                return;
            }
            else
                errorProvider1.SetError(_DeviceDest, null);

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null)
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST1).Value = macDest.FirstDWord.ToString();
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST2).Value = macDest.SecondDWord.ToString();
            }

            // If the normalised text differs, this assignment raises the handler again with the
            // dashed form, which parses to the same words and stops there.
            _DeviceDest.Text = macDest.GetDashedMacAddress();
        }

        /// <summary>
        /// Same flow as the destination field but for the source words; it also runs when the
        /// browse dialog fills the field.
        /// </summary>
        private void _DeviceSource_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;


            MacAddress macSource = new MacAddress(_DeviceSource.Text);

            if (!macSource.IsValid)
            {
                errorProvider1.SetError(_DeviceSource, Strings.Wrong_MACAddress);
                return;
            }
            else
                errorProvider1.SetError(_DeviceSource, null);

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null)
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR1).Value = macSource.FirstDWord.ToString();
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR2).Value = macSource.SecondDWord.ToString();
            }

            _DeviceSource.Text = macSource.GetDashedMacAddress();
        }

        /// <summary>
        /// Stores the value as a decimal string, so an address shown as hex 1000 is saved as
        /// "4096"; Reload parses that back through the IEC converter.
        /// </summary>
        private void _InAdress_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null)
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEINADR).Value = this._InAdress.Value.ToString();
            }

            // Marks the addresses as changed so a committed Save recalculates the manual
            // configuration.
            _bAddressChange = true;
        }

        /// <summary>
        /// Same as the input address; it runs only while the field is enabled, which requires LRW
        /// and autoconfig to be off.
        /// </summary>
        private void _OutAdress_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null)
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEOUTADR).Value = this._OutAdress.Value.ToString();
            }

            _bAddressChange = true;
        }

        /// <summary>
        /// Walks up the parent chain and returns the first ancestor that allows direct
        /// communication. Reaching an object without a parent throws DeviceNotConnectedException; a
        /// parent lookup that yields no object ends the walk with null; ancestors that are not
        /// device objects are skipped through the swallowed cast failure.
        /// </summary>
        IDeviceObject GetOnlineDevice(IDeviceObject obj)
        {

            IObject currObj = obj;
            while (true)
            {
                if (currObj.MetaObject.ParentObjectGuid == System.Guid.Empty)
                {                    
                    throw new DeviceNotConnectedException("There is no Parent with an online connection for this Device");
                }
                currObj = SystemInstances.ObjectMgr.GetObjectToRead(currObj.MetaObject.ProjectHandle, currObj.MetaObject.ParentObjectGuid).Object;
                if (currObj == null)                
                    break;
                
                try
                {
                    IDeviceObject ifObject = (IDeviceObject)currObj;
                    if (ifObject.AllowsDirectCommunication)
                        return ifObject;
                }
                catch { }
            }

            return null;
        }

        /// <summary>
        /// Lists the host device's network adapters in a dialog and copies the selected adapter's
        /// MAC address and name into the fields. Those assignments raise the fields' TextChanged
        /// handlers, which store the MAC words and the quoted name. Each failure is shown as an
        /// error message instead of propagating.
        /// </summary>
        private void _btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                NetworkAdaptersForm frm = new NetworkAdaptersForm();

                IConnector3 con = (IConnector3)_ParentFrame.GetConnector(ConnectorId, true);
                System.Guid iDevice = con.GetHost().MetaObject.ObjectGuid;

                // An empty host guid is reported as a missing gateway.
                if (iDevice != System.Guid.Empty)
                {
                    IOnlineDevice dev = SystemInstances.OnlineMgr.CreateOnlineDevice(iDevice);
                    if (dev != null)
                    {
                        NetworkAdapter[] adapters = EthercatEditorFactory.GetAdapters(dev);
                        foreach (NetworkAdapter nw in adapters)
                            frm.AddAdapter(nw);

                        frm.ShowDialog();
                        {
                            NetworkAdapter sel = frm.GetSelectedAdapter();
                            if (sel != null)
                            {
                                _DeviceSource.Text = frm.GetSelectedAdapter().stMacAddress;
                                // Apostrophes in the adapter name are written as $' before the
                                // name box's handler wraps it in apostrophes.
                                _tbNetworkName.Text = frm.GetSelectedAdapter().stName.Replace("'", "$'");
                            }
                        }
                    }
                }
                else
                {
                    SystemInstances.Engine.MessageService.Error(Strings.No_Gateway);
                }
            }
            catch (DeviceNotConnectedException dnce)
            {
                SystemInstances.Engine.MessageService.Error(dnce.Message.ToString());
            }
            catch (InvalidOnlineConfigException iocex)
            {
                SystemInstances.Engine.MessageService.Error(iocex.Message.ToString());
            }
            catch (EndOfBufferException)
            {
                SystemInstances.Engine.MessageService.Error(Strings.ErrorAdapterUnkown);
            }
            catch (Exception ex)
            {
                SystemInstances.Engine.MessageService.Error(ex.Message.ToString());
            }

        }
        
        /// <summary>
        /// Example: autoconfig off and LRW on gives output disabled, input enabled and the address
        /// panel visible; autoconfig on disables both and hides the panel.
        /// </summary>
        private void updateAutoconfig()
        {
            _OutAdress.Enabled = !bAutoconfig & !_ckbUseLRW.Checked;
            _InAdress.Enabled = !bAutoconfig;
            _panelAddresses.Visible = !bAutoconfig;
        }


        /// <summary>
        /// Toggles bit 0 of the autoconfig parameter and keeps the other bits: "6" becomes "7" when
        /// checked, and "7" becomes "6" when unchecked. bAutoconfig follows only if the parameter
        /// exists.
        /// </summary>
        private void _checkAutoconfig_CheckedChanged(object sender, EventArgs e)
        {
            
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null)
            {
                IParameter par = con.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG);
                if (par != null)
                {
                    int iVal;
                    Int32.TryParse(par.Value, out iVal);

                    if (_checkAutoconfig.Checked)
                    {
                        con.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG).Value = (iVal | 1).ToString();
                        this.bAutoconfig = true;
                    }
                    else
                    {
                        con.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG).Value = (iVal & ~1).ToString();
                        this.bAutoconfig = false;
                    }
                }
            }

            updateAutoconfig();
            // Switching autoconfig off recalculates the manual configuration from the connector's
            // device object immediately.
            if (!bAutoconfig)
            {
                IDeviceObject obj = con.GetDeviceObject();
                ETCHelper.CalcManualConfig(obj.MetaObject, true);
            }

            // Every open editor whose object is a slave-type device is reloaded; the master's own
            // editor is skipped. Editors whose object is not a device throw on the cast, and that
            // is ignored.
            IEditor[] eds = SystemInstances.Engine.EditorManager.GetEditors();
            Guid maDeviceObjGuid = ConnectorEditorFrame.GetAssociatedDeviceObject(false).MetaObject.ObjectGuid;

            foreach (IEditor ed in eds)
            {
                if (ed.ObjectGuid != maDeviceObjGuid)
                {
                    try
                    {
                        IMetaObject childMo = ed.GetObjectToRead();
                        IDeviceObject devObj = (IDeviceObject)childMo.Object;
                        if (devObj.DeviceIdentification.Type == ETCConstants.SLAVE_TYPE)
                        {
                            ed.Reload();
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            // Returns focus to the frame after the other editors reloaded.
            ConnectorEditorFrame.Control.Select();
        }


        /// <summary>
        /// Stores the cycle time as a whole number, since the cast to UInt32 drops any fraction.
        /// The change flag is set before the cast, so the propagation on Save runs even if storing
        /// fails.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            UInt32 lCycleTime = 0;

            try                         
            {
                _bCycleTimeChange = true;
                lCycleTime = (UInt32)this.numericUpDown1.Value;

                errorProvider1.SetError(this.numericUpDown1, null);

                IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

                if (con != null)
                {
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_CYCLETIME).Value = lCycleTime.ToString();
                }
            
            }
            catch(Exception)
            {   
            
                errorProvider1.SetError(this.numericUpDown1, "This is not a valid master cycle time");
            }

        }
             
        
        /// <summary>
        /// Runs only for a commit. Cycle time propagation to the slaves comes first; the manual
        /// configuration is then recalculated only if addresses changed and autoconfig is off.
        /// </summary>
        public void Save(bool bCommit)
        {
            if (bCommit)
            {
                UpdateSlaveData();

                if (_bAddressChange && !bAutoconfig)
                {
                    _bAddressChange = false;
                    // Die Adressen wurden geändert => Slaveadressen auch ändern.
                    _3S.CoDeSys.DeviceObject.IDeviceObject deviceObject = this.ConnectorEditorFrame.GetAssociatedDeviceObject(false);
                    ETCHelper.CalcManualConfig(deviceObject.MetaObject, true);
                }
            }
        }

        /// <summary>
        /// Derives one slave's timing parameters from the master cycle time. A factor is text like
        /// "x 2", which multiplies, or any other prefix such as "/ 4", which divides. With a master
        /// time of 1000, SYNC0 factor "x 2" gives 2000, and SYNC1 factor "/ 4" then gives 500.
        /// Apostrophes are stripped first, and a missing factor parameter counts as "x 1".
        /// </summary>
        private void UpdateSlaveData(IConnector con, int iMasterCycleTime)
        {
            IParameter param = null;

            Int32 iNumSdo = 0; //Anzahl der SDO
            Int32 iNumIdn = 0; //Anzahl der IDN

            IConverterFromIEC helper = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            if (con == null)
                return;

            // sync0/1 update
            int iSyncTime = 0;
            // Both stay 0 when the matching cycle time parameter is absent, so later values
            // derived from them come out 0.
            int iSyncTime2 = 0;
            string result = string.Empty;

            if (con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC0CYCLETIME))
            {
                result = iMasterCycleTime.ToString();
                string temp = string.Empty;

                if (con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC0CYCLEFACTOR)) //  Required because the Parameter could have been erased by a script
                {
                    temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC0CYCLEFACTOR).Value.Replace("'", "");
                }
                else
                {
                    temp = "x 1";
                }

                if (temp != "")
                {
                    char[] delimiter = new char[] { ' ' };
                    string[] infos = null;

                    infos = temp.Split(delimiter, 2);

                    if (infos != null)
                    {
                        int iVal = 0;

                        // A non-numeric count parses as 0: multiplying then gives 0, while
                        // dividing by 0 is skipped and the undivided base value is kept.
                        Int32.TryParse(infos[1], out iVal);
                        if (infos[0] == "x")
                        {
                            int iCyclTime = iMasterCycleTime * iVal;
                            result = iCyclTime.ToString();
                        }
                        else if (iVal != 0)
                        {
                            int iCyclTime = iMasterCycleTime / iVal;
                            result = iCyclTime.ToString();
                        }
                    }

                    // The stored SYNC0 time is parsed back so SYNC1 and the SYNC0 shift are
                    // derived from it.
                    Int32.TryParse(result, out iSyncTime);
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC0CYCLETIME).Value = result;
                }
            }

            if (con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC1CYCLETIME))
            {
                // SYNC1 is derived from the SYNC0 cycle time, not from the master cycle time.
                result = iSyncTime.ToString();
                string temp = string.Empty;

                if (con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC1CYCLEFACTOR)) //  Required because the Parameter could have been erased by a script
                {
                    temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC1CYCLEFACTOR).Value.Replace("'", "");
                }
                else
                {
                    temp = "x 1";
                }

                if (temp != "")
                {
                    char[] delimiter = new char[] { ' ' };
                    string[] infos = null;

                    infos = temp.Split(delimiter, 2);

                    if (infos != null)
                    {
                        int iVal = 0;

                        Int32.TryParse(infos[1], out iVal);
                        if (infos[0] == "x")
                        {
                            int iCyclTime = iSyncTime * iVal;
                            result = iCyclTime.ToString();
                        }
                        else if (iVal != 0)
                        {
                            int iCyclTime = iSyncTime / iVal;
                            result = iCyclTime.ToString();
                        }
                    }

                    Int32.TryParse(result, out iSyncTime2);
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC1CYCLETIME).Value = result;
                }
            }

            // sync0/1 shifttime update
            if (con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC0SHIFTTIME) && con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC0SHIFTFACTOR))
            {
                string temp = string.Empty;
                // The result starts empty here, so a divisor of 0 stores an empty string instead
                // of a base value.
                result = string.Empty;

                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC0SHIFTFACTOR).Value.Replace("'", "");
                if (temp != "")
                {
                    char[] delimiter = new char[] { ' ' };
                    string[] infos = null;

                    infos = temp.Split(delimiter, 2);

                    if (infos != null)
                    {
                        int iVal = 0;

                        Int32.TryParse(infos[1], out iVal);
                        if (infos[0] == "x")
                        {
                            // The SYNC0 shift scales the SYNC0 cycle time: 2000 with factor "/ 10"
                            // gives 200.
                            int iCyclTime = iSyncTime * iVal;
                            result = iCyclTime.ToString();
                        }
                        else if (iVal != 0)
                        {
                            int iCyclTime = iSyncTime / iVal;
                            result = iCyclTime.ToString();
                        }
                    }

                    con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC0SHIFTTIME).Value = result;
                }
            }

            if (con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC1SHIFTTIME) && con.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC1SHIFTFACTOR))
            {
                string temp = string.Empty;
                result = string.Empty;

                temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC1SHIFTFACTOR).Value.Replace("'", "");
                if (temp != "")
                {
                    char[] delimiter = new char[] { ' ' };
                    string[] infos = null;

                    infos = temp.Split(delimiter, 2);

                    if (infos != null)
                    {
                        int iVal = 0;

                        Int32.TryParse(infos[1], out iVal);
                        if (infos[0] == "x")
                        {
                            // The SYNC1 shift scales the SYNC1 cycle time computed above.
                            int iCyclTime = iSyncTime2 * iVal;
                            result = iCyclTime.ToString();
                        }
                        else if (iVal != 0)
                        {
                            int iCyclTime = iSyncTime2 / iVal;
                            result = iCyclTime.ToString();
                        }
                    }

                    con.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC1SHIFTTIME).Value = result;
                }
            }

            // CANOPEN SDO Update
            if (con.HostParameterSet.Contains(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS))
            {
                // Number of SDO entries; they sit at consecutive parameter IDs from
                // ETC_SDO_START_ADDRESS.
                string temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS).Value;

                if (temp != null && temp != "")
                {
                    Int32.TryParse(temp, out iNumSdo);
                }
            }

            IParameter paramTimeValue = null;
            for (int i = 0; i < iNumSdo; i++)
            {
                long paramID = ETCConstants.ETC_SDO_START_ADDRESS + i;

                param = con.HostParameterSet.GetParameter(paramID);

                try
                {
                    if (param != null)
                    {
                        ////Initialize the variables
                        UInt32 index = 0x0;
                        UInt16 subIndex = 0x0;
                        String stValue = "";

                        // retrieve the SDO index
                        stValue = param.SubElements[ETCConstants.CAN_PARAMETER_SDO_INDEX].Value;
                        if (stValue != null && stValue != "")
                        {
                            ConvertHelper.ConvertToUInt32(helper, stValue, out index);
                        }

                        // retrieve the SDO subIndex
                        stValue = param.SubElements[ETCConstants.CAN_PARAMETER_SDO_SUBINDEX].Value;
                        if (stValue != null && stValue != "")
                        {
                            ConvertHelper.ConvertToUInt16(helper, stValue, out subIndex);
                        }

                        // Entry 0x60C2:01 is remembered so that a later 0x60C2:02 can set its
                        // value; entry 1 must come before entry 2 in the SDO list, otherwise
                        // nothing is changed.
                        if (index == 0x60C2 && subIndex == 0x01)
                        {
                            paramTimeValue = param;
                        }

                        if (index == 0x60C2 && subIndex == 0x02 && paramTimeValue != null)
                        {
                            // The match is a string comparison on the stored value, so only the
                            // exact text "253" triggers the update. Example: a master cycle of
                            // 4000 stores 4.
                            if (param.SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value == "253")
                            {
                                int iProd = iMasterCycleTime / 1000; // Microseconds -> Milliseconds
                                paramTimeValue.SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value = iProd.ToString();
                            }
                            else
                                continue;
                        }
                    }


                }
                catch { }
            }

            // Number of SERCOS IDN entries, stored at consecutive parameter IDs from
            // ETC_IDN_START_ADDRESS.
            if (con.HostParameterSet.Contains(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS))
            {
                string temp = con.HostParameterSet.GetParameter(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS).Value;

                if (!string.IsNullOrEmpty(temp))
                {
                    Int32.TryParse(temp, out iNumIdn);
                }
            }

            #region SERCOS
            for (int i = 0; i < iNumIdn; i++)
            {
                long paramID = ETCConstants.ETC_IDN_START_ADDRESS + i;
                param = con.HostParameterSet.GetParameter(paramID);

                try
                {
                    if (param != null)
                    {
                        ////Initialize the variables                        
                        UInt32 index = 0x0;                        
                        String stValue = "";

                        // retrieve the IDN
                        stValue = param.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_IDN].Value;
                        if (!string.IsNullOrEmpty(stValue))
                        {
                            ConvertHelper.ConvertToUInt32(helper, stValue, out index);
                            // Only IDNs 1 and 2 receive the master cycle time as their value;
                            // others keep theirs.
                            if (index == 1 || index == 2)
                            {                                
                                param.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_VALUE].Value = iMasterCycleTime.ToString();
                            }                            
                        }                                                                       
                    }
                }
                catch { }
            }

            #endregion
        }


        /// <summary>
        /// Updates one slave's first connector from the spinner's cycle time. If an editor for the
        /// slave is open, the object is changed through that editor and saved by it, so the editor
        /// stays consistent. Otherwise the object is fetched for modification and written back
        /// through the object manager.
        /// </summary>
        private void UpdateOneSlave(Guid guidSlave, int nProjectHandle)
        {
            bool bOpened = false;
            IEditor editor = null;

            IEditor[] eds = SystemInstances.Engine.EditorManager.GetEditors();
            foreach (IEditor ed in eds)
            {
                if (ed.ObjectGuid == guidSlave)
                {
                    bOpened = true;
                    editor = ed;
                }
            }

            if (!bOpened)
            {
                IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, guidSlave);
                if (mo != null)
                {
                    _3S.CoDeSys.DeviceObject.IDeviceObject slaveObject = (_3S.CoDeSys.DeviceObject.IDeviceObject)mo.Object;
                    UpdateSlaveData(slaveObject.Connectors[0], (int)this.numericUpDown1.Value);
                    SystemInstances.ObjectMgr.SetObject(mo, true);
                }
            }
            else if (editor != null)
            {
                IMetaObject mo = editor.GetObjectToModify();
                if (mo != null)
                {
                    _3S.CoDeSys.DeviceObject.IDeviceObject slaveObject = (_3S.CoDeSys.DeviceObject.IDeviceObject)mo.Object;
                    UpdateSlaveData(slaveObject.Connectors[0], (int)numericUpDown1.Value);
                    editor.Save(true);
                }
            }
        }


        /// <summary>
        /// Runs only after a cycle time change, and clears the flag first. Each direct sub-object
        /// of the master is updated after its own sub-objects, then the task configuration is
        /// checked against the new cycle time string.
        /// </summary>
        private void UpdateSlaveData()
        {
            if (_bCycleTimeChange)
            {
                _bCycleTimeChange = false;

                int nProjectHandle = -1;
                Guid mObjectGuid = Guid.Empty;

                mObjectGuid = this.ConnectorEditorFrame.GetAssociatedDeviceObject(false).MetaObject.ObjectGuid;
                nProjectHandle = this.ConnectorEditorFrame.GetAssociatedDeviceObject(false).MetaObject.ProjectHandle;

                IMetaObject childMo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, mObjectGuid);
                if (childMo != null)
                {                    
                    foreach (Guid guid in childMo.SubObjectGuids)
                    {
                        IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guid);

                        if (mo.SubObjectGuids.Length > 0)
                        {
                            foreach (Guid guidMotion in mo.SubObjectGuids)
                            {
                                //Update motion tasks
                                UpdateOneSlave(guidMotion, nProjectHandle);                                
                            }
                        }
                        
                        //Update all slaves
                        UpdateOneSlave(guid, nProjectHandle);
                    }
                    
                    
                }
                //Update Task Configuration
                ETCGlobalVariable variables = new ETCGlobalVariable();
                variables.CheckTaskconfig(false, numericUpDown1.Value.ToString());               
            }
        }


        /// <summary>
        /// Carries out the reload deferred by _ehParameterChanged; the flag is cleared after Reload
        /// returns.
        /// </summary>
        private void EthercatMasterEditorPage_Paint(object sender, PaintEventArgs e)
        {
            if (_bReload)
            {
                Reload();
                _bReload = false;
            }
        }

        /// <summary>
        /// Disables the output address while LRW is on and stores "True" or "False", which Reload
        /// reads back with Boolean.TryParse. The address flag is set so Save recalculates the
        /// configuration.
        /// </summary>
        private void _ckbUseLRW_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;
            
            _OutAdress.Enabled = !_ckbUseLRW.Checked;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null && con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_USELRW))
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_USELRW).Value = _ckbUseLRW.Checked.ToString();
            }

            _bAddressChange = true;
        }



        #region IEditorPage Member

        public string PageIdentifier
        {
            // Fixed key that identifies this page to the editor framework.
            get { return "EthercatMasterEditorPage"; }
        }

        #endregion

        /// <summary>
        /// Stores the name wrapped in apostrophes as an IEC string: typing Local stores 'Local'.
        /// Reload strips the apostrophes again for display.
        /// </summary>
        private void _tbNetworkName_TextChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null && con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_NETWORKNAME))
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_NETWORKNAME).Value = "'" + _tbNetworkName.Text + "'";
            }
        }

        /// <summary>
        /// The enabled state of the fields is updated even during Reload, which sets the radio
        /// buttons from the stored choice; the parameter is written only outside Reload.
        /// </summary>
        private void _rbSelectByName_CheckedChanged(object sender, EventArgs e)
        {
            if (_rbSelectByName.Checked)
            {
                _rbSelectByMac.Checked = false;
                this._tbNetworkName.Enabled = true;
                this._DeviceSource.Enabled = false;

                if (_bReloadActive)
                    return;

                IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

                if (con != null && con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME))
                {
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME).Value = bool.TrueString;
                }
            }
        }

        /// <summary>
        /// Mirror of the name handler: it enables the source MAC field, disables the name and
        /// stores "False".
        /// </summary>
        private void _rbSelectByMac_CheckedChanged(object sender, EventArgs e)
        {
            if (_rbSelectByMac.Checked)
            {
                _rbSelectByName.Checked = false;
                this._tbNetworkName.Enabled = false;                
                this._DeviceSource.Enabled = true;

                if (_bReloadActive)
                    return;

                IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

                if (con != null && con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME))
                {
                    con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME).Value = bool.FalseString;
                }
            }
        }

        /// <summary>
        /// Writes "True" or "False" only when the parameter exists; Reload disables the box
        /// otherwise.
        /// </summary>
        private void _ckbTaskMessage_CheckedChanged(object sender, EventArgs e)
        {            
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null && con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_ENABLETASKMESSAGE))
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_ENABLETASKMESSAGE).Value = _ckbTaskMessage.Checked.ToString();
            }
        }

        /// <summary>
        /// Same pattern as the task message option, for the slave auto-restart parameter.
        /// </summary>
        private void _ckbAutoRestart_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive)
                return;

            IConnector con = _ParentFrame.GetConnector(ConnectorId, true);

            if (con != null && con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_SLAVEAUTORESTART))
            {
                con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_SLAVEAUTORESTART).Value = _ckbAutoRestart.Checked.ToString();
            }       
        }
    }

}
