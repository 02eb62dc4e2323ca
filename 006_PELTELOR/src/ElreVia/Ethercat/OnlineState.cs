using System;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// The application through which an editor is online; Guid.Empty when it is offline.
	/// </summary>
	internal class OnlineState
	{
		public Guid OnlineApplication = Guid.Empty;
	}
}
