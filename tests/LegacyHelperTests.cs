// Parts 005, 007 and 008: the legacy helper keeps the V2.3 projects of legacy nodes in step with
// the project, run in-process through the plug-ins' own code as the program loads them.
using System;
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
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.GarnoRen;
using PELTELOR.ElreVia.LegacyHelper;
using V23IdeStandIn;
using Xunit;

namespace Tests
{
	public class LegacyHelperTests
	{
		static IObjectManager ObjectMgr => SystemInstances.ObjectMgr;

		static IMetaObject Add(IProject project, Guid parent, IObject obj, string stName)
		{
			return ObjectMgr.GetObjectToRead(project.Handle, ObjectMgr.AddObject(project.Handle, parent, Guid.NewGuid(), obj, stName));
		}

		static LegacyNode Node(IMetaObject mo) { return (LegacyNode)mo.Object; }
		static string Folder(IMetaObject mo) { return Path.GetDirectoryName(Node(mo).ProjectInfo.V23ProjectPath); }

		/// <summary>Opens the node's project in the V2.3 IDE and writes a program into it.</summary>
		static void RunDirty(IMetaObject mo)
		{
			Node(mo).Communication.OpenCodesysV23WithProject(mo, null);
			Node(mo).Communication.WriteObjectXml(CoDeSysObjectType.POU_OBJECT, "PLC_PRG", CoDeSysV23ObjectXmlHelper.GenerateEmptyPRGXML("PLC_PRG"));
		}

		static string[] ZipEntries(IMetaObject mo)
		{
			using (ZipArchive zip = new ZipArchive(new MemoryStream(Node(mo).V23Project)))
				return zip.Entries.Select(e => e.FullName).ToArray();
		}

