/*
 * A plain up/download record with public mutable fields for sizes, offset, payload and file names.
 */
namespace PELTELOR.ElreVia.Ethercat
{
	internal class ETCUpDownload
	{
		internal enum Response : byte
		{
			ReadResponse		= 1,
			WriteResponse		= 2,
			ErrorResponse		= 3
		}

		public uint	uiPassword;
		public Response	byResponse;
		public uint	uiCompleteDataSize;
		public uint	uiPacketOffset;
		public ushort	uiPacketSize;
		public byte []	byData;
		/// <summary>
		/// Both file names start empty rather than null.
		/// </summary>
		public string	stFoeFileName = string.Empty;
		public string	stFilename = string.Empty;
	}
}
