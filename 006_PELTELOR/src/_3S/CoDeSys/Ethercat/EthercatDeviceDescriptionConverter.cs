/*
 * Reads an EtherCAT device description XML stream. It turns each Device element into an ETCDevice,
 * plus ETCModule entries for the modules its slots can hold, and appends all of them to
 * _devdescbuilders. A document whose root is EtherCATModule is handed to ReadEthercatModuleFile
 * instead, after the stream is rewound. For each device the method fills in timeouts, EEPROM data,
 * sync managers, FMMUs, distributed-clock modes, mailbox protocols, watchdog registers and Rx/Tx
 * PDOs, expanding PDOs that declare OSMax into numbered copies. Slot elements pull module types
 * from referenced files and from the description's own Modules section, matched by ModuleClass,
 * and hidden HideType clones are appended before the device itself.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using PELTELOR.ElreVia.Ethercat.EtherCATModuleClass;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.Text;
using System.Collections;

namespace PELTELOR.ElreVia.Ethercat
{
	public partial class EthercatDeviceDescriptionConverter : IDeviceDescriptionConverter
	{
		#region private functions
		/**
		 * Build a list of ETCDevice objects with filename and other information that is contained in the XML file
		 * Additionally build a list of all classes available with information which slots are able to contain modules of these classes
		 * Fill a list with EtherCATModule objects, that contain all modules available in the passed modules module list as well as referenced module libraries
		 * Set module type and name information with data retrieved from the ModuleType lists
		 * Call the creation of ETCDevice objects for all relevant ModuleTypes in the ModuleType list for assignment to the corresponding slot.
		 * This is where ETC device description gets broken down to the device entries.
		 */
		private void ReadEthercatXMLFile(Stream fsSource, string fsName)
		{
			// Any exception raised while reading is caught at the end and thrown again, so the
			// caller sees the failure; devices already appended to _devdescbuilders before it stay
			// there.
			try 
			{
				// The converter from IEC text is fetched once and used below to turn hexadecimal
				// index strings back into UInt16 values for PDOs and their entries.
				IConverterFromIEC convertFromIEC = _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.GetConverterFromIEC();
				XmlTextReader xtrData = new XmlTextReader(fsSource);
				// With no resolver, the reader does not fetch external entities or DTDs referenced
				// by the description.
				xtrData.XmlResolver = null;
				XmlDocument xdocFile = new XmlDocument();
				xdocFile.Load(xtrData);
				// The document indexer returns the first child element of that name, so this tests
				// which root element the file has.
				XmlNode modulecheck = xdocFile["EtherCATModule"];
				if (modulecheck != null)
				{
					// Load consumed the stream, so it is rewound before the module reader parses
					// it again; this needs a seekable stream.
					fsSource.Position = 0;
					ReadEthercatModuleFile(fsSource, fsName);
					return;
				}
				XmlNode EtherCATInfo = xdocFile["EtherCATInfo"];
				if (EtherCATInfo == null)
				{
					// A root that is neither EtherCATModule nor EtherCATInfo is reported, and
					// nothing is added.
					SystemInstances.Engine.MessageService.Error(Strings.NotEtherCATXML);
					xtrData.Close();
						return;
				}
				xtrData.Close();
				xtrData = null;
				// build a list of references to possible module libraries
				List<string> liRefList = new List<string>();
				// Each child of InfoReference contributes its text as a file name. The same list
				// object is shared by every device from this file and is later checked with
				// File.Exists and opened, so relative names resolve against the process working
				// directory.
				XmlNode ecRefInfo = EtherCATInfo["InfoReference"];
				if (ecRefInfo != null)
				{
					foreach (XmlNode refNode in ecRefInfo)
					{
						liRefList.Add(refNode.InnerText);
					}
				}
				// Without a Descriptions or Devices element the method ends without adding
				// anything.
				XmlNode ecDescriptions = EtherCATInfo["Descriptions"];
				if (ecDescriptions != null)
				{
					XmlNode dDevices = ecDescriptions["Devices"];
					// The Vendor element is read once per file and used both for each device's
					// vendor Id and name and for the in-memory module document built from local
					// Modules.
					XmlNode ecVendor = EtherCATInfo["Vendor"];
					if (dDevices != null)
					{
						foreach (XmlNode ecDev in dDevices)		//parse "Device" tags
						{
							if (ecDev is XmlComment)					//ignore "Comment" tags
								continue;
							// A fresh builder is made for each Device with product code checking
							// on and visibility on; the Invisible and Type handling below may turn
							// these off.
							ETCDevice devdescbuilder = new ETCDevice();
							devdescbuilder.liInfoReferences = liRefList;
							devdescbuilder.bCheckProductCode = true;
							devdescbuilder.bInvisible = false;
							// The full path is stored in each device and local module; a relative
							// fsName resolves against the working directory.
							string currentPath = System.IO.Path.GetFullPath(fsName);
							devdescbuilder.sFileName = currentPath;
							if (ecDev["Name"] != null)
							{
								//we need the "full name" here and not the "short name" or the "ID"
								devdescbuilder.sfullName = ecDev["Name"].InnerText;
							}
							else
							{
								SystemInstances.Engine.MessageService.Error(
									String.Format(Strings.ErrorXmlNameMissing, fsName));
								// Returning here stops the whole file: devices earlier in the list
								// stay in _devdescbuilders, and later ones are never read.
								return;
							}

							XmlNode ecProfile = ecDev["Profile"];
							XmlNode ecDeviceInfo = ecDev["Info"];
							if (ecDeviceInfo != null)
							{
								XmlNode ecStateMachine = ecDeviceInfo["StateMachine"];
								if (ecStateMachine != null)
								{
									XmlNode ecTimeout = ecStateMachine["Timeout"];
									if (ecTimeout != null)
									{
										XmlNode ecPreOpTimeout = ecTimeout["PreopTimeout"];
										if (ecPreOpTimeout != null)
										{
											// UInt32.TryParse writes 0 to the field when the text
											// is not a plain decimal number, so a malformed
											// timeout becomes 0.
											UInt32.TryParse(ecPreOpTimeout.InnerText, out devdescbuilder.uiPreOpTimeout);
										}
										XmlNode ecSafeOpTimeout = ecTimeout["SafeopOpTimeout"];
										if (ecSafeOpTimeout != null)
										{
											UInt32.TryParse(ecSafeOpTimeout.InnerText, out devdescbuilder.uiSafeOpTimeout);
										}
										XmlNode ecBackToInitTimeout = ecTimeout["BackToInitTimeout"];
										if (ecBackToInitTimeout != null)
										{
											UInt32.TryParse(ecBackToInitTimeout.InnerText, out devdescbuilder.uiBackToInitTimeout);
										}
										XmlNode ecBackToSafeopTimeout = ecTimeout["BackToSafeopTimeout"];
										if (ecBackToSafeopTimeout != null)
										{
											UInt32.TryParse(ecBackToSafeopTimeout.InnerText, out devdescbuilder.uiBackToSafeopTimeout);
										}
									}
								}
								XmlNode ecMailbox = ecDeviceInfo["Mailbox"];
								if (ecMailbox != null)
								{
									XmlNode ecMailboxTimeout = ecMailbox["Timeout"];
									if (ecMailboxTimeout != null)
									{
										XmlNode ecResponseTimeout = ecMailboxTimeout["ResponseTimeout"];
										if (ecResponseTimeout != null)
										{
											UInt32.TryParse(ecResponseTimeout.InnerText, out devdescbuilder.uiMailboxTimeout);
										}
									}
								}
							}
							// Eeprom BootStrap and ConfigData text is turned into byte data by
							// GetBytes, while ByteSize is parsed as a decimal number.
							XmlNode ecEEPRom = ecDev["Eeprom"];
							if (ecEEPRom != null)
							{
								XmlNode ecEEPRomBootStrap = ecEEPRom["BootStrap"];
								if (ecEEPRomBootStrap != null)
								{
									Int32 retSize = 0;
									devdescbuilder.uiEepromBootstrap = EthercatDeviceDescriptionConverter.GetBytes(ecEEPRomBootStrap.InnerText, out retSize);
								}
								XmlNode ecEEPRomByteSize = ecEEPRom["ByteSize"];
								if (ecEEPRomByteSize != null)
								{
									UInt32.TryParse(ecEEPRomByteSize.InnerText, out devdescbuilder.uiEepromByteSize);
								}
								XmlNode ecEEPRomConfigData = ecEEPRom["ConfigData"];
								if (ecEEPRomConfigData != null)
								{
									Int32 retSize = 0;
									devdescbuilder.uiEepromConfigData = EthercatDeviceDescriptionConverter.GetBytes(ecEEPRomConfigData.InnerText, out retSize);
								}
							}

							// Stays null when the device has no Profile, Dictionary or DataTypes,
							// which disables the DT type lookup in the PDO entries below.
							XmlNodeList dfDataTypes = null;
							if (ecProfile != null)
							{
								XmlNode ecDictionaryFile = ecProfile["DictionaryFile"];
								if (ecDictionaryFile != null)
								{
									devdescbuilder.stDictionaryFile = ecDictionaryFile.InnerText;
								}
								XmlNode ecDictionary = ecProfile["Dictionary"];
								if (ecDictionary != null)
								{
									XmlNode dfDataTypesNode = ecDictionary["DataTypes"];
									if (dfDataTypesNode != null)
									{
										// Only direct DataType children are selected; PDO entries
										// later match their DataType text against each one's Name.
										dfDataTypes = dfDataTypesNode.SelectNodes("DataType");							
									} 
								}
							}
							// Physics is kept as raw text; at the end it decides whether HideType
							// clones are made.
							if (ecDev.Attributes["Physics"] != null)
							{
								devdescbuilder.sdevicePhys = ecDev.Attributes["Physics"].Value;
							}
							// ignore Invisible tags, otherwise ignore Product Code in future
							if (ecDev.Attributes["Invisible"] != null)
							{
								// Only the exact value "1" counts as invisible, and it also turns
								// off the product code check; any other value leaves
								// bCheckProductCode as it was.
								if (ecDev.Attributes["Invisible"].Value == "1")
								{
									devdescbuilder.bCheckProductCode = false;
									devdescbuilder.bInvisible = true;
								}
								else
								{
									devdescbuilder.bInvisible = false;
								}
							}





							//8 hex = 32 bits here, pure binary values are currently not supported anyway
							if (ecVendor["Id"] != null && ecVendor["Name"] != null)
							{
								// Leading '0' characters of the converted Id are trimmed, so text
								// such as 00000002 yields 2, and an Id made only of zeros yields
								// an empty string.
								devdescbuilder.sID = EthercatDeviceDescriptionConverter.GetStringValueHex(ecVendor["Id"].InnerText).TrimStart(new Char[] { '0' });
								devdescbuilder.sVendorName = ecVendor["Name"].InnerText;	
							}
						
							// The Name read again here fills sName with the same text as sfullName
							// above.
							XmlNode ecName = ecDev["Name"];
							if (ecName != null)
							{
								devdescbuilder.sName = ecName.InnerText;					//Name of the device
							}

							XmlNode ecType = ecDev["Type"];
							if (ecType != null)
							{
								devdescbuilder.sInstanceName = ecType.InnerText;			//instance name of the device
								if (devdescbuilder.sInstanceName == string.Empty)
									devdescbuilder.sInstanceName = devdescbuilder.sName;	//if no instance name then use type
								
								XmlAttribute tmpAttrib = ecType.Attributes["ProductCode"];
								if (tmpAttrib != null)
								{
									// A present ProductCode leaves bCheckProductCode as set above;
									// only its absence turns checking off here.
									devdescbuilder.sProductCode = EthercatDeviceDescriptionConverter.GetStringValueHex(tmpAttrib.Value);			//ID
								}
								else
								{
									//some devices don't have product codes, so don't check them,
									//if there is no product code use name as ID
									//This is a fail safe mechanism, since we don't have modified EtherCATInfo.xml
									//files for each ESI with older product code missing.
									devdescbuilder.bCheckProductCode = false;
									// A code derived by genProductID from the device name takes
									// the place of the missing attribute, so such devices still
									// carry a product code string.
									String safetyID = genProductID (devdescbuilder.sName);
									devdescbuilder.sProductCode = safetyID;
								}
								tmpAttrib = ecType.Attributes["RevisionNo"];
								if (tmpAttrib != null)
								{
									devdescbuilder.sProductRevisionNo = EthercatDeviceDescriptionConverter.GetStringValueHex(tmpAttrib.Value); 		//new
								}
								tmpAttrib = ecType.Attributes["ProductRevision"];
                                if (tmpAttrib != null)
                                {
                                    devdescbuilder.sProductRevision = EthercatDeviceDescriptionConverter.GetStringValueHex(tmpAttrib.Value);			//Version
                                }
                                tmpAttrib = ecType.Attributes["SerialNo"];
                                if (tmpAttrib != null)
                                {
                                    // Whatever is stored here is replaced by "0" right after this
                                    // block, whenever a Type element exists.
                                    devdescbuilder.sSerialNo = EthercatDeviceDescriptionConverter.GetStringValueHex(tmpAttrib.Value);					//new
                                }
                                //http://ethercat.org/aliasflag
                                //In previous versions of this document, a warning was given 
                                //for the SerialNo attribute of the Type element. The SerialNo attribute should 
                                //now be used to control the usage of the EtherCAT aliased bus master configuration. 
                                //If defined it has to be "0".
                                devdescbuilder.sSerialNo = "0";
								// Check Product code only if Attribute is set to "EQ"
								// ignore Invisible tags
								tmpAttrib = ecType.Attributes["CheckProductCode"];
								if (tmpAttrib != null)
								{
									// Only the value eq, in any case, keeps product checking
									// (bNoProductCheck false); every other value sets it true, and
									// with no attribute the field keeps its prior value.
									devdescbuilder.bNoProductCheck = ((tmpAttrib.Value.ToLowerInvariant() == "eq") ? false : true);
								}
							}
						
							//Only read "Sm" and "Fmmu" tags here, "Su" tag is ignored
							//Sync Master
							XmlNodeList ecSMList = ecDev.SelectNodes("Sm");
							// The count includes every Sm element, whatever its type.
							devdescbuilder.nNumberofSYNCMs = ecSMList.Count;
							foreach (XmlNode ecSm in ecSMList)
							{
								ETCSM tmpEtcSm = new ETCSM();
								if (ecSm.Attributes["MinSize"]!= null)
								{
									// Hexadecimal sizes written as #x... become IEC literals, e.g.
									// #x100 becomes 16#100; decimal text passes through unchanged.
									tmpEtcSm.sMinSize = ecSm.Attributes["MinSize"].Value.Replace("#x","16#");
								}
								if (ecSm.Attributes["MaxSize"]!= null)
								{
									tmpEtcSm.sMaxSize = ecSm.Attributes["MaxSize"].Value.Replace("#x","16#");
								}
								if (ecSm.Attributes["DefaultSize"]!= null)
								{
									tmpEtcSm.sDefaultSize = ecSm.Attributes["DefaultSize"].Value.Replace("#x","16#");
								}
								if (ecSm.Attributes["StartAddress"]!= null)
								{
									tmpEtcSm.sStartAddress = EthercatDeviceDescriptionConverter.GetStringValueHex(ecSm.Attributes["StartAddress"].Value);
								}
								if (ecSm.Attributes["ControlByte"]!= null)
								{
									tmpEtcSm.sControlByte = EthercatDeviceDescriptionConverter.GetStringValueHex(ecSm.Attributes["ControlByte"].Value);
								}
								if (ecSm.Attributes["Enable"]!= null)
								{
									tmpEtcSm.sEnable = ecSm.Attributes["Enable"].Value;
								}
								// The Sm element's own text, such as MBoxIn, is stored as its
								// type.
								tmpEtcSm.sType = ecSm.InnerText;

								// Counts mailbox sync managers case-insensitively: one MBoxIn plus
								// one MBoxOut gives uiMlbxEntries 2.
								if(tmpEtcSm.sType.ToUpperInvariant() == "MBOXIN" || tmpEtcSm.sType.ToUpperInvariant() == "MBOXOUT")
									devdescbuilder.uiMlbxEntries += 1;

								devdescbuilder.sm.Add(tmpEtcSm);
							}

							XmlNodeList ecFMMUList = ecDev.SelectNodes("Fmmu");
							// nNumberofFMMUs counts Fmmu elements; each is stored with its text as
							// type.
							devdescbuilder.nNumberofFMMUs = ecFMMUList.Count;
							foreach (XmlNode ecFmmu in ecFMMUList)
							{
								ETCFMMU tmpEtcFmmu = new ETCFMMU();
								if(ecFmmu.Attributes["OpOnly"] != null)
								{
									tmpEtcFmmu.sOpOnly = ecFmmu.Attributes["OpOnly"].Value;
								}
								tmpEtcFmmu.sType = ecFmmu.InnerText;
								// An MBoxState FMMU also sets the mailbox-state flag; its type
								// text is stored like any other.
								if(ecFmmu.InnerText.ToUpperInvariant() == "MBOXSTATE")
									devdescbuilder.bhasMailboxState = true;
								if(ecFmmu.Attributes["Sm"]!= null)
								{
									tmpEtcFmmu.sSm = ecFmmu.Attributes["Sm"].Value;
								}
								if(ecFmmu.Attributes["Su"] != null)
								{	
									tmpEtcFmmu.sSu = ecFmmu.Attributes["Su"].Value;
								}
								devdescbuilder.fmmu.Add(tmpEtcFmmu);

							}
							// Each OpMode under Dc becomes one DCOPMODE carrying its Name, Desc
							// and AssignActivate text.
							XmlNode dcDc = ecDev.SelectSingleNode("Dc");
							if (dcDc != null)
							{
								XmlNodeList ecOpModeList = dcDc.SelectNodes("OpMode");
								foreach (XmlNode ecOpMode in ecOpModeList)
								{
									DCOPMODE tmpEtcOpMode = new DCOPMODE();
									if (ecOpMode["Name"].InnerText != null && ecOpMode["Name"].InnerText != null)
									{
										tmpEtcOpMode.sName = ecOpMode["Name"].InnerText;
									}
									if (ecOpMode["Desc"].InnerText != null && ecOpMode["Desc"].InnerText != null)
									{
										tmpEtcOpMode.sDesc = ecOpMode["Desc"].InnerText;
									}
									if (ecOpMode["AssignActivate"].InnerText != null && ecOpMode["AssignActivate"].InnerText != null)
									{
										tmpEtcOpMode.sAssignActivate = ecOpMode["AssignActivate"].InnerText;
									}
									devdescbuilder.dc.Add(tmpEtcOpMode);
								}
							}

							XmlNode mlbxMailBox = ecDev.SelectSingleNode("Mailbox");
							if (mlbxMailBox != null)
							{
								// One MLBX is built per Mailbox element; stEDSFile starts empty,
								// so devices without a CoE EdsFile attribute still hold a non-null
								// value.
								MLBX stTempMBX = new MLBX();
								stTempMBX.stEDSFile = String.Empty;
							
								XmlNode ecEoE = mlbxMailBox["EoE"];
								if (ecEoE != null)
								{
									if (ecEoE.Attributes ["SdoInfo"] != null)
									{
										// If both EoE and CoE give SdoInfo, the CoE value read
										// next replaces this one.
										stTempMBX.sSdoInfo = ecEoE.Attributes ["SdoInfo"].Value;
									}
								}

								XmlNode ecCoE = mlbxMailBox["CoE"];
								if (ecCoE != null)
								{
									if (ecCoE.Attributes ["SdoInfo"] != null)					//Mailbox(yes/no)
									{
										stTempMBX.sSdoInfo = ecCoE.Attributes ["SdoInfo"].Value;
									}
									if (ecCoE.Attributes ["DS402Channels"] != null)
									{
										stTempMBX.sDS402Channels = ecCoE.Attributes ["DS402Channels"].Value;
									}
									if (ecCoE.Attributes ["PdoAssign"] != null)
									{
										stTempMBX.sPdoAssign = ecCoE.Attributes ["PdoAssign"].Value;
									}
									if (ecCoE.Attributes ["PdoConfig"] != null)
									{
										stTempMBX.sPdoConfig = ecCoE.Attributes ["PdoConfig"].Value;	
									}
									if (ecCoE.Attributes["EdsFile"] != null)
									{
										stTempMBX.stEDSFile = ecCoE.Attributes["EdsFile"].Value;
									}
									if (ecCoE.Attributes ["CompleteAccess"] != null)			//new
									{
										stTempMBX.sCompleteAccess = ecCoE.Attributes ["CompleteAccess"].Value;
									}


									XmlNodeList ecInitCmdList = ecCoE.SelectNodes("InitCmd");
									// The array is sized by the number of InitCmd elements and
									// filled in document order through cntCoe.
									stTempMBX.CoeInitcomand = new XMLCOEINITCMDS[ecInitCmdList.Count];
									Int32 cntCoe = 0;
							
									foreach (XmlNode ecInitCmd in ecInitCmdList)
									{
										if (ecInitCmd != null)
										{
											stTempMBX.CoeInitcomand[cntCoe] = new XMLCOEINITCMDS();
											if (ecInitCmd.Attributes["CompleteAccess"] != null)
											{
												// The XML boolean forms "1" and "true" (any case)
												// set bCompleteAccess.
												String sCompleteAccess = ecInitCmd.Attributes["CompleteAccess"].InnerText.Trim();
												stTempMBX.CoeInitcomand[cntCoe].bCompleteAccess = sCompleteAccess == "1" || String.Equals(sCompleteAccess, "true", StringComparison.OrdinalIgnoreCase);
											}
											if (ecInitCmd["Transition"].InnerText != null)
											{
												stTempMBX.CoeInitcomand[cntCoe].sTransition = ecInitCmd["Transition"].InnerText;
											}
											if (ecInitCmd["Index"].InnerText != null)
											{
												// Index and SubIndex are converted to IEC hex text
												// by HexParseString, while Transition and Data are
												// kept as written.
												stTempMBX.CoeInitcomand[cntCoe].sIndex = XmlStrToIecStrConv.HexParseString(ecInitCmd["Index"].InnerText);
											}
											if (ecInitCmd["SubIndex"].InnerText != null)
											{
												stTempMBX.CoeInitcomand[cntCoe].sSubIndex = XmlStrToIecStrConv.HexParseString(ecInitCmd["SubIndex"].InnerText);
											}
											if (ecInitCmd["Data"].InnerText != null)
											{
												stTempMBX.CoeInitcomand[cntCoe].sData = ecInitCmd["Data"].InnerText;
											}
											if (ecInitCmd["Comment"] != null && ecInitCmd["Comment"].InnerText != null)
											{
												stTempMBX.CoeInitcomand[cntCoe].sComment = ecInitCmd["Comment"].InnerText;
											}
									
											cntCoe++;
										}
									}
								}
								XmlNode ecSoE = mlbxMailBox["SoE"];
								if (ecSoE != null)
								{
									// SoE is read after CoE, so its sPdoConfig "1" replaces any
									// PdoConfig taken from a CoE element of the same mailbox.
									stTempMBX.bIsSoE = true;
									stTempMBX.sPdoConfig = "1";	// to avoid two rows in the IO-Parameters table (see ETCProcessImage.cs)

									XmlNodeList ecInitCmdList = ecSoE.SelectNodes("InitCmd");
									// SoE init commands are collected the same way as the CoE
									// ones, sized by their count and filled in order through
									// cntSoe.
									stTempMBX.SoeInitcomand = new SOEINITCMDS[ecInitCmdList.Count];
									Int32 cntSoe = 0;
							
									foreach (XmlNode ecInitCmd in ecInitCmdList)
									{
										if (ecInitCmd != null)
										{
											stTempMBX.SoeInitcomand[cntSoe] = new SOEINITCMDS();
											if (ecInitCmd.Attributes["Chn"] != null)
											{
												// A Chn that is not a decimal integer leaves iChn 0
												// through TryParse.
												Int32.TryParse(ecInitCmd.Attributes["Chn"].InnerText, out stTempMBX.SoeInitcomand[cntSoe].iChn);
											}
											if (ecInitCmd["Transition"].InnerText != null)
											{
												stTempMBX.SoeInitcomand[cntSoe].sTransition = ecInitCmd["Transition"].InnerText;
											}
											if (ecInitCmd["IDN"].InnerText != null)
											{
												stTempMBX.SoeInitcomand[cntSoe].sIDN = XmlStrToIecStrConv.HexParseString(ecInitCmd["IDN"].InnerText);
											}
											if (ecInitCmd["Data"].InnerText != null)
											{
												stTempMBX.SoeInitcomand[cntSoe].sData = ecInitCmd["Data"].InnerText;
											}
											if (ecInitCmd["Comment"] != null && ecInitCmd["Comment"].InnerText != null)
											{
												stTempMBX.SoeInitcomand[cntSoe].sComment = ecInitCmd["Comment"].InnerText;
											}

											cntSoe++;
										}
									}
								}

								devdescbuilder.mlbx.Add(stTempMBX);
							}

							// read WatchDog information
							XmlNode watchdogNode = ecDev.SelectSingleNode ("ESC");
							if (watchdogNode != null) 
							{
								WATCHDOG stWD		= new WATCHDOG ();
								XmlNode node = watchdogNode["Reg0400"];
								if (node != null && node.InnerText != null) 
								{
									// Each register value gets the 16# prefix, forming an IEC hex
									// literal from the GetStringValueHex result.
									stWD.stReg0400	= "16#" + GetStringValueHex(node.InnerText);
								}
								node = watchdogNode["Reg0410"];
								if (node != null && node.InnerText != null) 
								{
									stWD.stReg0410	= "16#" + GetStringValueHex(node.InnerText);
								}
								node = watchdogNode["Reg0420"];
								if (node != null && node.InnerText != null) 
								{
									stWD.stReg0420	= "16#" + GetStringValueHex(node.InnerText);
								}
								devdescbuilder.watchdog.Add (stWD);
							}
					
							// read RXPDO's and TXPDO's
							// attention: RXPDO = PDO for RX direction (=output of external device -> input for CoDeSys)
							// TXPDO = PDO for TX direction (=input of external device -> output for CoDeSys)
							// read Rxpdo
							XmlNodeList ecRxPDOList = ecDev.SelectNodes("RxPdo");
							// nNumberofRxPDOs counts RxPdo elements as written; PDOs with OSMax
							// add more entries to rxpdo than this count.
							devdescbuilder.nNumberofRxPDOs = ecRxPDOList.Count;
							foreach (XmlNode ecRxPDO in ecRxPDOList)
							{
								Int32 countOS = 0;		// how often OS was specified (--> number of same RxPDOs to create)
								Int32 iIdxInc = 0;	
								RXTXPDO tmpRxPDO = new RXTXPDO();
								tmpRxPDO.Type = PDOTYPE.RX;
								// bSetSm records that Sm was given. This enables the default-size
								// totals and later stamps each entry's sDefault with the Sm
								// number.
								Boolean bSetSm = false;
								if (ecRxPDO.Attributes ["Fixed"] != null)
								{
									if (ecRxPDO.Attributes ["Fixed"].Value == "1")
									{
										tmpRxPDO.bFixed = true;
									}
									else 
									{
										tmpRxPDO.bFixed = false;
									}
								}
								if (ecRxPDO.Attributes ["Mandatory"] != null)
								{
									if (ecRxPDO.Attributes ["Mandatory"].Value == "1")
									{
										tmpRxPDO.bMandatory = true;
									}
									else
									{
										tmpRxPDO.bMandatory = false;
									}
								}
								if (ecRxPDO.Attributes ["Virtual"] != null)
								{
									if (ecRxPDO.Attributes ["Virtual"].Value == "1")
									{
										tmpRxPDO.bVirtual = true;
									}
									else 
									{
										tmpRxPDO.bVirtual = false;
									}
								}


								// Only PDOs with an Sm attribute feed the default output size. If
								// the Sm text is not a number, the error is reported and iSm keeps
								// its previous value, but bSetSm is still set.
								if (ecRxPDO.Attributes ["Sm"] != null)
								{
									try
									{
										tmpRxPDO.iSm = Convert.ToInt16(ecRxPDO.Attributes["Sm"].Value);
									}
									catch (Exception ex)
									{
										SystemInstances.Engine.MessageService.Error(ex.ToString());
									}
									bSetSm=true;
									// This pass over the entries only feeds the default totals;
									// the full entry records are built in a second pass further
									// down.
									XmlNodeList ecEntryList = ecRxPDO.SelectNodes("Entry");

									foreach (XmlNode ecEntry in ecEntryList)
									{
										if (ecEntry != null)
										{
											if (ecEntry["BitLen"] != null && ecEntry["BitLen"].InnerText != null)
											{
												try 
												{
													// Bit lengths of all entries of all such RxPdos are
													// summed, e.g. entries of 8 and 16 bits give 24. A
													// BitLen in #x form or above 65535 throws and is
													// reported instead. sdefaultOutputDesc ends with the
													// Name of the last entry seen.
													devdescbuilder.uidefaultOutputBitsize += (UInt16)(Convert.ToUInt16(ecEntry["BitLen"].InnerText));
												}
												catch (Exception ex)
												{
													SystemInstances.Engine.MessageService.Error(ex.ToString());
												}
											}
											if (ecEntry["Name"] != null && ecEntry["Name"].InnerText != null)
											{
												devdescbuilder.sdefaultOutputDesc = ecEntry["Name"].InnerText;
											}
										}
									}						
								}
								if (ecRxPDO.Attributes ["Su"] != null)
								{
									try
									{
										tmpRxPDO.iSu = Convert.ToInt16(ecRxPDO.Attributes["Su"].Value);
									}
									catch (Exception ex)
									{
										SystemInstances.Engine.MessageService.Error(ex.ToString());
									}
								}
								else
								{
									// Without Su, the sync unit copies iSm, which is the parsed Sm
									// or whatever value a new RXTXPDO starts with.
									tmpRxPDO.iSu = tmpRxPDO.iSm;
								}
								if (ecRxPDO["Index"] != null && ecRxPDO["Index"].InnerText != null)
								{
									// The PDO index goes from ESI hex text to IEC text and back to
									// a number, so uiIndex holds the numeric index that the OS
									// copies below step from.
									String DevIndex = XmlStrToIecStrConv.HexParseString (ecRxPDO["Index"].InnerText);
									UInt16 IndexUint16;
									ConvertHelper.ConvertToUInt16(convertFromIEC, DevIndex, out IndexUint16);
									tmpRxPDO.uiIndex = IndexUint16;
								}
								if (ecRxPDO["Name"] != null && ecRxPDO["Name"].InnerText != null)
								{
									tmpRxPDO.sName = ecRxPDO["Name"].InnerText;
								}
								if (ecRxPDO.Attributes ["OSMax"] != null && ecRxPDO.Attributes ["OSMax"].InnerText != null)
								{
									// A missing or non-numeric OSMax leaves countOS 0, which means
									// the PDO is added once, as read.
									Int32.TryParse(ecRxPDO.Attributes ["OSMax"].InnerText, out countOS);
								}
								if (ecRxPDO.Attributes ["OSIndexInc"] != null && ecRxPDO.Attributes ["OSIndexInc"].InnerText != null)
								{
									Int32.TryParse(ecRxPDO.Attributes ["OSIndexInc"].InnerText, out iIdxInc);
								}
								XmlNodeList ecExcludeList = ecRxPDO.SelectNodes("Exclude");
								tmpRxPDO.iExcludeCount = ecExcludeList.Count;
								tmpRxPDO.Exclude = new String [ecExcludeList.Count];
								Int32 cntExclude = 0;

								foreach (XmlNode ecExclude in ecExcludeList)
								{
									if (ecExclude.InnerText != null)
									{
										// Exclude entries are stored as IEC hex text in document
										// order.
										tmpRxPDO.Exclude [cntExclude] = XmlStrToIecStrConv.HexParseString (ecExclude.InnerText);
										cntExclude++;
									}
								}
								// Second pass over the same Entry elements; it builds one
								// XMLPDOENTRY each, in document order.
								XmlNodeList ecPdoEntryList = ecRxPDO.SelectNodes("Entry");
								Int32 cntPdoEntry = 0;
								tmpRxPDO.iPdoEntryCount = ecPdoEntryList.Count;
								tmpRxPDO.Entry = new XMLPDOENTRY[tmpRxPDO.iPdoEntryCount];

								foreach (XmlNode ecPdoEntry in ecPdoEntryList)
								{

									if (ecPdoEntry != null)
									{
										tmpRxPDO.Entry[cntPdoEntry] = new XMLPDOENTRY();
										if (ecPdoEntry["Index"].InnerText != null && ecPdoEntry["Index"].InnerText != null)
										{
											tmpRxPDO.Entry [cntPdoEntry].sIndex = XmlStrToIecStrConv.HexParseString(ecPdoEntry ["Index"].InnerText);
										}
										if (ecPdoEntry["BitLen"] != null && ecPdoEntry["BitLen"].InnerText != null)
										{
											// BitLen also passes through HexParseString, so sSize
											// holds IEC text rather than a number.
											tmpRxPDO.Entry[cntPdoEntry].sSize = XmlStrToIecStrConv.HexParseString(ecPdoEntry["BitLen"].InnerText);
										}
										// Write Name only if Index is not 0.
										// In this case Name refers to the Preceding Gap
										// A PDO Entry with Index 0 has syntax <Index>#x0</Index>
										// notation <Index>#x00</Index> seems to not exist
										if (tmpRxPDO.Entry [cntPdoEntry].sIndex != "16#0" && tmpRxPDO.Entry [cntPdoEntry].sIndex != "0")
										{
											if(ecPdoEntry["Name"] != null && ecPdoEntry["Name"].InnerText != null)
											{
												tmpRxPDO.Entry [cntPdoEntry].sName = ecPdoEntry["Name"].InnerText; //Variable name PDOs
											}

										}
										if (ecPdoEntry["DataType"] != null && ecPdoEntry["DataType"].InnerText != null)
										{
											String strType = ecPdoEntry["DataType"].InnerText;
											// Type names starting with DT, in any case, are looked
											// up once in the device dictionary: the first DataType
											// with the same Name and a BaseType replaces strType.
											// For example, a DT type with BaseType UINT is
											// converted as UINT. A BaseType that is itself a DT
											// name is not resolved further.
											if (strType.ToUpperInvariant().StartsWith("DT") && dfDataTypes != null)
											{
												foreach (XmlNode dtNode in dfDataTypes)
												{
													XmlNode dtName = dtNode["Name"];
													if (dtName.InnerText == strType)
													{
														XmlNode dtBaseType = dtNode["BaseType"];
														if (dtBaseType != null && dtBaseType.InnerText != null)
														{
															strType = dtBaseType.InnerText;
															break;
														}
													}
												}
											}
											tmpRxPDO.Entry [cntPdoEntry].sDataType = InOutType.ConvertTypes (strType);
										}
										if (ecPdoEntry["SubIndex"] != null && ecPdoEntry["SubIndex"].InnerText != null)
										{
											tmpRxPDO.Entry [cntPdoEntry].sSubIndex = XmlStrToIecStrConv.HexParseString (ecPdoEntry["SubIndex"].InnerText);
										}
										if (ecPdoEntry["Comment"] != null && ecPdoEntry["Comment"].InnerText != null)
										{
											tmpRxPDO.Entry [cntPdoEntry].sComment = ecPdoEntry["Comment"].InnerText;
										}
										if (bSetSm)
										{
											// The Sm number becomes each entry's default text,
											// e.g. Sm 2 gives "2"; OS copies after the first clear
											// it again.
											tmpRxPDO.Entry[cntPdoEntry].sDefault = Convert.ToString(tmpRxPDO.iSm);
										}


						
							
										cntPdoEntry++;
										}
								}
								// Example with OSMax 3, OSIndexInc 1, PDO index 0x1600 named Out
								// and one entry at 0x7000: three PDOs are added with uiIndex
								// 0x1600, 0x1601 and 0x1602, named Out 0, Out 1 and Out 2. Their
								// entries get indices 0x7000, 0x7001 and 0x7002 and the same name
								// suffixes. uiIndex always steps by one, while entry indices step
								// by OSIndexInc.
								if (countOS > 0)													// OS -> Create the actually specified PDO count
								{
									// This converter writes the shifted entry indices back as
									// hexadecimal IEC text.
									IConverterToIEC converter = _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
									for (Int32 cntOS = 0; cntOS < countOS; cntOS++)
									{
										RXTXPDO tmpRxPDOOS = new RXTXPDO();
										tmpRxPDOOS.Clone(tmpRxPDO);
										tmpRxPDOOS.uiIndex += (UInt32)cntOS;
										tmpRxPDOOS.sName = tmpRxPDOOS.sName + " " + cntOS.ToString();
										if (cntOS > 0)
										{
											// Only the first copy keeps the Sm assignment; later
											// copies get -1 and an empty sDefault on every entry.
											tmpRxPDOOS.iSm = -1;
										}
										foreach(XMLPDOENTRY s in tmpRxPDOOS.Entry)
										{

											UInt16 IndexUint16;
											ConvertHelper.ConvertToUInt16(convertFromIEC, s.sIndex, out IndexUint16);
											// The shift is cntOS times OSIndexInc, truncated to 16
											// bits.
											IndexUint16 += (UInt16)(cntOS * iIdxInc);
											s.sIndex = converter.GetInteger(IndexUint16, TypeClass.UInt);
											s.sName = s.sName + " " + cntOS.ToString();
											if (cntOS > 0)
											{
												s.sDefault = String.Empty;
											}
										}
										devdescbuilder.rxpdo.Add(tmpRxPDOOS);
									}
								}
								else
								{
									// Without OSMax the PDO is added unchanged, keeping its
									// original name.
									devdescbuilder.rxpdo.Add(tmpRxPDO);
								}
							}
					
							// read Txpdo
							XmlNodeList ecTxPDOList = ecDev.SelectNodes("TxPdo");
							// The TxPdo section mirrors the RxPdo handling above, with its totals
							// going to uidefaultInputBitsize and sdefaultInputputDesc.
							devdescbuilder.nNumberofTxPDOs = ecTxPDOList.Count;
							foreach (XmlNode ecTxPDO in ecTxPDOList)
							{
								Int32 countOS = 0;			// how often OS was specified (--> number of same TxPDOs to create)
								Int32 iIdxInc = 0;
								RXTXPDO tmpTxPDO = new RXTXPDO();
								Boolean bSetSm = false;
								tmpTxPDO.Type = PDOTYPE.TX;
								if (ecTxPDO.Attributes ["Fixed"] != null)
								{
									if (ecTxPDO.Attributes ["Fixed"].Value == "1")
									{
										tmpTxPDO.bFixed = true;
									}
									else 
									{
										tmpTxPDO.bFixed = false;
									}
								}
								if (ecTxPDO.Attributes ["Mandatory"] != null)
								{
									if (ecTxPDO.Attributes ["Mandatory"].Value == "1")
									{
										tmpTxPDO.bMandatory = true;
									}
									else
									{
										tmpTxPDO.bMandatory = false;
									}
								}
								if (ecTxPDO.Attributes ["Virtual"] != null)
								{
									if (ecTxPDO.Attributes ["Virtual"].Value == "1")
									{
										tmpTxPDO.bVirtual = true;
									}
									else 
									{
										tmpTxPDO.bVirtual = false;
									}
								}

								if (ecTxPDO.Attributes ["Sm"] != null)
								{
									try
									{
										// As for RxPdo, a non-numeric Sm is reported and bSetSm is
										// still set.
										tmpTxPDO.iSm = Convert.ToInt16(ecTxPDO.Attributes["Sm"].Value);
									}
									catch (Exception ex)
									{
										SystemInstances.Engine.MessageService.Error(ex.ToString());
									}
									bSetSm=true;
									XmlNodeList ecEntryList = ecTxPDO.SelectNodes("Entry");

									foreach (XmlNode ecEntry in ecEntryList)
									{
										if (ecEntry != null)
										{
											if (ecEntry["BitLen"] != null && ecEntry["BitLen"].InnerText != null)
											{
												try 
												{
													// Tx entry bit lengths are summed into
													// uidefaultInputBitsize across all TxPdos that have
													// Sm.
													devdescbuilder.uidefaultInputBitsize += (UInt16)(Convert.ToUInt16(ecEntry["BitLen"].InnerText));
												}
												catch (Exception ex)
												{
													SystemInstances.Engine.MessageService.Error(ex.ToString());
												}
											}
											if (ecEntry["Name"] != null && ecEntry["Name"].InnerText != null)
											{
												devdescbuilder.sdefaultInputputDesc = ecEntry["Name"].InnerText;
											}
										}
									}						
								}
								if (ecTxPDO.Attributes ["Su"] != null)
								{
									try
									{
										tmpTxPDO.iSu = Convert.ToInt16(ecTxPDO.Attributes["Su"].Value);
									}
									catch (Exception ex)
									{
										SystemInstances.Engine.MessageService.Error(ex.ToString());
									}
								}
								else
								{
									// Su defaults to the Sm value, as for RxPdo.
									tmpTxPDO.iSu = tmpTxPDO.iSm;
								}
								if (ecTxPDO["Index"] != null && ecTxPDO["Index"].InnerText != null)
								{
									String DevIndex = XmlStrToIecStrConv.HexParseString (ecTxPDO["Index"].InnerText);
									UInt16 IndexUint16;
									ConvertHelper.ConvertToUInt16(convertFromIEC, DevIndex, out IndexUint16);
									tmpTxPDO.uiIndex = IndexUint16;
								}
								if (ecTxPDO["Name"] != null && ecTxPDO["Name"].InnerText != null)
								{
									tmpTxPDO.sName = ecTxPDO["Name"].InnerText;
								}
								if (ecTxPDO.Attributes ["OSMax"] != null && ecTxPDO.Attributes ["OSMax"].InnerText != null)
								{
									// An absent or non-numeric OSMax keeps countOS 0, so one
									// unchanged TxPdo is added.
									Int32.TryParse(ecTxPDO.Attributes ["OSMax"].InnerText, out countOS);
								}
								if (ecTxPDO.Attributes ["OSIndexInc"] != null && ecTxPDO.Attributes ["OSIndexInc"].InnerText != null)
								{
									Int32.TryParse(ecTxPDO.Attributes ["OSIndexInc"].InnerText, out iIdxInc);
								}
								XmlNodeList ecExcludeList = ecTxPDO.SelectNodes("Exclude");
								tmpTxPDO.iExcludeCount = ecExcludeList.Count;
								tmpTxPDO.Exclude = new String [ecExcludeList.Count];
								Int32 cntExclude = 0;

								foreach (XmlNode ecExclude in ecExcludeList)
								{
									if (ecExclude.InnerText != null)
									{
										tmpTxPDO.Exclude [cntExclude] = XmlStrToIecStrConv.HexParseString (ecExclude.InnerText);
										cntExclude++;
									}
								}


								XmlNodeList ecPdoEntryList = ecTxPDO.SelectNodes("Entry");
								Int32 cntPdoEntry = 0;
								tmpTxPDO.iPdoEntryCount = ecPdoEntryList.Count;
								tmpTxPDO.Entry = new XMLPDOENTRY[tmpTxPDO.iPdoEntryCount];
								foreach (XmlNode ecPdoEntry in ecPdoEntryList)
								{
									if (ecPdoEntry != null)
									{
										tmpTxPDO.Entry[cntPdoEntry] = new XMLPDOENTRY();
										if (ecPdoEntry["Index"].InnerText != null && ecPdoEntry["Index"].InnerText != null)
										{
											tmpTxPDO.Entry [cntPdoEntry].sIndex = XmlStrToIecStrConv.HexParseString (ecPdoEntry ["Index"].InnerText);
										}
										if (ecPdoEntry["BitLen"] != null && ecPdoEntry["BitLen"].InnerText != null)
										{
											tmpTxPDO.Entry[cntPdoEntry].sSize = XmlStrToIecStrConv.HexParseString(ecPdoEntry["BitLen"].InnerText);
										}
										// Write Name only if Index is not #x0.
										// In this case Name refers to the Preceding Gap
										// A PDO Entry with Index 0 has syntax <Index>#x0</Index>
										// notation <Index>#x00</Index> seems to not exist
										if (tmpTxPDO.Entry [cntPdoEntry].sIndex != "16#0" && tmpTxPDO.Entry [cntPdoEntry].sIndex != "0")
										{
											if(ecPdoEntry["Name"] != null && ecPdoEntry["Name"].InnerText != null)
											{
												tmpTxPDO.Entry [cntPdoEntry].sName = ecPdoEntry["Name"].InnerText; //Variable name PDOs
											}
										}
										if (ecPdoEntry["DataType"] != null && ecPdoEntry["DataType"].InnerText != null)
										{
											String strType = ecPdoEntry["DataType"].InnerText;
											// DT names resolve through the dictionary once, as in
											// the RxPdo entries.
											if (strType.ToUpperInvariant().StartsWith("DT") && dfDataTypes != null)
											{
												foreach (XmlNode dtNode in dfDataTypes)
												{
													XmlNode dtName = dtNode["Name"];
													if (dtName.InnerText == strType)
													{
														XmlNode dtBaseType = dtNode["BaseType"];
														if (dtBaseType != null && dtBaseType.InnerText != null)
														{
															strType = dtBaseType.InnerText;
															break;
														}
													}
												}
											}
											tmpTxPDO.Entry [cntPdoEntry].sDataType = InOutType.ConvertTypes (strType);
										}
										if (ecPdoEntry["SubIndex"] != null && ecPdoEntry["SubIndex"].InnerText != null)
										{
											tmpTxPDO.Entry [cntPdoEntry].sSubIndex = XmlStrToIecStrConv.HexParseString (ecPdoEntry["SubIndex"].InnerText);
										}
										if (ecPdoEntry["Comment"] != null && ecPdoEntry["Comment"].InnerText != null)
										{
											tmpTxPDO.Entry [cntPdoEntry].sComment = ecPdoEntry["Comment"].InnerText;
										}
										if (bSetSm)
										{
											tmpTxPDO.Entry[cntPdoEntry].sDefault = Convert.ToString(tmpTxPDO.iSm);
										}
										cntPdoEntry++;

									}
								}
								// Same expansion as for RxPdo: copy n gets uiIndex plus n, the
								// name suffix n and entry indices shifted by n times OSIndexInc.
								// From n = 1 on, copies also get iSm -1 and an empty sDefault.
								if (countOS > 0)													// OS -> Create the actually specified PDO count
								{
									IConverterToIEC converter = _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
									for (Int32 cntOS = 0; cntOS < countOS; cntOS++)
									{
										RXTXPDO tmpTxPDOOS = new RXTXPDO();
										tmpTxPDOOS.Clone(tmpTxPDO);
										tmpTxPDOOS.uiIndex += (UInt32)cntOS;
										tmpTxPDOOS.sName = tmpTxPDOOS.sName + " " + cntOS.ToString();
										if (cntOS > 0)
										{
											tmpTxPDOOS.iSm = -1;
										}
										foreach(XMLPDOENTRY s in tmpTxPDOOS.Entry)
										{
											UInt16 IndexUint16;
											ConvertHelper.ConvertToUInt16(convertFromIEC, s.sIndex, out IndexUint16);
											IndexUint16 += (UInt16)(cntOS * iIdxInc);
											s.sIndex = converter.GetInteger(IndexUint16, TypeClass.UInt);
											s.sName = s.sName + " " + cntOS.ToString();
											if (cntOS > 0)
											{
												s.sDefault = String.Empty;
											}
										}
										devdescbuilder.txpdo.Add(tmpTxPDOOS);
									}
								}
								else
								{
									devdescbuilder.txpdo.Add(tmpTxPDO);
								}


							}
							// Slots is read for ModulePdoGroup and Slot children; children with
							// other names are ignored.
							XmlNode ecSlots = ecDev.SelectSingleNode ("Slots");
							if (ecSlots != null)
							{
								foreach (XmlNode ecSlot in ecSlots)
								{
									if (ecSlot.Name == "ModulePdoGroup")
									{
										ETCModulePdoGroup pdo = new ETCModulePdoGroup();
										if (ecSlot.Attributes ["Alignment"] != null)
										{
											pdo.stAlignment = ecSlot.Attributes ["Alignment"].InnerText;
										}
										if (ecSlot.Attributes ["RxPdo"] != null)
										{
											// RxPdo and TxPdo of a group go through ConvertToIEC,
											// while Alignment is kept as written.
											pdo.stRxPdo = this.ConvertToIEC (ecSlot.Attributes ["RxPdo"].InnerText);
										}
										if (ecSlot.Attributes ["TxPdo"] != null)
										{
											pdo.stTxPdo = this.ConvertToIEC (ecSlot.Attributes ["TxPdo"].InnerText);
										}
										devdescbuilder.liModulePdoGroup.Add (pdo);
									}
									if (ecSlot.Name == "Slot")
									{
										ETCSlot tslot = new ETCSlot();
										if (ecSlot.Attributes ["MinInstances"] != null)
										UInt32.TryParse (ecSlot.Attributes ["MinInstances"].InnerText,out tslot.uiMinInstances);
										if (ecSlot.Attributes ["MaxInstances"] != null)
										UInt32.TryParse (ecSlot.Attributes ["MaxInstances"].InnerText,out tslot.uiMaxInstances);
										
										foreach (XmlNode ecMC in ecSlot)
										{
											if (ecMC.Name == "ModuleClass")
											{
												ETCModuleClass tClass = new ETCModuleClass();
												foreach (XmlNode ecInfo in ecMC)
												{
													if (ecInfo.Name == "Class")
													{
														tClass.stClass = ecInfo.InnerText;
													}
													if (ecInfo.Name == "Name")
													{
														NameType name = new NameType();
														name.Value = ecInfo.InnerText;
														// A class Name without LcId gets the fixed LcId
														// "1031".
														if (ecInfo.Attributes ["LcId"] != null)
														{
															name.LcId = ecInfo.Attributes ["LcId"].InnerText;
														}
														else
															name.LcId = "1031";
														tClass.liNames.Add (name);
													}
												}
												tslot.liClasses.Add (tClass);
											}
										}
										devdescbuilder.liSlotInfo.Add (tslot);
										// ecModList collects module libraries keyed by file name.
										// SortedList orders them by that name, which decides which
										// file wins when two define the same module ident below.
										// The list is rebuilt for every Slot.
										SortedList<String, EtherCATModuleClass.EtherCATModule> ecModList = new SortedList<String, EtherCATModuleClass.EtherCATModule>();
										if (devdescbuilder.liInfoReferences != null && devdescbuilder.liInfoReferences.Count > 0)
										{
											foreach (String refFileName in devdescbuilder.liInfoReferences)
											{
												// Referenced files that do not exist are skipped.
												// Each existing one is opened and parsed by
												// ReadModuleFile and added only when parsing returns
												// a result.
												if (File.Exists (refFileName))
												{
													FileStream refFileStream = File.OpenRead (refFileName);
													if (refFileStream != null)
													{
														EtherCATModule refModLib = ReadModuleFile (refFileStream);
														if (refModLib != null)
															ecModList.Add (refFileName, refModLib);
													}
												}
											}
										}
										if (ecDescriptions ["Modules"] != null)				//if local modules are included, they will have an own module vendor
										{
											// Any failure while building or parsing the local
											// modules is caught and ignored, so the slot still
											// uses the referenced libraries.
											try
											{
												// The device file's own Modules are wrapped with its
												// Vendor into a separate EtherCATModule document in
												// memory, so ReadModuleFile can parse them like a
												// module library.
												MemoryStream ms = new MemoryStream();
												XmlTextWriter xtw = new XmlTextWriter(ms, Encoding.UTF8);
												xtw.Formatting = Formatting.Indented;
												xtw.WriteStartDocument(false);
												xtw.WriteStartElement("EtherCATModule");
												if (ecVendor != null)
												{
													xtw.WriteRaw(ecVendor.OuterXml);
												}
												xtw.WriteStartElement("Modules");
												xtw.WriteRaw(ecDescriptions["Modules"].InnerXml);
												xtw.WriteEndElement();
												xtw.WriteEndElement();
												xtw.WriteEndDocument();
												xtw.Flush();
												// GetBuffer may be longer than the written data, so
												// the new stream is limited to ms.Position bytes.
												MemoryStream ms2 = new MemoryStream(ms.GetBuffer(), 0, (Int32)ms.Position);
												EtherCATModule localModules = ReadModuleFile(ms2);
												if (localModules != null)
												{										
													// Every local module is added as an ETCModule
													// without bHide, carrying this file's full path.
													// Because this runs for each Slot, a device with
													// several Slot elements adds these modules once per
													// slot.
													foreach (ModuleType mtype in localModules.Modules)
													{
														ETCModule modbuild = new ETCModule();
														modbuild.Vendor = localModules.Vendor;
														modbuild.Module = mtype;
														modbuild.sFileName = System.IO.Path.GetFullPath(fsName);
														_devdescbuilders.Add(modbuild);
													}
												}
												// The same bytes are parsed a second time for
												// ecModList, keyed by fsName as passed rather than
												// by its full path; the class matching below works
												// on this second result.
												ms2 = new MemoryStream(ms.GetBuffer(), 0, (Int32)ms.Position);
												localModules = ReadModuleFile(ms2);
												if (localModules != null)
												{
													ecModList.Add (fsName, localModules);
												}
												ms.Close();
											}
											catch
											{}
										}
										// ht is keyed by module ident number, so each ident is
										// added at most once per slot. The first match, in slot
										// class order and then file-name order, wins.
										Hashtable ht = new Hashtable();
										foreach (ETCModuleClass supplyClass in tslot.liClasses)
										{
											foreach (KeyValuePair<String, EtherCATModuleClass.EtherCATModule> ecPair in ecModList)
											{
												foreach (ModuleType mType in ecPair.Value.Modules)
												{
													// A module matches a slot class only when its
													// ModuleClass text equals the class text exactly.
													if (mType.Type.ModuleClass == supplyClass.stClass)
													{
														int modnr;
														XMLFileHelper.GetHexValue(mType.Type.ModuleIdent, out modnr);
														if (!ht.Contains(modnr))
														{
															ht.Add(modnr, mType);
															// When the slot class has names, they replace the
															// names of the ModuleType object held in ecModList.
															if(supplyClass.liNames.Count > 0)
															{
																mType.Name = new NameType[supplyClass.liNames.Count];
																supplyClass.liNames.CopyTo (mType.Name);
															}
															ETCModule modbuild = new ETCModule();
															modbuild.Vendor = ecPair.Value.Vendor;
															modbuild.Module = mType;
															modbuild.sFileName = ecPair.Key;
															// Modules reached through a slot are added hidden
															// and carry the file name they came from.
															modbuild.bHide = true;
															_devdescbuilders.Add (modbuild);
														}	
													}
												}
											}
										}
									}
								}
							}							
							// Only devices with a Physics attribute that starts with Y or K get
							// the hidden entries of their HideType revisions; every device is
							// added itself.
							if (devdescbuilder.sdevicePhys != null && devdescbuilder.sdevicePhys != String.Empty)	// For Kompfaxis a HideType node has to be created
							{
								if (devdescbuilder.sdevicePhys.StartsWith ("Y") || devdescbuilder.sdevicePhys.StartsWith ("K"))
								{
									XmlNodeList ecHideTypes = ecDev.SelectNodes ("HideType");
									foreach (XmlNode ecTypeNode in ecHideTypes)
									{
										XmlAttribute attrHTRev = ecTypeNode.Attributes["RevisionNo"];
										if (attrHTRev != null)
										{
											// Each HideType with a RevisionNo yields a hidden
											// clone that differs in its revision number; these
											// clones are added ahead of the device itself.
											ETCDevice devKompf = devdescbuilder.Clone ();
											devKompf.bHide = true;
											devKompf.sProductRevisionNo = EthercatDeviceDescriptionConverter.GetStringValueHex(attrHTRev.Value);
											_devdescbuilders.Add (devKompf);												// additional HideType Node
										}
									}
								}
							}
							// The device is appended last, after any module entries found in its
							// slots and any hidden clones.
							_devdescbuilders.Add (devdescbuilder);													// Original
						}
					}
				}
			}
			catch (Exception e) 
			{
				throw e;
			}
		}
		#endregion //private functions
	}
}
