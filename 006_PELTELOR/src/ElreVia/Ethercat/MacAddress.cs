using System;
using _3S.CoDeSys.Core.Commands;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// This class provides functionality for MAC address specific operations.
	/// </summary>
	public class MacAddress
    {
		/// <summary>
		/// Simple constructor.
		/// </summary>
		/// <param name="st">String with MAC address.</param>
		public MacAddress(string st)
        {
            SetMacAddress(st);
        }

		/// <summary>
		/// Simple constructor.
		/// </summary>
		public MacAddress()
        {
        }

		/// <summary>
		/// Initialize MAC address.
		/// </summary>
		/// <param name="b">MAC address as byte array.</param>
		public void SetMacAddress(byte[] b)
        {
            // The array is stored by reference and not copied. Later changes to the caller's array
            // change this address. Any length other than 6 marks the address invalid but keeps the
            // old bytes.
            if (b.Length == 6)
            {
                _adr = b;
                _bIsValid = true;
            }
            else
            {
                _bIsValid = false;
            }
        }

		/// <summary>
		/// Initialize MAC address.
		/// </summary>
		/// <param name="st">MAC as string, e.g. "0000E3FF0FD6".</param>
		public void SetMacAddress(string st)
        {
            // Accepts 12 hex digits, or 17 characters with separators at positions 2, 5, 8, 11 and
            // 14. The separator characters themselves are never checked.
            string stParsed = ParseMacAddress(st);

            if (stParsed != null)
            {
                byte[] mac = GetDataFromHexString(stParsed, 6);

                for (int i = 0; i < 6; i++)
                {
                    // Bytes are copied into the existing buffer. If that buffer is an array that
                    // came from SetMacAddress(byte[]), the caller's array is changed too.
                    _adr[i] = mac[i];
                }

                _bIsValid = true;
            }
            else
            {
                _bIsValid = false;
            }
        }

		/// <summary>
		/// Check if MAC address is valid.
		/// </summary>
		public bool IsValid
        {
            get
            {
                return _bIsValid;
            }
        }

		/// <summary>
		/// Get or set the first two bytes of the MAC address.
		/// </summary>
		public uint FirstDWord
        {
            get
            {
                if (IsValid)
                {
                    // Takes bytes 0 and 1 as a 16-bit value. Example: 00-00-E3-FF-0F-D6 gives
                    // 0x0000.
                    return (((uint)_adr[0]) << 8) + ((uint)_adr[1]);
                }

                return 0;
            }

            // Any set marks the address valid, even if the other half was never assigned.
            set
            {
                _adr[0] = (byte)((value & 0x0000FF00) >> 8);
                _adr[1] = (byte)(value & 0x000000FF);
                _bIsValid = true;
            }
        }

		/// <summary>
		/// Get or set the last four bytes of the MAC address.
		/// </summary>
		public uint SecondDWord
        {
            get
            {
                if (IsValid)
                {
                    // Takes bytes 2 to 5 big-endian. Example: E3 FF 0F D6 gives 0xE3FF0FD6.
                    return ((uint)_adr[2] << 24) + ((uint)_adr[3] << 16) + ((uint)_adr[4] << 8) + (uint)_adr[5];
                }

                return 0;
            }

            set
            {
                _adr[2] = (byte)((value & 0xFF000000) >> 24);
                _adr[3] = (byte)((value & 0x00FF0000) >> 16);
                _adr[4] = (byte)((value & 0x0000FF00) >> 8);
                _adr[5] = (byte)(value & 0x000000FF);
                _bIsValid = true;
            }
        }

		/// <summary>
		/// Returns the MAC address as string. Every byte is 2 characters in hex, upper case.
		/// For example, the returned value can be
		/// <list type="bullet">
		/// <item><description>0000E3FF0FD6</description></item>
		/// </list>
		/// </summary>
		/// <returns>Returns the MAC address as uppercase String.</returns>
		public string GetMacAddress()
        {
            if (!IsValid)
            {
                System.Diagnostics.Debug.Assert(false);
                return null;
            }

            string result = string.Empty;

            for (int i = 0; i < 6; i++)
            {
                // Each byte becomes two lowercase hex digits, for example 0x0F gives "0f". The
                // whole string is upper-cased at the end.
                result += _adr[i].ToString("x").PadLeft(2, '0');
            }

            return result.ToUpperInvariant();
        }

		/// <summary>
		/// Get MAC address as byte array.
		/// </summary>
		public byte[] GetMacAddressArray
        {
            get
            {
                // Returns the internal array, so a caller can change the stored address through
                // it.
                return _adr;
            }
        }

		/// <summary>
		/// Returns the MAC address as string. Every byte is 2 characters in hex, upper case.
		/// Bytes are separated by minus ('-').
		/// For example, the returned value can be
		/// <list type="bullet">
		/// <item><description>00-00-E3-FF-0F-D6</description></item>
		/// </list>
		/// </summary>
		/// <returns>Returns the MAC address as dashed string.</returns>
		public string GetDashedMacAddress()
        {
            if (!IsValid)
            {
                System.Diagnostics.Debug.Assert(false);
                return null;
            }

            string result = string.Empty;

            for (int i = 0; i < 6; i++)
            {
                result += _adr[i].ToString("x").PadLeft(2, '0');
            }

            // Each insert index counts the dashes already added, so a dash lands after every two
            // digits: 0000E3FF0FD6 becomes 00-00-E3-FF-0F-D6.
            result = result.Insert(2, "-").Insert(5, "-").Insert(8, "-").Insert(11, "-").Insert(14, "-");

            return result.ToUpperInvariant();
        }

		private string ParseMacAddress(string st)
        {
            // A null string throws here instead of returning null.
            if (st.Length == 12)
            {
                string upCase = st.ToUpperInvariant();

                for (int i = 0; i < 12; i++)
                {
                    char t = upCase[i];

                    if (!Char.IsDigit(t) && t != 'A' && t != 'B' && t != 'C' && t != 'D' && t != 'E' && t != 'F')
                    {
                        return null;
                    }
                }

                return upCase;
            }
            else if (st.Length == 17)
            {
                // Removes from the highest index down, so the earlier positions do not shift
                // before they are removed.
                string result = st.Remove(14, 1).Remove(11, 1).Remove(8, 1).Remove(5, 1).Remove(2, 1).ToUpperInvariant();

                for (int i = 0; i < 12; i++)
                {
                    char t = result[i];

                    if (!Char.IsDigit(t) && t != 'A' && t != 'B' && t != 'C' && t != 'D' && t != 'E' && t != 'F')
                    {
                        return null;
                    }
                }

                return result;
            }

            return null;
        }

        private byte[] GetDataFromHexString(string st, int length)
        {
            byte[] result = new byte[length];

            for (int i = 0; i < length; i++)
            {
                // The low nibble is read from the odd character and the high nibble from the even
                // one. Example: "D6" gives 0x06 | 0xD0 = 0xD6.
                char c = st[2 * i + 1];

                if (c >= '0' && c <= '9')
                {
                    result[i] = (byte)(c - '0');
                }
                else if (c >= 'a' && c <= 'f')
                {
                    result[i] = (byte)(0xa + (c - 'a'));
                }
                else if (c >= 'A' && c <= 'F')
                {
                    result[i] = (byte)(0xa + (c - 'A'));
                }
                else
                {
                    return null;
                }

                c = st[2 * i];

                if (c >= '0' && c <= '9')
                {
                    result[i] |= (byte)((c - '0') << 4);
                }
                else if (c >= 'a' && c <= 'f')
                {
                    result[i] |= (byte)((0xa + (c - 'a')) << 4);
                }
                else if (c >= 'A' && c <= 'F')
                {
                    result[i] |= (byte)((0xa + (c - 'A')) << 4);
                }
                else
                {
                    return null;
                }
            }

            return result;
        }

        private bool _bIsValid = false;
        private byte[] _adr = new byte[6];
    }

}
