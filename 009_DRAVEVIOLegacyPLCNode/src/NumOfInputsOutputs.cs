/*
 * Holds input and output counts that can be set but not read back, and serialises them as two
 * big-endian ushorts, 4 bytes in all. Counts never set are written as zero.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class NumOfInputsOutputs : IProfiNetParameter
    {
        private ushort _nNumOfInputs;
        private ushort _nNumOfOutputs;

        internal NumOfInputsOutputs()
        {
        }

        #region Properties
        internal ushort Inputs
        {
            set { _nNumOfInputs = value; }
        }

        internal ushort Outputs
        {
            set { _nNumOfOutputs = value; }
        }
        #endregion

        #region ToBytes
        /// <summary>
        /// Inputs 3 and Outputs 258 give bytes 00 03 01 02 on a little-endian host.
        /// </summary>
        public byte[] GetMemberByteWise()
        {
            ArrayList memberAL = new ArrayList();

            byte[] arBytes = BitConverter.GetBytes(_nNumOfInputs);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            arBytes = BitConverter.GetBytes(_nNumOfOutputs);
            Array.Reverse(arBytes);
            memberAL.AddRange(arBytes);

            /// transform to a single array
            byte[] retBytes = new byte[memberAL.Count];
            memberAL.CopyTo(retBytes);
            return retBytes;
        }
        #endregion

    }
}
