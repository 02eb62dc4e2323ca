/*
 * Four text boxes, one per octet, edit an IPv4 address as dotted text. Key presses are limited to
 * digits and backspace, and '.' moves focus to the next box. Every text change either clamps the
 * box to 255 or raises IPChangedEvent with the whole address. Value, SetAddressBytes and
 * GetAddressInBytes convert between the boxes and a dotted string or a byte array.
 */
using System;
using System.Windows.Forms;

namespace DRAVEVIO_IPAddressControlLibrary
{
    /// <summary>
    /// Event data of <see cref="DRAVEVIO_IPAddressUserControl.IPChangedEvent"/>: the address after the change.
    /// </summary>
    public class IPChangedEventArgs : EventArgs
    {
        public IPChangedEventArgs(string strValue)
        {
            Value = strValue;
        }

        public string Value { get; }
    }

    /// <summary>
    /// Four boxes of 0..255 for an IPv4 address; every change of a box raises IPChangedEvent.
    /// </summary>
    public class DRAVEVIO_IPAddressUserControl : UserControl
    {
        public delegate void IPChangedEventHandler(DRAVEVIO_IPAddressUserControl ctrl, IPChangedEventArgs e);

        public event IPChangedEventHandler IPChangedEvent;

        /// <summary>
        /// Boxes in octet order; Field_KeyPress uses a box's index here to find the next box.
        /// </summary>
        private readonly TextBox[] fields = new TextBox[4];

        public DRAVEVIO_IPAddressUserControl()
        {
            for (int i = 0; i < 4; i++)
            {
                // Boxes sit every 45 px, and each dot label at 40 + i * 45 falls in the gap after
                // box i.
                fields[i] = new TextBox { BorderStyle = BorderStyle.None, MaxLength = 3, TextAlign = HorizontalAlignment.Center, Width = 36, Left = 4 + i * 45, Top = 2 };
                fields[i].KeyPress += Field_KeyPress;
                fields[i].TextChanged += Field_TextChanged;
                Controls.Add(fields[i]);
                if (i < 3)
                    Controls.Add(new Label { Text = ".", AutoSize = true, Left = 40 + i * 45, Top = 2 });
            }
        }

        public bool Field1Enabled { get { return fields[0].Enabled; } set { fields[0].Enabled = value; } }
        public bool Field2Enabled { get { return fields[1].Enabled; } set { fields[1].Enabled = value; } }
        public bool Field3Enabled { get { return fields[2].Enabled; } set { fields[2].Enabled = value; } }
        public bool Field4Enabled { get { return fields[3].Enabled; } set { fields[3].Enabled = value; } }

        public string TextBox1Value { get { return fields[0].Text; } set { fields[0].Text = value; } }
        public string TextBox2Value { get { return fields[1].Text; } set { fields[1].Text = value; } }
        public string TextBox3Value { get { return fields[2].Text; } set { fields[2].Text = value; } }
        public string TextBox4Value { get { return fields[3].Text; } set { fields[3].Text = value; } }

        /// <summary>
        /// The address as "a.b.c.d"; "..." while all boxes are empty.
        /// </summary>
        public string Value
        {
            // Empty boxes give empty parts, so boxes holding 192, 168 and two blanks read
            // "192.168..".
            get { return string.Join(".", Array.ConvertAll(fields, f => f.Text)); }
            set
            {
                // Null counts as an empty string and clears all boxes. Parts past the fourth are
                // dropped, and missing ones leave boxes empty: "10.0" fills "10", "0", "", "".
                // Each box whose text changes raises IPChangedEvent, so one assignment can raise
                // it several times, with partial addresses in between.
                string[] parts = (value ?? "").Split('.');
                for (int i = 0; i < 4; i++)
                    fields[i].Text = i < parts.Length ? parts[i] : "";
            }
        }

        public void SetAddressBytes(byte[] address)
        {
            // Each byte becomes decimal text. The Value setter drops bytes past the fourth and
            // leaves boxes empty when fewer come in.
            Value = string.Join(".", Array.ConvertAll(address, b => b.ToString()));
        }

        public byte[] GetAddressInBytes()
        {
            byte[] address = new byte[4];
            for (int i = 0; i < 4; i++)
                byte.TryParse(fields[i].Text, out address[i]);
            return address;
        }

        private void Field_KeyPress(object sender, KeyPressEventArgs e)
        {
            // In the last box '.' skips this branch and the else branch rejects it as a non-digit.
            if (e.KeyChar == '.' && sender != fields[3])
            {
                fields[Array.IndexOf(fields, sender) + 1].Focus();
                e.Handled = true;
            }
            else if (!char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
                e.Handled = true;
        }

        private void Field_TextChanged(object sender, EventArgs e)
        {
            TextBox field = (TextBox)sender;
            int nValue;
            // A box holds 0..255; a larger number is cut down to 255.
            if (int.TryParse(field.Text, out nValue) && nValue > 255)
            {
                field.Text = "255";
                return;
            }
            IPChangedEvent?.Invoke(this, new IPChangedEventArgs(Value));
        }
    }
}
