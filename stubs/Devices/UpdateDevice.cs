// Stand-in for the host platform: "Update device" (and plugging another device in its place). The device takes the identification and connectors
// of another description; for each connector the IUpdateDeviceParametersFactory plug-in that matches
// decides which of the old parameters stay and which of the new ones are merged or added.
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
		/// <summary>"Update device" to the description stId: the device takes its connectors, with the parameters the factory keeps, adds or merges.
		/// A merged parameter takes the new definition and keeps the old values.</summary>
		public static void UpdateDevice(int nProjectHandle, Guid deviceGuid, string stId)
		{
			XElement description = Descriptions.First(d => (string)d.Attribute("Id") == stId);
			IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, deviceGuid);
			DeviceObject.DeviceObject device = (DeviceObject.DeviceObject)mo.Object;
			DeviceObject.DeviceObject updated = new DeviceObject.DeviceObject((int)description.Attribute("Type"), stId, device.Categories, description.Elements("Connector").Select(CreateConnector).ToArray()) { MetaObject = mo };
			Describe(updated, description);
			ComponentManager componentMgr = ComponentManager.Singleton;
			foreach (Connector connector in updated.Connectors)
			{
				Connector old = device.Connectors.Cast<Connector>().FirstOrDefault(c => c.ConnectorId == connector.ConnectorId);
				if (old == null) continue;
				IUpdateDeviceParametersFactory factory = componentMgr.GetActiveTypes(typeof(IUpdateDeviceParametersFactory)).Select(g => (IUpdateDeviceParametersFactory)componentMgr.CreateInstance(g)).FirstOrDefault(f => f.GetMatch(updated, old));
				ParameterSet set = (ParameterSet)old.HostParameterSet;
				factory?.StartUpdateParameters(updated, old);
				if (factory == null && device.Id != stId) set.Parameters.RemoveAll(p => !connector.HostParameterSet.Contains(p.Id)); // without a factory another device keeps none of the old parameters, the same device keeps its settings
				foreach (Parameter parameter in connector.HostParameterSet)
				{
					Parameter oldParameter = (Parameter)set.GetParameter(parameter.Id);
					if (oldParameter == null ? factory == null || factory.AddParameter(set, parameter) : factory == null || factory.MergeParameter(set, oldParameter, parameter))
					{
						if (oldParameter != null) KeepValues(oldParameter, parameter);
						set.RemoveParameter(parameter.Id);
						set.Add(parameter);
					}
				}
				factory?.EndUpdateParameters(updated, old);
				((ParameterSet)connector.HostParameterSet).Parameters.Clear();
				((ParameterSet)connector.HostParameterSet).Parameters.AddRange(set.Parameters);
			}
			device.Update(updated);
			SystemInstances.ObjectMgr.SetObject(mo, true);
			DeviceEditorCANbus.CanEdsFactories.Ask(nProjectHandle, deviceGuid); // an updated device is asked about as an added one is
			((UndoManager)SystemInstances.ObjectMgr.GetUndoManager(nProjectHandle)).EndAction();
		}

		/// <summary>The merged element takes the old one's value and I/O mapping (its variable), a structured one its sub-elements' too (by identifier).</summary>
		private static void KeepValues(IDataElement oldElement, DataElement merged)
		{
			if (merged.SubElements.Count == 0) merged.Value = oldElement.Value;
			((IoMapping)merged.IoMapping).Variable = ((IoMapping)((DataElement)oldElement).IoMapping).Variable;
			foreach (DataElement element in merged.SubElements)
				if (oldElement.SubElements.Contains(element.Identifier)) KeepValues(oldElement.SubElements[element.Identifier], element);
		}
	}
}

namespace _3S.CoDeSys.DeviceObject
{
	public partial class DeviceObject
	{
		/// <summary>The identification, description and connectors of an update.</summary>
		internal void Update(DeviceObject updated)
		{
			_stId = updated._stId;
			_nType = updated._nType;
			Name = updated.Name;
			Vendor = updated.Vendor;
			_connectors = updated._connectors;
		}
	}
}
