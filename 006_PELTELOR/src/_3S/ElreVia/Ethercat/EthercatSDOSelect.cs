/*
 * Shows an object dictionary read through XMLFileHelper as a tree of root objects and their
 * subentries, and lets the user pick entries or edit index, subindex, length, name, data type and
 * value by hand. A caller first runs LoadXMLFile to build the tree, then one SetFormData overload
 * to choose PDO-entry or SDO-item mode and fill the fields, shows the dialog, and reads the result
 * back with the matching GetFormData overload. The overloads taking one object read the edit
 * controls, while the array overloads copy the selected tree nodes. Mode flags, the current data
 * type, default text and enum table are shared state that the event handlers keep reading. The
 * value range follows the bit length, and OK checks the complete-access byte list or the
 * real-number text before closing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Dialog für die Liste der verfügbaren SDO-Objekte
	/// </summary>
	public class EthercatSDOSelect : System.Windows.Forms.Form
	{
		#region Fields
		private TreeTableView			_parametersTree;
        private Button                  _btOK;
        private Button                  _btCancel;
        private Label                   _lblIndex;
        private Label                   _lblSubIndex;
		private Label                   _lblValue;
        private NumericUpDown           _numIndex;
        private NumericUpDown           _numSubIndex;
		private NumericUpDown           _numValue;
		private NumericUpDown			_numLength;
		private Label					_lblLength;
		private TextBox					_tbName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox _comboDataType;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox _cbEnum;
		private System.Windows.Forms.CheckBox _ckbCompleteAccess;
		private System.Windows.Forms.TextBox _tbCompleteAccess;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Tree model, replaced with a new instance on every LoadXMLFile call.
		/// </summary>
		private EthercatSDOSelectModel	_model;
		/// <summary>
		/// True selects PDO mode, with a bit length stepping by 1 and a data type combo. False
		/// selects SDO mode, with a numeric value field and lengths in whole bytes.
		/// </summary>
		private bool					_bPDOMappable;
		/// <summary>
		/// Data type text of the current entry. It is written back by GetFormData, and any type
		/// containing "real" switches value entry to the text box.
		/// </summary>
		private string					_stDatatype = "";
		private string					_stDefault = "";
		/// <summary>
		/// Read by LoadXMLFile to drop non-writable entries. Only SetFormData(PDOITEMENTRY, bool)
		/// changes it, so the filter used while loading depends on which of the two calls ran
		/// first.
		/// </summary>
		private bool					_bReceivePDO = true;
		/// <summary>
		/// Maps integer keys to display strings; ShowEnum and the enum combo handler cast them that
		/// way.
		/// </summary>
		private Hashtable				_htEnum = new Hashtable();
		#endregion

		#region Constructor
		public EthercatSDOSelect()
		{
            InitializeComponent();
		}
		#endregion

		#region InitializeComponent
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatSDOSelect));
			this._parametersTree = new _3S.CoDeSys.Controls.Controls.TreeTableView();
            this._btOK = new System.Windows.Forms.Button();
            this._btCancel = new System.Windows.Forms.Button();
			this._lblIndex = new System.Windows.Forms.Label();
			this._lblSubIndex = new System.Windows.Forms.Label();
			this._lblValue = new System.Windows.Forms.Label();
            this._numIndex = new System.Windows.Forms.NumericUpDown();
            this._numSubIndex = new System.Windows.Forms.NumericUpDown();
			this._numValue = new System.Windows.Forms.NumericUpDown();
			this._numLength = new System.Windows.Forms.NumericUpDown();
			this._lblLength = new System.Windows.Forms.Label();
			this._tbName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this._comboDataType = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this._cbEnum = new System.Windows.Forms.ComboBox();
			this._ckbCompleteAccess = new System.Windows.Forms.CheckBox();
			this._tbCompleteAccess = new System.Windows.Forms.TextBox();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._numIndex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numSubIndex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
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
            this._parametersTree.SelectionChanged += new System.EventHandler(this.OnTreeTableViewSelectionChanged);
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
            // _lblIndex
            // 
            resources.ApplyResources(this._lblIndex, "_lblIndex");
            this._lblIndex.Name = "_lblIndex";
            // 
            // _lblSubIndex
            // 
            resources.ApplyResources(this._lblSubIndex, "_lblSubIndex");
            this._lblSubIndex.Name = "_lblSubIndex";
            // 
            // _lblValue
            // 
            resources.ApplyResources(this._lblValue, "_lblValue");
            this._lblValue.Name = "_lblValue";
            // 
            // _numIndex
            // 
            resources.ApplyResources(this._numIndex, "_numIndex");
            this._numIndex.Hexadecimal = true;
            this._numIndex.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this._numIndex.Name = "_numIndex";
            // 
            // _numSubIndex
            // 
            resources.ApplyResources(this._numSubIndex, "_numSubIndex");
            this._numSubIndex.Hexadecimal = true;
            this._numSubIndex.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this._numSubIndex.Name = "_numSubIndex";
            // 
            // _numValue
            // 
            resources.ApplyResources(this._numValue, "_numValue");
            this._numValue.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._numValue.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this._numValue.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this._numValue.Name = "_numValue";
            // 
            // _numLength
            // 
            resources.ApplyResources(this._numLength, "_numLength");
            this._numLength.Maximum = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this._numLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numLength.Name = "_numLength";
            this._numLength.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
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
            // _cbEnum
            // 
            resources.ApplyResources(this._cbEnum, "_cbEnum");
            this._cbEnum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbEnum.FormattingEnabled = true;
            this._cbEnum.Name = "_cbEnum";
            this._cbEnum.SelectedIndexChanged += new System.EventHandler(this._cbEnum_SelectedIndexChanged);
            // 
            // _ckbCompleteAccess
            // 
            resources.ApplyResources(this._ckbCompleteAccess, "_ckbCompleteAccess");
            this._ckbCompleteAccess.Name = "_ckbCompleteAccess";
            this._ckbCompleteAccess.UseVisualStyleBackColor = true;
            this._ckbCompleteAccess.CheckedChanged += new System.EventHandler(this._ckbCompleteAccess_CheckedChanged);
            // 
            // _tbCompleteAccess
            // 
            resources.ApplyResources(this._tbCompleteAccess, "_tbCompleteAccess");
            this._tbCompleteAccess.Name = "_tbCompleteAccess";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // EthercatSDOSelect
            // 
            this.AcceptButton = this._btOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._btCancel;
            this.ControlBox = false;
            this.Controls.Add(this._ckbCompleteAccess);
            this.Controls.Add(this._comboDataType);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._tbName);
            this.Controls.Add(this._numLength);
            this.Controls.Add(this._lblLength);
            this.Controls.Add(this._numValue);
            this.Controls.Add(this._numSubIndex);
            this.Controls.Add(this._numIndex);
            this.Controls.Add(this._lblValue);
            this.Controls.Add(this._lblSubIndex);
            this.Controls.Add(this._lblIndex);
            this.Controls.Add(this._btCancel);
            this.Controls.Add(this._btOK);
            this.Controls.Add(this._parametersTree);
            this.Controls.Add(this._cbEnum);
            this.Controls.Add(this._tbCompleteAccess);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EthercatSDOSelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this._numIndex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numSubIndex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion

		#region AdjustColumnWidths
		/// <summary>
		/// Anpassen der Breite der einzelnen Spalten
		/// </summary>
		private void AdjustColumnWidths()
		{
			// Alle Spalten anpassen
			for (int iIndex=0; iIndex<_parametersTree.Columns.Count; iIndex++)
			{
				_parametersTree.AdjustColumnWidth(iIndex, true);
			}
		}
		#endregion

		#region LoadXMLFile
		/// <summary>
		/// Fills the tree from the XML object directory, falling back to the EDS data when the XML
		/// yields no entries. On a null result (a failed parse) it returns early, leaving an empty
		/// tree and skipping the mode and visibility setup at the end.
		/// </summary>
		public void LoadXMLFile(XMLFileHelper helper, bool bPDOMappable)
		{
			_model = new EthercatSDOSelectModel(_parametersTree);
			_parametersTree.Model = _model;

			ArrayList arrSDO;
			
			arrSDO = helper.CreateObjectDirectoryFromXML();
			// Parsing von XML fehlgeschlagen ?
			if (arrSDO == null)
				return;

			// keine Einträge gefunden ?
			if (arrSDO.Count == 0)
			{
				// versuchen aus der eds (falls vorhanden) zu lesen
				arrSDO = helper.CreateObjectDirectoryFromEDS();
				// Parsing von EDS fehlgeschlagen ?
				if (arrSDO == null)
					return;
			}

			// Each element is an ArrayList of SDOITEMs for one object: the first item is the
			// object's root, and the rest become its children.
			for (int j=0; j<arrSDO.Count; j++)
			{
				ArrayList arrList = (ArrayList)arrSDO[j];
				if (arrList.Count > 0)
				{
					SDOSelectNode rootNode = null;
					for (int i=0; i<arrList.Count; i++)
					{
						SDOITEM item = (SDOITEM)arrList[i];
						// In mappable mode, entries that cannot be mapped are skipped.
						if (bPDOMappable && !item.bIsMappable)
							continue;

						// Entries that are not writable are skipped while _bReceivePDO is true,
						// which is its initial value.
						if (_bReceivePDO && !item.bIsWritable)
							continue;

						// If the root itself passed the filters it is added here. Otherwise it is
						// added only when the first child passes. For example, with a read-only
						// root and a writable item 1, the root is created at i = 1 and item 1 is
						// attached under it.
						if (i == 0)
							rootNode = _model.AddSDORootNode((SDOITEM)arrList[0]);
						else
						{
							if (rootNode == null)
								rootNode = _model.AddSDORootNode((SDOITEM)arrList[0]);
							// AddSDORootNode may yield null; children are then dropped rather than
							// attached.
							if (rootNode != null)
								_model.AddSDOChild(item, rootNode);
						}
					}
				}
			}

			// Alle Nodes nach Index sortieren
			if (arrSDO.Count > 0)
				_model.Sort(null, true, new SDOSourceComparer());

			// Anpassen der Spaltenbreiten um den nicht gescrollten Teil zu füllen
			AdjustColumnWidths();

			// Both modes show the length field. Only SDO mode shows the numeric value, and the
			// enum combo stays hidden until ShowEnum decides.
			_bPDOMappable = bPDOMappable;
			if (_bPDOMappable)
			{
				_numValue.Visible = false;
				_lblValue.Visible = false;
				_numLength.Visible = true;
				_lblLength.Visible = true;
				_numLength.Increment = 1;
				_cbEnum.Visible = false;
			}
			else
			{
				_numValue.Visible = true;
				_lblValue.Visible = true;
				_numLength.Visible = true;
				_numLength.Increment = 8;
				_lblLength.Visible = true;
				_cbEnum.Visible = false;
			}			
		}
		#endregion

		#region GetSelectedNode
		/// <summary>
		/// Returns the first selected node, or null when nothing is selected or the node is not an
		/// SDOSelectNode.
		/// </summary>
		private SDOSelectNode GetSelectedNode()
		{
			if (_parametersTree.SelectedNodes.Count == 0)
				return null;
			TreeTableViewNode treeTableViewNode = _parametersTree.SelectedNodes[0];
			return _parametersTree.GetModelNode(treeTableViewNode) as SDOSelectNode;
		}

		/// <summary>
		/// Returns the node at position iIndex of the selection, or null past its end. The array
		/// GetFormData overloads use it.
		/// </summary>
		private SDOSelectNode GetSelectedNode(int iIndex)
		{
			if (iIndex >= _parametersTree.SelectedNodes.Count)
				return null;
			TreeTableViewNode treeTableViewNode = _parametersTree.SelectedNodes[iIndex];
			return _parametersTree.GetModelNode(treeTableViewNode) as SDOSelectNode;
		}

		/// <summary>
		/// Lets callers size the arrays passed to the array GetFormData overloads.
		/// </summary>
		public int GetNumberSelected()
		{
			if (_parametersTree.SelectedNodes != null)
				return _parametersTree.SelectedNodes.Count;
			else
				return 0;
		}
		#endregion

		#region SetFormData / GetFormData
		/// <summary>
		/// Prepares the dialog for a PDO entry: it enables multi-select, hides value, enum and
		/// complete-access controls, and shows the data type combo.
		/// </summary>
		public void SetFormData(PDOITEMENTRY entry, bool bReceivePDO)
		{
			_bPDOMappable = true;
			_parametersTree.MultiSelect = true;

			_numIndex.Minimum = 0;
			_numIndex.Maximum = 65535;
			_numIndex.Increment = 1;
			_numSubIndex.Minimum = 0;
			_numSubIndex.Maximum = 255;
			_numSubIndex.Increment = 1;
			_numLength.Increment = 1;

			_numValue.Minimum = Int32.MinValue;
			_numValue.Maximum = Int32.MaxValue;
			_numValue.Increment = 100;
			_numValue.Visible = false;
			_lblValue.Visible = false;
			_cbEnum.Visible = false;
			_ckbCompleteAccess.Visible = false;
			_tbCompleteAccess.Visible = false;

			_bReceivePDO = bReceivePDO;
			// A value outside a control's range throws, and the empty catch then skips the
			// remaining assignments. For example, an index above 65535 leaves the name, length and
			// data type unset. A size of 0 keeps the current length.
			try
			{
				_numIndex.Value = (Decimal)entry.uiIndex;
				_numSubIndex.Value = (Decimal)entry.usSubIndex;
				_tbName.Text = entry.sName;
				_numLength.Minimum = 1;
				_numLength.Maximum = 64;
				if (entry.uiSize > 0)
					_numLength.Value = (Decimal)entry.uiSize;

				_stDatatype = entry.sDataType;
			}
			catch {}

			// Selecting an item raises _comboDataType_SelectedIndexChanged, which overwrites
			// _stDatatype and can replace the entry's size with the type's width. "INT", for
			// example, forces 16 bits.
			_comboDataType.Items.Clear();		
			_comboDataType.Items.AddRange(new string [] {"BIT", "BOOL", "BYTE", "INT", "UINT", "USINT", "SINT", "DINT", "UDINT", "LINT", "ULINT", "LWORD", "REAL", "LREAL"});
			if (entry.sDataType != null)
				_comboDataType.SelectedItem = entry.sDataType;
			else
				_comboDataType.SelectedIndex = 0;
			_comboDataType.Visible = true;
			label4.Visible = true;
		}

		/// <summary>
		/// Copies the edit controls, not the tree selection, into the entry.
		/// </summary>
		public void GetFormData(PDOITEMENTRY entry)
		{
			entry.uiIndex = (uint)_numIndex.Value;
			entry.usSubIndex = (ushort)_numSubIndex.Value;
			entry.uiSize = (uint)_numLength.Value;
			entry.sName = _tbName.Text;
			entry.sDataType = _stDatatype;
		}

		/// <summary>
		/// Fills entries[i] from the i-th selected node. Slots past the selection count stay as
		/// they were, and any exception ends the loop silently.
		/// </summary>
		public void GetFormData(PDOITEMENTRY[] entries)
		{
			try
			{
				for (int i=0; i<entries.Length; i++)
				{
					SDOSelectNode node = GetSelectedNode(i);
					if (node != null)
					{
						entries[i] = new PDOITEMENTRY();
						entries[i].uiIndex = node.ItemData.uiIndex;
						entries[i].usSubIndex = node.ItemData.usSubIndex;
						entries[i].uiSize = node.ItemData.uiSize;
						entries[i].sName = node.ItemData.sName;
						entries[i].sDataType = node.ItemData.sDataType;
					}
				}
			}
			catch {}
		}

		/// <summary>
		/// Prepares the dialog for one SDO value. Length is limited to 8..32 bits, and the clamped
		/// size is also written back into sdoitem.
		/// </summary>
		public void SetFormData(SDOITEM sdoitem, bool bCompleteAccessAvailable)
		{
			IConverterFromIEC conversion = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			uint uiValue;

			_parametersTree.MultiSelect = true;
			_numIndex.Minimum = 0;
			_numIndex.Maximum = 65535;
			_numIndex.Increment = 1;
			_numSubIndex.Minimum = 0;
			_numSubIndex.Maximum = 255;
			_numSubIndex.Increment = 1;
			_numLength.Increment = 8;

			_numValue.Minimum = Int32.MinValue;
			_numValue.Maximum = Int32.MaxValue;
			_numValue.Increment = 100;
			_ckbCompleteAccess.Visible = bCompleteAccessAvailable;

			try
			{
				_numIndex.Value = (Decimal)sdoitem.uiIndex;
				_numSubIndex.Value = (Decimal)sdoitem.usSubIndex;
				_tbName.Text = sdoitem.sName;
				_numLength.Minimum = 8;
				_numLength.Maximum = 32;
                if (sdoitem.uiSize < 8)
                    sdoitem.uiSize = 8;
                if (sdoitem.uiSize > 32)
                    sdoitem.uiSize = 32;
				_numLength.Value = (Decimal)sdoitem.uiSize;
			}
			catch
			{
				_numIndex.Value = 0;
				_numSubIndex.Value = 0;
				_numLength.Value = 1;
			}
			
			// Must run before the value is loaded so the allowed range matches the length. With 8
			// bits the range is -128..255.
			CalcValueMinMax();

			try
			{
				_numValue.Value = 0;
				// sValue is parsed through the IEC converter. Any failure, including a result
				// outside the value range, leaves the value at 0.
				if (sdoitem.sValue != "")
				{
					ConvertHelper.ConvertToUInt32(conversion, sdoitem.sValue, out uiValue);
					_numValue.Value = (Decimal)uiValue;
				}
			}
			catch
			{
				_numValue.Value = 0;
			}

			// Real types and complete access take their value as text in _tbCompleteAccess. Other
			// types use the numeric field or, when enum texts exist, the enum combo.
			bool bIsReal = sdoitem.sDataType.ToLowerInvariant().Contains("real");
			_stDatatype = sdoitem.sDataType;
			_comboDataType.Visible = false;
			label4.Visible = false;
			_htEnum = sdoitem.htEnumTexts;
			_ckbCompleteAccess.Checked = sdoitem.bCompleteAccess;
			_tbCompleteAccess.Visible = _ckbCompleteAccess.Checked | bIsReal;
			_tbCompleteAccess.Text = sdoitem.sValue;
			if (!_ckbCompleteAccess.Checked && !bIsReal)
			{
				ShowEnum();
			}
			else
			{
				_numValue.Visible = false;
				_cbEnum.Visible = false;
			}
		}

		/// <summary>
		/// Reads the edit controls back into sdoitem. The numeric value is stored as its decimal
		/// string, so a chosen enum entry is stored as its key.
		/// </summary>
		public void GetFormData(SDOITEM sdoitem)
		{
			sdoitem.uiIndex = (uint)_numIndex.Value;
			sdoitem.usSubIndex = (ushort)_numSubIndex.Value;
			sdoitem.sValue = _numValue.Value.ToString();
			sdoitem.sName = _tbName.Text;
			sdoitem.sDefault = _stDefault;
			sdoitem.sDataType = _stDatatype;
			sdoitem.uiSize = (uint)_numLength.Value;
			sdoitem.htEnumTexts = _htEnum;

			sdoitem.bCompleteAccess = _ckbCompleteAccess.Checked;

			if (sdoitem.bCompleteAccess)
			{
				// Complete Access: Wert als kommagetrennte Byte-Liste speichern
				sdoitem.sValue = _tbCompleteAccess.Text;
				char[] sep = {','};
				string[] values = _tbCompleteAccess.Text.Split(sep);
				// Size is 8 bits per comma-separated part, so "1,2,3" gives 24.
				sdoitem.uiSize = (uint)(values.Length*8);
			}			
			bool bIsReal = _stDatatype.ToLowerInvariant().Contains("real");
			if (bIsReal)
			{
				sdoitem.sValue = _tbCompleteAccess.Text;
			}
		}

		/// <summary>
		/// Copies each selected node into a new SDOITEM. The value is set to the node's default
		/// rather than to anything edited in the dialog.
		/// </summary>
		public void GetFormData(SDOITEM[] sdoitem)
		{
			try
			{
				for (int i=0; i<sdoitem.Length; i++)
				{
					SDOSelectNode node = GetSelectedNode(i);
					if (node != null)
					{
						sdoitem[i] = new SDOITEM();
						sdoitem[i].uiIndex = node.ItemData.uiIndex;
						sdoitem[i].usSubIndex = node.ItemData.usSubIndex;
						sdoitem[i].uiSize = node.ItemData.uiSize;
						sdoitem[i].sName = node.ItemData.sName;
						sdoitem[i].sDataType = node.ItemData.sDataType;
						sdoitem[i].sDefault = node.ItemData.sDefault;
						sdoitem[i].sValue = node.ItemData.sDefault;
						sdoitem[i].htEnumTexts = node.ItemData.htEnumTexts;
						sdoitem[i].bCompleteAccess = node.ItemData.bCompleteAccess;
					}
				}
			}
			catch {}
		}
		#endregion

		#region OnTreeTableViewSelectionChanged
		/// <summary>
		/// Selektionsänderung: Anzeige aktualisieren
		/// </summary>
		private void OnTreeTableViewSelectionChanged(object sender, System.EventArgs e)
		{
			// Keeps the edit fields in step with the tree: several selected nodes disable editing,
			// and one node loads its data into the fields.
			SDOSelectNode node = GetSelectedNode();
			if (_parametersTree.SelectedNodes.Count > 1)
			{
				_numIndex.Enabled = false;
				_numSubIndex.Enabled = false;
				_numValue.Enabled = false;
				_tbName.Enabled = false;
				_numLength.Enabled = false;
				_comboDataType.Enabled = false;
			}
			else
			{
				_numIndex.Enabled = true;
				_numSubIndex.Enabled = true;
				_tbName.Enabled = true;
				_numLength.Enabled = true;
				if (_bPDOMappable == true)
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

			if (node != null)
			{
                // A node is loaded when _bReceivePDO is false, or when it is writable and either
                // mappable or the dialog is in SDO mode.
                if ((_bReceivePDO == false) || (node.ItemData.bIsWritable && ((node.ItemData.bIsMappable == true) || (_bPDOMappable == false))))
                {
					IConverterFromIEC conversion = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
					// An entry with a data type but size 0 produces an error message, and the
					// fields keep their previous contents.
					if ((node.ItemData.uiSize == 0) && (node.ItemData.sDataType != ""))
					{
						SystemInstances.Engine.MessageService.Error(Strings.UnsupportedDatatype);
						return;
					}
					_numIndex.Value = (Decimal)node.ItemData.uiIndex;
					_numSubIndex.Value = (Decimal)node.ItemData.usSubIndex;
					// The size is clamped to the length control's range. In SDO mode after
					// SetFormData(SDOITEM), a 64-bit entry shows as 32.
					if (node.ItemData.uiSize >= _numLength.Minimum && node.ItemData.uiSize <= _numLength.Maximum)
						_numLength.Value = (Decimal)node.ItemData.uiSize;
					else if (node.ItemData.uiSize < _numLength.Minimum)
						_numLength.Value = _numLength.Minimum;
					else
						_numLength.Value = _numLength.Maximum;
					bool bIsReal = node.ItemData.sDataType.ToLowerInvariant().Contains("real");
					_tbCompleteAccess.Visible = bIsReal | node.ItemData.bCompleteAccess;
					_numValue.Visible = !_tbCompleteAccess.Visible;
					_tbName.Text = node.ItemData.sName;
					_stDefault = node.ItemData.sDefault;
					_stDatatype = node.ItemData.sDataType;
					// This raises the data type handler, which in PDO mode can replace the length
					// just set with the type's width.
					_comboDataType.SelectedItem = _stDatatype;
					_ckbCompleteAccess.Checked = node.ItemData.bCompleteAccess;

					CalcValueMinMax();

					try
					{
						string strValue = _stDefault;
						// Only an uppercase "0X" prefix is rewritten into IEC form, so "0X1F"
						// becomes "16#1F" before conversion.
						if (strValue.Contains("0X"))
							strValue = strValue.Replace("0X", "16#");
						if (strValue != "")
						{
							uint uiValue;
							ConvertHelper.ConvertToUInt32(conversion, strValue, out uiValue);
							_numValue.Value = (Decimal)uiValue;
						}
						else
							_numValue.Value = 0;
					}
					catch
					{
						_numValue.Value = 0;
					}
					_htEnum = node.ItemData.htEnumTexts;
					// Real and complete-access entries keep the text box; other entries go through
					// ShowEnum.
					if (!bIsReal && !node.ItemData.bCompleteAccess)
					{
						ShowEnum();
					}
				}
			}
		}
		#endregion

		#region CalcValueMinMax
		/// <summary>
		/// Berechnet je nach Länge den Minimum- und Maximum Wert
		/// </summary>
		private void CalcValueMinMax()
		{
			// Minimum und Maximum des Values je nach Länge setzen
			try
			{
				// Bei Erhöhung der Länge um 1 verdoppelt sich der Maximum- bzw Minimum-Wert
				// und ist 1 zu klein bzw groß

				// LongVal := 2 PW Length
				// Max := LongVal - 1
                byte byLength = (byte)_numLength.Value;
                // For a length L the maximum is 2^L - 1 and the minimum is -2^(L-1). For 16 bits
                // that gives 65535 and -32768, so both the unsigned and the signed reading fit.
                // Any exception here is swallowed and the old range stays.
                long lLongVal = (1L << byLength);
                // Min := - ( Longval / 2 )
                long lLongValHalt = (1L << (byLength - 1));

				_numValue.Maximum = (Decimal)(lLongVal - 1);
				_numValue.Minimum = (Decimal)(-lLongValHalt);
			}
			catch
			{
			}
		}
		#endregion

		#region ShowEnum
		/// <summary>
		/// When enum texts exist, the enum combo replaces the numeric field, and the entry whose
		/// key equals the current value is preselected. Items appear in Hashtable enumeration
		/// order.
		/// </summary>
		private void ShowEnum()
		{
			if (_htEnum != null && _htEnum.Count > 0)
			{
				_cbEnum.Visible = true;
				_numValue.Visible = false;
				int iPos = 0;
				_cbEnum.Items.Clear();
				foreach (DictionaryEntry entry in _htEnum)
				{
					_cbEnum.Items.Add(entry.Value);
					if (((int)entry.Key) == _numValue.Value)
						_cbEnum.SelectedIndex = iPos;
					iPos++;
				}
			}
			else
			{
				// An empty table replaces null so the enum combo handler can always enumerate it.
				// In SDO mode the numeric field is shown again.
				_htEnum = new Hashtable();
				if (_bPDOMappable == false)
				{
					_cbEnum.Visible = false;
					_numValue.Visible = true;
				}
			}
		}
		#endregion

		#region _numLength_ValueChanged
		/// <summary>
		/// In SDO mode the length is rounded down to whole bytes, so 15 becomes 8. The range is
		/// then recomputed for the new length.
		/// </summary>
		private void _numLength_ValueChanged(object sender, System.EventArgs e)
		{
			if (_bPDOMappable == false)
			{
				int i = (int)_numLength.Value / 8;
				_numLength.Value = (decimal)(i*8);
			}

			CalcValueMinMax();
		}
		#endregion

		#region _comboDataType_SelectedIndexChanged
		/// <summary>
		/// Sets the length to the chosen type's bit width. BIT, LINT, ULINT and LWORD have no case
		/// and keep the current length.
		/// </summary>
		private void _comboDataType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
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
		#endregion

		#region _cbEnum_SelectedIndexChanged
		/// <summary>
		/// Maps the chosen text back to its key and stores it as the numeric value. If two keys
		/// share a text, the last one enumerated wins.
		/// </summary>
		private void _cbEnum_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			foreach (DictionaryEntry entry in _htEnum)
			{
				if (((string)entry.Value) == _cbEnum.Text)
				{
					_numValue.Value = (int)entry.Key;
				}
			}
		}
		#endregion

		#region _ckbCompleteAccess_CheckedChanged
		private void _ckbCompleteAccess_CheckedChanged(object sender, System.EventArgs e)
		{
			bool bIsReal = _stDatatype.ToLowerInvariant().Contains("real");
			_tbCompleteAccess.Visible = _ckbCompleteAccess.Checked | bIsReal;
			// Length is locked because GetFormData derives it from the number of bytes entered.
			_numLength.Enabled = !_ckbCompleteAccess.Checked;
			_lblLength.Enabled = !_ckbCompleteAccess.Checked;
			if (!_ckbCompleteAccess.Checked && !bIsReal)
			{
				ShowEnum();
			}
			else
			{
				_numValue.Visible = false;
				_cbEnum.Visible = false;
			}
			_numSubIndex.Enabled = !_ckbCompleteAccess.Checked;
			// The subindex is reset to 0 when complete access is switched on, since complete
			// access addresses the whole object.
			if (_ckbCompleteAccess.Checked)
				_numSubIndex.Value = 0;
			_lblSubIndex.Enabled = !_ckbCompleteAccess.Checked;
		}
		#endregion

		#region _btOK_Click
		/// <summary>
		/// Validates the text-box input before the dialog closes. Each comma-separated part must
		/// convert to a byte, so "1,2,300" fails on 300. For real types the whole text must convert
		/// to a double.
		/// </summary>
		private void _btOK_Click(object sender, System.EventArgs e)
		{
			bool bError = false;
			if (_ckbCompleteAccess.Checked)
			{
				IConverterFromIEC conversion = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			    char[] sep = { ',' };
			    string[] values = _tbCompleteAccess.Text.Split(sep);
			    if (values.Length == 0)
			        bError = true;
                for(int i=0;i<values.Length;i++)
				{
					string sValue = values[i];
					byte byDummy;
					if (!ConvertHelper.ConvertToByte(conversion, sValue, out byDummy))
					{
						// The error icon marks the text box and the dialog stays open.
						errorProvider1.SetError(_tbCompleteAccess, Strings.Error_Value_not_allowed);
						bError = true;
					}
				}
			}

			bool bIsReal = _stDatatype.ToLowerInvariant().Contains("real");
			if (bIsReal)
			{
				IConverterFromIEC conversion = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
				double dDummy;
				if (!ConvertHelper.ConvertToDouble(conversion, _tbCompleteAccess.Text, out dDummy))
				{
					errorProvider1.SetError(_tbCompleteAccess, Strings.Error_Value_not_allowed);
					bError = true;
				}
			}

			// Only input that passed every check closes the dialog with an OK result.
			if (bError == false)
			{
				Close();
				DialogResult = DialogResult.OK;
			}
		}
		#endregion
	}

	/// <summary>
	/// Orders tree nodes by ascending object index. Equal indexes, or a null on either side,
	/// compare as 0.
	/// </summary>
	class SDOSourceComparer:IComparer
	{
		#region IComparer Members

		public int Compare(object x, object y)
		{
			SDOSelectNode node1 = (SDOSelectNode)x;
			SDOSelectNode node2 = (SDOSelectNode)y;

            // Vergleich nach Index
            if ((node1 == null) || (node2 == null))
                return 0;
            else
            {
                if (node1.ItemData.uiIndex == node2.ItemData.uiIndex)
                    return 0;
                else
                {
                    if (node1.ItemData.uiIndex < node2.ItemData.uiIndex)
                        return -1;
                    else
                        return 1;
                }
            }
		}

		#endregion
	}
}
