// Stand-in for the host platform: the message storage and the message view of the main window.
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
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using _3S.CoDeSys.Core;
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
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public void ClearMessages(IMessageCategory category) { _messages.Remove(category); Changed?.Invoke(this, EventArgs.Empty); }

		public event EventHandler Changed;

		/// <summary>Each message as "category: text".</summary>
		public string[] Lines => _messages.SelectMany(p => p.Value.Select(m => p.Key.Text + ": " + m.Text)).ToArray();

		public IMessage[] GetMessages(IMessageCategory category)
		{
			List<IMessage> list;
			return _messages.TryGetValue(category, out list) ? list.ToArray() : new IMessage[0];
		}
	}

	/// <summary>The message view below the project tree: the messages of all categories.</summary>
	public class MessageView : ListBox
	{
		public MessageView()
		{
			Dock = DockStyle.Bottom;
			Height = 100;
			MessageStorage storage = (MessageStorage)SystemInstances.MessageStorage;
			storage.Changed += (s, e) => { Items.Clear(); Items.AddRange(storage.Lines); };
		}
	}
}
