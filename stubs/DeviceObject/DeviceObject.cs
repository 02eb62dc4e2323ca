// Stand-in for the host platform: the device object model (devices, connectors, parameter sets,
// parameters and their sub-elements, custom items, additional device files).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.DeviceObject
{
	public enum AccessRight { None, Read, Write, ReadWrite, Default }

	public enum ChannelType { None, Input, Output, Default, InputOutput }

	public enum ConnectorRole { Parent, Child }

	/// <summary>Thrown when an object of the module tree is no longer in the project.</summary>
	public class InvalidObjectGuidException : Exception
	{
	}

	public interface IDeviceIdentification
	{
		string Id { get; }
		int Type { get; }
	}

	/// <summary>A file of the device repository that belongs to a device description.</summary>
	public partial interface IRepositoryFileReference
	{
		Stream OpenFileStream();
	}

	public partial interface IDeviceInfo
	{
		/// <summary>The additional files by their key; the indexer throws for a missing key.</summary>
		IDictionary<string, IRepositoryFileReference> AdditionalFiles { get; }
		int[] Categories { get; }
	}

	public partial interface IDataElement
	{
		string Value { get; set; }
		string DefaultValue { get; }
		string Description { get; }
		string BaseType { get; }
		IDataElementCollection SubElements { get; }
		string VisibleName { get; }
		bool IsEnumeration { get; }
		IEnumerationValue EnumerationValue { get; set; }
		long GetBitSize();
	}

	public interface IEnumerationValue
	{
		string VisibleName { get; }
	}

	public interface IEnumerationDataElement : IDataElement
	{
		IEnumerationValue[] EnumerationValues { get; }
	}

	public partial interface IDataElementCollection : IEnumerable
	{
		int Count { get; }
		IDataElement this[int nIndex] { get; }
		bool Contains(string stIdentifier);
	}

	public partial interface IParameter : IDataElement
	{
		long Id { get; }
		string Name { get; }
		/// <summary>The size of the value in bits, from its type: BYTE 8, WORD 16, ARRAY[0..3] OF BYTE 32.</summary>
		new long GetBitSize();
		bool Download { get; }
		string GetTypeString();
	}

	public partial interface IParameter6 : IParameter5
	{
	}

	public partial interface IParameterSet : IEnumerable
	{
		int Count { get; }
		bool Contains(long lParameterId);
		IParameter GetParameter(long lParameterId);
		IParameter this[int nIndex] { get; }
		IParameter AddParameter(long lParameterId, string stName, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string stType);
	}


	public interface ICustomItem
	{
		string Name { get; }
		string Data { get; }
	}

	public interface ICustomItemList : IEnumerable
	{
		int Count { get; }
		ICustomItem this[int nIndex] { get; }
	}

	public partial interface ICustomItemList2 : ICustomItemList
	{
		/// <summary>The indices of the items with that name.</summary>
		int[] FindCustomItems(string stName);
		void RemoveAt(int nIndex);
		/// <summary>Inserts an item at the index; its name is the name of the data's XML element.</summary>
		void Add(string stData, int nIndex);
	}

	public partial interface IConnector
	{
		int ConnectorId { get; }
		ConnectorRole ConnectorRole { get; }
		int ModuleType { get; }
		IParameterSet HostParameterSet { get; }
		ICustomItemList CustomItems { get; }
		IAdapter[] Adapters { get; }
		IDeviceObject GetDeviceObject();
	}

	/// <summary>A slot of a parent connector: the guids of the devices plugged into it.</summary>
	public interface IAdapter
	{
		Guid[] Modules { get; }
	}

	public interface IConnector3 : IConnector
	{
		IDeviceObject GetHost();
	}

	public partial interface IConnector5 : IConnector3
	{
	}

	public interface IConnector8 : IConnector5
	{
		IDeviceObject GetDeviceObject();
		/// <summary>Walks the module tree from this connector: its device, the devices below it, and so on.</summary>
		IIoModuleIterator CreateModuleIterator();
	}

	public interface IIoModuleEditorHelper : IDisposable
	{
		IConnector GetConnector(bool bToModify);
	}

	public partial interface IIoModuleReference
	{
		bool IsConnector { get; }
		IIoModuleEditorHelper CreateEditorHelper();
	}

	public partial interface IIoModuleIterator
	{
		IIoModuleReference Current { get; }
		bool MoveToFirstChild();
		bool MoveToNextSibling();
		bool MoveToParent();
	}

	public interface IConnectorCollection : IEnumerable
	{
		int Count { get; }
		IConnector this[int nIndex] { get; }
	}

	public interface IDeviceObject : IObject
	{
		IDeviceIdentification DeviceIdentification { get; }
		IDeviceInfo DeviceInfo { get; }
		IConnectorCollection Connectors { get; }
		ICustomItemList CustomItems { get; }
		bool AllowsDirectCommunication { get; }
		bool Disable { get; }
		bool Exclude { get; }
	}

	public partial interface IDeviceObject2 : IDeviceObject
	{
		IDriverInfo DriverInfo { get; }
	}

	public partial interface IDeviceObject3 : IDeviceObject2
	{
	}

	public partial class RepositoryFileReference : IRepositoryFileReference
	{
		[DefaultSerialization("Path")] private string _stPath;
		private RepositoryFileReference() { }
		public RepositoryFileReference(string stPath) { _stPath = stPath; }
		public Stream OpenFileStream() { return new FileStream(_stPath, FileMode.Open, FileAccess.Read); }
	}

	public partial class DataElement : IDataElement, IDataElementCollection
	{
		[DefaultSerialization("Value")] private string _stValue = string.Empty;
		[DefaultSerialization("BaseType")] private string _stBaseType;
		[DefaultSerialization("SubElements")] private List<DataElement> _subElements = new List<DataElement>();
		[DefaultSerialization("DefaultValue")] private string _stDefaultValue = string.Empty;
		[DefaultSerialization("Description")] private string _stDescription = string.Empty;

		/// <summary>Raised when the value of any element is set; the device editor reloads its pages.</summary>
		internal static event EventHandler ValueChanged;

		protected DataElement() { }
		public DataElement(string stBaseType, params DataElement[] subElements) { _stBaseType = stBaseType; _subElements.AddRange(subElements); }

		public string Value
		{
			get { return _stValue; }
			set
			{
				bool bChanged = _stValue != value;
				_stValue = value;
				if (bChanged) ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		public string DefaultValue { get { return _stDefaultValue; } internal set { _stDefaultValue = value; } }
		public string Description { get { return _stDescription; } internal set { _stDescription = value; } }
		/// <summary>A structured element given no type (its components below it) has no base type: asking for it throws.</summary>
		public string BaseType => _stBaseType ?? throw new InvalidOperationException(VisibleName + " is structured: it has no base type.");
		public IDataElementCollection SubElements => this;
		int IDataElementCollection.Count => _subElements.Count;
		IDataElement IDataElementCollection.this[int nIndex] => _subElements[nIndex];
		IEnumerator IEnumerable.GetEnumerator() { return _subElements.GetEnumerator(); }
		public virtual string VisibleName => Identifier;
		/// <summary>
		/// IsEnumeration is fixed false here. On the platform's data elements it is true for an
		/// element of an enumeration type.
		/// </summary>
		public bool IsEnumeration => false;
		public IEnumerationValue EnumerationValue { get; set; }
		/// <summary>A struct from its members, any other type from its name.</summary>
		public long GetBitSize() { return _subElements.Count > 0 ? _subElements.Sum(e => e.GetBitSize()) : Parameter.BitSize(_stBaseType); }
		bool IDataElementCollection.Contains(string stIdentifier) { return _subElements.Any(e => e.Identifier == stIdentifier); }
		/// <summary>New elements like the sub-elements, with their defaults as values.</summary>
		internal DataElement[] Copy() { return _subElements.Select(e => new DataElement(e._stBaseType, e.Copy()) { Identifier = e.Identifier, DefaultValue = e.DefaultValue, Value = e.DefaultValue, Description = e.Description }).ToArray(); }
	}

	public partial class Parameter : DataElement, IParameter6
	{
		[DefaultSerialization("Id")] private long _lId;
		[DefaultSerialization("Name")] private string _stName;

		private Parameter() { }
		public Parameter(long lId, string stName, string stBaseType, params DataElement[] subElements) : base(stBaseType, subElements) { _lId = lId; _stName = stName; }

		public long Id => _lId;
		public string Name => _stName;

		public override string VisibleName => _stName;
		public bool Download => _bDownload;
		public string GetTypeString() { return BaseType; }

		internal static long BitSize(string stType)
		{
			System.Text.RegularExpressions.Match array = System.Text.RegularExpressions.Regex.Match(stType, @"^ARRAY\s*\[\s*(-?\d+)\s*\.\.\s*(-?\d+)\s*\]\s*OF\s+(.+)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			if (array.Success) return (long.Parse(array.Groups[2].Value) - long.Parse(array.Groups[1].Value) + 1) * BitSize(array.Groups[3].Value);
			string stName = stType.Substring(stType.IndexOf(':') + 1).Trim().ToUpperInvariant();
			System.Text.RegularExpressions.Match text = System.Text.RegularExpressions.Regex.Match(stName, @"^STRING\s*[\(\[]\s*(\d+)\s*[\)\]]$");
			if (text.Success) return (long.Parse(text.Groups[1].Value) + 1) * 8;
			switch (stName)
			{
				case "BIT": return 1;
				case "BOOL": case "BYTE": case "SINT": case "USINT": return 8;
				case "WORD": case "INT": case "UINT": return 16;
				case "DWORD": case "DINT": case "UDINT": case "REAL": return 32;
				case "STRING": return 81 * 8;
				// Any type not listed above counts 64 bits in this stub. That includes TIME, DATE
				// and WSTRING, which CODESYS stores in 32, 32 and (length + 1) × 16 bits.
				default: return 64;
			}
		}
	}

	public partial class ParameterSet : IParameterSet2
	{
		[DefaultSerialization("Parameters")] private List<Parameter> _parameters = new List<Parameter>();

		[DefaultSerialization("Types")] private List<DataElement> _types = new List<DataElement>();

		internal List<Parameter> Parameters => _parameters;
		/// <summary>The local struct types of the device description: an element each, its components below it.</summary>
		internal List<DataElement> Types => _types;

		public int Count => _parameters.Count;
		public bool Contains(long lParameterId) { return GetParameter(lParameterId) != null; }
		public IParameter GetParameter(long lParameterId) { return _parameters.FirstOrDefault(p => p.Id == lParameterId); }
		public IParameter this[int nIndex] => _parameters[nIndex];

		public IParameter AddParameter(long lParameterId, string stName, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string stType)
		{
			DataElement type = _types.FirstOrDefault(t => t.Identifier == stType.Substring(stType.IndexOf(':') + 1));
			Parameter parameter = new Parameter(lParameterId, stName, stType, type == null ? new DataElement[0] : type.Copy()) { OfflineAccess = offlineAccess };
			_parameters.Add(parameter);
			return parameter;
		}

		public IEnumerator GetEnumerator() { return _parameters.GetEnumerator(); }
		internal void Add(Parameter parameter) { _parameters.Add(parameter); }
	}

	public class CustomItem : ICustomItem
	{
		[DefaultSerialization("Name")] private string _stName;
		[DefaultSerialization("Data")] private string _stData;
		private CustomItem() { }
		public CustomItem(string stName, string stData) { _stName = stName; _stData = stData; }
		public string Name => _stName;
		public string Data => _stData;
		internal static CustomItem FromData(string stData) { return new CustomItem(System.Xml.Linq.XElement.Parse(stData).Name.LocalName, stData); }
		internal static int[] Find(List<CustomItem> items, string stName) { return Enumerable.Range(0, items.Count).Where(i => items[i].Name == stName).ToArray(); }
	}

	public partial class CustomItemList : ICustomItemList2
	{
		[DefaultSerialization("Items")] private List<CustomItem> _items = new List<CustomItem>();
		public int Count => _items.Count;
		public ICustomItem this[int nIndex] => _items[nIndex];
		public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
		public int[] FindCustomItems(string stName) { return CustomItem.Find(_items, stName); }
		public void RemoveAt(int nIndex) { _items.RemoveAt(nIndex); }
		public void Add(string stData, int nIndex) { _items.Insert(nIndex, CustomItem.FromData(stData)); }
	}

	public partial class Connector : IConnector8, ICustomItemList2
	{
		[DefaultSerialization("ConnectorId")] private int _nConnectorId;
		[DefaultSerialization("ConnectorRole")] private ConnectorRole _role;
		[DefaultSerialization("ModuleType")] private int _nModuleType;
		[DefaultSerialization("HostParameterSet")] private ParameterSet _hostParameterSet = new ParameterSet();
		[DefaultSerialization("CustomItems")] private List<CustomItem> _customItems = new List<CustomItem>();

		private Connector() { }
		public Connector(int nModuleType, params CustomItem[] customItems) { _nModuleType = nModuleType; _customItems.AddRange(customItems); }
		public Connector(int nConnectorId, ConnectorRole role, int nModuleType) : this(nModuleType) { _nConnectorId = nConnectorId; _role = role; }
		public Connector(int nModuleType, Parameter[] hostParameters, params CustomItem[] customItems)
		{
			_nModuleType = nModuleType;
			_hostParameterSet.Parameters.AddRange(hostParameters);
			_customItems.AddRange(customItems);
		}

		/// <summary>The device holding the connector, set when the device hands out its connectors.</summary>
		internal DeviceObject Owner { get; set; }

		public int ConnectorId => _nConnectorId;
		public ConnectorRole ConnectorRole => _role;
		public int ModuleType => _nModuleType;
		public IParameterSet HostParameterSet => _hostParameterSet;
		public ICustomItemList CustomItems => this;
		int ICustomItemList.Count => _customItems.Count;
		ICustomItem ICustomItemList.this[int nIndex] => _customItems[nIndex];
		IEnumerator IEnumerable.GetEnumerator() { return _customItems.GetEnumerator(); }
		int[] ICustomItemList2.FindCustomItems(string stName) { return CustomItem.Find(_customItems, stName); }
		void ICustomItemList2.RemoveAt(int nIndex) { _customItems.RemoveAt(nIndex); }
		void ICustomItemList2.Add(string stData, int nIndex) { _customItems.Insert(nIndex, CustomItem.FromData(stData)); }
		public IDeviceObject GetDeviceObject() { return Owner; }

		/// <summary>A parent connector has one slot holding the devices below its device.</summary>
		public IAdapter[] Adapters => _role == ConnectorRole.Child || Owner?.MetaObject == null ? new IAdapter[0] : new IAdapter[] { new Adapter(Owner.MetaObject.SubObjectGuids.Where(g => Core.SystemInstances.ObjectMgr.GetObjectToRead(Owner.MetaObject.ProjectHandle, g).Object is IDeviceObject).ToArray()) };

		/// <summary>The device hosting the connector's device tree: the topmost device above it (the PLC), the device itself at the top.</summary>
		public IDeviceObject GetHost()
		{
			IMetaObject meta = Owner?.MetaObject;
			IDeviceObject host = meta == null ? null : Owner;
			while (meta != null && meta.ParentObjectGuid != Guid.Empty)
			{
				meta = Core.SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, meta.ParentObjectGuid);
				host = meta?.Object as IDeviceObject ?? host;
			}
			return host;
		}

		public IIoModuleIterator CreateModuleIterator() { return new IoModuleIterator(this); }
	}

	internal class Adapter : IAdapter
	{
		internal Adapter(Guid[] modules) { Modules = modules; }
		public Guid[] Modules { get; }
	}

	/// <summary>The module tree: a connector's device, then the devices below it in the project, each by its first child connector.</summary>
	internal partial class IoModuleIterator : IIoModuleIterator
	{
		private readonly Stack<List<Connector>> _levels = new Stack<List<Connector>>();
		private readonly Stack<int> _positions = new Stack<int>();

		internal IoModuleIterator(Connector start) { _levels.Push(new List<Connector> { start }); _positions.Push(0); }

		private Connector Node => _levels.Peek()[_positions.Peek()];
		public IIoModuleReference Current => new IoModuleReference(Node.Owner, Node);

		public bool MoveToFirstChild()
		{
			IMetaObject meta = Node.Owner?.MetaObject;
			if (meta == null || !Core.SystemInstances.ObjectMgr.ExistsObject(meta.ProjectHandle, meta.ObjectGuid)) throw new InvalidObjectGuidException();
			List<Connector> children = Core.SystemInstances.ObjectMgr.GetAllObjects(meta.ProjectHandle)
				.Select(g => Core.SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, g))
				.Where(m => m.ParentObjectGuid == meta.ObjectGuid && m.Object is DeviceObject)
				.Select(m => ((DeviceObject)m.Object).ChildConnector).Where(c => c != null).ToList();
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

		public bool MoveToParent()
		{
			if (_levels.Count == 1) return false;
			_levels.Pop();
			_positions.Pop();
			return true;
		}
	}

	/// <summary>A device: its identification, its additional files and its connectors.</summary>
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E006}")]
	public partial class DeviceObject : GenericObject, IDeviceObject3, IDeviceIdentification, IDeviceInfo, IConnectorCollection, IIoProvider
	{
		public bool AllowsDirectCommunication => false;
		/// <summary>
		/// Disable and Exclude are fixed false here. The platform's device objects report whether
		/// the device was disabled or excluded from the build.
		/// </summary>
		public bool Disable => false;
		public bool Exclude => false;
		public IDriverInfo DriverInfo => null;
		public int TypeId => _nType;
		public IMetaObject GetMetaObject() { return MetaObject; }
		IIoProvider IIoProvider.Parent => ChildConnector?.Parent;
		IParameterSet IIoProvider.ParameterSet => ChildConnector?.HostParameterSet;
		string IIoProvider.GetUserBaseAddress(Core.LanguageModel.DirectVariableLocation location) { return string.Empty; }
		Core.LanguageModel.IDirectVariable IIoProvider.GetNextUnusedAddress(Core.LanguageModel.DirectVariableLocation location) { return null; }
		int IIoProvider.GetGranularity(Core.LanguageModel.DirectVariableLocation location) { return 1; }
		bool IIoProvider.IoProviderEquals(IIoProvider other) { return ReferenceEquals(this, other); }
		/// <summary>The devices below this one in the project.</summary>
		public IIoProvider[] Children => MetaObject.SubObjectGuids.Select(g => Core.SystemInstances.ObjectMgr.GetObjectToRead(MetaObject.ProjectHandle, g).Object).OfType<IIoProvider>().ToArray();

		[DefaultSerialization("Id")] private string _stId;
		[DefaultSerialization("AdditionalFiles")] private Dictionary<string, IRepositoryFileReference> _additionalFiles = new Dictionary<string, IRepositoryFileReference>();
		[DefaultSerialization("Connectors")] private List<Connector> _connectors = new List<Connector>();
		[DefaultSerialization("Type")] private int _nType;
		[DefaultSerialization("Categories")] private int[] _categories = new int[0];
		[DefaultSerialization("CustomItems")] private CustomItemList _customItems = new CustomItemList();

		private DeviceObject() { }
		public DeviceObject(string stId, params Connector[] connectors) { _stId = stId; _connectors.AddRange(connectors); }
		public DeviceObject(int nType, string stId, int[] categories, params Connector[] connectors) : this(stId, connectors) { _nType = nType; _categories = categories; }

		public IDeviceIdentification DeviceIdentification => this;
		public string Id => _stId;
		public int Type => _nType;
		public int[] Categories => _categories;
		public ICustomItemList CustomItems => _customItems;
		/// <summary>The connector by which the device hangs below its parent.</summary>
		internal Connector ChildConnector => Owned.FirstOrDefault(c => c.ConnectorRole == ConnectorRole.Child);
		private IEnumerable<Connector> Owned => _connectors.Select(c => { c.Owner = this; return c; });
		public IDeviceInfo DeviceInfo => this;
		public IDictionary<string, IRepositoryFileReference> AdditionalFiles => _additionalFiles;
		public IConnectorCollection Connectors => this;
		int IConnectorCollection.Count => _connectors.Count;
		IConnector IConnectorCollection.this[int nIndex] => Owned.ElementAt(nIndex);
		IEnumerator IEnumerable.GetEnumerator() { return Owned.GetEnumerator(); }
	}
}
