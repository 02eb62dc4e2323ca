/*
 * Edits the boot-up settings of a CAN slave node by mapping checkboxes and two numeric boxes onto
 * three host parameters of a connector. Parameter 11611 holds the active flag, 11610 is a bit
 * field with one bit per boot-up step, and 0x1000000 packs two 16-bit numbers. Reload reads these
 * parameters into the controls. The CheckedChanged, Click and Leave handlers write each change
 * straight back to its parameter, so Save has no work to do. Two flags keep the directions apart:
 * bIsLoading stops handlers from writing while Reload sets controls, and bAllowReload stops
 * Param_Changed from reloading while a handler writes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using DRAVEVIO.AC500.DeviceEditor_Couplers.Properties;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    ///<summary>
    ///Node configuration
    ///</summary>
    public partial class CANSlave_Control : UserControl, IEditorPage, IConnectorEditor, IBaseDeviceEditor, IEditorPageAppearance
    {
        private IDeviceObject _deviceObject;
        private IConnector _connector;
        /// <summary>
        /// Cleared by each write handler for the duration of its parameter write and set again
        /// afterwards, even when the write throws, because the catch swallows the exception; while
        /// it is false, Param_Changed ignores change notifications.
        /// </summary>
        private bool bAllowReload = true;
        /// <summary>
        /// True while Reload assigns control values; each handler returns at once when it is set,
        /// so programmatic Checked changes are not taken for user edits and the XOR in the boot-up
        /// handlers does not flip a bit that already matches its checkbox.
        /// </summary>
        private bool bIsLoading = false;

        public CANSlave_Control(IDeviceObject deviceObject, IConnector connector)
        {
            _deviceObject = deviceObject;
            _connector = connector;
            // InitializeComponent creates the controls and the tool tip component, so it has to
            // run before InitializeTexts attaches tips to them.
            InitializeComponent();
            InitializeTexts();
        }

        /// <summary>
        /// Initialize dynamic texts
        /// </summary>
        private void InitializeTexts()
        {
            // tool tips
            this.toolTips.SetToolTip(
              this.lblNodeReset,
              Resources.Tooltip_NodeReset);
            // Each boot-up step gets the same resource string on both its label and its checkbox,
            // since a click on the label also toggles the checkbox.
            this.toolTips.SetToolTip(
              this.chkNodeReset,
              Resources.Tooltip_NodeReset);

            this.toolTips.SetToolTip(
              this.lblCheckNode,
              Resources.Tooltip_CheckNode);
            this.toolTips.SetToolTip(
              this.chkCheckNode,
              Resources.Tooltip_CheckNode);


            this.toolTips.SetToolTip(
              this.lblConfigGuard,
              Resources.Tooltip_ConfigGuard);
            this.toolTips.SetToolTip(
              this.chkConfigGuard,
              Resources.Tooltip_ConfigGuard);


            this.toolTips.SetToolTip(
              this.lblConfigSyncCobID,
              Resources.Tooltip_ConfigSync);
            this.toolTips.SetToolTip(
              this.chkConfigSyncCobID,
              Resources.Tooltip_ConfigSync);

            this.toolTips.SetToolTip(
              this.lblConfigEmcyCobID,
              Resources.Tooltip_ConfigEmcy);
            this.toolTips.SetToolTip(
              this.chkConfigEmcyCobID,
              Resources.Tooltip_ConfigEmcy);

            this.toolTips.SetToolTip(
              this.lblConfigDownload,
              Resources.Tooltip_ConfigDownload);
            this.toolTips.SetToolTip(
              this.chkConfigDownload,
              Resources.Tooltip_ConfigDownload);

            this.toolTips.SetToolTip(
              this.lblStartNode,
              Resources.Tooltip_StartNode);
            this.toolTips.SetToolTip(
              this.chkStartNode,
              Resources.Tooltip_StartNode);


            this.toolTips.SetToolTip(
              this.lblInitiatePDO,
              Resources.Tooltip_InitiatePDO);
            this.toolTips.SetToolTip(
              this.chkInitiatePDO,
              Resources.Tooltip_InitiatePDO);
        }


        #region ICoDeSysCustomPage
        public bool HideGenericEditor
        {
            // Always false; the page never asks the host to hide its generic editor.
            get { return false; }
        }

        public IEditorPage[] Pages
        {
            get 
            {
                // A new one-element array is built on each read, holding only this control as its
                // page.
                IEditorPage[] PageArr = new IEditorPage[1];
                PageArr[0] = this;
                return PageArr;
            }
        }

        /// <summary>
        /// Shows the state of one boot-up step: an enabled step turns its colour strip LimeGreen
        /// and hides its ExcludeBootUpNode overlay, while a disabled step returns to
        /// InactiveCaption, the designer's initial colour, and shows the overlay. Reload and the
        /// checkbox handlers both call it so the display follows the checkbox.
        /// </summary>
        private void SetNodeProperties(Label label, ExcludeBootUpNode excludeCtrl, bool bChecked)
        {
            if (bChecked)
            {
                label.BackColor = Color.LimeGreen;
                excludeCtrl.Visible = false;
            }
            else
            {
                label.BackColor = SystemColors.InactiveCaption;
                excludeCtrl.Visible = true;
            }
        }

        /// <summary>
        /// Copies the connector's host parameters into the controls and runs again on every
        /// ParameterChanged via Param_Changed. The boot-up and profile parts run only when
        /// parameter 11610 exists, and a missing parameter leaves its controls as they were.
        /// </summary>
        public void Reload()
        {
            IConnector connector = ConnectorEditorFrame.GetConnector(this.ConnectorId, false);
            IParameterSet parameterSet = connector.HostParameterSet;

            IParameter param = null;

            // Set before any Checked assignment so the CheckedChanged handlers fired below return
            // without writing back.
            bIsLoading = true;

            // With no host parameter set the method stops here and no control is touched.
            if (parameterSet == null) return;

            param = parameterSet.GetParameter(11611);       // node active
            if (param != null)
            {
                // Only the exact text "0" means inactive; any other text, such as "1" or "2",
                // checks the box.
                if (param.Value == "0")
                {
                    chkNodeActive.Checked = false;
                }
                else
                {
                    chkNodeActive.Checked = true;
                }
            }
            param = parameterSet.GetParameter(11610);       // bootUp configuration
            if (param != null)
            {
                // Convert.ToUInt16 reads decimal text from 0 to 65535; only the low eight bits are
                // inspected below.
                UInt16 bootUpCfg = Convert.ToUInt16(param.Value);

                // Bits are inverted relative to the checkboxes: a set bit unchecks its step and a
                // clear bit checks it. Example: 0x05 (bits 0x1 and 0x4) unchecks chkNodeReset and
                // chkConfigGuard and checks the other six.
                if ((bootUpCfg & 0x1) == 0x1) chkNodeReset.Checked = false; else chkNodeReset.Checked = true;
                // Called directly because the CheckedChanged handlers return early while
                // bIsLoading is set, and CheckedChanged does not fire at all when the value is
                // unchanged, so the colours would not follow otherwise.
                SetNodeProperties(lblNodeResetColor, excludeNodeReset, chkNodeReset.Checked);
                if ((bootUpCfg & 0x2) == 0x2) chkCheckNode.Checked = false; else chkCheckNode.Checked = true; 
                SetNodeProperties(lblCheckNodeColor, excludeCheckNode, chkCheckNode.Checked);
                if ((bootUpCfg & 0x4) == 0x4) chkConfigGuard.Checked = false; else chkConfigGuard.Checked = true; 
                SetNodeProperties(lblConfigGuardColor, excludeConfigGuard, chkConfigGuard.Checked);
                if ((bootUpCfg & 0x8) == 0x8) chkConfigSyncCobID.Checked = false; else chkConfigSyncCobID.Checked = true;
                SetNodeProperties(lblConfigSyncCobIDColor, excludeConfigSyncCobID, chkConfigSyncCobID.Checked);
                if ((bootUpCfg & 0x10) == 0x10) chkConfigEmcyCobID.Checked = false; else chkConfigEmcyCobID.Checked = true; 
                SetNodeProperties(lblConfigEmcyCobIDColor, excludeConfigEmcyCobID, chkConfigEmcyCobID.Checked);
                if ((bootUpCfg & 0x20) == 0x20) chkConfigDownload.Checked = false; else chkConfigDownload.Checked = true; 
                SetNodeProperties(lblConfigDownloadColor, excludeConfigDownload, chkConfigDownload.Checked);
                if ((bootUpCfg & 0x40) == 0x40) chkStartNode.Checked = false; else chkStartNode.Checked = true; 
                SetNodeProperties(lblStartNodeColor, excludeStartNode, chkStartNode.Checked);
                if ((bootUpCfg & 0x80) == 0x80) chkInitiatePDO.Checked = false; else chkInitiatePDO.Checked = true; 
                SetNodeProperties(lblInitiatePDOColor, excludeInitiatePDO, chkInitiatePDO.Checked);

                // Profile and type are editable only while chkCheckNode is checked, that is while
                // bit 0x2 is clear.
                txtProfile.Enabled = chkCheckNode.Checked;
                txtType.Enabled = chkCheckNode.Checked;

                // profile number & device type
                param = parameterSet.GetParameter(0x1000000);
                if (param != null)
                {
                    UInt32 value = 0;
                    // If the text does not parse, TryParse leaves value at 0, so both boxes show
                    // 0.
                    UInt32.TryParse(param.Value, out value);
                    UInt32 upperWord = 0;
                    UInt32 lowerWord = 0;

                    // The low 16 bits go to the profile box and the high 16 bits to the type box.
                    // Example: 197009 (0x00030191) gives profile 401 and type 3.
                    lowerWord = value & 0xFFFF;
                    txtProfile.Text = lowerWord.ToString();

                    upperWord = (value & 0xFFFF0000) >> 16;
                    txtType.Text = upperWord.ToString();

                }
            }
            // Cleared only after every control has been set, which re-enables the user-edit
            // handlers.
            bIsLoading = false;
        }

        /// <summary>
        /// Nothing is written here; each handler writes its parameter as soon as its control
        /// changes.
        /// </summary>
        public void Save(bool bCommit)
        {
        }
        public Control Control
        {
            get { return this; }
        }
        public System.Drawing.Icon Icon
        {
            get { return null; }
        }
        public string PageName
        {
            // Page title is read from the localized resources.
            get { return Resources.PageName_CANSlave; }
        }

        private IConnectorEditorFrame _connectorFrame;
        /// <summary>
        /// Setting the frame moves the ParameterChanged subscription: the old frame's handler is
        /// removed first, so assigning the same frame twice still leaves one subscription.
        /// Assigning null only detaches the handler; the old frame stays stored and GetConnector
        /// calls still go to it.
        /// </summary>
        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get
            {
                return _connectorFrame;
            }
            set
            {
                if (_connectorFrame != null)
                {
                    _connectorFrame.ParameterChanged -= Param_Changed;
                }

                if (value == null)
                    return;
                _connectorFrame = value;

                _connectorFrame.ParameterChanged += Param_Changed;
            }
        }

        private int _iConnectorId;
        /// <summary>
        /// Selects which connector GetConnector returns for Reload and for every handler.
        /// </summary>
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
        #endregion

        #region IConnectorEditor
        public HideParameterDelegate GetParameterFilter()
        {
            // Returns null rather than a delegate, so this page supplies no parameter filter.
            return null;
        }
        #endregion

        private void Param_Changed(object sender, ParameterChangedEventArgs e)
        {
            // Refreshes the page on each frame notification unless one of this page's handlers is
            // in the middle of its own write.
            if (bAllowReload)
               Reload();
        }

        #region IEditorPage Members

        public string PageIdentifier
        {
            // Constant key returned for every instance of this page.
            get { return "DRAVEVIO_CANSlave_ConfigPage"; }
        }

        #endregion

        #region ConfigPage events
        /// <summary>
        /// Toggles bit 0x1 of parameter 11610 with XOR instead of deriving it from Checked, so it
        /// relies on the bit being the inverse of the checkbox, as Reload leaves it. Example:
        /// stored 5 and the user checks chkNodeReset gives 5 ^ 1 = 4. Any exception is swallowed
        /// and bAllowReload is restored afterwards.
        /// </summary>
        private void chkNodeReset_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                // Cleared before the write so a ParameterChanged raised by it does not run Reload
                // in the middle of this handler.
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);       // bootUp configuration
                if (param != null)
                {
                    try
                    {
                        // Convert.ToInt32 throws on non-numeric text; the catch then discards the
                        // edit, and the colour strip is not updated.
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x1;       
                        param.Value = iValue.ToString();

                        // After the toggle the checkbox again matches the inverted bit, so the
                        // colours follow Checked.
                        SetNodeProperties(lblNodeResetColor, excludeNodeReset, chkNodeReset.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Same XOR pattern on bit 0x2; this step also decides whether the profile and type boxes
        /// accept input, matching what Reload sets.
        /// </summary>
        private void chkCheckNode_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);       // bootUp configuration
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x2;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblCheckNodeColor, excludeCheckNode, chkCheckNode.Checked);

                        txtProfile.Enabled = chkCheckNode.Checked;
                        txtType.Enabled = chkCheckNode.Checked;
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Bit 0x4 of parameter 11610, with the same guard, toggle and error handling as
        /// chkNodeReset_CheckedChanged.
        /// </summary>
        private void chkConfigGuard_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);      
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x4;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblConfigGuardColor, excludeConfigGuard, chkConfigGuard.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Bit 0x8 of parameter 11610, handled the same way.
        /// </summary>
        private void chkConfigSyncCobID_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);      
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x8;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblConfigSyncCobIDColor, excludeConfigSyncCobID, chkConfigSyncCobID.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Bit 0x10 of parameter 11610, handled the same way.
        /// </summary>
        private void chkConfigEmcyCobID_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);      
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x10;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblConfigEmcyCobIDColor, excludeConfigEmcyCobID, chkConfigEmcyCobID.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Bit 0x20 of parameter 11610, handled the same way.
        /// </summary>
        private void chkConfigDownload_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);      
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x20;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblConfigDownloadColor, excludeConfigDownload, chkConfigDownload.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Bit 0x40 of parameter 11610, handled the same way.
        /// </summary>
        private void chkStartNode_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610);      
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x40;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblStartNodeColor, excludeStartNode, chkStartNode.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Bit 0x80, the highest of the eight bits Reload reads from parameter 11610, handled the
        /// same way.
        /// </summary>
        private void chkInitiatePDO_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11610); 
                if (param != null)
                {
                    try
                    {
                        int iValue = Convert.ToInt32(param.Value);
                        iValue = iValue ^ 0x80;
                        param.Value = iValue.ToString();

                        SetNodeProperties(lblInitiatePDOColor, excludeInitiatePDO, chkInitiatePDO.Checked);
                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Flipping Checked raises CheckedChanged, so a label click runs the same write path as a
        /// click on the checkbox itself.
        /// </summary>
        private void lblNodeReset_Click(object sender, EventArgs e)
        {
            chkNodeReset.Checked = !chkNodeReset.Checked;
        }

        private void lblCheckNode_Click(object sender, EventArgs e)
        {
            chkCheckNode.Checked = !chkCheckNode.Checked;
        }

        private void lblConfigGuard_Click(object sender, EventArgs e)
        {
            chkConfigGuard.Checked = !chkConfigGuard.Checked;
        }

        private void lblConfigSyncCobID_Click(object sender, EventArgs e)
        {
            chkConfigSyncCobID.Checked = !chkConfigSyncCobID.Checked;
        }

        private void lblConfigEmcyCobID_Click(object sender, EventArgs e)
        {
            chkConfigEmcyCobID.Checked = !chkConfigEmcyCobID.Checked;
        }

        private void lblConfigDownload_Click(object sender, EventArgs e)
        {
            chkConfigDownload.Checked = !chkConfigDownload.Checked;
        }

        private void lblStartNode_Click(object sender, EventArgs e)
        {
            chkStartNode.Checked = !chkStartNode.Checked;
        }

        private void lblInitiatePDO_Click(object sender, EventArgs e)
        {
            chkInitiatePDO.Checked = !chkInitiatePDO.Checked;
        }

        /// <summary>
        /// Writes "1" or "0" straight from Checked, so the stored value does not depend on what was
        /// there before; Reload treats every value other than "0" as active.
        /// </summary>
        private void chkNodeActive_CheckedChanged(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(11611);     
                if (param != null)
                {
                    try
                    {
                        if (chkNodeActive.Checked)
                            param.Value = "1";
                        else
                            param.Value = "0";

                    }
                    catch
                    {
                    }
                }
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Replaces only the low 16 bits of parameter 0x1000000 with the profile number and keeps
        /// the type in the high 16 bits. Example: stored 197009 (type 3, profile 401) and the box
        /// holds 402, so 196608 + 402 = 197010 is written.
        /// </summary>
        private void txtProfile_Leave(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                // Any exception thrown below, including one caused by a missing parameter, leaves
                // the parameter unchanged and is discarded by the catch.
                IParameter param = connector.HostParameterSet.GetParameter(0x1000000);  
                try
                {
                    // get value
                    UInt32 value = 0;
                    // A stored value that fails to parse is taken as 0, so the type half is
                    // written back as 0.
                    UInt32.TryParse(param.Value, out value);
                    UInt32 newValue = 0;
                    // update new value
                    UInt32.TryParse(txtProfile.Text, out newValue);
                    UInt32 lowerWord = 0;
                    UInt32 upperWord = 0xFFFF;
                    // check range
                    if (newValue < lowerWord)
                        txtProfile.Text = lowerWord.ToString();
                    // Text above 65535 is clamped to 65535 in the box and parsed again. Text
                    // beyond the UInt32 range fails TryParse and becomes 0, skips the clamp, and 0
                    // is written while the box keeps its text.
                    if (newValue > upperWord)
                        txtProfile.Text = upperWord.ToString();
                    // get corrected value
                    UInt32.TryParse(txtProfile.Text, out newValue);
                    // set value
                    param.Value = (((value & 0xFFFF0000)) + newValue).ToString();
                        
                }
                catch
                {
                }
                // Restored after the try so later notifications reload the page again, whether or
                // not the write succeeded.
                bAllowReload = true;
            }
        }

        /// <summary>
        /// Mirror of txtProfile_Leave for the high half: keeps the low 16 bits and shifts the
        /// clamped type number left by 16. Example: stored 197009 (profile 401) and type 5 give 401
        /// + 327680 = 328081.
        /// </summary>
        private void txtType_Leave(object sender, EventArgs e)
        {
            if (bIsLoading) return;

            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                bAllowReload = false;
                IParameter param = connector.HostParameterSet.GetParameter(0x1000000);
                try
                {
                    // get value
                    UInt32 value = 0;
                    UInt32.TryParse(param.Value, out value);
                    UInt32 newValue = 0;
                    // update new value
                    UInt32.TryParse(txtType.Text, out newValue);
                    UInt32 lowerWord = 0;
                    UInt32 upperWord = 0xFFFF;
                    // check range
                    if (newValue < lowerWord)
                        txtType.Text = lowerWord.ToString();
                    // The clamp keeps newValue at most 0xFFFF, so newValue << 16 stays within
                    // UInt32 and adding the low half cannot carry past the top bit.
                    if (newValue > upperWord)
                        txtType.Text = upperWord.ToString();
                    // get corrected value
                    UInt32.TryParse(txtType.Text, out newValue);
                    // set value
                    param.Value = ((value & 0xFFFF) + (newValue << 16)).ToString();
                }
                catch
                {
                }
                // Restored whether or not the write succeeded, so later notifications refresh the
                // page again.
                bAllowReload = true;
            }
        }
        #endregion
    }
}
