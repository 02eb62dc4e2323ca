// Stand-in for the host platform: the device manager (its plug events and buffers of devices),
// device-description converters, parameter-update factories and the I/O provider tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.DeviceObject
{
	public class DeviceEventArgs : EventArgs
	{
		public DeviceEventArgs(int nProjectHandle, Guid objectGuid, IDeviceIdentification identification) { ProjectHandle = nProjectHandle; ObjectGuid = objectGuid; DeviceIdentification = identification; }
		public int ProjectHandle { get; }
		public Guid ObjectGuid { get; }
		public IDeviceIdentification DeviceIdentification { get; }
	}

	public class DeviceCancelEventArgs : DeviceEventArgs
	{
		public DeviceCancelEventArgs(int nProjectHandle, Guid objectGuid, IDeviceIdentification identification) : base(nProjectHandle, objectGuid, identification) { }
	}

	public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);
	public delegate void DeviceCancelEventHandler(object sender, DeviceCancelEventArgs e);

	/// <summary>What the device manager knows of one device.</summary>
	public interface IDeviceManagerInfo
	{
		IObject Object { get; }
		IList<IConnector> FindConnectors(int nModuleType, ConnectorRole role);
	}

	/// <summary>The devices of the primary project that the buffer's predicate accepts, kept up to date.</summary>
	public interface IDeviceManagerBuffer
	{
		ICollection<Guid> DeviceGuids { get; }
	}

	public interface IDeviceManager
	{
		event DeviceEventHandler DevicePlugged;
		event DeviceCancelEventHandler DevicePlugging;
		IDeviceManagerInfo CreateInfo(IDeviceObject device);
		IDeviceManagerInfo CreateInfo(int nProjectHandle, Guid objectGuid);
		IDeviceManagerBuffer CreateDeviceBuffer(Predicate<IDeviceManagerInfo> predicate);
	}

	internal class DeviceManagerInfo : IDeviceManagerInfo
	{
		internal DeviceManagerInfo(IObject obj) { Object = obj; }
		public IObject Object { get; }

		public IList<IConnector> FindConnectors(int nModuleType, ConnectorRole role)
		{
			IDeviceObject device = Object as IDeviceObject;
			return device == null ? new List<IConnector>() : device.Connectors.Cast<IConnector>().Where(c => c.ModuleType == nModuleType && c.ConnectorRole == role).ToList();
		}
	}

	internal class DeviceManagerBuffer : IDeviceManagerBuffer
	{
		private readonly Predicate<IDeviceManagerInfo> _predicate;
		internal DeviceManagerBuffer(Predicate<IDeviceManagerInfo> predicate) { _predicate = predicate; }

		public ICollection<Guid> DeviceGuids
		{
			get
			{
				IProject project = SystemInstances.Engine.Projects.PrimaryProject;
				if (project == null) return new Guid[0];
				return SystemInstances.ObjectMgr.GetAllObjects(project.Handle).Where(g => _predicate(new DeviceManager().CreateInfo(project.Handle, g))).ToList();
			}
		}
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E202}")]
	[SystemInterface("_3S.CoDeSys.DeviceObject.IDeviceManager")]
	public class DeviceManager : IDeviceManager
	{
		/// <summary>
		/// Neither event is ever raised by this stub. The platform's device manager raises
		/// DevicePlugging while a device is being plugged and DevicePlugged once it has been
		/// plugged.
		/// </summary>
		public event DeviceEventHandler DevicePlugged;
		public event DeviceCancelEventHandler DevicePlugging;
		public IDeviceManagerInfo CreateInfo(IDeviceObject device) { return new DeviceManagerInfo(device); }
		public IDeviceManagerInfo CreateInfo(int nProjectHandle, Guid objectGuid) { return new DeviceManagerInfo(SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid)?.Object); }
		public IDeviceManagerBuffer CreateDeviceBuffer(Predicate<IDeviceManagerInfo> predicate) { return new DeviceManagerBuffer(predicate); }
	}

	/// <summary>Reads a device description file of another format and hands out plain device descriptions.</summary>
	public interface IDeviceDescriptionConverter
	{
		bool Import(Stream stream, string stStreamName);
		int DeviceDescriptionCount { get; }
		string GetDeviceDescription(int nIndex, Stream stream);
	}

	public interface IDeviceDescriptionConverterFactory
	{
		string Name { get; }
		string FileFilter { get; }
		IDeviceDescriptionConverter Create();
	}

	/// <summary>Decides how a device update merges the parameters of the new description.</summary>
	public interface IUpdateDeviceParametersFactory
	{
		bool GetMatch(IDeviceObject deviceObject, IConnector con);
		bool MergeParameter(IParameterSet paramset, IParameter oldparam, IParameter newparam);
		bool AddParameter(IParameterSet paramset, IParameter newparam);
		void StartUpdateParameters(IDeviceObject deviceObject, IConnector connector);
		void EndUpdateParameters(IDeviceObject deviceObject, IConnector connector);
	}

	public interface IDeviceProperty : IObjectProperty
	{
		IDeviceIdentification DeviceIdentification { get; }
	}

	public interface IExplicitConProperty : IObjectProperty
	{
		int ModuleType { get; }
	}

	public interface IDriverInfo
	{
	}

	public interface IDriverInfo5 : IDriverInfo
	{
		Guid IoApplication { get; }
	}
}
