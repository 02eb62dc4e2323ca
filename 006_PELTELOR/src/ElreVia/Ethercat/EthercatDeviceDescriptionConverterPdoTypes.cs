/*
 * Defines the type-name strings and helpers used to declare and fill the PDO (process data object)
 * parameters of an EtherCAT device description through the device description builder.
 * CreatePdoStructs declares three struct types on the builder: a PDO entry struct, an entry info
 * struct, and an RX/TX PDO header struct. FillPdoStructs then creates values of those same struct
 * type names and adds one nested parameter section per PDO. Each section holds an optional exclude
 * array, one entry parameter and one info parameter per entry, and finally the PDO header
 * parameter. The parameter ids come from two running bases, iPdoIds and iInfoPdoIds, which the
 * caller passes in and which advance by a fixed step for each PDO.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;

using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceObject.DeviceDescriptionBuilder;
using PELTELOR.ElreVia.Ethercat.EtherCATModuleClass;
using _3S.CoDeSys.Controls;

namespace PELTELOR.ElreVia.Ethercat
{
	public partial class EthercatDeviceDescriptionConverter : IDeviceDescriptionConverter
	{
		public static readonly string MODULE_VERSION = "1.0.0.0";

		public static readonly string INTERFACE_ETHC = "Ethercat";
		public static readonly string PREFIX_COMMON = "Common";
		public static readonly string PREFIX_LOCAL = "local";
		public static readonly string PREFIX_LOCAL_TYPES = "localTypes";
		/// <summary>
		/// Static field initializers run in textual order, so PREFIX_COMMON and INTERFACE_ETHC must
		/// stay above this line; the result is "Common.Ethercat". If they moved below, they would
		/// still be null here and the result would be ".Ethercat".
		/// </summary>
		public static readonly string INTERFACE_COMMON_ETHC = PREFIX_COMMON + "." + INTERFACE_ETHC;
		/// <summary>
		/// Built the same way as the line above, giving "Common.Ethercat.Module".
		/// </summary>
		public static readonly string INTERFACE_COMMON_ETHC_MODULE = PREFIX_COMMON + "." + INTERFACE_ETHC + ".Module";
		
		public static readonly string PREFIX_PHYSICALADDRESS = "physicalAddress";
		public static readonly string PREFIX_GLOBALSTARTADDR = "globstartadr";

		public static readonly string FILEID_DEVICEIMAGE = "DeviceImage";
		public static readonly string FILEID_DEVICEICON = "DeviceIcon";

		//data types
		public static readonly string PREFIX_STD = "std";
		//bit
		public static readonly string PREFIX_STD_BIT = PREFIX_STD + ":" + "BIT";
		//bool
		public static readonly string PREFIX_STD_BOOL = PREFIX_STD + ":" + "BOOL";
		//int
		public static readonly string PREFIX_STD_INT = PREFIX_STD + ":" + "INT";
		//sint
		public static readonly string PREFIX_STD_SINT = PREFIX_STD + ":" + "SINT";
		//dint
		public static readonly string PREFIX_STD_DINT = PREFIX_STD + ":" + "DINT";
		//udint
		public static readonly string PREFIX_STD_UDINT = PREFIX_STD + ":" + "UDINT";
		//uint
		public static readonly string PREFIX_STD_UINT = PREFIX_STD + ":" + "UINT";
		//usint
		public static readonly string PREFIX_STD_USINT = PREFIX_STD + ":" + "USINT";
		//byte
		public static readonly string PREFIX_STD_BYTE = PREFIX_STD + ":" + "BYTE";
		//word
		public static readonly string PREFIX_STD_WORD = PREFIX_STD + ":" + "WORD";
		//dword
		public static readonly string PREFIX_STD_DWORD = PREFIX_STD + ":" + "DWORD";
		//string
		public static readonly string PREFIX_STD_STRING = PREFIX_STD + ":" + "STRING";
		//Real
		public static readonly string PREFIX_STD_REAL = PREFIX_STD + ":" + "REAL";
		//LReal
		public static readonly string PREFIX_STD_LREAL = PREFIX_STD + ":" + "LREAL";

		//array
		public static readonly string Array = "ARRAY";
		//INT
		public static readonly string INT_TYPE = "INT";
		
		/// <summary>
		///  Defines the guid of Ethercat Device Description Builder Version.
		/// </summary>
		private static readonly Guid GUID_DEVICEDESCRIPTIONBUILDER = new Guid("{7BAC9D1C-3D8C-4ce4-B614-108CF39EEEF3}");

		public EthercatDeviceDescriptionConverter()
		{
		}
		private ArrayList _devdescbuilders = new ArrayList();

		/// <summary>
		/// Holds unqualified type names as static strings; abstract with a protected constructor,
		/// so it is only used for its static members.
		/// </summary>
		internal abstract class BaseTypes
		{
			public static readonly string UInt = "UINT";
			public static readonly string Array = "ARRAY";

			protected BaseTypes() { }
		}

		/// <summary>
		/// Same names as BaseTypes but with the "std:" namespace prefix. PREFIX_STD must stay first
		/// so that the fields below see it initialized, making UInt "std:UINT" and Array
		/// "std:ARRAY".
		/// </summary>
		internal abstract class StdTypes
		{
			private static readonly string PREFIX_STD = "std" + ":";
			public static readonly string UInt = PREFIX_STD + EthercatDeviceDescriptionConverter.BaseTypes.UInt;
			public static readonly string Array = PREFIX_STD + EthercatDeviceDescriptionConverter.BaseTypes.Array;

			/// <summary>
			/// Builds a zero-based IEC array declaration whose upper bound is nLength - 1; for
			/// example, base "UINT" with length 3 gives "std:ARRAY[0..2] OF UINT". Only negative
			/// lengths are rejected, so zero passes the check.
			/// </summary>
			public static string BuildArrayType(String stBaseType, int nLength)
			{
				if (nLength < 0)
				{
					throw new ArgumentOutOfRangeException("nLength", nLength, "Length has to be >= 0");
				}
				return String.Format("{0}[0..{1}] OF {2}", EthercatDeviceDescriptionConverter.StdTypes.Array, nLength - 1, stBaseType);
			}

			protected StdTypes() { }
		}

		#region PdoStructs

		/// <summary>
		/// Declares on the builder the struct types whose names FillPdoStructs later uses in
		/// CreateValueType and AddParameter.
		/// </summary>
		private void CreatePdoStructs(IBuilder3 builder)
		{
			// Registers the display string for the entry struct name; the returned reference is
			// not kept.
			builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_ENTRY, ETCConstants.ETC_PARAMETER_PDO_ENTRY);

			IBuilderStringRef strrefInfoEntryIndex = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_INDEX, ETCConstants.ETC_PARAMETER_ENTRY_INDEX);
			IBuilderStringRef strrefInfoEntrySubindex = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX, ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX);
			IBuilderStringRef strrefInfoEntrySize = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_SIZE, ETCConstants.ETC_PARAMETER_ENTRY_SIZE);
			IBuilderStringRef strrefInfoEntryOffset = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_OFFSET, ETCConstants.ETC_PARAMETER_ENTRY_OFFSET);
			IBuilderStringRef strrefInfoEntryName = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_NAME, ETCConstants.ETC_PARAMETER_ENTRY_NAME);
			IBuilderStringRef strrefInfoEntryDataType = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_DATATYPE, ETCConstants.ETC_PARAMETER_ENTRY_DATATYPE);
			IBuilderStringRef strrefInfoEntryDefault = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_DEFAULT, ETCConstants.ETC_PARAMETER_ENTRY_DEFAULT);
			IBuilderStringRef strrefInfoEntryComment = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_ENTRY_COMMENT, ETCConstants.ETC_PARAMETER_ENTRY_COMMENT);

			// The entry struct gets four std:UINT components (index, subindex, size, offset), and
			// the info struct gets four std:STRING components (name, data type, default, comment).
			IBuilderStructType structPdoEntry = builder.AddStructType(ETCConstants.ETC_PARAMETER_PDO_ENTRY);
			IBuilderStructType structPdoInfo = builder.AddStructType(ETCConstants.ETC_PARAMETER_PDO_INFO);

			//ID38202
			IBuilderComponent compIndex38202PdoEntry = structPdoEntry.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_INDEX, PREFIX_STD_UINT, null, strrefInfoEntryIndex);
			// Each component uses the same string reference both as its name text and as its
			// description.
			compIndex38202PdoEntry.SetDescription(strrefInfoEntryIndex);

			IBuilderComponent compSubindex38202PdoEntry = structPdoEntry.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX, PREFIX_STD_UINT, null, strrefInfoEntrySubindex);
			compSubindex38202PdoEntry.SetDescription(strrefInfoEntrySubindex);

			IBuilderComponent compSize38202PdoEntry = structPdoEntry.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_SIZE, PREFIX_STD_UINT, null, strrefInfoEntrySize);
			compSize38202PdoEntry.SetDescription(strrefInfoEntrySize);

			IBuilderComponent compOffset38202PdoEntry = structPdoEntry.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_OFFSET, PREFIX_STD_UINT, null, strrefInfoEntryOffset);
			compOffset38202PdoEntry.SetDescription(strrefInfoEntryOffset);


			IBuilderComponent compName38202PdoInfo = structPdoInfo.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_NAME, PREFIX_STD_STRING, null, strrefInfoEntryName);
			compName38202PdoInfo.SetDescription(strrefInfoEntryName);

			IBuilderComponent compDataType38202PdoInfo = structPdoInfo.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_DATATYPE, PREFIX_STD_STRING, null, strrefInfoEntryDataType);
			compDataType38202PdoInfo.SetDescription(strrefInfoEntryDataType);

			IBuilderComponent compDefault38202PdoInfo = structPdoInfo.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_DEFAULT, PREFIX_STD_STRING, null, strrefInfoEntryDefault);
			compDefault38202PdoInfo.SetDescription(strrefInfoEntryDefault);

			IBuilderComponent compComment38202PdoInfo = structPdoInfo.AddComponent(ETCConstants.ETC_PARAMETER_ENTRY_COMMENT, PREFIX_STD_STRING, null, strrefInfoEntryComment);
			compComment38202PdoInfo.SetDescription(strrefInfoEntryComment);


			//ID38203
			IBuilderStringRef strrefInfoPdoNumberOfExcludes = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES, ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES);
			IBuilderStringRef strrefInfoPdoNumberOfEntries = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES, ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES);
			IBuilderStringRef strrefInfoPdoIndex = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_INDEX, ETCConstants.ETC_PARAMETER_PDO_INDEX);
			IBuilderStringRef strrefInfoPdoName = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_NAME, ETCConstants.ETC_PARAMETER_PDO_NAME);
			IBuilderStringRef strrefInfoPdoFixed = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_FIXED, ETCConstants.ETC_PARAMETER_PDO_FIXED);
			IBuilderStringRef strrefInfoPdoMandatory = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_MANDATORY, ETCConstants.ETC_PARAMETER_PDO_MANDATORY);
			IBuilderStringRef strrefInfoPdoVirtual = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_VIRTUAL, ETCConstants.ETC_PARAMETER_PDO_VIRTUAL);
			IBuilderStringRef strrefInfoPdoSm = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_SM, ETCConstants.ETC_PARAMETER_PDO_SM);
			IBuilderStringRef strrefInfoPdoSu = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_SU, ETCConstants.ETC_PARAMETER_PDO_SU);


			// The RX/TX header struct has nine components in this order; FillPdoStructs sets an
			// element value for every one of them except the name, which it sets only when the PDO
			// has one. Unlike the two structs above, these components get no SetDescription call.
			IBuilderStructType structRXPdo = builder.AddStructType(ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES, PREFIX_STD_INT, null, strrefInfoPdoNumberOfExcludes);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES, PREFIX_STD_INT, null, strrefInfoPdoNumberOfEntries);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_INDEX, PREFIX_STD_UINT, null, strrefInfoPdoIndex);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_FIXED, PREFIX_STD_BOOL, null, strrefInfoPdoFixed);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_MANDATORY, PREFIX_STD_BOOL, null, strrefInfoPdoMandatory);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_VIRTUAL, PREFIX_STD_BOOL, null, strrefInfoPdoVirtual);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_SM, PREFIX_STD_INT, null, strrefInfoPdoSm);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_SU, PREFIX_STD_INT, null, strrefInfoPdoSu);
			structRXPdo.AddComponent(ETCConstants.ETC_PARAMETER_PDO_NAME, PREFIX_STD_STRING, null, strrefInfoPdoName);
			//ID38203 end
		}

		/// <summary>
		/// For each PDO, adds a section whose parameter ids are laid out from the current base:
		/// iPdoIds for the header, iPdoIds + 1 for excludes, iPdoIds + n + 1 for entry n, and
		/// iInfoPdoIds + n + 1 for info n. Both bases advance by ETX_RXPDO_INCREMENT per PDO, so
		/// the ranges stay disjoint only while entry ids stay below that step.
		/// </summary>
		private void FillPdoStructs(IBuilder3 builder, IBuilderConnector2 connector, IBuilderParameterSection section,
										PdoType[] pdos, int iPdoIds, int iInfoPdoIds)
		{
			IBuilderValueType valType;
			IBuilderParameter param;
			// These two string references are created once and shared by the exclude and header
			// parameters of every PDO.
			IBuilderStringRef strrefExclude = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_EXCLUDE, ETCConstants.ETC_PARAMETER_PDO_EXCLUDE);

			IBuilderStringRef strrefPdoType = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX, ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX);

			// Add the Parameter Sections for the Pdos
			int num = 1;

			foreach (PdoType pdo in pdos)
			{
				// Section names are numbered from 1 in PDO order, e.g. the third PDO gets
				// ETC_PARAMETERSECTION_RX + "3".
				IBuilderStringRef strrefPdo = builder.AddStringRef(ETCConstants.LANG_E, ETCConstants.ETC_PARAMETERSECTION_RX + num.ToString(), ETCConstants.ETC_PARAMETERSECTION_RX + num.ToString());
				IBuilderParameterSection outSection = section.AddParameterSection(strrefPdo);
				num++;

				// Add the excludes
				string typeName = null;
				// A missing Exclude array counts as zero excludes, so no exclude parameter is
				// added.
				int excludeCount = 0;
				if (pdo.Exclude != null)
					excludeCount = pdo.Exclude.Length;
				if (excludeCount > 0)
				{
					// The array type uses the unqualified UINT base, so three excludes give
					// "std:ARRAY[0..2] OF UINT".
					typeName = StdTypes.BuildArrayType(BaseTypes.UInt, excludeCount);

					valType = builder.CreateValueType(typeName);
					StringBuilder stValue = new StringBuilder();

					// Writes the excludes as an array literal; a comma follows each element except
					// the last, so three values a, b, c become "[a,b,c]".
					stValue.Append("[");
					for (int i = 0; i < excludeCount; i++)
					{
						stValue.Append(Convert.ToString(pdo.Exclude[i]));
						if (excludeCount > i + 1)
						{
							stValue.Append(",");
						}
					}
					stValue.Append("]");

					valType.SetDefaultValue(stValue.ToString());
					// The exclude parameter takes id iPdoIds + 1, which is why entry numbering
					// starts at 1 and entry ids start at iPdoIds + 2.
					param = outSection.AddParameter(iPdoIds + 1, typeName, strrefExclude, valType);
					param.SetAttributeOfflineAccess(AccessRight.Write | AccessRight.Read);
					// Excludes are editable offline but are not downloaded.
					param.SetAttributeDownload(false);
				}


				int entryNum = 1;

				// A null Entry array is replaced by an empty one, so a PDO without entries still
				// gets its header parameter.
				foreach (PdoTypeEntry entry in pdo.Entry ?? new PdoTypeEntry[0])
				{

					IBuilderStringRef strrefInfoPdoEntryName;
					if (entry.Name != null)
					{
						// The entry name is the first name text plus the entry number, e.g.
						// "Status" with entry 1 becomes "Status1", and is then passed through
						// BuildIecIdentifier.
						string nameEntry = entry.Name[0].Value + entryNum.ToString();
						nameEntry = BuildIecIdentifier(nameEntry);
						// When the identifier comes back as "_", the number is appended again
						// after "RX", giving e.g. "_RX1".
						if (nameEntry == "_")
							nameEntry += "RX" + entryNum.ToString();
						strrefInfoPdoEntryName = CreateNameType(builder, nameEntry, entry.Name);
					}
					else
					{
						// Without a name, the string id is ETC_PARAMETER_PDO_ENTRY + "RX" +
						// number, while the displayed text is ETC_PARAMETER_PDO_ENTRY alone.
						string stRx = ETCConstants.ETC_PARAMETER_PDO_ENTRY;
						string stName = stRx + "RX" + entryNum.ToString();
						strrefInfoPdoEntryName = builder.AddStringRef(ETCConstants.LANG_E, stName, stRx);
					}



					// Each entry gets its own section under the PDO section, and both of its
					// parameters are added there.
					IBuilderParameterSection innerSection = outSection.AddParameterSection(strrefInfoPdoEntryName);

					//Create and fill a ValueType with AddElementValue-Methods
					valType = builder.CreateValueType(ETCConstants.ETC_PARAMETER_PDO_ENTRY);
					// Index and subindex go through ConvertToIEC, size is BitLen written in
					// decimal, and offset is left empty.
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_INDEX, ConvertToIEC(entry.Index.Value));
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX, ConvertToIEC(entry.SubIndex));
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_SIZE, Convert.ToString(entry.BitLen));
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_OFFSET, string.Empty);

					//Add Parameter with custom Type and fill it with ValueType valType
					param = innerSection.AddParameter(iPdoIds + entryNum + 1, ETCConstants.ETC_PARAMETER_PDO_ENTRY, strrefInfoPdoEntryName, valType);
					// The entry parameter is downloaded, while the info parameter added below is
					// not.
					param.SetAttributeOfflineAccess(AccessRight.Write | AccessRight.Read);
					param.SetAttributeDownload(true);

					//ValueType
					valType = builder.CreateValueType(ETCConstants.ETC_PARAMETER_PDO_INFO);
					// Name and data type are written as single-quoted string literals and are left
					// unset when missing; a null Comment still yields "''" because string
					// concatenation treats null as empty.
					if (entry.Name != null && entry.Name.Length > 0)
						valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_NAME, '\'' + entry.Name[0].Value + '\'');
					if (entry.DataType != null)
						valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_DATATYPE, '\'' + entry.DataType.Value + '\'');
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_DEFAULT, string.Empty);
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_ENTRY_COMMENT, '\'' + entry.Comment + '\'');

					//Parameter
					param = innerSection.AddParameter(iInfoPdoIds + entryNum + 1, ETCConstants.ETC_PARAMETER_PDO_INFO, strrefInfoPdoEntryName, valType);
					param.SetAttributeOfflineAccess(AccessRight.Write | AccessRight.Read);
					param.SetAttributeDownload(false);

					
					//If the low word of the entry number reaches 254,
					//numbering continues in the next block of 0x10000.
					if ((entryNum & 0xFFFF) == 254)
					{
						// Example: at entryNum 254 the masked value is 0, so entryNum becomes
						// 65536 and then 65537 after the increment. At 65790 (0x100FE) it becomes
						// 131072 and then 131073.
						entryNum = (entryNum & 0xFFFF00) + 65536;
					}
					entryNum++;
				}

				// The header is added after all entries. The entry count is the array length, not
				// the highest entry number used, which can differ once numbering has jumped to the
				// next block.
				valType = builder.CreateValueType(ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX);
				if (pdo.Exclude != null)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES, Convert.ToString(pdo.Exclude.Length));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES, "0");
				}
				if (pdo.Entry != null)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES, Convert.ToString(pdo.Entry.Length));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES, "0");
				}
				valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_INDEX, ConvertToIEC(pdo.Index.Value));
				if (pdo.Name != null && pdo.Name.Length > 0)
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_NAME, '\'' + pdo.Name[0].Value + '\'');
				// Optional XML attributes carry a matching *Specified flag. When the flag is set,
				// the value is written through Convert.ToString, so booleans appear as "True" or
				// "False"; when it is not set, the fallback is "FALSE" or "0".
				if (pdo.FixedSpecified)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_FIXED, Convert.ToString(pdo.Fixed));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_FIXED, "FALSE");
				}
				if (pdo.MandatorySpecified)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_MANDATORY, Convert.ToString(pdo.Mandatory));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_MANDATORY, "FALSE");
				}
				if (pdo.VirtualSpecified)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_VIRTUAL, Convert.ToString(pdo.Virtual));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_VIRTUAL, "FALSE");
				}
				if (pdo.SmSpecified)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_SM, Convert.ToString(pdo.Sm));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_SM, "0");
				}
				if (pdo.SuSpecified)
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_SU, Convert.ToString(pdo.Su));
				}
				else
				{
					valType.AddElementValue(ETCConstants.ETC_PARAMETER_PDO_SU, "0");
				}

				// The header parameter takes the base id iPdoIds itself and is downloaded.
				param = outSection.AddParameter(iPdoIds, ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX, strrefPdoType, valType);
				param.SetAttributeOfflineAccess(AccessRight.Write | AccessRight.Read);
				param.SetAttributeDownload(true);

				// Both bases move by the same step, so the next PDO's ids start one step higher.
				iPdoIds += (int)ETCConstants.ETX_RXPDO_INCREMENT;
				iInfoPdoIds += (int)ETCConstants.ETX_RXPDO_INCREMENT;
			}
		}

		/// <summary>
		/// Uppercases the value and rewrites "#X" as "16#", so "#x1A00" becomes "16#1A00". A value
		/// such as "0x1A00" has no "#X" and comes out as "0X1A00". Null or empty input gives an
		/// empty string.
		/// </summary>
		private string ConvertToIEC(string stValue)
		{
			// If no default value defined -> don't write to DD
			if (!string.IsNullOrEmpty(stValue))
			{
				stValue = stValue.ToUpperInvariant();
				stValue = stValue.Replace("#X", "16#");
				return stValue;
			}
			return string.Empty;
		}
		#endregion


		/// <summary>
		/// Drops everything up to and including the last X and prefixes "16#", so both "0x1A00" and
		/// "#x1A00" become "16#1A00". Input without an X is returned only uppercased. The input
		/// must not be null, since ToUpperInvariant is called on it first.
		/// </summary>
		public class XmlStrToIecStrConv
		{
			public static string HexParseString(string s)
			{
				StringBuilder sb = new StringBuilder();
				// Uppercasing before the search lets a lowercase x be found by LastIndexOf("X").
				s = s.ToUpperInvariant();
				
				int nPosCutTill = s.LastIndexOf("X");
				if (nPosCutTill >= 0)
				{
					s = s.Substring(nPosCutTill + 1);
					sb.Append("16#");
					sb.Append(s);
					return sb.ToString();
				}
				
				return  s;
			
			}
		}
	}
}
