// Stand-in for the host platform: the engine, the branding interface, messages, progress and the main window.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.Core
{
	public partial interface IEngine
	{
		void Initialize();
		IFrame Frame { get; set; }
		IProjectManager Projects { get; }
		ICommandManager CommandManager { get; }
		IMessageService MessageService { get; }
		IEditorManager EditorManager { get; }
		EngineResourceManager ResourceManager { get; }
		/// <summary>Starts a lengthy operation; the callback reports its tasks and steps.</summary>
		IProgressCallback StartLengthyOperation();
		void Shutdown();
	}

	/// <summary>The plug-in that brands the host: keys such as "ProductName", "Icon", "AboutDialog" (section null).</summary>
	public interface IOEMCustomizationProvider
	{
		bool HasValue(string stSection, string stKey);
		object GetValue(string stSection, string stKey);
	}

	public partial interface IMessageService
	{
		void Error(string stMessage);
		void Information(string stMessage);
	}

	public interface IProgressCallback
	{
		bool Abortable { get; set; }
		void NextTask(string stTask, int nSteps, string stDetail);
		void TaskProgress(string stDetail, int nSteps);
		void Finish();
	}

	/// <summary>The system instances of the host, found through the component manager.</summary>
	public static class SystemInstances
	{
		private static T Get<T>() { return (T)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(T).FullName); }
		public static IEngine Engine => Get<IEngine>();
		public static IObjectManager ObjectMgr => Get<IObjectManager>();
		public static ILanguageModelManager LanguageModelMgr => Get<ILanguageModelManager>();
		public static Messages.IMessageStorage MessageStorage => Get<Messages.IMessageStorage>();
		public static Online.IOnlineManager OnlineMgr => Get<Online.IOnlineManager>();
		public static Form FrameForm => Engine.Frame?.Form;
	}

	/// <summary>Shows each message in a message box over the main window.</summary>
	public partial class MessageService : IMessageService
	{
		public void Error(string stMessage) { Show(stMessage, MessageBoxIcon.Error); }
		public void Information(string stMessage) { Show(stMessage, MessageBoxIcon.Information); }

		private static void Show(string stMessage, MessageBoxIcon icon)
		{
			Console.Error.WriteLine(icon + ": " + stMessage);
			MessageBox.Show(SystemInstances.FrameForm, stMessage, icon.ToString(), MessageBoxButtons.OK, icon);
		}
	}

	/// <summary>Counts the steps of the current task and shows them in the main window's status line.</summary>
	public class ProgressCallback : IProgressCallback
	{
		public bool Abortable { get; set; }
		public string Task { get; private set; }
		public int Steps { get; private set; }
		public int Done { get; private set; }
		public bool Finished { get; private set; }

		public void NextTask(string stTask, int nSteps, string stDetail) { Task = stTask; Steps = nSteps; Done = 0; Show(); }
		public void TaskProgress(string stDetail, int nSteps) { Done += nSteps; Show(); }
		public void Finish() { Finished = true; Show(); }

		private void Show()
		{
			MainFrame frame = SystemInstances.Engine.Frame as MainFrame;
			if (frame != null) frame.Status.Text = Finished ? string.Empty : string.Format("{0}: {1}/{2}", Task, Done, Steps);
		}
	}
}

