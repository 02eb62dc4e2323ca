// Stand-in for the host platform: the task configuration, its tasks and the POUs a task calls,
// the application object (with the ids of the libraries it references) and the library loader.
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.TaskConfig
{
	public enum KindOfTask { Cyclic, Freewheeling, Event }

	public interface ITaskConfigObject : IObject { }

	public class TaskWatchdog
	{
		public bool Enabled { get; set; }
	}

	public interface ITaskObject : IObject
	{
		string Name { get; }
		KindOfTask KindOf { get; set; }
		string Priority { get; set; }
		string Interval { get; set; }
		string IntervalUnit { get; set; }
		TaskWatchdog Watchdog { get; }
		List<IPouObject> POUs { get; }
		IPouObject CreatePOU(string stName);
	}

	internal class TaskPou : IPouObject
	{
		internal TaskPou(string stName) { Name = stName; }
		public string Name { get; }
		public string Comment { get; set; } = string.Empty;
	}

	[TypeGuid("{AE1DE277-A207-4a28-9EFB-456C06BD52F3}")]
	public class TaskConfigObject : GenericObject, ITaskConfigObject { }

	[TypeGuid("{98A2708A-9B18-4f31-82ED-A1465B24FA2D}")]
	public class TaskObject : GenericObject, ITaskObject
	{
		public string Name => MetaObject?.Name;
		public KindOfTask KindOf { get; set; }
		public string Priority { get; set; } = "0";
		public string Interval { get; set; } = string.Empty;
		public string IntervalUnit { get; set; } = "ms";
		public TaskWatchdog Watchdog { get; } = new TaskWatchdog();
		public List<IPouObject> POUs { get; } = new List<IPouObject>();
		public IPouObject CreatePOU(string stName) { return new TaskPou(stName); }
	}
}

namespace _3S.CoDeSys.ApplicationObject
{
	public interface IApplicationObject : IObject { }

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E3C1}")]
	public class ApplicationObject : GenericObject, IApplicationObject
	{
		[DefaultSerialization("Libraries")] public List<string> Libraries = new List<string>();
	}
}

namespace _3S.CoDeSys.LibManObject
{
	using System;

	public interface ILibraryLoader { }

	public interface ILibraryLoader3 : ILibraryLoader
	{
		/// <summary>The ids of the libraries an application references.</summary>
		string[] GetReferencedLibraries(int nProjectHandle, Guid applicationGuid, object filter, object context);
	}

	[SystemInterface("_3S.CoDeSys.LibManObject.ILibraryLoader")]
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E3C2}")]
	public class LibraryLoader : ILibraryLoader3
	{
		public string[] GetReferencedLibraries(int nProjectHandle, Guid applicationGuid, object filter, object context)
		{
			return ((ApplicationObject.ApplicationObject)_3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, applicationGuid).Object).Libraries.ToArray();
		}
	}
}
