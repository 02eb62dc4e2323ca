/*
 * Holds one record-data entry and serialises it as an 8-byte big-endian header followed by the raw
 * payload. The header holds Index (2 bytes), TransferSequence (2) and RecordDataLength (4). The
 * length field is written as set and is not derived from the payload.
 */
using System;
using System.Collections;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class RecordDataItem
    {
        #region Attributes
        private ushort _uiIndex = 0;
        private ushort _uiTransferSequence = 0;
        /// <summary>
        /// Set independently of _abyRecordData, so keeping it equal to the payload length is up to
        /// the caller.
        /// </summary>
        private uint _udiRecordDataLength = 0;
        private byte[] _abyRecordData = null;
        #endregion

        #region Acessors

        public ushort Index
        {
            get
            {
                return _uiIndex;
            }
            set
            {
                _uiIndex = value;
            }
        }
        public ushort TransferSequence
        {
            get
            {
                return _uiTransferSequence;
            }
            set
            {
                _uiTransferSequence = value;
            }
        }
        public uint RecordDataLength
        {
            get
            {
                return _udiRecordDataLength;
            }
            set
            {
                _udiRecordDataLength = value;
            }
        }
        public byte[] RecordData
        {
            get
            {
                return _abyRecordData;
            }
            set
            {
                _abyRecordData = value;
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
            ArrayList memberAL = new ArrayList();

            byte [] arBytes = BitConverter.GetBytes(Index);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(TransferSequence);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            // RecordDataLength is 4 bytes wide, so the payload starts at offset 8.
            arBytes = BitConverter.GetBytes(RecordDataLength);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            /// do not reverse this array - according to sequence
            if( RecordData != null)
            {
                // The payload is appended as given; with a null payload the result is only the 8
                // header bytes.
                byte [] blub = RecordData;
                memberAL.AddRange(blub);
            }

            /// transform to a single array

            byte[] retBytes = new byte[memberAL.Count];
            // A 3-byte payload gives 11 bytes in total.
            memberAL.CopyTo(retBytes);

            return retBytes;
        }
        #endregion
    }
}
