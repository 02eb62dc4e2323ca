/*
 * Adapts one SDOITEM to a single row of the parameter-object table. GetValue maps each of nine
 * column indices to a display value and builds the editable cell-data object for the Value column:
 * a choice list for enums, a real cell, or an integer range. SetValue writes edits back into the
 * SDOITEM and reports them through the owning model, while IsEditable decides which cells accept
 * edits. The node is always a leaf: it has no children, its parent is null and GetIndex returns
 * -1.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Represents a node which contains an SDOITEM to be shown in the 'Parameter Object Configuration' 
    /// of a remote device. Remote Device editor allows to add nodes of this kind in SDO and SERCOS subtable. 
    /// </summary>
    internal class SDONode : _3S.CoDeSys.Controls.Controls.ITreeTableNode
    {
        /// <summary>
        /// These indices must match the order in which the RemoteDeviceSDOConfigModel constructor
        /// adds columns: Line, IDN or Index:SubIndex, Name, Value, BitLength, Abort, Jump,
        /// NextLine, Comment.
        /// </summary>
        private const int COLUMN_LINE = 0;                                          // column indices in model
        private const int COLUMN_INDEX = 1;
        private const int COLUMN_NAME = 2;
        private const int COLUMN_VALUE = 3;
        private const int COLUMN_LENGTH = 4;
        private const int COLUMN_CHECKABORT = 5;
        private const int COLUMN_CHECKJUMP = 6;
        private const int COLUMN_JUMPLINE = 7;
        private const int COLUMN_COMMENT = 8;

        private SDOITEM _node;                                               // contains the data to be shown in the model
        private RemoteDeviceSDOConfigModel _model;
        private bool _bReadOnly;


        /// <summary>
        /// Create a new object. 
        /// </summary>
        /// <param name="item">Underlying data.</param>
        public SDONode(SDOITEM item, RemoteDeviceSDOConfigModel model):base()
        {
            _node = item;
            _model = model;
            // The read-only flag is copied once at construction, so later changes to
            // item.bReadOnly are not seen, and the setter changes only this node.
            _bReadOnly = item.bReadOnly;
        }

        /// <summary>
        /// Return SDOITEM to show.
        /// </summary>
        public SDOITEM ItemData
        {
            get { return _node; }
        }


        public bool ReadOnly
        {
            get { return _bReadOnly; }
            set { _bReadOnly = value; }
        }

        public object GetValue(int nColumnIndex)
        {
            IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(
               true, true, DisplayMode.Hexadecimal);
            switch(nColumnIndex)
            {
            case COLUMN_LINE:
                return _node.uiLine.ToString();
            case COLUMN_INDEX:
                // In the SERCOS table, the index is truncated to 16 bits and shown in IDN notation
                // instead of Index:SubIndex.
                if (_model.IsSercos)
                {
                    IDN idn = new IDN(); 
                    idn.Bin = (UInt16)_node.uiIndex;
                    return idn.ToString();
                }
                else
                {
                    string index = converter.GetInteger(_node.uiIndex, TypeClass.Int);
                    string subindex = converter.GetInteger(_node.usSubIndex, TypeClass.SInt);
                    // A one-character subindex gets a leading zero, so "5" becomes "05"; longer
                    // text is left as it is.
                    subindex = subindex.PadLeft(2, '0');
                    index = index + ":" + subindex;
                    return index;
                }
            case COLUMN_NAME:
                return _node.sName;
            case COLUMN_VALUE:
                // Finds the position of the enum entry whose key equals the stored value and uses
                // that position as the choice selection. Keys and Values enumerate the same table,
                // so the positions line up. If sValue does not parse, iValue stays 0. If no key
                // matches, iIndex ends equal to Count. A key that is not a boxed int throws, is
                // caught, and falls through to the plain value cells below.
                if (this._node.htEnumTexts != null && this._node.htEnumTexts.Count>0)
                {
                    try
                    {
                        int iValue;
                        int.TryParse(_node.sValue, out iValue);
                        int iIndex = 0;
                        foreach (System.Collections.DictionaryEntry de in _node.htEnumTexts)
                        {
                            if (((int)de.Key) == iValue)
                            {
                                break;
                            }
                            iIndex++;
                        }
                        FixedChoiceCellTreeTableViewCellData myEnum = new FixedChoiceCellTreeTableViewCellData(iIndex, _node.htEnumTexts.Values);
                        return myEnum;
                    }
                    catch
                    {
                    }
                }
                // The match ignores case, so "REAL" and "LREAL" both get a real cell with the full
                // double range.
                if (_node.sDataType.ToLowerInvariant().Contains("real"))//real type, like REAL or real64
                {
                    return new RealCellTreeTableViewCellData(_node.sValue);
                }
                else
                {
                    Int64 max = Int64.MaxValue;
                    Int64 min = Int64.MinValue;
                    // With no data type, the bounds come from the bit size, which is cast to byte.
                    // Example: uiSize 8 gives max 255 and min -128. Any other type keeps the full
                    // Int64 bounds.
                    if (string.Empty == _node.sDataType)
                    {
                        byte bBitLen = (byte)_node.uiSize;
                        max = ((long)1 << bBitLen) - 1;
                        min = -((long)1 << (bBitLen - 1));
                    }
                    Range32CellTreeTableViewCellData result = new Range32CellTreeTableViewCellData(_node.sValue, min, max, true, RangeConverter);
                    return result;
                }
            case COLUMN_LENGTH:
                return this._node.uiSize;
            case COLUMN_CHECKABORT:
                return _node.bAbortWhenError;
            case COLUMN_CHECKJUMP:
                return _node.bJumpLineWhenError;
            case COLUMN_JUMPLINE:
                return _node.uiJumpLine;
            case COLUMN_COMMENT:
                return _node.sComment;
            default:
                throw new ArgumentOutOfRangeException("nColumnIndex");
            } 

        }
        /// <summary>
        /// Parses an IEC literal, then narrows it with ToInt32 or ToUInt32 depending on bSigned.
        /// Out-of-range values and parse failures both surface as the "value not allowed"
        /// exception.
        /// </summary>
        private Int64 RangeConverter(string stValue, bool bSigned)
        {
            // use the generic converter to convert the string into an integer value
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            object value;
            TypeClass typeClass;
            try
            {
                converter.GetLiteralValue(stValue, out value, out typeClass);
                if (bSigned )
                    return Convert.ToInt32(value);
                else
                    return Convert.ToUInt32(value);
            }
            catch
            {
                throw new Exception(PELTELOR.ElreVia.Ethercat.Strings.Error_Value_not_allowed);
            }
        }


        public bool HasChildren
        {
            get { return false; }
        }

        public int ChildCount
        {
            get { return 0; }
        }

        /// <summary>
        /// RemoveChild has nothing to remove, and because Parent is always null the model removes
        /// these nodes through its root-node path.
        /// </summary>
        public virtual void RemoveChild(SDONode node)
        {
        }

        /// <summary>
        /// Change data value of Value and Comment cell.
        /// </summary>
        /// <param name="nColumnIndex">column index</param>
        /// <param name="value">new value of the cell</param>
        public void SetValue(int nColumnIndex, object value)
        {
            // Only the Value, Comment, Abort, Jump and JumpLine columns set this flag. Any other
            // column falls through to the InvalidOperationException below. The bool and uint
            // unboxing casts need exactly those boxed types.
            bool bValueChanged = false;
            if (COLUMN_VALUE == nColumnIndex)
            {
                // For an enum, the selected text is looked up among the enum texts and the
                // matching key is stored as a string. If several entries share the text, the last
                // one wins. If none matches, sValue is unchanged, but the change is still raised.
                if (typeof(FixedChoiceCellTreeTableViewCellData).IsAssignableFrom(value.GetType()))
                {
                    //it is enum
                    FixedChoiceCellTreeTableViewCellData fixedChoice = (FixedChoiceCellTreeTableViewCellData)value;
                    string stEnum = (string)fixedChoice.Items[fixedChoice.Selection];
                    foreach (System.Collections.DictionaryEntry de in _node.htEnumTexts)
                    {
                        if ((string)de.Value == stEnum)
                            _node.sValue = de.Key.ToString();
                    }
                }
                else //not enum, just assign it
                    _node.sValue = value.ToString();
                bValueChanged = true;
            }
            if (COLUMN_COMMENT == nColumnIndex)
            {
                _node.sComment = value.ToString();
                bValueChanged = true;
            }
            if (COLUMN_CHECKABORT == nColumnIndex)
            {
                _node.bAbortWhenError = (bool)value;
                bValueChanged = true;
            }
            if (COLUMN_CHECKJUMP == nColumnIndex)
            {
                _node.bJumpLineWhenError = (bool)value;
                bValueChanged = true;
            }
            if (COLUMN_JUMPLINE == nColumnIndex)
            {
                _node.uiJumpLine = (uint)value;
                bValueChanged = true;
            }
            if (bValueChanged)
            {
                // This node is passed as both the node and the child of the event, with the column
                // index in the index position.
                _model.RaiseChanged(new TreeTableModelEventArgs(this, nColumnIndex, this));
            }
            else
                throw new InvalidOperationException("This cell is read-only.");
        }


        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public void SwapChildren(int nIndex1, int nIndex2) { }

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new ArgumentOutOfRangeException("nIndex");
        }


        /// <summary>
        /// Return whether the cell under column nColumnIndex is editable.
        /// </summary>
        /// <param name="nColumnIndex">Column index.</param>
        /// <returns><code>true</code> if editable</returns>
        public bool IsEditable(int nColumnIndex)
        {
            // ReadOnly overrides every column. Value is editable only without complete access, and
            // JumpLine only while the jump flag is set, so ticking Jump makes the NextLine cell
            // editable.
            if (ReadOnly) 
                return false;
            if (COLUMN_VALUE == nColumnIndex && !_node.bCompleteAccess)
                return true;
            if (COLUMN_COMMENT == nColumnIndex)
                return true;
            if (COLUMN_CHECKABORT == nColumnIndex)
                return true;
            if (COLUMN_CHECKJUMP == nColumnIndex)
                return true;
            if (COLUMN_JUMPLINE == nColumnIndex && _node.bJumpLineWhenError)
                return true;
            return false;
        }

        public ITreeTableNode Parent
        {
            get { return null; }
        }
    }
}
