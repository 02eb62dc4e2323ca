/*
 * Describes a virtual submodule and serialises it into one big-endian byte sequence for transfer.
 * The fields are written in this order: ident number (4 bytes), subslot (2), Api (4) and profisafe
 * flag (1). Then come the 19-byte IsochroneMode block when one is set, the record-data count (2),
 * the properties (2), the two IO lengths (1 each) and every RecordDataItem block. Without the
 * optional parts the result is 17 bytes, and with the isochrone block it is 36.
 */
using System;
using System.Collections;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class VirtualSubmodule
    {
		#region Attributes

        private uint _uidSubmoduleIdentNumber = 0;          /// see table 13 of design docu
        private ushort _uiSubslotNumber = 0;                /// should be the same number as the index of the subslot
        private uint _udiApi = 0;                           /// standard api = 0, other possible
        private bool _bProfisafeSupported = false;          /// should be false - only gsd modules can support profisafe
        private IsochroneMode _isochroneMode = null;        /// only optional for pnio modules
        private ushort _uidSubmoduleProperties;             /// see table 14 of design docu
        private byte _uiLengthIoPs = 0;
        private byte _uiLengthIoCs = 0;
        private ushort _uiNumberOfRecordData = 0;           /// only gsd modules can support record data
        /// <summary>
        /// Its length is not tied to _uiNumberOfRecordData; GetMembersByteWise writes the count as
        /// set and then every array element.
        /// </summary>
        private RecordDataItem[] _recordDataItem = null;
        #endregion

		#region Accessors

        public uint SubmoduleIdentNumber
        {
            get
            {
                return _uidSubmoduleIdentNumber;
            }
            set
            {
                _uidSubmoduleIdentNumber = value;
            }
        }
        public ushort SubslotNumber
        {
            get
            {
                return _uiSubslotNumber;
            }
            set
            {
                _uiSubslotNumber = value;
            }
        }
        public uint Api
        {
            get
            {
                return _udiApi;
            }
            set
            {
                _udiApi = value;
            }
        }
        public bool ProfisafeSupported
        {
            get
            {
                return _bProfisafeSupported;
            }
            set
            {
                _bProfisafeSupported = value;
            }
        }
        public IsochroneMode IsochroneMode
        {
            get
            {
                return _isochroneMode;
            }
            set
            {
                _isochroneMode = value;
            }
        }
        public ushort SubmoduleProperties
        {
            get
            {
                return _uidSubmoduleProperties;
            }
            set
            {
                _uidSubmoduleProperties = value;
            }
        }
        public byte LengthIoPs
        {
            get
            {
                return _uiLengthIoPs;
            }
            set
            {
                _uiLengthIoPs = value;
            }
        }
        public byte LengthIoCs
        {
            get
            {
                return _uiLengthIoCs;
            }
            set
            {
                _uiLengthIoCs = value;
            }
        }
        public ushort NumberOfRecordData
        {
            get
            {
                return _uiNumberOfRecordData;
            }
            set
            {
                _uiNumberOfRecordData = value;
            }
        }
        public RecordDataItem[] RecordDataItem
        {
            get
            {
                return _recordDataItem;
            }
            set
            {
                _recordDataItem = value;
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
            // BitConverter returns host order, so each reversal gives big-endian on a
            // little-endian host; SubmoduleIdentNumber 0x00000102 becomes 00 00 01 02.
            ArrayList memberAL = new ArrayList();

            byte [] arBytes = BitConverter.GetBytes(SubmoduleIdentNumber);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(SubslotNumber);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(Api);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            // One byte, 1 or 0, so reversing it changes nothing.
            arBytes = BitConverter.GetBytes(ProfisafeSupported);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            // No marker shows whether this block is present; only the total length differs, by 19
            // bytes.
            if (IsochroneMode != null)
                memberAL.AddRange(IsochroneMode.GetMembersByteWise());

            // The record count is written before SubmoduleProperties, which differs from the order
            // in which the fields are declared.
            arBytes = BitConverter.GetBytes(NumberOfRecordData);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(SubmoduleProperties);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            // These bytes are added as single elements and need no reversal.
            memberAL.Add(LengthIoPs);
            memberAL.Add(LengthIoCs);

            if (RecordDataItem != null)
            {
                // Item blocks follow in array order, each sized 8 bytes plus its payload.
                foreach (RecordDataItem item in RecordDataItem)
                    memberAL.AddRange(item.GetMembersByteWise());
            }

            /// transform to a single array

            byte[] retBytes = new byte[memberAL.Count];
            // CopyTo into byte[] works because every element added, including the nested blocks'
            // contents, is a byte.
            memberAL.CopyTo(retBytes);

            return retBytes;

        }

        #endregion

    }
}
