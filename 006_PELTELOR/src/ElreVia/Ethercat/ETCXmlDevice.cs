/*
 * Pairs a deserialized EtherCAT device description and its vendor with a file name.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	using System;

	public class ETCXmlDevice
	{
		// Name der Datei	
		public string sFileName = String.Empty;
		
		public EtherCATInfoClass.EtherCATInfoDescriptionsDevice Device;
		public EtherCATInfoClass.EtherCATInfoVendor Vendor;
	}
}