		[Fact]
		public void FileSave_DialogListsRunningDirtyProjects_SavesTickedZipsEachFolderSavesProject()
		{
			IProject project = Host.NewProject();
			Guid plc = Add(project, Guid.Empty, new DeviceObject("1020 0815"), "PLC").ObjectGuid;
			IMetaObject a = Add(project, plc, new LegacyNode(), "Logic"), b = Add(project, plc, new LegacyNode(), "Logic"), c = Add(project, plc, new LegacyNode(), "Logic");
			RunDirty(a);
			RunDirty(b);
			string[] listed = null;
			Host.OnDialog<SaveV23ProjectsDialog>(dlg =>
			{
				TreeTableView view = Host.Find<TreeTableView>(dlg);
				listed = view.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
				System.Drawing.Rectangle row = view.Items[1].Bounds; // untick the second
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Y + row.Height / 2, 0) });
				Host.Find<Button>(dlg).PerformClick();
			});
			ToolStripMenuItem file = (ToolStripMenuItem)SystemInstances.FrameForm.MainMenuStrip.Items[0];
			file.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&Save").PerformClick();

			Assert.Equal(new[] { "Logic", "Logic_1" }, listed);
			Assert.False(V23Ide.Get(Node(a).ProjectInfo.V23ProjectPath).Dirty);
			Assert.True(V23Ide.Get(Node(b).ProjectInfo.V23ProjectPath).Dirty);
			Assert.Contains("PLC_PRG", File.ReadAllText(Node(a).ProjectInfo.V23ProjectPath));
			Assert.DoesNotContain("PLC_PRG", File.ReadAllText(Node(b).ProjectInfo.V23ProjectPath));
			Assert.Equal(new[] { "Logic.pro" }, ZipEntries(a));
			Assert.Equal(new[] { "Logic_1.pro" }, ZipEntries(b));
			Assert.Empty(ZipEntries(c));
			Assert.True(File.Exists(project.Path));
			Assert.False(project.Dirty);
		}

		[Fact]
		public void SaveAs_RefusedWhileV23Runs_ElseCopiesEachFolderBesideNewPathZipsAndSavesThere()
		{
			IProject project = Host.NewProject();
			Guid plc = Add(project, Guid.Empty, new DeviceObject("1020 0815"), "PLC").ObjectGuid;
			IMetaObject a = Add(project, plc, new LegacyNode(), "Logic");
			RunDirty(a);
			string stOldFolder = Folder(a), stOldPath = project.Path;
			StringWriter messages = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(messages);
			Host.OnDialog<Form>(box => box.Close());
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("6D0D9CC5-67A2-46fd-9D29-FDFA326321E5"), null);
			Console.SetError(error);
			Assert.Contains("Please close the V2.3 program", messages.ToString());
			Assert.Equal(stOldPath, project.Path);

			Node(a).Communication.SaveProject();
			Node(a).Communication.CloseCoDeSysV23();
			string stNewPath = Path.Combine(Path.GetDirectoryName(stOldPath), "New.project");
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("6D0D9CC5-67A2-46fd-9D29-FDFA326321E5"), new[] { stNewPath });
			Assert.Equal(stNewPath, project.Path);
			Assert.True(File.Exists(stNewPath));
			Assert.False(Directory.Exists(stOldFolder));
			Assert.Contains("PLC_PRG", File.ReadAllText(Path.Combine(Path.GetDirectoryName(stNewPath), "New__PLC__Logic", "Logic.pro")));
			Assert.Equal(new[] { "Logic.pro" }, ZipEntries(a));
		}

		[Fact]
		public void LegacyNode_UniqueNameAndFolder_RenameCheckedMovesFolder_DeviceChangeMarksOutOfDate_LoadUnzips_RemoveDeletes()
		{
			IProject project = Host.NewProject();
			Guid plc = Add(project, Guid.Empty, new DeviceObject("1020 0815"), "PLC").ObjectGuid;
			IMetaObject a = Add(project, plc, new LegacyNode(), "Logic"), b = Add(project, plc, new LegacyNode(), "Logic");
			Assert.Equal("Logic_1", b.Name);
			Assert.True(Directory.Exists(Folder(a)) && Directory.Exists(Folder(b)));
			Assert.Equal("Name is empty.", Assert.Throws<Exception>(() => ObjectMgr.RenameObject(project.Handle, b.ObjectGuid, " ")).Message);
			Assert.Equal("Name is not unique.", Assert.Throws<Exception>(() => ObjectMgr.RenameObject(project.Handle, b.ObjectGuid, "Logic")).Message);

			RunDirty(b);
			Node(b).Communication.SaveProject();
			Node(b).Communication.CloseCoDeSysV23();
			string stOldFolder = Folder(b);
			ObjectMgr.RenameObject(project.Handle, b.ObjectGuid, "Motor");
			string stMotorProject = Node(b).ProjectInfo.V23ProjectPath;
			Assert.False(Directory.Exists(stOldFolder));
			Assert.Equal("Motor.pro", Path.GetFileName(Directory.GetFiles(Folder(b)).Single()));

			Node(a).ProjectInfo.ConfigUpToDate = true;
			IMetaObject io = Add(project, plc, new DeviceObject("1020 0001"), "IO");
			ObjectMgr.SetObject(ObjectMgr.GetObjectToModify(project.Handle, io.ObjectGuid), true);
			Assert.False(Node(a).ProjectInfo.ConfigUpToDate);
			Assert.True(Node(a).ProjectInfo.ShowNotUpToDateDialog);

			string stPath = project.Path;
			project.Save();
			project.Close();
			Assert.False(File.Exists(stMotorProject));
			project = SystemInstances.Engine.Projects.OpenProject(stPath, true);
			Assert.Contains("PLC_PRG", File.ReadAllText(stMotorProject));
			ObjectMgr.RemoveObject(project.Handle, b.ObjectGuid);
			Assert.False(Directory.Exists(Path.GetDirectoryName(stMotorProject)));
		}

		[Fact]
		public void LegacyCommand_HelperPerformAndStopProgress_DriveHostProgress_ThenV23ProjectWritten()
		{
			IProject project = Host.NewProject();
			Guid plc = Add(project, Guid.Empty, new DeviceObject("1020 0815"), "PLC").ObjectGuid;
			IMetaObject a = Add(project, plc, new LegacyNode(), "Logic");
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{7E4A1C55-2B1D-4B8E-9C61-0F3A2D5B7E01}"), new[] { a.ObjectGuid.ToString() });
			Assert.Equal(new[] { "Create configuration: 2/3", "" }, LegacyCommand.StatusSeen);
			Assert.True(((LegacyCommand)SystemInstances.Engine.CommandManager.GetCommand(new Guid("{7E4A1C55-2B1D-4B8E-9C61-0F3A2D5B7E01}"))).Succeeded);
			Assert.True(File.Exists(Node(a).ProjectInfo.V23ProjectPath));
		}

		static IParameter Param(IProject project, Guid device, long lId) { return ((IDeviceObject)ObjectMgr.GetObjectToRead(project.Handle, device).Object).Connectors[0].HostParameterSet.GetParameter(lId); }

		[Fact]
		public void IoBusSafetyModule_AddedBelowSafetyCoupler_GetsSafetyModuleAndFParametersFromSdd_ToolOpened_KeptOverSaveAndOpen()
		{
			IProject project = Host.NewProject();
			Guid plc = DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100");
			Guid module = DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, plc, "0000 80FC"), "0000 9101");
			long[] ids = { 10894, 10900, 10901, 10902, 10903, 10904, 10905, 10906 };
			string[] expected = { "1", "8", "64", "1", "100", "150", "3166800171", "40977" }; // Safety_IOBus_Module.sdd.xml
			Assert.Equal(expected, ids.Select(id => Param(project, module, id).Value));
			Assert.Equal(new[] { Path.Combine(Program.Dir, "Devices", "Safety_IOBus_Module.sdd.xml"), SafetyFileAndDirHelper.GetBlobFilePath(module), "F-Parameter" }, _3S.CoDeSys.Safety.SafetyParameterTool.LastView);
			byte[] blob = File.ReadAllBytes(SafetyFileAndDirHelper.GetBlobFilePath(module));

			string stPath = project.Path;
			project.Save();
			project.Close();
			Directory.Delete(SafetyFileAndDirHelper.WORKFOLDER_PATH, true); // another start of the program has another one
			project = SystemInstances.Engine.Projects.OpenProject(stPath, true);
			Assert.True(ObjectMgr.ExistsAuxiliaryFileEntry(project.Handle, SafetyFileAndDirHelper.GetBlobFileName(module)) && ObjectMgr.ExistsAuxiliaryFileEntry(project.Handle, SafetyFileAndDirHelper.GetValFileName(module)));
			Assert.Equal(blob, File.ReadAllBytes(SafetyFileAndDirHelper.GetBlobFilePath(module)));
			Assert.True(File.Exists(SafetyFileAndDirHelper.GetValFilePath(module)));
			Assert.Equal(expected, ids.Select(id => Param(project, module, id).Value));
		}

		[Fact]
		public void ProfinetFModule_Added_GetsSafetyModuleAndFParameterRecordFromSdd()
		{
			IProject project = Host.NewProject();
			Guid master = DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100"), "1020 0080");
			Guid module = DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, master, "0000 0181"), "0000 0182");
			Assert.Equal("1", Param(project, module, 10894).Value);
			IParameter record = Param(project, module, 1024);
			Assert.Equal("100", record.SubElements[1].Value);
			Assert.Equal("[8, 64, 7, 208, 0, 7, 0, 125, 0, 0, 0, 0, 83, 63]", record.SubElements[3].Value); // PNIO_F_Module.sdd.xml
		}

		[Fact]
		public void GenerateXml_WellFormed_TaskConfigKeepsSiblingsAndReplacesSystemEvents()
		{
			foreach (string stXml in new[] {
				CoDeSysV23ObjectXmlHelper.GenerateGVLXML("GVL", "Globals", "VAR_GLOBAL x : INT; END_VAR", ObjectAccessLevels.ACCESS_LEVEL_READ),
				CoDeSysV23ObjectXmlHelper.GenerateStructXML("S", "", "TYPE S : STRUCT a : INT; END_STRUCT END_TYPE", ""),
				CoDeSysV23ObjectXmlHelper.GenerateFunctionXML("F", "Pous", new[] { "FUNCTION F : INT", "F := 1;" }, ""),
				CoDeSysV23ObjectXmlHelper.GenerateTargetSettingsXML("26"),
				CoDeSysV23ObjectXmlHelper.GenerateEmptyPRGXML("PLC_PRG") })
				System.Xml.Linq.XDocument.Parse(stXml);
			string stTasks = CoDeSysV23ObjectXmlHelper.GenerateTaskConfigXML("<task-list><task><name>Main</name></task><task><name>Fast</name></task><systemevent><calledpou>Old</calledpou><id>5</id></systemevent><debug-task><name>D</name></debug-task></task-list>", new[] { new CoDeSysTaskEntry("5", "New") });
			System.Xml.Linq.XElement tasks = System.Xml.Linq.XDocument.Parse(stTasks).Root;
			Assert.Equal(new[] { "task", "task", "systemevent", "debug-task" }, tasks.Elements().Select(e => e.Name.LocalName));
			Assert.Equal(new[] { "Main", "Fast" }, tasks.Elements("task").Select(e => (string)e.Element("name")));
			Assert.Equal("New", (string)tasks.Element("systemevent").Element("calledpou"));
		}

		[Fact]
		public void UniqueIdentifiers_LegacyNodesUniqueInProject_DevicesUniqueWithinTopLevelDevice()
		{
			IProject project = Host.NewProject();
			int h = project.Handle;
			IMetaObject plc = Add(project, Guid.Empty, new DeviceObject("1020 0815"), "PLC"), plc2 = Add(project, Guid.Empty, new DeviceObject("1020 0815"), "PLC2");
			Add(project, plc.ObjectGuid, new DeviceObject("1020 0001"), "IO");
			IMetaObject logic = Add(project, plc.ObjectGuid, new LegacyNode(), "Logic");
			Assert.False(CoDeSysV23CommunicationObjectsHelper.CheckUniqueIdentifier(h, "Logic"));
			Assert.False(CoDeSysV23CommunicationObjectsHelper.CheckUniqueIdentifier(h, ""));
			Assert.True(CoDeSysV23CommunicationObjectsHelper.CheckUniqueIdentifier(h, "IO"));
			Assert.True(CoDeSysV23CommunicationObjectsHelper.CheckUniqueIdentifier(h, "Logic", logic));
			Assert.Equal("Logic_1", CoDeSysV23CommunicationObjectsHelper.CreateUniqueIdentifier(h, "Logic"));
			Assert.Equal("Logic", CoDeSysV23CommunicationObjectsHelper.CreateUniqueIdentifier(h, logic));
			Assert.Equal("IO_1", ObjectHelper.CreateUniqueIdentifier(h, "IO", plc.ObjectGuid));
			Assert.Equal("IO", ObjectHelper.CreateUniqueIdentifier(h, "IO", plc2.ObjectGuid));
			Assert.True(ObjectHelper.CheckUniqueIdentifier(h, "Logic", plc.ObjectGuid));
			Assert.False(ObjectHelper.CheckUniqueIdentifier(h, "PLC", plc.ObjectGuid));
		}
	}
}
