// Stand-in for the host platform: the profile factory plug-in of the test's modular EtherCAT slave
// (Devices/EtherCAT_Modular_Slave.devdesc.xml names it in parameter 1000). Module n below the slave
// (counted from 0) maps a 16-bit input 16#6000 + 16#10 * n:1 in TxPDO 16#1A00 + n and puts its
// ident (the module's device type) into 16#F030:n+1; 16#F030:0 is the number of modules.
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.EthercatModularDevice
{
	public class DictionaryObject : ISDO
	{
		public string Name { get; set; }
		public uint Index { get; set; }
		public ushort SubIndex { get; set; }
		public uint BitSize { get; set; }
		public EthercatType Type { get; set; }
		public bool IsCompleteAccess => false;
		public object Data { get; set; }
	}

	public class PDO : IPDO
	{
		public string Name { get; set; }
		public uint Index { get; set; }
		public EthercatPDOType IOType { get; set; }
		public List<IDictionaryObject> Entries { get; } = new List<IDictionaryObject>();
	}

	public class ModularDeviceProfile : IModularDeviceProfile
	{
		public List<IPDO> PDOList { get; } = new List<IPDO>();
		public List<ISDO> SDOList { get; } = new List<ISDO>();
	}

	[TypeGuid("{8F3C2B51-6D0A-4E7B-9C41-2A5D7E0B1C93}")]
	public class TestProfileFactory : IModularDeviceProfileFactory
	{
		public IModularDeviceProfile CreateProfile(IDeviceObject device)
		{
			IMetaObject[] modules = device.MetaObject.SubObjectGuids.Select(g => SystemInstances.ObjectMgr.GetObjectToRead(device.MetaObject.ProjectHandle, g)).Where(m => m.Object is IDeviceObject).ToArray();
			ModularDeviceProfile profile = new ModularDeviceProfile();
			profile.SDOList.Add(new DictionaryObject { Name = "Module count", Index = 0xF030, BitSize = 8, Type = EthercatType.UnsignedInt8, Data = modules.Length });
			for (int n = 0; n < modules.Length; n++)
			{
				PDO pdo = new PDO { Name = modules[n].Name, Index = (uint)(0x1A00 + n), IOType = EthercatPDOType.In };
				pdo.Entries.Add(new DictionaryObject { Name = modules[n].Name, Index = (uint)(0x6000 + 0x10 * n), SubIndex = 1, BitSize = 16, Type = EthercatType.UnsignedInt16 });
				profile.PDOList.Add(pdo);
				profile.SDOList.Add(new DictionaryObject { Name = "Module ident", Index = 0xF030, SubIndex = (ushort)(n + 1), BitSize = 32, Type = EthercatType.UnsignedInt32, Data = ((IDeviceObject)modules[n].Object).DeviceIdentification.Type });
			}
			return profile;
		}
	}
}
