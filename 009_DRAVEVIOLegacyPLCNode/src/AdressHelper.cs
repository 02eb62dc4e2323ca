/*
 * Parses an IEC direct address such as %IX2.3.5 and turns it into an offset counted in bits. The
 * constructor reads the size letter first, because deciding between flat and hierarchical
 * addressing depends on it. GetOffset then uses both stored results on the text after the first
 * three characters. Hierarchical addresses add a base block computed from the first number, while
 * flat ones are plain multiples of the element size.
 */
using System;
using IEC = _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// handling direct adressing of LocPLM.Plc.DirectAccess 
    /// at the moment no arrays and pointer are adressed
    /// </summary>
    class AdressHelper
    {
        /// <summary>
        /// flat is the enum's default value, so an address whose size is DVSIZE_NONE, which no case
        /// in SetAdrLevel handles, stays flat.
        /// </summary>
        private enum AdressLevel {flat = 0, hierachic = 1};

        private AdressLevel _adrLevel;
        /// <summary>
        /// Full address text including the leading %, the area letter and the size letter;
        /// GetOffset skips exactly those three characters.
        /// </summary>
        private string _stAdress;
        private DirectVariableSize _variableSize;

        /// <summary>
        /// store the adress information
        /// </summary>
        public AdressHelper(string stAdress)
        {
            _stAdress = stAdress;

            // Must run before SetAdrLevel, which receives _variableSize; swapping the calls would
            // classify the address with the field's default value instead of the parsed size.
            this.SetVariableSize(_stAdress);
            this.SetAdrLevel(_stAdress, _variableSize);
        }

        /// <summary>
        /// check the adress level (flat / hierarchic)
        /// </summary>
        private void SetAdrLevel(string stAdress, DirectVariableSize variableSize)
        {
            // counts the partitions of a adress
            int nAdrLevel = stAdress.Split('.').Length;
                       
            // resolve flat or hierachical adress and mark it
            switch (variableSize)
            {
                case IEC.DirectVariableSize.DVSIZE_BIT:
                    // A bit address is hierarchical only with three dot-separated parts: %IX1.2.3
                    // is hierarchical, while %IX1.2 has two parts and is flat.
                    if (nAdrLevel == 3)
                        _adrLevel = AdressLevel.hierachic;
                    else
                        _adrLevel = AdressLevel.flat;
                    break;
                // Byte, word, dword and lword addresses are hierarchical with two parts, e.g.
                // %IB1.2, and flat otherwise, e.g. %IB4.
                case IEC.DirectVariableSize.DVSIZE_BYTE:
                    if (nAdrLevel == 2)
                        _adrLevel = AdressLevel.hierachic;
                    else
                        _adrLevel = AdressLevel.flat;
                    break;
                case IEC.DirectVariableSize.DVSIZE_DWORD:
                    if (nAdrLevel == 2)
                        _adrLevel = AdressLevel.hierachic;
                    else
                        _adrLevel = AdressLevel.flat;
                    break;
                case IEC.DirectVariableSize.DVSIZE_LWORD:
                    if (nAdrLevel == 2)
                        _adrLevel = AdressLevel.hierachic;
                    else
                        _adrLevel = AdressLevel.flat;
                    break;
                
                case IEC.DirectVariableSize.DVSIZE_WORD:
                    if (nAdrLevel == 2)
                        _adrLevel = AdressLevel.hierachic;
                    else
                        _adrLevel = AdressLevel.flat;
                    break;
            }
        }

        /// <summary>
        /// determine the variable size of a adress
        /// </summary>
        private void SetVariableSize(string stAdress)
        {
            // symbol of datatype is 3th sign: %IX0.0.0 (pos 2)
            // only get ist from char
            switch (stAdress[2])
            {
                // Reads index 2 of the full text, so the address needs at least three characters;
                // a lower-case letter matches no case here.
                case 'X':
                    _variableSize = IEC.DirectVariableSize.DVSIZE_BIT;
                    break;
                case 'B':
                    _variableSize = IEC.DirectVariableSize.DVSIZE_BYTE;
                    break;
                case 'D':
                    _variableSize = IEC.DirectVariableSize.DVSIZE_DWORD;
                    break;
                case 'L':
                    _variableSize = IEC.DirectVariableSize.DVSIZE_LWORD;
                    break;
                case 'W':
                    _variableSize = IEC.DirectVariableSize.DVSIZE_WORD;
                    break;
                // Unknown letters give DVSIZE_NONE, for which GetOffset adds no size-based term.
                default:
                    _variableSize = IEC.DirectVariableSize.DVSIZE_NONE;
                    break;
            }
        }

        /// <summary>
        /// calculate adress offset
        /// </summary>
        /// <returns>-1 if parsing failed else offset</returns>
        public int GetOffset()
        {
            // split off the position of the startsymbol %IX0.0 ==> IX0.0.0
            string stAdress = _stAdress.Substring(3);
            // For %IX2.3.5 the parts are 2, 3 and 5. Split always returns at least one element, so
            // only more than three parts fail the check below.
            string [] stValuePart = stAdress.Split('.');
            
            // 2 for hierachical or 1 for flat
            if (stValuePart.Length < 1 || stValuePart.Length > 3)
                return -1;

            // Accumulates bits, not bytes.
            int nRelativeOffset = 0; // in bit
            int nByteOffset = int.Parse(stValuePart[0]);
            
            // hierachical addressing
            if (_adrLevel == AdressLevel.hierachic)
            {
                // The block base is (first part + 1) × 4096 bytes, expressed in bits; for %IX2.3.5
                // that is 3 × 4096 × 8 = 98304.
                nRelativeOffset = (nByteOffset + 1) * 4096 * 8;
                // In hierarchical addresses the second part is scaled by the element size rather
                // than taken as a bit number.
                int nBitOffset = int.Parse(stValuePart[1]);

                switch (_variableSize)
                {
                    case DirectVariableSize.DVSIZE_BIT:
                        nRelativeOffset += nBitOffset * 8;
                        // Only the bit case reads a third part: %IX2.3.5 adds 3 × 8 = 24 and then
                        // 5, giving 98333.
                        nRelativeOffset += int.Parse(stValuePart[2]);
                        break;
                    case DirectVariableSize.DVSIZE_BYTE:
                        nRelativeOffset += nBitOffset * 8;
                        break;
                    case DirectVariableSize.DVSIZE_WORD:
                        nRelativeOffset += nBitOffset * 2 * 8;
                        break;
                    case DirectVariableSize.DVSIZE_DWORD:
                        nRelativeOffset += nBitOffset * 4 * 8;
                        break;
                    case DirectVariableSize.DVSIZE_LWORD:
                        nRelativeOffset += nBitOffset * 8 * 8;
                        break;
                    default:
                        break;
                }
            }
            else // flat adressing
            {
                // Flat offsets start at 0: %IW4 gives 4 × 2 × 8 = 64 bits, and %IX1.2 gives 1 × 8
                // + 2 = 10.
                switch (_variableSize)
                {
                    case DirectVariableSize.DVSIZE_BIT:
                        nRelativeOffset += nByteOffset * 8;
                        // A flat bit address must carry a second part, because index 1 is read
                        // here.
                        nRelativeOffset += int.Parse(stValuePart[1]);
                        break;
                    case DirectVariableSize.DVSIZE_BYTE:
                        nRelativeOffset += nByteOffset * 8;
                        break;
                    case DirectVariableSize.DVSIZE_WORD:
                        nRelativeOffset += nByteOffset * 2 * 8;
                        break;
                    case DirectVariableSize.DVSIZE_DWORD:
                        nRelativeOffset += nByteOffset * 4 * 8;
                        break;
                    case DirectVariableSize.DVSIZE_LWORD:
                        nRelativeOffset += nByteOffset * 8 * 8;
                        break;
                    default:
                        break;
                }
            }

            // The offset is in bits; a non-numeric part throws from int.Parse rather than
            // returning -1, and DVSIZE_NONE yields 0 or the block base.
            return nRelativeOffset;
        }
    }
}
