/*
 * Reads unsigned integers, single bytes, raw text and hex from fixed offsets of one byte array
 * held by reference, and formats IP values and bit fields. BigEndianConversion, true by default,
 * decides whether multi-byte reads reverse the bytes before BitConverter sees them.
 */
using System;
using System.Collections; //for Bitmanipulation

namespace GarteDor
{
    /// <summary>
    /// Class provides methods for easier data manipulation of byte arrays.
    /// </summary>
    public class ArrayResolver
    {
        private byte[] array;
        private bool bigEndian = true;

        public ArrayResolver(byte[] array)
        {
            this.array = array;
        }

        public bool BigEndianConversion
        {
            get 
            { 
                return bigEndian; 
            }
            set 
            { 
                bigEndian = value; 
            }
        }



        /// <summary>
        /// With BigEndianConversion true the bytes reach BitConverter in array order, so on a
        /// little-endian host {0x12, 0x34} reads as 0x3412; with false they are reversed first and
        /// read as 0x1234. An offset too close to the array end makes Array.Copy throw.
        /// </summary>
        public ushort ToUInt16(int startPosition)
        {
            byte[] tempGet = new byte[2];
            Array.Copy(array, startPosition, tempGet, 0, 2);
		    if(BigEndianConversion == false) 
            {
                Array.Reverse(tempGet);
            }
            return BitConverter.ToUInt16(tempGet,0);
        }

        /// <summary>
        /// Same ordering rule as ToUInt16, applied to four bytes.
        /// </summary>
        public uint ToUInt32(int startPosition)
        {
            byte[] tempGet = new byte[4];
            Array.Copy(array, startPosition, tempGet, 0, 4);
            if (BigEndianConversion == false)
            {
                Array.Reverse(tempGet);
            }
            return BitConverter.ToUInt32(tempGet, 0);
        }

        public byte ToByte(int startPosition)
        {
            return array[startPosition];
        }
        
        /// <summary>
        /// Each byte becomes the char with the same code, 0 to 255, so no text encoding is applied
        /// and zero bytes stay in the string.
        /// </summary>
        public string CharArrayToString(int startPosition, int length)
        {
            byte[] tempGet = new byte[length];
            Array.Copy(array, startPosition, tempGet, 0, length);
            string locStr = "";
            foreach(byte value in tempGet)
            {
                locStr += (char)value;
            }
            return locStr;
        }

        public string CharArrayToStringHEX(int startPosition, int length)
        {
            byte[] tempGet = new byte[length];
            Array.Copy(array, startPosition, tempGet, 0, length);
            string locStr = "";
            foreach(byte value in tempGet)
            {
                // Uses "X2", so every byte gives two digits: {0x0A, 0xFF}
                // becomes "0AFF".
                locStr += value.ToString("X2");
            }
            return locStr;
        }

        public string IPAddrToString(uint IpAddr)
        {
            string tempGet = String.Empty;
            uint temp;
            temp = IpAddr >> 24;
            tempGet += temp.ToString();
            tempGet += ".";
            temp = (IpAddr & 0x00FF0000) >> 16;
            tempGet += temp.ToString();
            tempGet += ".";
            temp = (IpAddr & 0x0000FF00) >> 8;
            tempGet += temp.ToString();
            tempGet += ".";
            temp = IpAddr & 0x000000FF;
            tempGet += temp.ToString();
            return tempGet;
        }

        /// <summary>
        /// Converts a byte to a bit representation in a character array
        /// </summary>
        /// <param name="b">represents the byte that should be converted</param>
        public string ToStringBitField(byte b)
        {
            char[] value = new char[8];

            // BitArray puts the least significant bit at index 0, so the string starts with bit 0:
            // 0x01 gives "10000000" and 0x80 gives "00000001".
            BitArray ba = new BitArray(new byte[] { b });

            for (int i = 0; i < 8; i++)
            {
                if (ba[i])
                {
                    value[i] = '1';
                }
                else
                {
                    value[i] = '0';
                }
            }

            return new string(value);
        }
    }
}
