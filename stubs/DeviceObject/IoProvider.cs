// Stand-in for the host platform: what the legacy PLC node (part 009) reads and writes of the
// device model beyond the base (I/O providers and their addresses, I/O mappings, parameter
// sections, string tables, channel types, custom items, the module tree backwards).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.Core.LanguageModel
{
	public enum DirectVariableLocation { DVLOC_NONE, DVLOC_INPUT, DVLOC_OUTPUT, DVLOC_MARKER }

	public enum DirectVariableSize { DVSIZE_NONE, DVSIZE_BIT, DVSIZE_BYTE, DVSIZE_WORD, DVSIZE_DWORD, DVSIZE_LWORD }

	public interface IDirectVariable
	{
		DirectVariableSize Size { get; set; }
		DirectVariableLocation Location { get; set; }
		int[] Components { get; set; }
		bool Incomplete { get; }
	}
}

namespace _3S.CoDeSys.DeviceObject
{
	public enum PROTECTIONLEVEL { EDITABLE, READONLY }

	/// <summary>A connector or device in the I/O tree, as an address assignment strategy sees it.</summary>
	public interface IIoProvider
	{
		IIoProvider Parent { get; }
		IIoProvider[] Children { get; }
		IParameterSet ParameterSet { get; }
		int TypeId { get; }
		string GetUserBaseAddress(DirectVariableLocation location);
		IDirectVariable GetNextUnusedAddress(DirectVariableLocation location);
		int GetGranularity(DirectVariableLocation location);
		IMetaObject GetMetaObject();
		bool IoProviderEquals(IIoProvider other);
	}

	public interface IAddressAssignmentStrategy
	{
		IDirectVariable ResolveBaseAddress(DirectVariableLocation location, IIoProvider ioProvider);
		IDirectVariable ResolveAddress(IDirectVariable addr, IIoProvider ioProvider);
		void UpdateAddresses(IIoProvider ioProvider);
	}

	public interface IVariableMapping
	{
		string Variable { get; }
	}

	public interface IVariableMappingCollection : IEnumerable
	{
		int Count { get; }
		IVariableMapping this[int nIndex] { get; }
	}

	public interface IIoMapping
	{
		bool AutomaticIecAddress { get; }
		string IecAddress { get; set; }
		IVariableMappingCollection VariableMappings { get; }
	}

	public interface IStringRef
	{
		string Default { get; }
	}

	public interface IStringTable
	{
		IStringRef CreateStringRef(string stNamespace, string stIdentifier, string stDefault);
	}

	public interface IStringTable2 : IStringTable
	{
		bool ResolveString(string stNamespace, string stIdentifier, string stDefault, out string stValue);
	}

	public interface IParameterSection
	{
		string Name { get; }
	}

	public interface IParameterSection2 : IParameterSection
	{
		IParameterSection2[] SubSections { get; }
		IParameterSection2 AddSubSection(IStringRef name, IStringRef description, int nIndex);
	}

	public interface IParameterSet2 : IParameterSet
	{
		IStringTable StringTable { get; }
		IParameterSection2[] GetTopLevelSections();
		IParameterSection2 AddParameterSection(IStringRef name, IStringRef description, int nIndex);
		IParameter AddParameter(long lParameterId, IStringRef name, IStringRef description, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string stType, IParameterSection2 section);
	}

	public interface IDataElement2 : IDataElement
	{
		bool HasBaseType { get; }
		long GetBitSize();
	}

	public interface IDataElement5 : IDataElement2
	{
		bool IsUnion { get; }
	}

	public interface IParameter4 : IParameter
	{
		void SetDownload(bool bDownload);
	}

	public interface IParameter5 : IParameter4
	{
	}

	public interface IDeviceObject6 : IDeviceObject3
	{
		IStringTable2 StringTable { get; }
	}

	public interface IDeviceObject9 : IDeviceObject6
	{
		bool ShowParamsInDevDescOrder { get; }
	}

