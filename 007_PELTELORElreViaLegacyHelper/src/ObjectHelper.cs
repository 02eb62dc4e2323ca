using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.IO;
using System.Xml;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper.Properties;

namespace PELTELOR.ElreVia.LegacyHelper
{
	/// <summary>
	/// Static helpers over the object manager for walking device trees, building names that are
	/// unique within one top-level device, and telling safety I/O modules apart.
	/// </summary>
	public class ObjectHelper
	{
		/// <summary>
		/// Get first parent device of the object by given guid. 
		/// </summary>
		/// <param name="nProjectHandle">Project handle</param>
		/// <param name="objGuid">Guid of the object. Should be of the device itself or of it's child.</param>
		/// <returns>The metaobject stub of the topmost connector with parent level.</returns>
		public static IMetaObjectStub GetTopLevelDevice(int nProjectHandle, Guid objGuid)
		{
			IMetaObjectStub stub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle,objGuid);

			// Climbs until a stub has no parent, so the result is the root of the tree, which may
			// be a non-device object above the device. A stub that is its own parent would make
			// this loop forever.
			while (stub.ParentObjectGuid != Guid.Empty)
			{
				stub = SystemInstances.ObjectMgr.GetMetaObjectStub(stub.ProjectHandle, stub.ParentObjectGuid);
			}
			return stub;
		}

		/// <summary>
		/// Create unique identifier. If stBaseName is already an unique Identifier it will be returned, otherwise
		/// create a new string by concatenation stBaseName and a running digit starting with 1.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <param name="stBaseName">IDentifier or Basename for the identifier</param>
		/// <param name="topLevelDeviceGuid">The device guid of the device we create the unique identifier for.</param>
		/// <returns>Unique Identifier</returns>
		public static string CreateUniqueIdentifier(int nProjectHandle, string stBaseName, Guid topLevelDeviceGuid)
		{
			int nRunningDigit = 1;
			string stIdentifier = stBaseName;

			// Only a name that fails the check gets a suffix, so "Dev" stays "Dev" when free.
			// Otherwise "Dev_1", "Dev_2" and so on are tried in turn, each built from the original
			// base and never from the previous try.
			while (!CheckUniqueIdentifier(nProjectHandle, stIdentifier, topLevelDeviceGuid))
			{
				// An empty base name makes the first try fail, so an empty base yields "_1" at the
				// earliest.
				stIdentifier = stBaseName + "_" + nRunningDigit;
				nRunningDigit++;
			}
			return stIdentifier;
		}

		/// <summary>
		/// Checks if the identifier is unique. If identical identifier exist in other toplevel devices this function
		/// will also return true as identifier are only unique within a device.
		/// </summary>
		/// <param name="nProjectHandle">Project handle</param>
		/// <param name="stIdentifier">Identifier to check</param>
		/// <param name="topLevelDeviceGuid">The device guid of the device we create the unique identifier for.</param>
		/// <returns>true if the identifier is unique</returns>
		public static bool CheckUniqueIdentifier(int nProjectHandle, string stIdentifier, Guid topLevelDeviceGuid)
		{
			// An empty name is never unique, which forces CreateUniqueIdentifier to add a suffix.
			if (stIdentifier == "")
				return false;

			Guid[] ahObjectGuids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stIdentifier);

			IMetaObjectStub metaObjectStub = null;

