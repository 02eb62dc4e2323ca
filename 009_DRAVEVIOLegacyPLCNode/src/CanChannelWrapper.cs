/*
 * Describes one CAN process-data channel read from a module description: its id, text, CODESYS
 * type class, size in bits, direction, and whether a PDO has already taken it. The type text is
 * parsed through the CODESYS language model to get both the type class and the bit size. The type
 * class combined with the direction picks the PDO category. CopPdoEntry.AddChannels reads BitSize
 * and sets Added when it packs channels into a 64-bit PDO.
 */
using System;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class CanChannelWrapper
    {
        private string _stDescription;
        private int _nId;
        private UInt16 _nSize;
        private TypeClass _type;
        private InputOutputsTypes _pdoType;
        private bool _bAdded;

        /// <summary>
        /// Only the direction is set here; the id stays 0, the size 0 and the description null
        /// until SetType or the setters fill them.
        /// </summary>
        internal CanChannelWrapper(InputOutputsTypes pdoType)
        {
            _pdoType = pdoType;
        }

        internal CanChannelWrapper(string stDescription, int nId, string stType, InputOutputsTypes pdoType)
        {
            _stDescription = stDescription;
            _nId = nId;
            _pdoType = pdoType;
            SetType(stType);
        }

        internal int Id
        {
            get
            {
                return _nId;
            }
        }

        internal void SetType(string stType)
        {
            //reading the variable type
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stType, false, false, false, false);
            IParser parser = SystemInstances.LanguageModelMgr.CreateParser(scanner);
            ICompiledType comp = parser.ParseTypeDeclaration();
            _type = comp.Class;
	        // The compiled size is scaled by 8 into bits, so a size of 2 becomes BitSize 16. The
	        // cast to UInt16 is unchecked, so a very large size wraps.
	        _nSize = (UInt16)(comp.Size(null) * 8);
        }

        /// <summary>
        /// Returns/Sets the variable type size in bit
        /// </summary>
        public UInt16 BitSize
        {
            get { return _nSize; }
            set { _nSize = value; }
        }

        /// <summary>
        /// Returns/Sets the description of the channel
        /// </summary>
        public string Description
        {
            get { return _stDescription; }
            set { _stDescription = value; }
        }

        /// <summary>
        /// Returns the CODESYS variabletype of the channel
        /// </summary>
        public TypeClass Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Returns/Sets if this channel is already add to a PDO or not
        /// </summary>
        public bool Added
        {
            get { return _bAdded; }
            set { _bAdded = value; }
        }

        /// <summary>
        /// Returns the IO-type
        /// </summary>
        public InputOutputsTypes InputOutputType
        {
            get { return _pdoType; }
        }

        /// <summary>
        /// Returns the PDO-Type for the channel
        /// </summary>
        public PdoTypes PdoType
        {
            get
            {
                PdoTypes pdo = PdoTypes.Unkonwn;
                // Byte channels are digital and Word channels analog. Receive, which
                // CanModuleWrapper gives to Output elements, picks the output category, and any
                // other direction picks the input one. For example, a Word channel built from an
                // Output element gives AnaOutputs. Every other type class gives Unkonwn.
                switch (_type)
                {
                    case TypeClass.Byte:
                        if (_pdoType == InputOutputsTypes.Receive)
                            pdo = PdoTypes.DigOutputs;
                        else
                            pdo = PdoTypes.DigInputs;
                        break;
                    case TypeClass.Word:
                        if (_pdoType == InputOutputsTypes.Receive)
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
    }
}
