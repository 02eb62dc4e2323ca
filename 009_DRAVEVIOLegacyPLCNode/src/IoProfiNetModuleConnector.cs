/*
 * Builds the list of IoConfig parameters for one Profinet module connector of the legacy PLC node.
 * The constructor first works out the module's slot number from its position among its siblings.
 * It skips earlier siblings whose parameter 10600 is "1", then parses every custom item named
 * "Profinet" (a namespace prefix is allowed) as XML. That parse yields channel parameters, a
 * module parameter block and an input/output count block. UpdateParameters walks the connector's
 * host parameters in device-description order, hands input and output channels to AddV23Parameter,
 * records their IEC offsets, and packs every other value as bytes into a comma list that it keeps
 * as a byte array. GetParameterSorted returns the single list that both paths append to.
 */
using System;
using System.Collections.Generic;
using System.Text;

using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using LanguageModel = _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    #region USING_DIRECTIVE
    using System.Xml;
    #endregion

    /// <summary>
    /// Holds parsing state for one instance: running bit offsets for channels, offsets gathered
    /// from host channels, the computed slot and the packed parameter bytes.
    /// </summary>
    public class IoProfiNetModuleConnector : IoConfigConnector
    {
        #region DATAMEMBERS

            /// <summary>
            /// IEC offsets of input channels recorded by UpdateParameters. After sorting, the first
            /// entry seeds _nLastInputOffset when the parser meets its first Input element, and the
            /// list is then cleared so later inputs simply keep adding.
            /// </summary>
            private List<int> _nInputOffsets = new List<int>();
            /// <summary>
            /// Output counterpart of _nInputOffsets, read and cleared in the same way at the first
            /// Output element.
            /// </summary>
            private List<int> _nOutputOffsets = new List<int>();
            /// <summary>
            /// One-based slot number with ignored earlier siblings subtracted. It is set in the
            /// constructor and copied into ModuleParameter.SlotNumber.
            /// </summary>
            short _nSlotPosition;
            /// <summary>
            /// Filled by UpdateParameters from the comma list that CollectParameters builds.
            /// InitializeCustomizeParmaeters hands whatever it holds at that moment to the record
            /// data item.
            /// </summary>
            private byte[] _parametersAsByteArray = null;  // Byte field with module parameters
            /// <summary>
            /// Running bit offset for the next input channel. Each Input element takes the current
            /// value as its text value and then advances it by its Length.
            /// </summary>
            private int _nLastInputOffset = 0;
            private int _nLastOutputOffset = 0;

        #endregion
        
        /// <summary>
        /// Order matters here: the slot must be computed before InitializeCustomizeParmaeters runs,
        /// because that method copies _nSlotPosition into the module parameter.
        /// </summary>
        public IoProfiNetModuleConnector(IConnector5 connector, int nConnectorIndex, IConnector5  parent, string stV23FolderPath)
            : base(connector, nConnectorIndex, parent, stV23FolderPath)
        {

            _nSlotPosition = (short)((IObject)connector.GetDeviceObject()).MetaObject.Index; //First slot is 0
            // Makes the slot one-based, e.g. index 3 gives slot 4.
            ++_nSlotPosition;
            
            //number of previous ignore modules
            short nIgnores=NumberOfIgnoreModulesBefore(_nSlotPosition, connector);
    
            // Subtracts only while the result stays positive, so the slot never drops to zero or
            // below; e.g. slot 4 with 2 ignored earlier siblings becomes 2.
            if (nIgnores < _nSlotPosition)
                _nSlotPosition -= nIgnores;

            InitializeCustomizeParmaeters();
        }//IoProfiNetModuleConnector()

        /// <summary>
        /// Counts earlier siblings that are flagged as ignored by walking backwards from the
        /// current connector with the module iterator. A sibling counts only if it is an
        /// IConnector5 connector, exposes host parameter 10600, that parameter's value is exactly
        /// "1", and its one-based slot is below nSlotIndex. Returns 0 when there are no earlier
        /// siblings.
        /// </summary>
        private short NumberOfIgnoreModulesBefore(int nSlotIndex, IConnector5 currentConnector)
        {
           short nIgnores=0;

          
            IParameter parameter = null;
            IIoModuleIterator iterator = currentConnector.CreateModuleIterator();
            IIoModuleReference childReference =null;
            IConnector connector = null;
            
           // Side effect: every call saves all open editors in the engine before any sibling
           // parameter is read.
           SystemInstances.Engine.EditorManager.SaveAllEditors(true);                    
           
            while (iterator.MoveToPrevSibling())
            {
                childReference = iterator.Current;
                // Siblings that are not connectors are skipped without being counted.
                if (childReference.IsConnector)
                {
                    using (IIoModuleEditorHelper helper = childReference.CreateEditorHelper())
                    {
                        // The helper is disposed right after the connector is taken. The cast
                        // yields null for connectors that are not IConnector5, and those are
                        // skipped below.
                        connector = helper.GetConnector(false) as IConnector5;
                    }//using(IIoModuleEditorHelper ...
                    if(connector!=null)
                        parameter = connector.HostParameterSet.GetParameter(10600/*IgnoreFlag*/);
                    // Both a null connector and a null parameter leave the sibling uncounted.
                    if (connector!=null && parameter!=null)
                    {
                        int nChildSlotPostition = (short)(((IObject)connector.GetDeviceObject()).MetaObject.Index + 1);
                     
                        // The value is compared as text, so only "1" counts; "true" or " 1" does
                        // not.
                        if (parameter.Value=="1" && nChildSlotPostition < nSlotIndex)
                            nIgnores++;
                    }
                }//if(childReference.IsConnector)
            }//while(iterator.MoveToPrevSibling())

            return nIgnores;
        }//NumberOfIgnoreModulesBefore()
        

        /// <summary>
        /// Runs once from the constructor. It builds local ModuleParameter, VirtualSubmodule,
        /// IsochroneMode, RecordDataItem and NumOfInputsOutputs objects, fills them element by
        /// element while reading each Profinet custom item's XML, and appends channel parameters as
        /// they are met. At the end of each Profinet item it appends two block parameters (IDs
        /// 0x201 and 0x300). Unknown element names are ignored.
        /// </summary>
        private void InitializeCustomizeParmaeters()
        {

            // Sorting puts the lowest recorded offset first, which is the one taken as the
            // starting offset when channels are read.
            _nInputOffsets.Sort();
            _nOutputOffsets.Sort();

            #region GLOBAL_VARIABLES


            // Module Parameter
            ModuleParameter moduleParameter = new ModuleParameter();
            moduleParameter.SlotNumber = _nSlotPosition;

            
           

            // VirtualSubmodule Instances
            VirtualSubmodule virtualSubmodule = new VirtualSubmodule();
            IsochroneMode isochroneMode = new IsochroneMode(); // Default values
            RecordDataItem recordDataItem = new RecordDataItem();

            // Takes the array's current value, which is null unless it was filled before this
            // point.
            recordDataItem.RecordData = _parametersAsByteArray;

            virtualSubmodule.IsochroneMode = isochroneMode;

            NumOfInputsOutputs numOfInputsOutputs = new NumOfInputsOutputs();
            #endregion GLOBAL_VARIBLES

            #region CHECK_CUSTOM_PARAMETERS
            #region CONNECTOR_TYPE

            //_connector.CustomItems comes from DeviceScan
            if (_connector.CustomItems != null)
            {


                // Each custom item is checked on its own. A connector with several Profinet items
                // parses each one into the same local objects and appends a separate pair of block
                // parameters for each.
                foreach (ICustomItem item in _connector.CustomItems)
                {
                    // Strips a namespace prefix only when the name has exactly one colon; "a:b:c"
                    // stays whole and will not match.
                    string[] stTemp = item.Name.Split(':');
                    string stModuleTypeName = string.Empty;
                    if (stTemp.Length == 2)
                        stModuleTypeName = stTemp[1];
                    else
                        stModuleTypeName = item.Name;

                    if (stModuleTypeName == "Profinet")
                    {
                        //Strip all nodes from connector.CustomItem.Data
                        string stTemp1 = item.Data.Substring(item.Data.IndexOf('>') + 1, (item.Data.LastIndexOf('<') - item.Data.IndexOf('>') - 1));

                        // Iterate over all XML-Nodes
                        XmlTextReader xReader = new XmlTextReader(new System.IO.StringReader(item.Data));
                        // Reads node by node. Value elements below call Read once more to step
                        // onto their text node, so each expects its value as direct text content.
                        while (xReader.Read())                    
                        {
                            if (xReader.NodeType == XmlNodeType.Element)
                            {
                                // The same single-colon prefix stripping is applied to element
                                // names, reusing stModuleTypeName.
                                string[] stTemp2 = xReader.Name.Split(':');
                                if (stTemp2.Length == 2)
                                    stModuleTypeName = stTemp2[1];
                                else
                                    stModuleTypeName = xReader.Name;
                        if (stModuleTypeName == "ModuleType")
                        {
                            // This parse has no try, so non-numeric text makes Int32.Parse throw
                            // out of the constructor.
                            xReader.Read();
                                _connectorType = (ConnectorType)Int32.Parse(xReader.Value);
                        }
                        else if (stModuleTypeName == "ModuleIdentNumber")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                                try
                                {
                                    // Empty text and a failed parse both end in -1.
                                    if (stValue == string.Empty)
                                        moduleParameter.ModuleIdentNumber = -1; //encrypted
                                    else
                                        moduleParameter.ModuleIdentNumber = Int32.Parse(stValue);
                        }
                        catch
                        {
                                    moduleParameter.ModuleIdentNumber = -1; //encrypted
                        }
                    


                        }
                        else if (stModuleTypeName == "NumberOfSubmodules")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                // Same rule as the ident: empty text or a value outside Int16
                                // gives -1, which also disables the SubmoduleIdentNumber branch
                                // below.
                                if (stValue == string.Empty)
                                    moduleParameter.NumberOfVirtualSubModule = -1; //encrypted
                                else
                                    moduleParameter.NumberOfVirtualSubModule = Int16.Parse(stValue);

                            }
                            catch
                            {
                                moduleParameter.NumberOfVirtualSubModule = -1; //encrypted
                            }
                        }
                        else if (stModuleTypeName == "SubmoduleIdentNumber")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;

                            // Acts only when NumberOfSubmodules came earlier in the XML with a
                            // positive count; otherwise the ident is dropped. The array is
                            // recreated at each SubmoduleIdentNumber element.
                            if (moduleParameter.NumberOfVirtualSubModule > 0)
                            {
                                moduleParameter.VirtualSubmodules = new VirtualSubmodule[moduleParameter.NumberOfVirtualSubModule];
                                
                                // get the hash number of submodule(s)
                                try
                                {
                                    // On empty text the ident is set to 0, but the submodule is
                                    // not stored into the array.
                                    if (stValue == string.Empty)
                                        virtualSubmodule.SubmoduleIdentNumber = 0;      // zero is default
                                    else
                                    {
                                        // Expects the form prefix#hex; e.g. "X#1A" sets 0x1A (26).
                                        // A value with no '#' or with several leaves the ident
                                        // unchanged, yet the submodule is still stored at index 0.
                                        string[] split = stValue.Split('#');
                                        if (split.Length == 2)
                                        {
                                            virtualSubmodule.SubmoduleIdentNumber = UInt32.Parse(split[1],System.Globalization.NumberStyles.HexNumber); 
                                        }
                                        // Only index 0 is filled; further entries of the array
                                        // stay null.
                                        moduleParameter.VirtualSubmodules[0] = virtualSubmodule;    
                                     }
                                }
                                catch
                                {
                                    virtualSubmodule.SubmoduleIdentNumber = 0;     // zero is default
                                }
                            }
                            
                        }
                        else if (stModuleTypeName == "SubslotNumber")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                // The six timing elements below follow the same rule as
                                // SubslotNumber: empty or out-of-range text gives 0, otherwise the
                                // UInt16 value; e.g. "70000" gives 0.
                                if (stValue == string.Empty)
                                    virtualSubmodule.SubslotNumber = 0;        // zero is default
                                else
                                    virtualSubmodule.SubslotNumber = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                virtualSubmodule.SubslotNumber = 0;            // zero is default
                            }
                        }
                        else if (stModuleTypeName == "API")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    virtualSubmodule.Api = 0;                                   // zero is default
                                else
                                    virtualSubmodule.Api = UInt32.Parse(stValue);
                            }
                            catch
                            {
                                virtualSubmodule.Api = 0;                                       // zero is default
                            }
                        }
                        else if (stModuleTypeName == "ProfiSafeSupported")
                        {
                            xReader.Read();                          
                            // Upper-cased so that "true", "True" and "TRUE" all match; any other
                            // text sets false.
                            string stValue = xReader.Value.ToUpper();
                            try
                            {
                                virtualSubmodule.ProfisafeSupported = (stValue.Equals("TRUE")) ? true : false;
                            }
                            catch
                            {
                                // Don't do anything. If any problems with stValue, ProfiSafeSupported stays false
                            }
                        }
                        else if (stModuleTypeName == "T_DC_Base")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    isochroneMode.T_DC_Base = 0;                      // zero is default
                                else
                                    isochroneMode.T_DC_Base = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                isochroneMode.T_DC_Base = 0;                          // zero is default
                            }
                        }
                        else if (stModuleTypeName == "T_DC_Min")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    isochroneMode.T_DC_Min = 0;                       // zero is default
                                else
                                    isochroneMode.T_DC_Min = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                isochroneMode.T_DC_Min = 0;                           // zero is default
                            }
                        }
                        else if (stModuleTypeName == "T_DC_Max")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    isochroneMode.T_DC_Max = 0;                     // zero is default
                                else
                                    isochroneMode.T_DC_Max = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                isochroneMode.T_DC_Max = 0;                         // zero is default
                            }
                        }
                        else if (stModuleTypeName == "T_IO_Base")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    isochroneMode.T_IO_Base = 0;                  // zero is default
                                else
                                    isochroneMode.T_IO_Base = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                isochroneMode.T_IO_Base = 0;                      // zero is default
                            }
                        }
                        else if (stModuleTypeName == "T_IO_InputMin")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    isochroneMode.T_IO_InputMin = 0;               // zero is default
                                else
                                    isochroneMode.T_IO_InputMin = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                isochroneMode.T_IO_InputMin = 0;                  // zero is default
                            }
                        }
                        else if (stModuleTypeName == "T_IO_OutputMin")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    isochroneMode.T_IO_OutputMin = 0;                // zero is default
                                else
                                    isochroneMode.T_IO_OutputMin = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                isochroneMode.T_IO_OutputMin = 0;                    // zero is default
                            }
                        }
                        else if (stModuleTypeName == "IsochroneModeReq")
                        {
                            xReader.Read();
                            // Same case-insensitive "TRUE" test as ProfiSafeSupported.
                            string stValue = xReader.Value.ToUpper();
                            try
                            {
                                isochroneMode.IsochroneModeRequired = (stValue.Equals("TRUE")) ? true : false;
                            }
                            catch
                            {
                                // Don't do anything. If any problems with stValue, IsochroneModeRequired stays false
                            }
                        }
                        else if (stModuleTypeName == "NumberOfRecordData")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    virtualSubmodule.NumberOfRecordData = 0;                // zero is default
                                else
                                {
                                    // A parsed count allocates a new array with every slot set to
                                    // recordDataItem, e.g. "3" gives three entries. A count
                                    // outside UInt16 leaves the earlier array in place and sets
                                    // the count to 0.
                                    UInt16 nNumberRecordData = UInt16.Parse(stValue);
                                    virtualSubmodule.NumberOfRecordData = nNumberRecordData;
                                    virtualSubmodule.RecordDataItem = new RecordDataItem[nNumberRecordData];
                                    for (int i = 0; i < nNumberRecordData; i++)
                                    {
                                        virtualSubmodule.RecordDataItem[i] = recordDataItem;
                                    }
                                }
                            }
                            catch
                            {
                                virtualSubmodule.NumberOfRecordData = 0;                    // zero is default
                            }

                        }
                        else if (stModuleTypeName == "SubmoduleProperties")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    virtualSubmodule.SubmoduleProperties = 0;                   // zero is default
                                else
                                    virtualSubmodule.SubmoduleProperties = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                virtualSubmodule.SubmoduleProperties = 0;                       // zero is default
                            }

                        }
                        else if (stModuleTypeName == "LengthIOPS")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    virtualSubmodule.LengthIoPs = 0;        //0 is default
                                else
                                    virtualSubmodule.LengthIoPs = Byte.Parse(stValue);
                            }
                            catch
                            {
                                virtualSubmodule.LengthIoPs = 0;       //0 is default
                            }
                        }
                        else if (stModuleTypeName == "LengthIOCS")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if (stValue == string.Empty)
                                    virtualSubmodule.LengthIoCs = 0;                // zero is default
                                else
                                    virtualSubmodule.LengthIoCs = Byte.Parse(stValue);
                            }
                            catch
                            {
                                virtualSubmodule.LengthIoCs = 0;                   // zero is default
                            }
                        }

                        else if (stModuleTypeName == "RecordDataIndex")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            UInt16 nValue = 0x0000;
                            
                            try
                            {
                                // A failed parse leaves Index at its previous value; nValue serves
                                // only as the parse target.
                                nValue = UInt16.Parse(stValue);
                                recordDataItem.Index =nValue;
                            }
                            catch
                            {
                                //do nothing here -> nValue = 0x0000
                            }
                        }
                        else if (stModuleTypeName == "TransferSequence")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                // There is no empty-text branch: empty or bad text leaves
                                // TransferSequence unchanged.
                                recordDataItem.TransferSequence = UInt16.Parse(stValue);
                            }
                            catch
                            {
                                //do nothing here
                            }
                        }
                        else if (stModuleTypeName == "RecordDataLength")
                        {
                            xReader.Read();
                            string stValue = xReader.Value;
                            try
                            {
                                if(stValue==string.Empty)
                                    recordDataItem.RecordDataLength = 0;   // 0 is default
                                else
                                    recordDataItem.RecordDataLength = UInt32.Parse(stValue);
                            }
                            catch
                            {
                                recordDataItem.RecordDataLength = 0;   // 0 is default
                            }
                        }
                        else if (stModuleTypeName == "Input" || stModuleTypeName == "Output")
                        {
                            // Unlike the other elements, channel data comes from the ID, CCF_Type
                            // and Length attributes of the element itself, so the reader is not
                            // advanced. A missing or non-numeric attribute drops the channel
                            // silently.
                            IoConfigParameter parameter = null;
                            try
                            {
                                ChannelType nChannelType = stModuleTypeName == "Input" ? ChannelType.Input : ChannelType.Output;
                                #region READ_PARAMETER

                                int nParamID = Int32.Parse(xReader.GetAttribute("ID"));
                                LanguageModel.TypeClass type = (LanguageModel.TypeClass)Int32.Parse(xReader.GetAttribute("CCF_Type"));
                                Int16 nBitSize = Int16.Parse(xReader.GetAttribute("Length"));
                                string stValue = "";

                                if (nChannelType ==  ChannelType.Input)
                                {
                                    // Offsets are in bits. With no recorded offsets the first
                                    // input gets "0". With recorded offsets [16, 24], the first
                                    // input gets "16", the list is cleared, and if that input is 8
                                    // bits wide the next input gets "24".
                                    if (_nInputOffsets.Count > 0)
                                    {
                                        _nLastInputOffset = _nInputOffsets[0];
                                        _nInputOffsets.Clear();
                                    }

                                    stValue = _nLastInputOffset.ToString();
                                    _nLastInputOffset += nBitSize;
                                }
                                else
                                {
                                    if (_nOutputOffsets.Count > 0)
                                    {
                                        _nLastOutputOffset = _nOutputOffsets[0];
                                        _nOutputOffsets.Clear();
                                    }

                                    stValue = _nLastOutputOffset.ToString();
                                    _nLastOutputOffset += nBitSize;
                                }

                                // Channels are created IEC-visible, unlike the protected parameter
                                // 10894 added in UpdateParameters.
                                Flags flags = Flags.FLAG_IEC_VISIBLE;
                                parameter = new IoConfigParameter(nParamID, type, nBitSize, this, stValue, flags, nChannelType);
                                #endregion READ_PARAMETER
                            }
                            catch
                            {
                                // continue with next firld (just do nothing here)
                                parameter = null;
                            }
                            if (parameter != null)
                                _parameters.Add(parameter);
                        }
                        else if (stModuleTypeName == "NumInputs")
                        {
                            xReader.Read();
                            // ReadContentAsInt is not guarded, so non-integer text throws. Under
                            // default unchecked arithmetic the UInt16 cast wraps negatives and
                            // values above 65535, e.g. 65536 becomes 0.
                            UInt16 nInputs = (UInt16)xReader.ReadContentAsInt();
                            numOfInputsOutputs.Inputs = nInputs;
                        }
                        else if (stModuleTypeName == "NumOutputs")
                        {
                            xReader.Read();
                            // Same unguarded read and UInt16 wrap as NumInputs.
                            UInt16 nOutputs = (UInt16)xReader.ReadContentAsInt();
                            numOfInputsOutputs.Outputs = nOutputs;
                        }
                        else
                        {
                            // Nothing to do.
                        }
                     }//if(xReader.NodeType==XmlNodeType.Element)...
                  }//while(xReader.Read)...

                    // AddParameter Module Parameter (ByteArray)
                    _parameters.Add(new IoConfigParameterProfiNet(this, moduleParameter, 0x201));

                    // Add Number of Input/Output Parameter
                    _parameters.Add(new IoConfigParameterProfiNet(this, numOfInputsOutputs, 0x300));
                }//if (stModoleTypeName == "Profinet"...)
                else
                {
                    // Nothing to do. 
                  }
                }//foreach (ICustomeItem item....;

                #endregion
       
             }
            #endregion CHECK_CUSTOM_PARAMETERS
        }//InitializeCustomizeParmaeters()
     

        #region POPULATE_IO_CONFIG_PARAMETER_LIST
        /// <summary>
        /// Returns the field itself in insertion order, without sorting: entries from construction
        /// come first, then those from each UpdateParameters call.
        /// </summary>
        public override List<IIoConfigParameter> GetParameterSorted()
        {
            return _parameters;
        }
        #endregion POPULATE_IO_CONFIG_PARAMETER_LIST

        /// <summary>
        /// Appends to _parameters rather than replacing it, and clears neither the offset lists nor
        /// the byte array first, so repeated calls accumulate entries and offsets.
        /// </summary>
        public override void UpdateParameters(IConnector5 connector, string stPath)
        {
            #region SORT_BY_DEVICE_OBJECT_ATTRIBUTE
            /*Sort the list based on the IParameter (new CoDeSys concept evolved from
              IoCfg. Sort is based on the DevDesc. 
            */
            List<IParameter6> hostParameters = new List<IParameter6>();
            // Copies the host set into a list so it can be sorted by ParameterInDevDescComparer.
            foreach (IParameter6 parameter in ((IConnector)connector).HostParameterSet)
            {
                hostParameters.Add(parameter);
            }
            string stValue = string.Empty;
            ParameterInDevDescComparer comparer = new ParameterInDevDescComparer();
            hostParameters.Sort(comparer);
            #endregion SORT_BY_DEVICE_OBJECT_ATTRIBUTE

            #region POPULATE
            //Now populate _parameters collection from the soreted hostParameters.
            //
            foreach (IParameter6 parameter in hostParameters)
            {
                // Parameter 10894 is added as a protected Int parameter holding the host value as
                // text. Since only 10895 is excluded below, its value is also packed by
                // CollectParameters.
                if (parameter.Id == 10894)
                {
                    IoConfigParameter itemNoOfDefIOParam = new IoConfigParameter((int)parameter.Id,
                                                          LanguageModel.TypeClass.Int,
                                                          (Int16)parameter.GetBitSize(),
                                                           this,
                                                           parameter.Value,
                                                          Flags.FLAG_3S_PROTECTED,
                                                          ChannelType.None);

                    _parameters.Add(itemNoOfDefIOParam);
                }

                // Parameter 1024 is wrapped as a device-description parameter and likewise still
                // passes through the branch below.
                if (parameter.Id == 1024)
                {
                    _parameters.Add(new IoConfigParameterDevDesc(parameter, this));
                }

                // Parameter 10895 is skipped entirely: it gets no channel handling and adds no
                // bytes.
                if (parameter.Id == 10895)
                {
                    // Nothing to do.
                }
                else
                {
                    // Writes "0" into the host parameter itself before its value is collected, so
                    // its bytes are always zero.
                    if (parameter.Id == 10896)
                        parameter.Value = "0";
                 
                    if (parameter.ChannelType == ChannelType.Input || parameter.ChannelType == ChannelType.Output)
                    {
                        // The channel's IEC address supplies its offset. These lists are read only
                        // by InitializeCustomizeParmaeters.
                        AdressHelper adr = new AdressHelper(parameter.IoMapping.IecAddress);
                        int nOffset = adr.GetOffset();
                        if(parameter.ChannelType==ChannelType.Input)
                            _nInputOffsets.Add(nOffset);
                        else
                            _nOutputOffsets.Add(nOffset);

                        AddV23Parameter(parameter, stPath);
                    }
                    else
                    {

                        // All other parameters are appended to stValue in sorted order, so the
                        // byte order in the array follows device-description order.
                        CollectParameters(parameter, ref stValue);
                    }
                }
            }//foreach.... 

            if (stValue != string.Empty)
            {
                try
                {
                    // E.g. "1,44,0" becomes {1, 44, 0}. A bad entry stops the copy; because the
                    // array is already allocated, the entries after it stay 0.
                    string[] stBytes = stValue.Split(',');
                    int nLenght = stBytes.Length;
                    _parametersAsByteArray = new byte[nLenght];
                    // Copy from String into Byte-Array
                    for (int i = 0; i < nLenght; i++)
                    {
                        _parametersAsByteArray[i] = Byte.Parse(stBytes[i]);
                    }
                }
                catch
                {
                    // Nothing to do !?
                }
            }

            #endregion POPULATE
        }//public override void UpdateParameters(
    
        /// <summary>
        /// Appends one parameter's value to the comma list as bytes. Only 8, 16 and 32 bit sizes
        /// are handled; any other size adds nothing. ScannerHelper.ReadFromScanner runs outside the
        /// try, so its failures propagate.
        /// </summary>
        private void CollectParameters(IParameter6 parameter, ref string stValue)
        {
            Int64 nLength = parameter.GetBitSize();
            byte[] byteArr = null; 
            Int64 nValue = (Int64)ScannerHelper.ReadFromScanner(parameter.Value);
            try
            {
                // If a conversion throws, the catch keeps the zero-filled array allocated first,
                // so the field still adds its full width as zeros.
                switch (nLength)
                {
                    case 8:
                        byteArr = new byte[1];
                        // Like the wider sizes, this uses the scanned value. Negative values are
                        // stored as their low byte.
                        byteArr[0] = unchecked((byte)nValue);
                        break;
                    case 16:
                        byteArr = new byte[2];
                        
                        // Values in the Int16 range are encoded signed, e.g. -2 ends up as
                        // "255,254". Larger values go through UInt16, e.g. 40000 ends up as
                        // "156,64".
                        if (nValue <= Int16.MaxValue && nValue >= Int16.MinValue)
                        {
                            Int16 nValueInt16 = (Int16)nValue;
                            byteArr = BitConverter.GetBytes(nValueInt16);
                        }
                        else
                        {
                            UInt16 nValueInt16 = (UInt16)nValue;
                            byteArr = BitConverter.GetBytes(nValueInt16);
                        }
                        
                        break;
                    case 32:
                        byteArr = new byte[4];
                        // Same split as the 16-bit case: signed Int32 when the value fits,
                        // otherwise UInt32.
                        if (nValue <= Int32.MaxValue && nValue >= Int32.MinValue)
                        {
                            Int32 nValueInt32 = (Int32)nValue;
                            byteArr = BitConverter.GetBytes(nValueInt32);
                        }
                        else
                        {
                            UInt32 nValueUInt32 = (UInt32)nValue;
                            byteArr = BitConverter.GetBytes(nValueUInt32);
                        }
                        break;
                        
                }//switch
            }//try
            catch
            {
                // Nothing to do. Just copy the nValue in byteArr
            }//catch
            
            if (byteArr != null)
            {
                // BitConverter yields host byte order. Reversing it puts the most significant byte
                // first on a little-endian host, e.g. a 16-bit 300 (0x012C) is appended as "1,44".
                Array.Reverse(byteArr);
                foreach (byte bbyte in byteArr)
                {
                    // The first byte gets no leading comma, so stValue stays a plain list such as
                    // "1,44,7".
                    if (stValue.Equals(string.Empty))
                        stValue += bbyte.ToString();
                    else
                        stValue += ("," + bbyte.ToString());
                }
            }//if(byteArr!=null)...
        }

    }  //Class
}//namespace
