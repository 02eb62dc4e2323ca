/*
 * Links a CoDeSys V3 project with legacy CoDeSys V2.3 projects, and holds the helpers, data types
 * and constants used for that link. Unique names are found by asking the object manager for every
 * object with a candidate name and rejecting the name if a communication object already uses it.
 * ProjectInformation derives the V2.3 folder and file paths from three values: the primary V3
 * project path, the top-level device name and the V2.3 project name. It also creates, copies and
 * builds the V2.3 project through a COM automation object. V23Object and LegacyInformation are
 * serializable holders: the first stores an object's type, name, XML text and affixes, and the
 * second stores a snapshot of file write times that can be compared.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.CoDeSys.CoDeSysV23Communication.Properties;

namespace PELTELOR.ElreVia.GarnoRen
{
	/// <summary>
	/// contains specific methods for CoDeSysV23CommunicationObjects
	/// </summary>
	public static class CoDeSysV23CommunicationObjectsHelper
	{
		#region Unique Identifier
		/// <summary>
		/// Appends "_1", "_2", ... to the base name until CheckUniqueIdentifier accepts it. For
		/// example, if "Io" and "Io_1" are taken, the result is "Io_2". An empty base name always
		/// fails the check, so in that case the first candidate returned is "_1" or later.
		/// </summary>
		public static string CreateUniqueIdentifier(int nProjectHandle, string stBaseName)
		{
			int nI=1;
			string stName=stBaseName;
			while(!CheckUniqueIdentifier(nProjectHandle, stName))
			{
				stName=stBaseName + "_" + nI.ToString();
				nI=nI+1;
			}
			return stName;
		}
		/// <summary>
		/// Runs the same suffix search, starting from the host stub's own name. The host itself
		/// never counts as a conflict, so a name used only by the host comes back unchanged.
		/// </summary>
		public static string CreateUniqueIdentifier(int nProjectHandle, IMetaObjectStub mosHost)
		{
			int nI=1;
			string stBaseName=mosHost.Name;
			string stName=stBaseName;
			while(!CheckUniqueIdentifier(nProjectHandle, stName, mosHost))
			{
				stName=stBaseName + "_" + nI.ToString();
				nI=nI+1;
			}
			return stName;
		}
		/// <summary>
		/// Returns false for the empty string, or when any object with this name in the project has
		/// a type implementing ICoDeSysV23CommunicationObject. Objects of other types that share
		/// the name do not block it.
		/// </summary>
		public static bool CheckUniqueIdentifier(int nProjectHandle, string stIdentifier)
		{
			if(stIdentifier=="") return false;
			Guid[] ag = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stIdentifier);
			foreach(Guid g in ag)
			{
				IMetaObjectStub moss = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, g);
				if(typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(moss.ObjectType) && typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(moss.ObjectType))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Works like the two-argument overload but skips the entry whose ObjectGuid equals the
		/// host's, so an object checking its own name never collides with itself. A null host
		/// throws before any lookup is made.
		/// </summary>
		public static bool CheckUniqueIdentifier(int nProjectHandle, string stIdentifier, IMetaObjectStub moshost)
		{
			if(moshost==null) throw new ArgumentNullException("mohost == null");
			if(stIdentifier=="") return false;
			Guid[] ag = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stIdentifier);
			foreach(Guid g in ag)
			{
				IMetaObjectStub moss = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, g);
				if(typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(moss.ObjectType))
				{
					if(moshost.ObjectGuid==moss.ObjectGuid)
						continue;
					else
						return false;
				}
			}
			return true;
		}
		#endregion
	}
	
	/// <summary>
	/// Reports the encoding given to the constructor through the Encoding property instead of the
	/// base default. Writers such as XmlWriter read this property when they emit the XML
	/// declaration, while the text itself is still held as a .NET string.
	/// </summary>
	public class StringWriterWithEncoding: StringWriter
	{
		private Encoding encoding;
		
		public StringWriterWithEncoding( Encoding encoding)
		{
			this.encoding = encoding;
		}
		
		public override Encoding Encoding
		{
			get
			{ return encoding; }
		}
	}
	
	/// <summary>
	/// Thrown by CreateCoDeSysV23Project, carrying a resource message, when any step of building
	/// the V2.3 project fails.
	/// </summary>
	public class CoDeSysV23CommunicationException : Exception
	{
		public CoDeSysV23CommunicationException()
		{}
		public CoDeSysV23CommunicationException(string message) : base(message)
		{}
		public CoDeSysV23CommunicationException(string message, Exception inner) : base(message,inner)
		{}
	}
	
	public class CodeSysV23MessageException: Exception
	{
		public CodeSysV23MessageException()
		{}
		public CodeSysV23MessageException(string message) : base(message)
		{}
		public CodeSysV23MessageException(string message, Exception inner) : base(message,inner)
		{}
	}
	
	public class CoDeSysTaskEntry
	{
		#region Member Variables
		private string _stTaskId;
		private string _stCalledFunction;
		#endregion
		#region Properties
		public string TaskId
		{
			get{ return _stTaskId; }
			set{ _stTaskId = value; }
		}
		public string CalledFunction
		{
			get{ return _stCalledFunction; }
			set{ _stCalledFunction = value; }
		}
		#endregion
		#region Constructor
		public CoDeSysTaskEntry()
		{}
		public CoDeSysTaskEntry(string stTaskId, string stCalledFunction)
		{
			_stTaskId = stTaskId;
			_stCalledFunction = stCalledFunction;
		}
		#endregion
	}
	
	/// <summary>
	/// These are static fields, not constants, so readers see whatever value is currently assigned.
	/// </summary>
	public static class ObjectAccessLevels
	{
		/// <summary>
		/// Holds eight comma-separated "r" entries.
		/// </summary>
		public static string ACCESS_LEVEL_READ="r,r,r,r,r,r,r,r";
		public static string ACCESS_LEVEL_ALL = string.Empty;
	}
	
	public static class MIFConst
	{
		public static string WINDOW_MESSAGE="DR30NC_CoDeSys_Msg";
		public static string SHARED_MEMORY_NAME="PELTELOR-GFT-SharedMemory";
	}

	/// <summary>
	/// Event will be sent, when project was closed in CoDeSys V2.3
	/// </summary>
	public class CoDeSysV23ClosedEventArgs : EventArgs
	{
		/// <summary>
		/// The only constructor always overwrites these initializers, so each instance carries
		/// exactly the values passed in and cannot change afterwards.
		/// </summary>
		private int _nProjectHandle = -1;
		private Guid _objGuid = Guid.Empty;
		public CoDeSysV23ClosedEventArgs(int nProjectHandle, Guid objGuid)
		{
			_nProjectHandle = nProjectHandle;
			_objGuid = objGuid;
		}
		public int ProjectHandle
		{
			get{ return _nProjectHandle; }
		}
		public Guid ObjGuid
		{
			get{ return _objGuid; }
		}


	}
	/// <summary>
	/// Event will be sent, when a PELTELOR.CoDeSys.CoDeSysV23Communication.V23Object was opened
	/// </summary>
	public class CoDeSysV23OpenedEventArgs : EventArgs
	{
		/// <summary>
		/// Message is a struct, so this field holds a copy of the window message taken at
		/// construction time.
		/// </summary>
		private Message _wndMsg;
		private Guid _objGuid = Guid.Empty;
		public CoDeSysV23OpenedEventArgs(Guid objGuid, Message wndMsg)
		{
			_objGuid = objGuid;
			_wndMsg = wndMsg;
		}
		public Guid ObjGuid
		{
			get{ return _objGuid; }
		}
		public Message WndMsg
		{
			get{ return _wndMsg; }
		}
	}
	/// <summary>
	/// Event will be sent, when a PELTELOR.CoDeSys.CoDeSysV23Communication.V23Object was changed in CoDeSys V2.3
	/// </summary>
	public class LegacyInformationChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Holds a reference to the changed object itself, not a copy, together with the folder
		/// path supplied by the sender.
		/// </summary>
		private ICoDeSysV23CommunicationObject _legacyObject;
		private string _stFolderPath;
		public LegacyInformationChangedEventArgs(ICoDeSysV23CommunicationObject legacyObject, string stFolderPath)
		{
			_legacyObject = legacyObject;
			_stFolderPath = stFolderPath;
		}
		public ICoDeSysV23CommunicationObject LegacyObject
		{
			get{ return _legacyObject; }
		}
		public string FolderPath
		{
			get{ return _stFolderPath; }
		}
	}

	/// <summary>
	/// Event will be sent, when mapping was opened (dialog appeared)
	/// </summary>
	public class CoDeSysV23MappingOpenedEventArgs : EventArgs
	{
		private Guid _objGuid;
		private int _nProjectHandle = -1;
		public CoDeSysV23MappingOpenedEventArgs(int nProjectHandle, Guid objGuid)
		{
			_nProjectHandle = nProjectHandle;
			_objGuid = objGuid;
		}
		public int ProjectHandle
		{
			get{ return _nProjectHandle; }
		}
		public Guid ObjGuid
		{
			get{ return _objGuid; }
		}
	}

	/// <summary>
	/// Event will be sent, when CoDeSys V3 was activated
	/// </summary>
	public class CoDeSysV3ActivatedEventArgs : EventArgs
	{
		private Guid _objGuid;
		private int _nProjectHandle = -1;
		public CoDeSysV3ActivatedEventArgs(int nProjectHandle, Guid objGuid)
		{
			_nProjectHandle = nProjectHandle;
			_objGuid = objGuid;
		}
		public int ProjectHandle
		{
			get{ return _nProjectHandle; }
		}
		public Guid ObjGuid
		{
			get{ return _objGuid; }
		}
	}
	
	
	/// <summary>
	/// Event will be sent, when CoDeSys V2.3 has changes
	/// </summary>
	public class CoDeSysV23SavedEventArgs : EventArgs
	{
		private Guid _objGuid;
		private int _nProjectHandle = -1;
		public CoDeSysV23SavedEventArgs(int nProjectHandle, Guid objGuid)
		{
			_nProjectHandle = nProjectHandle;
			_objGuid = objGuid;
		}
		public int ProjectHandle
		{
			get{ return _nProjectHandle; }
		}
		public Guid ObjGuid
		{
			get{ return _objGuid; }
		}
	}

	[TypeGuid("{5CF40E0E-FD32-4b3b-A8DD-66555BEA909A}")]
	public class ProjectInformation : GenericObject
	{
		#region static Variables
		/// <summary>
		/// Computed once, when the type is first initialized, as the system temp folder plus
		/// "CoDeSys" plus a fresh GUID. Each process therefore gets its own path, but the folder is
		/// not created here.
		/// </summary>
		public static string TEMP_PATH = Path.Combine(Path.Combine(Path.GetTempPath(),"CoDeSys"), Convert.ToString(Guid.NewGuid()));
		#endregion
		#region Members
		/// <summary>
		/// Assigned only by CreateV23Directory.
		/// </summary>
		private DirectoryInfo	_dirInfo=null;
		
		/// <summary>
		/// Each field marked DefaultSerialization is stored under the key given in its attribute.
		/// Stored data depends on these key strings, so keep them as written, even where a key
		/// differs from its field name. _dirInfo has no such attribute.
		/// </summary>
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerializationAttribute("V23ProjectName")]
		private string	_stV23ProjectName=string.Empty;
		
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerializationAttribute("ToLevelDeviceName")]
		private string  _stTopLevelDeviceName=string.Empty;
		
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerializationAttribute("ConfigUpToDate")]
		private bool _bConfigUpToDate=false;

		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerializationAttribute("ShowNotUpToDateDialog")]
		private bool _bShowNotUpToDateDialog=false;
		#endregion
		#region Properties
		public ProjectInformation()
		{}
		public bool ConfigUpToDate
		{
			get
			{ return _bConfigUpToDate;}
			set
			{ _bConfigUpToDate=value;}
		}
		public bool ShowNotUpToDateDialog
		{
			get
			{ return _bShowNotUpToDateDialog;}
			set
			{ _bShowNotUpToDateDialog=value;}
		}
		public string V3ProjectPath
		{
			// Read from the primary project on every access rather than stored, so it requires an
			// open primary project and follows that project's current path.
			get{return _3S.CoDeSys.Core.SystemInstances.Engine.Projects.PrimaryProject.Path;}
		}
		public string V23ProjectPath
		{
			// For example, with V3 path C:\P\Plant.project, device "Dev" and name "Io", this
			// yields C:\P\Plant__Dev__Io\Io.pro.
			get{return Path.Combine(GetV23DirectoryName(V3ProjectPath), _stV23ProjectName+".pro");}
		}

		public string V23ProjectName
		{
			get{return _stV23ProjectName;}
			set
			{
				if(value != _stV23ProjectName)
					_stV23ProjectName = value;
			}
		}
		public string TopLevelDeviceName
		{
			get{ return _stTopLevelDeviceName; }
			set{ _stTopLevelDeviceName = value; }
		}
		public string ConfigFilePath
		{
			// Config.ccf and FlexConf.ini sit in the same derived folder as the .pro file, so
			// changing either name field moves them too.
			get{ return Path.Combine(Path.GetDirectoryName(V23ProjectPath), "Config.ccf"); }
		}
		public string IniFilePath
		{
			get{ return Path.Combine(Path.GetDirectoryName(V23ProjectPath), "FlexConf.ini"); }
		}

		/// <summary>
		/// DirectoryInfo.Create does nothing when the folder already exists, so repeated calls are
		/// harmless. The resulting DirectoryInfo is also kept in _dirInfo.
		/// </summary>
		public DirectoryInfo CreateV23Directory()
		{
			try
			{
				_dirInfo = new DirectoryInfo(System.IO.Path.GetDirectoryName(V23ProjectPath));
				_dirInfo.Create();
				return _dirInfo;
			}
			catch
			{
				throw new System.Exception();
			}
		}
		#endregion
		#region API
		/// <summary>
		/// Uses this instance's stored device and project names. The static overload below builds
		/// the same "&lt;v3name&gt;__&lt;device&gt;__&lt;v23name&gt;" form from explicit arguments,
		/// so the two must stay in step.
		/// </summary>
		public string GetV23DirectoryName(string stV3ProjectPath)
		{
			string stV3FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(stV3ProjectPath);
			string stDirName = System.IO.Path.GetDirectoryName(stV3ProjectPath);
			return System.IO.Path.Combine(stDirName, stV3FileNameWithoutExtension+"__"+_stTopLevelDeviceName+"__"+_stV23ProjectName);
		}
		
		/// <summary>
		/// The old folder is the directory containing stOldV23ProjectPath. The new folder is
		/// derived from stNewV3ProjectPath and this object's current names, and is created if
		/// missing. Only top-level files are copied, because GetFiles does not recurse. A file that
		/// fails to copy clears bAllCopied without stopping the loop, and the new folder path is
		/// returned either way.
		/// </summary>
		public string CopyV23DirectoryContentToNewDirectory( string stOldV23ProjectPath, string stNewV3ProjectPath )
		{
			try
			{
				DirectoryInfo	dirOldInfo = null;

				dirOldInfo = new DirectoryInfo(System.IO.Path.GetDirectoryName(stOldV23ProjectPath));

				string stNewDirName = GetV23DirectoryName(stNewV3ProjectPath);
				DirectoryInfo	dirNewInfo = new DirectoryInfo(stNewDirName);
				dirNewInfo.Create();

				bool bAllCopied = true;
				foreach( FileInfo fileInfo in dirOldInfo.GetFiles())
				{
					try{ fileInfo.CopyTo(System.IO.Path.Combine(stNewDirName, fileInfo.Name), false); }
					catch{ bAllCopied = false; }
				}
				// The old folder is deleted as a whole after copying, but only when every file
				// was copied. Copies never overwrite, so a file that already exists in the new
				// folder keeps its content.
				if(bAllCopied)
					dirOldInfo.Delete(true);

				return stNewDirName;
			}
			catch
			{
				throw new System.Exception();
			}
		}
		public static string GetV23DirectoryName(string stV3ProjectPath, string stTopLevelDeviceName, string stV23ProjectName)
		{
			string stV3FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(stV3ProjectPath);
			string stDirName = System.IO.Path.GetDirectoryName(stV3ProjectPath);
			return System.IO.Path.Combine(stDirName, stV3FileNameWithoutExtension+"__"+stTopLevelDeviceName+"__"+stV23ProjectName);
		}
		#endregion
		//CreateCoDeSysV23Project
		#region Static Methods
		public static bool CreateCoDeSysV23Project(string stV23ProjectPath)
		{
			// A null or empty path is rejected before any COM object is created.
			if((stV23ProjectPath == null) || (stV23ProjectPath==string.Empty)) throw new ArgumentException(string.Format(Resources.ERROR_ProjectPath, stV23ProjectPath));

			IProjectEx				iProj=null;
			ICoDeSys					iCoDeSys=null;

			try
			{
				// If the automation instance already has a project open at a different path, that
				// project is closed first. Errors from this check are swallowed, so having no open
				// project does not stop creation.
				iCoDeSys = new CCoDeSysClass();
				try
				{
					iProj = iCoDeSys.GetProject() as IProjectEx;
					if((iProj!=null)&&(iProj.GetPath()!=stV23ProjectPath))
					{
						iCoDeSys.CloseProject();
					}
				}
				catch{}
				// The new project takes the target path before anything is written, so Save below
				// writes to stV23ProjectPath.
				iCoDeSys.NewProject();
				iProj = iCoDeSys.GetProject() as IProjectEx;
				iProj.SetPath(stV23ProjectPath);

				// Creates PLC_PRG with empty program XML only when the project has no objects of
				// this type GUID.
				if(iProj.GetObjectCount("{9A9A3E90-D363-11d5-823E-0050DA6124B7}")==0)
				{
					iProj.CreateObject("PLC_PRG", "{9A9A3E90-D363-11d5-823E-0050DA6124B7}");
					iProj.WriteObject("PLC_PRG", "{9A9A3E90-D363-11d5-823E-0050DA6124B7}", 
                                      CoDeSysV23ObjectXmlHelper.GenerateEmptyPRGXML("PLC_PRG"));
				}
				iProj.Save();
			}
			catch
			{
				// Any failure from the steps above is reported as CoDeSysV23CommunicationException
				// with the resource message.
				throw new CoDeSysV23CommunicationException(Resources.ERROR_CreateV23Project);
			}
			finally
			{
				// Cleanup runs on success and failure alike. Closing the project ignores its own
				// errors. The wrappers are then fully released, and two collect-and-finalize
				// rounds run so that any remaining runtime callable wrappers release their COM
				// references before the method returns.
				if (iCoDeSys != null)
				{
					try
					{
                        iCoDeSys.CloseProject();
					}
					catch
					{
					}
				}
				if(iProj!=null)
					Marshal.FinalReleaseComObject(iProj);
				if(iCoDeSys!=null) 
					Marshal.FinalReleaseComObject(iCoDeSys);
				iProj=null;
				iCoDeSys=null;
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			// Reached only on success, because every failure throws, so the return value is always
			// true.
			return true;
		}
		/// <summary>
		/// For a communication object, reads the parent device's identification Id, splits it on
		/// single spaces and requires exactly two parts. It then parses the second part as
		/// hexadecimal and returns it in decimal, so "4096 1A" gives "26". Any failure along the
		/// way ends in a plain Exception.
		/// </summary>
		public static string GetDeviceID(IMetaObject mo)
		{
			try
			{
				string			stID = string.Empty;
				if(mo.Object is ICoDeSysV23CommunicationObject)//directly mapped object
				{
					IMetaObject iMOParent = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetObjectToRead(mo.ProjectHandle, mo.ParentObjectGuid);
					IDeviceObject iDODevice = iMOParent.Object as IDeviceObject;
					string stID_ANSI = iDODevice.DeviceIdentification.Id;
					string[] aId = stID_ANSI.Split(' ');
					if((aId == null)||(aId.Length != 2))
						throw new Exception();
					stID = aId[1];
				}
				else//other legacy objects
				{}
				return int.Parse(stID, System.Globalization.NumberStyles.HexNumber).ToString();
			}
			catch
			{
				throw new Exception();
			}
		}
		#endregion
	}
	
	[TypeGuid("{BA3ADC6B-E6FF-4859-8EA3-8248EC3496A4}")]
	public class V23Object : GenericObject
	{
		#region Members
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerialization("ObjectType")]
		private CoDeSysObjectType	_eObjectType;
		
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerialization("ObjectName")]
		private string		_stObjectName=string.Empty;

		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerialization("Prefix")]
		private string		_stPrefix=string.Empty;
		
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerialization("Postfix")]
		private string		_stPostfix=string.Empty;
		
		[DefaultDuplicationAttribute(DuplicationMethod.Reference)]
		[DefaultSerialization("XMLString")]
		private string		_stXML=string.Empty;
		#endregion
		#region Properties
		public V23Object()
		{}
		/// <summary>
		/// Builds a named object holding XML, with both affixes empty.
		/// </summary>
		public V23Object(CoDeSysObjectType eObjectType, string stObjectName, string stXML)
		{
			_eObjectType = eObjectType;
			_stObjectName = stObjectName;
			_stXML = stXML;
			_stPrefix=string.Empty;
			_stPostfix=string.Empty;
			
		}
		/// <summary>
		/// This overload and the next both take one string plus the type, and are told apart only
		/// by argument order: here the string sets Postfix, while the next sets Prefix.
		/// </summary>
		public V23Object(CoDeSysObjectType eObjectType, string stPostfix)
		{
			_eObjectType = eObjectType;
			_stObjectName = string.Empty;
			_stXML = string.Empty;
			_stPrefix=string.Empty;
			_stPostfix=stPostfix;
		}
		public V23Object(string stPrefix, CoDeSysObjectType eObjectType)
		{
			_eObjectType = eObjectType;
			_stObjectName = string.Empty;
			_stXML = string.Empty;
			_stPrefix=stPrefix;
			_stPostfix=string.Empty;
		}
		public CoDeSysObjectType ObjectType
		{
			get{ return _eObjectType; }
			set{ _eObjectType = value; }
		}
		public string ObjectName
		{
			get{ return _stObjectName; }
			set{ _stObjectName = value; }
		}
		public string XMLString
		{
			get{ return _stXML; }
			set{ _stXML = value; }
		}
		public string Prefix
		{
			get{ return _stPrefix; }
			set{ _stPrefix = value; }
		}
		public string Postfix
		{
			get{ return _stPostfix; }
			set{ _stPostfix = value; }
		}
		#endregion
	}
	
	[TypeGuid("{F89E86A1-1B58-42a9-81F9-691F94805DF4}")]
	public class LegacyInformation : GenericObject
	{
		#region Members
		/// <summary>
		/// This table is duplicated by Copy, unlike the reference-duplicated fields of the other
		/// objects, so a duplicate's snapshot can change independently.
		/// </summary>
		[DefaultDuplicationAttribute(DuplicationMethod.Copy)]
		[DefaultSerializationAttribute("FileInfo")]
		private Hashtable	_htFileInfo = new Hashtable();
		#endregion
		#region Constructor
		public LegacyInformation()
		{}
		#endregion
		#region Properties
		public Hashtable FileInfo
		{
			get
			{ return _htFileInfo; }
		}
		#endregion
		#region API
		/// <summary>
		/// Rebuilds the snapshot from scratch, covering top-level files only. Keys are the paths
		/// exactly as Directory.GetFiles returns them. Values are the UTC last-write time as
		/// culture-dependent long date and long time text, so only changes visible at whole-second
		/// resolution show up.
		/// </summary>
		public void Refresh(string stDir)
		{
			_htFileInfo.Clear();
			string[] aFiles = Directory.GetFiles(stDir);
			foreach(string stFile in aFiles)
			{
				DateTime dt = File.GetLastWriteTimeUtc(Path.Combine(stDir, stFile));
				_htFileInfo.Add(stFile, dt.ToLongDateString() + " " + dt.ToLongTimeString()); 
			}
		}
		/// <summary>
		/// Two snapshots are equal when their counts match and every key maps to an equal string.
		/// Because keys are unique, equal counts plus every key found means the key sets are
		/// identical. For example, a file present only in right makes the counts differ, so the
		/// result is false.
		/// </summary>
		public bool IsEqual(LegacyInformation right)
		{
			if(_htFileInfo.Count!=right.FileInfo.Count) return false;
			foreach(DictionaryEntry de in _htFileInfo)
			{
				object oTmp = right.FileInfo[de.Key];
				if(oTmp == null) return false;
				if(!de.Value.Equals(oTmp)) return false;
			}
			return true;
		}
		#endregion
	}
}
