// Stand-in for the host platform: the open editors (EditorManager), prompts, the engine's
// resource lookup, and the object manager's removing and saving events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core
{
	public enum PromptChoice { OK, OKCancel, YesNo, YesNoCancel }

	public enum PromptResult { OK, Cancel, Yes, No }

	/// <summary>An open editor of an object.</summary>
	public interface IEditor
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		IMetaObject GetObjectToRead();
		IMetaObject GetObjectToModify();
		void Reload();
		void Save(bool bCommit);
	}

	public interface IEditorManager
	{
		IEditor[] GetEditors();
		IEditor[] GetEditors(int nProjectHandle, Guid objectGuid);
		void SaveAllEditors(bool bCommit);
	}

	/// <summary>The editors the main window has open; an editor registers itself while it is shown.</summary>
	public class EditorManager : IEditorManager
	{
		public readonly List<IEditor> Editors = new List<IEditor>();
		public IEditor[] GetEditors() { return Editors.ToArray(); }
		public IEditor[] GetEditors(int nProjectHandle, Guid objectGuid) { return Editors.Where(e => e.ProjectHandle == nProjectHandle && e.ObjectGuid == objectGuid).ToArray(); }
		public void SaveAllEditors(bool bCommit) { foreach (IEditor editor in GetEditors()) editor.Save(bCommit); }
	}

	/// <summary>Finds a part's strings: the resources named after the type, in the type's assembly.</summary>
	public class EngineResourceManager
	{
		public string GetString(Type type, string stName) { return new ResourceManager(type.FullName, type.Assembly).GetString(stName); }
	}

	public delegate void PrimaryProjectSwitchedEventHandler(IProject oldProject, IProject newProject);
}

namespace _3S.CoDeSys.Core.Objects
{
	public interface IHiddenObject { }

	/// <summary>A property an object carries in the project (device identification, build settings, ...).</summary>
	public interface IObjectProperty { }

	public interface IBuildProperty : IObjectProperty
	{
		bool ExcludeFromBuild { get; }
	}

	public class ObjectRemovingEventArgs : ObjectEventArgs
	{
		public ObjectRemovingEventArgs(int nProjectHandle, Guid objectGuid) : base(nProjectHandle, objectGuid) { }
	}

	public class ProjectSavingEventArgs : EventArgs
	{
		public ProjectSavingEventArgs(int nProjectHandle) { ProjectHandle = nProjectHandle; }
		public int ProjectHandle { get; }
	}

	public delegate void ObjectRemovingEventHandler(object sender, ObjectRemovingEventArgs e);
	public delegate void ProjectSavingEventHandler(object sender, ProjectSavingEventArgs e);

	public interface IObjectManager5 : IObjectManager
	{
		event ObjectRemovingEventHandler ObjectRemoving2;
		event ProjectSavingEventHandler ProjectSaving;
	}
}
