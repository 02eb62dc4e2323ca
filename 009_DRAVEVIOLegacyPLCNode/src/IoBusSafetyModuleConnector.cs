/*
 * Builds the parameter list of a bus safety module connector from two sources. At construction,
 * the connector's IOBus custom items are read as XML. PARAM elements become identification
 * parameters that carry their stated values. Input and Output elements become channel parameters
 * whose values are running offsets, starting from the address of the connector's first host input
 * or output parameter. UpdateParameters later appends the connector's host parameters to the same
 * _parameters list: channel parameters go through AddV23Parameter, and the rest are ordered by
 * safety ID or by device description index. ParameterOrderCalculator supplies order indices
 * counted from 0x7FFF8000.
 */
using System;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;
using System.Xml;
using _3S.CoDeSys.DeviceObject;
namespace DRAVEVIO.LegacyPLCNode
{
    public class IoBusSafetyModuleConnector : IoConfigConnector
    {
        public IoBusSafetyModuleConnector(IConnector5 connector, int nConnectorIndex, IConnector parent, string stV23FolderPath)
            : base(connector,nConnectorIndex, parent, stV23FolderPath)
        {
            // Fills _parameters from the custom items before any UpdateParameters call appends
            // more to the same list.
            InitializeCustomizeParmaeters();
        }

