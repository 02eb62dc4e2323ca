using System;
using System.Collections;

namespace PELTELOR.ElreVia.LegacyHelper
{
	/// <summary>
	/// Parameter Id for specified devices
	/// </summary>
	public static class ParameterID
	{
		/// <summary>
		/// Parameter Id of module for safety
		/// </summary>
		public const int FPARAMETERID = 1024;

		/// <summary>
		/// reference to file offset + file length
		/// </summary>
		public const int ETHERCATPARAMETER_OFFSET_TO_FILE = 1;

		/// <summary>
		/// legth + CRC
		/// </summary>
		public const int ETHERCATPARAMETER_LENGTH_OF_FILE = 2;

		/// <summary>
		/// Profinet ModuleParameter
		/// </summary>
		public const int PNMODULEPARAMETER = 513;

        /// <summary>
        /// Profinet Parameter Set 514 (Parameter Set Slave Parameter)
        /// </summary>
	    public const int PNSLAVEPARAMEX = 514;
		
		/// <summary>
		/// Profibus DPV1 IOM safety (external extension of DPV1 parametrierung)
		/// </summary>
		public const int PBEXTPRMDATA = (int)0x50001;
		
		/// <summary>
		/// Profibus ipar config (configdata from slaveconfiguration GO page)
		/// </summary>
		public const int PBCONFIGDATA = (int)0x50000;

		/// <summary>
		/// Offset of ModuleParameters (altering since ipar structure) is defined as 513 in encodings.xml
		/// </summary>
		public const int PN_MODULEPARAMETER = 513;

		/// <summary>
		///  Number of input and output bytes is defined as 768 (0x0300), must be like encodings.xml
		/// </summary>
	    public const int PN_NUMBERINPUTSOUTPUTS = 768; // (encodings.xml)

	    /// <summary>
		/// Parameter for safety master: Module defined as fail-safe
		/// </summary>
		public const int IGNOREMODULE = 10600;

		/// <summary>
		/// Parameter for safety master: Show an error in the error LED
		/// </summary>
		public const int ERRORLED = 0x3D;

		/// <summary>
		/// Parameter for safety master: Use Fail-Safe values
		/// </summary>
		public const int FAILSAFE = 600;

		/// <summary>
		/// Parameter for safety module: Safety module parameter
		/// </summary>
		public const long SAFETYMODULE = 10894;
			
		/// <summary>
		/// Parameter for safety module: Protocol type of the safety commmunication
		/// </summary>
		public const long PROTOCOLTYPE = 10895;
			
		/// <summary>
		/// Parameter ID for safety module: used in IPAR (only used for FBHead)
		/// </summary>			
		public const int PARAMETERID_PSDESTADDR_INIPAR = 10896;
			
		/// <summary>
		/// Parameter ID for safety module: FFlag1 of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSFLAG1	= 10900;	// PSFlag1
			
		/// <summary>
		/// Parameter ID for safety module: FFlag2 of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSFLAG2 = 10901;	// PSFlag2
			
		/// <summary>
		/// Parameter ID for safety module: SourceAdd of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSSOURCEADD = 10902;	// PSSourceAdd
			
		/// <summary>
		/// Parameter ID for safety module: DestAdd of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSDESTADD = 10903;								// PSDestAdd
			
		/// <summary>
		/// Parameter ID for safety module: WdTime of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSWDTIME = 10904;								// PSWdTime
			
		/// <summary>
		/// Parameter ID for safety module: IParCrc of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSIPARCRC = 10905;	// PSIParCrc
			
		/// <summary>
		/// Parameter ID for safety module: FParCrc of F-Parameter
		/// </summary>			
		public const long PARAMETERID_PSFPARCRC = 10906;							// PSFParCrc

        /// <summary>
        /// Parameter ID für Invisible Input in Safety-Programm
        /// </summary>
        public const int Param_Min_Input_Invisible = 7600;

        /// <summary>
        /// Parameter ID für Invisible Input in Safety-Programm
        /// </summary>
        public const int Param_Max_Input_Invisible = 7649;

        /// <summary>
        /// Parameter ID für Invisible Output in Safety-Programm
        /// </summary>
        public const int Param_Min_Output_Invisible = 8600;

        /// <summary>
        /// Parameter ID für Invisible Output in Safety-Programm
        /// </summary>
        public const int Param_Max_Output_Invisible = 8649;

		/// <summary>
		/// IsSafetyParameter returns true, if the specified parameter ID is defined for safety
		/// </summary>
		/// <param name="nParameterId">Parameter ID</param>
		/// <returns>true, if the specified parameter ID is defined for safety</returns>
		public static bool IsSafetyParaemter(long nParameterId)
		{
			// A boxed long is compared by value, so an int argument widened to long still matches.
			// The list is rebuilt on every call.
			ArrayList coll = new ArrayList(SAFETYPARAMETER);
			return coll.Contains(nParameterId);
		}

		/// <summary>
		/// Array of all safeity parameters
		/// </summary>
		private static long[] SAFETYPARAMETER = {
			PARAMETERID_PSFLAG1,
			PARAMETERID_PSFLAG2,
			PARAMETERID_PSSOURCEADD,
			PARAMETERID_PSDESTADD,
			PARAMETERID_PSWDTIME,
			PARAMETERID_PSIPARCRC,
			PARAMETERID_PSFPARCRC
		};

	}
}
