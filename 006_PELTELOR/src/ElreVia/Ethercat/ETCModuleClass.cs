/*
 * Holds a module class identifier together with the names listed for it.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	using System.Collections.Generic;
	
	public class ETCModuleClass
	{
		public string stClass = string.Empty;
		public List<EtherCATModuleClass.NameType> liNames = new List<EtherCATModuleClass.NameType>();
	}
}
