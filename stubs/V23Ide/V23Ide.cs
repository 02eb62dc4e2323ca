// Stand-in for the outside V2.3 IDE: keeps each legacy project's running, online and dirty state
// and the objects written into it (imported as the V2.3 side imports them, through part 005's XML
// helper); saving writes them into the project file in its folder. A running project has a window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using PELTELOR.ElreVia.GarnoRen;

namespace V23IdeStandIn
{
	/// <summary>The state of one legacy project, found by its project path.</summary>
	public class V23Project
	{
		/// <summary>The key of the task configuration; a new project's holds the debug task only.</summary>
		internal const string TASKCONFIG_NAME = "Task configuration", TASKCONFIG = "TASKCONFIG/" + TASKCONFIG_NAME;
		private bool _bDirty;

		public V23Project() { Objects[TASKCONFIG] = "<task-list><debug-task /></task-list>"; }

		public bool Running { get; set; }
		public bool Online { get; set; }
		public bool Dirty { get { return _bDirty; } set { _bDirty = value; Changed?.Invoke(); } }
		/// <summary>Raised when the dirty state is set, after each change of the objects.</summary>
		internal event Action Changed;
		/// <summary>The window shown while the project runs.</summary>
		public V23Window Window { get; internal set; }
		public int ProjectHandle { get; set; }
		public Guid ObjectGuid { get; set; }
		/// <summary>The objects written into the project: "type/name" to XML or file content.</summary>
		public Dictionary<string, string> Objects { get; } = new Dictionary<string, string>();
		/// <summary>The libraries added to the project and the menu items hidden while it is open.</summary>
		public List<string> Libraries { get; } = new List<string>();
		public MenuItemID[] HiddenMenuItems { get; set; }

		/// <summary>Reads the objects of the project file, as the IDE opens it.</summary>
		internal void Load(string stPath)
		{
			Objects.Clear();
			foreach (XElement obj in XElement.Load(stPath).Elements("object")) Objects[(string)obj.Attribute("name")] = obj.Value;
			Dirty = false;
		}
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
			if (Projects.TryGetValue(stProjectPath, out project)) return project;
			Projects[stProjectPath] = project = new V23Project();
			if (File.Exists(stProjectPath)) project.Load(stProjectPath); // the IDE works on the project as its file holds it
			return project;
		}

		public ICoDeSysV23Communication GetCoDeSysV23Communication() { return new V23Communication(this); }

