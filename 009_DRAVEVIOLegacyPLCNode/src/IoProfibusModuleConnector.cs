/*
 * Builds the list of IoConfig parameters for one Profibus module connector. The constructor parses
 * each custom item named "Profibus" as XML into parameters for the input and output counts, for
 * each channel, and for the ConfigData byte array. UpdateParameters walks the connector's host
 * parameters in device-description order and passes channels to AddV23Parameter while recording
 * their IEC offsets. It packs all other values as bytes into one ARRAY OF BYTE parameter.
 * GetParameterSorted returns the list both paths append to.
 */
using System;
using System.Collections.Generic;
using System.Text;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;
using LanguageModel = _3S.CoDeSys.Core.LanguageModel;

namespace DRAVEVIO.LegacyPLCNode
{
    #region USING_DIRECTIVES

    using System.Xml;

    #endregion
    /// <summary>
    /// Keeps running bit offsets for channel elements and offsets gathered by UpdateParameters, in
    /// the same way as the Profinet connector.
    /// </summary>
    public class IoProfibusModuleConnector : IoConfigConnector
    {
        /// <summary>
        /// Offsets recorded from host channels. After sorting, the lowest seeds the running offset
        /// at the first matching channel element, and the list is then cleared.
        /// </summary>
        private List<int> _nInputOffsets = new List<int>();
        private List<int> _nOutputOffsets = new List<int>();
        private int _nLastInputOffset;
        private int _nLastOutputOffset;
        public IoProfibusModuleConnector(IConnector5 connector, int nConnectorIndex, IConnector parent, string stV23FolderPath)
            : base(connector, nConnectorIndex, parent, stV23FolderPath)
        {
           InitializeCustomizeParmaeters();
        }


