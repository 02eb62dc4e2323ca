/*
 * Builds the parameter list of a CAN module connector. The constructor reads the ModuleType value
 * of the connector's CAN custom item into _connectorType. UpdateParameters turns host parameters
 * carrying the CAN input or output marker value into channel parameters and passes all others to
 * AddParameter. It then adds the channels of the device's sub-modules as parameters and collects
 * their IEC offsets into four pools, split by direction and by byte or word width. Each marker
 * parameter, taken in ID order, receives the lowest free offset of matching direction and width.
 * GetParameterSorted returns the whole list ordered by ID.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Diagnostics;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;


namespace DRAVEVIO.LegacyPLCNode
{
	/// <summary>
	/// parameter parser for can modules 
	/// 
	/// </summary>
	public class IoCanModuleConnector : IoConfigConnector
	{
		#region classes
		/// <summary>
		/// One free channel slot found on a sub-module, holding its size in bits and its offset;
		/// UpdateParameters hands the offset to a CAN channel parameter.
		/// </summary>
		private class ParameterOffsetHelper
		{
			int _nSize;
			int _nOffset;
			ChannelType _channelType;
			public ParameterOffsetHelper(int nSize, int nOffset, ChannelType channel)
			{
				this._nSize = nSize;
				this._nOffset = nOffset;
				this._channelType = channel;
			}
			public int Offset
			{
				get
				{
					return _nOffset;
				}
				set
				{
					_nOffset = value;
				}
			}
			public int Size
			{
				get
				{
					return _nSize;
				}
			}

		}
		/// <summary>
		/// Orders by ascending ID with equal IDs comparing as 0; List.Sort is not stable, so
		/// parameters with equal IDs may change their relative order.
		/// </summary>
		private class ParameterSort : IComparer<IIoConfigParameter>
		{
			#region IComparer<IIoConfigParameter> Members

			public int Compare(IIoConfigParameter x, IIoConfigParameter y)
			{
				if (x.ID < y.ID)
					return -1;
				else if (x.ID > y.ID)
					return 1;
                else 
                    return 0;
			}

            #endregion
        }

        /// <summary>
        /// Sorting ascending by offset keeps the lowest free offset at index 0 of each pool, which
        /// is the slot UpdateParameters takes.
        /// </summary>
        private class ParameterSortIosByOffset : IComparer<ParameterOffsetHelper>
        {
            #region IComparer<IIoConfigParameter> Members

            public int Compare(ParameterOffsetHelper x, ParameterOffsetHelper y)
            {
                if (x.Offset < y.Offset)
                    return -1;
                
                else if (x.Offset > y.Offset)
                    return 1;
                else
                    return 0;
            }
            #endregion
        }              
		#endregion
        /// <summary>
        /// SetChannelOffsets fills these four pools and UpdateParameters drains them. They are
        /// instance fields that are never cleared here, so slots left over from an earlier
        /// UpdateParameters call stay in them.
        /// </summary>
        List<ParameterOffsetHelper> _inputsBytes = new List<ParameterOffsetHelper>();
        List<ParameterOffsetHelper> _outputsBytes = new List<ParameterOffsetHelper>();
        List<ParameterOffsetHelper> _inputsWords = new List<ParameterOffsetHelper>();
        List<ParameterOffsetHelper> _outputsWords = new List<ParameterOffsetHelper>();
        public IoCanModuleConnector(IConnector5 connector, int nConnectorIndex, IConnector parent, string stV23FolderPath)
			: base(connector,nConnectorIndex, parent, stV23FolderPath)
		{
			InitializeCustomizeParmaeters();
            // Writes each parent host parameter's ID and value to the debug output;
            // Debug.WriteLine is compiled only into DEBUG builds.
            foreach (IParameter pp in parent.HostParameterSet)
            {
                Debug.WriteLine(pp.Id);
                Debug.WriteLine(pp.Value);
            }
		}
		
		private void InitializeCustomizeParmaeters()
		{			
			if (_connector.CustomItems != null)
			{
                string[] stValues;
                string stValue;
                string stInfo;
				foreach (ICustomItem item in _connector.CustomItems)
				{
				    stValues = item.Name.Split(new Char[] { ':' });
					stValue = string.Empty;
                    if (stValues.Length == 2)
						stValue = stValues[1];
					else
						stValue = item.Name;
					// Compared case-insensitively, after the same single-colon prefix stripping
					// used for the IOBus items.
					if (stValue.ToUpperInvariant() == "CAN")
					{
						stInfo = item.Data.Substring(item.Data.IndexOf('>') + 1, item.Data.LastIndexOf('<') - item.Data.IndexOf('>') - 1);
						XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(item.Data));						
						while (xmlReader.Read())
						{						
							if (xmlReader.NodeType == XmlNodeType.Element)
							{							    
							    stValues = xmlReader.Name.Split(new Char[] { ':' });
							    stValue = string.Empty;
							    if (stValues.Length == 2)
							        stValue = stValues[1];
							    else
							        stValue = xmlReader.Name;
							    // The element's text is the next node, so one extra Read moves
							    // onto it and its Value is parsed as the ConnectorType number. An
							    // element without text leaves int.Parse with the value of whatever
							    // node follows, such as an empty end tag, and the exception leaves
							    // the constructor.
							    if (stValue == "ModuleType")
							    {
							        xmlReader.Read();							        
                                    this._connectorType = (ConnectorType)(int.Parse(xmlReader.Value));							        
							    }
							}
						}
					}
					
				}
			}
		}

        /// <summary>
        /// Order matters here. Marker parameters are built first with the value "0". The pools are
        /// then filled and sorted. Only after that do the marker parameters take their offsets and
        /// get added to _parameters.
        /// </summary>
        public override void UpdateParameters(IConnector5 connector, string stPath)
        {
            List<IIoConfigParameter> sortedParameter = new List<IIoConfigParameter>();
            ChannelType channel;
            foreach (IParameter6 param in connector.HostParameterSet)
            {
                channel = ChannelType.None;
                // A host parameter whose Value is one of the two marker strings stands for a CAN
                // channel. Its width comes from GetBitSize, and its value starts as "0" until an
                // offset is assigned below.
                if (param.Value == "DRAVEVIO_CAN_INPUT_PARAMETER" || param.Value == "DRAVEVIO_CAN_OUTPUT_PARAMETER")
                {
                    ICompiledType ct =  IoConfigParameterValue.GetDatatype(param.BaseType);
                    TypeClass tcl = ct.Class;
                    if (param.Value == "DRAVEVIO_CAN_INPUT_PARAMETER")
                        channel = ChannelType.Input;
                    else
                        channel = ChannelType.Output;
                   IoConfigParameter member =
                            new IoConfigParameter((int)param.Id, tcl, (short)(param.GetBitSize()), this, "0", Flags.PAFF_IS_INPUT_BIT, channel);                        
                    sortedParameter.Add(member);
                    continue;
                }
                else
                    AddParameter(param, stPath );

            }



            IoCanModuleConnector.ParameterSort sorter = new ParameterSort();
            // ID order decides the assignment: within one direction and width, the lowest IDs take
            // the lowest offsets.
            sortedParameter.Sort(sorter);


            // IterateModules adds the sub-module channels as parameters, and SetChannelOffsets
            // then walks the same sub-modules again to fill the offset pools.
            IterateModules(connector, stPath);
            SetChannelOffsets(connector.GetDeviceObject());
            ParameterSortIosByOffset sorterByos = new ParameterSortIosByOffset();
            if (_inputsBytes.Count > 0)
                _inputsBytes.Sort(sorterByos);
            if (_outputsBytes.Count > 0)
                _outputsBytes.Sort(sorterByos);
            if (_inputsWords.Count > 0)
                _inputsWords.Sort(sorterByos);
            if (_outputsWords.Count > 0)
                _outputsWords.Sort(sorterByos);


            ParameterOffsetHelper helper;
            // Example: free input byte offsets 16 and 0 are sorted to 0, 16, so 8-bit input
            // parameters with IDs 3 and 7 get 0 and 16. A parameter that is neither 8 nor 16 bits
            // wide, or whose pool is empty, keeps the value it was built with. It is added to
            // _parameters either way.
            foreach (IoConfigParameter param in sortedParameter)
            {
                helper = null;
                // Any channel type other than Input is served from the output pools.
                if (param.ChannelTyp == ChannelType.Input)
                {
                    if (_inputsBytes.Count > 0 && param.LengthInBits == 8)
                    {
                        helper = _inputsBytes[0];
                        param.ValueOrPointer = helper.Offset;
                        // Removing the taken slot means the next parameter of the same kind gets
                        // the next higher offset.
                        _inputsBytes.Remove(helper);
                    }
                    if (_inputsWords.Count > 0 && param.LengthInBits == 16)
                    {
                        helper = _inputsWords[0];
                        param.ValueOrPointer = helper.Offset;
                        _inputsWords.Remove(helper);
                    }
                }
                else
                {
                    if (_outputsBytes.Count > 0 &&  param.LengthInBits == 8)
                    {
                        helper = _outputsBytes[0];
                        param.ValueOrPointer = helper.Offset;
                        _outputsBytes.Remove(helper);
                    }
                    if (_outputsWords.Count > 0 && param.LengthInBits == 16)
                    {
                        helper = _outputsWords[0];
                        param.ValueOrPointer = helper.Offset;
                        _outputsWords.Remove(helper);
                    }

                }
                this._parameters.Add(param);


            }
        }

		/// <summary>
		/// Visits the direct sub-objects of the connector's device in the primary project. For each
		/// sub-object that is a device object, it adds that device's Input and Output host
		/// parameters through AddModuleChannelParameter.
		/// </summary>
		private void IterateModules(IConnector5 connector, string stPath)
		{
            if (connector == null)
                throw new ArgumentNullException("connector == null");
			IDeviceObject deviceObject = connector.GetDeviceObject();
            Guid[] subGuids = deviceObject.MetaObject.SubObjectGuids;			
			int nHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            foreach (Guid metaObjectGuide in subGuids)
            {
                IMetaObjectStub metaObjectDescription = SystemInstances.ObjectMgr.GetMetaObjectStub(nHandle, metaObjectGuide);
                if (typeof(IDeviceObject).IsAssignableFrom(metaObjectDescription.ObjectType))
                {
                    IDeviceObject meta = SystemInstances.ObjectMgr.GetObjectToRead(nHandle, metaObjectGuide).Object as IDeviceObject;
                    AddModuleChannelParameter(meta, stPath);
                }
			}			
		}

        /// <summary>
        /// Fills the four pools only from sub-device connectors whose interface is one of the three
        /// listed module interfaces; channels on any other connector are ignored.
        /// </summary>
        private void SetChannelOffsets(IDeviceObject deviceObject)
		{
            if (deviceObject == null)
                throw new ArgumentNullException("deviceObject == null");
			Guid[] subGuids = deviceObject.MetaObject.SubObjectGuids;
			
            foreach (Guid metaObjectGuide in subGuids)
			{				
				int nHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                IMetaObjectStub metaObjectDescription = SystemInstances.ObjectMgr.GetMetaObjectStub(nHandle, metaObjectGuide);
                if (typeof(IDeviceObject).IsAssignableFrom(metaObjectDescription.ObjectType))
				{					
                    IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(metaObjectDescription.ProjectHandle, metaObjectGuide);
                    IDeviceObject module = meta.Object as IDeviceObject;
                    foreach (IConnector connector in module.Connectors)
					{
                        foreach (IParameter6 param in connector.HostParameterSet)
						{
                            if (param.ChannelType == ChannelType.Input || param.ChannelType == ChannelType.Output)
							{							
								if (connector.Interface == "DRAVEVIO.FBP_Module_CPU_Slave" || connector.Interface == "DRAVEVIO.FBP_Module" || connector.Interface == "DRAVEVIO.DC505_FBP")
								{
                                    try
                                    {
                                        // A failure while reading one channel's address or sizes
                                        // is swallowed by the catch below, and only that channel
                                        // is left out of the pools.
                                        string stAddress = param.IoMapping.IecAddress;
                                        AdressHelper helper = new AdressHelper(stAddress);
                                        int t = helper.GetOffset();
                                        bool isUnion = false;
                                        // Unions are detected only on the two non-CPU-slave
                                        // interfaces, so on the CPU slave a 16-bit channel always
                                        // goes to a word pool.
                                        if (connector.Interface != "DRAVEVIO.FBP_Module_CPU_Slave")
                                        {
                                            if(param is IDataElement5)
                                                isUnion = (param as IDataElement5).IsUnion;
                                        }
                                        int s = (int)(param.GetBitSize());
                                        ParameterOffsetHelper pHelper = new ParameterOffsetHelper(s, t, param.ChannelType);
                                        // An 8-bit channel goes to the byte pool and a 16-bit one
                                        // to the word pool. A union is split into 8-bit slots, so
                                        // a 16-bit union at offset t gives byte slots t and t+8. A
                                        // 32-bit channel is pooled only when it is a union, and
                                        // channels of other sizes are never pooled.
                                        if (param.ChannelType == ChannelType.Input)
                                        {
                                            if (param.GetBitSize() == 8)
                                                _inputsBytes.Add(pHelper);
                                            else if (param.GetBitSize() == 16)
                                            {
                                                if (isUnion)
                                                {
                                                    pHelper = new ParameterOffsetHelper(8, t, param.ChannelType);
                                                    _inputsBytes.Add(pHelper);
                                                    pHelper = new ParameterOffsetHelper(8, t + 8, param.ChannelType);
                                                    _inputsBytes.Add(pHelper);
                                                }
                                                else
                                                    _inputsWords.Add(pHelper);
                                            }
                                            else if (param.GetBitSize() == 32) 
                                            {
                                                if (isUnion)
                                                {                                                    
                                                    pHelper = new ParameterOffsetHelper(8, t, param.ChannelType);
                                                    _inputsBytes.Add(pHelper);
                                                    pHelper = new ParameterOffsetHelper(8, t + 8, param.ChannelType);
                                                    _inputsBytes.Add(pHelper);
                                                    pHelper = new ParameterOffsetHelper(8, t + 16, param.ChannelType);
                                                    _inputsBytes.Add(pHelper);
                                                    // A 32-bit union whose Input and Output lengths add
                                                    // up to 24 yields only the slots t, t+8 and t+16;
                                                    // continue skips the fourth slot and moves on to the
                                                    // next parameter.
                                                    if (GetUnionDwordChannelLength(param) == 24) // channel  length of union is 24 bits 
                                                        continue;
                                                    
                                                    pHelper = new ParameterOffsetHelper(8, t + 24, param.ChannelType);
                                                    _inputsBytes.Add(pHelper);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Output channels are split the same way as inputs,
                                            // into the output pools.
                                            if (param.GetBitSize() == 8)
                                                _outputsBytes.Add(pHelper);
                                            else if (param.GetBitSize() == 16)
                                            {
                                                if (isUnion)
                                                {
                                                    pHelper = new ParameterOffsetHelper(8, t, param.ChannelType);
                                                    _outputsBytes.Add(pHelper);
                                                    pHelper = new ParameterOffsetHelper(8, t + 8, param.ChannelType);
                                                    _outputsBytes.Add(pHelper);
                                                }
                                                else
                                                    _outputsWords.Add(pHelper);
                                            }
                                            else if (param.GetBitSize() == 32)
                                            {
                                                if (isUnion)
                                                {
                                                    pHelper = new ParameterOffsetHelper(8, t, param.ChannelType);
                                                    _outputsBytes.Add(pHelper);
                                                    pHelper = new ParameterOffsetHelper(8, t + 8, param.ChannelType);
                                                    _outputsBytes.Add(pHelper);
                                                    pHelper = new ParameterOffsetHelper(8, t + 16, param.ChannelType);
                                                    _outputsBytes.Add(pHelper);
                                                    if (GetUnionDwordChannelLength(param) == 24) // channel  length of union is 24 bits 
                                                        continue;

                                                    pHelper = new ParameterOffsetHelper(8, t + 24, param.ChannelType);
                                                    _outputsBytes.Add(pHelper);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    
								}
								
							}
						}
					}
				}

			}
		}

        /// <summary>
        /// get union dword channel length from custom items
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        private int GetUnionDwordChannelLength(IParameter6 param)
        {
            if (param == null)
                throw new ArgumentNullException("param");
            // Sums the Length attributes of every Input and Output element across all of the
            // parameter's custom items. A missing or unparseable Length counts as 0, and a
            // parameter without a custom item list gives 0. For example, three Input elements of
            // length 8 give 24.
            ICustomItemList2 items = param.CustomItems as ICustomItemList2;
            int nLength = 0;
            if (items == null)
                return 0;
            foreach (ICustomItem item in items)
            {
                string stInfo = item.Data;
                XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(item.Data));
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        string[] parts = xmlReader.Name.Split(new char[] { ':' });
                        string stValue = string.Empty;
                        if (parts.Length == 2)
                            stValue = parts[1];
                        else
                            stValue = xmlReader.Name;
                        if (stValue == "Input" || stValue == "Output")
                        {
                            ChannelType channel;
                            if (stValue == "Input")
                                channel = ChannelType.Input;
                            else
                                channel = ChannelType.Output;
                            short width;
                            if (!short.TryParse(xmlReader.GetAttribute("Length"), out width))
                                width = 0;
                            nLength += width;
                        }
                    }
                }
            }
            return nLength;
        }

        /// <summary>
        /// Adds every Input and Output host parameter on all connectors of the given sub-device
        /// through AddV23Parameter; all other parameters are skipped.
        /// </summary>
        private void AddModuleChannelParameter(IDeviceObject deviceObject, string stPath)
        {
            foreach (IConnector connector in deviceObject.Connectors)
            {
                foreach (IParameter6 param in connector.HostParameterSet)
                {
                    if (param.ChannelType == ChannelType.Input || param.ChannelType == ChannelType.Output)
                    {
                        AddV23Parameter(param, stPath);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the parameter's value to stValue as comma-separated decimal bytes, most
        /// significant first on a little-endian machine. Existing text is kept, and a comma comes
        /// before the first new byte unless stValue is empty.
        /// </summary>
        private void CollectParameters(IParameter6 parameter, ref string stValue)
        {
            long nLen = parameter.GetBitSize();
            byte[] arrValue = null;
            // ReadFromScanner returns an unsigned 64-bit number; the cast to long turns the two's
            // complement form of a negative literal back into a negative value, so -1 stays -1.
            long ulValue = (long)(ScannerHelper.ReadFromScanner(parameter.Value));
            try
            {
                switch (nLen)
                {
                    // Only the low byte is kept, so 300 becomes 44.
                    case 8:
                        arrValue = new byte[1];
                        arrValue[0] = unchecked((byte)ulValue);

                        break;
                    case 16:
                        arrValue = new byte[2];
                        // Values in the signed range use the signed conversion and larger ones the
                        // unsigned one; both produce the same two low bytes, so 16#FFFF and -1
                        // both end as "255,255".
                        if (ulValue <= short.MaxValue && ulValue >= short.MinValue)
                        {
                            short sValue = (short)ulValue;
                            arrValue = BitConverter.GetBytes(sValue);

                        }
                        else
                        {
                            ushort sValue = (ushort)ulValue;
                            arrValue = BitConverter.GetBytes(sValue);
                        }
                        break;
                    // The same rule applies to 32 bits; on a little-endian machine 16#12345678
                    // ends as "18,52,86,120".
                    case 32:
                        arrValue = new byte[4];
                        if (ulValue <= int.MaxValue && ulValue >= int.MinValue)
                        {
                            int lValue = (int)ulValue;
                            arrValue = BitConverter.GetBytes(lValue);
                        }
                        else
                        {
                            uint lValue = (uint)ulValue;
                            arrValue = BitConverter.GetBytes(lValue);
                        }
                        break;
                    // Any width other than 8, 16 or 32 leaves arrValue null, and stValue is
                    // returned unchanged.
                    case 64:  // no valid  iec type 
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }
            if (arrValue == null)
                return;
            //reverse order for little indian 
            Array.Reverse(arrValue);
            foreach (byte bt in arrValue)
            {
                if (stValue.Equals(String.Empty))
                    stValue += bt.ToString();
                else
                        stValue += "," + bt.ToString();
                }
        }
		/// <summary>
		/// sort the parameters for this connector by parameter id. (id increment by 1) (parameter handling see IOvAdapater)
		/// </summary>
		/// <returns>the sorted parameters</returns>
		public override List<IIoConfigParameter> GetParameterSorted()
		{
			// Sorts _parameters in place and returns that same list, not a copy, so the caller and
			// this connector share the sorted order.
			IoCanModuleConnector.ParameterSort sorter = new ParameterSort();
			_parameters.Sort(sorter);
			return _parameters;
		}
	}
}