	public partial interface IRepositoryFileReference
	{
		string Name { get; }
	}

	public partial interface IDeviceInfo
	{
		string Name { get; }
		string Vendor { get; }
	}

	public partial interface IDeviceObject2
	{
		/// <summary>The type guids of the functional children the description lists.</summary>
		Guid[] FunctionalChildrenTypeGuids { get; }
	}

	public partial interface IDeviceObject3
	{
		IIoModuleIterator CreateModuleIterator();
	}

	public partial interface IConnector
	{
		string Interface { get; }
	}

	public partial interface IConnector5
	{
		IIoModuleIterator CreateModuleIterator();
	}

	public partial interface IIoModuleIterator
	{
		bool MoveToPrevSibling();
	}

	public partial interface IIoModuleReference
	{
		Guid ObjectGuid { get; }
	}

	public partial interface ICustomItemList2
	{
		ICustomItem Add(string stName, PROTECTIONLEVEL level);
	}

	public partial interface IDataElement
	{
		bool HasSubElements { get; }
		IIoMapping IoMapping { get; }
	}

	public partial interface IParameter
	{
		string VisibleName { get; }
		ChannelType ChannelType { get; }
		ICustomItemList CustomItems { get; }
		IParameterSection Section { get; }
		AccessRight GetAccessRight(bool bOnline);
	}

	public partial interface IParameter6
	{
		int IndexInDevDesc { get; }
	}

	public partial interface IDataElementCollection
	{
		/// <summary>The sub-element by its identifier.</summary>
		IDataElement this[string stIdentifier] { get; }
	}

	public partial interface IParameterSet : ICollection
	{
		void RemoveParameter(long lParameterId);
	}

	public class StringRef : IStringRef
	{
		[DefaultSerialization("Default")] private string _stDefault;
		private StringRef() { }
		public StringRef(string stDefault) { _stDefault = stDefault; }
		public string Default => _stDefault;
		public override string ToString() { return _stDefault; }
	}

	/// <summary>The strings of a device: each reference is its default text.</summary>
	public class StringTable : IStringTable2
	{
		/// <summary>
		/// The namespace and identifier are ignored here, so the reference carries only the default
		/// text passed in. The platform's string table instead ties a reference to the text stored
		/// under that namespace and identifier.
		/// </summary>
		public IStringRef CreateStringRef(string stNamespace, string stIdentifier, string stDefault) { return new StringRef(stDefault); }
		/// <summary>
		/// This always succeeds and hands back the given default, so no device-specific or
		/// localized text is ever returned. The platform's table looks the text up by namespace and
		/// identifier, so it can report a miss or give a different string.
		/// </summary>
		public bool ResolveString(string stNamespace, string stIdentifier, string stDefault, out string stValue) { stValue = stDefault; return true; }
	}

	public class VariableMappingCollection : List<IVariableMapping>, IVariableMappingCollection
	{
	}

	/// <summary>A variable mapped to a channel (typed on the device editor's I/O Mapping page).</summary>
	public class VariableMapping : IVariableMapping
	{
		[DefaultSerialization("Variable")] private string _stVariable;
		private VariableMapping() { }
		public VariableMapping(string stVariable) { _stVariable = stVariable; }
		public string Variable => _stVariable;
	}

	public class IoMapping : IIoMapping
	{
		[DefaultSerialization("IecAddress")] private string _stIecAddress = string.Empty;
		[DefaultSerialization("VariableMappings")] private VariableMappingCollection _variableMappings = new VariableMappingCollection();
		public bool AutomaticIecAddress => true;
		public string IecAddress { get { return _stIecAddress; } set { _stIecAddress = value; } }
		public IVariableMappingCollection VariableMappings => _variableMappings;

		/// <summary>The variable of the channel's one mapping; an empty name maps none.</summary>
		internal string Variable
		{
			get { return _variableMappings.Count > 0 ? _variableMappings[0].Variable : string.Empty; }
			set
			{
				_variableMappings.Clear();
				if (!string.IsNullOrEmpty(value)) _variableMappings.Add(new VariableMapping(value));
			}
		}
	}