        /// <summary>
        /// Returns the IEC address text of the first host parameter whose channel type matches, or
        /// an empty string when there is none; any channel other than Input or Output throws
        /// ArgumentException.
        /// </summary>
        private string GetOffset(ChannelType channel)
        {
            if (channel != ChannelType.Input && channel != ChannelType.Output)
                throw new ArgumentException("channel");
            foreach (IParameter param in this._connector.HostParameterSet)
            {
                
                if (param.ChannelType == channel)
                    return param.IoMapping.IecAddress;
            }
            return string.Empty;
        }
        private void InitializeCustomizeParmaeters()
        {
            // These are the base addresses for the running offsets, and input and output channels
            // are numbered separately from their own base.
            string offsetIn = GetOffset(ChannelType.Input);
            string offsetOut = GetOffset(ChannelType.Output);
           
            AdressHelper addressHelper = new AdressHelper(offsetIn);
            int nOffsetIn = addressHelper.GetOffset();
            AdressHelper addressHelper2 = new AdressHelper(offsetOut);
            int nOffsetOut = addressHelper2.GetOffset();
            
            if (_connector.CustomItems != null)
            {
                 string[] stValues;
                    string stValue;
                foreach (ICustomItem item in _connector.CustomItems)
                {
                    // Only the part after a single colon is compared, so a prefixed name such as
                    // x:IOBus matches; a name with two or more colons is compared whole and does
                    // not match.
                    stValues = item.Name.Split(new Char[] { ':' });
                    stValue = string.Empty;
                    if (stValues.Length == 2)
                        stValue = stValues[1];
                    else
                        stValue = item.Name;
                    if (stValue == "IOBus")
                    {
                        XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(item.Data));                        
                        // Counts Input and Output elements together in document order; the count
                        // becomes their order index, so channels keep the sequence they have in
                        // the XML.
                        int nIndexOder = 0;
                        // Read visits every node, including end tags and text. An end tag named
                        // PARAM or Input also matches below, but it has no attributes, so
                        // int.Parse of null throws, nId stays -1 and nothing is added.
                        while (xmlReader.Read())
                        {
                            int nInternalOrder = 0;
                            stValues = xmlReader.Name.Split(new Char[] { ':' });
                            if (stValues.Length == 2)
                                stValue = stValues[1];
                            else
                                stValue = xmlReader.Name;
                            IoConfigParameter param = null;
                            ChannelType channel = ChannelType.None;
                            int nId = -1;
                            TypeClass type = TypeClass.None; // invalid datatype
                            short length = 0;
                            PELTELOR.ElreVia.LegacyHelper.Flags flags = PELTELOR.ElreVia.LegacyHelper.Flags.PAFF_INIT_DONE_BIT;
                            string stValueP = "";
                            // Matched case-insensitively, unlike Input and Output. The ID doubles
                            // as the order index. If ID parses but a later attribute fails, the
                            // catch leaves nId set, so the parameter is still added with the
                            // remaining defaults, for example type None and length 0.
                            if (stValue.ToUpperInvariant() == "PARAM") // hardware identification parameters
                            {
                                try
                                {
                                    nId = int.Parse(xmlReader.GetAttribute("ID"));
                                    type = (TypeClass)(int.Parse(xmlReader.GetAttribute("CCF_Type")));
                                    length = short.Parse(xmlReader.GetAttribute("Length"));
                                    stValueP = xmlReader.GetAttribute("Value");
                                    nInternalOrder = nId;

                                }
                                catch {
                                    
                                }
                                
                            }
                            else if (stValue == "Input" || stValue == "Output")
                            {
                                try
                                {
                                    channel = stValue == "Input" ? ChannelType.Input : ChannelType.Output;
                                    nId = int.Parse(xmlReader.GetAttribute("ID"));
                                    type = (TypeClass)(int.Parse(xmlReader.GetAttribute("CCF_Type")));
                                    length = short.Parse(xmlReader.GetAttribute("Length"));
                                    stValueP = "";
                                    // Each channel takes the current offset as its value and then
                                    // advances it by its Length. With an input base of 10, inputs
                                    // of length 8 and 16 get "10" and "18", and a next input would
                                    // get "34".
                                    if (channel == ChannelType.Input)
                                    {
                                        stValueP = nOffsetIn.ToString();
                                        nOffsetIn += length;
                                    }
                                    else
                                    {
                                        stValueP = nOffsetOut.ToString();
                                        nOffsetOut += length;
                                    }
                                    flags = PELTELOR.ElreVia.LegacyHelper.Flags.PAFF_IS_INPUT_BIT;
                                    nInternalOrder = nIndexOder;
                                    nIndexOder++; 
                                }
                                catch
                                {

                                }
                                
                            }
                            if (nId != -1)
                            {
                                param = new IoConfigParameter(nId, type, length, this, stValueP, flags, channel);
                                param.ParameterOrderIndex = ParameterOrderCalculator.GetChannelOrderIndex(nInternalOrder);
                                this._parameters.Add(param);
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Appends to the list that the constructor already filled; it does not replace it.
        /// </summary>
        public override void UpdateParameters(IConnector5 connector, string stPath)
        {
            IoConfigParameterDevDesc param ;
            foreach (IParameter6 rawParam in connector.HostParameterSet)
            {
                if (rawParam.ChannelType == ChannelType.Input || rawParam.ChannelType == ChannelType.Output)
                {
                    AddV23Parameter(rawParam, stPath);
                }
                else
                {
                    param = new IoConfigParameterDevDesc(rawParam, this);
                    // Parameters that ParameterID.IsSafetyParaemter classes as safety are ordered
                    // by ID from 0x7FFF8000 upward; all others keep their device description
                    // index.
                    if (ParameterID.IsSafetyParaemter(param.ID))
                    {
                        param.ParameterOrderIndex = ParameterOrderCalculator.GetSafetyOrderIndex(param.ID);
                    }
                    else
                        param.ParameterOrderIndex = rawParam.IndexInDevDesc;
                    this._parameters.Add(param);

                }
            }

        }
    }


    /// <summary>
    /// Helper class for calcutlation the parameter order index for IIoConfigParameter
    /// </summary>
    static class ParameterOrderCalculator
    {
        /// <summary>
        /// Calculate the parameter order index. Parameters with this index are placed after of all devicedentity parameters
        /// </summary>
        /// <param name="nParameterId"></param>
        /// <returns></returns>
        static internal int GetSafetyOrderIndex(int nParameterId)
        {            
            // For example, ID 5 gives 0x7FFF8005; an ID of 0x8000 or more would push the sum past
            // int.MaxValue.
            return 0x7FFF8000 + nParameterId ;
        }


        static internal int GetChannelOrderIndex(int nInternalIndex)
        {
            // Uses the same base as GetSafetyOrderIndex, so channel and safety order indices fall
            // in the same range.
            return 0x7FFF8000 + nInternalIndex; 
        }
    }
}
