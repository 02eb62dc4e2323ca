// Stand-in for the host platform: the engine and the main window.
using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.Core
{
	public interface IEngine
	{
		void Initialize();
		IFrame Frame { get; set; }
		void Shutdown();
	}

	/// <summary>The system instances of the host, found through the component manager.</summary>
	public static partial class SystemInstances
	{
		public static IEngine Engine => (IEngine)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IEngine).FullName);
	}

}

namespace _3S.CoDeSys.Host
{
	[SystemInterface("_3S.CoDeSys.Core.IEngine")]
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E001}")]
	public class Engine : IEngine
	{
		public IFrame Frame { get; set; }

		public void Initialize()
		{
		}

		public void Shutdown()
		{
			Frame = null;
		}
	}
}

namespace _3S.CoDeSys.Core.Views
{
	public interface IFrame
	{
		Form Form { get; }
	}

	/// <summary>The main window.</summary>
	[TypeGuid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}")]
	public class MainFrame : Form, IFrame
	{
		public MainFrame()
		{
			Text = ComponentManager.Singleton.ActiveProfileName;
			Size = new System.Drawing.Size(800, 600);
		}

		public Form Form => this;
	}
}