	public class ParameterSection : IParameterSection2
	{
		[DefaultSerialization("Name")] private string _stName;
		[DefaultSerialization("SubSections")] private List<ParameterSection> _subSections = new List<ParameterSection>();
		private ParameterSection() { }
		public ParameterSection(string stName) { _stName = stName; }
		public string Name => _stName;
		public IParameterSection2[] SubSections => _subSections.ToArray();
		public IParameterSection2 AddSubSection(IStringRef name, IStringRef description, int nIndex) { ParameterSection section = new ParameterSection(name.Default); _subSections.Add(section); return section; }
	}

	public partial class RepositoryFileReference
	{
		public string Name => System.IO.Path.GetFileNameWithoutExtension(_stPath);
	}

	public partial class DataElement : IDataElement5
	{
		[DefaultSerialization("IoMapping")] private IoMapping _ioMapping = new IoMapping();
		[DefaultSerialization("Identifier")] private string _stIdentifier = string.Empty;
		public string Identifier { get { return _stIdentifier; } internal set { _stIdentifier = value; } }
		IDataElement IDataElementCollection.this[string stIdentifier] => _subElements.First(e => e.Identifier == stIdentifier);
		public bool HasSubElements => _subElements.Count > 0;
		public IIoMapping IoMapping => _ioMapping;
		public bool HasBaseType => !string.IsNullOrEmpty(_stBaseType);
		/// <summary>
		/// This is always false here, even for a type that is a union. As a result, every
		/// structured element built from a description is treated as a plain structure, unlike the
		/// platform's data elements, which report unions as such.
		/// </summary>
		public bool IsUnion => false;
		long IDataElement2.GetBitSize() { return GetBitSize(); }
	}

	public partial class Parameter : IParameter5
	{
		[DefaultSerialization("ChannelType")] private ChannelType _channelType;
		[DefaultSerialization("Section")] private ParameterSection _section;
		[DefaultSerialization("CustomItems")] private CustomItemList _customItems = new CustomItemList();
		[DefaultSerialization("Download")] private bool _bDownload = true;
		[DefaultSerialization("IndexInDevDesc")] private int _nIndexInDevDesc;

		internal static long BitSizeOf(string stType) { return BitSize(stType); }
		public ChannelType ChannelType { get { return _channelType; } internal set { _channelType = value; } }
		public ICustomItemList CustomItems => _customItems;
		public IParameterSection Section { get { return _section; } internal set { _section = (ParameterSection)value; } }
		[DefaultSerialization("OfflineAccess")] private AccessRight _offlineAccess = AccessRight.ReadWrite;
		/// <summary>Offline: the right the parameter was added with (ReadWrite for those of the description).</summary>
		public AccessRight GetAccessRight(bool bOnline) { return bOnline ? AccessRight.ReadWrite : _offlineAccess; }
		internal AccessRight OfflineAccess { set { _offlineAccess = value; } }
		public int IndexInDevDesc { get { return _nIndexInDevDesc; } internal set { _nIndexInDevDesc = value; } }
		public void SetDownload(bool bDownload) { _bDownload = bDownload; }
	}

	public partial class ParameterSet : IParameterSet2
	{
		[DefaultSerialization("Sections")] private List<ParameterSection> _sections = new List<ParameterSection>();

		public IStringTable StringTable { get; } = new StringTable();
		public bool IsSynchronized => false;
		public object SyncRoot => this;
		public void CopyTo(Array array, int nIndex) { ((ICollection)_parameters).CopyTo(array, nIndex); }
		public void RemoveParameter(long lParameterId) { _parameters.RemoveAll(p => p.Id == lParameterId); }
		public IParameterSection2[] GetTopLevelSections() { return _sections.ToArray(); }
		public IParameterSection2 AddParameterSection(IStringRef name, IStringRef description, int nIndex) { ParameterSection section = new ParameterSection(name.Default); _sections.Add(section); return section; }

