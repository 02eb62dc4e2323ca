// Stand-in for the host platform: projects. A project file (XML) holds each object's guid, parent,
// name, type and [DefaultSerialization] members, and the auxiliary file entries; Open raises the
// loaded event for each object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core
{
	public partial interface IProject
	{
		int Handle { get; }
		string Path { get; }
		bool Dirty { get; }
		ISVNode[] SelectedSVNodes { get; }
		/// <summary>The application that a build and a login go to.</summary>
		Guid ActiveApplication { get; }
		void Save();
		void SaveAs(string stPath);
		void Close();
	}

	public interface IProjectManager
	{
		IProject PrimaryProject { get; }
		event PrimaryProjectSwitchedEventHandler AfterPrimaryProjectSwitched;
		IProject CreateProject(string stPath, bool bPrimary);
		IProject OpenProject(string stPath, bool bPrimary);
	}

	internal partial class SVNode : ISVNode
	{
		internal SVNode(int nProjectHandle, Guid objectGuid) { ProjectHandle = nProjectHandle; ObjectGuid = objectGuid; }
		public int ProjectHandle { get; }
		public Guid ObjectGuid { get; }
		public IMetaObject GetObjectToRead() { return SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, ObjectGuid); }
		public IMetaObjectStub GetMetaObjectStub() { return SystemInstances.ObjectMgr.GetMetaObjectStub(ProjectHandle, ObjectGuid); }
		public ISVNode[] Children => GetObjectToRead().SubObjectGuids.Select(g => (ISVNode)new SVNode(ProjectHandle, g)).ToArray();
	}

	internal partial class Project : IProject
	{
		/// <summary>The guids of the nodes selected in the project tree.</summary>
		internal readonly List<Guid> Selection = new List<Guid>();

		internal Project(int nHandle, string stPath) { Handle = nHandle; Path = stPath; }
		public int Handle { get; }
		public string Path { get; private set; }
		public bool Dirty { get; internal set; }
		private static ObjectManager ObjectMgr => (ObjectManager)SystemInstances.ObjectMgr;
		private ObjectStore Store => ObjectMgr.Stores[Handle];

		public ISVNode[] SelectedSVNodes => Selection.Where(g => Store.Objects.ContainsKey(g)).Select(g => (ISVNode)new SVNode(Handle, g)).ToArray();

		private Guid _activeApplication;

		/// <summary>The application last created with a PLC while it exists, else the project's first application.</summary>
		public Guid ActiveApplication
		{
			get { return Store.Objects.ContainsKey(_activeApplication) ? _activeApplication : Store.Objects.Values.Where(m => m.Object is ApplicationObject.IApplicationObject).Select(m => m.ObjectGuid).FirstOrDefault(); }
			internal set { _activeApplication = value; }
		}

		public void Save() { SaveAs(Path); }

		public void SaveAs(string stPath)
		{
			ObjectMgr.RaiseSaving(Handle);
			XElement root = new XElement("project");
			foreach (MetaObject mo in Store.Objects.Values)
				root.Add(ProjectFile.Write(new XElement("object", new XAttribute("guid", mo.ObjectGuid), new XAttribute("parent", mo.ParentObjectGuid), new XAttribute("name", mo.Name)), mo.Object));
			foreach (KeyValuePair<string, byte[]> entry in Store.AuxiliaryFiles)
				root.Add(new XElement("auxiliary", new XAttribute("name", entry.Key), Convert.ToBase64String(entry.Value)));
			root.Save(stPath);
			Path = stPath;
			Dirty = false;
		}

		internal void Load()
		{
			XElement root = XElement.Load(Path);
			foreach (XElement entry in root.Elements("auxiliary"))
				Store.AuxiliaryFiles[(string)entry.Attribute("name")] = Convert.FromBase64String(entry.Value);
			List<Guid> loaded = new List<Guid>();
			foreach (XElement element in root.Elements("object"))
			{
				Guid guid = new Guid((string)element.Attribute("guid"));
				ObjectMgr.Insert(Handle, new Guid((string)element.Attribute("parent")), guid, (IObject)ProjectFile.Read(element), (string)element.Attribute("name"));
				loaded.Add(guid);
			}
			Dirty = false;
			foreach (Guid guid in loaded) ObjectMgr.RaiseLoaded(Handle, guid);
			foreach (Guid guid in loaded) DeviceEditorCANbus.CanEdsFactories.Ask(Handle, guid);
		}

		/// <summary>Raises the closing event, drops the objects and raises the closed event.</summary>
		public void Close()
		{
			ObjectMgr.RaiseClosing(Handle);
			ObjectMgr.Stores.Remove(Handle);
			ProjectManager.Projects.Remove(Handle);
			ObjectMgr.RaiseClosed(Handle);
			((ProjectManager)SystemInstances.Engine.Projects).Closed(this);
		}
	}

	/// <summary>Writes and reads an object's [DefaultSerialization] members as XML, recursively.</summary>
	internal static class ProjectFile
	{
		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.GetCustomAttribute<DefaultSerializationAttribute>() != null) yield return f;
		}

		internal static XElement Write(XElement element, object value)
		{
			if (value == null) return element;
			Type type = value.GetType();
			element.Add(new XAttribute("type", type.AssemblyQualifiedName));
			if (value is byte[]) element.Add(Convert.ToBase64String((byte[])value));
			else if (value is string || type.IsPrimitive || type.IsEnum || value is Guid || value is DateTime) element.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (value is IDictionary)
				foreach (DictionaryEntry entry in (IDictionary)value) element.Add(new XElement("entry", Write(new XElement("key"), entry.Key), Write(new XElement("value"), entry.Value)));
			else if (value is IList)
				foreach (object item in (IList)value) element.Add(Write(new XElement("item"), item));
			else
				foreach (FieldInfo f in Fields(type)) element.Add(Write(new XElement("field", new XAttribute("name", f.GetCustomAttribute<DefaultSerializationAttribute>().Name)), f.GetValue(value)));
			return element;
		}

		internal static object Read(XElement element)
		{
			string stType = (string)element.Attribute("type");
			if (stType == null) return null;
			Type type = Type.GetType(stType, true);
			if (type == typeof(byte[])) return Convert.FromBase64String(element.Value);
			if (type == typeof(string)) return element.Value;
			if (type.IsEnum) return Enum.Parse(type, element.Value);
			if (type == typeof(Guid)) return new Guid(element.Value);
			if (type.IsPrimitive || type == typeof(DateTime)) return Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), element.Elements("item").Count());
				int i = 0;
				foreach (XElement item in element.Elements("item")) array.SetValue(Read(item), i++);
				return array;
			}
			object value = Activator.CreateInstance(type, true);
			if (value is IDictionary)
				foreach (XElement entry in element.Elements("entry")) ((IDictionary)value)[Read(entry.Element("key"))] = Read(entry.Element("value"));
			else if (value is IList)
				foreach (XElement item in element.Elements("item")) ((IList)value).Add(Read(item));
			else
			{
				Dictionary<string, FieldInfo> fields = Fields(type).ToDictionary(f => f.GetCustomAttribute<DefaultSerializationAttribute>().Name);
				foreach (XElement field in element.Elements("field"))
					fields[(string)field.Attribute("name")].SetValue(value, Read(field));
			}
			return value;
		}
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E003}")]
	[SystemInterface("_3S.CoDeSys.Core.IProjectManager")]
	public class ProjectManager : IProjectManager
	{
		internal static readonly Dictionary<int, Project> Projects = new Dictionary<int, Project>();
		private static int s_nNextHandle = 1;

		internal static Project Find(int nHandle) { return Projects[nHandle]; }

		public IProject PrimaryProject { get; private set; }
		public event PrimaryProjectSwitchedEventHandler AfterPrimaryProjectSwitched;

		/// <summary>A new primary project: the one open is closed first, as File > Close closes it.</summary>
		private Project Create(string stPath, bool bPrimary)
		{
			IProject old = PrimaryProject;
			if (bPrimary) old?.Close();
			Project project = new Project(s_nNextHandle++, stPath);
			Projects[project.Handle] = project;
			((ObjectManager)SystemInstances.ObjectMgr).Stores[project.Handle] = new ObjectStore();
			if (!bPrimary) return project;
			PrimaryProject = project;
			AfterPrimaryProjectSwitched?.Invoke(old, project);
			return project;
		}

		public IProject CreateProject(string stPath, bool bPrimary) { return Create(stPath, bPrimary); }

		public IProject OpenProject(string stPath, bool bPrimary)
		{
			Project project = Create(stPath, bPrimary);
			project.Load();
			return project;
		}

		internal void Closed(IProject project) { if (PrimaryProject == project) PrimaryProject = null; }
	}
}
