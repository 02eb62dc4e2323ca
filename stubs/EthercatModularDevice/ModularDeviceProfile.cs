// Stand-in for the host platform: the profile interfaces of modular EtherCAT devices. A device's
// profile factory is a plug-in named by the device; it lists the device's PDOs and SDOs.
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.EthercatModularDevice
{
	public enum EthercatType { Bit, Boolean, UnsignedInt8, UnsignedInt16, UnsignedInt32, Array }

	public enum EthercatPDOType { In, Out }

	/// <summary>An entry of the object dictionary.</summary>
	public interface IDictionaryObject
	{
		string Name { get; }
		uint Index { get; }
		ushort SubIndex { get; }
		uint BitSize { get; }
		EthercatType Type { get; }
	}

	public interface IPDO
	{
		string Name { get; }
		uint Index { get; }
		EthercatPDOType IOType { get; }
		List<IDictionaryObject> Entries { get; }
	}

	public interface ISDO : IDictionaryObject
	{
		bool IsCompleteAccess { get; }
		/// <summary>The value: a number, or the bytes of an array.</summary>
		object Data { get; }
	}

	public interface IModularDeviceProfile
	{
		List<IPDO> PDOList { get; }
		List<ISDO> SDOList { get; }
	}

	public interface IModularDeviceProfileFactory
	{
		IModularDeviceProfile CreateProfile(IDeviceObject device);
	}
}