		/// <summary>Ends the project's running state (its window was closed).</summary>
		internal void Close(V23Project project)
		{
			if (!project.Running) return;
			project.Running = false;
			CoDeSysV23Closed?.Invoke(this, new CoDeSysV23ClosedEventArgs(project.ProjectHandle, project.ObjectGuid));
		}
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
			Project.Window?.Close();
			_ide.Close(Project);
		}

		public int OpenCodesysV23WithProject(IMetaObject mo, MenuItemID[] menuItemsToHide)
		{
			_stProjectPath = ((ICoDeSysV23CommunicationObject)mo.Object).ProjectInfo.V23ProjectPath;
			V23Project project = Project;
			// Part 005 creates new V2.3 projects through a COM class that Mono cannot create: the
			// IDE writes a missing project file when it opens one.
			if (!project.Running)
			{
				if (File.Exists(_stProjectPath)) project.Load(_stProjectPath);
				else SaveProject();
			}
			project.Running = true;
			project.ProjectHandle = mo.ProjectHandle;
			project.ObjectGuid = mo.ObjectGuid;
			project.HiddenMenuItems = menuItemsToHide;
			if (project.Window == null) (project.Window = new V23Window(_ide, project, _stProjectPath)).Show();
			BringCoDeSysV23ToFront();
			return 0;
		}

		public void BringCoDeSysV23ToFront() { Project.Window?.Activate(); }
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
		public bool WriteObjectsXml(V23Object[] aObjects) { return aObjects.All(o => Write(o.ObjectType, o.ObjectName, o.XMLString)); }
		public bool SetTarget(string stDeviceId) { return Write(CoDeSysObjectType.TARGETSETTINGS, "Target", CoDeSysV23ObjectXmlHelper.GenerateTargetSettingsXML(stDeviceId)); }

		public bool WriteTaskConfig(CoDeSysTaskEntry[] entriesToModify)
		{
			return Write(CoDeSysObjectType.TASKCONFIG, V23Project.TASKCONFIG_NAME, CoDeSysV23ObjectXmlHelper.GenerateTaskConfigXML(Project.Objects[V23Project.TASKCONFIG], entriesToModify));
		}

		/// <summary>Imports a GVL, DUT or POU file (path, name, access levels, declaration and body) as the V2.3 side does.</summary>
		public bool WriteObjectFile(CoDeSysObjectType eType, string stObjectName, string stFilePath)
		{
			XElement file = XElement.Load(stFilePath);
			Func<string, string> part = stElement => (string)file.Descendants(stElement).FirstOrDefault() ?? string.Empty;
			string stPath = part("path"), stDeclaration = part("interface"), stAccess = part("accesslevels");
			switch (eType)
			{
				case CoDeSysObjectType.GVL_OBJECT: return Write(eType, stObjectName, CoDeSysV23ObjectXmlHelper.GenerateGVLXML(stObjectName, stPath, stDeclaration, stAccess));
				case CoDeSysObjectType.DUT_OBJECT: return Write(eType, stObjectName, CoDeSysV23ObjectXmlHelper.GenerateStructXML(stObjectName, stPath, stDeclaration, stAccess));
				case CoDeSysObjectType.POU_OBJECT: return Write(eType, stObjectName, CoDeSysV23ObjectXmlHelper.GenerateFunctionXML(stObjectName, stPath, new[] { stDeclaration, part("body") }, stAccess));
				default: return Write(eType, stObjectName, File.ReadAllText(stFilePath));
			}
		}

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

	/// <summary>
	/// The IDE's window for a running project: its objects, the text of the selected one (Apply keeps
	/// a changed text) and a new program by name. A change leaves the project dirty until it is saved;
	/// closing the window ends the project's running state.
	/// </summary>
	public class V23Window : Form
	{
		private readonly V23Project _project;
		private readonly string _stPath;
		private readonly ListBox _objects = new ListBox { Name = "Objects", Dock = DockStyle.Left, Width = 220 };
		private readonly TextBox _text = new TextBox { Name = "Text", Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Both, WordWrap = false };
		private readonly TextBox _name = new TextBox { Name = "PouName", Width = 150 };

		internal V23Window(V23Ide ide, V23Project project, string stPath)
		{
			_project = project;
			_stPath = stPath;
			Size = new Size(640, 420);
			Button apply = new Button { Text = "Apply", AutoSize = true }, add = new Button { Text = "Add POU", AutoSize = true };
			apply.Click += (s, e) => { if (_objects.SelectedItem != null) Change((string)_objects.SelectedItem, _text.Text); };
			add.Click += (s, e) => { if (_name.Text.Trim() != string.Empty) Change(CoDeSysObjectType.POU_OBJECT + "/" + _name.Text.Trim(), CoDeSysV23ObjectXmlHelper.GenerateEmptyPRGXML(_name.Text.Trim())); };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
			buttons.Controls.AddRange(new Control[] { apply, new Label { Text = "New POU:", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, _name, add });
			_objects.SelectedIndexChanged += (s, e) => _text.Text = _objects.SelectedItem == null ? string.Empty : _project.Objects[(string)_objects.SelectedItem];
			Controls.Add(_text);
			Controls.Add(_objects);
			Controls.Add(buttons);
			project.Changed += Fill;
			FormClosed += (s, e) => { project.Changed -= Fill; project.Window = null; ide.Close(project); };
			Fill();
		}

		private void Change(string stKey, string stContent)
		{
			_project.Objects[stKey] = stContent;
			_project.Dirty = true;
			_objects.SelectedItem = stKey;
		}

		/// <summary>Shows the objects (the selected one stays selected) and the dirty state in the title.</summary>
		private void Fill()
		{
			Text = "V2.3 - " + Path.GetFileName(_stPath) + (_project.Dirty ? " *" : string.Empty);
			object selected = _objects.SelectedItem;
			_objects.Items.Clear();
			_objects.Items.AddRange(_project.Objects.Keys.OrderBy(k => k).ToArray());
			_objects.SelectedItem = selected;
		}
	}
}
