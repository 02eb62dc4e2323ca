/*
 * Pairs a module description with its vendor and builds an identifier from them. GetDeviceIdString
 * joins with underscores the vendor id as uppercase hex, the module ident padded with zeros to
 * eight characters, and then either "0" for a hidden module or the module class and name.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	using System.Text;
	
	public class ETCModule
	{
		// Name der Datei	
		public string sFileName = string.Empty;
		
		public EtherCATModuleClass.EtherCATModuleVendor Vendor;
		public EtherCATModuleClass.ModuleType Module;
		public bool bHide;
		public string GetDeviceIdString()
		{

			StringBuilder sId = new StringBuilder();
			int intVal = 0;

			// Vendor Id
			XMLFileHelper.GetHexValue( this.Vendor.Id, out intVal);
			sId.Append(intVal.ToString("X"));
			sId.Append("_");
			
			// ModuleId
			string stVal = EthercatDeviceDescriptionConverter.GetStringValueHex(this.Module.Type.ModuleIdent);
			stVal = stVal.PadLeft(8, '0');
			sId.Append(stVal);
			sId.Append("_");
			
			if(bHide)
			{
				sId.Append("0");
			}
			else
			{
				// ModuleClass
				stVal = Module.Type.ModuleClass;
				sId.Append(stVal);
				sId.Append("_");
			
				// ModuleName
				stVal = Module.Type.Value;
				sId.Append(stVal);
			}
			

			return sId.ToString();
		}
		
	}
}
