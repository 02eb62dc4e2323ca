/*
 * Moves one direction of CANopen PDOs (receive or transmit, chosen by _bReceivePDO) between a list
 * of PDOEntry objects and the host parameters of a device connector. LoadPDOFromConfig reads the
 * communication settings and mapping entries of the first connector into _pdoParameter.
 * SaveToConfig writes that list back under a "PDOs" section tree and removes parameters of PDO
 * slots no entry uses. CreateIOMapping adds one I/O parameter per mapping entry of each enabled
 * PDO, then clears leftover mapping parameters. The module-mapping helpers keep a separate
 * count-plus-pairs layout at base 0 (receive) or 0x10000000 (transmit). All of them share
 * _pdoParameter, _bReceivePDO and the optional wrapper _helper.
 */
using System;
using System.Collections;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditorCANbus;
using _3S.CoDeSys.EdsFiles;

namespace DRAVEVIO.LegacyPLCNode
{
	public class PDOHelper
	{
		/// <summary>
		/// Only LoadPDOFromConfig reads the device, so it must be set before that call, either
		/// through a constructor or through this property.
		/// </summary>
		IDeviceObject _device = null;
		public IDeviceObject Device
		{
			get {return _device;}
			set {_device = value;}
		}
		
		/// <summary>
		/// Set only by LoadPDOFromConfig; it stays 0 until that method has run.
		/// </summary>
		int _iMaxNumberOfPDO = 0;
		bool _bReceivePDO = true; // True == Receive PDO  false == Transmit PDO
		/// <summary>
		/// ArrayList of PDOEntry objects. The getter below hands out this same list, so callers who
		/// change it change the helper's state.
		/// </summary>
		ArrayList _pdoParameter = new ArrayList();
		/// <summary>
		/// May be null. Every use either checks for null or sits inside a catch. When present, it
		/// supplies PDO counts, access types and transmission-type limits, and CreateIOMapping
		/// passes it as the EDS object source.
		/// </summary>
		CopPdoWrapper _helper = null;
		
