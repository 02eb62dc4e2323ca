/*
 * Holds the parameters of one online service request as settable properties: target module
 * instance and slave address, service kind, an untyped payload, a reference GUID and three
 * callbacks. Nothing in this class acts on them.
 */
using System;

namespace PELTELOR.ElreVia.Ethercat
{
	public class ETCOnlineService
	{
		internal enum CommandGroup : ushort
		{
			ETC_SG			= 17
		}
	
		internal enum EtcCommands : ushort
		{
			ETCCommand	= 0x0001
		}

		/// <summary>
		/// The byte values run from 1 to 6 and none is 0.
		/// </summary>
		public enum ServicType : byte
		{
			SET_OPMODE = 0x01,
			FILE_DOWNLOAD = 0x02,
			FILE_UPLOAD = 0x03,
			EEPROM_DOWNLOAD	= 0x04,
			EEPROM_UPLOAD	= 0x05,
			ERROR_RESPONSE	= 0x06,
		}

		/// <summary>
		/// The four header and data tags take the distinct values 1 to 4, and the service tag is
		/// 129.
		/// </summary>
		public const uint	TAG_ETC_SERVICE			= 129;
		public const uint	TAG_ETC_SENDHEADER		= 1;
		public const uint	TAG_ETC_RECEIVEHEADER	= 2;
		public const uint	TAG_ETC_SENDDATA		= 3;
		public const uint	TAG_ETC_RECEIVEDATA		= 4;
		

		private uint	_uiModuleInstance;
		public uint	ModuleInstance
		{
			get
			{
				return _uiModuleInstance;
			}
			set
			{
				_uiModuleInstance = value;
			}
		}
		
		private ushort _uiSlaveAddress;
		public ushort	SlaveAddress
		{
			get
			{
				return _uiSlaveAddress;
			}
			set
			{
				_uiSlaveAddress = value;
			}
		}
		
		/// <summary>
		/// Until it is set, this field holds 0, which matches no ServicType member.
		/// </summary>
		private ServicType	_serviceType;
		public ServicType	serviceType
		{
			get
			{
				return _serviceType;
			}
			set
			{
				_serviceType = value;
			}
		}

		/// <summary>
		/// Typed as object, so any value, including null, is accepted with no check against
		/// serviceType.
		/// </summary>
		private object	_service;
		public object	service
		{
			get
			{
				return _service;
			}
			set
			{
				_service = value;
			}
		}

		private Guid	_guidReferenceNumber;
		public Guid		ReferenceNumber
		{
			get
			{
				return _guidReferenceNumber;
			}
			set
			{
				_guidReferenceNumber = value;
			}
		}

		/// <summary>
		/// This and the two callbacks below are null until assigned.
		/// </summary>
		private EtcWriterCallback	_WriterCallback;
		public EtcWriterCallback WriterCallback
		{
			get
			{
				return _WriterCallback;
			}
			set
			{
				_WriterCallback = value;
			}
		}
		
		private EtcReaderCallback	_ReaderCallback;
		public EtcReaderCallback ReaderCallback
		{
			get
			{
				return _ReaderCallback;
			}
			set
			{
				_ReaderCallback = value;
			}
		}
		
		private AsyncCallback	_ServiceEndCallback;
		public AsyncCallback ServiceEndCallback
		{
			get
			{
				return _ServiceEndCallback;
			}
			set
			{
				_ServiceEndCallback = value;
			}
		}

		public ETCOnlineService()
		{
			// Each instance starts with a fresh random GUID, but the ReferenceNumber setter can
			// overwrite it.
			_guidReferenceNumber = System.Guid.NewGuid();
		}
	
	}
}
