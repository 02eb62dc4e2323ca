/*
 * Implements a modal dialog that lists object-directory items in a tree, lets the user pick one or
 * several, and edits a single item's index (IDN number, parameter set and P/S flag), name, bit
 * length, and either its data type or its value. A caller seeds the dialog through a SetFormData
 * overload, fills the tree with LoadXMLFile, shows the form, and reads the result back with the
 * GetFormData overload that matches the item type. SetFormData(PDOITEMENTRY, bool) stores the
 * receive flag that LoadXMLFile's filter reads, so it must run before loading for that filter to
 * apply. The fields _bPDOMappable, _htEnum, _stDatatype and _stDefault carry state between the
 * event handlers and the GetFormData overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;

using IPTransferSyntax = _3S.CoDeSys.Core.LanguageModel.IToken;
using BaseScanner = _3S.CoDeSys.Core.LanguageModel.IScanner;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Dialog form; the tree's selection drives the edit fields, and the edit fields are copied
    /// back into PDOITEMENTRY or SDOITEM objects.
    /// </summary>
    public class EthercatIDNSelect : Form
    {
        /// <summary>
        /// Tree model rebuilt on each LoadXMLFile call; it holds IDNSelectNode roots, each with its
        /// child items.
        /// </summary>
        private SercosIDNSelectModel _model;
        /// <summary>
        /// Data type text kept apart from the combo box, because the combo is hidden in SDO mode
        /// while GetFormData still writes this value back.
        /// </summary>
        private string _stDatatype = "";
        /// <summary>
        /// Default value taken from the last selected node and copied to sDefault in
        /// GetFormData(SDOITEM).
        /// </summary>
        private string _stDefault = "";
        /// <summary>
        /// Mode flag: true means PDO entry editing (length step 1, data type combo shown); false
        /// means value editing, where lengths are kept to multiples of 8.
        /// </summary>
        private bool _bPDOMappable = false;

        /// <summary>
        /// While true, only writable items are listed and accepted on selection; only
        /// SetFormData(PDOITEMENTRY, bool) changes it.
        /// </summary>
        private bool _bReceivePDO = true;
        /// <summary>
        /// Enum texts of the current item, keyed by boxed int values; ShowEnum and
        /// _cbEnum_SelectedIndexChanged rely on that key type.
        /// </summary>
        Hashtable _htEnum = new Hashtable();

        private System.ComponentModel.IContainer components;
        private TreeTableView _parametersTree;
        private System.Windows.Forms.Button _btOK;
        private System.Windows.Forms.Button _btCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label _lblValue;
        private System.Windows.Forms.NumericUpDown _numOffset;
        private System.Windows.Forms.NumericUpDown _numLength;
        private System.Windows.Forms.Label _lblLength;
        private System.Windows.Forms.TextBox _tbName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _comboDataType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown _numPSet;
        private System.Windows.Forms.RadioButton _rbPParam;
        private System.Windows.Forms.RadioButton _rbSParam;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ComboBox _cbEnum;
        private System.Windows.Forms.NumericUpDown _numValue;
        private System.Windows.Forms.CheckBox _ckbIsList;
        private System.Windows.Forms.TextBox _tbList;

        public EthercatIDNSelect()
        {
            InitializeComponent();
            // These limits override the designer's maximum of 65535, so the IDN number box accepts
            // 0..4095 and the parameter set box accepts 0..7.
            _numOffset.Minimum = 0;
            _numOffset.Maximum = 4095;
            _numOffset.Increment = 100;
            _numPSet.Minimum = 0;
            _numPSet.Maximum = 7;
            _numPSet.Increment = 1;
            // Fills the data type combo with the IEC type names that
            // _comboDataType_SelectedIndexChanged maps to bit lengths.
            _comboDataType.Items.Clear();
            _comboDataType.Items.AddRange(new object[] { "BIT", "BOOL", "BYTE", "INT", "UINT", "USINT", "WORD", "SINT", "DINT", "UDINT", "LINT", "ULINT", "LWORD", "REAL", "LREAL" });
        }	

        #region "Adjust Tree Columns"
        private void AdjustColumnWidths()
        {
            // automatically set the with of all columns
            for (int i = 0; i < _parametersTree.Columns.Count; i++)
            {
                // Sizes every column to its content after the model has been filled.
                _parametersTree.AdjustColumnWidth(i, true);
            }
        }
        #endregion

        public void SetFormData(PDOITEMENTRY entry, bool bReceivePDO)
        {
            // Switches the dialog into PDO mode: the value, enum and list controls are hidden, and
            // the length steps by single bits.
            _bPDOMappable = true;
            _parametersTree.MultiSelect = true;
            _tbList.Visible = false;
            _numLength.Increment = 1;
            _numValue.Minimum = Int32.MinValue;
            _numValue.Maximum = Int32.MaxValue;
            _numValue.Increment = 100;
            _numValue.Visible = false;
            _lblValue.Visible = false;
            _cbEnum.Visible = false;
            _ckbIsList.Visible = false;
            _bReceivePDO = bReceivePDO;
            try
            {
                IDN idn = new IDN();
                // IDN decodes the 16-bit index into IDN number, parameter set and P/S flag, which
                // seed the three index controls.
                idn.Bin = (UInt16)entry.uiIndex;
                _numOffset.Value = idn.uiIDN;
                _numPSet.Value = idn.usParamSet;
                _rbPParam.Checked = idn.bPParameter;
                _rbSParam.Checked = !(idn.bPParameter);
                _tbName.Text = entry.sName;
                _numLength.Minimum = 1;
                _numLength.Maximum = 64;
                // A size of 0 keeps the box's current length instead of failing the 1..64 range
                // check.
                if(entry.uiSize > 0)
                    _numLength.Value = entry.uiSize;
                _stDatatype = entry.sDataType;
            }
            catch { }
            // With no data type given, the first entry ("BIT") is selected; selecting an item also
            // fires the combo handler, which may reset the length.
            if (entry.sDataType != null)
            {
                _comboDataType.SelectedItem = entry.sDataType;
            }
            else
            {
                _comboDataType.SelectedIndex = 0;
            }
            _comboDataType.Visible = true;
            label4.Visible = true;
        }

        public void GetFormData(PDOITEMENTRY entry)
        {
            // Rebuilds the index from the three controls, the reverse of the decoding in
            // SetFormData.
            IDN idn = new IDN();
            idn.uiIDN = (ushort)_numOffset.Value;
            idn.bPParameter = _rbPParam.Checked;
            idn.usParamSet = (ushort)_numPSet.Value;
            entry.uiIndex = idn.Bin;
            entry.uiSize = (uint)_numLength.Value;
            entry.sName = _tbName.Text;
            entry.sDataType = _stDatatype;
        }

        public void GetFormData(PDOITEMENTRY[] entries)
        {
            try
            {
                // Fills entries in selection order; slots beyond the number of selected nodes keep
                // their previous contents.
                for (int i = 0; i < entries.Length; i++)
                {
                    IDNSelectNode selNode = GetSelectedNode(i);
                    if (selNode != null)
                    {
                        entries[i] = new PDOITEMENTRY();
                        entries[i].uiIndex = selNode.ItemData.uiIndex;
                        entries[i].uiSize = selNode.ItemData.uiSize;
                        entries[i].sName = selNode.ItemData.sName;
                        entries[i].sDataType = selNode.ItemData.sDataType;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Seeds the dialog for editing one SDO item; the value is edited in a numeric box or an
        /// enum combo, or as a byte list when complete access is set.
        /// </summary>
        public void SetFormData(SDOITEM sdoitem)
        {
            IConverterFromIEC convFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            _parametersTree.MultiSelect = true;
            // Lengths step in whole bytes here, and _numLength_ValueChanged rounds typed values
            // down to a multiple of 8 while not in PDO mode.
            _numLength.Increment = 8;
            _numValue.Minimum = Int32.MinValue;
            _numValue.Maximum = Int32.MaxValue;
            _numValue.Increment = 100;
            try
            {
                IDN idn = new IDN();
                idn.Bin = (ushort)sdoitem.uiIndex;
                _numOffset.Value = idn.uiIDN;
                _numPSet.Value = idn.usParamSet;
                _rbPParam.Checked = idn.bPParameter;
                _rbSParam.Checked = !(idn.bPParameter);
                _tbName.Text = sdoitem.sName;
                _numLength.Minimum = 8;                 // minimum 8 bits
                _numLength.Maximum = 32;                // maximum 32 bits
                // The size is clamped to 8..32 bits on the caller's object as well, e.g. a 64-bit
                // item becomes 32.
                if (sdoitem.uiSize < 8)
                    sdoitem.uiSize = 8;
                if (sdoitem.uiSize > 32)
                    sdoitem.uiSize = 32;
                _numLength.Value = sdoitem.uiSize;
            }
            catch
            { 
                _numOffset.Value = 0;
                _numLength.Value = 1;
            }

            // The value range must match the bit length before the stored value is assigned, or a
            // large value would fall outside the box's limits.
            CalcValueMinMax();
            try
            {
                if (sdoitem.bCompleteAccess)
                {
                    // Checking the list box fires _ckbIsList_CheckedChanged, which shows the list
                    // text box and hides the length and value controls.
                    _ckbIsList.Checked = true;
                    _tbList.Text = sdoitem.sValue;
                }
                else
                {
                    _tbList.Visible = false;
                    _numValue.Value = 0;
                    if (sdoitem.sValue != "")
                    {
                        uint uiTempValue;
                        // The stored value text is parsed as an IEC literal through the language
                        // model's converter.
                        ConvertHelper.ConvertToUInt32(convFromIEC, sdoitem.sValue, out uiTempValue);
                        _numValue.Value = uiTempValue;
                    }
                }
            }
            catch
            {
                _numValue.Value = 0;
            }
            _comboDataType.Visible = false;
            // The enum table is taken from the item, and ShowEnum then decides whether the enum
            // combo or the numeric box is shown.
            _htEnum = sdoitem.htEnumTexts;
            label4.Visible = false;
            if(!_ckbIsList.Checked)
                ShowEnum();
        }

        public void GetFormData(SDOITEM sdoitem)
        {
            IDN idn = new IDN();
            idn.uiIDN = (ushort)_numOffset.Value;
            idn.bPParameter = _rbPParam.Checked;
            idn.usParamSet = (ushort)_numPSet.Value;
            sdoitem.uiIndex = idn.Bin;
            if (_ckbIsList.Checked)
            {
                sdoitem.sValue = _tbList.Text;
                Char[] delimiter = new Char[] { ','};
                string[] stValues = _tbList.Text.Split(delimiter);
                // Each comma-separated value counts as one byte, e.g. "1,2,3" gives 3 values, a
                // size of 24 bits and the type "ARRAY [0..2] OF BYTE".
                sdoitem.uiSize = (UInt32)(stValues.Length * 8);
                sdoitem.sDataType = "ARRAY [0.."+(stValues.Length-1).ToString()+"] OF BYTE";
                sdoitem.bCompleteAccess = true;
            }
            else
            {
                // In list mode the raw text is stored, and otherwise the decimal value is stored
                // as a string. Enum texts and the data type are updated only in the non-list
                // branch. The value is read as the box shows it (FormSyncman.Shown).
                sdoitem.sValue = FormSyncman.Shown(_numValue).ToString();
                sdoitem.uiSize = (uint)_numLength.Value;
                sdoitem.htEnumTexts = _htEnum;
                sdoitem.sDataType = _stDatatype;
            }
            sdoitem.sName = _tbName.Text;
            // The default comes from the last tree selection, not from the item that was passed
            // in.
            sdoitem.sDefault = _stDefault;
        }

        public void GetFormData(SDOITEM[] sdoitem)
        {
            try
            {
                // Builds a fresh SDOITEM per selected node and seeds its value with the node's
                // default.
                for (int i = 0; i < sdoitem.Length; i++)
                {
                    IDNSelectNode selNode = GetSelectedNode(i);
                    if (selNode != null)
                    {
                        sdoitem[i] = new SDOITEM();
                        sdoitem[i].uiIndex = selNode.ItemData.uiIndex;
                        sdoitem[i].uiSize = selNode.ItemData.uiSize;
                        sdoitem[i].sName = selNode.ItemData.sName;
                        sdoitem[i].sDataType = selNode.ItemData.sDataType;
                        sdoitem[i].sDefault = selNode.ItemData.sDefault;
                        sdoitem[i].sValue = selNode.ItemData.sDefault;
                        sdoitem[i].htEnumTexts = selNode.ItemData.htEnumTexts;
                    }
                }
            }
            catch { }
        }        

        /// <summary>
        /// Rebuilds the tree from the XML helper's object directory, where each inner list holds
        /// one root item at position 0 followed by its sub-items.
        /// </summary>
        public void LoadXMLFile(XMLFileHelper helper, bool bPDOMappable)
        {
            // create model with empty items
            _model = new SercosIDNSelectModel(_parametersTree);
            _parametersTree.Model = _model;

            // get item list from TargetDescriptionFile
            ArrayList itemlists = helper.CreateObjectDirectoryFromXML();

            if (itemlists == null) 
                return;

            // copy items from item list to model
            for (int index = 0; index < itemlists.Count; index++)
            {
                ArrayList itemlist = (ArrayList)itemlists[index];
                if (itemlist.Count > 0)
                {
                    IDNSelectNode uiIDN = null;

                    for (int i = 0; i < itemlist.Count; i++)
                    {
                        SDOITEM sdoItem = (SDOITEM)itemlist[i];
                        // An item is kept when it is mappable or PDO mode is off, and also when it
                        // is writable or the dialog is not in receive mode.
                        if (sdoItem.bIsMappable || !bPDOMappable)
                        {
                            if (!_bReceivePDO || sdoItem.bIsWritable)
                            {
                                // The root is created from item 0 even when only a later sub-item
                                // passes the filter, so every kept child has a parent.
                                if (i == 0)
                                {
                                    uiIDN = _model.AddIDNRootNode((SDOITEM)itemlist[0]);
                                }
                                else
                                {
                                    if (uiIDN == null)
                                        uiIDN = _model.AddIDNRootNode((SDOITEM)itemlist[0]);
                                    if (uiIDN != null)
                                    {
                                        _model.AddIDNChild(sdoItem, uiIDN);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // sort nodes by IDN
            if (itemlists.Count > 0)
                _model.Sort(null, true, new IDNSourceComparer());

            // enable defined columns
            AdjustColumnWidths();

            // The mode flag is stored only after the loop; the filter above reads the parameter
            // directly.
            _bPDOMappable = bPDOMappable;

            if (_bPDOMappable)      // PDO ist selectable
            {
                _numValue.Visible = false;
                _lblValue.Visible = false;
                _numLength.Visible = true;
                _lblLength.Visible = true;
                _numLength.Increment = 1;
                _cbEnum.Visible = false;
            }
            else                    // Diagnosis Objects are selectable
            {
                _numValue.Visible = true;
                _lblValue.Visible = true;
                _numLength.Visible = true;
                _numLength.Increment = 8;
                _lblLength.Visible = true;
                _cbEnum.Visible = false;
            }
        }

        /// <summary>
        /// Returns only the first selected node; the selection handler uses it to fill the
        /// single-item fields.
        /// </summary>
        IDNSelectNode GetSelectedNode()
        {
            if (_parametersTree.SelectedNodes.Count == 0)
                return null;
            TreeTableViewNode treeTableNode = _parametersTree.SelectedNodes[0];
            return _parametersTree.GetModelNode(treeTableNode) as IDNSelectNode;
        }

        IDNSelectNode GetSelectedNode(int iIndex)
        {
            // Returns null past the end of the selection, which the array GetFormData overloads
            // treat as nothing to copy.
            if (iIndex >= _parametersTree.SelectedNodes.Count)
                return null;
            TreeTableViewNode treeTableNode = _parametersTree.SelectedNodes[iIndex];
            return _parametersTree.GetModelNode(treeTableNode) as IDNSelectNode;
        }

        public int GetNumberSelected()
        {
            if (_parametersTree.SelectedNodes != null)
                return _parametersTree.SelectedNodes.Count;
            else
                return 0;
        }

        /// <summary>
        /// Derives the value range from the bit length, e.g. 8 bits gives a maximum of (1 &lt;&lt;
        /// 8) - 1 = 255 and a minimum of -(1 &lt;&lt; 7) = -128, so the box accepts both signed and
        /// unsigned readings.
        /// </summary>
        private void CalcValueMinMax()
        {
            try
            {
                byte bBitLength = (byte)_numLength.Value;
                long lMaximum = 1L << bBitLength;
                long lMinimum = 1L << (bBitLength - 1);
                _numValue.Maximum = lMaximum - 1;
                _numValue.Minimum = -lMinimum;
            }
            catch
            { }
        }

        private void _numLength_ValueChanged(object sender, EventArgs e)
        {
            if (!_bPDOMappable)     // only in case of anything is edited
            {
                // Rounds down to whole bytes, e.g. 13 becomes 8; the second ValueChanged that this
                // assignment raises sees 8 again, which ends the cycle.
                int iLen = (int)_numLength.Value / 8;
                _numLength.Value = iLen * 8;
            }
            // Runs after every length change, so the value limits always follow the length.
            CalcValueMinMax();
        }

        private void _comboDataType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sets the bit length for known types; BIT, WORD, LINT, ULINT and LWORD leave the
            // length unchanged, and any change recalculates the value range through
            // _numLength_ValueChanged.
            _stDatatype = _comboDataType.SelectedItem.ToString();
            switch (_stDatatype.ToUpperInvariant())
            {
                case "BOOL":
                    _numLength.Value = 1;
                    break;
                case "BYTE":
                case "USINT":
                case "SINT":
                    _numLength.Value = 8;
                    break;
                case "INT":
                case "UINT":
                    _numLength.Value = 16;
                    break;
                case "DINT":
                case "UDINT":
                case "REAL":
                    _numLength.Value = 32;
                    break;
                case "LREAL":
                    _numLength.Value = 64;
                    break;
            }
        }

        /// <summary>
        /// Shows the enum combo when the item has enum texts and the numeric box otherwise; the
        /// numeric value stays the stored value in both cases.
        /// </summary>
        private void ShowEnum()
        {
            if (_htEnum != null && _htEnum.Count > 0)
            {
                _cbEnum.Visible = true;
                _numValue.Visible = false;
                int iVal = 0;
                
                _cbEnum.Items.Clear();
                // Items follow the hashtable's enumeration order, so the selected index is the
                // position reached while matching the key against the current value.
                foreach (DictionaryEntry entry in _htEnum)
                {
                    _cbEnum.Items.Add(entry.Value);
                    if ((decimal)(int)entry.Key == _numValue.Value)
                        _cbEnum.SelectedIndex = iVal;
                    iVal++;
                }
            }
            else
            {
                // A missing or empty table is replaced by an empty one, so GetFormData stores an
                // empty table rather than null.
                _htEnum = new Hashtable();
                // In PDO mode the value box stays hidden even without enum texts.
                if (!_bPDOMappable)
                {
                    _cbEnum.Visible = false;
                    _numValue.Visible = true;
                }
            }
        }

        private void _cbEnum_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps the chosen text back to its key; if two keys share a text, the last one
            // enumerated wins.
            foreach (DictionaryEntry entry in _htEnum)
            {
                if ((string)entry.Value == _cbEnum.Text)
                {
                    _numValue.Value = (int)entry.Key;
                }
            }
        }

        private IDNSelectNode GetNode(int iIndex)
        {
            TreeTableViewNode treeTableNode = _parametersTree.Nodes[iIndex];
            return _parametersTree.GetModelNode(treeTableNode) as IDNSelectNode;
        }

        private void _btOK_Click(object sender, EventArgs e)
        {
            bool bError = false;
            // Only list mode is validated here; on failure the dialog stays open and the error
            // icon from _tbList_TextChanged explains why.
            if (_ckbIsList.Checked && !CheckValues(_tbList.Text))
                bError = true;
            if (!bError)
            {
                this.Close();
                DialogResult = DialogResult.OK;
            }
        }

        private void _parametersTree_SelectionChanged(object sender, EventArgs e)
        {
            IDNSelectNode selNode = this.GetSelectedNode();

            // Clearing the list box on every selection change returns the value controls to their
            // non-list layout.
            _ckbIsList.Checked = false;
            // With several nodes selected the single-item fields are disabled, because
            // GetFormData(array) copies node data directly and ignores them.
            if (_parametersTree.SelectedNodes.Count > 1)
            {
                _numOffset.Enabled = false;
                _numValue.Enabled = false;
                _tbName.Enabled = false;
                _numLength.Enabled = false;
                _comboDataType.Enabled = false;
            }
            else
            {
                _numOffset.Enabled = true;
                _tbName.Enabled = true;
                _numLength.Enabled = true;
                if (_bPDOMappable)
                {
                    _comboDataType.Enabled = true;
                    _comboDataType.Visible = true;
                    _numValue.Enabled = false;
                    _numValue.Visible = false;
                }
                else
                {
                    _numValue.Enabled = true;
                    _numValue.Visible = true;
                    _comboDataType.Enabled = false;
                    _comboDataType.Visible = false;
                }
            }
            if (selNode != null)
            {
                // The same writable and mappable rule as in LoadXMLFile, checked again so that a
                // selected node which fails it leaves the fields untouched.
                if (!_bReceivePDO || (selNode.ItemData.bIsWritable && (selNode.ItemData.bIsMappable || !_bPDOMappable)))
                {
                    IConverterFromIEC convFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
                    // A zero size with a named type marks a type the dialog cannot handle; the
                    // fields keep their earlier contents.
                    if (selNode.ItemData.uiSize == 0 && selNode.ItemData.sDataType != "")
                    {
                        SystemInstances.Engine.MessageService.Error(Strings.UnsupportedDatatype);
                        return;
                    }

                    IDN idn = new IDN();
                    idn.Bin = (ushort)selNode.ItemData.uiIndex;
                    _numOffset.Value = idn.uiIDN;
                    _numPSet.Value = idn.usParamSet;
                    _rbPParam.Checked = idn.bPParameter;
                    _rbSParam.Checked = !(idn.bPParameter);
                    // Clamps the node's size to the box's current range, e.g. a 64-bit item in SDO
                    // mode (range 8..32) shows 32.
                    if ((decimal)selNode.ItemData.uiSize >= _numLength.Minimum && (decimal)selNode.ItemData.uiSize <= _numLength.Maximum)
                    {
                        _numLength.Value = (decimal)selNode.ItemData.uiSize;
                    }
                    else if ((decimal)selNode.ItemData.uiSize < _numLength.Minimum)
                    {
                        _numLength.Value = _numLength.Minimum;
                    }
                    else
                    {
                        _numLength.Value = _numLength.Maximum;
                    }
                    _tbName.Text = selNode.ItemData.sName;
                    _stDefault = selNode.ItemData.sDefault;
                    _stDatatype = selNode.ItemData.sDataType;
                    // If the type string is not in the combo's list, the combo's selection does
                    // not change, but _stDatatype still keeps the node's type.
                    _comboDataType.SelectedItem = _stDatatype;

                    // Recalculated before the default is loaded so that the default fits the new
                    // limits.
                    CalcValueMinMax();

                    try
                    {
                        string stTempValue = _stDefault;
                        // Defaults written as "0X1F" are rewritten to the IEC form "16#1F" before
                        // parsing; a parse failure or an out-of-range value falls back to 0.
                        if (stTempValue.Contains("0X")) // Hexadecimal format can't be used in convert help
                            stTempValue = stTempValue.Replace("0X", "16#");
                        if (stTempValue != "")
                        {
                            uint uiTempValue;
                            ConvertHelper.ConvertToUInt32(convFromIEC, stTempValue, out uiTempValue);
                            _numValue.Value = uiTempValue;
                        }
                        else
                        {
                            _numValue.Value = 0;
                        }
                    }
                    catch
                    {
                        _numValue.Value = 0;
                    }
                    _htEnum = selNode.ItemData.htEnumTexts;
                    ShowEnum();
                }
            }
        }

        private void _ckbIsList_CheckedChanged(object sender, EventArgs e)
        {
            // List mode swaps the length box for the free-text list; leaving list mode lets
            // ShowEnum pick between the enum combo and the numeric box.
            _lblLength.Visible = !_ckbIsList.Checked;
            _numLength.Visible = !_ckbIsList.Checked;
            _tbList.Visible = _ckbIsList.Checked;
            if(!_ckbIsList.Checked)
            {
                ShowEnum();
            }
            else
            {
                _numValue.Visible = !_ckbIsList.Checked;
                _cbEnum.Visible = !_ckbIsList.Checked;
            }
        }

        private void _tbList_TextChanged(object sender, EventArgs e)
        {
            // Validates on every keystroke and only sets or clears the error icon; _btOK_Click
            // blocks closing on the same check.
            if(!CheckValues(_tbList.Text))
            {
                errorProvider1.SetError(_tbList, Strings.Error_Value_not_allowed);
            }
            else
            {
                errorProvider1.SetError(_tbList, null);
            }
        }

        /// <summary>
        /// Validates a comma-separated byte list by prefixing each element with a BYTE
        /// typed-literal prefix, e.g. "1,2" becomes "BYTE#1,BYTE#2", and scanning the result with
        /// the language model's scanner.
        /// </summary>
        static internal bool CheckValues(string stValues)
        {
            IPTransferSyntax currentToken = null;
            bool bSigned = false;
            _3S.CoDeSys.Core.LanguageModel.Operator op = _3S.CoDeSys.Core.LanguageModel.Operator.Plus;
            try
            {
                string stValue = "BYTE#"+stValues.Replace(",",",BYTE#");
                BaseScanner aLocalScanner = SystemInstances.LanguageModelMgr.CreateScanner(stValue, false, false, false, false);
                int iToken = 0;
                // The first token is read before the loop, so the do-while body checks it even
                // when the next read reaches the end of the code.
                aLocalScanner.GetNext(ref currentToken);
                do
                {
                    if (currentToken.Type == _3S.CoDeSys.Core.LanguageModel.TokenType.Integer)
                    {
                        bool bLength = false;
                        ulong iValue;
                        aLocalScanner.GetInteger(currentToken, out iValue, out bSigned, out op,out bLength);
                        // An integer for which GetInteger sets the length flag is rejected, as is
                        // any error token; both paths end in the catch and return false.
                        if (bLength)
                            throw new Exception();
                    }
                    if (currentToken.Type == _3S.CoDeSys.Core.LanguageModel.TokenType.Error)
                    {
                        throw new Exception();
                    }
                    if (currentToken.Type != _3S.CoDeSys.Core.LanguageModel.TokenType.Comma)
                    {
                        iToken++;
                    }
                    aLocalScanner.GetNext(ref currentToken);
                }
                while (currentToken.Type != _3S.CoDeSys.Core.LanguageModel.TokenType.EndOfCode);         // End
                return true;
            }
            catch
            { }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the Cancel button closes the dialog through its DialogResult, and
        /// ControlBox is off, so the two buttons are the on-form ways to close it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatIDNSelect));
            this._parametersTree = new TreeTableView();
            this._btOK = new System.Windows.Forms.Button();
            this._btCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._lblValue = new System.Windows.Forms.Label();
            this._numOffset = new System.Windows.Forms.NumericUpDown();
            this._numLength = new System.Windows.Forms.NumericUpDown();
            this._lblLength = new System.Windows.Forms.Label();
            this._tbName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._comboDataType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this._numPSet = new System.Windows.Forms.NumericUpDown();
            this._rbPParam = new System.Windows.Forms.RadioButton();
            this._rbSParam = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this._cbEnum = new System.Windows.Forms.ComboBox();
            this._numValue = new System.Windows.Forms.NumericUpDown();
            this._ckbIsList = new System.Windows.Forms.CheckBox();
            this._tbList = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this._numOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numPSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numValue)).BeginInit();
            this.SuspendLayout();
            // 
            // _parametersTree
            // 
            resources.ApplyResources(this._parametersTree, "_parametersTree");
            this._parametersTree.BackColor = System.Drawing.SystemColors.Window;
            this._parametersTree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._parametersTree.DoNotShrinkColumnsAutomatically = false;
            this._parametersTree.GridLines = true;
            this._parametersTree.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._parametersTree.HideSelection = false;
            this._parametersTree.ImmediateEdit = true;
            this._parametersTree.Indent = 20;
            this._parametersTree.KeepColumnWidthsAdjusted = false;
            this._parametersTree.Model = null;
            this._parametersTree.MultiSelect = false;
            this._parametersTree.Name = "_parametersTree";
            this._parametersTree.OpenEditOnDblClk = true;
            this._parametersTree.ReadOnly = false;
            this._parametersTree.Scrollable = true;
            this._parametersTree.ShowLines = true;
            this._parametersTree.ShowPlusMinus = true;
            this._parametersTree.ShowRootLines = true;
            this._parametersTree.SelectionChanged += new System.EventHandler(this._parametersTree_SelectionChanged);
            // 
            // _btOK
            // 
            resources.ApplyResources(this._btOK, "_btOK");
            this._btOK.Name = "_btOK";
            this._btOK.Click += new System.EventHandler(this._btOK_Click);
            // 
            // _btCancel
            // 
            resources.ApplyResources(this._btCancel, "_btCancel");
            this._btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btCancel.Name = "_btCancel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _lblValue
            // 
            resources.ApplyResources(this._lblValue, "_lblValue");
            this._lblValue.Name = "_lblValue";
            // 
            // _numOffset
            // 
            resources.ApplyResources(this._numOffset, "_numOffset");
            this._numOffset.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this._numOffset.Name = "_numOffset";
            // 
            // _numLength
            // 
            resources.ApplyResources(this._numLength, "_numLength");
            this._numLength.Maximum = new decimal(new int[] { 64, 0, 0, 0 });
            this._numLength.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._numLength.Name = "_numLength";
            this._numLength.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this._numLength.ValueChanged += new System.EventHandler(this._numLength_ValueChanged);
            // 
            // _lblLength
            // 
            resources.ApplyResources(this._lblLength, "_lblLength");
            this._lblLength.Name = "_lblLength";
            // 
            // _tbName
            // 
            resources.ApplyResources(this._tbName, "_tbName");
            this._tbName.Name = "_tbName";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _comboDataType
            // 
            resources.ApplyResources(this._comboDataType, "_comboDataType");
            this._comboDataType.Name = "_comboDataType";
            this._comboDataType.SelectedIndexChanged += new System.EventHandler(this._comboDataType_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _numPSet
            // 
            resources.ApplyResources(this._numPSet, "_numPSet");
            this._numPSet.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this._numPSet.Name = "_numPSet";
            // 
            // _rbPParam
            // 
            resources.ApplyResources(this._rbPParam, "_rbPParam");
            this._rbPParam.Name = "_rbPParam";
            this._rbPParam.UseVisualStyleBackColor = true;
            // 
            // _rbSParam
            // 
            resources.ApplyResources(this._rbSParam, "_rbSParam");
            this._rbSParam.Checked = true;
            this._rbSParam.Name = "_rbSParam";
            this._rbSParam.TabStop = true;
            this._rbSParam.UseVisualStyleBackColor = true;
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
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // _cbEnum
            // 
            resources.ApplyResources(this._cbEnum, "_cbEnum");
            this._cbEnum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbEnum.FormattingEnabled = true;
            this._cbEnum.Name = "_cbEnum";
            this._cbEnum.SelectedIndexChanged += new System.EventHandler(this._cbEnum_SelectedIndexChanged);
            // 
            // _numValue
            // 
            resources.ApplyResources(this._numValue, "_numValue");
            this._numValue.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this._numValue.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this._numValue.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this._numValue.Name = "_numValue";
            // 
            // _ckbIsList
            // 
            resources.ApplyResources(this._ckbIsList, "_ckbIsList");
            this._ckbIsList.Name = "_ckbIsList";
            this._ckbIsList.UseVisualStyleBackColor = true;
            this._ckbIsList.CheckedChanged += new System.EventHandler(this._ckbIsList_CheckedChanged);
            // 
            // _tbList
            // 
            resources.ApplyResources(this._tbList, "_tbList");
            this._tbList.Name = "_tbList";
            this._tbList.TextChanged += new System.EventHandler(this._tbList_TextChanged);
            // 
            // EthercatIDNSelect
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this._ckbIsList);
            this.Controls.Add(this._numValue);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this._rbSParam);
            this.Controls.Add(this._rbPParam);
            this.Controls.Add(this._numPSet);
            this.Controls.Add(this._comboDataType);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._tbName);
            this.Controls.Add(this._numLength);
            this.Controls.Add(this._lblLength);
            this.Controls.Add(this._numOffset);
            this.Controls.Add(this._lblValue);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._btCancel);
            this.Controls.Add(this._btOK);
            this.Controls.Add(this._parametersTree);
            this.Controls.Add(this._cbEnum);
            this.Controls.Add(this._tbList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EthercatIDNSelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this._numOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numPSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Orders IDNSelectNode objects by ascending uiIndex; a null on either side compares as equal.
    /// </summary>
    class IDNSourceComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            IDNSelectNode uiIDN1 = (IDNSelectNode)x;
            IDNSelectNode uiIDN2 = (IDNSelectNode)y;

            if (uiIDN1 == null || uiIDN2 == null)
                return 0;
            uint uiValue1 = uiIDN1.ItemData.uiIndex;
            uint uiValue2 = uiIDN2.ItemData.uiIndex;
            if (uiValue2 == uiValue1)
                return 0;
            if (uiValue1 < uiValue2)
                return -1;
            return 1;
        }
    }
}