		/// <summary>
		/// Leaves Device null and the PDO list empty; set Device before loading from the
		/// configuration.
		/// </summary>
		public PDOHelper(bool bReceivePDO, CopPdoWrapper helper)
		{
			_bReceivePDO = bReceivePDO;
			_helper = helper;
			
		}
		public PDOHelper(bool bReceivePDO, IDeviceObject device, CopPdoWrapper helper)
		{
			_device = device;
			_bReceivePDO = bReceivePDO;
			_helper = helper;
		}
		/// <summary>
		/// Keeps the given list reference as the working PDO list instead of copying its entries.
		/// </summary>
		public PDOHelper(bool bReceivePDO, IDeviceObject device, ArrayList pdoParameter, CopPdoWrapper helper)
		{
			_device = device;
			_bReceivePDO = bReceivePDO;
			_pdoParameter = pdoParameter;
			_helper = helper;
		}
		public int GetMaxNumberOfPDO
		{
			get {return _iMaxNumberOfPDO;}
		}
		public int GetActNumberOfPDO
		{
			get {return _pdoParameter.Count;}
		}
		public ArrayList GetPDOParamter
		{
			get {return _pdoParameter;}
		}
		/// <summary>
		/// Replaces both the working list and the direction. Later saves and mappings use the new
		/// direction's address bases. A null list throws before anything changes.
		/// </summary>
		public void SetPDO(ArrayList pdoParameter, bool bReceivePdo)
		{
			if (pdoParameter == null)
				throw new ArgumentNullException("pdoParameter == null");
			
			_pdoParameter = pdoParameter;
			_bReceivePDO = bReceivePdo;
		}
		/// <summary>
		/// Fills _pdoParameter from the first connector's host parameters. The maximum number of
		/// PDOs comes from the connector's "number supported" parameter, or from the wrapper if
		/// that value is missing, zero or not a number. The list is not cleared first, so an entry
		/// with the same PDO index is updated instead of added again.
		/// </summary>
		public void LoadPDOFromConfig()
		{
			string strResult;
			// Only the first connector is read, so the device must have at least one connector and
			// Device must not be null.
			IConnector con =  _device.Connectors[0];
			IConverterFromIEC con_from;
			TypeClass type = TypeClass.Bool;
			Object oVar = null;
			if (con == null)
				return;
			// Converts IEC literal strings from parameter values into numbers and booleans for the
			// fields below.
			con_from = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			
			// Number, settings and mapping address bases are chosen per direction. The per-PDO and
			// per-parameter strides further down use the same constants for both directions.
			long ltmpnumber, lstartaddress, lstartmappingaddress;
			if (_bReceivePDO)
			{
				ltmpnumber = CANConstants.CAN_PDORECEIVE_NUMBER_SUPPORTED;
				lstartaddress = CANConstants.CAN_PDORECEIVE_START_ADDRESS;
				lstartmappingaddress = CANConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS;
			}
			else
			{
				ltmpnumber = CANConstants.CAN_PDOTRANSMIT_NUMBER_SUPPORTED;
				lstartaddress = CANConstants.CAN_PDOTRANSMIT_START_ADDRESS;
				lstartmappingaddress = CANConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS;
			}

			// Reset before parsing because int.TryParse writes 0 on failure. A missing, zero or
			// non-numeric count therefore falls through to the wrapper's RX/TX count below.
			_iMaxNumberOfPDO = 0;
			if (con.HostParameterSet.Contains(ltmpnumber))
			{
				strResult = con.HostParameterSet.GetParameter(ltmpnumber).Value;
				int.TryParse(strResult, out _iMaxNumberOfPDO);
			}
			if (0 == _iMaxNumberOfPDO)
			{
				if (_helper != null)
				{
					if (_bReceivePDO)
						_iMaxNumberOfPDO = (int) _helper.GetNrOfRXPDO();
					else
						_iMaxNumberOfPDO = (int) _helper.GetNrOfTXPDO();
				}
			}
			
			// Slot position of the current PDO, kept apart from i: i counts PDOs found, while this
			// value also skips empty slots. For example, with only slots 0 and 3 present, the
			// second PDO is read from slot 3.
			int iNumberFromZero = 0;
			for (int i = 0; i < _iMaxNumberOfPDO; i++)
			{
				long laddress;
				PDOEntry pdoentry = new PDOEntry();
				PDOData pdodata = new PDOData();
				pdoentry.pdodata = pdodata;
				
				laddress = lstartaddress + (iNumberFromZero * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO);
				// Moves forward to the next slot whose generic COB-ID parameter (address + 1)
				// exists, giving up after slot 512. If none is found, the Contains checks below
				// fail and no entry is added for this pass.
				while (!con.HostParameterSet.Contains(laddress+1) && 512 > iNumberFromZero)
				{
					iNumberFromZero ++;
					laddress = lstartaddress + (iNumberFromZero * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO);
				}

				
				// The PDO object index comes from the address by integer division by 0x1000. For
				// example, an address of 0x1401000 gives index 0x1401.
				pdoentry.uiPDOIndex = (uint) (laddress / 0x1000);
				if (con.HostParameterSet.Contains(laddress+1))
				{
					// Normalises the stored generic COB-ID text: upper case, quotes removed, and a
					// C-style hex prefix rewritten as IEC "16#". For example, "'0x180'" becomes
					// "16#180". SaveToConfig wraps the value in quotes again but keeps the 16#
					// form.
					pdoentry.stGenericCobID = con.HostParameterSet.GetParameter(laddress + 1).Value;
					pdoentry.stGenericCobID = pdoentry.stGenericCobID.ToUpperInvariant();
					pdoentry.stGenericCobID = pdoentry.stGenericCobID.Replace("'", "");
					if (pdoentry.stGenericCobID.Contains("0X"))
					{
						 pdoentry.stGenericCobID = pdoentry.stGenericCobID.Replace("0X", "16#");
					}
				}
				if (con.HostParameterSet.Contains(laddress))
				{
					
					IParameter param = con.HostParameterSet.GetParameter(laddress);
					
					if (param != null)
					{
						if (_helper != null)
						{
							// Read-only state of subindex 1 of the communication object makes the
							// whole PDO entry read-only.
							AccessType access_ReadWrite = (AccessType) _helper.GetAccessType((int) pdoentry.uiPDOIndex, 1);
							if (access_ReadWrite == AccessType.ReadOnly)
								pdoentry.bReadOnly = true;
							// In CANopen the mapping object lies 0x200 (512) above its
							// communication object, so its subindex 0 access decides whether the
							// mapping may be edited.
							access_ReadWrite = (AccessType) _helper.GetAccessType((int) pdoentry.uiPDOIndex + 512, 0);
							if (access_ReadWrite == AccessType.ReadOnly)
								pdoentry.bMappingReadOnly = true;
						}
						// A read-only settings parameter also locks the mapping, whatever the
						// wrapper reports.
						if (param.GetAccessRight(false) == AccessRight.Read)
						{
							pdoentry.bMappingReadOnly = true;
						}
						// Any exception from here to the end of this block, such as a missing
						// sub-element, drops the whole PDO: it is neither added nor merged into
						// the list.
						try
						{
							strResult = param.SubElements[CANConstants.CAN_PARAMETER_PDO_COBID].Value;
							if (strResult != null && strResult != string.Empty)
							{
								// oVar and type are reused for every conversion. Empty or null
								// values are skipped, so those fields keep the PDOData defaults.
								con_from.GetInteger(strResult, ref oVar, ref type);
								pdoentry.pdodata.uiCobID = Convert.ToUInt32(oVar);
							}
							strResult = param.SubElements[CANConstants.CAN_PARAMETER_PDO_TRANSMISSIONTYPE].Value;
							if (strResult != null && strResult != string.Empty)
							{
								con_from.GetInteger(strResult, ref oVar, ref type);
								pdoentry.pdodata.usTransmissionType = Convert.ToUInt16(oVar);
							}
							strResult = param.SubElements[CANConstants.CAN_PARAMETER_PDO_EVENTTIME].Value;
							if (strResult != null && strResult != string.Empty)
							{
								con_from.GetInteger(strResult, ref oVar, ref type);
								pdoentry.pdodata.uiEventTimer = Convert.ToUInt32(oVar);
							}

							
							strResult = param.SubElements[CANConstants.CAN_PARAMETER_PDO_INHIBITTIME].Value;
							if (strResult != null && strResult != string.Empty)
							{
								con_from.GetInteger(strResult, ref oVar, ref type);
								pdoentry.pdodata.uiInhibitTime = Convert.ToUInt32(oVar);
							}
							
							// The availability flags are read only when the struct has that nested
							// element; otherwise the PDOData defaults remain.
							if (param.SubElements[CANConstants.CAN_PARAMETER_PDO_PARAMETERAVAILABLE].HasSubElements)
							{
								strResult = param.SubElements[CANConstants.CAN_PARAMETER_PDO_PARAMETERAVAILABLE].SubElements[CANConstants.CAN_PARAMETER_PDO_INHIBITTIMEAVAILABLE].Value;
								pdoentry.pdodata.bPDOInhibitTimeAvailable = con_from.GetBoolean(strResult);
								strResult = param.SubElements[CANConstants.CAN_PARAMETER_PDO_PARAMETERAVAILABLE].SubElements[CANConstants.CAN_PARAMETER_PDO_EVENTTIMEAVAILABLE].Value;
								pdoentry.pdodata.bPDOEventTimerAvailable = con_from.GetBoolean(strResult);
							}

	
							// The transmission type range defaults to 0..255. The wrapper's limits
							// for subindex 2 replace either bound unless it returns -1, and
							// wrapper exceptions keep the defaults.
							pdoentry.pdodata.uiTransmissionMinValue = 0;
							pdoentry.pdodata.uiTransmissionMaxValue = 255;
							if (_helper != null)
							{
								try
								{
									int itmpnumber;
									itmpnumber = _helper.GetLowLimit((int) pdoentry.uiPDOIndex, 2);
									if (-1 != itmpnumber)
									{
										pdoentry.pdodata.uiTransmissionMinValue = (uint) itmpnumber;
									}
									itmpnumber = _helper.GetHighLimit((int) pdoentry.uiPDOIndex, 2);
									if (-1 != itmpnumber)
									{
										pdoentry.pdodata.uiTransmissionMaxValue = (uint) itmpnumber;
									}
								}
								catch 
								{}
							}
							
							pdoentry.uiNumberOfPdoMapping = 0;

							int iSubIndex;
							long lMappingStartAddress, lMappingParamAddress;
							IParameter param_Mapping, param_Guid;
							PDOMapping pdomapping;
							// All 255 mapping slots are scanned without stopping at a gap. Entries
							// are collected in slot order, and uiNumberOfPdoMapping counts only
							// the slots found. A later save writes them back to consecutive slots
							// from 0.
							for (iSubIndex = 0; iSubIndex < 255; iSubIndex++)
							{
								lMappingParamAddress = (lstartmappingaddress + (iNumberFromZero * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO)) + (iSubIndex * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
								lMappingStartAddress = lstartmappingaddress + CANConstants.CAN_MAPPING_MODULE_GUID;
								if (con.HostParameterSet.Contains(lMappingParamAddress))
								{
									param_Mapping = con.HostParameterSet.GetParameter(lMappingParamAddress);
									param_Guid = con.HostParameterSet.GetParameter(lMappingStartAddress); //Guid of the module
									
									if (param_Mapping != null)
									{
										// => Complete mapping found and added to parameter list
										pdomapping = new PDOMapping();
										// A failure while reading one mapping skips only that
										// mapping, because it is added to the list only after all
										// three fields have been read.
										try
										{
											pdomapping.stName = param_Mapping.VisibleName;
											
											//Index
											strResult = param_Mapping.SubElements[CANConstants.CAN_PARAMETER_PDO_MAPPING_INDEX].Value;
											if (strResult != null && strResult != string.Empty)
											{
												con_from.GetInteger(strResult, ref oVar, ref type);
												pdomapping.uiIndex = Convert.ToUInt32(oVar);
											}
											
											//SubIndex
											strResult = param_Mapping.SubElements[CANConstants.CAN_PARAMETER_PDO_MAPPING_SUBINDEX].Value;
											if (strResult != null && strResult != string.Empty)
											{
												con_from.GetInteger(strResult, ref oVar, ref type);
												pdomapping.usSubIndex = Convert.ToUInt16(oVar);
											}
											
											//ObjektLength
											strResult = param_Mapping.SubElements[CANConstants.CAN_PARAMETER_PDO_MAPPING_OBJECTLENGTH].Value;
											if (strResult != null && strResult != string.Empty)
											{
												con_from.GetInteger(strResult, ref oVar, ref type);
												pdomapping.uiLength = Convert.ToUInt32(oVar);
											}
											
											pdoentry.pdomapping.Add(pdomapping);
											pdoentry.uiNumberOfPdoMapping++;
											
										}
										catch
										{}
									}
								}
							}

							
							
							// Existing entries come from the caller, for example through SetPDO or
							// AddOrReplacePDO. A match by PDO index takes over the flags,
							// communication data and COB-ID fields from the configuration, but
							// keeps its own mapping list and mapping count.
							bool bFound = false;
							
							// search overwritten pdo-parameters
							foreach (PDOEntry onePDO in _pdoParameter)
							{
								if (pdoentry.uiPDOIndex != onePDO.uiPDOIndex)
								{ continue; }
								else
								{
									// PDO found and changed within the project configuration
									onePDO.bMappingReadOnly = pdoentry.bMappingReadOnly;
									onePDO.bReadOnly = pdoentry.bReadOnly;
									onePDO.pdodata = pdoentry.pdodata;
									onePDO.stGenericCobID = pdoentry.stGenericCobID;
									onePDO.uiSuggestedCobID = pdoentry.uiSuggestedCobID;
									onePDO.usNodeId = pdoentry.usNodeId;
									bFound = true;
									break;
								}
							}
							// Entries with a new PDO index are appended with the mappings read
							// above.
							if (!bFound)
								_pdoParameter.Add(pdoentry);
							
							
						}
						catch
						{
							
						}
					}
					// Advances only when the settings parameter exists, so the next search
					// continues after this slot.
					iNumberFromZero ++;
				}
			}
		}
		
		/// <summary>
		/// Keeps a count parameter at the direction base (0 or 0x10000000) and module mapping
		/// parameter pairs at base + 0x100 + 2·n and the next address. When the count shrinks, it
		/// deletes the pairs above the new count. All exceptions are swallowed.
		/// </summary>
		public void DeleteOrphanedModuleMapping(IConnector con, int iNewNumber)
		{
			if (con == null)
				return;
			
			int iOldNumber = 0;
			
			try
			{
				long lNumberAddress;
				if (_bReceivePDO)
					lNumberAddress = 0;
				else
					lNumberAddress = 0x10000000;

				string strValue;
				IParameter param = null;
				if (con.HostParameterSet.Contains(lNumberAddress))
				{
					param = con.HostParameterSet.GetParameter(lNumberAddress);
					strValue = param.Value;
					if (strValue != null && strValue != string.Empty)
					{
						int.TryParse(strValue, out iOldNumber);
					}
					// An unchanged count returns early, and nothing is removed.
					if (iNewNumber == iOldNumber)
						return;
					
					
					param.Value = iNewNumber.ToString();
				}
				else
				{
					param = con.HostParameterSet.AddParameter(lNumberAddress, CANConstants.CAN_PARAMETER_PDO_NUMBER, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, "std:UINT");
					if (param != null)
						param.Value = iNewNumber.ToString();
				}

				long lAddress;
				// Runs only when the count shrank from a parsed old value. For example, old 5 and
				// new 3 removes the pairs at base + 0x106/0x107 and base + 0x108/0x109. A newly
				// created count parameter leaves iOldNumber at 0, so nothing is removed.
				for (int i = iNewNumber; i < iOldNumber; i++)
				{
					lAddress = lNumberAddress + 0x100 + (i * 2);
					if (con.HostParameterSet.Contains(lAddress))
					{
						con.HostParameterSet.RemoveParameter(lAddress);
					}
					if (con.HostParameterSet.Contains(lAddress + 0x01))
					{
						con.HostParameterSet.RemoveParameter(lAddress + 0x01);
					}
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Returns true when the module mapping parameters at the caller's running position differ
		/// from pdoMapping: a parameter is missing, has another name, or has other index, subindex
		/// or bit values. iNumberParams is advanced once per parameter checked and stays where it
		/// stopped on an early return. Exceptions give false.
		/// </summary>
		private bool CheckMappingModuleParameter(IConnector con, DravevioEdsTemplateReader edsFile, PDOMapping pdoMapping, ref int iNumberParams)
		{
			if (con == null)
				return false;
			
			int istart = 1;
			int iend = 0;
	
			// Bit width of the mapping. A width of 1, 8, 16, 32 or 64 is stored as one parameter.
			// Any other width is split into that many one-bit parameters. For example, start 3 and
			// end 8 give five parameters covering bits 3..7. A width of 0 or less gives none.
			iend =  pdoMapping.usEndbit - pdoMapping.usStartbit;
			
			switch (iend)
			{
				case 1:
				case 8:
				case 16:
				case 32:
				case 64:
					break;
				default:
					istart = iend;
					iend = 1;
					break;
			}
			
			long lbasept;
			if (_bReceivePDO)
				lbasept = 0;
			else
				lbasept = 0x10000000;

			try
			{
				IParameter param;
				for (int i = 0; i < istart; i++)
				{
					iNumberParams++;
					// Pairs sit two addresses apart from base + 0x100. The counter is
					// pre-incremented, so the first parameter uses offset 0.
					long lAddress = lbasept + 0x100 + ((iNumberParams - 1) * 2);
					param = null;
					if (con.HostParameterSet.Contains(lAddress))
					{
						param = con.HostParameterSet.GetParameter(lAddress);
						if (param.VisibleName != pdoMapping.stName)
						{
							return true;
						}
					}
					if (param == null)
					{
						return true;
					}
					
					if (param != null && param.HasSubElements)
					{
						string strValue;
						IConverterToIEC convTo = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
						strValue = convTo.GetInteger(pdoMapping.uiIndex,TypeClass.UInt);
						// Values are compared as the decimal IEC strings that
						// AddMappingModuleParameter writes. In split mode, start and end bit are
						// both start + i; for a single parameter of width 8 starting at 0 they are
						// 0 and 7.
						if (param.SubElements[CANConstants.CAN_PARAMETER_PDO_INDEX].Value != strValue) return true;
						strValue = convTo.GetInteger(pdoMapping.usSubIndex,TypeClass.USInt);
						if (param.SubElements[CANConstants.CAN_PARAMETER_PDO_SUBINDEX].Value != strValue) return true;
						if (param.SubElements[CANConstants.CAN_PARAMETER_PDO_STARTBIT].Value != (pdoMapping.usStartbit + i).ToString()) return true;
						if (param.SubElements[CANConstants.CAN_PARAMETER_PDO_ENDBIT].Value != (pdoMapping.usStartbit + iend + i - 1).ToString()) return true;
					}

				}
			}
			catch
			{
			}

			return false;
		}
		

		/// <summary>
		/// Writes the module mapping pair checked by CheckMappingModuleParameter. A struct at the
		/// even address holds index, subindex and bit range, and a typed I/O channel sits at the
		/// next address. It uses the same width split, with the IEC type chosen from the width and
		/// BIT for split parts.
		/// </summary>
		private void AddMappingModuleParameter(IConnector con, DravevioEdsTemplateReader edsFile, PDOMapping pdoMapping, ref int iNumberParams)
		{
			if (con == null)
				return;

			ChannelType chanelType;
			if (_bReceivePDO)
			{
				chanelType = ChannelType.Output;
			}
			else
			{
				chanelType = ChannelType.Input;
			}

			
			string strProp;
			int istart = 1;
			int iend = 0;
	
			iend =  pdoMapping.usEndbit - pdoMapping.usStartbit;
			
			switch (iend)
			{
				case 1:
					strProp = "BIT";
					break;
				case 8:
					strProp = "USINT";
					break;
				case 16:
					strProp = "UINT";
					break;
				case 32:
					strProp = "UDINT";
					break;
				case 64:
					strProp = "LWORD";
					break;
				default:
					istart = iend;
					iend = 1;
					strProp = "BIT";
					break;
			}
			
			
			
			
			long lbasept;
			if (_bReceivePDO)
				lbasept = 0;
			else
				lbasept = 0x10000000;

			// Has no catch, so unlike the other helpers, exceptions from the parameter set reach
			// the caller.
			try
			{
				IParameter param;
				
				for (int i = 0; i < istart; i++)
				{
					
					iNumberParams++;
					long lAddress = lbasept + 0x100 + ((iNumberParams - 1) * 2);
					param = null;
					if (con.HostParameterSet.Contains(lAddress))
					{
						param = con.HostParameterSet.GetParameter(lAddress);
						// A parameter under another name, or one whose access (checked with true)
						// is not Read, is removed and created again, so the struct always matches
						// this mapping's name.
						if (param.VisibleName != pdoMapping.stName || param.GetAccessRight(true) != AccessRight.Read)
						{
							con.HostParameterSet.RemoveParameter(lAddress);
							param = null;
						}
					}
					if (param == null)
					{
						param = con.HostParameterSet.AddParameter(lAddress, pdoMapping.stName, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, "localTypes:Struct_PDOParameters");
					}
					
					if (param != null && param.HasSubElements)
					{
						string strValue;
						IConverterToIEC convTo = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
						strValue = convTo.GetInteger(pdoMapping.uiIndex,TypeClass.UInt);
						param.SubElements[CANConstants.CAN_PARAMETER_PDO_INDEX].Value = strValue;
						strValue = convTo.GetInteger(pdoMapping.usSubIndex,TypeClass.USInt);
						param.SubElements[CANConstants.CAN_PARAMETER_PDO_SUBINDEX].Value = strValue;
						param.SubElements[CANConstants.CAN_PARAMETER_PDO_STARTBIT].Value = (pdoMapping.usStartbit + i).ToString();
						param.SubElements[CANConstants.CAN_PARAMETER_PDO_ENDBIT].Value = (pdoMapping.usStartbit + iend + i - 1).ToString();
					}

					param = null;
					if (con.HostParameterSet.Contains(lAddress + 1))
					{
						param = con.HostParameterSet.GetParameter(lAddress + 1);
						// The channel parameter is also recreated when its base type differs from
						// the width type, so a width change rebuilds it. Receive PDOs give output
						// channels and transmit PDOs give input channels.
						if (param.VisibleName != pdoMapping.stName ||param.BaseType != strProp ||  param.GetAccessRight(true) != AccessRight.Read)
						{
							con.HostParameterSet.RemoveParameter(lAddress + 1);
							param = null;
						}
					}
					if (param == null)
					{
						param = con.HostParameterSet.AddParameter(lAddress + 1, pdoMapping.stName, AccessRight.Read, AccessRight.ReadWrite, chanelType, "std:" + strProp);
					}
				}
			}
			finally
			{
			}
		}

		/// <summary>
		/// For slots 0 through 0x1FE, it removes the mapping I/O parameters above each PDO's
		/// mapping count. Slots without a matching entry lose all 255 mapping positions. All
		/// exceptions are swallowed.
		/// </summary>
		private void DeleteOrphanedMapping(IConnector con)
		{
			if (con == null)
				return;
			
			try
			{
				long ltmpadro;
				
				if (_bReceivePDO)
					ltmpadro = CANConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS;
				else
					ltmpadro = CANConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS;
				
				int iFound = 0;
				for (int i = 0;i < 0x1FF;i++)
				{
					int istart = 0;
					iFound = i;
					bool bExceptionFound = false;
					PDOEntry pdoentry;
					try
					{
						for (int j = 0;j < _pdoParameter.Count;j++)
						{
							pdoentry = (PDOEntry) _pdoParameter[j];
							// The slot is the low 9 bits of the PDO index; for example, 0x1401 &
							// 0x1FF = 1. If several entries share a slot, the last one decides the
							// count.
							if (((pdoentry.uiPDOIndex & 0x1FF) == i))
							{
								istart = (int) pdoentry.uiNumberOfPdoMapping;
								if ((pdoentry.pdodata.uiCobID & 0x80000000) != 0)
								{
									bExceptionFound = true;
								}
							}
						}
					}
					catch
					{ 
					}
					finally
					{
						// Runs in finally so the cleanup still happens when reading the list
						// throws. In that case istart keeps the value reached before the error,
						// and is 0 if no entry had matched yet.
						int j = istart;
						while (j < 0xFF)
						{
							long ltmpadr = ltmpadro + (iFound * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO) + (j * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
							if (con.HostParameterSet.Contains(ltmpadr))
							{
								con.HostParameterSet.RemoveParameter(ltmpadr);
							}
							if (con.HostParameterSet.Contains(ltmpadr + 0x01))
							{
								con.HostParameterSet.RemoveParameter(ltmpadr + 0x01);
							}
							j++;
						}
						// Bit 31 of a CANopen COB-ID marks the PDO as not valid. For such PDOs
						// every channel parameter (address + 1) is removed as well, even below the
						// mapping count.
						if (bExceptionFound)
						{
							j = 0;
							while (j < 0xFF)
							{
								long ltmpadr = ltmpadro + (iFound * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO) + (j * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
								if (con.HostParameterSet.Contains(ltmpadr + 0x01))
								{
									con.HostParameterSet.RemoveParameter(ltmpadr + 0x01);
								}
								j++;
							}
							
						}	
						
					}
				}
			}
			catch
			{
			}
			
		}
		
		/// <summary>
		/// Ensures one I/O parameter at lMappingAddress + 1 for a mapping entry, with its IEC type
		/// taken from the object length. The struct at lMappingAddress itself is left to
		/// SaveToConfig.
		/// </summary>
		private void AddMappingParameter(IConnector con, ICanEdsFile edsFile, long lMappingAddress, PDOMapping pdoMapping)
		{
			if (con == null)
				return;

			ChannelType chanelType;
			if (_bReceivePDO)
			{
				chanelType = ChannelType.Output;
			}
			else
			{
				chanelType = ChannelType.Input;
			}

			string strProp = string.Empty;
			int iSubIndex = pdoMapping.usSubIndex;
			if (!edsFile.HasObject((int) pdoMapping.uiIndex, iSubIndex))
			{
				// This is an internal mapping object, used to process the incoming/outgoing data
				// but inside AC500 PLC not visible. This object have no subindex but can uses huge size!!
				iSubIndex = -1;
			}
			// Lengths other than 1, 8, 16, 32 and 64 fall back to WORD. For example, a 24-bit
			// object gets std:WORD.
			switch (pdoMapping.uiLength)
			{
				case 1:
					strProp = "std:BIT";
					break;
				case 8:
					strProp = "std:BYTE";
					break;
				case 16:
					strProp = "std:WORD";
					break;
				case 32:
					strProp = "std:DWORD";
					break;
				case 64:
					strProp = "std:LWORD";
					break;
				default :
					strProp = "std:WORD";
					break;
			}
			
			IParameter param = null;
			if (con.HostParameterSet.Contains(lMappingAddress + 1))
			{
				param = con.HostParameterSet.GetParameter(lMappingAddress + 1);
				string strTmp = string.Empty;
				try
				{
					strTmp = param.BaseType;
					strTmp = "std:" + strTmp;
				}
				catch
				{
				}
				// An existing parameter is kept only if its name matches and its base type, when
				// readable, equals the chosen type. Otherwise it is removed so it can be created
				// again below.
				if (param.VisibleName != pdoMapping.stName || (strTmp != string.Empty && strTmp != strProp) )
				{
					con.HostParameterSet.RemoveParameter(lMappingAddress + 1);
					param = null;
				}
			}
			if (param == null)
			{
				try
				{
					// Objects other than 0x2500 get no I/O channel. Their value is set to a marker
					// string that tells input from output by direction. Index 0x2500 gets a real
					// input or output channel instead. A failure while adding leaves the address
					// empty.
					if (pdoMapping.uiIndex != 0x2500)
					{
						//set invisible all transport parameters, used for mapping pdo data!
						param = con.HostParameterSet.AddParameter(lMappingAddress + 1, pdoMapping.stName, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, strProp);
						if (chanelType == ChannelType.Input)
							param.Value = "DRAVEVIO_CAN_INPUT_PARAMETER";
						else
							param.Value = "DRAVEVIO_CAN_OUTPUT_PARAMETER";
					}
					else
						// have to be connected within the devices configuration
						param = con.HostParameterSet.AddParameter(lMappingAddress + 1, pdoMapping.stName, AccessRight.Read, AccessRight.ReadWrite, chanelType, strProp);
				}
				catch
				{
					return;
				}
			}
		}

        /// <summary>
        /// Adds a custom item tagging the parameter as PDO input or output. A ChannelType of None
        /// adds nothing, a null parameter throws, and errors from the custom item list are
        /// swallowed.
        /// </summary>
        private void AddChannelType(IParameter param, ChannelType channelType)
		{
			if (param == null)
				throw new ArgumentNullException("param");
			
			string strCustomItem=string.Empty;
			if (channelType == ChannelType.Input)
				strCustomItem = "<PDO_INPUT/>";
			else if (channelType == ChannelType.Output)
				strCustomItem = "<PDO_OUTPUT/>";
			else
			{
				return;
			}

			System.IO.StringWriter sw = new System.IO.StringWriter();
			sw.Write(strCustomItem);

			
			try
			{
				ICustomItemList2 customitem = param.CustomItems as ICustomItemList2;
				if (customitem != null)
				{
					string strItem = sw.ToString();
					ICustomItem tmpcustomItem = customitem.Add(strItem, PROTECTIONLEVEL.EDITABLE);

				}
			}
			catch {}
		}

		/// <summary>
		/// Builds I/O parameters for the mappings of every PDO whose COB-ID bit 31 is clear, then
		/// calls DeleteOrphanedMapping. Any exception stops the remaining entries and skips that
		/// cleanup.
		/// </summary>
		public void CreateIOMapping(IDeviceObject readdevice, IConnector con)
		{
			long lbasept;
			if (_bReceivePDO)
				lbasept = CANConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS;
			else
				lbasept = CANConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS;
			
			IConverterToIEC conv = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);

			try
			{
				for (int i = 0;i < _pdoParameter.Count;i++)
				{
					PDOEntry pdoentry = (PDOEntry) _pdoParameter[i];
					// PDOs marked not valid by bit 31 get no channel parameters here, and
					// DeleteOrphanedMapping then removes any they still have.
					if ((pdoentry.pdodata.uiCobID & 0x80000000) == 0)
					{
						//calculate mapping parameter address
						for (int j = 0;j < pdoentry.uiNumberOfPdoMapping;j++)
						{
							int iOffset = (int) pdoentry.uiPDOIndex & 0x1FF;
							long l = lbasept + (iOffset * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO) + (j * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
							PDOMapping pdomapping = (PDOMapping) pdoentry.pdomapping[j];
							// Changes the PDOMapping objects held in the list, setting each one's
							// bit range to 0..length before it is used.
							pdomapping.usStartbit = 0;
							pdomapping.usEndbit = (ushort) pdomapping.uiLength;
							AddMappingParameter(con, _helper, l, pdomapping);
						}
					}
				}
				// Cleanup runs after all additions, so it sees the final mapping counts of the
				// list.
				DeleteOrphanedMapping(con);
			}
			catch
			{
			}
		}
		
		
		/// <summary>
		/// Searches a list of SDOITEM lists for the first item with the same index, subindex and
		/// module number whose start bit does not exceed the mapping length. It copies that item's
		/// name and bit range into the mapping and returns true; with no match, the mapping is
		/// unchanged and false is returned.
		/// </summary>
		private bool ModuleCheck(ArrayList sdoitems, PDOMapping pdomapping, uint uiModuleNumber)
		{
			for (int i = 0; i < sdoitems.Count; i++)
			{
				ArrayList arrlist = (ArrayList) sdoitems[i];
				if (arrlist != null && arrlist.Count > 0)
				{
					for (int j = 0; j < arrlist.Count; j++)
					{
						SDOITEM sdoitem = (SDOITEM) arrlist[j];
						// Null or empty inner lists are skipped; the outer list itself must not be
						// null.
						if (sdoitem.uiIndex == pdomapping.uiIndex && sdoitem.usSubIndex == pdomapping.usSubIndex && uiModuleNumber == sdoitem.module.uiModuleNumber && pdomapping.uiLength >= sdoitem.uiStartBit)
						{
							// mapping object is written to hardware
							pdomapping.stName = sdoitem.sName;
							pdomapping.usStartbit = (ushort) sdoitem.uiStartBit;
							// The end bit is clipped to the mapping length. For example, length 16
							// with an item ending at 31 gives end bit 16, while an item ending at
							// 7 keeps 7.
							if (pdomapping.uiLength > sdoitem.uiEndBit)
							{
								pdomapping.usEndbit = (ushort) sdoitem.uiEndBit;
							}
							else
							{
								pdomapping.usEndbit = (ushort) pdomapping.uiLength;
							}
							return true;
						}
					}
				}
			}
			return false;
		}
		
		private IParameterSection2 FindSection(IParameterSection2[] sections, string stName)
		{
			foreach (IParameterSection2 section in sections)
			{
				if (section.Name == stName)
				{
					return section;
				}
			}
			return null;
		}
		/// <summary>
		/// Looks up a section by name among the top-level sections when subsection is null,
		/// otherwise among subsection's children. The first name match is returned. A missing
		/// section is created only when the set has a string table; without one, null is returned.
		/// </summary>
		private IParameterSection2 GetOrCreateSection(IParameterSet2 param, IParameterSection2 subsection, string stName)
		{
			IParameterSection2 ret;
			IParameterSection2[] _sections;
			if (subsection == null)
			{
				_sections = param.GetTopLevelSections();
			}
			else
			{
				_sections = subsection.SubSections;
			}
			
			ret = FindSection(_sections, stName);
			if (ret == null && param.StringTable != null)
			{
				IStringTable str = param.StringTable;
				if (subsection == null)
				{
					ret = param.AddParameterSection(
						str.CreateStringRef("", "", stName),
						str.CreateStringRef("", "", ""),
						-1);
				}
				else
				{
					ret = subsection.AddSubSection(
						str.CreateStringRef("", "", stName),
						str.CreateStringRef("", "", ""),
						-1);
				}
			}
			return ret;
		}
		/// <summary>
		/// Writes _pdoParameter into the connector: first it deletes the parameters of unused
		/// slots, then it creates or updates the count, COB-ID, settings and mapping parameters of
		/// each entry. All exceptions are swallowed, so a failure leaves a partial write.
		/// </summary>
		public void SaveToConfig(IConnector con)
		{
			if (con == null)
				return;

			IConverterToIEC conv = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
			
			try
			{
				long lstartnum, lstartaddress, lstartmappingaddress;
				if (_bReceivePDO)
				{
					lstartnum = CANConstants.CAN_PDORECEIVE_NUMBER_SUPPORTED;
					lstartaddress = CANConstants.CAN_PDORECEIVE_START_ADDRESS;
					lstartmappingaddress = CANConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS;
				}
				else
				{
					lstartnum = CANConstants.CAN_PDOTRANSMIT_NUMBER_SUPPORTED;
					lstartaddress = CANConstants.CAN_PDOTRANSMIT_START_ADDRESS;
					lstartmappingaddress = CANConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS;
				}

				// Slots 0 through 0x1FE that no entry occupies (by low 9 bits of the index) lose
				// their COB-ID, settings and mapping structs. Their channel parameters at mapping
				// address + 1 are left for DeleteOrphanedMapping.
				for (int i = 0;i < 0x1FF;i++)
				{
					bool bUnused = true;
					for (int k = 0; k < _pdoParameter.Count; k++)
					{
						PDOEntry pdoentry = (PDOEntry) _pdoParameter[k];
						if ((pdoentry.uiPDOIndex & 0x1FF) == i)
							bUnused = false;
					}
					if (bUnused)
					{ 
						long ltmpidx;
						ltmpidx = lstartaddress + (i * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO);
						if (con.HostParameterSet.Contains(ltmpidx + 1))
						{
							con.HostParameterSet.RemoveParameter(ltmpidx + 1);
						}
						if (con.HostParameterSet.Contains(ltmpidx)) 
						{
							con.HostParameterSet.RemoveParameter(ltmpidx);
						}
						
						for (int j = 0;j < 0xFF;j++)
						{
							long ltmpadr = lstartmappingaddress + (i * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO) + (j * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
							if (con.HostParameterSet.Contains(ltmpadr)) 
							{
								con.HostParameterSet.RemoveParameter(ltmpadr);
							}
						}
					}	
				}

				IParameterSet2 param = null;
				IStringTable strTable = null;
				try
				{
					// Sections and string references need the IParameterSet2 interface. If the
					// cast fails, param stays null and only the removals above take effect.
					param = (IParameterSet2)con.HostParameterSet;
					strTable = param.StringTable;
				}
				catch
				{}
				
				if (param != null)
				{

					IParameterSection2 section = null, container1 = null, container2 = null, containerPdos = null;
					try
					{
						// Builds PDOs / RxPDOs or TxPDOs with an "available" section for settings
						// and a "Mappings" section for mapping structs. Sections that already
						// exist are reused, so repeated saves do not duplicate them.
						section = GetOrCreateSection(param, null, "PDOs");
						if (section != null)
						{
							if (_bReceivePDO)
							{
								containerPdos = GetOrCreateSection(param, section, "RxPDOs");
								if (containerPdos != null)
								{
									container1 = GetOrCreateSection(param, containerPdos, "available RxPDOs");
									container2 = GetOrCreateSection(param, containerPdos, "RxPDO-Mappings");
								}
							}
							else
							{
								containerPdos = GetOrCreateSection(param, section, "TxPDOs");
								if (containerPdos != null)
								{
									container1 = GetOrCreateSection(param, containerPdos, "available TxPDOs");
									container2 = GetOrCreateSection(param, containerPdos, "TxPDO-Mappings");
								}
							}
						}
					}
					catch
					{}
					

					IStringRef strRef = strTable.CreateStringRef("", "", "");
					IStringRef strRef2;
					IParameter tmpparam;

					// The count parameter is written only for a non-empty list, so saving an empty
					// list keeps the old count.
					if (_pdoParameter.Count > 0)
					{
						if(!con.HostParameterSet.Contains(lstartnum))
						{
							if (_bReceivePDO)
								strRef2 = strTable.CreateStringRef("", "", "NrOfRXPDO");
							else
								strRef2 = strTable.CreateStringRef("", "", "NrOfTXPDO");
							tmpparam = param.AddParameter(lstartnum, strRef2, strRef, AccessRight.Read, AccessRight.Read, ChannelType.None, "std:UINT", containerPdos);
							if (tmpparam != null)
							{
								tmpparam.Value = _pdoParameter.Count.ToString();
							}
						}
						else
						{
							((IParameterSet) param).GetParameter(lstartnum).Value = _pdoParameter.Count.ToString();
						}
					}

					int iMaxPDO = 0;
					for (int i = 0; i < _pdoParameter.Count; i++)
					{
						PDOEntry onePDO = (PDOEntry) _pdoParameter[i];
						// Address slot from the low 9 bits of the index; for example, index 0x1401
						// uses slot 1, the same slot LoadPDOFromConfig reads it from.
						iMaxPDO = (int) onePDO.uiPDOIndex & 0x1FF;
	                    long lAddress = lstartaddress + (iMaxPDO * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO);
						
						// Quotes are added back around the normalised generic COB-ID from loading.
						string strGenericCobId = "'" + onePDO.stGenericCobID + "'";
						string stridx = conv.GetInteger(onePDO.uiPDOIndex, TypeClass.UInt);
						string strname = "PDO " + stridx;

						// Per-PDO subsections are named from the decimal form of the index.
						// Parameters that already exist stay in whatever section holds them.
						IParameterSection2 container3 = GetOrCreateSection(param, container1, strname);
						
						IParameterSection2 container4 = GetOrCreateSection(param, container2, strname);
						
						
						//Set the cob id to read only, a change leeds to a rebuild
						if (!((IParameterSet) param).Contains(lAddress + 1)) 
						{
							strRef2 = strTable.CreateStringRef("", "", CANConstants.CAN_NAME_GENERIC_COBID);
							tmpparam = param.AddParameter(lAddress + 1, strRef2, strRef, AccessRight.Read,AccessRight.Read, ChannelType.None, "std:STRING", container3);

							// The generic COB-ID text is kept in the project only and excluded
							// from download.
							if (tmpparam is IParameter4)
							{
								IParameter4 param4 = tmpparam as IParameter4;
								if (param4 != null)
									param4.SetDownload(false);
								 
							}	
	                    }
						else
						{
							tmpparam = ((IParameterSet)param).GetParameter(lAddress + 1);
						}
						
						if (tmpparam != null)
						{
							tmpparam.Value = strGenericCobId;
						}
						
						if (!((IParameterSet) param).Contains(lAddress)) 
						{
							strRef2 = strTable.CreateStringRef("", "", CANConstants.CAN_NAME_SETTINGS);
							tmpparam = param.AddParameter(lAddress, strRef2, strRef, AccessRight.Read,AccessRight.ReadWrite, ChannelType.None, "localTypes:" + CANConstants.CAN_STRUCT_PDO_COMMUNICATION_PARAMETER, container3);
						}
						else
						{
							tmpparam = ((IParameterSet)param).GetParameter(lAddress);
						}
						
						if (tmpparam != null)
						{
							strname = conv.GetInteger(onePDO.pdodata.uiCobID, TypeClass.DWord);
							if (tmpparam is IParameter4)
							{
								IParameter4 param4 = tmpparam as IParameter4;
								if (param4 != null)
								{
									// Settings are downloaded only while bit 31 of the COB-ID is
									// clear, so a PDO marked not valid stays in the project
									// without being sent.
									bool bTmp = (onePDO.pdodata.uiCobID & 0x80000000) == 0;
									param4.SetDownload(bTmp);
									
								}	
							}
							tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_COBID].Value = strname;

							strname = conv.GetInteger(onePDO.pdodata.usTransmissionType, TypeClass.USInt);
							
							tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_TRANSMISSIONTYPE].Value = strname;
							
							tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_EVENTTIME].Value = onePDO.pdodata.uiEventTimer.ToString();
							
							tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_INHIBITTIME].Value = onePDO.pdodata.uiInhibitTime.ToString();

							if (tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_PARAMETERAVAILABLE].HasSubElements)
							{
								// Booleans are stored as upper-case TRUE or FALSE, the form
								// GetBoolean reads back when loading.
								tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_PARAMETERAVAILABLE].SubElements[CANConstants.CAN_PARAMETER_PDO_INHIBITTIMEAVAILABLE].Value = onePDO.pdodata.bPDOInhibitTimeAvailable.ToString().ToUpperInvariant();
								tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_PARAMETERAVAILABLE].SubElements[CANConstants.CAN_PARAMETER_PDO_EVENTTIMEAVAILABLE].Value = onePDO.pdodata.bPDOEventTimerAvailable.ToString().ToUpperInvariant();
							}
						}
						
						int j;
						for (j = 0; j < onePDO.uiNumberOfPdoMapping; j++)
						{
							long lAddressParam = lstartmappingaddress + (iMaxPDO * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO) + (j * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
							
							long lAddressMapping = lstartmappingaddress + CANConstants.CAN_MAPPING_MODULE_GUID;
							

							PDOMapping onePDOMapping = (PDOMapping) onePDO.pdomapping[j];
							
							try
							{
								tmpparam = null;

								// Mapping structs are written to consecutive slots 0..count-1,
								// whatever slots they were loaded from. A struct with another name
								// or with non-Read access is recreated.
								if (((IParameterSet) param).Contains(lAddressParam))
								{
									tmpparam = ((IParameterSet)param).GetParameter(lAddressParam);
									// Same name and read only access
									if (tmpparam.VisibleName != onePDOMapping.stName || tmpparam.GetAccessRight(true) != AccessRight.Read )
									{
										((IParameterSet)param).RemoveParameter(lAddressParam);
										tmpparam = null;
									}
								}
								if (tmpparam == null)
								{
									strRef2 = strTable.CreateStringRef("", "", onePDOMapping.stName);
									tmpparam = param.AddParameter(lAddressParam, strRef2, strRef, AccessRight.Read,AccessRight.ReadWrite, ChannelType.None, "localTypes:" + CANConstants.CAN_STRUCT_PDO_MAPPING, container4);
								}
								if(tmpparam != null)
								{
									if (tmpparam is IParameter4)
									{
										IParameter4 param4 = tmpparam as IParameter4;
										if (param4 != null)
										{
											bool bTmp = (onePDO.pdodata.uiCobID & 0x80000000) == 0;
											param4.SetDownload(bTmp);
										}	
									}
		
									strname = conv.GetInteger(onePDOMapping.uiIndex, TypeClass.UInt);
									tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_MAPPING_INDEX].Value = strname;
									strname = conv.GetInteger(onePDOMapping.usSubIndex, TypeClass.USInt);
									tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_MAPPING_SUBINDEX].Value = strname;
									tmpparam.SubElements[CANConstants.CAN_PARAMETER_PDO_MAPPING_OBJECTLENGTH].Value = onePDOMapping.uiLength.ToString();
								}
							}
							catch
							{
							}
						}
						// Clears mapping structs from the entry's count up to slot 254, so a
						// shortened mapping list leaves no stale entries.
						for (; j < 255; j++)
						{
							long lAddressParam = lstartmappingaddress + (iMaxPDO * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO) + (j * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM);
							if (con.HostParameterSet.Contains(lAddressParam)) 
							{
								con.HostParameterSet.RemoveParameter(lAddressParam);
							}
							
						}
					}
				}
			}
			catch
			{
			}
		}
		///<summary>
		/// Adds the PDO to the PDO list, replacing an entry with the same PDO index.
		/// </summary>
		internal void AddOrReplacePDO(PDOEntry pdo)
		{
			PDOEntry prevpdo = null;
			foreach (PDOEntry entry in _pdoParameter)
			{
				if (entry.uiPDOIndex == pdo.uiPDOIndex)
				{
					prevpdo = entry;
					break;
				}
			}
			if (prevpdo != null)
				this._pdoParameter.Remove(prevpdo);
			// The new entry always goes at the end of the list, so replacing an entry moves it to
			// the last position.
			this._pdoParameter.Add(pdo);
		}
	}
}
