/*
 * Edits one PDO from a caller's list in a fixed-size modal dialog built entirely in code.
 * SetPDOForm loads the chosen PDO into the controls and copies its entries into a working list.
 * Add entry and Delete entry change only that list and redraw the grid. getPDOForm then writes the
 * controls and the list back into the same PDO object and returns it. SetPDOForm must run before
 * getPDOForm, and a caller that skips getPDOForm after Cancel leaves the PDO as it was.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Dialog to edit one PDO of the process data list: its name, index, direction, sync unit,
	/// flags and entries. getPDOForm writes the values into the PDO it was opened with.
	/// </summary>
	public class FormPDOList : Form
	{
		private TextBox _tbName = new TextBox();
		/// <summary>
		/// Minimum stays at its default of 0, so index edits range over 0 to 0xFFFF, shown in hex.
		/// </summary>
		private NumericUpDown _numIndex = new NumericUpDown() { Hexadecimal = true, Maximum = 0xFFFF };
		private ComboBox _cbType = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
		private NumericUpDown _numSu = new NumericUpDown() { Maximum = 255 };
		private CheckBox _ckbMandatory = new CheckBox() { Text = "Mandatory", AutoSize = true };
		private CheckBox _ckbFixed = new CheckBox() { Text = "Fixed", AutoSize = true };
		private ListView _lvEntries = new ListView() { View = View.Details, FullRowSelect = true };
		private NumericUpDown _numEntryIndex = new NumericUpDown() { Hexadecimal = true, Maximum = 0xFFFF };
		private NumericUpDown _numEntrySubIndex = new NumericUpDown() { Maximum = 255 };
		private NumericUpDown _numEntrySize = new NumericUpDown() { Maximum = 64 };
		private TextBox _tbEntryName = new TextBox();
		private PDOITEM _pdo;
		/// <summary>
		/// Working copy of the PDO's entries; the grid rows are rebuilt from it in the same order,
		/// so a row's position is also its position here.
		/// </summary>
		private ArrayList _entries = new ArrayList();

		public FormPDOList()
		{
			Text = "PDO";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 420);
			_cbType.Items.AddRange(new object[] { "RxPDO", "TxPDO" });
			AddControl("Name", _tbName, 10, 10, 300);
			AddControl("Index", _numIndex, 10, 40, 100);
			AddControl("Direction", _cbType, 10, 70, 100);
			AddControl("Sync unit", _numSu, 10, 100, 100);
			_ckbMandatory.Location = new Point(250, 40);
			_ckbFixed.Location = new Point(250, 70);
			_lvEntries.Columns.Add("Index", 90);
			_lvEntries.Columns.Add("Bit Length", 80);
			_lvEntries.Columns.Add("Name", 240);
			_lvEntries.SetBounds(10, 135, 420, 170);
			AddControl("Entry index", _numEntryIndex, 10, 315, 80);
			AddControl("Subindex", _numEntrySubIndex, 220, 315, 60);
			AddControl("Bit length", _numEntrySize, 10, 345, 80);
			AddControl("Entry name", _tbEntryName, 220, 345, 120);
			Button add = new Button() { Text = "Add entry", Location = new Point(10, 385) };
			Button delete = new Button() { Text = "Delete entry", Location = new Point(95, 385), Width = 90 };
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(270, 385) };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(355, 385) };
			add.Click += new EventHandler(AddEntry_Click);
			delete.Click += new EventHandler(DeleteEntry_Click);
			Controls.AddRange(new Control[] { _ckbMandatory, _ckbFixed, _lvEntries, add, delete, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private void AddControl(string stLabel, Control control, int x, int y, int iWidth)
		{
			Controls.Add(new Label() { Text = stLabel, Location = new Point(x, y + 3), AutoSize = true });
			// Each label sits at x and its control 80 pixels to the right; the label is lowered 3
			// pixels to line up with the control's text.
			control.SetBounds(x + 80, y, iWidth, control.Height);
			Controls.Add(control);
		}

		/// <summary>
		/// Opens the dialog on the PDO at iIndex of pdoItems. For a Sercos slave the entries are
		/// IDNs, which the index column then shows.
		/// </summary>
		public void SetPDOForm(int iIndex, ArrayList pdoItems, bool bIsSercos)
		{
			// Throws if iIndex is outside pdoItems or the item there is not a PDOITEM.
			_pdo = (PDOITEM)pdoItems[iIndex];
			_lvEntries.Columns[0].Text = bIsSercos ? "IDN" : "Index";
			_tbName.Text = _pdo.sName;
			// Clamped to the control's maximum because setting a larger Value throws; an index of
			// 0x1A000 shows as 0xFFFF, and getPDOForm then stores 0xFFFF.
			_numIndex.Value = Math.Min(_pdo.uiIndex, 0xFFFF);
			_cbType.SelectedIndex = _pdo.Type == PDOTYPE.TX ? 1 : 0;
			// Clamped to 0..255 for the same reason: -1 shows as 0 and 300 as 255.
			_numSu.Value = Math.Max(0, Math.Min(_pdo.iSu, 255));
			_ckbMandatory.Checked = _pdo.bMandatory;
			_ckbFixed.Checked = _pdo.bFixed;
			// Copies the entry list rather than editing it, so the PDO's own list stays untouched
			// until getPDOForm.
			_entries.Clear();
			foreach (PDOITEMENTRY entry in _pdo.Entry)
				_entries.Add(entry);
			ShowEntries();
		}

		private void ShowEntries()
		{
			_lvEntries.Items.Clear();
			foreach (PDOITEMENTRY entry in _entries)
				_lvEntries.Items.Add(new ListViewItem(new string[] {
					string.Format("16#{0:X4}:{1}", entry.uiIndex, entry.usSubIndex), entry.uiSize.ToString(), entry.sName }));
		}

		private void AddEntry_Click(object sender, EventArgs e)
		{
			PDOITEMENTRY entry = new PDOITEMENTRY();
			// No check for duplicates, so the same index and subindex can be added twice.
			entry.uiIndex = (uint)FormSyncman.Shown(_numEntryIndex);
			entry.usSubIndex = (ushort)FormSyncman.Shown(_numEntrySubIndex);
			entry.uiSize = (uint)FormSyncman.Shown(_numEntrySize);
			entry.sName = _tbEntryName.Text;
			_entries.Add(entry);
			ShowEntries();
		}

		private void DeleteEntry_Click(object sender, EventArgs e)
		{
			// Acts only when exactly one row is selected; with none or several, nothing happens.
			if (_lvEntries.SelectedIndices.Count == 1)
			{
				_entries.RemoveAt(_lvEntries.SelectedIndices[0]);
				ShowEntries();
			}
		}

		/// <summary>
		/// Writes the dialog's values into the PDO given to SetPDOForm and returns it.
		/// </summary>
		public PDOITEM getPDOForm()
		{
			_pdo.sName = _tbName.Text;
			_pdo.uiIndex = (uint)FormSyncman.Shown(_numIndex);
			_pdo.Type = _cbType.SelectedIndex == 1 ? PDOTYPE.TX : PDOTYPE.RX;
			_pdo.iSu = (int)FormSyncman.Shown(_numSu);
			_pdo.bMandatory = _ckbMandatory.Checked;
			_pdo.bFixed = _ckbFixed.Checked;
			// Replaces the whole entry list and keeps iPdoEntryCount equal to its length, so 3
			// working entries give a count of 3.
			_pdo.Entry.Clear();
			_pdo.Entry.AddRange(_entries);
			_pdo.iPdoEntryCount = _entries.Count;
			return _pdo;
		}
	}
}
