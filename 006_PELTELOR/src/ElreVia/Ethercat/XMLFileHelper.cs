using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.Ethercat.EtherCATInfoClass;
using _3S.CoDeSys.EdsFiles;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Holds per-device cached state for as long as the instance lives; nothing in the class resets
	/// the flags or the object directory once they are set.
	/// </summary>
	public class XMLFileHelper
	{
		#region Fields

		/// <summary>
		/// Set when opening or parsing the EDS throws; after that OpenEdsFile stops retrying and
		/// keeps returning whatever _edsFile it already held.
		/// </summary>
		private bool _bEDSFileMissing;
		private bool _bHasAssignToPdi;
		private bool _bHasCanOpen;
		private bool _bHasDistributedClock;
		private bool _bHasFileOverEtherCAT;
		private bool _bHasSercos;
		/// <summary>
		/// Raised around OpenFileStream in OpenDictXMLFile; if that call throws, the flag stays set
		/// and later calls return null without trying again.
		/// </summary>
		private bool _bXMLDictFileMissing;
		/// <summary>
		/// Same guard as _bXMLDictFileMissing, for the main description XML opened by OpenXMLFile.
		/// </summary>
		private bool _bXMLFileMissing;
		private readonly IDeviceObject _device;
		private EtherCATInfoClass.EtherCATInfo _ethercatdevice;
		private readonly List<DistributedClockItem> _listDistributedClockSettings = new List<DistributedClockItem>();
		private readonly List<ModulePdoGroup> _liModulePdoGroup = new List<ModulePdoGroup>();
		/// <summary>
		/// Stays 2048 unless a matched description supplies an EEPROM ByteSize; a ByteSize that
		/// uint.TryParse rejects sets it to 0.
		/// </summary>
		private uint _uiEEpromSize = 2048;
		private EtherCATInfoClass.InfoTypeStationAliasSupported _StationAlias;
		private CanEdsFile _edsFile;
		/// <summary>
		/// Element type is SDOITEM; filled by LoadIDNFromConfig and written out by SaveIDNToConfig.
		/// </summary>
		private ArrayList _idnList = new ArrayList();
		/// <summary>
		/// Null until a CreateObjectDirectory method runs; each element is an ArrayList of SDOITEM
		/// that all share one object index, kept in first-seen order.
		/// </summary>
		private ArrayList _sdoarray; // list of available sdos in the Infofile
		/// <summary>
		/// Element type is SDOITEM; filled by LoadSDOFromConfig and written out by SaveSDOToConfig.
		/// </summary>
		private ArrayList _sdoList = new ArrayList(); // list from the controller configuration
		private Stream _stream;
        /// <summary>
        /// Together with uiRevision, zero until DeviceFound copies them from the slave connector's
        /// host parameters; while both are zero that lookup is repeated on every call.
        /// </summary>
        private uint uiProductcode;
        private uint uiRevision;
		#endregion Fields 

		#region Constructors

		/// <summary>
		/// Only stores the device; no file is opened until a description, EDS or load method is
		/// called.
		/// </summary>
		public XMLFileHelper(IDeviceObject device)
		{
			_device = device;

		}

		#endregion Constructors 

		#region Properties

		public IDeviceObject Device
		{
			get { return _device; }
		}

		/// <summary>
		/// Returns the live list instance, so changes a caller makes are exactly what
		/// SaveIDNToConfig later writes.
		/// </summary>
		public ArrayList GetIDNList
		{
			get { return _idnList; }
		}

		/// <summary>
		/// Returns the live list instance, so changes a caller makes are exactly what
		/// SaveSDOToConfig later writes.
		/// </summary>
		public ArrayList GetSDOList
		{
			get { return _sdoList; }
		}

		#endregion Properties 

		#region Methods

		/// <summary>
		/// Parses hex only when the text carries the "#X" marker in any case: "#x1A00" becomes
		/// "1A00" and yields 6656, and "#xFFFFFFFF" yields -1 because the result is an int. Text
		/// without the marker is parsed as decimal, so "0x1A00" or "16#10" fail, return false and
		/// leave iValue at 0.
		/// </summary>
		internal static bool GetHexValue(string stValue, out int iValue)
		{
			iValue = 0;
			stValue = stValue.ToUpperInvariant();
			// Contains and Replace act anywhere in the string, so every "#X" is removed, not just
			// a leading one.
			if (stValue.Contains("#X"))
			{
				stValue = stValue.Replace("#X", "");
				return int.TryParse(stValue, NumberStyles.HexNumber, null, out iValue);
			}
			else
				return int.TryParse(stValue, out iValue);
		}

		/// <summary>
		/// Puts the item into the group for its index: FindItemsInArray finds the group whose first
		/// item has the same index, otherwise a new group is appended. _sdoarray must already be
		/// allocated.
		/// </summary>
		private void AddSDOItem(SDOITEM item)
		{
			ArrayList array = FindItemsInArray(item.uiIndex);
			if (array == null)
			{
				array = new ArrayList();
				_sdoarray.Add(array);
			}
			array.Add(item);
		}

		/// <summary>
		/// EDS variant: builds the item from the open _edsFile through GetItemData, then groups it
		/// by index exactly like the other overload.
		/// </summary>
		private void AddSDOItem(int iIndex, int iSubIndex, int iMaxSub)
		{
			SDOITEM item = GetItemData(iIndex, iSubIndex, iMaxSub);
			ArrayList items = FindItemsInArray((uint)iIndex);
			if (items == null)
			{
				items = new ArrayList();
				_sdoarray.Add(items);
			}
			items.Add(item);
		}

		/// <summary>
		/// Decides whether a description entry is the configured slave by comparing product code
		/// and revision numerically after both sides are converted to IEC notation.
		/// </summary>
		private bool DeviceFound(EtherCATInfoClass.EtherCATInfoDescriptionsDevice device)
		{
			IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			//PreSetting of product code and revision with values from config to be
			// searched later on with real values from XML
			if (uiProductcode == 0 && uiRevision == 0)
			{
				// Every connector of slave type is read, so if several exist the last one's values
				// are the ones kept.
				foreach (_3S.CoDeSys.DeviceObject.IConnector c in _device.Connectors)
					if (c.ModuleType == ETCConstants.SLAVE_TYPE)
					{
						int iTmpValue;
						if (c.HostParameterSet.Contains(ETCConstants.ETC_PRODUCTCODESLAVE))
						{
							ConvertHelper.ConvertToInt32(converter, ((IDataElement)c.HostParameterSet.GetParameter(ETCConstants.ETC_PRODUCTCODESLAVE)).Value, out iTmpValue);
							uiProductcode = (uint)iTmpValue;
						}
						if (c.HostParameterSet.Contains(ETCConstants.ETC_REVNUMBEROFSLAVE))
						{
							ConvertHelper.ConvertToInt32(converter, ((IDataElement)c.HostParameterSet.GetParameter(ETCConstants.ETC_REVNUMBEROFSLAVE)).Value, out iTmpValue);
							uiRevision = (uint)iTmpValue;
						}
					}
			}
			// Description values such as "#x00001234" become "16#00001234" here so the IEC
			// converter can parse them.
			string stTemp = ConvertToIEC(device.Type.ProductCode);
			string stSecondTemp = ConvertToIEC(device.Type.RevisionNo);
			uint uiPCode, uiRevNo;
			ConvertHelper.ConvertToUInt32(converter, stTemp, out uiPCode);
			ConvertHelper.ConvertToUInt32(converter, stSecondTemp, out uiRevNo);
			// The name comparison does not change the result: a match is decided by equal product
			// code and revision alone.
			if ((device.Name[0].Value == _device.DeviceInfo.Name && uiProductcode == uiPCode && uiRevision == uiRevNo) || (uiProductcode == uiPCode && uiRevision == uiRevNo))
				return true;

			// Hidden types are tried with their own revision against the main type's product code,
			// so one entry can match several configured revisions.
			if (device.HideType != null)
			{
				foreach (DeviceTypeHideType type in device.HideType)
				{
					stSecondTemp = ConvertToIEC(type.RevisionNo);
					ConvertHelper.ConvertToUInt32(converter, stSecondTemp, out uiRevNo);
					if ((device.Name[0].Value == _device.DeviceInfo.Name && uiProductcode == uiPCode && uiRevision == uiRevNo) || (uiProductcode == uiPCode && uiRevision == uiRevNo))
						return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Reads one EDS entry and maps it to an SDOITEM, including type, size, default value,
		/// access flags and name.
		/// </summary>
		private SDOITEM GetItemData(int iIndex, int iSubIndex, int iMaxSub)
		{
			SDOITEM item = new SDOITEM();
			item.uiIndex = (uint)iIndex;
			// For an object with subentries, subindex 0 is queried as -1, the same value used for
			// objects without subentries; the stored usSubIndex is turned back into 0 at the end.
			if (iMaxSub > 0 && iSubIndex == 0)
				iSubIndex = -1;
			item.bIsMappable = _edsFile.GetPDOMapping(iIndex, iSubIndex);
			// Writability comes from the access string: "RW" or "WO" contain W, "RO" and "CONST"
			// do not.
			item.bIsWritable = _edsFile.GetAccessTypeString(iIndex, iSubIndex).ToUpperInvariant().Contains("W");
			// Only plain objects and real subentries get a type and default; a structured object's
			// header entry takes the else branch with empty strings.
			if (iMaxSub == 0 || iSubIndex > 0)
			{
				int iDataTypeIndex = _edsFile.GetDataTypeIndex(iIndex, iSubIndex);
				// Maps data type codes 1 to 8 to IEC types with their bit sizes, for example code
				// 7 gives UDINT with 32 bits; any other code leaves size 0 and an empty type.
				switch (iDataTypeIndex)
				{
					case 1:
						item.uiSize = 1;
						item.sDataType = "BOOL";
						break;
					case 2:
						item.uiSize = 8;
						item.sDataType = "SINT";
						break;
					case 3:
						item.uiSize = 16;
						item.sDataType = "INT";
						break;
					case 4:
						item.uiSize = 32;
						item.sDataType = "DINT";
						break;
					case 5:
						item.uiSize = 8;
						item.sDataType = "USINT";
						break;
					case 6:
						item.uiSize = 16;
						item.sDataType = "UINT";
						break;
					case 7:
						item.uiSize = 32;
						item.sDataType = "UDINT";
						break;
					case 8:
						item.uiSize = 32;
						item.sDataType = "REAL";
						break;
					default:
						item.uiSize = 0;
						item.sDataType = "";
						break;
				}

				string stValue = _edsFile.GetDefaultValue(iIndex, iSubIndex);
				// Hex defaults are rewritten in IEC form, so "0x10" is stored as "16#10"; the
				// replace applies to every "0X" in the text.
				stValue = stValue.ToUpperInvariant().Replace("0X", "16#");
				item.sDefault = stValue;
				item.sValue = stValue;
			}
			else
			{
				item.sDataType = "";
				item.sDefault = "";
				item.sValue = "";
			}
			item.sFlags = _edsFile.GetAccessTypeString(iIndex, iSubIndex).ToUpperInvariant();
			// An access string of "0" is treated as no flags.
			if (item.sFlags == "0")
				item.sFlags = "";
			item.sName = _edsFile.GetParameterName(iIndex, iSubIndex);
			if (iSubIndex == -1)
				iSubIndex = 0;
			item.usSubIndex = (ushort)iSubIndex;
			return item;
		}

		/// <summary>
		/// Converts raw DefaultData bytes into the item's default: string types take each byte as a
		/// character, others go through GetDefaultValue as a little-endian hex number. Bytes {0x34,
		/// 0x12} give "3412" and then "16#1234"; an empty array gives "16#".
		/// </summary>
		private void GetDefaultData(byte[] byDataArray, SDOITEM item)
		{
			string sDefaultValue = string.Empty;
			if (item.sDataType.ToUpperInvariant().Contains("STRING"))
			{
				foreach (byte value in byDataArray)
				{
					sDefaultValue += (char)value;
				}
				item.sDefault = sDefaultValue;
			}
			else
			{
				foreach (byte value in byDataArray)
				{
					// Each byte becomes two lowercase hex digits so the string always has an even
					// length for GetDefaultValue.
					sDefaultValue += (value.ToString("x").PadLeft(2, '0'));
				}
				item.sDefault = GetDefaultValue(sDefaultValue);
			}
		}

		/// <summary>
		/// Reverses the order of two-character byte pairs and prefixes "16#": "0a0b0c" becomes
		/// "16#0c0b0a". It expects an even-length string such as GetDefaultData produces.
		/// </summary>
		private string GetDefaultValue(string stDefaultValue)
		{
			string stHexValue = "16#";
			string stSwappedValue = "";

			for (int i = 0; i < stDefaultValue.Length; i+=2)
				stSwappedValue = stDefaultValue.Substring(i, 2) + stSwappedValue;
			
			return stHexValue + stSwappedValue;
		}

		/// <summary>
		/// Items and ItemInfo are the parallel arrays of a serialized XML choice: ItemInfo[i] names
		/// the element kind held in items[i]. Only DefaultData and sub items are acted on, and a
		/// later DefaultData in the array overwrites an earlier one.
		/// </summary>
		private void GetObjectInfoType(object[] items, EtherCATInfoClass.ItemsChoiceType1[] ItemInfo, SDOITEM item)
		{
			if (items != null)
			{
				for (int iIndex = 0; iIndex < items.Length; iIndex++)
				{

					switch (ItemInfo[iIndex])
					{
						case EtherCATInfoClass.ItemsChoiceType1.DefaultData:
							GetDefaultData((byte[])items[iIndex], item);
							break;
						case EtherCATInfoClass.ItemsChoiceType1.SubItem:
							EtherCATInfoClass.ObjectInfoTypeSubItem subitem = (EtherCATInfoClass.ObjectInfoTypeSubItem)items[iIndex];
							// Recursion only follows a sub item whose name equals the item's name,
							// so defaults of other sub items never leak into this item.
							if (subitem.Name == item.sName && subitem.Info != null)
							{
							        //Subitem with the same Name found which should represent the array base
								GetObjectInfoType(subitem.Info.Items, subitem.Info.ItemsElementName, item);
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Same parallel-array walk for the other choice kind; a DefaultValue string is stored in
		/// IEC form, so "#x0A" becomes "16#0A", and DefaultData bytes are decoded through
		/// GetDefaultData. Whichever of the two comes later in the array wins.
		/// </summary>
		private void GetObjectInfoType(object[] items, EtherCATInfoClass.ItemsChoiceType[] ItemInfo, SDOITEM item)
		{
			if (items != null)
			{
				for (int iIndex = 0; iIndex < items.Length; iIndex++)
				{

					switch (ItemInfo[iIndex])
					{
						case EtherCATInfoClass.ItemsChoiceType.DefaultValue:
							if (items[iIndex] is string)
							{
								item.sDefault = (string)items[iIndex];
								item.sDefault = ConvertToIEC(item.sDefault);
							}
							break;
						case EtherCATInfoClass.ItemsChoiceType.MinValue:
							if (items[iIndex] is string)
							{
								string sMinvalue = (string)items[iIndex];
								sMinvalue = ConvertToIEC(sMinvalue);
							}
							break;
						case EtherCATInfoClass.ItemsChoiceType.MaxValue:
							if (items[iIndex] is string)
							{
								string sMaxValue = (string)items[iIndex];
								sMaxValue = ConvertToIEC(sMaxValue);
							}
							break;
						case EtherCATInfoClass.ItemsChoiceType.DefaultData:
							GetDefaultData((byte[])items[iIndex], item);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns a new stream on the device's description XML, or null when there is no device
		/// info, no such file reference, or an earlier open threw. The caller owns the stream and
		/// closes it.
		/// </summary>
		public Stream OpenXMLFile()
		{
			Stream xmlStream = null;
			if (_device != null
				&& _device.DeviceInfo != null)
			{
				IRepositoryFileReference xmlFileReference = _device.DeviceInfo.AdditionalFiles[ETCConstants.FILEKEY_COMMON_XML];
				if (xmlFileReference != null && !_bXMLFileMissing)
				{
					// The flag is cleared only after OpenFileStream returns, so an exception from
					// it leaves the flag set and blocks retries.
					_bXMLFileMissing = true;
					xmlStream = xmlFileReference.OpenFileStream();
					_bXMLFileMissing = false;
				}
			}
			return xmlStream;
		}

		/// <summary>
		/// Same as OpenXMLFile, but for the separate dictionary XML and its own failure flag.
		/// </summary>
		public Stream OpenDictXMLFile()
		{
			Stream dictStream = null;
			if (_device != null
				&& _device.DeviceInfo != null)
			{
				IRepositoryFileReference dictFileReference = _device.DeviceInfo.AdditionalFiles[ETCConstants.FILEKEY_COMMON_XML_DICT];
				if (dictFileReference != null && !_bXMLDictFileMissing)
				{
					_bXMLDictFileMissing = true;
					dictStream = dictFileReference.OpenFileStream();
					_bXMLDictFileMissing = false;
				}
			}
			return dictStream;
		}

		/// <summary>
		/// Deserializes the description once: after _ethercatdevice is set, later calls return at
		/// once and the cached flags stay as computed. If the file is missing or not an
		/// EtherCATInfo document, the next call tries again. All exceptions are swallowed, so
		/// callers just see the default flags.
		/// </summary>
		private void ReadDescription()
		{
			if (_ethercatdevice == null)
			{
				try
				{
					Stream fileStream = OpenXMLFile();
					if (fileStream != null)
					{
						XmlTextReader xmlTextReader = new XmlTextReader(fileStream);
						// With no resolver, external entities or DTDs referenced by the file are
						// not fetched.
						xmlTextReader.XmlResolver = null;
						XmlSerializer xmlSerializer = new XmlSerializer(typeof(EtherCATInfoClass.EtherCATInfo));
						// CanDeserialize checks that the root element matches EtherCATInfo before
						// Deserialize is attempted.
						if (xmlSerializer.CanDeserialize(xmlTextReader))
						{
							object myobject = xmlSerializer.Deserialize(xmlTextReader);
							Type type = myobject.GetType();
							if (myobject is EtherCATInfoClass.EtherCATInfo)
							{
								_ethercatdevice = (EtherCATInfoClass.EtherCATInfo)myobject;
							}
						}
						if (_ethercatdevice != null && _ethercatdevice.Descriptions != null)
						{
							// Every matching device entry is processed, so boolean flags
							// accumulate and module PDO groups append across matches, while the
							// distributed clock list is cleared each time and ends up holding the
							// last match's modes.
							foreach (EtherCATInfoClass.EtherCATInfoDescriptionsDevice device in _ethercatdevice.Descriptions.Devices)
							{
								if (DeviceFound(device))
								{
									_listDistributedClockSettings.Clear();
									
									if (device.Info != null && device.Info.StationAliasSupportedSpecified == true)
										_StationAlias = device.Info.StationAliasSupported;

									if (device.Slots != null && device.Slots.ModulePdoGroup != null)
									{
										foreach (var groupPdo in device.Slots.ModulePdoGroup)
										{
											ModulePdoGroup modulePdoGroup = new ModulePdoGroup();

											int iTmpValue;
											// Alignment and PDO numbers go through GetHexValue, so
											// "#x1600" is read as hex; a value it cannot parse
											// leaves that field at its default.
											if (GetHexValue(groupPdo.Alignment, out iTmpValue))
												modulePdoGroup.uiAlignment = (uint)iTmpValue;
											if (GetHexValue(groupPdo.RxPdo, out iTmpValue))
												modulePdoGroup.usRxPdo = (ushort)iTmpValue;
											if (GetHexValue(groupPdo.TxPdo, out iTmpValue))
												modulePdoGroup.usTxPdo = (ushort)iTmpValue;

											_liModulePdoGroup.Add(modulePdoGroup);
										}
									}

									// The mere presence of a CoE, SoE or FoE element sets the
									// flag; no path here resets a flag to false.
									if (device.Mailbox != null)
									{
										if (device.Mailbox.CoE != null)
											_bHasCanOpen = true;
										if (device.Mailbox.SoE != null)
											_bHasSercos = true;
										if (device.Mailbox.FoE != null)
											_bHasFileOverEtherCAT = true;
									}
									if (device.Eeprom != null)
									{

										// Eeprom.Items and ItemsElementName are parallel choice
										// arrays; only the ByteSize entry is used, parsed as
										// decimal.
										for (int i = 0; i < device.Eeprom.Items.Length; i++)
										{
											ItemsChoiceType2 name = device.Eeprom.ItemsElementName[i];
											if (name == ItemsChoiceType2.ByteSize)
												uint.TryParse(device.Eeprom.Items[i].ToString(), out _uiEEpromSize);
										}
										if (device.Eeprom.AssignToPdiSpecified == true)
										{
											_bHasAssignToPdi = device.Eeprom.AssignToPdi;
										}
									}
									if (device.Dc != null)
									{
										_bHasDistributedClock = true;
										foreach (DeviceTypeDCOpMode opmode in device.Dc.OpMode)
										{
											DistributedClockItem dcItem = new DistributedClockItem();

											if (opmode.Name != null)
												dcItem.stName = opmode.Name;
											if (opmode.Desc != null)
												dcItem.stDescription = opmode.Desc;
											if (opmode.CycleTimeSync0 != null)
											{
												// A factor is copied with its Specified flag only
												// when present, while the cycle value itself is
												// always copied.
												if (opmode.CycleTimeSync0.FactorSpecified == true)
												{
													dcItem.iCycleTimeSync0Factor = opmode.CycleTimeSync0.Factor;
													dcItem.bSync0FactorSpecified = true;
												}
												dcItem.iSync0Factor = opmode.CycleTimeSync0.Value;
											}
											if (opmode.CycleTimeSync1 != null)
											{
												if (opmode.CycleTimeSync1.FactorSpecified == true)
												{
													dcItem.iCycleTimeSync1Factor = opmode.CycleTimeSync1.Factor;
													dcItem.bSync1FactorSpecified = true;
												}
												dcItem.iSync1Factor = opmode.CycleTimeSync1.Value;
											}
											if (opmode.ShiftTimeSync0 != null)
											{
												if (opmode.ShiftTimeSync0.FactorSpecified == true)
												{
													dcItem.iShiftTimeSync0Factor = opmode.ShiftTimeSync0.Factor;
													dcItem.bShiftTime0FactorSpecified = true;
												}
												dcItem.iShiftTimeSync0 = opmode.ShiftTimeSync0.Value;
											}
											if (opmode.ShiftTimeSync1 != null)
											{
												if (opmode.ShiftTimeSync1.FactorSpecified == true)
												{
													dcItem.iShiftTimeSync1Factor = opmode.ShiftTimeSync1.Factor;
													dcItem.bShiftTime1FactorSpecified = true;
												}
												dcItem.iShiftTimeSync1 = opmode.ShiftTimeSync1.Value;
											}
											if (opmode.AssignActivate != null)
											{
												string assignActivate = ConvertToIEC(opmode.AssignActivate);
												uint uiAssignActive = 0;
												IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
												ConvertHelper.ConvertToUInt32(converter, assignActivate, out uiAssignActive);
												// AssignActivate bits: 0x0100 enables DC, 0x0200
												// SYNC0, 0x0400 SYNC1, and the low byte is kept as
												// cyclic unit control. "#x0300" becomes 16#0300,
												// which sets DC and SYNC0, clears SYNC1 and gives a
												// control byte of 0.
												dcItem.bDCEnabled = ((uiAssignActive & 0x0100) != 0);
												dcItem.bSync0Enabled = ((uiAssignActive & 0x0200) != 0);
												dcItem.bSync1Enabled = ((uiAssignActive & 0x0400) != 0);
												dcItem.byCyclicUnitControl = (byte)(uiAssignActive & 0xff);
											}

											if (opmode.Sm != null)
											{
												foreach (DeviceTypeDCOpModeSM deviceOpModeSm in opmode.Sm)
												{
													DistributedClockSm dcSm = new DistributedClockSm();
													dcSm.iNumber = deviceOpModeSm.No;
													if (deviceOpModeSm.Pdo != null)
													{
														foreach (var deviceOpModeSmPdo in deviceOpModeSm.Pdo)
														{
                                                            DistributedClockSmPdo dcPdo = new DistributedClockSmPdo();
															int iTmpValue = 0;
															GetHexValue(deviceOpModeSmPdo.Value, out iTmpValue);
															dcPdo.iPdo = iTmpValue;

															// Tx PDOs are searched before Rx PDOs, so if an
															// index appears in both, the Rx PDO's oversampling
															// limits overwrite the Tx ones.
															FindRxTxForSm(dcPdo, device.TxPdo);
															FindRxTxForSm(dcPdo, device.RxPdo);

															if (deviceOpModeSmPdo.OSFacSpecified == true)
																dcPdo.iPdoOsFac = deviceOpModeSmPdo.OSFac;

															dcSm.liSmPdo.Add(dcPdo);
														}
													}
													dcItem.liSm.Add(dcSm);
												}
											}
											_listDistributedClockSettings.Add(dcItem);
										}
									}
								}
							}
						}
						xmlTextReader.Close();
						fileStream.Close();
					}
				}
				catch
				{
					// Exception in reading the xml-File or stream
				}
			}
		}

		/// <summary>
		/// Copies OSMin and OSMax from every PDO whose parsed index equals smPdo.iPdo, so the last
		/// match wins. An index GetHexValue cannot parse counts as 0 and can match a PDO number of
		/// 0.
		/// </summary>
		private void FindRxTxForSm(DistributedClockSmPdo smPdo, EtherCATInfoClass.PdoType[] RxTxPdo)
		{
			if (RxTxPdo != null)
			{
				foreach (EtherCATInfoClass.PdoType currentPdo in RxTxPdo)
				{
					if (currentPdo.Index != null)
					{
						int iTmpValue = 0;
						GetHexValue(currentPdo.Index.Value, out iTmpValue);
						if (iTmpValue == smPdo.iPdo)
						{
							if (currentPdo.OSMinSpecified == true)
								smPdo.iPdoOsMin = currentPdo.OSMin;
							if (currentPdo.OSMaxSpecified == true)
								smPdo.iPdoOsMax = currentPdo.OSMax;
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the separate dictionary XML and adds its objects through ReadDictionary, so
		/// _sdoarray must already be allocated. The file is reopened on every call, and any
		/// exception ends the read with whatever objects were already added.
		/// </summary>
		private void ReadDictDescription()
		{
			try
			{
				Stream stream = OpenDictXMLFile();
				if (stream != null)
				{
					XmlTextReader reader = new XmlTextReader(stream);
					reader.XmlResolver = null;
					XmlSerializer xmlserializer = new XmlSerializer(typeof(EtherCATInfoClass.EtherCATDict));

					if (xmlserializer.CanDeserialize(reader))
					{
						object myobject = xmlserializer.Deserialize(reader);
						if (myobject is EtherCATInfoClass.EtherCATDict)
						{
							EtherCATInfoClass.EtherCATDict elreviadictionary = myobject as EtherCATInfoClass.EtherCATDict;
							if (elreviadictionary.Dictionary != null)
							{
								ReadDictionary(elreviadictionary.Dictionary);
							}
						}
					}
					reader.Close();
					stream.Close();
				}
			}
			catch
			{
				//Nothing to do. Exceptions will be handled in caller.
			}
		}

		/// <summary>
		/// Turns each dictionary object into SDOITEMs in _sdoarray: a plain object becomes one
		/// entry, and an object with a DT... type becomes a header entry plus its sub items, with
		/// array sub items expanded element by element. _bHasSercos must already be set by
		/// ReadDescription, because it changes both the filter and the flag rules.
		/// </summary>
		private void ReadDictionary(EtherCATInfoClass.DictionaryType dictionary)
		{
			IConverterFromIEC Converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			foreach (EtherCATInfoClass.ObjectType objectType in dictionary.Objects)
			{
				// For SoE devices only objects of at most 32 bits are kept; otherwise every object
				// is.
				if (objectType.BitSize <= 32 || _bHasSercos == false)
				{
					SDOITEM item = new SDOITEM();
					if (_bHasSercos == true)
						item.bIsSercos3 = true;
					if (objectType.Index != null)
					{
						string IndexValue = null;
						// The index "#x1C12" is turned into "16#1C12" so the converter stores 7186
						// in uiIndex.
						IndexValue = ConvertToIEC(objectType.Index.Value);
						ConvertHelper.ConvertToUInt32(Converter, IndexValue, out item.uiIndex);
					}
					if (objectType.Name != null)
						item.sName = objectType.Name[0].Value;
					if (objectType.Flags != null)
					{
						if (_bHasSercos)
						{
							uint uiRW = 0;
							string sRW = ConvertToIEC(objectType.Flags.Attribute);
							ConvertHelper.ConvertToUInt32(Converter, sRW, out uiRW);
							// For SoE objects any bit in 0x70000000 of the attribute marks the
							// object writable with flag "W"; every SoE object is treated as
							// mappable.
							if ((uiRW & 0x70000000) != 0)
							{
								item.bIsWritable = true;
								item.sFlags = "W";
							}
							item.bIsMappable = true;
						}
						else
						{
							// An access of "rw" becomes "RW" and is writable; a PDO mapping whose
							// name contains R makes the object mappable and writable, and one
							// containing T makes it mappable only.
							item.sFlags = objectType.Flags.Access.ToString().ToUpperInvariant();
							item.bIsWritable = item.sFlags.Contains("W");
							string pdoMapping = objectType.Flags.PdoMapping.ToString();
							//Forcing writability
							if (pdoMapping.ToUpperInvariant().Contains("R"))
							{
								item.bIsMappable = true;
								item.bIsWritable = true;
							}
							if (pdoMapping.ToUpperInvariant().Contains("T"))
							{
								item.bIsMappable = true;
							}
						}
					}
					item.uiSize = (uint)objectType.BitSize;
					if (objectType.Type != null)
						item.sDataType = objectType.Type;
					if (objectType.Info != null)
					{
						GetObjectInfoType(objectType.Info.Items, objectType.Info.ItemsElementName, item);
					}
					// Named DT... types are resolved only when the dictionary defines data types;
					// otherwise the object falls to the else branch and is added with the type
					// name unchanged.
					if (item.sDataType.ToUpperInvariant().StartsWith("DT") && dictionary.DataTypes != null)
					{
						string typeName = item.sDataType;
						if (item.sFlags != string.Empty)
						{
							foreach (EtherCATInfoClass.DataTypeType elreviaType in dictionary.DataTypes)
							{
								if (elreviaType.Name == typeName)
								{
									if (elreviaType.BaseType != null)
										item.sDataType = elreviaType.BaseType;
									else
									{
										// Without a base type the size picks the type: 8, 16 or 32
										// bits give USINT, UINT or UDINT, and 48 bits gives "ARRAY
										// [0..5] OF USINT".
										switch (item.uiSize)
										{
											case 8:
												item.sDataType = "USINT";
												break;
											case 16:
												item.sDataType = "UINT";
												break;
											case 32:
												item.sDataType = "UDINT";
												break;
											default:
												item.sDataType = string.Format("ARRAY [0..{0}] OF USINT", item.uiSize / 8 - 1);
												break;
										}
									}
								}
							}
						}
						// An object without access flags, or whose type is still a DT... name, is
						// kept only as a header: its type, size and default are cleared and its
						// content comes from the sub items added below.
						if (item.sFlags == string.Empty || item.sDataType.ToUpperInvariant().StartsWith("DT"))
						{
							item.sFlags = "";
							item.sDataType = "";
							item.uiSize = 0;
							item.sDefault = "";
						}
						AddSDOItem(item);
						foreach (EtherCATInfoClass.DataTypeType elreviaType in dictionary.DataTypes)
						{
							if (elreviaType.Name == typeName)
							{
								// Running position across the type's items; array expansion takes
								// element subindices from it and increments it per element.
								int iSubindex = 0;
								if (elreviaType.Items != null)
								{
									
									foreach (var dataTypeItem in elreviaType.Items)
									{
										if ((dataTypeItem is EtherCATInfoClass.EnumInfoType))
										{
											EtherCATInfoClass.EnumInfoType TextInfo = (EtherCATInfoClass.EnumInfoType)dataTypeItem;
											// Enum texts are keyed by enum value and keep the
											// first text; a repeated value keeps its earlier text.
											if (item.htEnumTexts.ContainsKey(TextInfo.Enum) == false)
												item.htEnumTexts.Add(TextInfo.Enum, TextInfo.Text[0].Value);
										}
										if (dataTypeItem is EtherCATInfoClass.SubItemType)
										{
											EtherCATInfoClass.SubItemType subItem = (EtherCATInfoClass.SubItemType)dataTypeItem;
											SDOITEM subitem = new SDOITEM();
											subitem.uiIndex = item.uiIndex;
											if (subItem.SubIdx != null)
											{
												string value = subItem.SubIdx;
												value = ConvertToIEC(value);
												ConvertHelper.ConvertToUInt16(Converter, value, out subitem.usSubIndex);
											}
											if (subItem.Name != null)
											{
												subitem.sName = subItem.Name;
											}
											if (subItem.Flags != null)
											{
												subitem.sFlags = subItem.Flags.Access.ToString().ToUpperInvariant();
												subitem.bIsWritable = subitem.sFlags.Contains("W");
												string pdoMapping = subItem.Flags.PdoMapping.ToString().ToUpperInvariant();
												//Forcing writability
												if (pdoMapping.Contains("R"))
												{
													subitem.bIsMappable = true;
													subitem.bIsWritable = true;
												}
												if (pdoMapping.Contains("T"))
												{
													subitem.bIsMappable = true;
												}
											}
											string value2 = string.Empty;
											subitem.uiSize = (uint)subItem.BitSize;
											if (subItem.Type != null)
												subitem.sDataType = subItem.Type;

											// A DT...ARR sub item is expanded into one entry per
											// array element, all sharing the sub item's index,
											// flags and access, with the base type as element
											// type.
											if (subitem.sDataType.ToUpperInvariant().StartsWith("DT") && subitem.sDataType.ToUpperInvariant().EndsWith("ARR"))
											{
												foreach (EtherCATInfoClass.DataTypeType dtType in dictionary.DataTypes)
												{
													if (dtType.Name == subitem.sDataType)
													{
														uint uiSize = 0;
														uint uiCount = 1;
														string stTemp = string.Empty;
														uiSize = (uint)dtType.BitSize;
														if (dtType.BaseType != null)
															stTemp = dtType.BaseType;
														
														foreach (var dtTypeItem in dtType.Items)
														{
															if (dtTypeItem is EtherCATInfoClass.ArrayInfoType)
															{
																EtherCATInfoClass.ArrayInfoType arrayInfo = (EtherCATInfoClass.ArrayInfoType)dtTypeItem;
																if (arrayInfo.Elements != null)
																{
																	value2 = arrayInfo.Elements;
																	value2 = ConvertToIEC(value2);
																	// Without an Elements value uiCount stays 1, so the
																	// whole array becomes one entry.
																	ConvertHelper.ConvertToUInt32(Converter, value2, out uiCount);
																 }
																for (int i = 0; i < uiCount; i++)
																{
																	SDOITEM subsubItem = new SDOITEM();
																	subsubItem.uiIndex = subitem.uiIndex;
																	subsubItem.sName = subitem.sName;
																	subsubItem.sFlags = subitem.sFlags;
																	subsubItem.sDataType = stTemp;
																	subsubItem.bIsWritable = subitem.bIsWritable;
																	subsubItem.bIsMappable = subitem.bIsMappable;
																	// Each element gets an equal share of the total
																	// bits: 64 bits with 4 elements gives 16 bits per
																	// element.
																	subsubItem.uiSize = uiSize/uiCount;
																	subsubItem.usSubIndex = (ushort)iSubindex;
																	// Object info items are looked up by position equal
																	// to the element's subindex; when that position
																	// holds a sub item, its name and defaults replace
																	// the copied ones.
																	if (objectType.Info != null && objectType.Info.Items.Length > subsubItem.usSubIndex)
																	{
																		object objsub = objectType.Info.Items[subsubItem.usSubIndex];
																		if (objsub is EtherCATInfoClass.ObjectInfoTypeSubItem)
																		{
																			EtherCATInfoClass.ObjectInfoTypeSubItem objsubType = (EtherCATInfoClass.ObjectInfoTypeSubItem)objsub;
																			subsubItem.sName = objsubType.Name;
																			if (objsubType.Info != null)
																			{
																				GetObjectInfoType(objsubType.Info.Items, objsubType.Info.ItemsElementName, subsubItem);
																			}
																		}
																	}

																	if (subsubItem.sName == "Elements")
																	{
																		// A generic "Elements" name becomes a numbered one,
																		// so subindex 10 gives "SubIndex 00A".
																		string sArrayname = string.Format("SubIndex {0:X03}", subsubItem.usSubIndex);
																		subsubItem.sName = sArrayname;
																	}
																	AddSDOItem(subsubItem);
																	iSubindex++;
																}
															}
														}
														break;
													}
												}
											}
											else if (subitem.usSubIndex > 0)
											{
												if (subItem.Items != null)
												{
													// The sub item's own info is read first and the
													// object's info second, so a default found through
													// the object overwrites one from the sub item.
													GetObjectInfoType(subItem.Items, subItem.ItemsElementName, subitem);
												}
												if (objectType.Info != null)
												{
													GetObjectInfoType(objectType.Info.Items, objectType.Info.ItemsElementName, subitem);
												}
												if (subitem.sDataType.ToUpperInvariant().StartsWith("DT"))
												{
													// Looks up the named type to collect enum texts and
													// stops at the first definition that has a base
													// type; a definition without one lets the search
													// continue.
													foreach (EtherCATInfoClass.DataTypeType dtType in dictionary.DataTypes)
													{
														if (dtType.Name == subitem.sDataType)
														{
															if (dtType.Items != null)
															{
																foreach (var dtItem in dtType.Items)
																{
																	if ((dtItem is EtherCATInfoClass.EnumInfoType))
																	{
																		EtherCATInfoClass.EnumInfoType TextInfo = (EtherCATInfoClass.EnumInfoType)dtItem;
																		if (subitem.htEnumTexts.ContainsKey(TextInfo.Enum) == false)
																			subitem.htEnumTexts.Add(TextInfo.Enum, TextInfo.Text[0].Value);
																	}
																}
															}
															if (dtType.BaseType != null)
															{
																subitem.sDataType = dtType.BaseType;
																break;
															}
														}
													}
												}
												if (subitem.sDataType.ToUpperInvariant().StartsWith("DT"))
												{
													//Wrong Datatype?
													subitem.sDataType = string.Empty;
												}
												AddSDOItem(subitem);
											}
											iSubindex++;
										}
									}
								}
							}
						}
					}
					else
					{
						// Objects with a plain type, or any type when the dictionary has no data
						// types, are added as a single entry.
						AddSDOItem(item);
					}
				}
			}
		}

		/// <summary>
		/// Writes one IDN entry as a struct parameter at ETC_IDN_START_ADDRESS + iAddress, plus an
		/// extended byte-array parameter when complete access is used. Any exception is swallowed,
		/// which can leave an entry partly written.
		/// </summary>
		private void SaveIDNItem(SDOITEM item, int iAddress, IParameterSet2 paramset, IParameterSection2 section)
		{
			IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IStringRef strHint, strDesc;

			IStringTable table = paramset.StringTable;
			string nameString = item.sName;
			// An unnamed item is labeled "index:subindex" in hexadecimal IEC notation.
			if (nameString == "")
			{
				string sIndex = converter.GetInteger(item.uiIndex, TypeClass.UInt);
				string sSubIndex = converter.GetInteger(item.usSubIndex, TypeClass.USInt);
				nameString = sIndex + ":" + sSubIndex;
			}

			long lAddress = ETCConstants.ETC_IDN_START_ADDRESS + iAddress;

			strHint = table.CreateStringRef("", "", nameString);
			strDesc = table.CreateStringRef("", "", item.sComment);

			AccessRight rightNeeded = AccessRight.ReadWrite;
			if (item.bReadOnly)
			{
				rightNeeded = AccessRight.Read;
			}
			try
			{
				IParameter p = null;
				// An existing parameter is reused only if its name and description still match;
				// otherwise it is removed and recreated so the new texts take effect.
				if (paramset.Contains(lAddress))
				{
					p = paramset.GetParameter(lAddress);
					if (p.VisibleName != nameString || p.Description != item.sComment)
					{
						paramset.RemoveParameter(lAddress);
						p = null;
					}
				}
				if (p == null)
				{
					p = paramset.AddParameter(lAddress, strHint, strDesc, AccessRight.Read, rightNeeded, ChannelType.None, "localTypes:" + ETCConstants.SERCOS_STRUCT_IDN, section);
				}
				string sValue = converter.GetInteger(item.uiIndex, TypeClass.UInt);
				p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_IDN].Value = sValue;
				p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_SIZE].Value = item.uiSize.ToString();
				if (!item.bCompleteAccess)
				{
					p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_VALUE].Value = item.sValue;
				}
				else
				{
					p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_VALUE].Value = string.Empty;
				}
				// bool.ToString gives "True"/"False", stored upper-cased as "TRUE"/"FALSE".
				p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_ABORTIFERROR].Value = item.bAbortWhenError.ToString().ToUpperInvariant();
				p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_JUMPTOLINE].Value = item.bJumpLineWhenError.ToString().ToUpperInvariant();
				p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_LINE].Value = item.uiJumpLine.ToString();
				p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_CHN].Value = item.iSercosChannel.ToString();
				if (p.SubElements.Contains(ETCConstants.SERCOS_PARAMETER_SOE_TRANSITION))
				{
					IDataElement de = p.SubElements[ETCConstants.SERCOS_PARAMETER_SOE_TRANSITION];
					if (de.IsEnumeration)
					{
						IEnumerationDataElement ede = de as IEnumerationDataElement;
						foreach (IEnumerationValue deval in ede.EnumerationValues)
						{
							// The transition is set to the enum value whose visible name equals
							// sTransition; with no match the parameter keeps its current value.
							if (deval.VisibleName == item.sTransition)
							{
								de.EnumerationValue = deval;
								break;
							}
						}
					}
				}
				lAddress = ETCConstants.ETC_IDN_START_ADDRESS_EXTENDED + iAddress;
				if (item.bCompleteAccess)
				{
					IParameter pext = null;
					// Complete access stores the value in a byte array sized from the bit size: 32
					// bits give "std:ARRAY[0..3] OF BYTE", and the value is wrapped in brackets.
					string sType = string.Format("std:ARRAY[0..{0}] OF BYTE", (item.uiSize / 8) - 1);
					if (paramset.Contains(lAddress))
					{
						pext = paramset.GetParameter(lAddress);
						string pType = "std:" + pext.GetTypeString();
						// The extended parameter is recreated also when its type no longer
						// matches, for example after a size change.
						if (pext.VisibleName != nameString || pext.Description != item.sComment || pType != sType)
						{
							paramset.RemoveParameter(lAddress);
							pext = null;
						}
					}
					if (pext == null)
					{
						pext = paramset.AddParameter(lAddress, strHint, strDesc, AccessRight.Read, rightNeeded, ChannelType.None, sType, section);
					}
					if (pext != null)
					{
						pext.Value = "[" + item.sValue + "]";
					}
				}
				else
				{
					// Without complete access any leftover extended parameter at this position is
					// removed.
					if (paramset.Contains(lAddress))
					{
						paramset.RemoveParameter(lAddress);
					}
				}
			}
			catch
			{
			}
		}

		#endregion Methods 

		#region EDSFiles

		#region Methods

		/// <summary>
		/// Closes the stream that OpenEdsFile last opened; the field still refers to it afterwards.
		/// </summary>
		public void CloseEdsFile()
		{
			if (_stream != null)
			{
				_stream.Close();
			}
		}

		/// <summary>
		/// Builds the object directory from the EDS, or returns the cached directory if one is
		/// already filled, whether it came from the EDS or from XML. Returns null when no EDS can
		/// be opened.
		/// </summary>
		public ArrayList CreateObjectDirectoryFromEDS()
		{
			_edsFile = OpenEdsFile();
			if (_edsFile == null)
				return null;
			if (_sdoarray != null && _sdoarray.Count > 0)
				return _sdoarray;

			_sdoarray = new ArrayList();

			// Objects are enumerated by ordinal from 1 to nSupportedObjects, each mapped to its
			// index over the full 0 to 0xFFFF range; index 0x1027 is left out.
			for (int nObjects = 1; nObjects <= _edsFile.nSupportedObjects; nObjects++)
			{
				int nIndex = (int)_edsFile.GetObjectIndexInRange(0, 0xffff, nObjects);
				if (nIndex != 0x1027)
				{
					int nMaxSubInd = _edsFile.GetSubNumber(nIndex, true);
					// Every subindex that HasObject confirms is added with nMaxSubInd passed on,
					// so GetItemData can treat subindex 0 as the structured object's header.
					for (int subIndex = 0; subIndex < nMaxSubInd; subIndex++)
					{
						if (_edsFile.HasObject(nIndex, subIndex))
						{
							AddSDOItem(nIndex, subIndex, nMaxSubInd);
						}
					}
					//no Subindizes?
					if (nMaxSubInd == 0 && _edsFile.HasObject(nIndex, -1))
					{
						AddSDOItem(nIndex, -1, nMaxSubInd);
					}
				}
			}
			CloseEdsFile();
			return _sdoarray;
		}

		/// <summary>
		/// Opens a new EDS stream and parses it on each call until one attempt throws; after that
		/// it only returns the previously parsed file, or null if none. The opened stream is kept
		/// in _stream for CloseEdsFile.
		/// </summary>
		public CanEdsFile OpenEdsFile()
		{
			if (_device != null
				&& _device.DeviceInfo != null)
			{
				IRepositoryFileReference edsFileReference = _device.DeviceInfo.AdditionalFiles[ETCConstants.FILEKEY_COMMON_EDS];
				if (edsFileReference != null)
				{
					try
					{
						if (!_bEDSFileMissing)
						{

							_stream = edsFileReference.OpenFileStream();
							_edsFile = new CanEdsFile(_stream, edsFileReference.Name + ".eds");
						}
					}
					catch
					{
						_bEDSFileMissing = true;
					}
				}
			}
			return _edsFile;
		}

		#endregion Methods 

		#endregion EDSFiles


		#region Helper Methods

		#region Conversion

		/// <summary>
		/// Upper-cases the whole string and rewrites every "#X" as "16#": "#x1A00" becomes
		/// "16#1A00", while "0x1A00" only becomes "0X1A00".
		/// </summary>
		internal static string ConvertToIEC(string stValue)
		{
			stValue = stValue.ToUpperInvariant().Replace("#X", "16#");
			return stValue;
		}

		#endregion Conversion

		#region descriptions

		/// <summary>
		/// Reads the description first, so the answer reflects the matched device entries.
		/// </summary>
		public bool AssignToPdi()
		{
			ReadDescription();
			return _bHasAssignToPdi;
		}


		/// <summary>
		/// Unlike the Has* methods, this property and EEpromSize, ModulePdoGroup and StationAlias
		/// do not trigger ReadDescription, so they show defaults until one of those methods has
		/// run.
		/// </summary>
		public List<DistributedClockItem> DistributedClockSettings
		{
			get { return _listDistributedClockSettings; }
		}

		public uint EEpromSize
		{
			get { return _uiEEpromSize; }
		}

		public bool HasCanOpen()
		{
			ReadDescription();
			return _bHasCanOpen;
		}

		public bool HasDistributedClock()
		{
			ReadDescription();
			return _bHasDistributedClock;
		}

		public bool HasFoE()
		{
			ReadDescription();
			return _bHasFileOverEtherCAT;
		}

		/// <summary>
		/// Groups are appended only while a description is read, which happens once per instance.
		/// </summary>
		public bool HasModulePdoGroup()
		{
			ReadDescription();
			return _liModulePdoGroup.Count > 0;
		}

		public bool HasSercos()
		{
			ReadDescription();
			return _bHasSercos;
		}



		public List<ModulePdoGroup> ModulePdoGroup 
        { 
            get { return _liModulePdoGroup; } 
        }

		public InfoTypeStationAliasSupported StationAlias
		{
			get { return _StationAlias; }
		}


		#endregion descriptions

		#region sdo lists

		/// <summary>
		/// Builds the object directory from the matched device profiles, or returns the cached one.
		/// ReadDescription must run first because it sets _bHasSercos, which ReadDictionary depends
		/// on.
		/// </summary>
		public ArrayList CreateObjectDirectoryFromXML()
		{
			if (_sdoarray != null && _sdoarray.Count > 0)
				return _sdoarray;
			ReadDescription();
			_sdoarray = new ArrayList();
			try
			{
				if (_ethercatdevice != null && _ethercatdevice.Descriptions != null)
				{
					foreach (EtherCATInfoClass.EtherCATInfoDescriptionsDevice device in _ethercatdevice.Descriptions.Devices)
					{
						if (DeviceFound(device))
						{
							if (device.Profile != null)
							{
								foreach (EtherCATInfoClass.DeviceTypeProfile profile in device.Profile)
								{
									// A profile whose item is a string points to the separate
									// dictionary file; an embedded DictionaryType is read
									// directly.
									if (profile.Item is string)
									{
										ReadDictDescription();

									}
									if (profile.Item is EtherCATInfoClass.DictionaryType)
									{
										EtherCATInfoClass.DictionaryType dictionary = (EtherCATInfoClass.DictionaryType)profile.Item;
										ReadDictionary(dictionary);
									}
								}
							}
						}
					}
				}
				// On an exception null is returned, but entries already added stay in _sdoarray,
				// so a later call returns them if any were added.
				return _sdoarray;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Linear search for the group whose first item has the given index; empty groups are
		/// skipped and null means none. _sdoarray must not be null.
		/// </summary>
		private ArrayList FindItemsInArray(uint uiIndex)
		{
			for (int i = 0; i < _sdoarray.Count; i++)
			{
				ArrayList array = (ArrayList)_sdoarray[i];
				if (array.Count > 0)
				{
					SDOITEM item = (SDOITEM)array[0];
					if (item.uiIndex == uiIndex)
						return array;
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds _idnList from the first connector's host parameters: the stored count says how
		/// many consecutive addresses from ETC_IDN_START_ADDRESS to read. A missing or unparsable
		/// count gives 0 and an empty list.
		/// </summary>
		public void LoadIDNFromConfig()
		{
			IConnector c = _device.Connectors[0];
			if (c == null)
				return;
			IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

			int iNumber = 0;
			_idnList.Clear();
			if (c.HostParameterSet.Contains(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS))
			{
				string value = ((IDataElement)c.HostParameterSet.GetParameter((long)ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS)).Value;
				if (!string.IsNullOrEmpty(value))
				{
					int.TryParse(value, out iNumber);
				}
			}

			long iAddress = ETCConstants.ETC_IDN_START_ADDRESS;
			int iIndex = 1;
			int iOpenLines = 0;
			bool bOpenLinesFirst = false;
			for (int i = 0; i < iNumber; i++)
			{
				long lAddress = iAddress + i;
				IParameter p;
				p = c.HostParameterSet.GetParameter((long)lAddress);
				if (p != null && p.Section.Name == ETCConstants.ETC_PARAMETERSECTION_IDN)
				{
					if (!bOpenLinesFirst)
					{
						bOpenLinesFirst = true;
						iOpenLines = i;
					}
				}
				try
				{
					// Only read-write parameters are loaded; others are skipped without taking a
					// line number, so uiLine numbers count loaded entries only.
					if ((object)p != null && p.GetAccessRight(false) == AccessRight.ReadWrite)

					{
						SDOITEM item = new SDOITEM();
						item.bIsSercos3 = true;
						item.bReadOnly = false;

						string sValue;
						sValue = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_IDN].Value;
						if (!string.IsNullOrEmpty(sValue))
						{
							ConvertHelper.ConvertToUInt32(converter, sValue, out item.uiIndex);
						}

						sValue = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_SIZE].Value;
						ushort uiVal = 0;
						if (!string.IsNullOrEmpty(sValue))
						{
							ConvertHelper.ConvertToUInt16(converter, sValue, out uiVal);
							item.uiSize = uiVal;
						}

						sValue = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_VALUE].Value;
						if (!string.IsNullOrEmpty(sValue))
						{
							item.sValue = sValue;
						}

						sValue = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_ABORTIFERROR].Value;
						if (!string.IsNullOrEmpty(sValue))
						{
							item.bAbortWhenError = converter.GetBoolean(sValue);
						}

						sValue = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_JUMPTOLINE].Value;
						if (!string.IsNullOrEmpty(sValue))
						{
							item.bJumpLineWhenError = converter.GetBoolean(sValue);
						}

						sValue = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_LINE].Value;
						if (!string.IsNullOrEmpty(sValue))
						{
							ConvertHelper.ConvertToUInt16(converter, sValue, out uiVal);
							item.uiJumpLine = uiVal;
							if (item.bJumpLineWhenError)
								item.uiJumpLine -= (uint)iOpenLines;
						}
						if (((IDataElement)p).SubElements.Contains(ETCConstants.SERCOS_PARAMETER_SOE_TRANSITION))
						{
							// The element is read through the same SoE transition key as the
							// presence test.
							IDataElement de = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_TRANSITION];
							if (de.IsEnumeration)
							{
								item.sTransition = de.EnumerationValue.VisibleName;
							}
						}
						if (((IDataElement)p).SubElements.Contains(ETCConstants.SERCOS_PARAMETER_SOE_CHN))
						{
							IDataElement de = ((IDataElement)p).SubElements[ETCConstants.SERCOS_PARAMETER_SOE_CHN];
							int.TryParse(de.Value, out item.iSercosChannel);
						}
						item.uiLine = (uint)iIndex;
						iIndex++;
						item.sName = ((IDataElement)p).VisibleName;
						item.sComment = ((IDataElement)p).Description;
						//set the settings of enum texts
						if (_sdoarray != null)
						{
							// Enum texts are borrowed from the object directory entry with the
							// same index and subindex, when a directory has been built.
							ArrayList column = FindItemsInArray(item.uiIndex);
							if (column != null)
							{
								for (int j = 0; j < column.Count; j++)
								{
									SDOITEM savedItem = (SDOITEM)column[j];
									if (savedItem.uiIndex == item.uiIndex && savedItem.usSubIndex == item.usSubIndex)
										item.htEnumTexts = savedItem.htEnumTexts;
								}
							}
						}
						// A parameter at the extended address marks complete access, and its
						// bracketed value "[1,2,3]" is stored as "1,2,3".
						lAddress = ETCConstants.ETC_IDN_START_ADDRESS_EXTENDED + i;
						if (c.HostParameterSet.Contains((long)lAddress))
						{
							item.bCompleteAccess = true;
                            sValue = ((IDataElement)c.HostParameterSet.GetParameter((long)lAddress)).Value;
							item.sValue = sValue.Replace("[", string.Empty).Replace("]", string.Empty);
						}
						_idnList.Add(item);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Rebuilds _sdoList the same way as LoadIDNFromConfig, but from the SDO addresses and the
		/// CAN SDO sub-element keys. An exception while reading one parameter drops only that
		/// entry.
		/// </summary>
		public void LoadSDOFromConfig()
		{
			IConnector c = _device.Connectors[0];
			if (c == null)
				return;
			IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

			int iNumber = 0;
			_sdoList.Clear();
			if (c.HostParameterSet.Contains(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS))
			{
				string value = ((IDataElement)c.HostParameterSet.GetParameter(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS)).Value;
				if ((value != null) && (value != ""))
				{
					int.TryParse(value, out iNumber);
				}
			}

			int iIndex = 1;
			int iOpenLines = 0;
			bool bOpenLinesFirst = false;
			for (int i = 0; i < iNumber; i++)
			{
				long lAddress;
				lAddress = ETCConstants.ETC_SDO_START_ADDRESS + i;
				IParameter p;
				p = c.HostParameterSet.GetParameter(lAddress);
				if (p != null && p.Section.Name == ETCConstants.ETC_PARAMETERSECTION_SDO)
				{
					if (!bOpenLinesFirst)
					{
						bOpenLinesFirst = true;
						iOpenLines = i;
					}
				}
				//do not load prohibited SDO
				try
				{
					// A parameter whose access right has neither of the two low bits set is
					// skipped.
					if ((object)p != null && ((int)p.GetAccessRight(false) & 3) > 0)
					{
						AccessRight ar = p.GetAccessRight(false);
						SDOITEM item = new SDOITEM();
						item.bReadOnly = (ar == AccessRight.Read) ? true : false;
						//Load properties
						string sValue;
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_INDEX].Value;
						if ((sValue != null) && (sValue != ""))
						{
							ConvertHelper.ConvertToUInt32(converter, sValue, out item.uiIndex);
						}
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_SUBINDEX].Value;
						if ((sValue != null) && (sValue != ""))
						{
							ConvertHelper.ConvertToUInt16(converter, sValue, out item.usSubIndex);
						}
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_SIZE].Value;
						ushort uiVal;
						if ((sValue != null) && (sValue != ""))
						{
							ConvertHelper.ConvertToUInt16(converter, sValue, out uiVal);
							item.uiSize = uiVal;
						}
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value;
						if ((sValue != null) && (sValue != ""))
						{
							item.sValue = sValue;
						}
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_ABORTIFERROR].Value;
						if ((sValue != null) && (sValue != ""))
						{
							item.bAbortWhenError = converter.GetBoolean(sValue);
						}
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_JUMPTOLINE].Value;
						if ((sValue != null) && (sValue != ""))
						{
							item.bJumpLineWhenError = converter.GetBoolean(sValue);
						}
						sValue = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_LINE].Value;
						if ((sValue != null) && (sValue != ""))
						{
							ConvertHelper.ConvertToUInt16(converter, sValue, out uiVal);
							item.uiJumpLine = uiVal;
							if (item.bJumpLineWhenError)
								item.uiJumpLine -= (uint)iOpenLines;
						}
						if (((IDataElement)p).SubElements.Contains(ETCConstants.CAN_PARAMETER_SDO_TRANSITION))
						{
							IDataElement de = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_TRANSITION];
							if (de.IsEnumeration)
							{
								item.sTransition = de.EnumerationValue.VisibleName;
							}
						}
						if (((IDataElement)p).SubElements.Contains(ETCConstants.CAN_PARAMETER_SDO_COMPLETE))
						{
							IDataElement de = ((IDataElement)p).SubElements[ETCConstants.CAN_PARAMETER_SDO_COMPLETE];
							// bool.TryParse accepts "True"/"False" in any case; anything else
							// leaves complete access false.
							bool.TryParse(de.Value, out item.bCompleteAccess);
						}
						item.uiLine = (uint)iIndex;
						iIndex++;
						item.sName = ((IDataElement)p).VisibleName;
						item.sComment = ((IDataElement)p).Description;
						//set the settings of enum texts
						if (_sdoarray != null)
						{
							ArrayList column = FindItemsInArray(item.uiIndex);
							if (column != null)
							{
								for (int j = 0; j < column.Count; j++)
								{
									SDOITEM savedItem = (SDOITEM)column[j];
									if (savedItem.uiIndex == item.uiIndex && savedItem.usSubIndex == item.usSubIndex)
										item.htEnumTexts = savedItem.htEnumTexts;
								}
							}
						}
						//Load Complete-Access-Value
						lAddress = ETCConstants.ETC_SDO_START_ADDRESS_EXTENDED + i;
						if (c.HostParameterSet.Contains(lAddress))
						{
							IParameter ext = c.HostParameterSet.GetParameter(lAddress);

							if (!string.IsNullOrEmpty(ext.Value))
							{
								// The extended value replaces the struct value: brackets are
								// stripped for complete access, and for REAL-typed entries it
								// holds the number itself.
								item.sValue = ext.Value.Replace("[", string.Empty).Replace("]", string.Empty);
							}
							// When the extended parameter has a base type, such as REAL or LREAL,
							// it becomes the item's data type.
							if (ext != null && ext is _3S.CoDeSys.DeviceObject.IDataElement2 && (ext as _3S.CoDeSys.DeviceObject.IDataElement2).HasBaseType)
							{
								item.sDataType = ext.BaseType;
							}
						}
						_sdoList.Add(item);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Writes _idnList back to the first connector. Entries past the new count up to the old
		/// stored count are removed first: an old count of 5 and a list of 3 remove start+3 and
		/// start+4. Items are then rewritten at consecutive addresses from 0, so their positions
		/// follow list order.
		/// </summary>
		public void SaveIDNToConfig()
		{
			IConnector c = _device.Connectors[0];
			if (c == null)
				return;

			int iOldNumber = 0;
			if (c.HostParameterSet.Contains(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS))
			{
				string value = ((IDataElement)c.HostParameterSet.GetParameter((long)ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS)).Value;
				if (!string.IsNullOrEmpty(value))
				{
					int.TryParse(value, out iOldNumber);
				}
			}

			for (int i = _idnList.Count; i < iOldNumber; i++)
			{
				long lAddress = ETCConstants.ETC_IDN_START_ADDRESS + i;
				if (c.HostParameterSet.Contains(lAddress))
				{
					c.HostParameterSet.RemoveParameter(lAddress);
				}
			}

			IParameterSet2 paramset = null;
			IStringTable table = null;
			try
			{
				// If the parameter set is not an IParameterSet2, the cast throws, paramset stays
				// null and nothing further is saved.
				paramset = (IParameterSet2)c.HostParameterSet;
				table = paramset.StringTable;
			}
			catch { }

			if (paramset != null)
			{
				IParameterSection2 section = SectionHelper.GetOrCreateSection(paramset, null, ETCConstants.ETC_PARAMETERSECTION_IDN);
				if (section != null)
				{
					IStringRef hint = table.CreateStringRef("", "", "");
					IStringRef desc = table.CreateStringRef("", "", ETCConstants.ETC_NAME_NUMBER_OF_IDN_CONFIGS);
					IParameter iIddConfigs;
					if (!paramset.Contains(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS))
					{
						// The count parameter is created as a UINT in the IDN section on first
						// save and then set to the list length.
						iIddConfigs = paramset.AddParameter(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS, desc, hint, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, "std:UINT", section);
					}
					else
					{
						iIddConfigs = paramset.GetParameter(ETCConstants.ETC_NUMBER_OF_IDN_ADDRESS);
					}
					if (iIddConfigs != null)
					{
						iIddConfigs.Value = _idnList.Count.ToString();
					}
					uint iOpenLines = 0;
					int iAddress = 0;
					for (int idx = 0; idx < _idnList.Count; idx++)
					{
						SDOITEM item = (SDOITEM)_idnList[idx];
						if (item.bJumpLineWhenError)
							item.uiJumpLine += iOpenLines;
						SaveIDNItem(item, iAddress, paramset, section);
						iAddress++;
					}
				}
			}
		}

		/// <summary>
		/// Writes _sdoList back like SaveIDNToConfig, but surplus positions lose both their struct
		/// parameter and their extended parameter.
		/// </summary>
		public void SaveSDOToConfig()
		{
			IConnector c = _device.Connectors[0];
			if (c == null)
				return;

			int iOldNumber = 0;
			if (c.HostParameterSet.Contains(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS))
			{
				string value = ((IDataElement)c.HostParameterSet.GetParameter(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS)).Value;
				if ((value != null) && (value != ""))
				{
					int.TryParse(value, out iOldNumber);
				}
			}

			for (int i = _sdoList.Count; i < iOldNumber; i++)
			{
				long lAddress = ETCConstants.ETC_SDO_START_ADDRESS + i;
				if (c.HostParameterSet.Contains(lAddress))
				{
					c.HostParameterSet.RemoveParameter(lAddress);
				}
				lAddress = ETCConstants.ETC_SDO_START_ADDRESS_EXTENDED + i;
				if (c.HostParameterSet.Contains(lAddress))
				{
					c.HostParameterSet.RemoveParameter(lAddress);
				}
			}
			IParameterSet2 paramset = null;
			IStringTable table = null;
			try
			{
				paramset = (IParameterSet2)c.HostParameterSet;
				table = paramset.StringTable;
			}
			catch { }

			if (paramset != null)
			{
				IParameterSection2 section = SectionHelper.GetOrCreateSection(paramset, null, ETCConstants.ETC_PARAMETERSECTION_SDO);
				if (section != null)
				{
					IStringRef hint = table.CreateStringRef("", "", "");
					IStringRef desc = table.CreateStringRef("", "", ETCConstants.ETC_NAME_NUMBER_OF_SDO_CONFIGS);
					IParameter iSdoConfigs;
					if (!paramset.Contains(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS))
					{
						iSdoConfigs = paramset.AddParameter(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS, desc, hint, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, "std:UINT", section);
					}
					else
					{
						iSdoConfigs = paramset.GetParameter(ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS);
					}
					iSdoConfigs.Value = _sdoList.Count.ToString();
					uint iOpenLines = 0;
					int iAddress = 0;
					for (int idx = 0; idx < _sdoList.Count; idx++)
					{
						SDOITEM item = (SDOITEM)_sdoList[idx];
						if (item.bJumpLineWhenError)
							item.uiJumpLine += iOpenLines;
						SaveSDOItem(item, iAddress, paramset, section);
						iAddress++;
					}
				}
			}
		}

		/// <summary>
		/// Writes one SDO entry as a struct parameter at ETC_SDO_START_ADDRESS + iAddress.
		/// Complete-access and REAL-like values go to an extended parameter at the same offset from
		/// ETC_SDO_START_ADDRESS_EXTENDED, and the struct's value field is left empty.
		/// </summary>
		private void SaveSDOItem(SDOITEM item, int iAddress, IParameterSet2 paramset, IParameterSection2 section)
		{
			IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IStringRef strHint, strDesc;
			IStringTable table = paramset.StringTable;
			string nameString = item.sName;
			if (nameString == "")
			{
				string sIndex = converter.GetInteger(item.uiIndex, TypeClass.UInt);
				string sSubIndex = converter.GetInteger(item.usSubIndex, TypeClass.USInt);
				nameString = sIndex + ":" + sSubIndex;
			}
			long lAddress = ETCConstants.ETC_SDO_START_ADDRESS + iAddress;
			// Any data type containing "real" in any case, such as "REAL" or "LREAL", stores its
			// value in the extended parameter.
			bool bWriteCompleteType = (item.bCompleteAccess || item.sDataType.ToLowerInvariant().Contains("real"));
			strHint = table.CreateStringRef("", "", nameString);
			strDesc = table.CreateStringRef("", "", item.sComment);

			AccessRight rightNeeded = AccessRight.ReadWrite;
			if (item.bReadOnly)
			{
				rightNeeded = AccessRight.Read;
			}
			try
			{
				IParameter p = null;
				if (paramset.Contains(lAddress))
				{
					p = paramset.GetParameter(lAddress);
					AccessRight pright = p.GetAccessRight(false);
					// Only a change to read-only forces recreation; a parameter that was read-only
					// and is now writable is reused as it is.
					bool bChangeAccess = (pright != AccessRight.Read && item.bReadOnly);
					if (p.VisibleName != nameString || p.Description != item.sComment || bChangeAccess)
					{
						paramset.RemoveParameter(lAddress);
						p = null;
					}
				}
				if (p == null)
				{
					p = paramset.AddParameter(lAddress, strHint, strDesc, AccessRight.Read, rightNeeded, ChannelType.None, "localTypes:" + ETCConstants.CAN_STRUCT_SDO, section);
				}
				string sValue = converter.GetInteger(item.uiIndex, TypeClass.UInt);
				p.SubElements[ETCConstants.CAN_PARAMETER_SDO_INDEX].Value = sValue;
				sValue = converter.GetInteger(item.usSubIndex, TypeClass.USInt);
				p.SubElements[ETCConstants.CAN_PARAMETER_SDO_SUBINDEX].Value = sValue;
				p.SubElements[ETCConstants.CAN_PARAMETER_SDO_SIZE].Value = item.uiSize.ToString();
				if (!item.bCompleteAccess && !bWriteCompleteType)
				{
					p.SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value = item.sValue;
				}
				else
				{
					p.SubElements[ETCConstants.CAN_PARAMETER_SDO_VALUE].Value = string.Empty;
				}
				p.SubElements[ETCConstants.CAN_PARAMETER_SDO_ABORTIFERROR].Value = item.bAbortWhenError.ToString().ToUpperInvariant();
				p.SubElements[ETCConstants.CAN_PARAMETER_SDO_JUMPTOLINE].Value = item.bJumpLineWhenError.ToString().ToUpperInvariant();
				p.SubElements[ETCConstants.CAN_PARAMETER_SDO_LINE].Value = item.uiJumpLine.ToString();
				if (p.SubElements.Contains(ETCConstants.CAN_PARAMETER_SDO_TRANSITION))
				{

					IDataElement de = p.SubElements[ETCConstants.CAN_PARAMETER_SDO_TRANSITION];
					if (de.IsEnumeration)
					{
						IEnumerationDataElement ede = de as IEnumerationDataElement;
						foreach (IEnumerationValue deval in ede.EnumerationValues)
						{
							if (deval.VisibleName == item.sTransition)
							{
								de.EnumerationValue = deval;
								break;
							}
						}
					}
				}
				if (p.SubElements.Contains(ETCConstants.CAN_PARAMETER_SDO_COMPLETE))
				{
					IDataElement de = p.SubElements[ETCConstants.CAN_PARAMETER_SDO_COMPLETE];
					// Written as "True"/"False", the form LoadSDOFromConfig parses back with
					// bool.TryParse.
					de.Value = item.bCompleteAccess.ToString();
				}
			}
			catch
			{
			}
			// This block is outside the try above, so an exception while writing the extended
			// parameter reaches the caller.
			if (item.bCompleteAccess || bWriteCompleteType)
			{
				IParameter pext = null;
				lAddress = ETCConstants.ETC_SDO_START_ADDRESS_EXTENDED + iAddress;
				string sType = string.Empty;
				if (item.bCompleteAccess)
				{
					// Complete access uses a byte array sized from the bit size: 64 bits give
					// "std:ARRAY[0..7] OF BYTE"; REAL and REAL32 map to std:REAL, while REAL64 and
					// LREAL map to std:LREAL.
					sType = string.Format("std:ARRAY[0..{0}] OF BYTE", (item.uiSize / 8) - 1);
				}
				else
				{
					switch (item.sDataType.ToLowerInvariant())
					{
						case "real":
						case "real32":
							sType = "std:REAL";
							break;
						case "real64":
						case "lreal":
							sType = "std:LREAL";
							break;
					}
				}
				if (paramset.Contains(lAddress))
				{
					pext = paramset.GetParameter(lAddress);
					string pType = "std:" + pext.GetTypeString();
					// A name, description or type change causes the extended parameter to be
					// recreated instead of reused.
					if (pext.VisibleName != nameString || pext.Description != item.sComment || pType != sType)
					{
						paramset.RemoveParameter(lAddress);
						pext = null;
					}
				}
				if (pext == null)
				{
					pext = paramset.AddParameter(lAddress, strHint, strDesc, AccessRight.Read, rightNeeded, ChannelType.None, sType, section);
				}
				if (pext != null)
				{
					if (item.bCompleteAccess)
					{
						// Complete-access values are stored in brackets, which LoadSDOFromConfig
						// strips again; REAL values are stored as they are.
						pext.Value = "[" + item.sValue + "]";
					}
					else
					{
						pext.Value = item.sValue;
					}
				}
			}
            else
            {
                // Entries that need no extended parameter get any leftover one at this position
                // removed.
                lAddress = ETCConstants.ETC_SDO_START_ADDRESS_EXTENDED + iAddress;
                if (paramset.Contains(lAddress))
                {
                    paramset.RemoveParameter(lAddress);
                }
            }
		}

		#endregion sdo lists

		#endregion Helper Methods 
	}
}