		/// <summary>
		/// The onlineAccess argument is not stored, so GetAccessRight(true) answers ReadWrite for
		/// every parameter added through this method. The platform keeps the online right that was
		/// given.
		/// </summary>
		public IParameter AddParameter(long lParameterId, IStringRef name, IStringRef description, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string stType, IParameterSection2 section)
		{
			Parameter parameter = (Parameter)AddParameter(lParameterId, name.Default, onlineAccess, offlineAccess, channelType, stType);
			parameter.Description = description.Default;
			parameter.Section = section;
			return parameter;
		}
	}

	public partial class CustomItemList
	{
		public ICustomItem Add(string stName, PROTECTIONLEVEL level) { CustomItem item = new CustomItem(stName, string.Empty); _items.Add(item); return item; }
	}

	/// <summary>An address relative to its I/O provider.</summary>
	public class DirectVariable : IDirectVariable
	{
		public DirectVariableSize Size { get; set; }
		public DirectVariableLocation Location { get; set; }
		public int[] Components { get; set; }
		public bool Incomplete => true;
	}

	/// <summary>
	/// A connector as I/O provider: a child connector hangs below the parent connector of the same
	/// interface of its device's parent, a parent connector below its device's child connector.
	/// </summary>
	public partial class Connector : IIoProvider
	{
		private IEnumerable<DeviceObject> Devices(Guid parent) => parent == Guid.Empty ? new DeviceObject[0] :
			Core.SystemInstances.ObjectMgr.GetObjectToRead(Owner.MetaObject.ProjectHandle, parent).SubObjectGuids.Select(g => Core.SystemInstances.ObjectMgr.GetObjectToRead(Owner.MetaObject.ProjectHandle, g).Object as DeviceObject).Where(d => d != null);

		public IIoProvider Parent
		{
			get
			{
				if (ConnectorRole == ConnectorRole.Parent) return Owner.ChildConnector;
				IMetaObject parent = Owner.MetaObject.ParentObjectGuid == Guid.Empty ? null : Core.SystemInstances.ObjectMgr.GetObjectToRead(Owner.MetaObject.ProjectHandle, Owner.MetaObject.ParentObjectGuid);
				return (parent?.Object as DeviceObject)?.ParentConnectors.FirstOrDefault(c => c.Interface == Interface);
			}
		}

		public IIoProvider[] Children => ConnectorRole == ConnectorRole.Child ? Owner.ParentConnectors.ToArray<IIoProvider>() :
			Devices(Owner.MetaObject.ObjectGuid).Select(d => d.ChildConnector).Where(c => c != null && c.Interface == Interface).ToArray<IIoProvider>();

		public IParameterSet ParameterSet => _hostParameterSet;
		public int TypeId => _nModuleType;
		public string GetUserBaseAddress(DirectVariableLocation location) { return string.Empty; }
		/// <summary>The byte size of the connector's widest channel of the location, at least 1.</summary>
		public int GetGranularity(DirectVariableLocation location) { return Math.Max(1, Channels(location).Select(p => (int)p.GetBitSize() / 8).DefaultIfEmpty().Max()); }
		public IMetaObject GetMetaObject() { return Owner.MetaObject; }
		public bool IoProviderEquals(IIoProvider other) { return ReferenceEquals(this, other); }

		/// <summary>Two or three address components (AdressOffsetDimension of the connector or above it).</summary>
		private int Dimension
		{
			get
			{
				CustomItem item = _customItems.FirstOrDefault(c => c.Name == "AdressOffsetDimension");
				return item != null ? int.Parse(System.Xml.Linq.XElement.Parse(item.Data).Value) : (Parent as Connector)?.Dimension ?? 2;
			}
		}

