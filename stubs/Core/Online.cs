// Stand-in for the host platform: the online manager and the online PLC device. The stand-in's
// device keeps no connection to hardware: it connects when asked and answers every service with
// an empty response; applications are logged out until a job logs them in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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

	/// <summary>A service request: its tags are written into a buffer that nobody reads back.</summary>
	internal class ServiceWriter : ITaggedServiceWriter, IComplexNodeWriter, IDataNodeWriter
	{
		private readonly BinaryWriter _writer = new BinaryWriter(new MemoryStream());
		public IComplexNodeWriter AddComplexTag(int nTagId) { _writer.Write(nTagId); return this; }
		public IDataNodeWriter AddDataTag(int nTagId, ContentAlignment alignment) { _writer.Write(nTagId); return this; }
		public void Write(byte value) { _writer.Write(value); }
		public void Write(ushort value) { _writer.Write(value); }
		public void Write(uint value) { _writer.Write(value); }
		public void Write(byte[] value) { _writer.Write(value); }
		public void Write(byte[] value, int nOffset, int nCount) { _writer.Write(value, nOffset, nCount); }
		public void AlignWithFillByte(byte fill) { while (_writer.BaseStream.Length % 4 != 0) _writer.Write(fill); }
	}

	/// <summary>The empty response of the stand-in's device.</summary>
	internal class EmptyResponse : IServiceReader, IAsyncResult
	{
		internal EmptyResponse(object state) { AsyncState = state; }
		public IEnumerator GetEnumerator() { return new IServiceTagReader[0].GetEnumerator(); }
		public object AsyncState { get; }
		public System.Threading.WaitHandle AsyncWaitHandle => new System.Threading.ManualResetEvent(true);
		public bool CompletedSynchronously => true;
		public bool IsCompleted => true;
	}

	internal class OnlineDevice : IOnlineDevice3
	{
		public bool IsConnected { get; private set; }
		public void Connect() { IsConnected = true; }
		public void Disconnect() { IsConnected = false; }
		public void SharedConnect(object connector) { Connect(); }
		public void SharedDisconnect(object connector) { Disconnect(); }
		public ITaggedServiceWriter CreateService(long lServiceGroup, ushort usService) { return new ServiceWriter(); }
		public IServiceReader ExecuteService(ITaggedServiceWriter writer) { return new EmptyResponse(null); }

		public IAsyncResult BeginExecuteService(ITaggedServiceWriter writer, AsyncCallback callback, object state)
		{
			EmptyResponse result = new EmptyResponse(state);
			callback?.Invoke(result);
			return result;
		}

		public IServiceReader EndExecuteService(IAsyncResult result) { return (EmptyResponse)result; }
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
		public ApplicationState ApplicationState => ApplicationState.LoggedOut;
		public bool IsLoggedIn => false;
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

		public IOnlineApplication GetApplication(Guid applicationGuid) { return new OnlineApplication(); }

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
