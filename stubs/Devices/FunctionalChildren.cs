// Stand-in for the host platform's device repository: what a description adds to a device beyond
// its connectors (name, vendor, the functional children it lists, each created below the device, and the libraries
// it requires, referenced by the application of the PLC above it).
using System;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.ApplicationObject;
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

		/// <summary>Creates each functional child the description lists (by type guid) below the device, and the children it lists below it;
		/// an application so created becomes the project's active application.</summary>
		private static void AddFunctionalChildren(int nProjectHandle, Guid deviceGuid, XElement description)
		{
			foreach (XElement child in description.Elements("FunctionalChild"))
			{
				IObject obj = (IObject)ComponentManager.Singleton.CreateInstance(new Guid((string)child.Attribute("TypeGuid")));
				Guid childGuid = SystemInstances.ObjectMgr.AddObject(nProjectHandle, deviceGuid, Guid.NewGuid(), obj, (string)child.Attribute("Name"));
				if (obj is IApplicationObject) ProjectManager.Find(nProjectHandle).ActiveApplication = childGuid;
				AddFunctionalChildren(nProjectHandle, childGuid, child);
			}
		}

		/// <summary>The libraries the description requires ("name, version (vendor)") join the application of the nearest device at or
		/// above it that has one (two levels below that device, below its PLC logic).</summary>
		private static void AddLibraries(int nProjectHandle, Guid deviceGuid, XElement description)
		{
			IObjectManager objectMgr = SystemInstances.ObjectMgr;
			string[] libraries = description.Elements("RequiredLib").Select(l => string.Format("{0}, {1} ({2})", (string)l.Attribute("Name"), (string)l.Attribute("Version"), (string)l.Attribute("Vendor"))).ToArray();
			for (IMetaObjectStub device = objectMgr.GetMetaObjectStub(nProjectHandle, deviceGuid); libraries.Length > 0 && device != null; device = objectMgr.GetMetaObjectStub(nProjectHandle, device.ParentObjectGuid))
			{
				Guid applicationGuid = device.SubObjectGuids.SelectMany(g => objectMgr.GetMetaObjectStub(nProjectHandle, g).SubObjectGuids)
					.FirstOrDefault(g => typeof(IApplicationObject).IsAssignableFrom(objectMgr.GetMetaObjectStub(nProjectHandle, g).ObjectType));
				if (applicationGuid == Guid.Empty) continue;
				IMetaObject application = objectMgr.GetObjectToModify(nProjectHandle, applicationGuid);
				((ApplicationObject.ApplicationObject)application.Object).Libraries.AddRange(libraries.Except(((ApplicationObject.ApplicationObject)application.Object).Libraries));
				objectMgr.SetObject(application, true);
				return;
			}
		}
	}
}
