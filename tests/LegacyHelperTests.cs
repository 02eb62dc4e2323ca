// Parts 005, 007 and 008: the legacy helper keeps the V2.3 projects of legacy nodes in step with
// the project, run in-process through the plug-ins' own code as the program loads them, on part 009's
// legacy PLC logic node below the repository's PLC.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using IProject = _3S.CoDeSys.Core.IProject;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using DRAVEVIO.LegacyPLCNode;
using PELTELOR.ElreVia.GarnoRen;
using PELTELOR.ElreVia.LegacyHelper;
using V23IdeStandIn;
using Xunit;

namespace Tests
{
	public class LegacyHelperTests
	{
		static IObjectManager ObjectMgr => SystemInstances.ObjectMgr;
		/// <summary>
		/// Command GUIDs passed to ICommandManager2.ExecuteCommand: SAVEAS takes the new project
		/// path as its one argument, and CREATE takes the node's object GUID as a string.
		/// </summary>
		static readonly Guid SAVEAS = new Guid("6D0D9CC5-67A2-46fd-9D29-FDFA326321E5"), CREATE = new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}");

		/// <summary>Add device of the repository's PLC at the top; its legacy PLC logic node.</summary>
		static IMetaObject AddPlc(IProject project)
		{
			// Guid.Empty as the parent puts the PLC at the top of the device tree, and the
			// returned Guid is the PLC's own object.
			Guid plc = DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100");
			// The legacy node is the PLC's first child, ahead of the application's Plc Logic, so
			// First() picks it; a second call in one project yields a node named Logic_1.
			return ObjectMgr.GetObjectToRead(project.Handle, ObjectMgr.GetObjectToRead(project.Handle, plc).SubObjectGuids.First());
		}

		/// <summary>
		/// Reads the node again through the object manager, so later writes such as the zip stored
		/// by File &gt; Save are seen; mo only supplies the GUID, which the first test reuses in a
		/// reopened project.
		/// </summary>
		static LegacyPLCLogic Node(int nProject, IMetaObject mo) { return (LegacyPLCLogic)ObjectMgr.GetObjectToRead(nProject, mo.ObjectGuid).Object; }
		/// <summary>
		/// Uses the primary project, the one Host.NewProject created or the one opened last.
		/// </summary>
		static LegacyPLCLogic Node(IMetaObject mo) { return Node(SystemInstances.Engine.Projects.PrimaryProject.Handle, mo); }
		/// <summary>
		/// The node's folder is the directory of its .pro file; tests compare its files with the
		/// stored zip and check its removal on close.
		/// </summary>
		static string Folder(IMetaObject mo) { return Path.GetDirectoryName(Node(mo).ProjectInfo.V23ProjectPath); }

		/// <summary>Opens the node from the main window and adds a program in the V2.3 window.</summary>
		static V23Project RunDirty(IMetaObject mo)
		{
			// OpenNode answers the stale-configuration prompt with Yes, so the configuration is
			// created before the V2.3 window is returned.
			V23Project v23 = LegacyPlcNodeTests.OpenNode(mo);
			// Adding a POU named PLC_PRG leaves the V2.3 project dirty, which is what gets it
			// listed in the save dialog.
			v23.Window.Controls.Find("PouName", true)[0].Text = "PLC_PRG";
			Host.Find<FlowLayoutPanel>(v23.Window).Controls.OfType<Button>().Single(b => b.Text == "Add POU").PerformClick();
			return v23;
		}

		/// <summary>
		/// Sorted the same way as Files, so the two arrays can be compared with Assert.Equal; a
		/// node that never ran, like c in the first test, gives no entries.
		/// </summary>
		static string[] ZipEntries(IMetaObject mo)
		{
			// Disposing the archive also disposes the MemoryStream it reads.
			using (ZipArchive zip = new ZipArchive(new MemoryStream(Node(mo).V23Project)))
				return zip.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
		}

