// Stand-in for the host platform: the device scan (scanner gateways and the device items they find).
using System;
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.DeviceScan
{
	public class DeviceScanAdditionalParameters
	{
		public long lParameterID;
		public string stValue;
		public int wLen;
		public int wType;
		public string stColumnName;
		public int nColumnIndex;
	}

	/// <summary>A device a scan found: its type, vendor and parameters.</summary>
	public class ScannerDeviceItem
	{
		public int iDeviceType;
		public int iVendorId;
		public string DeviceType;
		public List<DeviceScanAdditionalParameters> AdditionalParams { get; } = new List<DeviceScanAdditionalParameters>();
	}

	public interface IScannerGateway
	{
		List<ScannerDeviceItem> ScanForDevices(IDeviceObject rootdevice);
	}
}
