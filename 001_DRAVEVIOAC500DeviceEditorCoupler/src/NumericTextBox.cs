using System;
using System.Windows.Forms;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    /// <summary>
    /// A text box that takes decimal digits only.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Backspace must still delete characters.
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
                e.Handled = true;
        }
    }
}