		/// <summary>
		/// Only top-level file names, so this matches ZipEntries only while the folder has no
		/// subfolders.
		/// </summary>
		static string[] Files(string stFolder) { return Directory.GetFiles(stFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray(); }

		/// <summary>File > Save, the legacy projects' dialog answered by the action.</summary>
		static void FileSave(Action<SaveV23ProjectsDialog> answer)
		{
			// The answer is registered before the click because the dialog is modal and the menu
			// click does not return until it is answered.
			Host.OnDialog(answer);
			MainWindowTests.Menu("&File", "&Save");
		}

		[Fact]
		public void FileSave_DialogListsRunningDirtyProjects_SavesTickedZipsEachFolder_CloseDeletesFolders_OpenUnzipsThem()
		{
			IProject project = Host.NewProject();
			// Nodes a and b are opened and changed, while c never runs, so the dialog can be
			// checked to list only running dirty projects.
			IMetaObject a = AddPlc(project), b = AddPlc(project), c = AddPlc(project);
			V23Project v23a = RunDirty(a), v23b = RunDirty(b);
			string[] listed = null;
			FileSave(dlg =>
			{
				TreeTableView view = Host.Find<TreeTableView>(dlg);
				listed = view.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
				// The second row is b's node, Logic_1, and unticking it leaves b unsaved, as the
				// asserts below show.
				System.Drawing.Rectangle row = view.Items[1].Bounds; // untick the second
				// OnMouseDown is protected, so reflection calls it directly with a left click 5
				// pixels into the row and halfway down.
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Y + row.Height / 2, 0) });
				// The dialog's button saves the rows that are still ticked.
				Host.Find<Button>(dlg).PerformClick();
			});

			// c is absent because it never ran.
			Assert.Equal(new[] { "Logic", "Logic_1" }, listed);
			Assert.False(v23a.Dirty);
			Assert.True(v23b.Dirty);
			Assert.Contains("PLC_PRG", File.ReadAllText(Node(a).ProjectInfo.V23ProjectPath));
			Assert.DoesNotContain("PLC_PRG", File.ReadAllText(Node(b).ProjectInfo.V23ProjectPath));
			Assert.Contains("Logic.pro", ZipEntries(a));
			Assert.Contains("Logic_1.pro", ZipEntries(b));
			Assert.Equal(Files(Folder(a)), ZipEntries(a));
			Assert.Equal(Files(Folder(b)), ZipEntries(b));
			// c was never opened, so its stored zip is empty.
			Assert.Empty(ZipEntries(c));
			Assert.True(File.Exists(project.Path));
			Assert.False(project.Dirty);

			// a is already saved, so after this it is the only running project and it is not
			// dirty.
			v23b.Window.Close(); // its change left unsaved
			// The folders are captured before the close, because Node reads from the primary
			// project.
			string[] folders = new[] { a, b, c }.Select(Folder).ToArray();
			string stPath = project.Path;
			MainWindowTests.Menu("&File", "&Close");
			Assert.False(v23a.Running);
			Assert.DoesNotContain(folders, Directory.Exists);
			// Opening the project again rebuilds each folder from its stored zip, including c's
			// folder from its empty zip.
			int nProject = SystemInstances.Engine.Projects.OpenProject(stPath, true).Handle;
			Assert.Contains("PLC_PRG", File.ReadAllText(Node(nProject, a).ProjectInfo.V23ProjectPath));
			Assert.DoesNotContain("PLC_PRG", File.ReadAllText(Node(nProject, b).ProjectInfo.V23ProjectPath));
			Assert.True(Directory.Exists(folders[2]));
		}

		[Fact]
		public void Close_LegacyProjectsDialogClosedUnanswered_KeepsV23ProjectOpenAndItsFolder()
		{
			IProject project = Host.NewProject();
			IMetaObject a = AddPlc(project);
			V23Project v23 = RunDirty(a);
			// Saving first leaves the V2.3 change as the only pending one.
			project.Save();
			string stFolder = Folder(a);
			// Closing the dialog without pressing a button abandons the project close.
			Host.OnDialog<SaveV23ProjectsDialog>(dlg => dlg.Close());
			MainWindowTests.Menu("&File", "&Close");
			Assert.True(v23.Running && v23.Dirty);
			Assert.True(File.Exists(Path.Combine(stFolder, "Logic.pro")));
		}

		[Fact]
		public void SaveAs_RefusedWhileV23Runs_ElseCopiesEachFolderBesideNewPathZipsAndSavesThere()
		{
			IProject project = Host.NewProject();
			IMetaObject a = AddPlc(project);
			V23Project v23 = RunDirty(a);
			string stOldFolder = Folder(a), stOldPath = project.Path;
			// The refusal message is read from Console.Error, and the box it shows is dismissed by
			// closing it.
			StringWriter messages = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(messages);
			Host.OnDialog<Form>(box => box.Close());
			try { MainWindowTests.Menu("&File", "Save &As..."); }
			finally { Console.SetError(error); }
			Assert.Contains("Please close the V2.3 program", messages.ToString());
			Assert.Equal(stOldPath, project.Path);

			// The V2.3 change is saved through the dialog and the window is closed, so Save As is
			// no longer refused.
			FileSave(dlg => Host.Find<Button>(dlg).PerformClick());
			v23.Window.Close();
			string stNewPath = Path.Combine(Path.GetDirectoryName(stOldPath), "New.project");
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(SAVEAS, new[] { stNewPath });
			Assert.Equal(stNewPath, project.Path);
			Assert.True(File.Exists(stNewPath));
			Assert.False(Directory.Exists(stOldFolder));
			// The new folder name joins the new project's name, the PLC's name and the node's name
			// with double underscores: New, AC500 PLC and Logic.
			string stNewFolder = Path.Combine(Path.GetDirectoryName(stNewPath), "New__AC500 PLC__Logic");
			Assert.Contains("PLC_PRG", File.ReadAllText(Path.Combine(stNewFolder, "Logic.pro")));
			// The stored zip was rebuilt from the folder beside the new path.
			Assert.Equal(Files(stNewFolder), ZipEntries(a));
			string stLeftFolder = Path.Combine(Path.GetDirectoryName(stNewPath), "Other__AC500 PLC__Logic");
			// A folder is created in advance at the name that the next Save As would use for the
			// node.
			Directory.CreateDirectory(stLeftFolder);
			File.WriteAllText(Path.Combine(stLeftFolder, "Logic.pro"), ""); // a file left at the next new name
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(SAVEAS, new[] { Path.Combine(Path.GetDirectoryName(stNewPath), "Other.project") });
			Assert.Contains("PLC_PRG", File.ReadAllText(Path.Combine(stNewFolder, "Logic.pro"))); // not copied over it, so the folder stays
		}

		[Fact]
		public void CreateConfigurationData_HelperCountsItsStepsInStatusLine_ThenEndsTheProgress()
		{
			IProject project = Host.NewProject();
			IMetaObject node = AddPlc(project);
			// The node is selected in the tree as well as passed by GUID, as when a user runs the
			// command from it.
			project.SelectSVNode(ObjectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			ToolStripStatusLabel status = ((MainFrame)SystemInstances.FrameForm).Status;
			List<string> seen = new List<string>();
			EventHandler record = (s, e) => seen.Add(status.Text);
			ICommand command = SystemInstances.Engine.CommandManager.GetCommand(CREATE);
			status.TextChanged += record;
			try { ((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(CREATE, new[] { node.ObjectGuid.ToString() }); }
			finally { status.TextChanged -= record; }
			// Each progress text reads the command's name, then "i/4" for i from 0 to 4, giving
			// five texts for four steps, from "0/4" before the first step to "4/4" after the last.
			Assert.Equal(Enumerable.Range(0, 5).Select(i => command.Name + ": " + i + "/4"), seen.Take(5)); // the command's four steps
			// The progress ends by clearing the status text.
			Assert.Equal("", seen.Last());
			Assert.True(((ICoDeSysV23CommunicationCommand)command).Succeeded);
		}

		/// <summary>
		/// Looks a parameter up by id in the host parameter set of the device's first connector;
		/// tests compare its Value string.
		/// </summary>
		static IParameter Param(IProject project, Guid device, long lId) { return ((IDeviceObject)ObjectMgr.GetObjectToRead(project.Handle, device).Object).Connectors[0].HostParameterSet.GetParameter(lId); }

		[Fact]
		public void IoBusSafetyModule_AddedBelowSafetyCoupler_GetsSafetyModuleAndFParametersFromSdd_ToolOpened_KeptOverSaveAndOpen()
		{
			IProject project = Host.NewProject();
			Guid plc = DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100");
			// The inner call adds a coupler below the PLC, and the module is then added below that
			// coupler.
			Guid module = DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, plc, "0000 80FC"), "0000 9101");
			long[] ids = { 10894, 10900, 10901, 10902, 10903, 10904, 10905, 10906 };
			string[] expected = { "1", "8", "64", "1", "100", "150", "3166800171", "40977" }; // Safety_IOBus_Module.sdd.xml
			Assert.Equal(expected, ids.Select(id => Param(project, module, id).Value));
			// LastView holds the arguments of the safety tool's last opening: the description
			// file, the module's blob path and the F-Parameter view.
			Assert.Equal(new[] { Path.Combine(Program.Dir, "Devices", "Safety_IOBus_Module.sdd.xml"), SafetyFileAndDirHelper.GetBlobFilePath(module), "F-Parameter" }, _3S.CoDeSys.Safety.SafetyParameterTool.LastView);
			byte[] blob = File.ReadAllBytes(SafetyFileAndDirHelper.GetBlobFilePath(module));

			string stPath = project.Path;
			project.Save();
			project.Close();
			// Removing the work folder makes the reopen restore the blob and val files from the
			// project's auxiliary file entries instead of finding them left on disk.
			Directory.Delete(SafetyFileAndDirHelper.WORKFOLDER_PATH, true); // another start of the program has another one
			project = SystemInstances.Engine.Projects.OpenProject(stPath, true);
			Assert.True(ObjectMgr.ExistsAuxiliaryFileEntry(project.Handle, SafetyFileAndDirHelper.GetBlobFileName(module)) && ObjectMgr.ExistsAuxiliaryFileEntry(project.Handle, SafetyFileAndDirHelper.GetValFileName(module)));
			Assert.Equal(blob, File.ReadAllBytes(SafetyFileAndDirHelper.GetBlobFilePath(module)));
			Assert.True(File.Exists(SafetyFileAndDirHelper.GetValFilePath(module)));
			// The parameter values survive the save and the reopen.
			Assert.Equal(expected, ids.Select(id => Param(project, module, id).Value));
		}

		[Fact]
		public void ProfinetFModule_Added_GetsSafetyModuleAndFParameterRecordFromSdd()
		{
			IProject project = Host.NewProject();
			Guid master = DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100"), "1020 0080");
			Guid module = DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, master, "0000 0181"), "0000 0182");
			Assert.Equal("1", Param(project, module, 10894).Value);
			// Parameter 1024 is a record, and its SubElements are read here by position.
			IParameter record = Param(project, module, 1024);
			Assert.Equal("100", record.SubElements[1].Value);
			Assert.Equal("[8, 64, 7, 208, 0, 7, 0, 125, 0, 0, 0, 0, 83, 63]", record.SubElements[3].Value); // PNIO_F_Module.sdd.xml
		}

		[Fact]
		public void GenerateXml_WellFormed_TaskConfigKeepsSiblingsAndReplacesSystemEvents()
		{
			// XDocument.Parse throws on malformed output, which fails the test for that generator.
			foreach (string stXml in new[] {
				CoDeSysV23ObjectXmlHelper.GenerateGVLXML("GVL", "Globals", "VAR_GLOBAL x : INT; END_VAR", ObjectAccessLevels.ACCESS_LEVEL_READ),
				CoDeSysV23ObjectXmlHelper.GenerateStructXML("S", "", "TYPE S : STRUCT a : INT; END_STRUCT END_TYPE", ""),
				CoDeSysV23ObjectXmlHelper.GenerateFunctionXML("F", "Pous", new[] { "FUNCTION F : INT", "F := 1;" }, ""),
				CoDeSysV23ObjectXmlHelper.GenerateTargetSettingsXML("26"),
				CoDeSysV23ObjectXmlHelper.GenerateEmptyPRGXML("PLC_PRG") })
				System.Xml.Linq.XDocument.Parse(stXml);
			// The input holds two tasks, a system event calling Old with id 5, and a debug task,
			// and one entry maps id 5 to New.
			string stTasks = CoDeSysV23ObjectXmlHelper.GenerateTaskConfigXML("<task-list><task><name>Main</name></task><task><name>Fast</name></task><systemevent><calledpou>Old</calledpou><id>5</id></systemevent><debug-task><name>D</name></debug-task></task-list>", new[] { new CoDeSysTaskEntry("5", "New") });
			System.Xml.Linq.XElement tasks = System.Xml.Linq.XDocument.Parse(stTasks).Root;
			// Sibling order is kept: the tasks and the debug task stay, and the system event is
			// replaced in place.
			Assert.Equal(new[] { "task", "task", "systemevent", "debug-task" }, tasks.Elements().Select(e => e.Name.LocalName));
			Assert.Equal(new[] { "Main", "Fast" }, tasks.Elements("task").Select(e => (string)e.Element("name")));
			Assert.Equal("New", (string)tasks.Element("systemevent").Element("calledpou"));
		}

		[Fact]
		public void UniqueNames_LegacyNodesUniqueInProjectEachWithItsFolder_DeviceRenameUniqueWithinTopLevelDevice()
		{
			IProject project = Host.NewProject();
			IMetaObject a = AddPlc(project), b = AddPlc(project);
			// The two nodes get unique names across the project, even though each sits below its
			// own PLC.
			Assert.Equal(new[] { "Logic", "Logic_1" }, new[] { a, b }.Select(n => ObjectMgr.GetMetaObjectStub(project.Handle, n.ObjectGuid).Name));
			Assert.NotEqual(Folder(a), Folder(b));
			Assert.True(Directory.Exists(Folder(a)) && Directory.Exists(Folder(b)));
			// A device is added below a's PLC; the rename further down reuses its name for a
			// device below the other PLC.
			DeviceRepository.AddDevice(project.Handle, a.ParentObjectGuid, "1020 0032");
			Guid profinet = DeviceRepository.AddDevice(project.Handle, b.ParentObjectGuid, "1020 0080");
			Assert.Equal("Name is not unique.", Assert.Throws<Exception>(() => ObjectMgr.RenameObject(project.Handle, profinet, "AC500 PLC_1")).Message); // its own PLC's name
			ObjectMgr.RenameObject(project.Handle, profinet, "AC500 PROFIBUS master"); // the name of a device below the other PLC
			// A name already taken below another top-level device is accepted, so names only need
			// to be unique within one top-level device.
			Assert.Equal("AC500 PROFIBUS master", ObjectMgr.GetMetaObjectStub(project.Handle, profinet).Name);
		}
	}
}
