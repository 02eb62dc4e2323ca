// Stand-in for the host platform: the device repository, the plain device descriptions
// (*.devdesc.xml: identification, connectors, parameters) in the Devices folder beside the exe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.Host
{
	public static partial class DeviceRepository
	{
		/// <summary>The repository's folder beside the exe: the descriptions and the files they name.</summary>
		private static string Folder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices");

		private static IEnumerable<XElement> Descriptions =>
			Directory.GetFiles(Folder, "*.devdesc.xml").OrderBy(f => f).Select(f => XElement.Load(f));

		/// <summary>The devices of the repository: identification id and name.</summary>
		public static IEnumerable<KeyValuePair<string, string>> Devices =>
			Descriptions.Select(d => new KeyValuePair<string, string>((string)d.Attribute("Id"), (string)d.Attribute("Name")));

		/// <summary>"Add device": a device object made from the description, added below the parent; it is named after the description,
		/// with the first suffix "_1", "_2", ... that makes the name unique in the project.</summary>
		public static Guid AddDevice(int nProjectHandle, Guid parentGuid, string stId)
		{
			XElement description = Descriptions.First(d => (string)d.Attribute("Id") == stId);
			string stName = (string)description.Attribute("Name");
			for (int i = 1; SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stName).Length > 0; i++) stName = (string)description.Attribute("Name") + "_" + i;
			int[] categories = ((string)description.Attribute("Categories") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
			DeviceObject.DeviceObject device = new DeviceObject.DeviceObject((int)description.Attribute("Type"), stId, categories, description.Elements("Connector").Select(CreateConnector).ToArray());
			Describe(device, description);
			Guid deviceGuid = SystemInstances.ObjectMgr.AddObject(nProjectHandle, parentGuid, Guid.NewGuid(), device, stName);
			AddFunctionalChildren(nProjectHandle, deviceGuid, description);
			AddLibraries(nProjectHandle, deviceGuid, description);
			return deviceGuid;
		}

		/// <summary>"Import device description": each description the converter writes joins the repository.</summary>
		public static void Import(IDeviceDescriptionConverterFactory factory, string stPath)
		{
			IDeviceDescriptionConverter converter = factory.Create();
			using (Stream stream = File.OpenRead(stPath))
				converter.Import(stream, stPath);
			for (int i = 0; i < converter.DeviceDescriptionCount; i++)
			{
				MemoryStream description = new MemoryStream();
				converter.GetDeviceDescription(i, description);
				description.Position = 0;
				XElement device = XElement.Load(description);
				string stFile = string.Concat(((string)device.Attribute("Id") + "_" + (string)device.Attribute("Version")).Select(c => char.IsLetterOrDigit(c) ? c : '_'));
				device.Save(Path.Combine(Folder, stFile + ".devdesc.xml"));
				foreach (XElement file in device.Elements("File")) // a file the converter names beside the imported one
					File.Copy(Path.Combine(Path.GetDirectoryName(stPath), (string)file.Attribute("Path")), Path.Combine(Folder, (string)file.Attribute("Path")), true);
			}
		}

		private static Connector CreateConnector(XElement description)
		{
			ConnectorRole role = (ConnectorRole)Enum.Parse(typeof(ConnectorRole), (string)description.Attribute("Role"));
			Connector connector = new Connector((int)description.Attribute("Id"), role, (int)description.Attribute("ModuleType"));
			connector.Interface = (string)description.Attribute("Interface") ?? string.Empty;
			((ParameterSet)connector.HostParameterSet).Types.AddRange(description.Parent.Elements("Type").Select(t => new DataElement(null, Elements(t)) { Identifier = (string)t.Attribute("Name") }));
			foreach (XElement parameter in description.Elements("Parameter"))
				((ParameterSet)connector.HostParameterSet).Add(Init(new Parameter((long)parameter.Attribute("Id"), (string)parameter.Attribute("Name"), (string)parameter.Attribute("Type"), Elements(parameter)), parameter));
			return connector;
		}

		private static DataElement[] Elements(XElement description)
		{
			return description.Elements("Element").Select(e => Init(new DataElement((string)e.Attribute("Type"), Elements(e)) { Identifier = (string)e.Attribute("Name") ?? string.Empty }, e)).ToArray();
		}

		private static T Init<T>(T element, XElement description) where T : DataElement
		{
			element.DefaultValue = (string)description.Attribute("Default") ?? string.Empty;
			element.Value = element.DefaultValue;
			element.Description = (string)description.Attribute("Description") ?? string.Empty;
			return element;
		}
	}
}
