using System;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// One sync manager channel of a slave, as held in its SYNCMAN parameters.
	/// byType tells process data from mailbox channels and their direction.
	/// </summary>
	public struct ETCStructSyncChannel
	{
		public uint uiPhysStartAdr;
		public uint uiLength;
		public byte byFlagTypeDir;
		public byte byFlagEvent;
		public byte byFlagCtrl;
		public byte byType;
	}

	/// <summary>
	/// One FMMU channel of a slave. byAccess: bit 0x01 read, bit 0x02 write.
	/// </summary>
	public class ETCStructMMUChannel
	{
		public uint dwGlobStartAdr;
		public uint uiLength;
		public byte byStartBit;
		public byte byEndBit;
		public uint uiPhysStartAdr;
		public byte byLogicalStartBit;
		public byte byAccess;
		public uint dwFlags;
	}
}
