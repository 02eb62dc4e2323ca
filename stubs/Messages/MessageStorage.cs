// Stand-in for the host platform: the message storage behind the message view.
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.Core.Messages
{
	public interface IMessageCategory
	{
		string Text { get; }
	}

	public interface IMessage
	{
		string Text { get; }
	}

	public interface IMessageStorage
	{
		void AddMessage(IMessageCategory category, IMessage message);
		void ClearMessages(IMessageCategory category);
		IMessage[] GetMessages(IMessageCategory category);
	}
}

namespace _3S.CoDeSys.Host
{
	using _3S.CoDeSys.Core.Messages;

	/// <summary>Keeps the messages of each category in the order they came.</summary>
	[SystemInterface("_3S.CoDeSys.Core.Messages.IMessageStorage")]
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E102}")]
	public class MessageStorage : IMessageStorage
	{
		private readonly Dictionary<IMessageCategory, List<IMessage>> _messages = new Dictionary<IMessageCategory, List<IMessage>>();

		public void AddMessage(IMessageCategory category, IMessage message)
		{
			List<IMessage> list;
			if (!_messages.TryGetValue(category, out list)) _messages[category] = list = new List<IMessage>();
			list.Add(message);
		}

		public void ClearMessages(IMessageCategory category) { _messages.Remove(category); }

		public IMessage[] GetMessages(IMessageCategory category)
		{
			List<IMessage> list;
			return _messages.TryGetValue(category, out list) ? list.ToArray() : new IMessage[0];
		}
	}
}
