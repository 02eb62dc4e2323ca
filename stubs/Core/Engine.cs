// Stand-in for the host platform: the engine, the branding interface and the main window.
using System;
using System.Drawing;
using System.Linq;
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

	/// <summary>The plug-in that brands the host: keys such as "ProductName", "Icon", "AboutDialog" (section null).</summary>
	public interface IOEMCustomizationProvider
	{
		bool HasValue(string stSection, string stKey);
		object GetValue(string stSection, string stKey);
	}

	/// <summary>The system instances of the host, found through the component manager.</summary>
	public static class SystemInstances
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
		private readonly IOEMCustomizationProvider _provider;

		public MainFrame()
		{
			ComponentManager manager = ComponentManager.Singleton;
			Guid[] providers = manager.GetActiveTypes(typeof(IOEMCustomizationProvider)).ToArray();
			if (providers.Length > 0) _provider = (IOEMCustomizationProvider)manager.CreateInstance(providers[0]);
			Text = _provider != null ? (string)_provider.GetValue(null, "ProductName") : manager.ActiveProfileName;
			if (_provider != null) Icon = (Icon)_provider.GetValue(null, "Icon");
			Size = new Size(800, 600);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem help = new ToolStripMenuItem("&Help");
			help.DropDownItems.Add("&About", null, OnAbout);
			menu.Items.Add(help);
			MainMenuStrip = menu;
			Controls.Add(menu);
		}

		public Form Form => this;

		private void OnAbout(object sender, EventArgs e)
		{
			Form dialog = _provider?.GetValue(null, "AboutDialog") as Form;
			if (dialog == null) return;
			using (dialog) dialog.ShowDialog(this);
		}
	}
}
