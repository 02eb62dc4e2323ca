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

	public enum ChannelType { None, Input, Output, Default }

	public interface IDeviceIdentification
	{
		string Id { get; }
	}

	/// <summary>A file of the device repository that belongs to a device description.</summary>
	public interface IRepositoryFileReference
	{
		Stream OpenFileStream();
	}

	public interface IDeviceInfo
	{
		/// <summary>The additional files by their key; the indexer throws for a missing key.</summary>
		IDictionary<string, IRepositoryFileReference> AdditionalFiles { get; }
	}

	public interface IDataElement
	{
		string Value { get; set; }
		string BaseType { get; }
		IDataElementCollection SubElements { get; }
	}

	public interface IDataElementCollection : IEnumerable
	{
		int Count { get; }
		IDataElement this[int nIndex] { get; }
	}

	public interface IParameter : IDataElement
	{
		long Id { get; }
		string Name { get; }
	}

	public interface IParameter6 : IParameter
	{
	}

	public interface IParameterSet : IEnumerable
	{
		int Count { get; }
		bool Contains(long lParameterId);
		IParameter GetParameter(long lParameterId);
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
	}

	public interface ICustomItemList2 : ICustomItemList
	{
	}

	public interface IConnector
	{
		int ModuleType { get; }
		IParameterSet HostParameterSet { get; }
		ICustomItemList CustomItems { get; }
	}

	public interface IConnector5 : IConnector
	{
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
	}

	public interface IDeviceObject2 : IDeviceObject
	{
	}

	public interface IDeviceObject3 : IDeviceObject2
	{
	}

	public class RepositoryFileReference : IRepositoryFileReference
	{
		[DefaultSerialization("Path")] private string _stPath;
		private RepositoryFileReference() { }
		public RepositoryFileReference(string stPath) { _stPath = stPath; }
		public Stream OpenFileStream() { return new FileStream(_stPath, FileMode.Open, FileAccess.Read); }
	}

	public class DataElement : IDataElement, IDataElementCollection
	{
		[DefaultSerialization("Value")] private string _stValue = string.Empty;
		[DefaultSerialization("BaseType")] private string _stBaseType;
		[DefaultSerialization("SubElements")] private List<DataElement> _subElements = new List<DataElement>();

		protected DataElement() { }
		public DataElement(string stBaseType, params DataElement[] subElements) { _stBaseType = stBaseType; _subElements.AddRange(subElements); }

		public string Value { get { return _stValue; } set { _stValue = value; } }
		public string BaseType => _stBaseType;
		public IDataElementCollection SubElements => this;
		int IDataElementCollection.Count => _subElements.Count;
		IDataElement IDataElementCollection.this[int nIndex] => _subElements[nIndex];
		IEnumerator IEnumerable.GetEnumerator() { return _subElements.GetEnumerator(); }
	}

	public class Parameter : DataElement, IParameter6
	{
		[DefaultSerialization("Id")] private long _lId;
		[DefaultSerialization("Name")] private string _stName;

		private Parameter() { }
		public Parameter(long lId, string stName, string stBaseType, params DataElement[] subElements) : base(stBaseType, subElements) { _lId = lId; _stName = stName; }

		public long Id => _lId;
		public string Name => _stName;
	}

	public class ParameterSet : IParameterSet
	{
		[DefaultSerialization("Parameters")] private List<Parameter> _parameters = new List<Parameter>();

		internal List<Parameter> Parameters => _parameters;

		public int Count => _parameters.Count;
		public bool Contains(long lParameterId) { return GetParameter(lParameterId) != null; }
		public IParameter GetParameter(long lParameterId) { return _parameters.FirstOrDefault(p => p.Id == lParameterId); }

		public IParameter AddParameter(long lParameterId, string stName, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string stType)
		{
			Parameter parameter = new Parameter(lParameterId, stName, stType);
			_parameters.Add(parameter);
			return parameter;
		}

		public IEnumerator GetEnumerator() { return _parameters.GetEnumerator(); }
	}

	public class CustomItem : ICustomItem
	{
		[DefaultSerialization("Name")] private string _stName;
		[DefaultSerialization("Data")] private string _stData;
		private CustomItem() { }
		public CustomItem(string stName, string stData) { _stName = stName; _stData = stData; }
		public string Name => _stName;
		public string Data => _stData;
	}

	public class Connector : IConnector5, ICustomItemList2
	{
		[DefaultSerialization("ModuleType")] private int _nModuleType;
		[DefaultSerialization("HostParameterSet")] private ParameterSet _hostParameterSet = new ParameterSet();
		[DefaultSerialization("CustomItems")] private List<CustomItem> _customItems = new List<CustomItem>();

		private Connector() { }
		public Connector(int nModuleType, Parameter[] hostParameters, params CustomItem[] customItems)
		{
			_nModuleType = nModuleType;
			_hostParameterSet.Parameters.AddRange(hostParameters);
			_customItems.AddRange(customItems);
		}

		public int ModuleType => _nModuleType;
		public IParameterSet HostParameterSet => _hostParameterSet;
		public ICustomItemList CustomItems => this;
		int ICustomItemList.Count => _customItems.Count;
		IEnumerator IEnumerable.GetEnumerator() { return _customItems.GetEnumerator(); }
	}

	/// <summary>A device: its identification, its additional files and its connectors.</summary>
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E006}")]
	public class DeviceObject : GenericObject, IDeviceObject3, IDeviceIdentification, IDeviceInfo, IConnectorCollection
	{
		[DefaultSerialization("Id")] private string _stId;
		[DefaultSerialization("AdditionalFiles")] private Dictionary<string, IRepositoryFileReference> _additionalFiles = new Dictionary<string, IRepositoryFileReference>();
		[DefaultSerialization("Connectors")] private List<Connector> _connectors = new List<Connector>();

		private DeviceObject() { }
		public DeviceObject(string stId, params Connector[] connectors) { _stId = stId; _connectors.AddRange(connectors); }

		public IDeviceIdentification DeviceIdentification => this;
		public string Id => _stId;
		public IDeviceInfo DeviceInfo => this;
		public IDictionary<string, IRepositoryFileReference> AdditionalFiles => _additionalFiles;
		public IConnectorCollection Connectors => this;
		int IConnectorCollection.Count => _connectors.Count;
		IConnector IConnectorCollection.this[int nIndex] => _connectors[nIndex];
		IEnumerator IEnumerable.GetEnumerator() { return _connectors.GetEnumerator(); }
	}
}
