// Stand-in for the host platform: plug-in cache, profiles and system instances.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace _3S.CoDeSys.Core.Components
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct)]
	public partial class TypeGuidAttribute : Attribute
	{
		public TypeGuidAttribute(string stGuid) { Guid = new Guid(stGuid); }
		public Guid Guid { get; }
	}

	/// <summary>Marks a plug-in type that is created once at start and found by its interface's full name.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SystemInterfaceAttribute : Attribute
	{
		public SystemInterfaceAttribute(string stInterface) { Interface = stInterface; }
		public string Interface { get; }
	}

	public delegate void CreateSystemInstancesCallback(PlugInName name, Guid typeGuid, int nCurrentType, int nTotalTypes);

	public class PlugInName
	{
		public PlugInName(Guid typeGuid, Version version) { TypeGuid = typeGuid; Version = version; }
		public Guid TypeGuid { get; }
		public Version Version { get; }
	}

	public class PlugInInformation
	{
		internal PlugInInformation(Type type)
		{
			Assembly assembly = type.Assembly;
			Type = type;
			Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? assembly.GetName().Name;
			Version = assembly.GetName().Version;
			Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
		}
		internal Type Type { get; }
		public string Title { get; }
		public string Copyright { get; }
		public Version Version { get; }
	}

	/// <summary>Accepts the versions of plug-ins whose assembly the profile loads.</summary>
	public class VersionConstraint
	{
		public Version FindVersionFast(IEnumerable<Version> versions) { return versions.OrderByDescending(v => v).FirstOrDefault(); }
	}

	/// <summary>A profile: a file "name.profile" beside the exe naming the plug-in assemblies it loads, one a line.</summary>
	public class Profile
	{
		internal Profile(string stName, IEnumerable<string> assemblies) { Name = stName; Assemblies = new HashSet<string>(assemblies, StringComparer.OrdinalIgnoreCase); }
		public string Name { get; }
		internal HashSet<string> Assemblies { get; }

		public VersionConstraint GetVersionConstraint(Guid typeGuid)
		{
			PlugInInformation info;
			if (!ComponentManager.Singleton.PlugInCache.Types.TryGetValue(typeGuid, out info)) return null;
			return ComponentManager.IsHostAssembly(info.Type.Assembly) || Assemblies.Contains(info.Type.Assembly.GetName().Name) ? new VersionConstraint() : null;
		}

		/// <summary>A plug-in that the profile adds to the host's own ones.</summary>
		public bool IsExtension(Guid typeGuid)
		{
			PlugInInformation info;
			return ComponentManager.Singleton.PlugInCache.Types.TryGetValue(typeGuid, out info) && Assemblies.Contains(info.Type.Assembly.GetName().Name);
		}
	}

	public class ProfileList
	{
		internal static string Directory => AppDomain.CurrentDomain.BaseDirectory;

		public string[] GetProfiles()
		{
			return System.IO.Directory.GetFiles(Directory, "*.profile").Select(Path.GetFileNameWithoutExtension).OrderBy(s => s).ToArray();
		}

		internal Profile Load(string stName)
		{
			string stFile = Path.Combine(Directory, stName + ".profile");
			if (!GetProfiles().Contains(stName)) throw new ArgumentException("Unknown profile: " + stName);
			return new Profile(stName, File.ReadAllLines(stFile).Select(l => l.Trim()).Where(l => l.Length > 0));
		}
	}

	/// <summary>Indexes the [TypeGuid] types of the host and of every assembly that a profile names.</summary>
	public class PlugInCache
	{
		internal const string CACHE_FILE = "PlugInCache.txt";
		internal Dictionary<Guid, PlugInInformation> Types { get; } = new Dictionary<Guid, PlugInInformation>();

		internal bool Initialize(ProfileList profiles)
		{
			SortedSet<string> names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string stProfile in profiles.GetProfiles())
				names.UnionWith(profiles.Load(stProfile).Assemblies.Where(n => File.Exists(Path.Combine(ProfileList.Directory, n + ".dll"))));
			List<Assembly> assemblies = new List<Assembly> { typeof(PlugInCache).Assembly };
			assemblies.AddRange(names.Select(n => Assembly.LoadFrom(Path.Combine(ProfileList.Directory, n + ".dll"))));
			foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
			{
				TypeGuidAttribute attr = type.GetCustomAttribute<TypeGuidAttribute>(false);
				if (attr != null && type.IsClass && !type.IsAbstract) Types[attr.Guid] = new PlugInInformation(type);
			}
			string stCacheFile = Path.Combine(ProfileList.Directory, CACHE_FILE);
			string stContent = string.Join(Environment.NewLine, names);
			bool bChanged = !File.Exists(stCacheFile) || File.ReadAllText(stCacheFile) != stContent;
			if (bChanged) File.WriteAllText(stCacheFile, stContent);
			return bChanged;
		}

		public IEnumerable<Guid> GetPlugInsFast() { return Types.Keys.ToArray(); }

		public IEnumerable<Version> GetPlugInVersionsFast(Guid typeGuid)
		{
			PlugInInformation info;
			return Types.TryGetValue(typeGuid, out info) ? new[] { info.Version } : null;
		}

		public PlugInInformation GetPlugInInformation(PlugInName name) { return Types[name.TypeGuid]; }
	}

	/// <summary>Finds the system instances by the full name of their interface.</summary>
	public class InstanceFactory
	{
		internal Dictionary<string, object> Instances { get; } = new Dictionary<string, object>();
		internal Dictionary<string, PlugInName> Names { get; } = new Dictionary<string, PlugInName>();

		/// <summary>Raised after each system instance was created.</summary>
		public event EventHandler SystemInstanceCreated;

		internal void RaiseCreated() { SystemInstanceCreated?.Invoke(this, EventArgs.Empty); }

		public bool IsSystemInstanceAvailable(string stInterface) { return Instances.ContainsKey(stInterface); }

		public object GetSystemInstance(string stInterface)
		{
			object instance;
			return Instances.TryGetValue(stInterface, out instance) ? instance : null;
		}

		public object GetSystemInstance(string stInterface, ref PlugInName name)
		{
			PlugInName found;
			if (Names.TryGetValue(stInterface, out found)) name = found;
			return GetSystemInstance(stInterface);
		}
	}

	public class ComponentManager
	{
		private Profile _activeProfile;

		public ComponentManager()
		{
			if (Singleton == null) Singleton = this;
		}

		public static ComponentManager Singleton { get; private set; }

		public ProfileList ProfileList { get; } = new ProfileList();
		public PlugInCache PlugInCache { get; } = new PlugInCache();
		public InstanceFactory InstanceFactory { get; } = new InstanceFactory();

		public bool SameStartupCultureAsOS => true;
		public CultureInfo SpecificStartupCulture => CultureInfo.CurrentUICulture;

		public Profile ActiveProfile => _activeProfile;

		/// <summary>Throws for a name that no profile file carries.</summary>
		public string ActiveProfileName
		{
			get { return _activeProfile?.Name; }
			set { _activeProfile = ProfileList.Load(value); }
		}

		internal static bool IsHostAssembly(Assembly assembly) { return assembly == typeof(ComponentManager).Assembly; }

		public void InitializePlugInCache(string stCacheDirectory, out bool bActivationNeeded)
		{
			bActivationNeeded = PlugInCache.Initialize(ProfileList);
		}

		private IEnumerable<KeyValuePair<Guid, PlugInInformation>> ActiveTypes =>
			PlugInCache.Types.Where(t => _activeProfile.GetVersionConstraint(t.Key) != null);

		/// <summary>The type guids of the active profile's plug-ins that implement the interface.</summary>
		public IEnumerable<Guid> GetActiveTypes(Type interfaceType)
		{
			return ActiveTypes.Where(t => interfaceType.IsAssignableFrom(t.Value.Type)).Select(t => t.Key);
		}

		/// <summary>Creates each [SystemInterface] type of the active profile, reporting each to the callback.</summary>
		public void CreateSystemInstances(CreateSystemInstancesCallback callback)
		{
			var types = ActiveTypes.Where(t => t.Value.Type.GetCustomAttribute<SystemInterfaceAttribute>() != null).ToList();
			for (int i = 0; i < types.Count; i++)
			{
				PlugInName name = new PlugInName(types[i].Key, types[i].Value.Version);
				string stInterface = types[i].Value.Type.GetCustomAttribute<SystemInterfaceAttribute>().Interface;
				InstanceFactory.Instances[stInterface] = Activator.CreateInstance(types[i].Value.Type);
				InstanceFactory.Names[stInterface] = name;
				InstanceFactory.RaiseCreated();
				callback?.Invoke(name, types[i].Key, i + 1, types.Count);
			}
		}

		public object CreateInstance(Guid typeGuid)
		{
			PlugInInformation info;
			if (!PlugInCache.Types.TryGetValue(typeGuid, out info)) throw new ArgumentException("No plug-in with the type guid " + typeGuid);
			return Activator.CreateInstance(info.Type);
		}

		public void NotifyUnhandledException(UnhandledExceptionEventArgs e)
		{
			Console.Error.WriteLine(e.ExceptionObject);
		}
	}

	public class ComponentManager4 : ComponentManager
	{
	}

	public class ComponentManager5 : ComponentManager4
	{
	}
}
