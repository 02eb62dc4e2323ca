using System;
using System.IO;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;

namespace PELTELOR.ElreVia.LegacyHelper
{
	/// <summary>
	/// Helper Class with file- and directoryname
	/// </summary>
	public static class SafetyFileAndDirHelper
	{
		/// <summary>
		/// prefix for common files from repositories (common.file.ant_common.ini and common.file.ant_common.ini.crc)
		/// </summary>
		public static readonly string PREFIX_COMMON = "Common";
		
		/// <summary>
		/// fileId in repository for SafetyDescription file
		/// </summary>
		public static readonly string FILEID_SAFETYDESCRIPTION = "SafetyDescription";
		
		/// <summary>
		/// Name of the F-Param file that has the file entry of the "general safety description file"
		/// (normally the XML file that has the references to the other files: Blop, Ipar...
		/// </summary>
		public static readonly string FILEKEY_COMMON_SAFETYDESCRIPTION = "Common" + ".File." + FILEID_SAFETYDESCRIPTION;

		/// <summary>
		/// fileId in repository for crc file of SafetyDescription file
		/// </summary>
		public static readonly string FILEID_SAFETYDESCRIPTIONCRC = "SafetyDescriptionCRC";
		
		/// <summary>
		/// Name of the crc file for the safety description
		/// </summary>
		public static readonly string FILEKEY_COMMON_SAFETYDESCRIPTIONCRC = "Common" + ".File." + FILEID_SAFETYDESCRIPTIONCRC;

		/// <summary>
		/// fileId in repository for Stack-Parameter-Blob file
		/// </summary>
		public static readonly string FILEID_SAFETYSDD = "SafetyDescription";
		
		/// <summary>
		/// Name of XML file for common descriptions (F-Parameters)
		/// </summary>
		public static readonly string FILEKEY_COMMON_SAFETYSDD = "Common" + ".File." + FILEID_SAFETYSDD;

		/// <summary>
		/// prefix for working folders in temp directory
		/// </summary>
		public static readonly string SAFETY_FOLDERS_FOLDER = "ElreVia Safety Parameter";

		/// <summary>
		/// prefix for temporary files ($safeparam_$$blobfile$$$
		/// </summary>
		public static readonly string SAFETY_BLOB_FILE_PREFIX = "safeparam_";
		
		/// <summary>
		/// name of safety description file facet "F-Parameter"
		/// </summary>
		public static readonly string SDD_FACET_NAME = "F-Parameter";
		
		/// <summary>
		/// temporary folder in format: $*sys_temp_dir*$+$\CoDeSys Safety Parameter$+$\guid$
		/// </summary>
		public static readonly string WORKFOLDER_PATH = Path.Combine(Path.Combine(Path.GetTempPath(),SAFETY_FOLDERS_FOLDER),Guid.NewGuid().ToString());
		
		/// <summary>
		/// Returns the name of the file for safety parameters
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>Name of file</returns>
		public static string GetBlobFileName(Guid moduleGuid)
		{
			// Always resolved in the primary project, so a module from another project, or one
			// already closed, fails here even though only the GUID goes into the name.
			IMetaObjectStub myObjectModule = SystemInstances.ObjectMgr.GetMetaObjectStub(SystemInstances.Engine.Projects.PrimaryProject.Handle,moduleGuid);
			if (myObjectModule == null)
				throw new InvalidOperationException("Unable to save safety parameters of already closed object");

			// For example, a GUID g gives "safeparam_g.blop". Every other file name is derived
			// from this one.
			return SAFETY_BLOB_FILE_PREFIX + moduleGuid.ToString() + ".blop";
		}

		/// <summary>
		/// Returns the full path of the file for safety parameters
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>path to file</returns>
		public static string GetBlobFilePath(Guid moduleGuid)
		{
			// WORKFOLDER_PATH gets a fresh GUID once per process, so files from earlier runs are
			// not found. Nothing here creates the folder.
			return Path.Combine(WORKFOLDER_PATH, GetBlobFileName(moduleGuid));
		}

		/// <summary>
		/// Returns the name of the file for actual CRC
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>Name of file</returns>
		public static string GetValFileName(Guid moduleGuid)
		{
			// ".blop" is replaced, giving "safeparam_g.val".
			return Path.ChangeExtension(GetBlobFileName(moduleGuid), ".val");
		}

		/// <summary>
		/// Returns the full path of the file for CRC
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>path to file</returns>
		public static string GetValFilePath(Guid moduleGuid)
		{
			return Path.ChangeExtension(GetBlobFilePath(moduleGuid), ".val");
		}


		/// <summary>
		/// Returns the name of the file for actual CRC
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>Name of file</returns>
		public static string GetValCrcFileName(Guid moduleGuid)
		{
			// The result is "safeparam_g.val.crc"; the CRC extension is appended, not substituted.
			return GetValFileName(moduleGuid) + ".crc";
		}
		
		/// <summary>
		/// Returns the full path of the file for CRC
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>path to file</returns>
		public static string GetValCrcFilePath(Guid moduleGuid)
		{
			return GetValFilePath(moduleGuid) + ".crc";
		}

		/// <summary>
		/// Returns the full path of the file for safety parameters (ipar file)
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>path to file</returns>
		public static string GetIParFilePath(Guid moduleGuid)
		{
			// The result is "safeparam_g.ipar" in the same work folder.
			return Path.ChangeExtension(GetBlobFilePath(moduleGuid), ".ipar");
		}

		/// <summary>
		/// Returns the full path of the file for CRC (fot the safety parameters set)
		/// </summary>
		/// <param name="moduleGuid">GUID of IO bus safety module</param>
		/// <returns>path to file</returns>
		public static string GetIParCrcFilePath(Guid moduleGuid)
		{
			return GetIParFilePath(moduleGuid) + ".crc";
		}
	}
}
