// Stand-in for the host platform: the online manager and the online PLC device. The stand-in's
// device keeps no connection to hardware: it connects when asked and answers the services the parts
// send from state it keeps (EtherCAT: the machine's network adapters, slave states, FoE files and
// EEPROM bytes); other services get an empty response. Applications are logged out until Online >
// Login logs them in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.Core.Online
{
	public enum ApplicationState { Unloaded, LoggedOut, LoggedIn, STOP, RUN }

	public enum VarRefState { Ok, Invalid }

	public enum ContentAlignment { Align40 }

	public class OnlineEventArgs : EventArgs
	{
		public OnlineEventArgs(Guid guidObject) { GuidObject = guidObject; }
		public Guid GuidObject { get; }
	}

	public delegate void AfterApplicationLoginEventHandler(object sender, OnlineEventArgs e);
	public delegate void AfterApplicationLogoutEventHandler(object sender, OnlineEventArgs e);
	public delegate void AfterDeviceLoginEventHandler(object sender, OnlineEventArgs e);
	public delegate void AfterDeviceLogoutEventHandler(object sender, OnlineEventArgs e);
	public delegate void ApplicationStateChangedEventHandler(object sender, OnlineEventArgs e);
	public delegate void OperatingStateChangedEventHandler(object sender, OnlineEventArgs e);
	public delegate void OnlineVarRefEventHandler(IOnlineVarRef varRef);

	public class DeviceNotConnectedException : Exception
	{
		public DeviceNotConnectedException(string stMessage) : base(stMessage) { }
	}

	public class InvalidOnlineConfigException : Exception
	{
	}

	public class EndOfBufferException : Exception
	{
	}

	public interface IDataNodeWriter
	{
		void Write(byte value);
		void Write(ushort value);
		void Write(uint value);
		void Write(byte[] value);
		void Write(byte[] value, int nOffset, int nCount);
		void AlignWithFillByte(byte fill);
	}

	public interface IComplexNodeWriter
	{
		IDataNodeWriter AddDataTag(int nTagId, ContentAlignment alignment);
	}

	public interface ITaggedServiceWriter
	{
		IComplexNodeWriter AddComplexTag(int nTagId);
	}

	/// <summary>The tags of a service response.</summary>
	public interface IServiceReader : IEnumerable
	{
	}

	/// <summary>A tag of a response: a data tag is read in order, a complex tag lists its tags.</summary>
	public interface IServiceTagReader : IServiceReader
	{
		bool IsDataTag { get; }
		int TagId { get; }
		byte ReadByte();
		ushort ReadUShort();
		uint ReadUInt();
		byte[] ReadBytes();
		byte[] ReadBytes(int nCount);
		string ReadString(System.Text.Encoding encoding);
	}

	public interface IOnlineApplication
	{
		ApplicationState ApplicationState { get; }
		bool IsLoggedIn { get; }
	}

	public interface IOnlineVarRef
	{
		event OnlineVarRefEventHandler Changed;
		VarRefState State { get; }
		object Value { get; }
		void Release();
		void ResumeMonitoring();
	}

	public interface IOnlineDevice
	{
		bool IsConnected { get; }
		void Connect();
		void Disconnect();
		ITaggedServiceWriter CreateService(long lServiceGroup, ushort usService);
		IServiceReader ExecuteService(ITaggedServiceWriter writer);
		IAsyncResult BeginExecuteService(ITaggedServiceWriter writer, AsyncCallback callback, object state);
		IServiceReader EndExecuteService(IAsyncResult result);
	}

	public interface IOnlineDevice3 : IOnlineDevice
	{
		void SharedConnect(object connector);
		void SharedDisconnect(object connector);
	}

	public interface IOnlineManager
	{
		event AfterApplicationLoginEventHandler AfterApplicationLogin;
		event AfterApplicationLogoutEventHandler AfterApplicationLogout;
		event AfterDeviceLoginEventHandler AfterDeviceLogin;
		event AfterDeviceLogoutEventHandler AfterDeviceLogout;
		event ApplicationStateChangedEventHandler ApplicationStateChanged;
		event OperatingStateChangedEventHandler OperatingStateChanged;
		IOnlineApplication GetApplication(Guid applicationGuid);
		IOnlineDevice CreateOnlineDevice(Guid deviceGuid);
		IOnlineDevice GetOnlineDevice(Guid deviceGuid);
		IOnlineVarRef CreateWatch(IVarRef varRef);
	}

	/// <summary>A tag of a service request or response: a data tag holds bytes (read in order), a complex tag holds tags.</summary>
	internal class ServiceTag : IComplexNodeWriter, IDataNodeWriter, IServiceTagReader
	{
		private readonly MemoryStream _data = new MemoryStream();
		private readonly List<ServiceTag> _tags = new List<ServiceTag>();
		private int _nRead;

		internal ServiceTag(int nTagId, bool bIsDataTag) { TagId = nTagId; IsDataTag = bIsDataTag; }
		public bool IsDataTag { get; }
		public int TagId { get; }
		internal ServiceTag Add(int nTagId, bool bIsDataTag) { ServiceTag tag = new ServiceTag(nTagId, bIsDataTag); _tags.Add(tag); return tag; }
		internal ServiceTag Find(int nTagId) { return _tags.FirstOrDefault(t => t.TagId == nTagId); }
		public IDataNodeWriter AddDataTag(int nTagId, ContentAlignment alignment) { return Add(nTagId, true); }
		public void Write(byte value) { _data.WriteByte(value); }
		public void Write(ushort value) { Write(BitConverter.GetBytes(value)); }
		public void Write(uint value) { Write(BitConverter.GetBytes(value)); }
		public void Write(byte[] value) { Write(value, 0, value.Length); }
		public void Write(byte[] value, int nOffset, int nCount) { _data.Write(value, nOffset, nCount); }
		/// <summary>Fills the data tag up to a multiple of 4 bytes.</summary>
		public void AlignWithFillByte(byte fill) { while (_data.Length % 4 != 0) _data.WriteByte(fill); }
		public IEnumerator GetEnumerator() { return _tags.GetEnumerator(); }
		public byte ReadByte() { return ReadBytes(1)[0]; }
		public ushort ReadUShort() { return BitConverter.ToUInt16(ReadBytes(2), 0); }
		public uint ReadUInt() { return BitConverter.ToUInt32(ReadBytes(4), 0); }
		public byte[] ReadBytes() { return ReadBytes((int)_data.Length - _nRead); }

		public byte[] ReadBytes(int nCount)
		{
			if (_nRead + nCount > _data.Length) throw new EndOfBufferException();
			byte[] bytes = new byte[nCount];
			Array.Copy(_data.GetBuffer(), _nRead, bytes, 0, nCount);
			_nRead += nCount;
			return bytes;
		}

		/// <summary>The rest of the data tag up to its first zero byte.</summary>
		public string ReadString(Encoding encoding) { return encoding.GetString(ReadBytes()).Split('\0')[0]; }
	}

	/// <summary>A service request: its group, its number and its tags.</summary>
	internal class ServiceWriter : ITaggedServiceWriter
	{
		internal ServiceWriter(long lServiceGroup, ushort usService) { Group = lServiceGroup; Service = usService; }
		internal long Group { get; }
		internal ushort Service { get; }
		internal ServiceTag Tags { get; } = new ServiceTag(0, false);
		public IComplexNodeWriter AddComplexTag(int nTagId) { return Tags.Add(nTagId, false); }
	}

	/// <summary>A response of the stand-in's device, ready when the service returns.</summary>
	internal class ServiceResult : IAsyncResult
	{
		internal ServiceResult(IServiceReader response, object state) { Response = response; AsyncState = state; }
		internal IServiceReader Response { get; }
		public object AsyncState { get; }
		public System.Threading.WaitHandle AsyncWaitHandle => new System.Threading.ManualResetEvent(true);
		public bool CompletedSynchronously => true;
		public bool IsCompleted => true;
	}

	/// <summary>The online PLC device. It keeps, per EtherCAT slave (module instance of its master, slave
	/// address), the state last set, the FoE files downloaded (by file name) and the EEPROM bytes written.</summary>
	public class OnlineDevice : IOnlineDevice3
	{
		private const long ETC_ADAPTERS_GROUP = 7, ETC_GROUP = 17;
		private const ushort ETC_ADAPTERS = 119, ETC_SERVICE = 1;
		private const byte SET_OPMODE = 1, FILE_DOWNLOAD = 2, FILE_UPLOAD = 3, EEPROM_DOWNLOAD = 4;
		private const byte READ_RESPONSE = 1, WRITE_RESPONSE = 2, ERROR_RESPONSE = 3;
		private const int PACKET_SIZE = 1000;

		internal OnlineDevice() { }
		public Dictionary<(uint, ushort), byte> SlaveStates { get; } = new Dictionary<(uint, ushort), byte>();
		private readonly Dictionary<(uint, ushort, string), byte[]> _files = new Dictionary<(uint, ushort, string), byte[]>();

		public bool IsConnected { get; private set; }
		public void Connect() { IsConnected = true; }
		public void Disconnect() { IsConnected = false; }
		public void SharedConnect(object connector) { Connect(); }
		public void SharedDisconnect(object connector) { Disconnect(); }
		public ITaggedServiceWriter CreateService(long lServiceGroup, ushort usService) { return new ServiceWriter(lServiceGroup, usService); }

		public IServiceReader ExecuteService(ITaggedServiceWriter writer)
		{
			if (!IsConnected) throw new DeviceNotConnectedException("The device is not connected.");
			ServiceWriter request = (ServiceWriter)writer;
			ServiceTag response = new ServiceTag(0, false);
			if (request.Group == ETC_ADAPTERS_GROUP && request.Service == ETC_ADAPTERS) AddAdapters(response);
			else if (request.Group == ETC_GROUP && request.Service == ETC_SERVICE)
				foreach (ServiceTag service in request.Tags) EtherCATService(service, response.Add(service.TagId, false));
			return response;
		}

		/// <summary>Answers at once: the response is ready when this returns, and the caller, seeing it
		/// completed synchronously, runs the callback itself.</summary>
		public IAsyncResult BeginExecuteService(ITaggedServiceWriter writer, AsyncCallback callback, object state) { return new ServiceResult(ExecuteService(writer), state); }

		public IServiceReader EndExecuteService(IAsyncResult result) { return ((ServiceResult)result).Response; }

		/// <summary>The machine's network adapters that have a MAC address: a complex tag each, with the
		/// MAC (tag 4), name (2) and description (3).</summary>
		private static void AddAdapters(ServiceTag response)
		{
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				byte[] mac = adapter.GetPhysicalAddress().GetAddressBytes();
				if (mac.Length != 6) continue;
				ServiceTag entry = response.Add(0x81, false);
				entry.Add(4, true).Write(mac);
				entry.Add(2, true).Write(Encoding.ASCII.GetBytes(adapter.Name + "\0"));
				entry.Add(3, true).Write(Encoding.ASCII.GetBytes(adapter.Description + "\0"));
			}
		}

		/// <summary>An EtherCAT service: the header (tag 1: module instance, slave address, reference, service
		/// type) and its data (tag 3); the answer gives back the reference (tag 2) and the answer's data (tag 4).</summary>
		private void EtherCATService(ServiceTag service, ServiceTag response)
		{
			ServiceTag header = service.Find(1), data = service.Find(3);
			uint uiInstance = header.ReadUInt();
			ushort usAddress = header.ReadUShort();
			response.Add(2, true).Write(header.ReadBytes(16));
			byte byType = header.ReadByte();
			ServiceTag answer = response.Add(4, true);
			if (byType == SET_OPMODE)
			{
				SlaveStates[(uiInstance, usAddress)] = data.ReadByte();
				return;
			}
			// a file transfer: FoE file name (81 bytes and fill), password, response, total size, offset of the packet
			byte[] name = data.ReadBytes(84);
			uint uiPassword = data.ReadUInt();
			data.ReadBytes(4);
			uint uiSize = data.ReadUInt(), uiOffset = data.ReadUInt();
			bool bFoE = byType <= FILE_UPLOAD;
			var key = (uiInstance, usAddress, bFoE ? Encoding.ASCII.GetString(name).Split('\0')[0] : null);
			byte[] content, packet = new byte[0];
			byte byResponse = WRITE_RESPONSE;
			if (byType == FILE_DOWNLOAD || byType == EEPROM_DOWNLOAD)
			{
				byte[] received = data.ReadBytes(data.ReadUShort());
				if (uiOffset == 0 || !_files.TryGetValue(key, out content) || content.Length != uiSize) _files[key] = content = new byte[uiSize];
				Array.Copy(received, 0, content, uiOffset, received.Length);
			}
			else if (_files.TryGetValue(key, out content) || !bFoE)
			{
				// an upload: the next packet; an EEPROM never written reads as the size asked, all zero
				content = content ?? new byte[uiSize];
				byResponse = READ_RESPONSE;
				packet = content.Skip((int)uiOffset).Take(PACKET_SIZE).ToArray();
				uiSize = (uint)content.Length;
			}
			else
			{
				// FoE error 1: file not found (error code, then its text)
				byResponse = ERROR_RESPONSE;
				packet = BitConverter.GetBytes(1u).Concat(Encoding.ASCII.GetBytes("Not found")).ToArray();
				uiSize = (uint)packet.Length;
				uiOffset = 0;
			}
			answer.Write(name);
			answer.Write(uiPassword);
			answer.Write(byResponse);
			answer.AlignWithFillByte(0);
			answer.Write(uiSize);
			answer.Write(uiOffset);
			answer.Write((ushort)packet.Length);
			answer.Write(packet);
		}
	}

	internal class OnlineVarRef : IOnlineVarRef
	{
		public event OnlineVarRefEventHandler Changed;
		public VarRefState State => VarRefState.Invalid;
		public object Value => null;
		public void Release() { }
		public void ResumeMonitoring() { }
	}

	internal class OnlineApplication : IOnlineApplication
	{
		internal OnlineApplication(bool bLoggedIn) { IsLoggedIn = bLoggedIn; }
		public ApplicationState ApplicationState => IsLoggedIn ? ApplicationState.LoggedIn : ApplicationState.LoggedOut;
		public bool IsLoggedIn { get; }
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E201}")]
	[SystemInterface("_3S.CoDeSys.Core.Online.IOnlineManager")]
	public class OnlineManager : IOnlineManager
	{
		private readonly Dictionary<Guid, OnlineDevice> _devices = new Dictionary<Guid, OnlineDevice>();

		public event AfterApplicationLoginEventHandler AfterApplicationLogin;
		public event AfterApplicationLogoutEventHandler AfterApplicationLogout;
		public event AfterDeviceLoginEventHandler AfterDeviceLogin;
		public event AfterDeviceLogoutEventHandler AfterDeviceLogout;
		public event ApplicationStateChangedEventHandler ApplicationStateChanged;
		public event OperatingStateChangedEventHandler OperatingStateChanged;

		private readonly HashSet<Guid> _loggedIn = new HashSet<Guid>();

		public IOnlineApplication GetApplication(Guid applicationGuid) { return new OnlineApplication(_loggedIn.Contains(applicationGuid)); }

		/// <summary>Logs the application in, as the user's Online > Login does, and tells the subscribers.</summary>
		public void Login(Guid applicationGuid)
		{
			_loggedIn.Add(applicationGuid);
			AfterApplicationLogin?.Invoke(this, new OnlineEventArgs(applicationGuid));
			ApplicationStateChanged?.Invoke(this, new OnlineEventArgs(applicationGuid));
		}

		/// <summary>Logs the application out, as Online > Logout does, and tells the subscribers.</summary>
		public void Logout(Guid applicationGuid)
		{
			_loggedIn.Remove(applicationGuid);
			AfterApplicationLogout?.Invoke(this, new OnlineEventArgs(applicationGuid));
			ApplicationStateChanged?.Invoke(this, new OnlineEventArgs(applicationGuid));
		}

		public IOnlineDevice CreateOnlineDevice(Guid deviceGuid)
		{
			OnlineDevice device;
			if (!_devices.TryGetValue(deviceGuid, out device)) _devices[deviceGuid] = device = new OnlineDevice();
			return device;
		}

		public IOnlineDevice GetOnlineDevice(Guid deviceGuid) { return CreateOnlineDevice(deviceGuid); }

		/// <summary>No application runs in the stand-in: a watch stays invalid and never changes.</summary>
		public IOnlineVarRef CreateWatch(IVarRef varRef) { return new OnlineVarRef(); }
	}
}
