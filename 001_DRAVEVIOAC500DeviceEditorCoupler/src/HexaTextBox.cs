using System;

using System.Globalization;
using System.Windows.Forms;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    /// <summary>
    /// This class must overwrite the OnKeyPress handler to test for allowed characters.
    /// </summary>
    public class HexaTextBox: TextBox
    {
        /// <summary>
        /// When true, OnKeyPress lets a space through; nothing shown ever sets it.
        /// </summary>
        bool allowSpace = false;
        
        // Restricts the entry of characters to digits and the alphabetic characters A to F. 
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Let the standard control handle the keys first.
            base.OnKeyPress(e);

            // Get the current culture for number formatting.
            NumberFormatInfo numberFormatInfo = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            // And the characters we need to allow.
            string decimalSeperator = numberFormatInfo.NumberDecimalSeparator;
            // The separators and sign are read but not used by the key filter below.
            string groupSeparator = numberFormatInfo.NumberGroupSeparator;
            string negativeSign = numberFormatInfo.NegativeSign;

            string keyInput = e.KeyChar.ToString();

            // Only uppercase A-F pass; lowercase a-f falls to the else branch and is consumed, so
            // entries stay uppercase.
            if (Char.IsDigit(e.KeyChar) | ((e.KeyChar >= 'A') & (e.KeyChar <= 'F')))
            {
                // Digits are OK
            }
            else if ( (allowSpace == true ) && ( e.KeyChar == 32 ) )
            { 
               return;
            }
            else if (e.KeyChar == '\b')
            {
                // Backspace must still delete characters.
                return;
            }
            else
            {
                // Consume this invalid key.
                e.Handled = true;
            }
        }
        
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Editing and navigation keys must pass even when the box already holds two
            // characters.
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete || e.KeyCode == Keys.Tab || e.KeyCode == Keys.Left)
            {
                return;
            }
            else if ( this.SelectedText.Length > 0)
            {
                return;
            }

            // Caps entry at two characters by suppressing the key press. Typing over a selection
            // is still allowed so a full box can be overwritten.
            if (this.Text.Length == 2)
                e.SuppressKeyPress = true;
        }

    }
}
