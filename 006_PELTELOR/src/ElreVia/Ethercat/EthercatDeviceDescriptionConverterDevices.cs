/*
 * Turns EtherCAT slaves and modules held in _devdescbuilders into device description streams;
 * GetDeviceDescription picks one item by index and hands it to the slave or the module writer
 * according to its runtime type. Each writer creates its own builder, sets the local namespaces,
 * adds identity and localized info strings, and adds one child connector with id 1 that carries
 * the parameter sections. It then references the source XML file and writes everything with
 * BuildDeviceDescription. The slave path also defines local struct types and fills sync manager
 * and FMMU entries. It converts its PDOs into the module's PDO form so that both paths share
 * CreatePdoStructs and FillPdoStructs, and it turns the mapped PDO entries into I/O channels.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Utilities;
using _3S.CoDeSys.DeviceObject.DeviceDescriptionBuilder;
using _3S.CoDeSys.Controls;


namespace PELTELOR.ElreVia.Ethercat
{
	public partial class EthercatDeviceDescriptionConverter: IDeviceDescriptionConverter
	{

		#region IDeviceDescriptionConverter
		/// <summary>
		/// The number of convertible items; valid indexes for GetDeviceDescription run from 0 to
		/// this count minus one.
		/// </summary>
		public int DeviceDescriptionCount
		{
			get { return _devdescbuilders.Count; }
		}
		
		/// <summary>
		/// Writes the description of item nIndex into stream and always returns an empty string. An
		/// item that is neither an ETCDevice nor an ETCModule passes both type checks and leaves
		/// the stream untouched.
		/// </summary>
		public string GetDeviceDescription(int nIndex, Stream stream)
		{
			if ((nIndex<0)||(nIndex>=_devdescbuilders.Count))
				throw new System.ArgumentOutOfRangeException("nIndex",nIndex,"Index out of range");
			if (_devdescbuilders[nIndex] is ETCDevice)
				CreateSlaveDevice(stream, (ETCDevice)_devdescbuilders[nIndex]);
			if (_devdescbuilders[nIndex] is ETCModule)
				CreateModuleDevice(stream, (ETCModule)_devdescbuilders[nIndex]);
			return "";
		}


		/// <summary>
		/// Overload without a text prefix; see the four-argument version for how the language is
		/// chosen.
		/// </summary>
		private IBuilderStringRef CreateNameType(IBuilder3 builder, string stIdentifier, EtherCATModuleClass.NameType[] names)
		{
			return CreateNameType(builder, stIdentifier, string.Empty, names);
		}
		/// <summary>
		/// Adds one string ref for each English (LcId 1033) and German (LcId 1031) name, each with
		/// stPrefix in front of the name text. It returns the German ref and falls back to the
		/// English one, and returns null when names is null or holds neither language. If a
		/// language appears twice, both names are added and the later ref is the one kept.
		/// </summary>
		private IBuilderStringRef CreateNameType(IBuilder3 builder, string stIdentifier, string stPrefix, EtherCATModuleClass.NameType[] names)
		{
			IBuilderStringRef strDE = null;
			IBuilderStringRef strE = null;
			if (names != null)
			{
				foreach(EtherCATModuleClass.NameType n in names)
				{
					if (n.LcId == "1033")
						strE = builder.AddStringRef(ETCConstants.LANG_E, stIdentifier, stPrefix +  n.Value);
					if (n.LcId == "1031")
						strDE = builder.AddStringRef(ETCConstants.LANG_DE, stIdentifier, stPrefix +  n.Value);
				}
			}
			if (strDE == null)
				strDE = strE;
			return strDE;
		}
		
		/// <summary>
		/// Writes the device description of one slave read from an EtherCAT XML file: identity,
		/// child connector to the master, the identity parameters and the Rx and Tx PDO sections,
		/// built the same way as for a module.
		/// </summary>
		public void CreateSlaveDevice(Stream stream, ETCDevice device)
		{
			// A new builder for each call, so nothing is carried over from one description to the
			// next.
			IBuilder3 builder = CreateBuilder();
			builder.SetStringsNamespace(PREFIX_LOCAL);
			builder.SetTypesNamespace(PREFIX_LOCAL_TYPES);
			builder.SetFilesNamespace(PREFIX_LOCAL);

			string stVersion = device.GetDeviceVersionString();
			IBuilderDeviceIdentification devidref = builder.CreateDeviceIdentification(ETCConstants.SLAVE_TYPE, device.GetDeviceIdString(), stVersion);

			IBuilderStringRef devicename = builder.AddStringRef(ETCConstants.LANG_E, "devicename", device.sName);
			IBuilderStringRef instancename = builder.AddStringRef(ETCConstants.LANG_E, "instancename", device.sInstanceName);
			IBuilderStringRef typedevicedescription = builder.AddStringRef(ETCConstants.LANG_E, "typedevicedescription",
				"Ethercat Slave imported from XML: " + Path.GetFileName(device.sFileName) + " Device: " + device.sName);
			// Builds the id of the vendor string: spaces are dropped and every other character
			// outside ASCII letters and digits becomes "a", so "A-B C" gives "AaBC". The visible
			// text keeps the original name.
			string vendornameId = System.Text.RegularExpressions.Regex.Replace(device.sVendorName.Replace(" ", ""), @"[^a-zA-Z0-9]", "a");
			IBuilderStringRef vendorname = builder.AddStringRef(ETCConstants.LANG_E, vendornameId, device.sVendorName);
			IBuilderDeviceInfo info = builder.CreateDeviceInfo(devicename, typedevicedescription, vendorname, "", null, null, instancename);

			IBuilderDevice2 dev = builder.CreateDevice2(device.bHide, devidref, info);
			// The slot adapter and the connector below form the device's only connector. It is a
			// child with id 1, and later sections and channels hang off it.
			IBuilderSlotAdapter slaveadapter = dev.CreateSlotAdapter(1, false);
			IBuilderConnector2 connector = (IBuilderConnector2)((IBuilderAddConnector)dev).AddConnector(ETCConstants.SLAVE_TYPE, INTERFACE_COMMON_ETHC, slaveadapter);
			connector.SetConnectorRole(ConnectorRole.Child);
			connector.SetExplicit(false);
			connector.SetHostPath(-1);
			connector.SetConnectorId(1);
			connector.SetInterfaceName(builder.AddStringRef(ETCConstants.LANG_E, "EtherCATSlave", "Slave"));

			IBuilderStringRef parsectionGenId = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETERSECTION_GENERAL, ETCConstants.ETC_PARAMETERSECTION_GENERAL);
			IBuilderParameterSection generalsec = connector.AddParameterSection(parsectionGenId);
			// The identity values are hex digits without a prefix (GetStringValueHex).
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_VENDORIDSLAVE, "VendorId", PREFIX_STD_DWORD, "16#" + device.sID);
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_PRODUCTCODESLAVE, "ProductCode", PREFIX_STD_DWORD, "16#" + device.sProductCode);
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_REVNUMBEROFSLAVE, "RevisionNumber", PREFIX_STD_DWORD, "16#" + device.sProductRevisionNo);
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_SERIALOFSLAVE, "SerialNumber", PREFIX_STD_DWORD, "16#" + device.sSerialNo);
			// The addresses and the distributed clock switches the slave page writes; 0 leaves the addresses to the master.
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_PHYSADRPARAADR, "PhysicalAddress", PREFIX_STD_UINT, "0");
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_AUTOINCPARAADR, "AutoIncAddress", PREFIX_STD_DWORD, "0");
			IBuilderParameterSection dcsec = connector.AddParameterSection(builder.AddStringRef(ETCConstants.LANG_E, "Distributed_Clocks", "Distributed_Clocks"));
			AddSlaveParameter(builder, dcsec, ETCConstants.ETC_DC_ENABLE, "DCEnable", PREFIX_STD_BOOL, "0");
			AddSlaveParameter(builder, dcsec, ETCConstants.ETC_ENABLE_SYNC0, "Sync0Enable", PREFIX_STD_BOOL, "0");
			AddSlaveParameter(builder, dcsec, ETCConstants.ETC_DC_SYNC0CYCLETIME, "Sync0CycleTime", PREFIX_STD_DWORD, "0");

			// The editors add parameters of these local types at run time.
			AddSlaveStruct(builder, ETCConstants.PREFIX_TSYNCMGR, ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR, PREFIX_STD_UINT, ETCConstants.ETC_PARAMETER_SYNC_LENGTH, PREFIX_STD_UINT,
				ETCConstants.ETC_PARAMETER_SYNC_FLAGTYPE, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_SYNC_FLAGEVENT, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_SYNC_TYPE, PREFIX_STD_BYTE);
			AddSlaveStruct(builder, ETCConstants.PREFIX_TFMMU, ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR, PREFIX_STD_DWORD, ETCConstants.ETC_PARAMETER_MMU_LENGTH, PREFIX_STD_UINT,
				ETCConstants.ETC_PARAMETER_MMU_STARTBIT, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_MMU_ENDBIT, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_MMU_PHYSSTARTADR, PREFIX_STD_DWORD,
				ETCConstants.ETC_PARAMETER_MMU_LOGICALSTARTBIT, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_MMU_ACCESS, PREFIX_STD_BYTE, ETCConstants.ETC_PARAMETER_MMU_FLAGS, PREFIX_STD_DWORD);
			AddSlaveStruct(builder, ETCConstants.CAN_STRUCT_SDO, ETCConstants.CAN_PARAMETER_SDO_INDEX, PREFIX_STD_UINT, ETCConstants.CAN_PARAMETER_SDO_SUBINDEX, PREFIX_STD_USINT,
				ETCConstants.CAN_PARAMETER_SDO_VALUE, PREFIX_STD_STRING, ETCConstants.CAN_PARAMETER_SDO_SIZE, PREFIX_STD_UDINT, ETCConstants.CAN_PARAMETER_SDO_ABORTIFERROR, PREFIX_STD_BOOL,
				ETCConstants.CAN_PARAMETER_SDO_JUMPTOLINE, PREFIX_STD_BOOL, ETCConstants.CAN_PARAMETER_SDO_LINE, PREFIX_STD_UINT, ETCConstants.CAN_PARAMETER_SDO_COMPLETE, PREFIX_STD_BOOL);
			AddSlaveStruct(builder, ETCConstants.SERCOS_STRUCT_IDN, ETCConstants.SERCOS_PARAMETER_SOE_IDN, PREFIX_STD_UINT, ETCConstants.SERCOS_PARAMETER_SOE_VALUE, PREFIX_STD_STRING,
				ETCConstants.SERCOS_PARAMETER_SOE_SIZE, PREFIX_STD_UDINT, ETCConstants.SERCOS_PARAMETER_SOE_ABORTIFERROR, PREFIX_STD_BOOL, ETCConstants.SERCOS_PARAMETER_SOE_JUMPTOLINE, PREFIX_STD_BOOL,
				ETCConstants.SERCOS_PARAMETER_SOE_LINE, PREFIX_STD_UINT, ETCConstants.SERCOS_PARAMETER_SOE_CHN, PREFIX_STD_INT);

			// Sync managers and FMMUs: a count parameter, then the entries at the following ids,
			// in the sections the editors look them up by. The FMMU addresses are set when the
			// master calculates the configuration.
			IBuilderParameterSection smsec = connector.AddParameterSection(builder.AddStringRef(ETCConstants.LANG_E, "SyncManager", "SyncManager"));
			// The count sits at the base id and entry i at base + i + 1, so with three sync
			// managers the entries use base + 1 to base + 3.
			AddSlaveParameter(builder, smsec, ETCConstants.ETC_SYNCMANPARAADR, "NumberOfSyncManagers", PREFIX_STD_UINT, device.sm.Count.ToString());
			for (int i = 0; i < device.sm.Count; i++)
			{
				ETCSM sm = (ETCSM)device.sm[i];
				// Null types are treated as empty and compared in upper case, so "MBoxOut" and
				// "MBOXOUT" map to the same kind; an unknown or missing type ends up as 0.
				string stType = (sm.sType ?? string.Empty).ToUpperInvariant();
				// Missing start address, size or control byte fall back to 0, and the event flag
				// is always 0. Only the control and enable values are written with the 16# prefix.
				AddSlaveStructParameter(builder, smsec, ETCConstants.ETC_SYNCMANPARAADR + (uint)i + 1, ETCConstants.PREFIX_TSYNCMGR, "Sync",
					ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR, "16#" + (sm.sStartAddress ?? "0"), ETCConstants.ETC_PARAMETER_SYNC_LENGTH, sm.sDefaultSize ?? "0",
					ETCConstants.ETC_PARAMETER_SYNC_FLAGTYPE, "16#" + (sm.sControlByte ?? "0"), ETCConstants.ETC_PARAMETER_SYNC_FLAGEVENT, "0",
					ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL, sm.sEnable == null ? "0" : "16#" + GetStringValueHex(sm.sEnable),
					// The kinds as the sync manager page shows them: 0 inputs, 1 outputs, 2 mailbox in, 3 mailbox out.
					ETCConstants.ETC_PARAMETER_SYNC_TYPE, stType == "MBOXOUT" ? "3" : stType == "MBOXIN" ? "2" : stType == "OUTPUTS" ? "1" : "0");
			}
			IBuilderParameterSection fmmusec = connector.AddParameterSection(builder.AddStringRef(ETCConstants.LANG_E, "FMMUs", "FMMUs"));
			// Numbered like the sync managers: the count at the base id, FMMU i at base + i + 1.
			AddSlaveParameter(builder, fmmusec, ETCConstants.ETC_FMMUPARAADR, "NumberOfFMMUs", PREFIX_STD_UINT, device.fmmu.Count.ToString());
			for (int i = 0; i < device.fmmu.Count; i++)
			{
				ETCFMMU fmmu = (ETCFMMU)device.fmmu[i];
				// Access bit 0x01 reads, 0x02 writes: outputs are written, inputs and mailbox state read.
				string stType = (fmmu.sType ?? string.Empty).ToUpperInvariant();
				// Every type other than OUTPUTS, including INPUTS, MBOXSTATE and unknown ones,
				// gets read access.
				string stAccess = stType == "OUTPUTS" ? "2" : "1";
				// The physical start is the first sync manager of the FMMU's kind; the mailbox state is the status register of sync manager 1.
				ETCSM sm = device.sm.Cast<ETCSM>().FirstOrDefault(s => (s.sType ?? string.Empty).ToUpperInvariant() == stType);
				string stPhysStart = stType == "MBOXSTATE" ? "16#80D" : "16#" + (sm == null || sm.sStartAddress == null ? "0" : sm.sStartAddress);
				// The length is the process data of the PDOs assigned to a sync manager: RxPDOs are the outputs, TxPDOs the inputs.
				AddSlaveStructParameter(builder, fmmusec, ETCConstants.ETC_FMMUPARAADR + (uint)i + 1, ETCConstants.PREFIX_TFMMU, "FMMU",
					ETCConstants.ETC_PARAMETER_MMU_ACCESS, stAccess, ETCConstants.ETC_PARAMETER_MMU_FLAGS, "1", ETCConstants.ETC_PARAMETER_MMU_PHYSSTARTADR, stPhysStart,
					ETCConstants.ETC_PARAMETER_MMU_LENGTH, PdoBytes(stType == "OUTPUTS" ? device.rxpdo : stType == "INPUTS" ? device.txpdo : null));
			}

			// The PDO struct types must exist before the PDO sections below add parameters of
			// them.
			CreatePdoStructs(builder);
			// The converted PDOs are kept because the channel step below reads their entries
			// again.
			EtherCATModuleClass.PdoType[] rxPdos = AddSlavePdoSection(builder, connector, ETCConstants.ETC_PARAMETERSECTION_RX, (int)ETCConstants.ETC_NORXPDO, "Parameter_NumberOfRx", device.rxpdo, (int)ETCConstants.ETC_RXPDO_ENTRIES, (int)ETCConstants.ETC_RXPDO_INFOENTRIES);
			EtherCATModuleClass.PdoType[] txPdos = AddSlavePdoSection(builder, connector, ETCConstants.ETC_PARAMETERSECTION_TX, (int)ETCConstants.ETC_NOTXPDO, "Parameter_NumberOfTx", device.txpdo, (int)ETCConstants.ETC_TXPDO_ENTRIES, (int)ETCConstants.ETC_TXPDO_INFOENTRIES);
			// The I/O channels and their counts: outputs from the RxPDOs after ETC_OUT, inputs from the TxPDOs after ETC_INP.
			int iOut = 0, iInp = 0;
			// PDOs without entries are filtered out because CreateInOutputs walks each PDO's Entry
			// array without a null check.
			CreateInOutputs(builder, connector, ETCConstants.ETC_OUT, ChannelType.Output, rxPdos.Where(p => p.Entry != null).ToArray(), ref iOut);
			CreateInOutputs(builder, connector, ETCConstants.ETC_INP, ChannelType.Input, txPdos.Where(p => p.Entry != null).ToArray(), ref iInp);
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_MAPNUMBEROFOUTPUTS, ETCConstants.ETC_DESCR_MAPNUMBEROFOUTPUTS, PREFIX_STD_DWORD, iOut.ToString());
			AddSlaveParameter(builder, generalsec, ETCConstants.ETC_MAPNUMBEROFINPUTS, ETCConstants.ETC_DESCR_MAPNUMBEROFINPUTS, PREFIX_STD_DWORD, iInp.ToString());

			// The file ref holds only the file name of the source XML, without its directory.
			IBuilderFileRef xmlfileref = builder.AddFileRef(null, "local", "XMLFile", Path.GetFileName(device.sFileName));
			info.AddFileRef(ETCConstants.FILEKEY_COMMON_XML, xmlfileref);
			builder.BuildDeviceDescription(stream);
		}

		/// <summary>
		/// Adds a read-only parameter that is not downloaded; a null or empty default becomes "0".
		/// The parameter's display name is also used as the id of its string ref.
		/// </summary>
		private void AddSlaveParameter(IBuilder3 builder, IBuilderParameterSection section, uint uiId, string stName, string stType, string stDefault)
		{
			IBuilderValueType valType = builder.CreateValueType(stType);
			valType.SetDefaultValue(string.IsNullOrEmpty(stDefault) ? "0" : stDefault);
			IBuilderParameter param = section.AddParameter((int)uiId, stType, builder.AddStringRef(ETCConstants.LANG_E, stName, stName), valType);
			param.SetAttributeOfflineAccess(AccessRight.Read);
			param.SetAttributeDownload(false);
		}

		/// <summary>The bytes of the entries of the PDOs assigned to a sync manager.</summary>
		private static string PdoBytes(System.Collections.ArrayList pdos)
		{
			// Bits are summed over every PDO that has a sync manager (iSm >= 0) and entries. A
			// size that does not parse counts as 0, because TryParse leaves the out value at 0.
			int iBits = 0;
			foreach (RXTXPDO pdo in pdos ?? new System.Collections.ArrayList())
				if (pdo.iSm >= 0 && pdo.Entry != null)
					foreach (XMLPDOENTRY e in pdo.Entry)
					{
						int iBitLen;
						int.TryParse(e.sSize, out iBitLen);
						iBits += iBitLen;
					}
			// Rounds up to whole bytes: entries of 1, 1 and 16 bits give 18 bits and (18 + 7) / 8
			// = 3. A null or empty list gives "0".
			return ((iBits + 7) / 8).ToString();
		}

		/// <summary>Adds a local struct type; components holds name and type by turns.</summary>
		private void AddSlaveStruct(IBuilder3 builder, string stName, params string[] components)
		{
			// The struct is registered under stName in the local types namespace, and parameters
			// name it through AddSlaveStructParameter.
			IBuilderStructType structType = builder.AddStructType(stName);
			// components must have an even length, since each step reads components[i + 1]. Each
			// component's string ref id is the struct name, an underscore and the component name.
			for (int i = 0; i < components.Length; i += 2)
				structType.AddComponent(components[i], components[i + 1], null, builder.AddStringRef(ETCConstants.LANG_E, stName + "_" + components[i], components[i]));
		}

		/// <summary>Adds a parameter of a local struct type; values holds component and value by turns.</summary>
		private void AddSlaveStructParameter(IBuilder3 builder, IBuilderParameterSection section, uint uiId, string stType, string stName, params string[] values)
		{
			// Values are set only for the components listed; the pairs follow the same even-length
			// rule as AddSlaveStruct.
			IBuilderValueType valType = builder.CreateValueType(stType);
			for (int i = 0; i < values.Length; i += 2)
				valType.AddElementValue(values[i], values[i + 1]);
			// The string ref id is stName followed by the id in upper-case hex, so "Sync" with id
			// 4097 gets "Sync1001". This keeps the ids of entries that share a display name
			// distinct.
			IBuilderParameter param = section.AddParameter((int)uiId, stType, builder.AddStringRef(ETCConstants.LANG_E, stName + uiId.ToString("X"), stName), valType);
			param.SetAttributeOfflineAccess(AccessRight.Read);
			param.SetAttributeDownload(false);
		}

		/// <summary>
		/// Adds the count parameter and, through FillPdoStructs, the PDOs of one direction; the
		/// PDOs read from the slave XML are passed on in the module's PDO form and returned.
		/// </summary>
		private EtherCATModuleClass.PdoType[] AddSlavePdoSection(IBuilder3 builder, IBuilderConnector2 connector, string stSection, int iCountId, string stCountName,
			System.Collections.ArrayList pdos, int iPdoIds, int iInfoPdoIds)
		{
			// The section name string doubles as its string ref id, the same pattern the module
			// path uses for its Rx and Tx sections.
			IBuilderParameterSection section = connector.AddParameterSection(builder.AddStringRef(ETCConstants.LANG_E, stSection, stSection));
			IBuilderStringRef countId = builder.AddStringRef(ETCConstants.LANG_E, stCountName, stCountName);
			IBuilderValueType valType = builder.CreateValueType(PREFIX_STD_DWORD);
			// pdos must not be null: its count becomes the default of the count parameter and sets
			// the size of the returned array.
			valType.SetDefaultValue(pdos.Count.ToString());
			IBuilderParameter param = section.AddParameter(iCountId, PREFIX_STD_DWORD, countId, valType);
			param.SetAttributeDownload(true);
			param.SetAttributeFunctional(false);
			param.AddCustomType("");
			param.SetDescription(countId);

			EtherCATModuleClass.PdoType[] pdoTypes = new EtherCATModuleClass.PdoType[pdos.Count];
			for (int i = 0; i < pdos.Count; i++)
			{
				RXTXPDO pdo = (RXTXPDO)pdos[i];
				EtherCATModuleClass.PdoType p = new EtherCATModuleClass.PdoType();
				// The index is written as "#x" with four upper-case hex digits, so 6656 becomes
				// "#x1A00".
				p.Index = new EtherCATModuleClass.PdoTypeIndex() { Value = "#x" + pdo.uiIndex.ToString("X4") };
				// Only an English name is given, so CreateNameType later falls back from German to
				// this entry.
				p.Name = new EtherCATModuleClass.NameType[] { new EtherCATModuleClass.NameType() { LcId = "1033", Value = pdo.sName } };
				p.Exclude = pdo.Exclude;
				p.Fixed = pdo.bFixed; p.FixedSpecified = true;
				p.Mandatory = pdo.bMandatory; p.MandatorySpecified = true;
				p.Virtual = pdo.bVirtual; p.VirtualSpecified = true;
				// A negative sync manager number means none; the value is still copied but marked
				// unspecified, matching PdoBytes, which skips such PDOs.
				p.Sm = pdo.iSm; p.SmSpecified = pdo.iSm >= 0;
				p.Su = pdo.iSu; p.SuSpecified = true;
				if (pdo.Entry != null)
				{
					p.Entry = new EtherCATModuleClass.PdoTypeEntry[pdo.Entry.Length];
					for (int j = 0; j < pdo.Entry.Length; j++)
					{
						XMLPDOENTRY e = pdo.Entry[j];
						int iBitLen;
						// An entry size that does not parse gives BitLen 0.
						int.TryParse(e.sSize, out iBitLen);
						p.Entry[j] = new EtherCATModuleClass.PdoTypeEntry() {
							Index = new EtherCATModuleClass.PdoTypeEntryIndex() { Value = e.sIndex }, SubIndex = e.sSubIndex, BitLen = iBitLen,
							Name = new EtherCATModuleClass.NameType[] { new EtherCATModuleClass.NameType() { LcId = "1033", Value = e.sName } },
							DataType = new EtherCATModuleClass.PdoTypeEntryDataType() { Value = e.sDataType }, Comment = e.sComment };
					}
				}
				pdoTypes[i] = p;
			}
			// FillPdoStructs receives the same converted array that is returned, so the channel
			// step and the PDO parameters use one source.
			FillPdoStructs(builder, connector, section, pdoTypes, iPdoIds, iInfoPdoIds);
			return pdoTypes;
		}

		public void CreateModuleDevice(Stream stream, ETCModule module)
		{
			IBuilder3 builder = CreateBuilder();
			builder.SetStringsNamespace(PREFIX_LOCAL);
			builder.SetTypesNamespace(PREFIX_LOCAL_TYPES);
			builder.SetFilesNamespace(PREFIX_LOCAL);
			
			// Modules always get version "0", unlike slaves, whose version comes from the device.
			IBuilderDeviceIdentification devidref = builder.CreateDeviceIdentification(ETCConstants.MODULE_TYPE, module.GetDeviceIdString(),"0");

			// Uses the localized module names, German first and English as the fallback; this can
			// be null when neither language is present.
			IBuilderStringRef devicename = CreateNameType(builder, "devicename", module.Module.Name);
			IBuilderStringRef instancename = builder.AddStringRef(ETCConstants.LANG_E, "instancename", module.Module.Type.Value);
			string stDescrText = "Ethercat Module imported from Slave XML: ";
			stDescrText += Path.GetFileName(module.sFileName);
			stDescrText += " Device: ";
			// The prefix is put in front of each localized module name, so every language gets its
			// own full description text.
			IBuilderStringRef typedevicedescription = CreateNameType(builder, "typedevicedescription", stDescrText,  module.Module.Name);
			
			// Only the first vendor name is used, so Vendor.Name must hold at least one entry.
			string vendornameId = module.Vendor.Name[0].Value.Replace(" ", "");		//build a valid (iec) identifier
			vendornameId = System.Text.RegularExpressions.Regex.Replace(vendornameId, @"[^a-zA-Z0-9]", "a");
			IBuilderStringRef vendorname = builder.AddStringRef(ETCConstants.LANG_E, vendornameId, module.Vendor.Name[0].Value);
			
			IBuilderDeviceInfo info = builder.CreateDeviceInfo(
				devicename,
				typedevicedescription,
				vendorname,
				"",
				null,
				null,instancename);
						
			IBuilderDevice2 dev = builder.CreateDevice2(module.bHide, devidref, info);
			IBuilderSlotAdapter moduleadapter = dev.CreateSlotAdapter(1, false);
			IBuilderConnector2 connector = null;
									
			string moduleid = INTERFACE_ETHC;
			
			int nVnr = 0;
			XMLFileHelper.GetHexValue(module.Vendor.Id, out nVnr);
			
			// The connector interface combines the common prefix, the vendor id in upper-case hex
			// and the module class; a vendor id parsed to 2 with class "X" yields the prefix
			// followed by "_2_Module_X".
			moduleid += "_" + nVnr.ToString("X") + "_Module_" + module.Module.Type.ModuleClass;
		
			connector = (IBuilderConnector2)((IBuilderAddConnector)dev).AddConnector(ETCConstants.MODULE_TYPE, moduleid, moduleadapter);
			
			connector.SetConnectorRole(ConnectorRole.Child);
            connector.SetExplicit(false);
            connector.SetHostPath(-1);
			connector.SetConnectorId(1);
					
			IBuilderStringRef connecttorifname = builder.AddStringRef(ETCConstants.LANG_E, "EtherCATModule", "Module");
			connector.SetInterfaceName(connecttorifname);
			
			IBuilderStringRef parsectionGenId = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETERSECTION_GENERAL, ETCConstants.ETC_PARAMETERSECTION_GENERAL);
			IBuilderParameterSection generalsec = connector.AddParameterSection(parsectionGenId);
			
			IBuilderStringRef parNameId = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_MODULEIDENT, ETCConstants.ETC_NAME_MODULEIDENT);
			IBuilderValueType valTypeU = builder.CreateValueType(PREFIX_STD_DWORD);
            // The identity value is turned into IEC form by ConvertToIEC before it becomes the
            // DWORD default.
            valTypeU.SetDefaultValue(Convert.ToString(ConvertToIEC(module.Module.Type.ModuleIdent)));
			IBuilderParameter param = generalsec.AddParameter((int)ETCConstants.ETC_MODULE_MODULEIDENT, PREFIX_STD_DWORD, parNameId, valTypeU);
			param.SetAttributeOfflineAccess(AccessRight.ReadWrite);
			param.SetAttributeDownload(true);
			
			parNameId = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_MODULECLASS, ETCConstants.ETC_NAME_MODULECLASS);
			valTypeU = builder.CreateValueType(PREFIX_STD_STRING);
            // The class is put between single quotes so that the default is an IEC string literal.
            valTypeU.SetDefaultValue("'" + module.Module.Type.ModuleClass + "'");
			param = generalsec.AddParameter((int)ETCConstants.ETC_MODULE_MODULECLASS, PREFIX_STD_STRING, parNameId, valTypeU);
			param.SetAttributeOfflineAccess(AccessRight.ReadWrite);
			param.SetAttributeDownload(false);

			// The PDO group parameter is added only when the XML set it, so modules without a
			// group get no parameter at that id.
			if (module.Module.Type.ModulePdoGroupSpecified)
			{
                parNameId = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_MODULEPDOGROUP, ETCConstants.ETC_NAME_MODULEPDOGROUP);
                valTypeU = builder.CreateValueType(PREFIX_STD_DINT);
                valTypeU.SetDefaultValue(Convert.ToString(module.Module.Type.ModulePdoGroup));
                param = generalsec.AddParameter((int)ETCConstants.ETC_MODULE_MODULEPDOGROUP, PREFIX_STD_DINT, parNameId, valTypeU);
                param.SetAttributeOfflineAccess(AccessRight.ReadWrite);
                param.SetAttributeDownload(true);
            }
		
			CreatePdoStructs(builder);

			int paramid,psid;
			IBuilderStringRef psName;
			paramid  = (int)ETCConstants.ETC_RXPDO_ENTRIES;
			psid = (int)ETCConstants.ETC_RXPDO_INFOENTRIES; 
			psName = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETERSECTION_RX, ETCConstants.ETC_PARAMETERSECTION_RX);
			IBuilderParameterSection rxsec = connector.AddParameterSection(psName);
			
			IBuilderStringRef norxId = builder.AddStringRef(ETCConstants.LANG_E, "Parameter_NumberOfRx", "Number of RxPDOs of the Slave");
			valTypeU = builder.CreateValueType(PREFIX_STD_DWORD);
			// A module without RxPDOs still gets the section and a count of 0, but no PDO
			// parameters.
			if (module.Module.RxPdo!=null)
				valTypeU.SetDefaultValue(module.Module.RxPdo.Length.ToString());
			else
				valTypeU.SetDefaultValue("0");
			param = rxsec.AddParameter((int)ETCConstants.ETC_NORXPDO, PREFIX_STD_DWORD, norxId, valTypeU);
			param.SetAttributeDownload(true);
			param.SetAttributeFunctional(false);
			param.AddCustomType("");
			param.SetDescription(norxId);
						
            if ((module.Module.RxPdo!=null) )
			{
				FillPdoStructs(builder, connector, rxsec, module.Module.RxPdo, paramid, psid);
			}		
	
			paramid  = (int)ETCConstants.ETC_TXPDO_ENTRIES;
			psid = (int)ETCConstants.ETC_TXPDO_INFOENTRIES; 
			psName = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETERSECTION_TX, ETCConstants.ETC_PARAMETERSECTION_TX);
			IBuilderParameterSection txsec = connector.AddParameterSection(psName);
			
			IBuilderStringRef notxId = builder.AddStringRef(ETCConstants.LANG_E, "Parameter_NumberOfTx", "Number of TxPDOs of the Slave");
			valTypeU = builder.CreateValueType(PREFIX_STD_DWORD);
			// The same pattern for the TxPDOs: the count is always written, but PDO parameters are
			// added only when the array exists.
			if (module.Module.TxPdo!=null)
				valTypeU.SetDefaultValue(module.Module.TxPdo.Length.ToString());
			else
				valTypeU.SetDefaultValue("0");
			param = txsec.AddParameter((int)ETCConstants.ETC_NOTXPDO, PREFIX_STD_DWORD, notxId, valTypeU);
			param.SetAttributeDownload(true);
			param.SetAttributeFunctional(false);
			param.AddCustomType("");
			param.SetDescription(notxId);
						

			if ((module.Module.TxPdo!=null) )
			{
				FillPdoStructs(builder, connector,txsec, module.Module.TxPdo, paramid, psid);
			}

			string xmlFileName = Path.GetFileName(module.sFileName);
			xmlFileName = Path.GetFileName(module.sFileName);
			IBuilderFileRef xmlfileref = builder.AddFileRef(null,"local", "XMLFile", xmlFileName);
			info.AddFileRef(ETCConstants.FILEKEY_COMMON_XML , xmlfileref);
			
            // The two editors are requested only when the connector supports IBuilderConnector4;
            // otherwise the description is written without them.
            if (connector is IBuilderConnector4)
            {
                (connector as IBuilderConnector4).AddShowEditor("DeviceInformation");
                (connector as IBuilderConnector4).AddShowEditor("IoMappingEditor");
            }

			builder.BuildDeviceDescription(stream);
		}

		/// <summary>
		/// Adds one channel parameter for each mapped element of each PDO entry. The ids run on
		/// from uiStartAddress + iId + 1, and iId is raised by one per channel, so a start S with
		/// iId 0 gives S+1, S+2 and so on. Because iId is passed by ref, the caller learns how many
		/// channels were added.
		/// </summary>
		private void CreateInOutputs(IBuilder3 builder, IBuilderConnector2 connector, uint uiStartAddress, ChannelType channeltype, EtherCATModuleClass.PdoType[] pdos, ref int iId)
		{
			IBuilderValueType valtype;
			IBuilderParameter param;
			int nPdo = 0;
			foreach( EtherCATModuleClass.PdoType pdo in pdos)
			{
				nPdo++;
				int nPdoEntr = 0;
				foreach( EtherCATModuleClass.PdoTypeEntry pdoentr in pdo.Entry)
				{
					nPdoEntr++;
					string strType = pdoentr.DataType!=null?pdoentr.DataType.Value:null;
					// Without a name, the identifier is built from the 1-based PDO and entry
					// positions; the third entry of the second PDO gives "pdoEntry23".
					string strIdent = (pdoentr.Name!=null && pdoentr.Name.Length>0)?pdoentr.Name[0].Value:"pdoEntry" + nPdo.ToString() + nPdoEntr.ToString();

					strIdent = BuildIecIdentifier(strIdent);	//omit invalid characters

					int nNrElem = 1, i;
					AccessRight accessrights = AccessRight.ReadWrite;
					if (strType!=null)
					{
						// A BIT entry becomes one channel per bit, so an entry with BitLen 4 adds
						// four BIT channels.
						if (strType == "BIT")
							nNrElem = pdoentr.BitLen;
					}
					else 
					{
						// Entries without a data type get no access rights, and their type is
						// derived from the bit length.
						accessrights = AccessRight.None;
						nNrElem = pdoentr.BitLen;
						switch (nNrElem)
						{
							case 8:
								strType = "USINT";
								nNrElem = nNrElem/8;
								break;
							case 16:
								strType = "INT";
								nNrElem = nNrElem/16;
								break;
							case 32:
								strType = "DWORD";
								nNrElem = nNrElem/32;
								break;
							// Any other length is split into BIT channels, one per bit, so 24 bits
							// give 24 channels and 0 bits give none.
							default:
								strType = "BIT";
								break;

						}
					}
					for (i = 0; i < nNrElem; i++)
					{
						// The channel's display text comes from the entry's German or English name
						// under the cleaned identifier; "---" is used only when neither language
						// is present.
						IBuilderStringRef connectorname = CreateNameType(builder, strIdent, pdoentr.Name);
						if (connectorname == null)
							connectorname  = builder.AddStringRef(ETCConstants.LANG_E, strIdent, "---");
                        string typename;
						// The parameter's type is the name CreateInOutType reports through
						// typename, not strType itself.
						valtype = EthercatDeviceDescriptionConverter.InOutType.CreateInOutType(strType, builder, out typename);
						valtype.SetDefaultValue("0");
                        param = ((IBuilderAddParameter)connector).AddParameter((int)uiStartAddress + iId + 1, typename, connectorname, valtype);
						param.SetAttributeOfflineAccess(accessrights);
						param.SetAttributeOnlineAccess(accessrights);
						param.SetAttributeDownload(true);						
						param.SetAttributeChannel(channeltype);
						param.SetDescription(connectorname);
						iId++;
					}
				}
			}
		}
		#endregion



	}
	
}
