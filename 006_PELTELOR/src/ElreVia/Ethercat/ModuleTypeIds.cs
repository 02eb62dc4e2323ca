namespace PELTELOR.ElreVia.Ethercat {

	/// <summary>
	///The module type ids which are supported yet. Needed for the IEC language and the designtime.
	///</summary>
	internal abstract class ModuleTypeIds
	{
		protected ModuleTypeIds()	{}

		/// <summary>
		/// Fixed ids used by IEC code and at design time; changing them breaks existing references.
		/// </summary>
		public static readonly int EthMaster = 0x00000040;
		public static readonly int EthSlave = 0x00000041;
		public static readonly int PciMaster = 0x00000100;
		public static readonly int PciSlave = 0x00000101;
	}

}
