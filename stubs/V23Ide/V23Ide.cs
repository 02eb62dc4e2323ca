// Stand-in for the outside V2.3 IDE: keeps each legacy project's running, online and dirty state
// and the objects written into it; saving writes them into the project file in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using PELTELOR.ElreVia.GarnoRen;

namespace V23IdeStandIn
{
	/// <summary>The state of one legacy project, found by its project path.</summary>
	public class V23Project
	{
		public bool Running { get; set; }
		public bool Online { get; set; }
		public bool Dirty { get; set; }
		public int ProjectHandle { get; set; }
		public Guid ObjectGuid { get; set; }
		/// <summary>The objects written into the project: "type/name" to XML or file content.</summary>
		public Dictionary<string, string> Objects { get; } = new Dictionary<string, string>();
		/// <summary>The libraries added to the project and the menu items hidden while it is open.</summary>
		public List<string> Libraries { get; } = new List<string>();
		public MenuItemID[] HiddenMenuItems { get; set; }
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E008}")]
	[SystemInterface("PELTELOR.ElreVia.GarnoRen.ICoDeSysV23CommunicationManager")]
	public class V23Ide : ICoDeSysV23CommunicationManager
	{
		public static readonly Dictionary<string, V23Project> Projects = new Dictionary<string, V23Project>(StringComparer.OrdinalIgnoreCase);

		public event CoDeSysV23ClosedEventHandler CoDeSysV23Closed;
		public event CoDeSysV3ActivatedEventHandler CoDeSysV3Activated;
		public event CoDeSysV23MappingOpenedEventHandler CoDeSysV23MappingOpened;
		public event CoDeSysV23SavedEventHandler CoDeSysV23Saved;
		public event LegacyInformationChangedEventHandler LegacyInformationChanged;

		public static V23Project Get(string stProjectPath)
		{
			V23Project project;
			if (!Projects.TryGetValue(stProjectPath, out project)) Projects[stProjectPath] = project = new V23Project();
			return project;
		}

		public ICoDeSysV23Communication GetCoDeSysV23Communication() { return new V23Communication(this); }

		internal void RaiseClosed(V23Project project) { CoDeSysV23Closed?.Invoke(this, new CoDeSysV23ClosedEventArgs(project.ProjectHandle, project.ObjectGuid)); }
	}

	/// <summary>One object's connection to the V2.3 IDE; it acts on the project set by SetCoDeSysV23CommunicationInterface.</summary>
	public class V23Communication : ICoDeSysV23Communication
	{
		private readonly V23Ide _ide;
		private readonly List<string> _libraries = new List<string>();
		private string _stProjectPath;

		internal V23Communication(V23Ide ide) { _ide = ide; }
		/// <summary>A connection read back from a project file (a legacy node's field) talks to the running IDE.</summary>
		private V23Communication() : this((V23Ide)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICoDeSysV23CommunicationManager).FullName)) { }

		private V23Project Project => V23Ide.Get(_stProjectPath);

		public int ProcessId { get; set; } = -1;
		public void SetCoDeSysV23CommunicationInterface(string stV23ProjectPath) { _stProjectPath = stV23ProjectPath; }
		public void ResetCoDeSysV23CommunicationInterface() { _stProjectPath = null; }

		public void CloseCoDeSysV23()
		{
			V23Project project = Project;
			if (!project.Running) return;
			project.Running = false;
			_ide.RaiseClosed(project);
		}

		public int OpenCodesysV23WithProject(IMetaObject mo, MenuItemID[] menuItemsToHide)
		{
			_stProjectPath = ((ICoDeSysV23CommunicationObject)mo.Object).ProjectInfo.V23ProjectPath;
			V23Project project = Project;
			project.Running = true;
			project.ProjectHandle = mo.ProjectHandle;
			project.ObjectGuid = mo.ObjectGuid;
			project.HiddenMenuItems = menuItemsToHide;
			// Part 005 creates new V2.3 projects through a COM class that Mono cannot create: the
			// IDE writes a missing project file when it opens one.
			if (!File.Exists(_stProjectPath)) SaveProject();
			return 0;
		}

		public void BringCoDeSysV23ToFront() { }
		public bool IsCoDeSysV23RunningWithProject(string stProjectPath) { return V23Ide.Get(stProjectPath).Running; }
		public bool IsCoDeSysV23ProjectOnline(string stProjectPath) { return V23Ide.Get(stProjectPath).Online; }
		public bool IsCoDeSysV23ProjectDirty(string stProjectPath) { return V23Ide.Get(stProjectPath).Dirty; }
		public bool CleanAll() { return true; }
		public bool CreateProjectArchive(string stPath) { return true; }
		public bool CreateSourceArchive() { return true; }
		public bool GetSourceFileFromTarget(string stRemotePath, string stTargetPath) { return false; }
		public bool WriteFileToTarget(string stRemotePath, string stTargetPath) { return false; }
		public bool OpenSourceArchive(string stPath) { return false; }

		private bool Write(CoDeSysObjectType eType, string stName, string stContent)
		{
			Project.Objects[eType + "/" + stName] = stContent;
			Project.Dirty = true;
			return true;
		}

		private bool Delete(Func<string, bool> match)
		{
			foreach (string stKey in Project.Objects.Keys.Where(match).ToList()) Project.Objects.Remove(stKey);
			Project.Dirty = true;
			return true;
		}

		public bool DeleteObjects(V23Object[] aObjToDelete) { return aObjToDelete.All(DeleteObject); }
		public bool DeleteObjectsPrefix(CoDeSysObjectType eType, string stPrefix) { return Delete(k => k.StartsWith(eType + "/" + stPrefix)); }
		public bool DeleteObjectsPostfix(CoDeSysObjectType eType, string stPostfix) { return Delete(k => k.StartsWith(eType + "/") && k.EndsWith(stPostfix)); }
		public bool DeleteObject(V23Object objectToDelete) { return Delete(k => k == objectToDelete.ObjectType + "/" + objectToDelete.ObjectName); }
		public bool WriteObjectXml(CoDeSysObjectType eType, string stObjectName, string stObjectXml) { return Write(eType, stObjectName, stObjectXml); }
		public bool WriteObjectFile(CoDeSysObjectType eType, string stObjectName, string stFilePath) { return Write(eType, stObjectName, File.ReadAllText(stFilePath)); }
		public bool WriteObjectsXml(V23Object[] aObjects) { return aObjects.All(o => Write(o.ObjectType, o.ObjectName, o.XMLString)); }
		public bool SetTarget(string stDeviceId) { return Write(CoDeSysObjectType.TARGETSETTINGS, "Target", stDeviceId); }
		public bool WriteTaskConfig(CoDeSysTaskEntry[] entriesToModify) { return entriesToModify.All(t => Write(CoDeSysObjectType.TASKCONFIG, t.TaskId, t.CalledFunction)); }

		/// <summary>Writes the project's objects into its project file and clears its dirty state.</summary>
		public bool SaveProject() { return SaveProjectAs(_stProjectPath); }
		public bool WriteProject() { return SaveProject(); }

		public bool SaveProjectAs(string stNewPath)
		{
			V23Project project = Project;
			new XElement("project", project.Objects.Select(o => new XElement("object", new XAttribute("name", o.Key), o.Value))).Save(stNewPath);
			project.Dirty = false;
			return true;
		}

		public bool DisableMenuCommands(MenuItemID[] menuItems) { return true; }
		public void AddV23Library(string library) { _libraries.Add(library); Project.Libraries.Add(library); }
		public bool InstallAddedV23Libraries() { return true; }
		public void ClearV23Libraries() { _libraries.Clear(); }
	}
}
