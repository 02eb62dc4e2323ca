// Stand-in for the host platform: the device scan (scanner gateways and the device items they find).
using System;
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.DeviceScan
{
	public class ScannerDeviceItem
	{
	}

	public interface IScannerGateway
	{
		List<ScannerDeviceItem> ScanForDevices(IDeviceObject rootdevice);
	}
}
