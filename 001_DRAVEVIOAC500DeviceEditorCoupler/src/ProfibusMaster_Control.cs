/*
 * Editor page for the PROFIBUS bus parameter 0x50000 in the connector's host parameter set. Reload
 * copies the baud rate, five editable sub-elements, TTR and slot time into the controls while
 * bIsLoading is set. Each control's change handler sends its value through WriteSubElement at
 * once, which clears bAllowReload during the write so Param_Changed skips reloading meanwhile.
 * ConnectorEditorFrame must be assigned before Reload or any write, since both call GetConnector
 * on it.
 */
using System;
using System.Windows.Forms;

using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using DRAVEVIO.AC500.DeviceEditor_Couplers.Properties;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    /// <summary>
    /// Single editor page for the PROFIBUS master connector: the bus parameters of parameter
    /// 0x50000. Every control writes its sub-element as soon as it changes; TTR and slot time are
    /// computed by the coupler service and only shown.
    /// </summary>
    public class ProfibusMaster_Control : UserControl, IEditorPage, IConnectorEditor
    {
        #region defines

        /// <summary>
        /// Looked up by both Reload and WriteSubElement in the host parameter set.
        /// </summary>
        private const long PB_BUS_PARAMETER = 0x50000;
        /// <summary>
        /// Sub-elements of the bus parameter, as DeviceEditorCouplers.SetTTR reads them.
        /// </summary>
        private const int SUB_BAUDRATE = 2;
        /// <summary>
        /// TTR and slot time are only read into labels, never written.
        /// </summary>
        private const int SUB_TTR = 8;
        private const int SUB_SLOTTIME = 15;
        /// <summary>
        /// Parallel to EditableNames and updownValues: index i pairs a label, a sub-element number
        /// and a box, and the number also rides in the box's Tag.
        /// </summary>
        private static readonly int[] EditableSubElements = { 3, 4, 6, 7, 11 };
        private static readonly string[] EditableNames = { "Min. slave interval", "Data control time", "Poll timeout", "Configuration lock", "Repeater control" };

        private ComboBox cboBaudrate;
        private NumericUpDown[] updownValues = new NumericUpDown[EditableSubElements.Length];
        private Label lblTTR;
        private Label lblSlottime;

        private IDeviceObject _deviceObject;
        private IConnector _connector;
        private IConnectorEditorFrame _connectorFrame;
        private int _iConnectorId;

        /// <summary>
        /// Cleared while WriteSubElement writes, so Param_Changed does not reload during the page's
        /// own write.
        /// </summary>
        private bool bAllowReload = true;
        /// <summary>
        /// Set during Reload so the change events fired by filling controls do not write values
        /// back.
        /// </summary>
        private bool bIsLoading = false;

        #endregion

        public ProfibusMaster_Control(IDeviceObject deviceObject, IConnector connector)
        {
            _deviceObject = deviceObject;
            _connector = connector;
            InitializeComponent();
        }

        /// <summary>
        /// The group box grows with the row count: 60 + 26 * (5 + 2) = 242 px. Baud rate items
        /// follow BaudrateValues order, so SelectedIndex is an index into that table.
        /// </summary>
        private void InitializeComponent()
        {
            GroupBox gbxBus = new GroupBox { Text = "Bus parameters", Left = 10, Top = 10, Width = 440, Height = 60 + 26 * (EditableSubElements.Length + 2) };
            cboBaudrate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 220, Top = 20, Width = 200 };
            foreach (int iBaudrate in Constants.BaudrateValues)
                cboBaudrate.Items.Add(iBaudrate.ToString());
            cboBaudrate.SelectedIndexChanged += new EventHandler(this.cboBaudrate_SelectedIndexChanged);
            gbxBus.Controls.Add(new Label { Text = "Baud rate (bit/s)", Left = 10, Top = 22, Width = 200 });
            gbxBus.Controls.Add(cboBaudrate);
            for (int i = 0; i < EditableSubElements.Length; i++)
            {
                gbxBus.Controls.Add(new Label { Text = EditableNames[i], Left = 10, Top = 48 + 26 * i, Width = 200 });
                updownValues[i] = new NumericUpDown { Left = 220, Top = 46 + 26 * i, Width = 200, Maximum = 65535, Tag = EditableSubElements[i] };
                updownValues[i].ValueChanged += new EventHandler(this.updownValue_ValueChanged);
                gbxBus.Controls.Add(updownValues[i]);
            }
            int iTop = 48 + 26 * EditableSubElements.Length;
            gbxBus.Controls.Add(new Label { Text = "TTR (Tbit)", Left = 10, Top = iTop, Width = 200 });
            lblTTR = new Label { Left = 220, Top = iTop, Width = 200 };
            gbxBus.Controls.Add(lblTTR);
            gbxBus.Controls.Add(new Label { Text = "Slot time (Tbit)", Left = 10, Top = iTop + 26, Width = 200 });
            lblSlottime = new Label { Left = 220, Top = iTop + 26, Width = 200 };
            gbxBus.Controls.Add(lblSlottime);
            this.Controls.Add(gbxBus);
            this.Name = "ProfibusMaster_Control";
            this.Size = new System.Drawing.Size(560, 420);
        }

        #region IConnectorEditor Members

        public bool HideGenericEditor
        {
            get { return true; }
        }

        public IEditorPage[] Pages
        {
            get { return new IEditorPage[] { this }; }
        }

        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get { return _connectorFrame; }
            // The handler is removed from the old frame before being added to the new one, so at
            // most one frame calls Param_Changed.
            set
            {
                if (_connectorFrame != null)
                    _connectorFrame.ParameterChanged -= new ParameterChangedEventHandler(Param_Changed);
                if (value == null)
                    return;
                _connectorFrame = value;
                _connectorFrame.ParameterChanged += new ParameterChangedEventHandler(Param_Changed);
            }
        }

        public int ConnectorId
        {
            get { return _iConnectorId; }
            set { _iConnectorId = value; }
        }

        public HideParameterDelegate GetParameterFilter()
        {
            return null;
        }

        #endregion

        #region IEditorPage Members

        public void Reload()
        {
            // A missing parameter set or parameter leaves every control as it was.
            IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, false);
            IParameterSet parameterSet = conn.HostParameterSet;
            if (parameterSet == null) return;
            IParameter param = parameterSet.GetParameter(PB_BUS_PARAMETER);
            if (param == null) return;
            // An unparsable or unlisted baud rate selects 1500000: for example 0 gives index 5.
            // Setting SelectedIndex fires SelectedIndexChanged, which WriteSubElement ignores
            // while bIsLoading is set.
            bIsLoading = true;
            int iBaudrate = 0;
            int.TryParse(param.SubElements[SUB_BAUDRATE].Value, out iBaudrate);
            cboBaudrate.SelectedIndex = Constants.GetBaudrateIndex(iBaudrate);
            for (int i = 0; i < EditableSubElements.Length; i++)
            {
                int iValue = 0;
                int.TryParse(param.SubElements[EditableSubElements[i]].Value, out iValue);
                // Clamped to the box range, because NumericUpDown throws
                // ArgumentOutOfRangeException outside it: 70000 becomes 65535 and -5 becomes 0.
                updownValues[i].Value = Math.Max(0, Math.Min(iValue, 65535));
            }
            lblTTR.Text = param.SubElements[SUB_TTR].Value;
            lblSlottime.Text = param.SubElements[SUB_SLOTTIME].Value;
            bIsLoading = false;
        }

        public void Save(bool bCommit)
        {
            // Nothing to do here: every handler writes at once.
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
            get { return Resources.PageName_PB_Master; }
        }

        public string PageIdentifier
        {
            get { return "DRAVEVIO_PB_Master_ConfigPage"; }
        }

        #endregion

        /// <summary>
        /// Any parameter change reported by the frame refreshes the page, unless bAllowReload is
        /// false.
        /// </summary>
        private void Param_Changed(object sender, ParameterChangedEventArgs e)
        {
            if (bAllowReload)
                Reload();
        }

        private void WriteSubElement(int iSubElement, string strValue)
        {
            if (bIsLoading) return;
            // Reload passes false to GetConnector while this write passes true. A null connector
            // drops the write.
            IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (conn == null) return;
            bAllowReload = false;
            IParameter param = conn.HostParameterSet.GetParameter(PB_BUS_PARAMETER);
            if (param != null)
                param.SubElements[iSubElement].Value = strValue;
            bAllowReload = true;
        }

        private void cboBaudrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For example, index 9 writes "12000000".
            WriteSubElement(SUB_BAUDRATE, Constants.BaudrateValues[cboBaudrate.SelectedIndex].ToString());
        }

        private void updownValue_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown updown = (NumericUpDown)sender;
            // Tag holds the sub-element number set in InitializeComponent, and the decimal value
            // is written as text, for example "5".
            WriteSubElement((int)updown.Tag, updown.Value.ToString());
        }
    }
}
