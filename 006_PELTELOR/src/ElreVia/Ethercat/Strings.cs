/*
 * Gives the EtherCAT part typed access to its localized texts and its logo picture. A single
 * ResourceManager serves every property; it is built on first use from this assembly's embedded
 * Strings resources. Each property does a fresh lookup by its key in Culture, so a change to
 * Culture affects the next read. The properties hold no values of their own, and a key with no
 * matching resource entry yields null rather than an error.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// The part's texts and pictures, read from Strings.resx.
	/// </summary>
	internal class Strings
	{
		/// <summary>
		/// Null until the ResourceManager getter first runs, then reused for every later lookup.
		/// </summary>
		private static ResourceManager resourceMan;

		/// <summary>
		/// Every property below goes through this getter, so the manager is built by whichever
		/// property is read first.
		/// </summary>
		internal static ResourceManager ResourceManager
		{
			get
			{
				// Created lazily, so nothing is loaded until a text or picture is first asked for.
				if (resourceMan == null)
					resourceMan = new ResourceManager("PELTELOR.ElreVia.Ethercat.Strings", typeof(Strings).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// Null by default, in which case lookups use the current thread's UI culture; texts
		/// missing in a specific culture fall back to the neutral resources.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// GetObject returns null when the entry is missing, and the cast throws
		/// InvalidCastException if the entry is not a Bitmap.
		/// </summary>
		internal static Bitmap logo => (Bitmap)ResourceManager.GetObject("logo", Culture);
		internal static string DeleteSDO => ResourceManager.GetString("DeleteSDO", Culture);
		internal static string Delete_Query => ResourceManager.GetString("Delete_Query", Culture);
		/// <summary>
		/// Each key string must match its resx entry letter for letter, spelling included; renaming
		/// a property keeps lookups working only while the quoted key stays unchanged.
		/// </summary>
		internal static string ErrorAdapterUnkown => ResourceManager.GetString("ErrorAdapterUnkown", Culture);
		internal static string ErrorCreateTaskFailure => ResourceManager.GetString("ErrorCreateTaskFailure", Culture);
		/// <summary>
		/// The ErrorECATFoE_ series is keyed by the numbers in its names, 0 to 10 and 200 to 202;
		/// adding a number needs both a resx entry and a property here.
		/// </summary>
		internal static string ErrorECATFoE_0 => ResourceManager.GetString("ErrorECATFoE_0", Culture);
		internal static string ErrorECATFoE_1 => ResourceManager.GetString("ErrorECATFoE_1", Culture);
		internal static string ErrorECATFoE_2 => ResourceManager.GetString("ErrorECATFoE_2", Culture);
		internal static string ErrorECATFoE_3 => ResourceManager.GetString("ErrorECATFoE_3", Culture);
		internal static string ErrorECATFoE_4 => ResourceManager.GetString("ErrorECATFoE_4", Culture);
		internal static string ErrorECATFoE_5 => ResourceManager.GetString("ErrorECATFoE_5", Culture);
		internal static string ErrorECATFoE_6 => ResourceManager.GetString("ErrorECATFoE_6", Culture);
		internal static string ErrorECATFoE_7 => ResourceManager.GetString("ErrorECATFoE_7", Culture);
		internal static string ErrorECATFoE_8 => ResourceManager.GetString("ErrorECATFoE_8", Culture);
		internal static string ErrorECATFoE_9 => ResourceManager.GetString("ErrorECATFoE_9", Culture);
		internal static string ErrorECATFoE_10 => ResourceManager.GetString("ErrorECATFoE_10", Culture);
		internal static string ErrorECATFoE_200 => ResourceManager.GetString("ErrorECATFoE_200", Culture);
		internal static string ErrorECATFoE_201 => ResourceManager.GetString("ErrorECATFoE_201", Culture);
		internal static string ErrorECATFoE_202 => ResourceManager.GetString("ErrorECATFoE_202", Culture);
		internal static string ErrorECATFoE_GeneralError => ResourceManager.GetString("ErrorECATFoE_GeneralError", Culture);
		internal static string ErrorExportingXML => ResourceManager.GetString("ErrorExportingXML", Culture);
		internal static string ErrorNoTaskconfig => ResourceManager.GetString("ErrorNoTaskconfig", Culture);
		internal static string ErrorServiceUnknown => ResourceManager.GetString("ErrorServiceUnknown", Culture);
		internal static string ErrorSetSourceMacID => ResourceManager.GetString("ErrorSetSourceMacID", Culture);
		internal static string ErrorXmlNameMissing => ResourceManager.GetString("ErrorXmlNameMissing", Culture);
		internal static string Error_Value_not_allowed => ResourceManager.GetString("Error_Value_not_allowed", Culture);
		/// <summary>
		/// GetString throws InvalidOperationException when the entry it finds is not a string, so
		/// each of these keys must hold text, unlike logo.
		/// </summary>
		internal static string EtherCATExpertProcessDataPageName => ResourceManager.GetString("EtherCATExpertProcessDataPageName", Culture);
		internal static string EtherCATFMMUSyncPageName => ResourceManager.GetString("EtherCATFMMUSyncPageName", Culture);
		internal static string EtherCATFirmwareFiles_Filter => ResourceManager.GetString("EtherCATFirmwareFiles_Filter", Culture);
		internal static string EtherCATMasterPageName => ResourceManager.GetString("EtherCATMasterPageName", Culture);
		internal static string EtherCATOnlinePageName => ResourceManager.GetString("EtherCATOnlinePageName", Culture);
		internal static string EtherCATProcessDataPageName => ResourceManager.GetString("EtherCATProcessDataPageName", Culture);
		internal static string EtherCATSDOPageName => ResourceManager.GetString("EtherCATSDOPageName", Culture);
		internal static string EtherCATSlavePageName => ResourceManager.GetString("EtherCATSlavePageName", Culture);
		internal static string EtherCATTerminalConfiguration_Filter => ResourceManager.GetString("EtherCATTerminalConfiguration_Filter", Culture);
		internal static string Input_Name => ResourceManager.GetString("Input_Name", Culture);
		internal static string MbxIn_Name => ResourceManager.GetString("MbxIn_Name", Culture);
		internal static string MbxOut_Name => ResourceManager.GetString("MbxOut_Name", Culture);
		internal static string No_Gateway => ResourceManager.GetString("No_Gateway", Culture);
		internal static string NotEtherCATXML => ResourceManager.GetString("NotEtherCATXML", Culture);
		/// <summary>
		/// The OperationMode_ texts are separate keys, one per mode, so each can be translated on
		/// its own.
		/// </summary>
		internal static string OperationMode_BootStrap => ResourceManager.GetString("OperationMode_BootStrap", Culture);
		internal static string OperationMode_Init => ResourceManager.GetString("OperationMode_Init", Culture);
		internal static string OperationMode_Operational => ResourceManager.GetString("OperationMode_Operational", Culture);
		internal static string OperationMode_Preoperational => ResourceManager.GetString("OperationMode_Preoperational", Culture);
		internal static string OperationMode_SafeOperational => ResourceManager.GetString("OperationMode_SafeOperational", Culture);
		internal static string Output_Name => ResourceManager.GetString("Output_Name", Culture);
		internal static string PDO_Fixed => ResourceManager.GetString("PDO_Fixed", Culture);
		internal static string TaskConfigEditorFactoryName => ResourceManager.GetString("TaskConfigEditorFactoryName", Culture);
		/// <summary>
		/// The Treetable column headers are looked up again on each access, so a header built after
		/// Culture changes picks up the new language.
		/// </summary>
		internal static string TreetableColumnAbort => ResourceManager.GetString("TreetableColumnAbort", Culture);
		internal static string TreetableColumnBitLength => ResourceManager.GetString("TreetableColumnBitLength", Culture);
		internal static string TreetableColumnComment => ResourceManager.GetString("TreetableColumnComment", Culture);
		internal static string TreetableColumnDefault => ResourceManager.GetString("TreetableColumnDefault", Culture);
		internal static string TreetableColumnFlags => ResourceManager.GetString("TreetableColumnFlags", Culture);
		internal static string TreetableColumnIDN => ResourceManager.GetString("TreetableColumnIDN", Culture);
		internal static string TreetableColumnIndexSubIndex => ResourceManager.GetString("TreetableColumnIndexSubIndex", Culture);
		internal static string TreetableColumnJump => ResourceManager.GetString("TreetableColumnJump", Culture);
		internal static string TreetableColumnLine => ResourceManager.GetString("TreetableColumnLine", Culture);
		internal static string TreetableColumnName => ResourceManager.GetString("TreetableColumnName", Culture);
		internal static string TreetableColumnNextLine => ResourceManager.GetString("TreetableColumnNextLine", Culture);
		internal static string TreetableColumnType => ResourceManager.GetString("TreetableColumnType", Culture);
		internal static string TreetableColumnValue => ResourceManager.GetString("TreetableColumnValue", Culture);
		internal static string Unknown_Name => ResourceManager.GetString("Unknown_Name", Culture);
		internal static string UnsupportedDatatype => ResourceManager.GetString("UnsupportedDatatype", Culture);
		internal static string UpdateQueryKeepSettings => ResourceManager.GetString("UpdateQueryKeepSettings", Culture);
		internal static string UserDefinedDCSettings => ResourceManager.GetString("UserDefinedDCSettings", Culture);
		/// <summary>
		/// Last key of the list; a new entry needs a matching resx key, since no property here
		/// checks for a null result.
		/// </summary>
		internal static string Wrong_MACAddress => ResourceManager.GetString("Wrong_MACAddress", Culture);
	}
}
