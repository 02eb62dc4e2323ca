// Helpers for in-process tests: start the program's plug-ins as the program does (once per test
// run), open a new project, and drive the modal dialogs a command shows.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Views;
using V23IdeStandIn;

namespace Tests
{
	public static class Host
	{
		private static bool s_bStarted;

		public static void Start()
		{
			if (s_bStarted) return;
			s_bStarted = true;
			ComponentManager5 componentMgr = new ComponentManager5();
			bool bActivationNeeded;
			componentMgr.InitializePlugInCache(null, out bActivationNeeded);
			componentMgr.ActiveProfileName = Program.PROFILE;
			componentMgr.CreateSystemInstances(null);
			SystemInstances.Engine.Initialize();
			SystemInstances.Engine.Frame = (IFrame)componentMgr.CreateInstance(new Guid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}"));
			SystemInstances.FrameForm.Text = "In-process tests"; // not found as the program's window by the process tests
		}

		/// <summary>Closes the primary project and creates a new one in a new folder.</summary>
		public static IProject NewProject()
		{
			Start();
			foreach (V23Project project in V23Ide.Projects.Values) project.Running = false; // the user closed the V2.3 IDE
			SystemInstances.Engine.Projects.PrimaryProject?.Close();
			string stDir = Path.Combine(Path.GetTempPath(), "DravevioTests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(stDir);
			return SystemInstances.Engine.Projects.CreateProject(Path.Combine(stDir, "Line.project"), true);
		}

		/// <summary>Runs the action on the first shown form of type T, once one is shown.</summary>
		public static void OnDialog<T>(Action<T> action) where T : Form
		{
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
				if (form == null) return;
				timer.Dispose();
				action(form);
			};
			timer.Start();
		}

		public static T Find<T>(Control parent) where T : Control
		{
			return parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
		}
	}
}