		/// <summary>The address after the connector's own channels of the location, relative to it, in bits.</summary>
		public IDirectVariable GetNextUnusedAddress(DirectVariableLocation location)
		{
			int[] components = new int[Dimension];
			components[components.Length - 1] = (int)Channels(location).Sum(p => p.GetBitSize());
			return new DirectVariable { Location = location, Size = DirectVariableSize.DVSIZE_BIT, Components = components };
		}

		private IEnumerable<Parameter> Channels(DirectVariableLocation location)
		{
			ChannelType channel = location == DirectVariableLocation.DVLOC_INPUT ? ChannelType.Input : ChannelType.Output;
			return _hostParameterSet.Parameters.Where(p => p.ChannelType == channel);
		}

		internal void AddCustomItem(string stName, string stData) { _customItems.Add(new CustomItem(stName, stData)); }
	}

	public partial class Connector
	{
		[DefaultSerialization("Interface")] private string _stInterface = string.Empty;
		public string Interface { get { return _stInterface; } internal set { _stInterface = value; } }
		ICustomItem ICustomItemList2.Add(string stName, PROTECTIONLEVEL level) { CustomItem item = new CustomItem(stName, string.Empty); _customItems.Add(item); return item; }
	}

	internal partial class IoModuleIterator
	{
		public bool MoveToPrevSibling()
		{
			if (_positions.Peek() == 0) return false;
			_positions.Push(_positions.Pop() - 1);
			return true;
		}
	}

	public partial class DeviceObject : IDeviceObject9
	{
		[DefaultSerialization("Name")] private string _stName = string.Empty;
		[DefaultSerialization("Vendor")] private string _stVendor = string.Empty;
		[DefaultSerialization("FunctionalChildren")] private Guid[] _functionalChildren = new Guid[0];

		public string Name { get { return _stName; } internal set { _stName = value; } }
		public string Vendor { get { return _stVendor; } internal set { _stVendor = value; } }
		public Guid[] FunctionalChildrenTypeGuids { get { return _functionalChildren; } internal set { _functionalChildren = value; } }
		public IStringTable2 StringTable { get; } = new StringTable();
		/// <summary>
		/// This is fixed at false for every device, whatever its description asks for. Callers that
		/// follow this flag therefore never order parameters by their IndexInDevDesc.
		/// </summary>
		public bool ShowParamsInDevDescOrder => false;
		/// <summary>The module tree from the device: see DeviceModuleIterator.</summary>
		public IIoModuleIterator CreateModuleIterator() { return new DeviceModuleIterator(this); }
		internal IEnumerable<Connector> ParentConnectors => Owned.Where(c => c.ConnectorRole == ConnectorRole.Parent);
	}

	/// <summary>
	/// The addresses of the I/O channels below a PLC: when a device in its tree is added, removed or changed, each connector
	/// with channels of the tree's devices gets its channels' addresses from the address assignment strategy, the active
	/// profile's plug-in (three-level or flat as the connectors' custom items say); they are stored with the channels.
	/// </summary>
	internal static class IoAddresses
	{
		internal static void Update(int nProjectHandle, Guid deviceGuid)
		{
			IObjectManager objectMgr = Core.SystemInstances.ObjectMgr;
			IMetaObject top = null;
			for (IMetaObject mo = objectMgr.GetObjectToRead(nProjectHandle, deviceGuid); mo?.Object is DeviceObject; mo = objectMgr.GetObjectToRead(nProjectHandle, mo.ParentObjectGuid))
				top = mo;
			Guid strategy = top == null ? Guid.Empty : ComponentManager.Singleton.GetActiveTypes(typeof(IAddressAssignmentStrategy)).FirstOrDefault();
			if (strategy == Guid.Empty) return;
			IAddressAssignmentStrategy assignment = (IAddressAssignmentStrategy)ComponentManager.Singleton.CreateInstance(strategy);
			foreach (Connector connector in Tree(top).SelectMany(d => d.Connectors.Cast<Connector>()))
				if (Channels(connector).Any()) assignment.UpdateAddresses(connector);
		}

