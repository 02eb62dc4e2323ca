/*
 * Models one CANopen PDO slot: its id, CODESYS type class, PDO and mapping indices, direction and
 * description, plus the channels packed into it. AddChannels accepts a CanChannelWrapper only
 * while the summed bit sizes stay within 64 bits, and records the outcome in the channel's Added
 * flag. The type class parsed from the type text, together with the direction, gives the PDO
 * category and the CAN type code.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.Collections.Generic;
using DRAVEVIO.LegacyPLCNode.Properties;
using _3S.CoDeSys.EdsFiles;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class CopPdoEntry
    {
        internal CopPdoEntry(int nId, string stType, uint nPdoIndex, uint nMappingIndex, InputOutputsTypes inputOutputType, string stDescription)
        {
            _nId = nId;
            SetType(stType);
            _nPdoIndex = nPdoIndex;
            _nMappingIndex = nMappingIndex;
            _inputOutputType = inputOutputType;
            _stDescription = stDescription;
        }

        internal int Id
        {
            get
            {
                return _nId;
            }
        }

        internal bool AddChannels(CanChannelWrapper channel)
        {
            // A channel fits when the total after adding is at most 64. With 48 bits occupied, a
            // 16-bit channel is accepted (64) and a 32-bit one rejected (80). Added is overwritten
            // either way, so a rejected channel is marked not added even if it was marked before.
            if (channel.BitSize + GetOccupiedBitCount() <= BITSIZE)
            {
                channel.Added = true;
                _channels.Add(channel);
            }
            else
            {
                channel.Added = false;
            }
            return channel.Added;
        }

        internal UInt16 GetOccupiedBitCount()
        {
            // a PDO can handle 64 bits; now check how much of this space is already in use:
            UInt16 nUsedBits = 0;
            // Sums the BitSize of each packed channel; an empty PDO reports 0.
            foreach (CanChannelWrapper variable in _channels)
            {
                nUsedBits += variable.BitSize;
            }
            return nUsedBits;
        }

        internal InputOutputsTypes PdoClass
        {
            get
            {
                return _inputOutputType;
            }
        }

        internal PdoTypes PdoType
        {
            get
            {
                PdoTypes pdo = PdoTypes.Unkonwn;
                // Same mapping as CanChannelWrapper.PdoType: Byte is digital and Word analog,
                // Receive picks outputs and any other direction inputs, and other classes give
                // Unkonwn.
                switch (_type)
                {
                    case TypeClass.Byte:
                        if (_inputOutputType == InputOutputsTypes.Receive)
                            pdo = PdoTypes.DigOutputs;
                        else
                            pdo = PdoTypes.DigInputs;
                        break;
                    case TypeClass.Word:
                        if (_inputOutputType == InputOutputsTypes.Receive)
                            pdo = PdoTypes.AnaOutputs;
                        else
                            pdo = PdoTypes.AnaInputs;
                        break;
                    default:
                        pdo = PdoTypes.Unkonwn;
                        break;
                }
                return pdo;
            }
        }

        /// <summary>
        /// Only the type class is taken here; unlike CanChannelWrapper no size is stored, and
        /// capacity checks use the channels' own BitSize.
        /// </summary>
        internal void SetType(string stType)
        {
            //read the variable type
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stType, false, false, false, false);
            IParser parser = SystemInstances.LanguageModelMgr.CreateParser(scanner);
            ICompiledType comp = parser.ParseTypeDeclaration();
            _type = comp.Class;
        }

        internal CanTypeclass GetCanType()
        {
            CanTypeclass t;
            
            // Byte maps to C_BOOL, Word to C_UINT, and every other class to COMPLEX_TYPE.
            switch (_type)
                    {
                case TypeClass.Byte:
                        t = CanTypeclass.C_BOOL;
                        break;
                case TypeClass.Word:
                        t = CanTypeclass.C_UINT;
                        break;
                    default:
                        t = CanTypeclass.COMPLEX_TYPE;
                        break;
                    }
            return t;
        }

        internal CanChannelWrapper GetChannel(UInt32 nIndex)
        {
            // An out-of-range index returns null instead of throwing.
            if (nIndex < _channels.Count)
                return _channels[(int) nIndex];
            return null;
        }

        internal bool InUse
        {
            get
            {
                return _channels.Count > 0;
            }
        }

        internal UInt32 PdoIndex
        {
            get
            {
                return _nPdoIndex;
            }
        }

        internal UInt32 MappingIndex
        {
            get
            {
                return _nMappingIndex;
            }
        }

        internal string Description
        {
            get
            {
                return _stDescription;
            }
        }

        internal int ChannelCount
        {
            get
            {
                return _channels.Count;
            }
        }

        /// <summary>
        /// Empties the list but leaves each removed channel's Added flag as it was.
        /// </summary>
        internal void ResetChannels()
        {
            _channels.Clear();
        }

        private string _stDescription;
        private int _nId;
        private TypeClass _type;
        private uint _nPdoIndex;
        private uint _nMappingIndex;
        private InputOutputsTypes _inputOutputType;
        private List<CanChannelWrapper> _channels = new List<CanChannelWrapper>();

        private const int BITSIZE = 64;  // a PDO in CANopen has 64 bits max.
    }
}