    #region INITIALIZE_CUSTOM_PARAMETERS
        /// <summary>
        /// Runs from the constructor. Elements other than ModuleType,
        /// NumberOfInputs/NumberOfOutputs, Input/Output and ConfigData produce no parameter. The
        /// ModuleType and channel attribute parses are not guarded, so bad or missing values throw
        /// out of the constructor.
        /// </summary>
        private void InitializeCustomizeParmaeters()
        {
            _nOutputOffsets.Sort();
            _nInputOffsets.Sort();
            if (_connector.CustomItems != null)
            {
               

                foreach (ICustomItem item in _connector.CustomItems)
                {
                  string[] stTemp = item.Name.Split(':');
                  string stModuleTypeName = string.Empty;
                  if (stTemp.Length == 2)
                       stModuleTypeName = stTemp[1];
                  else
                       stModuleTypeName = item.Name;

                  if (stModuleTypeName == "Profibus")
                  {
                   //Strip all nodes from connector.CustomItem.Data
                    string stTemp1 = item.Data.Substring(item.Data.IndexOf('>') + 1, (item.Data.LastIndexOf('<') - item.Data.IndexOf('>') - 1));


                    XmlTextReader xReader = new XmlTextReader(new System.IO.StringReader(item.Data));
                    while (xReader.Read())
                       {
                          
                          if (xReader.NodeType == XmlNodeType.Element)
                          {
                           IoConfigParameter parameter = null;
                           string[] stTemp2 = xReader.Name.Split(':');
                          if (stTemp2.Length == 2)
                                 stModuleTypeName = stTemp2[1];
                           else
                                 stModuleTypeName = xReader.Name;

                           if (stModuleTypeName == "ModuleType")
                           {
                            xReader.Read();
                            _connectorType = (ConnectorType)Int32.Parse(xReader.Value);
                           }
                           else
                           {
                            int nParamID = 0x0;
                            LanguageModel.TypeClass type = LanguageModel.TypeClass.None;
                            Int16 nBitSize = 0;
                            string stValue = string.Empty;
                            Flags flags = Flags.FLAG_3S_PROTECTED;

                             if (stModuleTypeName.Equals("NumberOfInputs") ||
                                stModuleTypeName.Equals("NumberOfOutputs"))
                            {
                               // NumberOfInputs gets ID 0 and NumberOfOutputs gets 0x00010000.
                               // Both are 32-bit Word parameters, protected, with the element text
                               // as their value.
                               if (stModuleTypeName.Equals("NumberOfInputs"))
                                  nParamID = 0x0;
                               else
                                 nParamID = 0x00010000;

                               xReader.Read();
                               stValue = xReader.Value;

                               type = LanguageModel.TypeClass.Word;
                               nBitSize = 32;
                               flags = Flags.FLAG_3S_PROTECTED;
                               parameter = new IoConfigParameter(nParamID, type, nBitSize, this, stValue, flags, ChannelType.None);
                           }
                           else if (stModuleTypeName.Equals("Input") ||
                                        stModuleTypeName.Equals("Output"))
                           {
                               // Channel data comes from attributes on the element itself; the
                               // reader is not advanced.
                               nParamID = Int32.Parse(xReader.GetAttribute("ID"));
                               type = (LanguageModel.TypeClass)Int32.Parse(xReader.GetAttribute("CCF_Type"));
                               nBitSize = Int16.Parse(xReader.GetAttribute("Length"));
                               if (stModuleTypeName.Equals("Input"))
                               {
                                   // E.g. recorded inputs [8, 0] sort to [0, 8]. The first Input
                                   // takes 0, so two 8-bit inputs get "0" and "8".
                                   if (_nInputOffsets.Count > 0)
                                   {
                                       _nLastInputOffset = _nInputOffsets[0];
                                       _nInputOffsets.Clear();	
                                   }
                                   stValue = _nLastInputOffset.ToString();
                                   _nLastInputOffset += nBitSize;
                               }//if(stModuleTypeName.Equals("Input"))...
                               else
                               {
                                   if (_nOutputOffsets.Count > 0)
                                   {
                                       _nLastOutputOffset = _nOutputOffsets[0];
                                       _nOutputOffsets.Clear();
                                   }
                                   stValue = _nLastOutputOffset.ToString();
                                   _nLastOutputOffset += nBitSize;
                               }//if(stModuleTypeName.Equals("Input"))...else...
                               ChannelType nChannelType = stModuleTypeName.Equals("Input") ? ChannelType.Input : ChannelType.Output;
                               flags = Flags.FLAG_IEC_VISIBLE;
                               parameter = new IoConfigParameter(nParamID, type, nBitSize, this, stValue, flags, nChannelType);
                               parameter.IsChannel = true;
                           }
                           else if (stModuleTypeName.Equals("ConfigData"))
                            {
                                xReader.Read(); //Move the reader
                                stValue = xReader.Value;
                                nParamID = 0x00050000;
                                string[] arrConfigData = stValue.Split(',');
                                // E.g. "1,2,3" gives ARRAY[0..2] OF BYTE, 24 bits and the value
                                // "[1,2,3]". Empty text still splits into one entry, giving
                                // ARRAY[0..0].
                                Int16 nLength = (Int16)arrConfigData.Length;
                                Int32 nBitLength = nLength * 8; //nLengh * byte
                                string stType = "ARRAY[0.." + (nLength - 1) + "] OF BYTE";
                                // Wrapped in brackets like every array value, as WriteArrayValues
                                // strips the first and last character.
                                parameter = new IoConfigParameterUserDefined(nParamID, stType,(Int16)nBitLength, this, "[" + stValue + "]", Flags.FLAG_IEC_VISIBLE);
                            } 
                               
                                //Add the parameter in configparameter list 
                                if(parameter != null)
                           _parameters.Add(parameter);
                        }//if(xReader.Name.equals("ModuleType"))....else
                     }//if(xReader.NodeType==XmlNodeType.Element)...
               }//while(rd.Read)...
            }//If stModuleTypeName == Pribibus...
                  else
                  {
                        /* 
                        Not a Profibus custom item. So simply skip populate the parameter list as there is no
                        parameter to set.
                      */

                  }//else for checking whether connector is 
                }//foreach...
           
        }//if(_connector.CustomItems!=null)....
    } 
    #endregion INITIALIZE_CUSTOM_PARAMETERS
    
    public override List<IIoConfigParameter> GetParameterSorted()
    {
       return _parameters;
    }//GetParameterSorted
  

