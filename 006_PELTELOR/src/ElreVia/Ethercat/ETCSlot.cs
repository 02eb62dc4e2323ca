/*
 * Describes a module slot: the allowed range of instance counts and the module classes it accepts.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	using System.Collections.Generic;
	
	public class ETCSlot
	{
		public uint uiMinInstances;
		public uint uiMaxInstances;
		public List<ETCModuleClass> liClasses = new List<ETCModuleClass>();
	}
}