namespace _3S.CoDeSys.Host
{
	[SystemInterface("_3S.CoDeSys.Core.IEngine")]
	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E001}")]
	public partial class Engine : IEngine
	{
		public IFrame Frame { get; set; }
		public IProjectManager Projects => (IProjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IProjectManager).FullName);
		public ICommandManager CommandManager => (ICommandManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICommandManager).FullName);
		public IMessageService MessageService { get; } = new MessageService();
		public IEditorManager EditorManager { get; } = new EditorManager();
		public EngineResourceManager ResourceManager { get; } = new EngineResourceManager();
		/// <summary>The callback of the lengthy operation started last.</summary>
		public ProgressCallback LengthyOperation { get; private set; }

		public IProgressCallback StartLengthyOperation() { return LengthyOperation = new ProgressCallback(); }

		/// <summary>
		/// Initialize has an empty body in this stub, so no start-up work of the host platform's
		/// engine happens on this call.
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// Shutdown in this stub only clears Frame; it does not close the primary project, and it
		/// does not release the services that Projects, CommandManager or the component manager
		/// hand out.
		/// </summary>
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
		/// <summary>The view of the editor area.</summary>
		IView ActiveView { get; }
	}

	/// <summary>The main window: the File menu, the project tree and a status line.</summary>
	[TypeGuid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}")]
	public partial class MainFrame : Form, IFrame
	{
		private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left, Width = 250, HideSelection = false };
		public readonly ToolStripStatusLabel Status = new ToolStripStatusLabel();
		private readonly Panel _editor = new Panel { Dock = DockStyle.Fill };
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
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&New...", null, (s, e) => AskPath(new SaveFileDialog(), p => SystemInstances.Engine.Projects.CreateProject(p, true)));
			file.DropDownItems.Add("&Open...", null, (s, e) => AskPath(new OpenFileDialog(), p => SystemInstances.Engine.Projects.OpenProject(p, true)));
			file.DropDownItems.Add("&Save", null, (s, e) => Execute(typeof(SaveCommand)));
			file.DropDownItems.Add("Save &As...", null, (s, e) => Execute(typeof(SaveAsCommand)));
			file.DropDownItems.Add("&Close", null, (s, e) => SystemInstances.Engine.Projects.PrimaryProject?.Close());
			file.DropDownItems.Add("E&xit", null, (s, e) => Close());
			menu.Items.Add(file);
			ToolStripMenuItem addDevice = new ToolStripMenuItem("&Add device");
			addDevice.DropDownItems.Add("-");
			addDevice.DropDownOpening += (s, e) => FillAddDevice(addDevice);
			ToolStripMenuItem import = new ToolStripMenuItem("&Import device description");
			foreach (Guid converter in manager.GetActiveTypes(typeof(DeviceObject.IDeviceDescriptionConverterFactory)))
			{
				DeviceObject.IDeviceDescriptionConverterFactory factory = (DeviceObject.IDeviceDescriptionConverterFactory)manager.CreateInstance(converter);
				import.DropDownItems.Add(factory.Name + "...", null, (s, e) => AskPath(new OpenFileDialog(), factory.FileFilter, p => Host.DeviceRepository.Import(factory, p)));
			}
			ToolStripMenuItem project = new ToolStripMenuItem("&Project", null, addDevice, import);
			project.DropDownItems.Add("&Build", null, (s, e) => Host.Compiler.Build(SystemInstances.Engine.Projects.PrimaryProject?.ActiveApplication ?? Guid.Empty));
			project.DropDownItems.Add("&Update device...", null, OnUpdateDevice);
			project.DropDownItems.Add("S&can for devices", null, OnScan);
			menu.Items.Add(project);
			ToolStripMenuItem online = new ToolStripMenuItem("&Online");
			online.DropDownItems.Add("&Login", null, (s, e) => OnActiveApplication(((Online.OnlineManager)SystemInstances.OnlineMgr).Login));
			online.DropDownItems.Add("Log&out", null, (s, e) => OnActiveApplication(((Online.OnlineManager)SystemInstances.OnlineMgr).Logout));
			menu.Items.Add(online);
			ToolStripMenuItem help = new ToolStripMenuItem("&Help");
			help.DropDownItems.Add("&About", null, OnAbout);
			menu.Items.Add(help);
			StatusStrip status = new StatusStrip();
			status.Items.Add(Status);
			Controls.Add(_editor);
			Controls.Add(_tree);
			Controls.Add(new Host.MessageView());
			Controls.Add(menu);
			Controls.Add(status);
			MainMenuStrip = menu;
			_tree.AfterSelect += OnAfterSelect;
			_tree.NodeMouseDoubleClick += (s, e) => OpenDevice((Guid)e.Node.Tag);
			InitTree();
			Application.Idle += (s, e) => FillTree();
			FormClosing += (s, e) => SystemInstances.Engine.Projects.PrimaryProject?.Close(); // exiting closes the project, as the host does
		}

		public Form Form => this;
		public IView ActiveView => new EditorAreaView(_editor);

		private void OnAbout(object sender, EventArgs e)
		{
			Form dialog = _provider?.GetValue(null, "AboutDialog") as Form;
			if (dialog == null) return;
			using (dialog) dialog.ShowDialog(this);
		}

		/// <summary>The devices of the repository, imported ones included; a device refused below the selection is told with the reason.</summary>
		private void FillAddDevice(ToolStripMenuItem addDevice)
		{
			addDevice.DropDownItems.Clear();
			foreach (var device in Host.DeviceRepository.Devices)
				addDevice.DropDownItems.Add(device.Value, null, (s, e) => Run(() => Host.DeviceRepository.AddDevice(SystemInstances.Engine.Projects.PrimaryProject.Handle, Selected, device.Key)));
		}

		/// <summary>Online > Login / Logout: the primary project's active application, if it has one.</summary>
		private static void OnActiveApplication(Action<Guid> action)
		{
			Guid application = SystemInstances.Engine.Projects.PrimaryProject?.ActiveApplication ?? Guid.Empty;
			if (application != Guid.Empty) action(application);
		}

		private void AskPath(FileDialog dlg, Action<string> open) { AskPath(dlg, "Project (*.project)|*.project", open); }

		private void AskPath(FileDialog dlg, string stFilter, Action<string> open)
		{
			dlg.Filter = stFilter;
			using (dlg)
				if (dlg.ShowDialog(this) == DialogResult.OK) open(dlg.FileName);
			_tree.Focus(); // the tree takes the keys after a file dialog (under Mono a clicked row stayed grey and took none)
		}

		private static void Execute(Type command)
		{
			Guid guid = command.GetCustomAttribute<TypeGuidAttribute>().Guid;
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(guid, null);
		}

		private string _stShown = string.Empty;

		/// <summary>Shows the primary project's objects under their parents, when they changed.</summary>
		private void FillTree()
		{
			IProject project = SystemInstances.Engine?.Projects?.PrimaryProject;
			Guid[] guids = project == null ? new Guid[0] : SystemInstances.ObjectMgr.GetAllObjects(project.Handle);
			IMetaObjectStub[] stubs = guids.Select(g => SystemInstances.ObjectMgr.GetMetaObjectStub(project.Handle, g)).ToArray();
			string stShown = string.Join("|", stubs.Select(m => m.ObjectGuid + m.Name + m.ParentObjectGuid));
			if (stShown == _stShown) return;
			_stShown = stShown;
			_tree.BeginUpdate();
			_tree.Nodes.Clear();
			AddNodes(_tree.Nodes, stubs, Guid.Empty);
			_tree.ExpandAll();
			_tree.EndUpdate();
			_tree.SelectedNode = _tree.Nodes.Find(Selected.ToString(), true).FirstOrDefault(); // the project's selection; a new or opened project has none
		}

		/// <summary>A node for each object below the parent, each with the nodes of its children (in the object manager's order a child can come before its parent).</summary>
		private static void AddNodes(TreeNodeCollection nodes, IMetaObjectStub[] stubs, Guid parentGuid)
		{
			foreach (IMetaObjectStub stub in stubs.Where(m => m.ParentObjectGuid == parentGuid))
			{
				TreeNode node = nodes.Add(stub.ObjectGuid.ToString(), stub.Name);
				node.Tag = stub.ObjectGuid;
				AddNodes(node.Nodes, stubs, stub.ObjectGuid);
			}
		}

		/// <summary>Shows the device editor of a device object in the editor area.</summary>
		public void OpenDevice(Guid objectGuid)
		{
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			if (OpenExternal(project.Handle, objectGuid)) return;
			if (!(SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, objectGuid).Object is DeviceObject.IDeviceObject)) return;
			foreach (Control old in _editor.Controls.Cast<Control>().ToArray()) old.Dispose();
			_editor.Controls.Add(new Host.DeviceEditorView(project.Handle, objectGuid));
		}

		private void OnAfterSelect(object sender, TreeViewEventArgs e)
		{
			Project project = (Project)SystemInstances.Engine.Projects.PrimaryProject;
			project.Selection.Clear();
			project.Selection.Add((Guid)e.Node.Tag);
		}
	}
}