    #region UPDATE_PARAMETERS
    /// <summary>
    /// Works like the Profinet variant but has no special parameter IDs. Nothing is cleared first,
    /// so each call appends again.
    /// </summary>
    public override void UpdateParameters(IConnector5 connector, string stPath)
    {
        #region SORT_BY_DEVICE_OBJECT_ATTRIBUTE
        /*Sort the list based on the IParameter (new CoDeSys concept evolved from
          IoCfg. Sort is based on the DevDesc. 
        */
        List<IParameter6> hostParameters = new List<IParameter6>();
        foreach (IParameter6 parameter in connector.HostParameterSet)
        {
            hostParameters.Add(parameter);
        }
        string stValue = string.Empty;
        ParameterInDevDescComparer comparer = new ParameterInDevDescComparer();
        hostParameters.Sort(comparer);
        #endregion SORT_BY_DEVICE_OBJECT_ATTRIBUTE

        #region POPULATE
        //Now populate _parameters collection from the soreted hostParameters.
        foreach (IParameter6 parameter in hostParameters)
        {
          if (parameter.ChannelType == ChannelType.Input || parameter.ChannelType == ChannelType.Output)
          {
            // Records the channel's IEC offset for a later parse; only
            // InitializeCustomizeParmaeters reads these lists.
            AdressHelper adr = new AdressHelper(parameter.IoMapping.IecAddress);
            int nOffset = adr.GetOffset();
            if(parameter.ChannelType == ChannelType.Input)
                _nInputOffsets.Add(nOffset);
            else
                _nOutputOffsets.Add(nOffset);

            AddV23Parameter(parameter, stPath);
          }
          else
          {
              CollectParameters(parameter, ref stValue);
          }
       }//foreach.... 

        // Builds one byte-array parameter, 0x00050001, from all collected bytes; e.g. "0,1,44"
        // gives 24 bits, ARRAY[0..2] OF BYTE and the value "[0,1,44]". Nothing is added when no
        // parameter had a size of 8, 16 or 32 bits.
        if (stValue != string.Empty)
        {
           
           /* CCF Writer uses the Length attribute of a parameter in XML ( Generated in Generic node)
            * to calculate the Size of the array for a Byte CONFIG_DATA.
            * The attribute, Length, is to be populated for the valie of NumberOfByte (signed / ubsigned) and 
            * NumberOfWord (signed/unsigned)
           */
           Int32 nBitLength = stValue.Split(',').Length * 8; //nLengh * byte
            stValue = stValue.Insert(0, "[");
            stValue += "]";
            Int32 nConfigDataArrayLength = nBitLength / 8 - 1;
            string stType = "ARRAY[0.." + nConfigDataArrayLength.ToString() + "] OF BYTE";
            _parameters.Add(new IoConfigParameterUserDefined(0x00050001, stType, (Int16)nBitLength, this, stValue, Flags.FLAG_IEC_VISIBLE));
        }
        #endregion POPULATE
    }//public override void UpdateParameters...
    #endregion
    /// <summary>
    /// Uses the same encoding as the Profinet connector: 8, 16 or 32 bit values are appended as
    /// comma-separated bytes, most significant first on a little-endian host, and other sizes add
    /// nothing. If a conversion throws, the zero-filled array allocated first is still appended.
    /// </summary>
    private void CollectParameters(IParameter6 parameter, ref string stValue)
    {
        Int64 nLength = parameter.GetBitSize();
        byte[] byteArr = null;
        Int64 nValue = (Int64)ScannerHelper.ReadFromScanner(parameter.Value);
        try
        {
            switch (nLength)
            {
                case 8:
                    byteArr = new byte[1];
                    // Keeps the low byte under default unchecked arithmetic, e.g. 300 gives 44 and
                    // -1 gives 255.
                    byteArr[0] = (byte)nValue;
                    break;
                case 16:
                    byteArr = new byte[2];

                    // Signed Int16 bytes when the value fits, otherwise the UInt16 bytes, e.g.
                    // 40000 gives "156,64".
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
                    // Same split at 32 bits between signed Int32 and UInt32.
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
            // Reversal yields big-endian on a little-endian host, e.g. a 32-bit 70000 (0x00011170)
            // is appended as "0,1,17,112".
            Array.Reverse(byteArr);
            foreach (byte bbyte in byteArr)
            {
                // The first byte gets no leading comma, so the result stays a plain comma list.
                if (stValue.Equals(string.Empty))
                    stValue += bbyte.ToString(); 
                else
                    stValue += ("," + bbyte.ToString());
            }
        }//if(byteArr!=null)...
    }
  }
}
