/*
 * Modal dialog that edits one ETCStructSyncChannel. Call SetSync before showing it, to copy the
 * channel into the controls, and GetSync after OK, to build a new channel from them. byFlagEvent
 * has no control and is carried across in _byFlagEvent. Numbers are read through Shown, which
 * takes the typed text rather than the box value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Dialog to add or edit one sync manager channel: start address, length, control byte,
	/// enable and kind of the channel.
	/// </summary>
	public class FormSyncman : System.Windows.Forms.Form
	{
		private NumericUpDown _tbPhysStartAddr = new NumericUpDown();
		private NumericUpDown _tbLength = new NumericUpDown();
		private NumericUpDown _tbControl = new NumericUpDown();
		private CheckBox _ckbEnable = new CheckBox();
		private ComboBox _cbType = new ComboBox();
		/// <summary>
		/// Copied from the channel in SetSync and returned unchanged by GetSync.
		/// </summary>
		private byte _byFlagEvent;

		public FormSyncman()
		{
			Text = "Sync Manager";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 200);
			// Start address and control byte are shown in hexadecimal and length in decimal.
			_tbPhysStartAddr.Hexadecimal = _tbControl.Hexadecimal = true;
			_tbPhysStartAddr.Maximum = _tbLength.Maximum = 0xFFFF;
			_tbControl.Maximum = 0xFF;
			_cbType.DropDownStyle = ComboBoxStyle.DropDownList;
			// The list position is the channel's byType.
			_cbType.Items.AddRange(new object[] { Strings.Input_Name, Strings.Output_Name, Strings.MbxIn_Name, Strings.MbxOut_Name });
			_ckbEnable.Text = "Enable";
			AddRow(0, "Start address", _tbPhysStartAddr);
			AddRow(1, "Length", _tbLength);
			AddRow(2, "Control byte", _tbControl);
			AddRow(3, "Type", _cbType);
			AddRow(4, string.Empty, _ckbEnable);
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 165) };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 165) };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Rows are 30 px apart, with the label 3 px below its control. Row 4 lands at y = 130,
		/// above the buttons at 165.
		/// </summary>
		private void AddRow(int iRow, string stLabel, Control control)
		{
			Controls.Add(new Label() { Text = stLabel, Location = new Point(10, 13 + iRow * 30), AutoSize = true });
			control.Location = new Point(130, 10 + iRow * 30);
			control.Width = 160;
			Controls.Add(control);
		}

		public void SetSync(ETCStructSyncChannel sync)
		{
			// Values must fit the box ranges (0..0xFFFF for address and length), or NumericUpDown
			// throws ArgumentOutOfRangeException.
			_tbPhysStartAddr.Value = sync.uiPhysStartAdr;
			_tbLength.Value = sync.uiLength;
			_tbControl.Value = sync.byFlagTypeDir;
			// Any nonzero byFlagCtrl checks the box, and GetSync writes back 1, so a 3 comes back
			// as 1.
			_ckbEnable.Checked = sync.byFlagCtrl != 0;
			// A byType past the four list entries shows as the first entry.
			_cbType.SelectedIndex = sync.byType < _cbType.Items.Count ? sync.byType : 0;
			_byFlagEvent = sync.byFlagEvent;
		}

		/// <summary>The number the box shows: under Mono, Value keeps the old number until the box is left, so typed text is read.</summary>
		internal static decimal Shown(NumericUpDown box)
		{
			uint uiValue;
			// The text is parsed as hex or decimal to match the box and clamped to its range. In a
			// hex box "1A00" gives 6656, and "12345" gives 74565, clamped to 65535. Text that does
			// not parse, such as empty or negative text, falls back to Value.
			return uint.TryParse(box.Text, box.Hexadecimal ? System.Globalization.NumberStyles.HexNumber : System.Globalization.NumberStyles.Integer, null, out uiValue) ? Math.Min(Math.Max(uiValue, box.Minimum), box.Maximum) : box.Value;
		}

		public ETCStructSyncChannel GetSync()
		{
			ETCStructSyncChannel sync = new ETCStructSyncChannel();
			// The casts cannot overflow because Shown clamps to each box's maximum.
			sync.uiPhysStartAdr = (uint)Shown(_tbPhysStartAddr);
			sync.uiLength = (uint)Shown(_tbLength);
			sync.byFlagTypeDir = (byte)Shown(_tbControl);
			sync.byFlagCtrl = (byte)(_ckbEnable.Checked ? 1 : 0);
			sync.byFlagEvent = _byFlagEvent;
			// SelectedIndex -1 (nothing selected) is stored as 0.
			sync.byType = (byte)Math.Max(0, _cbType.SelectedIndex);
			return sync;
		}
	}
}