			foreach(Guid guidCurrent in ahObjectGuids )
			{
				metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guidCurrent);
				// Only devices count as clashes. Other objects with the same name are ignored even
				// inside the same top-level device.
				if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
				{
					IMetaObjectStub metaObjTopLevel = GetTopLevelDevice(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid);
					// Compared against the root found by GetTopLevelDevice, so topLevelDeviceGuid
					// must be such a root for a clash to be detected.
					if (metaObjTopLevel.ObjectGuid == topLevelDeviceGuid)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Object is a safe IO device if it contains F-parameters
		/// </summary>
		/// <param name="o">An object</param>
		/// <returns>True if the given object is a safe IO device</returns>
		public static bool IsSafeIoDevice(IObject o)
		{
			IDeviceObject safeDevice = o as IDeviceObject;

			if (safeDevice == null)
				return false;

			// A missing key in AdditionalFiles, or a missing DeviceInfo, ends up as false through
			// the catch-all below.
			try 
			{
				// Try to access additional device information
				// Throws an exception if additional informations are not present.
				IRepositoryFileReference fileFParameter = safeDevice.DeviceInfo.AdditionalFiles[SafetyFileAndDirHelper.FILEKEY_COMMON_SAFETYDESCRIPTION];
				return !(fileFParameter == null);

			} 
			catch 
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Functions to Access F-Parameters
	/// </summary>
	public static class FParameterHelper
	{
		/// <summary>
		/// If the given device is a safe device always returns true. For example a safe device like IE/FB-Head.
		/// Determines if the parameters of all safe IO Bus modules can be written online according to parameter blob in module file.
		/// Online writing is only possible if some firmware-dependent conditions are fulfilled
		/// </summary>
		/// <param name="devObj"></param>
		/// <returns></returns>
		public static bool IsIoBusSafetyDevice(IDeviceObject devObj)
		{
			if (devObj == null)
				throw new ArgumentNullException("devObj");

			int nPrjHandle = devObj.MetaObject.ProjectHandle;
			Guid guidParent = devObj.MetaObject.ParentObjectGuid;

			// Walks every ancestor, not only the nearest one, so a matching coupler anywhere above
			// the device is found. The device's own connectors are never checked.
			while (guidParent != Guid.Empty)
			{
				IMetaObjectStub ParentMetaObject = SystemInstances.ObjectMgr.GetMetaObjectStub(nPrjHandle, guidParent);

				// Non-device ancestors are skipped but still climbed through.
				if (typeof(IDeviceObject).IsAssignableFrom(ParentMetaObject.ObjectType))
				{
					IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(nPrjHandle, guidParent);
					IDeviceObject parentDevice = metaObject.Object as IDeviceObject;
					
					// We have to check the device type of all bus couplers
					foreach (IConnector conn in parentDevice.Connectors)
					{
						// Profibus Safe 33020
						if (conn.ModuleType == 33020)						
							return true;
					}
				}
				guidParent = ParentMetaObject.ParentObjectGuid;
			}
			return false;
		}

		/// <summary>
		/// Sets default values of the root element of the host parameters of the given object and its device description
		/// </summary>
		/// <param name="devObj"></param>
		/// <remarks>This is for internal use only, since this is no public documented API.</remarks>
		public static void SetDefaultProfiNetFParameterValues(IDeviceObject devObj)
		{
			if(devObj == null) 
				throw new ArgumentNullException("devObj");

			IConnector connector = null;

			// The check runs before the connector scan, so non-safety devices leave the host
			// parameters untouched.
			if (!ObjectHelper.IsSafeIoDevice(devObj))
				return;

            // Profinet interface, only if it has a host parameter set defined
			foreach (IConnector con in devObj.Connectors)
			{
			    // Picks the first connector with module type 82 that carries host parameters; the
			    // later ones are ignored.
			    if (con.ModuleType == 82 && con.HostParameterSet.Count != 0)
			    {
			        if (con.HostParameterSet.Count > 0)
			        {
			            connector = con;
			            break;
			        }
			    }
			}
            bool bMotorola;

		    // Without a matching connector, no F-parameter file is read at all.
		    if (connector != null)
			{
                // This can throw when the file is missing or the section is shorter than 10 bytes;
                // the exception is not caught here.
                byte[] fParameterArray = GetFParameter(out bMotorola, devObj);
                IParameterSet parset = connector.HostParameterSet;
			    if (parset != null && fParameterArray != null)
			    {
			        IParameter parFPar = parset.GetParameter(ParameterID.FPARAMETERID);
			        if (parFPar == null)
			            parFPar = parset.AddParameter(ParameterID.FPARAMETERID, "F_Parameter", AccessRight.Read,
			                                          AccessRight.Read, ChannelType.None,
			                                          "localTypes:TF_ParameterRecordData");

			        // The record type is expected to expand to exactly 4 sub-elements, because
			        // indices 1 and 3 are addressed below. Any other layout aborts with an
			        // exception.
			        if (!(parFPar.SubElements.Count == 4)) // <TF_ParameterRecordData>
			            throw new InvalidDataException("F-Parameter");

			        // RecordDataIndex
			        IDataElement sub = parFPar.SubElements[1]; // Index of TF_ParameterRecordData
			        string stValue;
			        // The index is written only when the connector's "Profinet" custom data names
			        // it; otherwise the existing value stays.
			        if (GetCustomItemValueOfConnector(connector, "Profinet",
			                              "RecordDataIndex_FPar", out stValue))
			            sub.Value = stValue;

			        // RecordData
			        IDataElement data = parFPar.SubElements[3]; // Index of TF_ParameterRecordData
			        // Builds an array literal from the bytes, for example {1, 20, 255} becomes
			        // "[1, 20, 255]". An empty array gives just "[" and would not be a valid
			        // literal.
			        string stValueToCheck = "[";

			        for (int nI = 0; nI < fParameterArray.Length; nI++)
			        {
			            byte bCurrent = fParameterArray[nI];
			            string stCurrent = bCurrent.ToString();
			            if (nI != fParameterArray.Length - 1)
			                stCurrent = stCurrent + ", ";
			            else
			                stCurrent = stCurrent + "]";

			            stValueToCheck = stValueToCheck + stCurrent;
			        }

			        // The value is stored only when it parses against the element's declared array
			        // type. The parsed list is thrown away.
			        if (CheckValue(stValueToCheck, new System.Collections.ArrayList(), data))
			            data.Value = stValueToCheck;
			    }
			}
		}
		
		/// <summary>
		/// Gets the value from connector custom items.
		/// </summary>
		/// <param name="connector">IConnector</param>
		/// <param name="stCustomChapter">the custom item stCustomChapter value to look for in connector</param>
		/// <param name="stCustomItem">stCustomItem value of corresponding stCustomChapter</param>
		/// <param name="stValue">the return value</param>
		/// <returns>true if we found the value, otherwise false</returns>
		private static bool GetCustomItemValueOfConnector(IConnector connector, string stCustomChapter, string stCustomItem, out string stValue)
		{
			if(connector == null)
				throw new ArgumentNullException("connector");

			ICustomItemList2 customItemList = connector.CustomItems as ICustomItemList2;
			stValue = string.Empty;

			if (customItemList == null)
				return false;
			
			if (customItemList.Count == 0)
				return false;

			foreach (ICustomItem customItem in customItemList)
			{
				// A name of the form "prefix:Chapter" is compared by its part after the colon.
				// Names with more than one colon are compared whole.
				string[] splitedName = customItem.Name.Split(':');

				string chapter = string.Empty;

				if (splitedName.Length == 2)
					chapter = splitedName[1];
				else
					chapter = customItem.Name;

				// Chapter names match regardless of case, while item names below are matched
				// exactly.
				if (chapter.ToUpperInvariant() == stCustomChapter.ToUpperInvariant())
				{
					// This text between the outer tags is computed but never used; only the XML
					// reader is.
					string stItems = customItem.Data.Substring(customItem.Data.IndexOf('>') + 1, customItem.Data.LastIndexOf('<') - customItem.Data.IndexOf('>') - 1);

					XmlTextReader stringReader = new XmlTextReader(new StringReader(customItem.Data));
					// With no resolver, external entities or DTDs in the data are not fetched.
					stringReader.XmlResolver = null;

					while (stringReader.Read())
					{
						if (stringReader.NodeType == XmlNodeType.Element)
						{
							splitedName = stringReader.Name.Split(':');
							if (splitedName.Length == 2)
								chapter = splitedName[1];
							else
								chapter = stringReader.Name;

							if (chapter == stCustomItem)
							{
								// Moves to the element's text node. For an empty element the value
								// read is whatever node follows, often an empty string.
								stringReader.Read();
								stValue = stringReader.Value;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	
		/// <summary>
		/// Checks, in which base type the string value must be entered and tests if it corresponds to type definition in connector description.
		/// </summary>
		/// <param name="stValueToCheck">value to check</param>
		/// <param name="objectList">result objectList for further processing</param>
		/// <param name="dataElement">DataElement</param>
		/// <returns>true, if everything is correct</returns>
		private static bool CheckValue(string stValueToCheck, System.Collections.ArrayList objectList, IDataElement dataElement)
		{
			IConverterFromIEC convFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
			IToken token = null;

			// Empty input counts as valid, with nothing added to objectList.
			if (stValueToCheck.Length == 0)
				return true;

			// The scanner is first fed the type name, so the parser can read the declared type
			// before the same scanner is reused on the value.
			IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(dataElement.BaseType, false, false, false, false);
			IParser2 parser = SystemInstances.LanguageModelMgr.CreateParser(scanner) as IParser2;

			try
			{
				bool bBase;
				Operator op;
				bool bNegative;
				ulong _ulong;
				ICompiledType t, bt;
				TypeClass tc;
				TypeClass tcReal;

				if (parser != null)
				{
					t = parser.ParseTypeDeclaration();
					if (t == null)
					{
						return false;
					}

					tc = t.Class;
					System.Collections.ArrayList values = new System.Collections.ArrayList();

					string typeName = dataElement.BaseType;
					// For arrays, every integer token in the literal is collected and then checked
					// against the element type. Non-integer tokens such as commas and brackets are
					// skipped.
					if (tc == TypeClass.Array)
					{
						//read all values
						scanner.Initialize(stValueToCheck);

						//skip first token '['
						scanner.GetNext(ref token);
						//get the rest
						do
						{
							// The first token fetched before the loop is the opening bracket, so
							// it falls through here without being added.
							if (token.Type == TokenType.Integer)
							{
								scanner.GetInteger(token,out _ulong, out bBase, out op, out bNegative);
								if (bNegative)
									return false;

								values.Add(_ulong.ToString());
							}

							scanner.GetNext(ref token);

						} while (token.Type != TokenType.EndOfCode);

						bt = t.BaseType;

						tc = bt.Class;

						typeName = bt.ToString();
					}
					else
					{
						values.Add(stValueToCheck);
					}

					//check all values
					foreach (string currentValue in values)
					{
						object value = null;

						switch (tc)
						{
							case TypeClass.Int:
							case TypeClass.SInt:
							case TypeClass.DInt:
							case TypeClass.LInt:
							case TypeClass.UInt:
							case TypeClass.USInt:
							case TypeClass.UDInt:
							case TypeClass.ULInt:
							case TypeClass.LWord:
							case TypeClass.DWord:
							case TypeClass.Word:
							case TypeClass.Byte:
							{
								// Prefixing the type, as in "BYTE#20", makes the scanner apply
								// that type's range to the integer.
								scanner.Initialize(typeName + "#" + currentValue);
								scanner.GetNext(ref token);
								do
								{
									if (token.Type == TokenType.Integer)
									{
										scanner.GetInteger(token,out _ulong, out bBase, out op, out bNegative);
										if (bNegative)
											return false;

										value = _ulong;
									}
									else
										// we need a integer
										return false;

									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);

								break;
							}
							case TypeClass.Bool:
							{
								string stValueModified = currentValue;

								// if we have a bit addressed BOOL that means we have only 0 or 1 as valid values...
								if (currentValue == "0" || currentValue == "1")
									stValueModified = "BOOL#" + currentValue;

								scanner.Initialize(stValueModified );
								scanner.GetNext(ref token);
								do
								{
									if (token.Type != TokenType.Bool)
									{
										return false;
									}

									value = convFromIEC.GetBoolean(stValueModified);

									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;	
							}
							case TypeClass.Bit:
							{
								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);

								do
								{
									if (token.Type == TokenType.Integer)
									{
										scanner.GetInteger(token,out _ulong, out bBase, out op, out bNegative);

										// BIT takes only 0, 1 or a boolean literal.
										if (bNegative || _ulong != 0 && _ulong != 1)
											return false;

										value = _ulong;
									}
									else if (token.Type == TokenType.Bool)
									{
										value = convFromIEC.GetBoolean(currentValue);
									}
									else
										return false;

									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.String:
							{
								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);
								do
								{
									if (token.Type != TokenType.String)
									{
										return false;
									}
									value = convFromIEC.GetSingleByteString(currentValue);
									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.WString:
							{
								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);
								do
								{
									if (token.Type != TokenType.WString)
									{
										return false;
									}
									value = convFromIEC.GetDoubleByteString(currentValue);
									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.LReal:
							case TypeClass.Real:
							{
								double dVal = 0.0;
								scanner.Initialize(typeName + "#" + currentValue);

								scanner.GetNext(ref token);
								do
								{
									if (token.Type == TokenType.Real)
									{
										scanner.GetReal(token, out dVal, out op, out bNegative);
										if (bNegative)
											return false;

										// The sign was checked on the typed literal, but the
										// stored value is converted from the raw text.
										convFromIEC.GetReal(currentValue, out value, out tcReal);
									}
									else
										return false;

									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.Time:
							{
								uint uTime = 0;

								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);
								do
								{
									// time
									if (token.Type == TokenType.Time)
									{
										scanner.GetDuration(token, out uTime, out bNegative);
										if (bNegative)
											return false;

										value = uTime;
									}
									else
										return false;

									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.LTime:
							{
								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);
								do
								{
									if (token.Type == TokenType.LTime)
									{
										scanner.GetLDuration(token, out _ulong, out bNegative);
										if (bNegative)
											return false;

										value = _ulong;
									}
									else
										return false;

									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.DateAndTime:
							{
								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);
								do
								{
									if (token.Type != TokenType.Date_and_Time)
									{
										return false;
									}
									value = convFromIEC.GetDateAndTime(currentValue);
									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							case TypeClass.TimeOfDay:
							{
								scanner.Initialize(currentValue);
								scanner.GetNext(ref token);
								do
								{
									if (token.Type != TokenType.Time_Of_Day)
									{
										return false;
									}
									value = convFromIEC.GetTimeOfDay(currentValue);
									scanner.GetNext(ref token);
								} while (token.Type != TokenType.EndOfCode);
								break;
							}
							default:
							{
								return false;
							}
						}
						//add values of parsing
						if (value != null)
							objectList.Add(value);
					}
				} 
				else
					return false;

			} 
			catch
			{
				// a value that cannot be scanned or converted is not valid
				return false;
			}
			return true;
		}
	

		/// <summary>
		/// Sets the default iobus fparameter of the fieldbus or i/o module as well as the root element of the host parameters of the specified device (Siemens ProfiSafe control safety modules).
		/// 	The method uses the parameterposition in the iparameters as C_Par. Note that these values are invisible for the user in the specified host parameter parameter set,
		///  because they need an a priori connection info, which is created at online level.
		/// </summary>
		/// <param name="devObj"></param>
		/// <param name="bIParCrc">if false, no IParCrc value is written</param>
		/// <remarks>This is for internal use only, since this is no public documented API. Never change anything on the default values.</remarks>
		public static void SetDefaultIoBusFParameter(IDeviceObject devObj, bool bIParCrc)
		{
			if(devObj == null)
				throw new ArgumentNullException("devObj");
			
			IConnector connector = null;

			if (!ObjectHelper.IsSafeIoDevice(devObj))
				return;

			// Unlike the Profinet variant, the first connector with any host parameters is used,
			// whatever its module type.
			foreach ( IConnector conn in devObj.Connectors )
			{
				if (conn.HostParameterSet.Count != 0)
				{
					connector = conn;
					break;
				}
			}

			bool bMotorola;
            if (connector != null) 
			{
				byte[] fParameterArray = GetFParameter(out bMotorola, devObj);

				IParameterSet parset = connector.HostParameterSet;

				// The byte layout assumed below is: flags at 0 and 1, source address at 2–3,
				// destination address at 4–5, watchdog at 6–7, IParCrc at 8–11, and FParCrc in the
				// last two bytes. GetFParameter guarantees at least 10 bytes, so an IParCrc read
				// with exactly 10 or 11 bytes would go out of range.
				if (parset != null && fParameterArray != null)
				{
					if (parset != null)
					{
						IParameter parFlag1 = parset.GetParameter(ParameterID.PARAMETERID_PSFLAG1); //	PSFlag1
						if (parFlag1 == null)
							parFlag1 = parset.AddParameter(ParameterID.PARAMETERID_PSFLAG1, "Flag1", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:Byte");
						parFlag1.Value = fParameterArray[0].ToString();

						IParameter parFlag2 = parset.GetParameter(ParameterID.PARAMETERID_PSFLAG2); //	PSFlag2
						if (parFlag2 == null)
							parFlag2 = parset.AddParameter(ParameterID.PARAMETERID_PSFLAG2, "Flag2", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:Byte");
						parFlag2.Value = fParameterArray[1].ToString();

						IParameter parSourceAdr = parset.GetParameter(ParameterID.PARAMETERID_PSSOURCEADD); //	PSSourceAdd
						if (parSourceAdr == null)
							parSourceAdr = parset.AddParameter(ParameterID.PARAMETERID_PSSOURCEADD, "SourceAdd", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:Word");
						byte[] huelle = new byte[2];
						huelle[0] = fParameterArray[2];
						huelle[1] = fParameterArray[3];
						byte[] aSrcAdd = huelle;
						// BitConverter reads in the host's byte order, which is little-endian on
						// the usual .NET Framework platforms. Reversing turns big-endian
						// ("motorola") data into that order, for example bytes 01 02 give 258
						// big-endian and 513 otherwise.
						if (bMotorola)
							Array.Reverse(aSrcAdd);
						parSourceAdr.Value = BitConverter.ToUInt16(aSrcAdd,0).ToString();

						IParameter parDestAdr = parset.GetParameter(ParameterID.PARAMETERID_PSDESTADD); //	PSDestAdd
						if (parDestAdr == null)
							parDestAdr = parset.AddParameter(ParameterID.PARAMETERID_PSDESTADD, "DestAdd", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:Word");
						huelle = new byte[2];
						huelle[0] = fParameterArray[4];
						huelle[1] = fParameterArray[5];
						byte[] aDstAdd = huelle;
						if (bMotorola)
							Array.Reverse(aDstAdd);
						parDestAdr.Value = BitConverter.ToUInt16(aDstAdd,0).ToString();

						IParameter parWdTime = parset.GetParameter(ParameterID.PARAMETERID_PSWDTIME); //	PSWdTime
						if (parWdTime == null)
							parWdTime = parset.AddParameter(ParameterID.PARAMETERID_PSWDTIME, "WdTime", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:Word");
						huelle = new byte[2];
						huelle[0] = fParameterArray[6];
						huelle[1] = fParameterArray[7];
						byte[] aWdTime = huelle;
						if (bMotorola)
							Array.Reverse(aWdTime);
						// The watchdog time is read as a signed value, so a raw value above 32767
						// appears negative.
						parWdTime.Value = BitConverter.ToInt16(aWdTime,0).ToString();

						IParameter parIParCrc = parset.GetParameter(ParameterID.PARAMETERID_PSIPARCRC); //	PSIParCrc
						// When bIParCrc is false, an existing IParCrc parameter keeps its old
						// value and none is created.
						if (bIParCrc)
						{
							if (parIParCrc == null)
								parIParCrc = parset.AddParameter(ParameterID.PARAMETERID_PSIPARCRC, "IParCrc", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:DWord");
							huelle = new byte[4];
							huelle[0] = fParameterArray[8];
							huelle[1] = fParameterArray[9];
							huelle[2] = fParameterArray[10];
							huelle[3] = fParameterArray[11];
							byte[] aIParCrc = huelle;
							if (bMotorola)
								Array.Reverse(aIParCrc);
							parIParCrc.Value = BitConverter.ToUInt32(aIParCrc,0).ToString();
						}
						
						IParameter parFParCrc = parset.GetParameter(ParameterID.PARAMETERID_PSFPARCRC); // PSFParCrc
						if (parFParCrc == null)
							parFParCrc = parset.AddParameter(ParameterID.PARAMETERID_PSFPARCRC, "FParCrc", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:Word");
						huelle = new byte[2];
						// FParCrc is taken from the end of the section, so its position follows
						// the section length rather than a fixed offset.
						huelle[0] = fParameterArray[fParameterArray.Length - 2];
						huelle[1] = fParameterArray[fParameterArray.Length - 1];
						byte[] aFParCrc = huelle;
						if (bMotorola)
							Array.Reverse(aFParCrc);
						parFParCrc.Value = BitConverter.ToUInt16(aFParCrc,0).ToString();
					}
				}
			}
		}

		/// <summary>
		/// Gets the fParameter out of xml file
		/// </summary>
		/// <param name="bMotorola"></param>
		/// <param name="devo"></param>
		/// <returns></returns>
		/// <remarks>This is for internal use only, since this is no public documented API.</remarks>
		public static byte[] GetFParameter(out bool bMotorola, IDeviceObject devo)
		{
			int nBlobSectionOffset, nBlobSectionLength;
			byte[] fParam = null;

			if (GetFParameterPositionInBlop(out nBlobSectionOffset, out nBlobSectionLength,out bMotorola,devo))
			{
				byte[] stackParams = null;
				try
				{
					// The file's offset and length are in bits. They become bytes only when
					// divisible by 8, for example 64 becomes 8, but 12 stays 12 and would then be
					// taken as bytes.
					if (nBlobSectionOffset != 0 && nBlobSectionOffset % 8 == 0)
						nBlobSectionOffset /= 8;
					if (nBlobSectionLength != 0 && nBlobSectionLength % 8 == 0)
						nBlobSectionLength /= 8;

					string stFilename = SafetyFileAndDirHelper.GetBlobFilePath(devo.MetaObject.ObjectGuid);

					// The blob file must already exist in the work folder; nothing is written to
					// it here.
					stackParams = File.ReadAllBytes(stFilename);

					fParam = new byte[nBlobSectionLength];

					for (int i = 0; i < nBlobSectionLength; i++)
					{
						// Throws IndexOutOfRangeException when the section runs past the end of
						// the file.
						fParam[i] = stackParams[i + nBlobSectionOffset];
					}

					if (fParam == null)
						throw new InvalidOperationException("No Blop section");

					// Sections under 10 bytes are rejected because the fixed fields up to the
					// watchdog need at least 8 bytes plus a 2-byte CRC.
					if (fParam.Length < 10) throw new InvalidOperationException(Resources.InvalidFParameters);
				}
				catch (InvalidCastException ic)
				{
					// Rethrowing with "throw ic" replaces the stack trace with this location.
					throw ic;
				}
				catch (Exception e)
				{
					throw e;
				}
			}
			return fParam;
		}

		private static bool GetFParameterPositionInBlop(out int nBlobSectionOffset, out int nBlobSectionLength, out bool bMotorolaByteOrder,
			IDeviceObject devo)
		{
			nBlobSectionOffset = 0;
			nBlobSectionLength = 0;
			bMotorolaByteOrder = false;

			// Stays true even if no blob_section under stack_params_info is found or the load
			// fails, in which case offset and length remain 0 and GetFParameter yields an empty
			// array, which then fails its length check.
			bool ret = true;

			IRepositoryFileReference ffile = null;
			
			string stFilename = string.Empty;

			Stream fs = null;

				try
				{
					ffile = devo.DeviceInfo.AdditionalFiles[SafetyFileAndDirHelper.FILEKEY_COMMON_SAFETYSDD];

					if (ffile != null)
					{
						fs = ffile.OpenFileStream();
						if (fs is FileStream)
							stFilename = (fs as FileStream).Name;
					}
								   
					XmlDocument ad = new XmlDocument();	
					ad.XmlResolver = null;
					// With a null stream Load throws; the error is only reported through the
					// message service.
					ad.Load(fs);
                                
					XmlNodeList pathFPar, blobSection;
													
					// search for for F-Parameter facet
					pathFPar = ad.GetElementsByTagName("params_facet");
									
					if (pathFPar != null && pathFPar.Count >= 1)
					{					
						foreach (XmlNode aNode in pathFPar)
						{
							// A facet without a "name" attribute throws a NullReferenceException
							// here, which ends the whole search.
							if (aNode.Attributes.GetNamedItem("name").Value == SafetyFileAndDirHelper.SDD_FACET_NAME)
							{
								XmlAttribute xmlAtt;
												
								xmlAtt = aNode.Attributes.GetNamedItem("motorola") as XmlAttribute;
								if (xmlAtt != null)
									bMotorolaByteOrder = bool.Parse(xmlAtt.Value);
								break;
							}
						}
					}
					// search for offset and length of blob_section in blob file
					blobSection = ad.GetElementsByTagName("blob_section");
		
					if (blobSection != null && blobSection.Count >= 1)
					{					
						XmlAttribute xmlAtt;

						foreach (XmlNode aNode in blobSection)
						{
							// Only a blob_section directly under stack_params_info counts, and the
							// first one wins.
							if (aNode.ParentNode.Name == "stack_params_info")
							{
								xmlAtt = aNode.Attributes.GetNamedItem("bit_offset") as XmlAttribute;
								if (xmlAtt != null)
									nBlobSectionOffset = int.Parse(xmlAtt.Value);
								else
									ret = false;
			
								xmlAtt = aNode.Attributes.GetNamedItem("bit_length") as XmlAttribute;
								if (xmlAtt != null)
									nBlobSectionLength = int.Parse(xmlAtt.Value);
								else
									ret = false;
				
								break;
							}
						}
						
					}
				}
				catch (Exception eee)
				{
					// Errors are reported to the user, not thrown, so callers only see the default
					// offset, length and byte order.
					SystemInstances.Engine.MessageService.Error(eee.Message);
				} 
				finally 
				{
					if (fs != null)
						fs.Close();
				}
			
			return ret;
		}
	}
}
