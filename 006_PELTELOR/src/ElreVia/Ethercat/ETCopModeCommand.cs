/*
 * Wraps one OpModes value that is fixed at construction, since opMode has no setter.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	internal class ETCopModeCommand
	{
		internal enum OpModes : byte
		{
			Init			= 0x01,
			Preop			= 0x02,
			Bootstrap		= 0x03,
			SafeOp			= 0x04,
			/// <summary>
			/// Operational is 0x08, not 5.
			/// </summary>
			Operational		= 0x08
		}

		OpModes _opmode;
		public ETCopModeCommand(OpModes opmode)
		{
			_opmode= opmode;
		}

		public OpModes opMode
		{
			get
			{
				return _opmode;
			}
		}
	}
}
