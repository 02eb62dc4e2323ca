using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.DeviceObject;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// implements text and icon which are displayed in the message categories listview
	/// </summary>
	[TypeGuid("{F7055C0F-8545-4b4b-90E1-D2BC6EC9DF47}")]
	public class EtherCATMessageCategory : IMessageCategory
	{
		/// <summary>
		/// Lazily created on first access with no locking, so two threads reaching the getter
		/// together could each build an instance; only the last one assigned is kept.
		/// </summary>
		private static EtherCATMessageCategory s_instance;

		public static EtherCATMessageCategory Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance =  new EtherCATMessageCategory();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// text in the message category listview
		/// </summary>
		public string Text
		{
			// Fixed text; it does not vary with the UI language.
			get{ return "Ethercat";}
		}

		/// <summary>
		/// icon in the message category listview
		/// </summary>
		public System.Drawing.Icon Icon
		{
			// No icon is supplied, so the listview shows the category without one.
			get{ return null;}
		}
	}

	/// <summary>
	/// implements text and icon which are displayed in the messages listview
	/// </summary>
	[TypeGuid("{2E98107B-6B45-4b6b-AA0C-5A9574787E0E}")]
	public class EtherCATMessage : IMessage
	{
		private string _stMessage;//message text
		private Severity _severity;//message severity

		/// <summary>
		/// constructor of an EtherCATMessage.
		/// </summary>
		/// <param name="stMessage">message text</param>
		/// <param name="severity">message severity</param>
		public EtherCATMessage(string stMessage, Severity severity)
		{
			_stMessage = stMessage;
			_severity = severity;
		}

		//IMessage implementation

		/// <summary>
		/// project handle is unused
		/// </summary>
		public int ProjectHandle
		{
			// -1 with an empty object guid and position -1 means the message points at no project
			// object, so it cannot navigate to a source location.
			get{ return -1 ;}
		}

		/// <summary>
		/// object guid is unused
		/// </summary>
		public Guid ObjectGuid
		{
			get{ return Guid.Empty;}
		}

		/// <summary>
		/// position index is unused
		/// </summary>
		public long Position
		{
			get{ return -1 ;}
		}

		/// <summary>
		/// offset is unused
		/// </summary>
		public short PositionOffset
		{
			get{ return 0 ;}
		}

		/// <summary>
		/// item length
		/// </summary>
		public short Length
		{
			// Zero length together with zero offset marks no text span to highlight.
			get{ return 0 ;}
		}

		/// <summary>
		/// message text, returned by _stMessage
		/// </summary>
		public string Text
		{
			get{ return _stMessage ;}
		}

		/// <summary>
		/// message severity, returned by _severity
		/// </summary>
		public Severity Severity
		{
			get{ return _severity ;}
		}
	}
}
