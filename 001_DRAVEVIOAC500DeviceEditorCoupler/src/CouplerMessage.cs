using System;
using _3S.CoDeSys.Core.Messages;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
	/// <summary>
	/// A message of the coupler editors about one device, kept in the host's message storage.
	/// </summary>
	public class CouplerMessage : IMessage
	{
		public CouplerMessage(string stText, Guid objectGuid)
		{
			Text = stText;
			ObjectGuid = objectGuid;
		}

		public string Text { get; }

		public Guid ObjectGuid { get; }
	}

	/// <summary>
	/// The message category of the coupler editors.
	/// </summary>
	public class CouplerMessageCategory : IMessageCategory
	{
		public static readonly CouplerMessageCategory Message = new CouplerMessageCategory();

		public string Text
		{
			get { return "Couplers"; }
		}
	}
}
