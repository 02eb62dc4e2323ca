using System;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
	/// <summary>
	/// PROFIBUS figures for the target rotation time (TTR) of a master.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// The baud rates a PROFIBUS master runs at, in bit/s.
		/// </summary>
		public static readonly int[] BaudrateValues = { 9600, 19200, 45450, 93750, 187500, 500000, 1500000, 3000000, 6000000, 12000000 };

		/// <summary>
		/// Index of a baud rate in BaudrateValues; a rate not in the table counts as 1500000.
		/// </summary>
		public static int GetBaudrateIndex(int iBaudrate)
		{
			int iIndex = Array.IndexOf(BaudrateValues, iBaudrate);
			return iIndex < 0 ? Array.IndexOf(BaudrateValues, 1500000) : iIndex;
		}

		/// <summary>
		/// Bit times one slave adds to the TTR: request and response telegram heads (2 x 9
		/// characters of 11 bits) and the slave's minimum interval.
		/// </summary>
		public static int GetSlaveValue(int iMinSlaveInterval)
		{
			return 2 * 9 * 11 + iMinSlaveInterval;
		}
	}
}
