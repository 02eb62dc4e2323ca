/*
 * Edits an unsigned 32-bit value in a spin box that shows decimal text or, when Hexadecimal is
 * set, uppercase hex prefixed with "16#". The value, limits and step live in the control's own
 * decimal fields, and new members hide the base Value, Minimum and Maximum so that reads and
 * writes go to those fields. Typed text reaches the fields only through ParseValue, which the
 * Value getter and ValidateEditText call. UpdateEditText writes the stored value back to the text
 * box. Return, leaving the control and losing focus all validate the text, and Escape restores it
 * from the stored value.
 */
namespace PELTELOR.ElreVia.Ethercat.Controls
{
	using System;
	using System.Windows.Forms;
	
	// vereinfachte Version der Editierung von Muss zu Mussfeldern
	public class NumericalHexControl : NumericUpDown
	{
		private decimal _uiValue = default(decimal);
		public void ResetValue()
		{
			_uiValue = default(decimal);
		}
		/// <summary>
		/// Reset and ShouldSerialize pairs follow the WinForms designer naming pattern, so the
		/// designer writes Value only when it is not zero.
		/// </summary>
		public bool ShouldSerializeValue()
		{
			return _uiValue != default(decimal);
		}
		public new decimal Value
		{
			get
			{
				// Parses the current text first, so a read returns what was typed even before
				// validation; text that does not parse leaves the last value.
				ParseValue();
				return _uiValue;
			}
			set
			{
				// Out-of-range values are clamped rather than rejected: with Maximum 255, setting
				// 300 stores 255, rewrites the text and raises ValueChanged.
				if(_uiValue != value)
                {
                    Decimal decRetVal = value;
                    if(decRetVal > _uiMaximum)
                    {
                        decRetVal = _uiMaximum;
                    }

                    if(decRetVal < _uiMinimum)
                    {
                        decRetVal = _uiMinimum;
                    }
                    
                    _uiValue = decRetVal;
					UpdateEditText();
					OnValueChanged(EventArgs.Empty);
				}
			}
		}
		
		private void ParseValue()
		{
			System.Globalization.NumberStyles nStyle = System.Globalization.NumberStyles.Number;
			
			string sValue = base.Text;
			
			// Text such as "16#1F" is parsed as hex once the prefix is stripped, giving 31,
			// whatever Hexadecimal is set to. Any other text is parsed as decimal, so a negative
			// or non-numeric entry fails and the value is kept.
			if(sValue.Contains("16#"))
			{
				sValue = sValue.Replace("16#","");
				nStyle = System.Globalization.NumberStyles.HexNumber;
			}
			
			uint _uiVal;
			
			if(uint.TryParse(sValue, nStyle, null, out _uiVal))
			{
				if(_uiVal > _uiMaximum)
                {
					_uiVal = (uint)_uiMaximum;
                }

                if(_uiVal < _uiMinimum)
                {
                    _uiVal = (uint)_uiMinimum;
                }

				this._uiValue = _uiVal;
			}
		}

		private decimal _uiMinimum = default(decimal);
		public void ResetMinimum()
		{
			_uiMinimum = default(decimal);
		}
		public bool ShouldSerializeMinimum()
		{
			return _uiMinimum != default(decimal);
		}
		public new decimal Minimum
		{
			get
			{
				return _uiMinimum;
			}
			set
			{
				if(_uiMinimum != value)
				{
					_uiMinimum = value;
					if(_uiValue < _uiMinimum)
					{
						_uiValue = _uiMinimum;
						OnValueChanged(EventArgs.Empty);
					}
					UpdateEditText();
				}
			}
		}

		/// <summary>
		/// Defaults to the uint maximum, the largest value ParseValue can produce.
		/// </summary>
		private decimal _uiMaximum = 0xFFFFFFFF;
		public void ResetMaximum()
		{
			_uiMaximum = 4294967295M;
		}
		public bool ShouldSerializeMaximum()
		{
			return _uiMaximum != 4294967295M;
		}
		public new decimal Maximum
		{
			get
			{
				return _uiMaximum;
			}
			set
			{
				if(_uiMaximum != value)
				{
					_uiMaximum = value;
					if(_uiValue > _uiMaximum)
					{
						_uiValue = _uiMaximum;
						OnValueChanged(EventArgs.Empty);
					}
					UpdateEditText();
				}
			}
		}
		
		private decimal _uiIncrement = 1;
		public void ResetIncrement()
		{
			_uiIncrement = 1;
		}
		public bool ShouldSerializeIncrement()
		{
			return _uiIncrement != 1;
		}
		public decimal Increment
		{
			get
			{
				return _uiIncrement;
			}
			set
			{
				_uiIncrement = value;
			}
		}

		/// <summary>
		/// Validates pending text before stepping, so the step starts from the typed value. The
		/// Value setter clamps, so stepping below Minimum stops at Minimum.
		/// </summary>
		public override void DownButton()
		{
			ValidateEditText();
			Value -= Increment;
			base.DownButton();
		}
		public override void UpButton()
		{
			ValidateEditText();
			Value += Increment;
			base.UpButton();
		}
		public override string Text
		{
			get
			{
				if(Hexadecimal)
                    return "16#" + Convert.ToString((uint)_uiValue, 16).ToUpperInvariant();
				else
                    return _uiValue.ToString();
			}
			// Assignments are ignored; the shown text comes only from the stored value through
			// UpdateEditText.
			set
			{
				// nop !
			}
		}
		protected override void UpdateEditText()
		{
				if(Hexadecimal)
                    base.Text = "16#" + Convert.ToString((uint)_uiValue, 16).ToUpperInvariant();
				else
                    base.Text = _uiValue.ToString();

			base.UpdateEditText();
		}
		/// <summary>
		/// Raises ValueChanged on every validation, even when the text left the value unchanged.
		/// </summary>
		protected override void ValidateEditText()
		{
			ParseValue();
			base.ValidateEditText();
			OnValueChanged(EventArgs.Empty);
		}
		protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
		{
			TextBox txtBox = (source as TextBox);
			
			// The first '#' returns before the base handler and so gets through; once the text
			// holds a '#', any further '#' goes to the base handler like any other key.
			if (e.KeyChar == '#')
			{
				if(!txtBox.Text.Contains("#"))
					return;
			}
			
			if (e.KeyChar == (char)Keys.Return)
				ValidateEditText();
			if (e.KeyChar == (char)Keys.Escape)
				UpdateEditText();
			
			base.OnTextBoxKeyPress(source, e);
		}
		protected override void OnLeave(System.EventArgs e)
		{
		   base.OnLeave(e);
		   ValidateEditText();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			ValidateEditText();
			base.OnLostFocus(e);
		}

	}
}
