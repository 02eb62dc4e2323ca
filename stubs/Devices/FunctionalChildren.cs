// Stand-in for the host platform's device repository: what a description adds to a device beyond
// its connectors (name, vendor, the functional children it lists, each created below the device).
using System;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.Host
{
	public static partial class DeviceRepository
	{
		private static void Describe(DeviceObject.DeviceObject device, XElement description)
		{
			device.Name = (string)description.Attribute("Name");
			device.Vendor = (string)description.Attribute("Vendor") ?? string.Empty;
			device.FunctionalChildrenTypeGuids = description.Elements("FunctionalChild").Select(f => new Guid((string)f.Attribute("TypeGuid"))).ToArray();
			foreach (XElement file in description.Elements("File"))
				device.DeviceInfo.AdditionalFiles[(string)file.Attribute("Key")] = new RepositoryFileReference(System.IO.Path.Combine(Folder, (string)file.Attribute("Path")));
			foreach (XElement connectorDescription in description.Elements("Connector"))
			{
				Connector connector = device.Connectors.Cast<Connector>().First(c => c.ConnectorId == (int)connectorDescription.Attribute("Id"));
				foreach (XElement item in connectorDescription.Elements("CustomItem")) connector.AddCustomItem((string)item.Attribute("Name"), item.Elements().First().ToString());
				foreach (XElement parameter in connectorDescription.Elements("Parameter").Where(p => p.Attribute("Channel") != null))
					((Parameter)connector.HostParameterSet.GetParameter((long)parameter.Attribute("Id"))).ChannelType = (ChannelType)Enum.Parse(typeof(ChannelType), (string)parameter.Attribute("Channel"));
			}
		}

		/// <summary>Creates each functional child the description lists (by type guid) below the device.</summary>
		private static void AddFunctionalChildren(int nProjectHandle, Guid deviceGuid, XElement description)
		{
			foreach (XElement child in description.Elements("FunctionalChild"))
				SystemInstances.ObjectMgr.AddObject(nProjectHandle, deviceGuid, Guid.NewGuid(), (IObject)ComponentManager.Singleton.CreateInstance(new Guid((string)child.Attribute("TypeGuid"))), (string)child.Attribute("Name"));
		}
	}
}