		/// <summary>The connector's channels: its parameters of a channel type.</summary>
		internal static IEnumerable<IParameter> Channels(IConnector connector) { return connector.HostParameterSet.Cast<IParameter>().Where(p => p.ChannelType != ChannelType.None); }

		/// <summary>The device and the devices below it.</summary>
		private static IEnumerable<DeviceObject> Tree(IMetaObject device)
		{
			return new[] { (DeviceObject)device.Object }.Concat(device.SubObjectGuids.Select(g => Core.SystemInstances.ObjectMgr.GetObjectToRead(device.ProjectHandle, g))
				.Where(m => m.Object is DeviceObject).SelectMany(Tree));
		}
	}

	/// <summary>A node of the module tree (a device, or a connector of it): it stays on that node while the iterator moves on.</summary>
	internal class IoModuleReference : IIoModuleReference, IIoModuleEditorHelper
	{
		private readonly DeviceObject _device;
		private readonly Connector _connector;

		internal IoModuleReference(DeviceObject device, Connector connector) { _device = device; _connector = connector; }

		public bool IsConnector => _connector != null;
		public Guid ObjectGuid => _device.MetaObject.ObjectGuid;
		public IIoModuleEditorHelper CreateEditorHelper() { return this; }
		public IConnector GetConnector(bool bToModify) { return _connector; }
		public void Dispose() { }
	}

	/// <summary>
	/// The module tree from a device: the device (not a connector), below it its parent connectors,
	/// below each of them the devices plugged to it (each as its child connector, of the same
	/// interface), below those their parent connectors, and so on.
	/// </summary>
	internal class DeviceModuleIterator : IIoModuleIterator
	{
		private readonly Stack<List<KeyValuePair<DeviceObject, Connector>>> _levels = new Stack<List<KeyValuePair<DeviceObject, Connector>>>();
		private readonly Stack<int> _positions = new Stack<int>();

		internal DeviceModuleIterator(DeviceObject device) { _levels.Push(new List<KeyValuePair<DeviceObject, Connector>> { new KeyValuePair<DeviceObject, Connector>(device, null) }); _positions.Push(0); }

		private KeyValuePair<DeviceObject, Connector> Node => _levels.Peek()[_positions.Peek()];
		public IIoModuleReference Current => new IoModuleReference(Node.Key, Node.Value);

		private List<KeyValuePair<DeviceObject, Connector>> Children()
		{
			DeviceObject device = Node.Key;
			if (Node.Value == null || Node.Value.ConnectorRole == ConnectorRole.Child)
				return device.ParentConnectors.Select(c => new KeyValuePair<DeviceObject, Connector>(device, c)).ToList();
			IMetaObject meta = device.MetaObject;
			return (Core.SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, meta.ObjectGuid)?.SubObjectGuids ?? new Guid[0])
				.Select(g => Core.SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, g).Object as DeviceObject)
				.Where(d => d != null && d.ChildConnector != null && d.ChildConnector.Interface == Node.Value.Interface)
				.Select(d => new KeyValuePair<DeviceObject, Connector>(d, d.ChildConnector)).ToList();
		}

		public bool MoveToFirstChild()
		{
			List<KeyValuePair<DeviceObject, Connector>> children = Children();
			if (children.Count == 0) return false;
			_levels.Push(children);
			_positions.Push(0);
			return true;
		}

		public bool MoveToNextSibling()
		{
			if (_positions.Peek() + 1 >= _levels.Peek().Count) return false;
			_positions.Push(_positions.Pop() + 1);
			return true;
		}

		public bool MoveToPrevSibling()
		{
			if (_positions.Peek() == 0) return false;
			_positions.Push(_positions.Pop() - 1);
			return true;
		}

		public bool MoveToParent()
		{
			if (_levels.Count == 1) return false;
			_levels.Pop();
			_positions.Pop();
			return true;
		}
	}
}
