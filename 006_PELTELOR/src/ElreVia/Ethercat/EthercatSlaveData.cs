using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Ethercat.EtherCATConfigClass;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// What the configuration export gathers about one slave before it writes the file.
	/// </summary>
	public class EthercatSlaveData
	{
		public string stName = String.Empty;
		public int iVendorID;
		public int iProductCode;
		public int iRevisionNo;
		public int iSerialNo;
		public int iPhysAddr;
		public int iAutoIncAddr;
		public bool bDCEnable;
		public bool bSync0Enable;
		public bool bSync1Enable;
		public byte byCyclicUnitControl;
		public int iSync0CycleTime;
		public int iSync0ShiftTime;
		public int iSync1CycleTime;
		public int iSync1ShiftTime;
		public int iInputBitSize;
		public int iOutputBitSize;
		public List<EthercatInOutput> Inputs = new List<EthercatInOutput>();
		public List<EthercatInOutput> Outputs = new List<EthercatInOutput>();
		public List<ETCStructMMUChannel> liFMMUS = new List<ETCStructMMUChannel>();
		public List<ECatCmdType> initcommands = new List<ECatCmdType>();
		public EtherCATConfigConfigSlaveMailbox mailbox;
		public EtherCATConfigConfigSlaveProcessData processdata;
	}

	/// <summary>
	/// One input or output variable of a slave in the process image.
	/// </summary>
	public class EthercatInOutput
	{
		public string stName = String.Empty;
		public string stDataType = String.Empty;
		public int iBitSize;
		public int iBitOffs;
	}
}
