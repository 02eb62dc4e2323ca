using System;
using System.Text;
using System.IO;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Defines header of IO-Configuration in compliance with PLC-Open Standard
    /// </summary>
    public class Header
    {
        private int _nVersion;
        private int _nHeaderSize;
        private int _nOffsetIoConfigConnectroList;
        private int _nOffsetIoConfigParameterList;
        private int _nOffsetDataArea;
        private int _nTotalSize = 0;
        /// <summary>
        /// Creates a Header object and sets Version and HeaderSize.
        /// </summary>
        /// <param name="nVersion">Version number of objects data layout</param>
        public Header(int nVersion)
        {
            _nVersion = nVersion;
            // The header is six 4-byte big-endian ints, 6 × 4 = 24 bytes; SetConnectorOffsets
            // assumes this size.
            _nHeaderSize = 24;
        }
        /// <summary>
        /// Sets the total size of the IO-Configuration
        /// </summary>
        public int TotalSize
        {
            set { _nTotalSize = value; }
        }

        /// <summary>
        /// Writes the Header to the stream
        /// </summary>
        /// <param name="configurationStream">Stream the header will be written on</param>
        public void WriteToStream(FileStream configurationStream)
        {
            /*Create array for data to be saved*/
            byte[] bufferByteArray = new byte[this._nHeaderSize];
            int Offset = 0;
            /*Revers the order of the bytes because they should be saved in big endian format*/
            byte[] arrayVersion = BitConverter.GetBytes(this._nVersion);
            Array.Reverse(arrayVersion);
            byte[] arrayHeaderSize = BitConverter.GetBytes(this._nHeaderSize);
            Array.Reverse(arrayHeaderSize);
            byte[] arrayTotalSize = BitConverter.GetBytes(this._nTotalSize);
            Array.Reverse(arrayTotalSize);
            // The connector-list offset written is always the header size, since the connector
            // list directly follows the header; the value set through OffsetIoConfigConnectroList
            // is ignored.
            byte[] arrayOffsetIoConfigConnectroList = BitConverter.GetBytes(this._nHeaderSize);
            Array.Reverse(arrayOffsetIoConfigConnectroList);
            byte[] arrayOffsetIoConfigParameterList = BitConverter.GetBytes(this._nOffsetIoConfigParameterList);
            Array.Reverse(arrayOffsetIoConfigParameterList);
            byte[] arrayOffsetDataArea = BitConverter.GetBytes(this._nOffsetDataArea);
            Array.Reverse(arrayOffsetDataArea);
            /*Copy the bytes to the array in correct order*/
            Array.Copy(arrayVersion, 0, bufferByteArray, Offset, arrayVersion.Length);
            Offset += arrayVersion.Length;
            Array.Copy(arrayHeaderSize, 0, bufferByteArray, Offset, arrayHeaderSize.Length);
            Offset += arrayHeaderSize.Length;
            Array.Copy(arrayTotalSize, 0, bufferByteArray, Offset, arrayTotalSize.Length);
            Offset += arrayTotalSize.Length;
            Array.Copy(arrayOffsetIoConfigConnectroList, 0, bufferByteArray, Offset, arrayOffsetIoConfigConnectroList.Length);
            Offset += arrayOffsetIoConfigConnectroList.Length;
            Array.Copy(arrayOffsetIoConfigParameterList, 0, bufferByteArray, Offset, arrayOffsetIoConfigParameterList.Length);
            Offset += arrayOffsetIoConfigParameterList.Length;
            Array.Copy(arrayOffsetDataArea, 0, bufferByteArray, Offset, arrayOffsetDataArea.Length);
            Offset += arrayOffsetDataArea.Length;
            // The header always goes to the start of the stream, so it can be written after the
            // rest of the file once TotalSize and the offsets are known.
            configurationStream.Position = 0;
            configurationStream.Write(bufferByteArray, 0, bufferByteArray.Length);
            // Offset ends at 24 when all six fields were copied; the -1 result is never used.
            if (this._nHeaderSize != Offset) Offset = -1;
        }
        public int OffsetIoConfigConnectroList
        {
            set { _nOffsetIoConfigConnectroList = value; }
        }
        public int OffsetIoConfigParameterList
        {
            set { _nOffsetIoConfigParameterList = value; }
        }
        public int OffsetDataArea
        {
            set { _nOffsetDataArea = value; }
        }
    }

}
