// Stand-in for the host platform: the device-description builder. It writes the plain device
// description of the stand-in's repository (stubs/Devices/*.devdesc.xml): identification,
// connectors (module type, role, interface) and parameters (id, name, type, default, elements).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.DeviceObject.DeviceDescriptionBuilder
{
	public interface IBuilderStringRef { }
	public interface IBuilderFileRef { }
	public interface IBuilderDeviceIdentification { }
	public interface IBuilderSlotAdapter { }

	public interface IBuilderDeviceInfo
	{
		void AddFileRef(string stKey, IBuilderFileRef fileRef);
	}

	public interface IBuilderComponent
	{
		void SetDescription(IBuilderStringRef description);
	}

	public interface IBuilderStructType
	{
		IBuilderComponent AddComponent(string stIdentifier, string stType, object defaultValue, IBuilderStringRef visibleName);
	}

	public interface IBuilderValueType
	{
		void SetDefaultValue(string stValue);
		void AddElementValue(string stElement, string stValue);
	}

	public interface IBuilderParameter
	{
		void SetDescription(IBuilderStringRef description);
		void SetAttributeOfflineAccess(AccessRight access);
		void SetAttributeOnlineAccess(AccessRight access);
		void SetAttributeDownload(bool bDownload);
		void SetAttributeFunctional(bool bFunctional);
		void SetAttributeChannel(ChannelType channel);
		void AddCustomType(string stCustomType);
	}

	public interface IBuilderAddParameter
	{
		IBuilderParameter AddParameter(int nId, string stType, IBuilderStringRef name, IBuilderValueType value);
	}

	public interface IBuilderParameterSection : IBuilderAddParameter
	{
		IBuilderParameterSection AddParameterSection(IBuilderStringRef name);
	}

	public interface IBuilderConnector2 : IBuilderAddParameter
	{
		void SetConnectorRole(ConnectorRole role);
		void SetExplicit(bool bExplicit);
		void SetHostPath(int nHostPath);
		void SetConnectorId(int nConnectorId);
		void SetInterfaceName(IBuilderStringRef name);
		IBuilderParameterSection AddParameterSection(IBuilderStringRef name);
	}

	public interface IBuilderConnector4 : IBuilderConnector2
	{
		void AddShowEditor(string stEditor);
	}

	public interface IBuilderAddConnector
	{
		object AddConnector(int nModuleType, string stInterface, IBuilderSlotAdapter adapter);
	}

	public interface IBuilderDevice2
	{
		IBuilderSlotAdapter CreateSlotAdapter(int nCount, bool bFixed);
	}

	public interface IBuilder
	{
		IBuilderFileRef AddFileRef(string stLanguage, string stNamespace, string stIdentifier, string stPath);
		IBuilderValueType CreateValueType(string stType);
	}

	public interface IBuilder3 : IBuilder
	{
		void SetStringsNamespace(string stNamespace);
		void SetTypesNamespace(string stNamespace);
		void SetFilesNamespace(string stNamespace);
		IBuilderStringRef AddStringRef(string stLanguage, string stIdentifier, string stText);
		IBuilderStructType AddStructType(string stName);
		IBuilderDeviceIdentification CreateDeviceIdentification(int nType, string stId, string stVersion);
		IBuilderDeviceInfo CreateDeviceInfo(IBuilderStringRef name, IBuilderStringRef description, IBuilderStringRef vendor, string stOrderNumber, IBuilderFileRef image, IBuilderFileRef icon, IBuilderStringRef instanceName);
		IBuilderDevice2 CreateDevice2(bool bHide, IBuilderDeviceIdentification identification, IBuilderDeviceInfo info);
		void BuildDeviceDescription(Stream stream);
	}

	/// <summary>Each builder object is the XML element it writes.</summary>
	internal class Node : IBuilderStringRef, IBuilderFileRef, IBuilderDeviceIdentification, IBuilderSlotAdapter, IBuilderDeviceInfo, IBuilderComponent,
		IBuilderStructType, IBuilderValueType, IBuilderParameter, IBuilderParameterSection, IBuilderConnector4, IBuilderAddConnector, IBuilderDevice2
	{
		internal readonly XElement Element;
		private readonly Builder _builder;
		internal Node(Builder builder, XElement element) { _builder = builder; Element = element; }
		private void Set(string stAttribute, object value) { Element.SetAttributeValue(stAttribute, value); }

		public void AddFileRef(string stKey, IBuilderFileRef fileRef) { Element.Add(new XElement("File", new XAttribute("Key", stKey), ((Node)fileRef).Element.Attribute("Path"))); }
		public void SetDescription(IBuilderStringRef description) { Set("Description", ((Node)description).Element.Value); }

		public IBuilderComponent AddComponent(string stIdentifier, string stType, object defaultValue, IBuilderStringRef visibleName)
		{
			Node component = new Node(_builder, new XElement("Element", new XAttribute("Name", stIdentifier), new XAttribute("Type", stType)));
			Element.Add(component.Element);
			return component;
		}

		public void SetDefaultValue(string stValue) { Set("Default", stValue); }

		/// <summary>A value of a structured type: one element per component, the given value or empty.</summary>
		public void AddElementValue(string stElement, string stValue)
		{
			if (!Element.Elements("Element").Any()) Element.Add(_builder.ComponentsOf((string)Element.Attribute("Type")));
			Element.Elements("Element").FirstOrDefault(e => (string)e.Attribute("Name") == stElement)?.SetAttributeValue("Default", stValue);
		}

		public void SetAttributeOfflineAccess(AccessRight access) { Set("OfflineAccess", access); }
		public void SetAttributeOnlineAccess(AccessRight access) { Set("OnlineAccess", access); }
		public void SetAttributeDownload(bool bDownload) { Set("Download", bDownload); }
		public void SetAttributeFunctional(bool bFunctional) { Set("Functional", bFunctional); }
		public void SetAttributeChannel(ChannelType channel) { Set("Channel", channel); }
		public void AddCustomType(string stCustomType) { }

		public IBuilderParameter AddParameter(int nId, string stType, IBuilderStringRef name, IBuilderValueType value)
		{
			XElement valueElement = ((Node)value).Element;
			Node parameter = new Node(_builder, new XElement("Parameter", new XAttribute("Id", nId), new XAttribute("Name", ((Node)name).Element.Value), new XAttribute("Type", stType),
				valueElement.Attribute("Default"), valueElement.Elements()));
			Connector.Add(parameter.Element);
			return parameter;
		}

		/// <summary>Sections only group parameters: they all land in the connector.</summary>
		private XElement Connector => Element.AncestorsAndSelf("Connector").First();

		public IBuilderParameterSection AddParameterSection(IBuilderStringRef name)
		{
			XElement section = new XElement("Section", new XAttribute("Name", ((Node)name).Element.Value));
			Element.Add(section);
			return new Node(_builder, section);
		}

		public void SetConnectorRole(ConnectorRole role) { Set("Role", role); }
		public void SetExplicit(bool bExplicit) { }
		public void SetHostPath(int nHostPath) { }
		public void SetConnectorId(int nConnectorId) { Set("Id", nConnectorId); }
		public void SetInterfaceName(IBuilderStringRef name) { }
		public void AddShowEditor(string stEditor) { }

		public object AddConnector(int nModuleType, string stInterface, IBuilderSlotAdapter adapter)
		{
			Node connector = new Node(_builder, new XElement("Connector", new XAttribute("ModuleType", nModuleType), new XAttribute("Interface", stInterface)));
			Element.Add(connector.Element);
			return connector;
		}

		public IBuilderSlotAdapter CreateSlotAdapter(int nCount, bool bFixed) { return this; }
	}

	[TypeGuid("{7BAC9D1C-3D8C-4ce4-B614-108CF39EEEF3}")]
	public class Builder : IBuilder3
	{
		private readonly XElement _device = new XElement("Device");
		private readonly Dictionary<string, XElement> _structTypes = new Dictionary<string, XElement>();
		private string _stTypesNamespace = string.Empty;

		internal IEnumerable<XElement> ComponentsOf(string stType)
		{
			XElement type;
			return _structTypes.TryGetValue(stType.Substring(stType.IndexOf(':') + 1), out type) ? type.Elements().Select(e => new XElement(e)) : Enumerable.Empty<XElement>();
		}

		public void SetStringsNamespace(string stNamespace) { }
		public void SetTypesNamespace(string stNamespace) { _stTypesNamespace = stNamespace; }
		public void SetFilesNamespace(string stNamespace) { }
		public IBuilderStringRef AddStringRef(string stLanguage, string stIdentifier, string stText) { return new Node(this, new XElement("String", stText)); }
		public IBuilderFileRef AddFileRef(string stLanguage, string stNamespace, string stIdentifier, string stPath) { return new Node(this, new XElement("File", new XAttribute("Path", stPath))); }
		public IBuilderValueType CreateValueType(string stType) { return new Node(this, new XElement("Value", new XAttribute("Type", stType))); }

		public IBuilderStructType AddStructType(string stName)
		{
			XElement type = new XElement("Struct");
			_structTypes[stName] = type;
			return new Node(this, type);
		}

		public IBuilderDeviceIdentification CreateDeviceIdentification(int nType, string stId, string stVersion)
		{
			_device.SetAttributeValue("Type", nType);
			_device.SetAttributeValue("Id", stId);
			_device.SetAttributeValue("Version", stVersion);
			return new Node(this, _device);
		}

		public IBuilderDeviceInfo CreateDeviceInfo(IBuilderStringRef name, IBuilderStringRef description, IBuilderStringRef vendor, string stOrderNumber, IBuilderFileRef image, IBuilderFileRef icon, IBuilderStringRef instanceName)
		{
			_device.SetAttributeValue("Name", ((Node)name).Element.Value);
			_device.SetAttributeValue("Vendor", ((Node)vendor).Element.Value);
			return new Node(this, _device);
		}

		public IBuilderDevice2 CreateDevice2(bool bHide, IBuilderDeviceIdentification identification, IBuilderDeviceInfo info) { return new Node(this, _device); }

		/// <summary>The local struct types go into the description, so that parameters of them can be added later.</summary>
		public void BuildDeviceDescription(Stream stream)
		{
			_device.Add(_structTypes.Select(t => new XElement("Type", new XAttribute("Name", t.Key), t.Value.Elements())));
			_device.Save(stream);
		}
	}
}
