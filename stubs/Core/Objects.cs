// Stand-in for the host platform: the object manager, an in-memory store of meta objects
// (guid, parent, name, object) per project, with the events the parts subscribe to; a device
// added, changed or removed gets the host's I/O addresses (and an added one the CAN EDS factories).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.Core.Objects
{
	public interface IObject
	{
		IMetaObject MetaObject { get; set; }
	}

	/// <summary>Base of the parts' objects; its [DefaultSerialization] fields go into the project file.</summary>
	public class GenericObject : IObject
	{
		[NonSerialized] private IMetaObject _metaObject;
		public IMetaObject MetaObject { get { return _metaObject; } set { _metaObject = value; } }
	}

	public enum DuplicationMethod { Reference, Copy, MemberwiseClone, Setter }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DefaultSerializationAttribute : Attribute
	{
		public DefaultSerializationAttribute(string stName) { Name = stName; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DefaultDuplicationAttribute : Attribute
	{
		public DefaultDuplicationAttribute(DuplicationMethod method) { Method = method; }
		public DuplicationMethod Method { get; }
	}

	public interface IMetaObjectStub
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		Guid ParentObjectGuid { get; }
		string Name { get; }
		Type ObjectType { get; }
		IObjectProperty[] Properties { get; }
		Guid[] SubObjectGuids { get; }
	}

	public partial interface IMetaObject : IMetaObjectStub
	{
		IObject Object { get; }
		bool IsToModify { get; }
		/// <summary>The guids of the children, in the order they were added.</summary>
		Guid[] SubObjectGuids { get; }
		bool OrderedSubObjects { get; }
		/// <summary>The object's position among its parent's children.</summary>
		int Index { get; }
	}

	internal partial class MetaObject : IMetaObject
	{
		internal MetaObject(int nProjectHandle, Guid parent, Guid guid, IObject obj, string stName)
		{
			ProjectHandle = nProjectHandle; ParentObjectGuid = parent; ObjectGuid = guid; Object = obj; Name = stName;
		}
		public int ProjectHandle { get; }
		public Guid ObjectGuid { get; }
		public Guid ParentObjectGuid { get; internal set; }
		public string Name { get; internal set; }
		public Type ObjectType => Object.GetType();
		public IObjectProperty[] Properties => (Object as IObjectProperty) != null ? new[] { (IObjectProperty)Object } : new IObjectProperty[0];
		public IObject Object { get; }
		public bool IsToModify { get; internal set; }
		private IEnumerable<MetaObject> Siblings(Guid parent) { return ((ObjectManager)SystemInstances.ObjectMgr).Stores[ProjectHandle].Objects.Values.Where(m => m.ParentObjectGuid == parent); }
		public Guid[] SubObjectGuids => Siblings(ObjectGuid).Select(m => m.ObjectGuid).ToArray();
		public bool OrderedSubObjects => true;
		public int Index => Siblings(ParentObjectGuid).TakeWhile(m => m.ObjectGuid != ObjectGuid).Count();
		internal MetaObject View(bool bToModify) { return new MetaObject(ProjectHandle, ParentObjectGuid, ObjectGuid, Object, Name) { IsToModify = bToModify }; }
	}

	/// <summary>A node of the project tree (the structured view).</summary>
	public partial interface ISVNode
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		IMetaObject GetObjectToRead();
		IMetaObjectStub GetMetaObjectStub();
		ISVNode[] Children { get; }
	}

	public class ObjectEventArgs : EventArgs
	{
		public ObjectEventArgs(int nProjectHandle, Guid objectGuid) { ProjectHandle = nProjectHandle; ObjectGuid = objectGuid; }
		public int ProjectHandle { get; }
		public Guid ObjectGuid { get; }
	}

	public class ObjectModifiedEventArgs : ObjectEventArgs
	{
		public ObjectModifiedEventArgs(int nProjectHandle, Guid objectGuid, object editor) : base(nProjectHandle, objectGuid) { Editor = editor; }
		public object Editor { get; }
	}

	/// <summary>A handler may refuse the change by calling Cancel with the reason.</summary>
	public class ObjectCancelEventArgs : ObjectEventArgs
	{
		public ObjectCancelEventArgs(int nProjectHandle, Guid objectGuid) : base(nProjectHandle, objectGuid) { }
		public Exception CancelException { get; private set; }
		public void Cancel(Exception reason) { CancelException = reason; }
	}

	public class ObjectRenamingEventArgs : ObjectCancelEventArgs
	{
		public ObjectRenamingEventArgs(int nProjectHandle, Guid objectGuid, string stNewName) : base(nProjectHandle, objectGuid) { NewName = stNewName; }
		public string NewName { get; }
	}

	public class ObjectRenamedEventArgs : ObjectEventArgs
	{
		public ObjectRenamedEventArgs(int nProjectHandle, Guid objectGuid, string stOldName) : base(nProjectHandle, objectGuid) { OldName = stOldName; }
		public string OldName { get; }
	}

	public class ObjectRemovedEventArgs : EventArgs
	{
		public ObjectRemovedEventArgs(IMetaObject metaObject) { MetaObject = metaObject; }
		public IMetaObject MetaObject { get; }
	}

	public class ProjectClosingEventArgs : EventArgs
	{
		public ProjectClosingEventArgs(int nProjectHandle) { ProjectHandle = nProjectHandle; }
		public int ProjectHandle { get; }
	}

	public class ProjectClosedEventArgs : ProjectClosingEventArgs
	{
		public ProjectClosedEventArgs(int nProjectHandle) : base(nProjectHandle) { }
	}

	public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
	public delegate void ObjectModifiedEventHandler(object sender, ObjectModifiedEventArgs e);
	public delegate void ObjectCancelEventHandler(object sender, ObjectCancelEventArgs e);
	public delegate void ObjectRenamingEventHandler(object sender, ObjectRenamingEventArgs e);
	public delegate void ObjectRenamedEventHandler(object sender, ObjectRenamedEventArgs e);
	public delegate void ObjectRemovedEventHandler(object sender, ObjectRemovedEventArgs e);
	public delegate void ProjectClosingEventHandler(object sender, ProjectClosingEventArgs e);
	public delegate void ProjectClosedEventHandler(object sender, ProjectClosedEventArgs e);

	public class UndoEventArgs : EventArgs
	{
	}

	public delegate void UndoEventHandler(object sender, UndoEventArgs e);

	public interface IUndoManager
	{
		bool InCompoundAction { get; }
	}

	/// <summary>The undo manager of a project; the stand-in keeps no undo steps, so it is never undoing or redoing.</summary>
	public interface IUndoManager2 : IUndoManager
	{
		bool InUndo { get; }
		bool InRedo { get; }
		event EventHandler AfterEndCompoundAction;
		event UndoEventHandler ActionUndone;
		event UndoEventHandler ActionRedone;
	}

	internal class UndoManager : IUndoManager2
	{
		/// <summary>
		/// A fixed false in this stub, unlike the platform's undo manager, which reports true while
		/// a compound action is open.
		/// </summary>
		public bool InCompoundAction => false;
		public bool InUndo => false;
		public bool InRedo => false;
		public event EventHandler AfterEndCompoundAction;
		/// <summary>
		/// This stub never raises ActionUndone or ActionRedone. The platform raises them after an
		/// undo or redo step.
		/// </summary>
		public event UndoEventHandler ActionUndone;
		public event UndoEventHandler ActionRedone;
		/// <summary>Adding or removing an object, or plugging a device, is an action of its own, which ends here.</summary>
		internal void EndAction() { AfterEndCompoundAction?.Invoke(this, EventArgs.Empty); }
	}

	public partial interface IObjectManager
	{
		IUndoManager GetUndoManager(int nProjectHandle);
		IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
		IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);
		IMetaObject GetObjectToModify(IMetaObject metaObject);
		void SetObject(IMetaObject metaObject, bool bEndModification);
		void SetObject(IMetaObject metaObject, bool bEndModification, object editor);
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
		bool ExistsObject(int nProjectHandle, Guid objectGuid);
		Guid[] GetAllObjects(int nProjectHandle);
		Guid[] GetAllObjects(int nProjectHandle, string stName);
		Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName);
		void RemoveObject(int nProjectHandle, Guid objectGuid);
		void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName);
		bool ExistsAuxiliaryFileEntry(int nProjectHandle, string stName);
		void GetAuxiliaryFileEntry(int nProjectHandle, string stName, Stream target);
		void SetAuxiliaryFileEntry(int nProjectHandle, string stName, Stream source);

		event ObjectEventHandler ObjectAdded;
		event ObjectEventHandler ObjectLoaded;
		event ObjectModifiedEventHandler ObjectModified;
		event ObjectRenamingEventHandler ObjectRenaming;
		event ObjectRenamedEventHandler ObjectRenamed;
		event ObjectCancelEventHandler ObjectRemoving;
		event ObjectRemovedEventHandler ObjectRemoved;
		event ProjectClosingEventHandler ProjectClosing;
		event ProjectClosedEventHandler ProjectClosed;
	}

	/// <summary>The objects of one open project, in the order they were added, and its auxiliary file entries.</summary>
	internal class ObjectStore
	{
		internal readonly Dictionary<Guid, MetaObject> Objects = new Dictionary<Guid, MetaObject>();
		internal readonly Dictionary<string, byte[]> AuxiliaryFiles = new Dictionary<string, byte[]>();
		internal readonly UndoManager UndoManager = new UndoManager();
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E002}")]
	[SystemInterface("_3S.CoDeSys.Core.Objects.IObjectManager")]
	public partial class ObjectManager : IObjectManager5
	{
		internal readonly Dictionary<int, ObjectStore> Stores = new Dictionary<int, ObjectStore>();

		public event ObjectEventHandler ObjectAdded;
		public event ObjectEventHandler ObjectLoaded;
		public event ObjectModifiedEventHandler ObjectModified;
		public event ObjectRenamingEventHandler ObjectRenaming;
		public event ObjectRenamedEventHandler ObjectRenamed;
		public event ObjectCancelEventHandler ObjectRemoving;
		public event ObjectRemovedEventHandler ObjectRemoved;
		public event ProjectClosingEventHandler ProjectClosing;
		public event ProjectClosedEventHandler ProjectClosed;
		public event ObjectRemovingEventHandler ObjectRemoving2;
		public event ProjectSavingEventHandler ProjectSaving;
		internal void RaiseSaving(int nProjectHandle) { ProjectSaving?.Invoke(this, new ProjectSavingEventArgs(nProjectHandle)); }

		private MetaObject Find(int nProjectHandle, Guid objectGuid)
		{
			ObjectStore store;
			MetaObject mo;
			return Stores.TryGetValue(nProjectHandle, out store) && store.Objects.TryGetValue(objectGuid, out mo) ? mo : null;
		}

		public IUndoManager GetUndoManager(int nProjectHandle) { return Stores[nProjectHandle].UndoManager; }
		public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid) { return Find(nProjectHandle, objectGuid)?.View(false); }
		public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid) { return Find(nProjectHandle, objectGuid)?.View(true); }
		public IMetaObject GetObjectToModify(IMetaObject metaObject) { return GetObjectToModify(metaObject.ProjectHandle, metaObject.ObjectGuid); }
		public void SetObject(IMetaObject metaObject, bool bEndModification) { SetObject(metaObject, bEndModification, null); }

		public void SetObject(IMetaObject metaObject, bool bEndModification, object editor)
		{
			if (!metaObject.IsToModify) throw new InvalidOperationException("The object was not taken for modification.");
			if (bEndModification) ((MetaObject)metaObject).IsToModify = false;
			ProjectManager.Find(metaObject.ProjectHandle).Dirty = true;
			ObjectModified?.Invoke(this, new ObjectModifiedEventArgs(metaObject.ProjectHandle, metaObject.ObjectGuid, editor));
			DeviceObject.IoAddresses.Update(metaObject.ProjectHandle, metaObject.ObjectGuid);
		}

		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid) { return Find(nProjectHandle, objectGuid)?.View(false); }
		public bool ExistsObject(int nProjectHandle, Guid objectGuid) { return Find(nProjectHandle, objectGuid) != null; }
		public Guid[] GetAllObjects(int nProjectHandle) { return Stores[nProjectHandle].Objects.Keys.ToArray(); }
		public Guid[] GetAllObjects(int nProjectHandle, string stName) { return Stores[nProjectHandle].Objects.Values.Where(m => m.Name == stName).Select(m => m.ObjectGuid).ToArray(); }

		/// <summary>Adds the object unless the adding checks refuse it; after the added event the host asks the CAN EDS factories about
		/// a device, and assigns the I/O addresses of its PLC's tree anew (as after a device is changed or removed).</summary>
		public Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName)
		{
			RaiseAdding(nProjectHandle, parentGuid, obj, stName);
			Insert(nProjectHandle, parentGuid, objectGuid, obj, stName);
			ObjectAdded?.Invoke(this, new ObjectEventArgs(nProjectHandle, objectGuid));
			DeviceEditorCANbus.CanEdsFactories.Ask(nProjectHandle, objectGuid);
			DeviceObject.IoAddresses.Update(nProjectHandle, objectGuid);
			Stores[nProjectHandle].UndoManager.EndAction();
			return objectGuid;
		}

		/// <summary>Puts an object into the store without the added event (the project file loads this way).</summary>
		internal void Insert(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName)
		{
			MetaObject mo = new MetaObject(nProjectHandle, parentGuid, objectGuid, obj, stName);
			obj.MetaObject = mo;
			Stores[nProjectHandle].Objects.Add(objectGuid, mo);
			ProjectManager.Find(nProjectHandle).Dirty = true;
		}

		internal void RaiseLoaded(int nProjectHandle, Guid objectGuid) { ObjectLoaded?.Invoke(this, new ObjectEventArgs(nProjectHandle, objectGuid)); }

		/// <summary>Removes the object and its children, children first; a removing handler may refuse.</summary>
		public void RemoveObject(int nProjectHandle, Guid objectGuid)
		{
			foreach (MetaObject child in Stores[nProjectHandle].Objects.Values.Where(m => m.ParentObjectGuid == objectGuid).ToList())
				RemoveObject(nProjectHandle, child.ObjectGuid);
			ObjectCancelEventArgs removing = new ObjectCancelEventArgs(nProjectHandle, objectGuid);
			ObjectRemoving?.Invoke(this, removing);
			if (removing.CancelException != null) throw removing.CancelException;
			ObjectRemoving2?.Invoke(this, new ObjectRemovingEventArgs(nProjectHandle, objectGuid));
			MetaObject mo = Find(nProjectHandle, objectGuid);
			Stores[nProjectHandle].Objects.Remove(objectGuid);
			ProjectManager.Find(nProjectHandle).Dirty = true;
			ObjectRemoved?.Invoke(this, new ObjectRemovedEventArgs(mo.View(false)));
			DeviceObject.IoAddresses.Update(nProjectHandle, mo.ParentObjectGuid);
			Stores[nProjectHandle].UndoManager.EndAction();
		}

		/// <summary>Renames the object unless its CheckName or a renaming handler refuses, which throws the reason.</summary>
		public void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName)
		{
			if (!Ask(Find(nProjectHandle, objectGuid).Object, "CheckName", typeof(string), stNewName)) throw new ArgumentException("Invalid name: " + stNewName);
			ObjectRenamingEventArgs renaming = new ObjectRenamingEventArgs(nProjectHandle, objectGuid, stNewName);
			ObjectRenaming?.Invoke(this, renaming);
			if (renaming.CancelException != null) throw renaming.CancelException;
			MetaObject mo = Find(nProjectHandle, objectGuid);
			string stOldName = mo.Name;
			mo.Name = stNewName;
			ProjectManager.Find(nProjectHandle).Dirty = true;
			ObjectRenamed?.Invoke(this, new ObjectRenamedEventArgs(nProjectHandle, objectGuid, stOldName));
		}

		public bool ExistsAuxiliaryFileEntry(int nProjectHandle, string stName) { return Stores[nProjectHandle].AuxiliaryFiles.ContainsKey(stName); }

		public void GetAuxiliaryFileEntry(int nProjectHandle, string stName, Stream target)
		{
			byte[] content = Stores[nProjectHandle].AuxiliaryFiles[stName];
			target.Write(content, 0, content.Length);
		}

		public void SetAuxiliaryFileEntry(int nProjectHandle, string stName, Stream source)
		{
			MemoryStream content = new MemoryStream();
			source.CopyTo(content);
			Stores[nProjectHandle].AuxiliaryFiles[stName] = content.ToArray();
			ProjectManager.Find(nProjectHandle).Dirty = true;
		}

		internal void RaiseClosing(int nProjectHandle) { ProjectClosing?.Invoke(this, new ProjectClosingEventArgs(nProjectHandle)); }
		internal void RaiseClosed(int nProjectHandle) { ProjectClosed?.Invoke(this, new ProjectClosedEventArgs(nProjectHandle)); }
	}
}
