/*
 * Holds the timing values and a required flag of an isochronous mode and packs them into a 19-byte
 * big-endian sequence. The fields go out as three 2-byte ushorts, three 4-byte uints, then one
 * byte for the flag. VirtualSubmodule embeds this block whole when its IsochroneMode is set.
 */
using System;
using System.Collections;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class IsochroneMode
    {
        #region Attributes

        /// <summary>
        /// The field widths fix the serialised layout: changing a ushort to uint here moves every
        /// later byte in GetMembersByteWise.
        /// </summary>
        private ushort _uiT_DC_Base;
        private ushort _uiT_DC_Min;
        private ushort _uiT_DC_Max;
        private uint _udiT_IO_Base;
        private uint _udiT_IO_InputMin;
        private uint _udiT_IO_OutputMin;
        private bool _bIsochroneModeRequired;

        #endregion

        #region Accessors

        public ushort T_DC_Base
        {
            get
            {
                return _uiT_DC_Base;
            }
            set
            {
                _uiT_DC_Base = value;
            }
        }
        public ushort T_DC_Min
        {
            get
            {
                return _uiT_DC_Min;
            }
            set
            {
                _uiT_DC_Min = value;
            }
        }
        public ushort T_DC_Max
        {
            get
            {
                return _uiT_DC_Max;
            }
            set
            {
                _uiT_DC_Max = value;
            }
        }
        public uint T_IO_Base
        {
            get
            {
                return _udiT_IO_Base;
            }
            set
            {
                _udiT_IO_Base = value;
            }
        }
        public uint T_IO_InputMin
        {
            get
            {
                return _udiT_IO_InputMin;
            }
            set
            {
                _udiT_IO_InputMin = value;
            }
        }
        public uint T_IO_OutputMin
        {
            get
            {
                return _udiT_IO_OutputMin;
            }
            set
            {
                _udiT_IO_OutputMin = value;
            }
        }
        public bool IsochroneModeRequired
        {
            get
            {
                return _bIsochroneModeRequired;
            }
            set
            {
                _bIsochroneModeRequired = value;
            }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Member function returns a byte-array of the communication-relevant members, which contain
        /// numbers persisted as little-endian, in big-endian!
        /// </summary>
        internal byte[] GetMembersByteWise()
        {
            // BitConverter gives host byte order, so each reversal yields big-endian on a
            // little-endian host; for example, T_DC_Base 0x0020 becomes bytes 00 20.
            ArrayList memberAL = new ArrayList();

            byte [] arBytes = BitConverter.GetBytes(T_DC_Base);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(T_DC_Min);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(T_DC_Max);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            // T_IO_Base starts at byte offset 6, after the three 2-byte values.
            arBytes = BitConverter.GetBytes(T_IO_Base);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(T_IO_InputMin);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(T_IO_OutputMin);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            // A bool converts to one byte, 1 for true and 0 for false, so the reversal leaves it
            // unchanged and the flag is the final byte, at offset 18.
            arBytes = BitConverter.GetBytes(IsochroneModeRequired);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);


            /// transform to a single array

            byte[] retBytes = new byte[memberAL.Count];
            // CopyTo into byte[] works because every element added is a byte.
            memberAL.CopyTo(retBytes);

            return retBytes;
        }

        #endregion
    }
}
