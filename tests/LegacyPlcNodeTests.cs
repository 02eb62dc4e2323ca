// Part 009: the legacy PLC logic node, run in-process through the plug-ins' own code as the
// program loads them, on devices from the stand-in's repository.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using DRAVEVIO.LegacyPLCNode;
using PELTELOR.ElreVia.GarnoRen;
using PELTELOR.ElreVia.LegacyHelper;
using V23IdeStandIn;
using IProject = _3S.CoDeSys.Core.IProject;
using Xunit;

namespace Tests
{
	public class LegacyPlcNodeTests
	{
		static IObjectManager ObjectMgr => SystemInstances.ObjectMgr;

		/// <summary>A new project with the PLC of the repository and its legacy PLC logic node (its first child, before the Plc Logic of its application).</summary>
		internal static IMetaObject NewPlc(out Guid plc)
		{
			IProject project = Host.NewProject();
			plc = DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100");
			return ObjectMgr.GetObjectToRead(project.Handle, ObjectMgr.GetObjectToRead(project.Handle, plc).SubObjectGuids.First());
		}

		[Fact]
		public void AddPlc_CreatesNodeBelow_SecondNodeRefused_CheckNameRefusesNonAsciiAndReservedNames()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			LegacyPLCLogic logic = Assert.IsType<LegacyPLCLogic>(node.Object);
			Assert.Equal("AC500 PLC", logic.DeviceName);
			Assert.Throws<InvalidOperationException>(() => ObjectMgr.AddObject(node.ProjectHandle, plc, Guid.NewGuid(), new LegacyPLCLogic(), "Logic2"));
			Assert.Equal(new[] { "Logic", "Plc Logic" }, ObjectMgr.GetObjectToRead(node.ProjectHandle, plc).SubObjectGuids.Select(g => ObjectMgr.GetMetaObjectStub(node.ProjectHandle, g).Name)); // the node and the application's Plc Logic
			Assert.True(logic.CheckName("Logic_1"));
			Assert.False(logic.CheckName("Lögik"));
			Assert.False(logic.CheckName("com1"));
			Assert.False(logic.CheckName("a:b"));
		}

		[Fact]
		public void CreateConfiguration_WritesTargetIniAndConfigFile_ReadOnlyProjectFileStopsIt()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			Guid profibus = DeviceRepository.AddDevice(project.Handle, plc, "1020 0032"), profinet = DeviceRepository.AddDevice(project.Handle, plc, "1020 0080");
			DeviceRepository.AddDevice(project.Handle, profibus, "1020 0033");
			DeviceRepository.AddDevice(project.Handle, profinet, "1020 0081");
			DeviceRepository.AddDevice(project.Handle, DeviceRepository.AddDevice(project.Handle, plc, "1020 9013"), "1020 0013");
			DeviceRepository.AddDevice(project.Handle, plc, "1020 0035"); // the CAN bus
			IConnector[] masters = new[] { profibus, profinet }.Select(g => ((IDeviceObject)ObjectMgr.GetObjectToRead(project.Handle, g).Object).Connectors[1]).ToArray();
			masters[0].HostParameterSet.GetParameter(0x50000).SubElements[3].Value = "55"; // the min. slave interval
			masters[1].HostParameterSet.GetParameter(130).Value = "'line7pn'";
			masters[1].HostParameterSet.GetParameter(256).Value = "[16#A,16#0,16#0,16#4D]";
			DeviceRepository.AddDevice(project.Handle, plc, "1020 9100"); // its channels' addresses assigned as it is added (without them its records threw)
			project.SelectSVNode(ObjectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			ICommandManager2 commands = (ICommandManager2)SystemInstances.Engine.CommandManager;
			Guid create = new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}");
			commands.ExecuteCommand(create, new[] { node.ObjectGuid.ToString() });
			ProjectInformation info = ((LegacyPLCLogic)ObjectMgr.GetObjectToRead(node.ProjectHandle, node.ObjectGuid).Object).ProjectInfo;
			Assert.True(info.ConfigUpToDate);
			Assert.True(File.Exists(info.IniFilePath));
			Assert.True(V23Ide.Get(info.V23ProjectPath).Objects.ContainsKey("TARGETSETTINGS/Target"));
			byte[] ccf = File.ReadAllBytes(info.ConfigFilePath);
			Func<int, int> at = p => ccf[p] << 24 | ccf[p + 1] << 16 | ccf[p + 2] << 8 | ccf[p + 3];
			// after the 24-byte header, 20-byte connector records: module type, flags, parameter count, offset of the parameters, offset of the father
			Func<int, int[]> records = nField => Enumerable.Range(0, 15).Select(i => at(24 + 20 * i + 4 * nField)).ToArray();
			Assert.Equal(new[] { 0x1000, 1, 2, 0x20, 0x9022, 2, 0x50, 0x51, 0x9013, 0x9013, 0x13, 0x89EC, 0x24, 0x80DC, 0x9100 }, records(0)); // PROFIBUS, PROFINET, CAN module, CAN bus, IO-bus safety
			Assert.Equal(new[] { 0, 0, 0, 1, 1, 0, 9, 0, 0, 0, 1, 7, 0, 0, 2 }, records(2));
			Assert.Equal(new[] { -1, 0, 1, 2, 3, 1, 5, 6, 1, 8, 9, 1, 11, 0, 13 }, records(4).Select(n => n == 0 ? -1 : (n - 24) / 20));
			// 16-byte parameter records: id, offset of the value, type (2 bytes), bit length (2 bytes), flags
			int nBus = at(records(3)[3] + 4), nName = Enumerable.Range(0, 9).Select(i => records(3)[6] + 16 * i).Single(p => at(p) == 130);
			Assert.Equal(55, ccf[nBus + 6] << 8 | ccf[nBus + 7]); // the PROFIBUS bus parameters: station, highest station, baud rate, min. slave interval
			Assert.Equal(81 * 8, ccf[nName + 10] << 8 | ccf[nName + 11]);
			Assert.Equal("'line7pn'", System.Text.Encoding.ASCII.GetString(ccf, at(nName + 4), 81).TrimEnd('\0'));
			string stLongName = "'" + new string('n', 79) + "'"; // fills all 81 bytes of the string
			masters[1].HostParameterSet.GetParameter(130).Value = stLongName;
			commands.ExecuteCommand(create, new[] { node.ObjectGuid.ToString() });
			ccf = File.ReadAllBytes(info.ConfigFilePath);
			Assert.Equal(stLongName, System.Text.Encoding.ASCII.GetString(ccf, at(nName + 4), 81));

			File.SetAttributes(info.V23ProjectPath, FileAttributes.ReadOnly);
			StringWriter messages = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(messages);
			Host.OnDialog<System.Windows.Forms.Form>(box => box.Close());
			try { commands.ExecuteCommand(create, new[] { node.ObjectGuid.ToString() }); }
			finally { Console.SetError(error); File.SetAttributes(info.V23ProjectPath, FileAttributes.Normal); }
			Assert.Contains("The selected Path isn't writable", messages.ToString());
		}

		/// <summary>The I/O Mapping page of the device's editor, opened in the main window as a double click opens it, and shown.</summary>
		static IoMappingPage MappingPage(Guid device)
		{
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			DeviceEditorView view = Host.Find<DeviceEditorView>(frame);
			view.SelectedTab = view.TabPages.Cast<System.Windows.Forms.TabPage>().Single(t => t.Text == "I/O Mapping");
			return Host.Find<IoMappingPage>(view);
		}

		static string[] Column(IoMappingPage page, int nColumn) { return page.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Select(r => (string)r.Cells[nColumn].Value).ToArray(); }

		/// <summary>The device added from the main window's Project > Add device, the parent selected in the tree; Guid.Empty when it is refused.</summary>
		static Guid AddFromMenu(Guid parent, string stName)
		{
			int nProject = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			Guid[] before = ObjectMgr.GetAllObjects(nProject);
			MainWindowTests.Select(parent);
			System.Windows.Forms.ToolStripMenuItem project = SystemInstances.Engine.Frame.Form.MainMenuStrip.Items.Cast<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == "&Project");
			System.Windows.Forms.ToolStripMenuItem addDevice = project.DropDownItems.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == "&Add device");
			project.ShowDropDown();
			addDevice.ShowDropDown();
			addDevice.DropDownItems.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == stName).PerformClick();
			project.HideDropDown();
			return ObjectMgr.GetAllObjects(nProject).Except(before).SingleOrDefault();
		}

		[Fact]
		public void IoMappingPage_AddressesAssignedWhenAdded_ThreeLevelOnIoBusOneModuleAfterAnother_FlatOnCouplerBus_VariableKeptOverUpdateDevice()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			Guid ioBus = DeviceRepository.AddDevice(node.ProjectHandle, plc, "1020 0200"), couplerBus = DeviceRepository.AddDevice(node.ProjectHandle, plc, "1020 0201");
			Guid ioBus2 = DeviceRepository.AddDevice(node.ProjectHandle, plc, "1020 0200");
			IoMappingPage page = MappingPage(ioBus);
			Assert.Equal(new[] { "DI0", "DI1", "DO0" }, Column(page, 0));
			Assert.Equal(new[] { "%IB0.0", "%IB0.1", "%QW0.0" }, Column(page, 2)); // the PLC's three-level IO bus; a DX module names no fixed slot (Hierachy item)
			Assert.Equal(new[] { "%IB0.2", "%IB0.3", "%QW0.1" }, Column(MappingPage(ioBus2), 2)); // the second one's channels follow the first one's
			Assert.Equal(new[] { "%IB0", "%IB1", "%QW0", "%IB2" }, Column(MappingPage(couplerBus), 2)); // the flat coupler bus; the structured input (Diag) after the input bytes
			TypeVariable(ioBus, 0, "xLightCurtain");
			EthercatProcessDataTests.Update(ioBus, "1020 0200", PromptResult.Yes); // Project > Update device... to its own description
			Assert.Equal(new[] { "xLightCurtain", "", "" }, Column(MappingPage(ioBus), 3));
			SystemInstances.Engine.Frame.Form.Hide();
		}

		[Fact]
		public void CanRemoteCoupler_ModulesAddedFromMenu_PdosAndSdosRewritten_KeptOverUpdateDevice_DeleteRemovesOne_ModuleNotFittingRefused()
		{
			Guid plc;
			int nProject = NewPlc(out plc).ProjectHandle;
			Guid coupler = DeviceRepository.AddDevice(nProject, DeviceRepository.AddDevice(nProject, plc, "1020 0035"), "1020 0012");
			Func<IParameterSet> parameters = () => ((IDeviceObject)ObjectMgr.GetObjectToRead(nProject, coupler).Object).Connectors[0].HostParameterSet;
			Func<long, string> value = lId => parameters().GetParameter(lId)?.Value;
			Guid first = AddFromMenu(coupler, "CAN DC module");
			AddFromMenu(coupler, "CAN DC module");
			Assert.Equal(new[] { "DRAVEVIO_CAN_INPUT_PARAMETER", "DRAVEVIO_CAN_INPUT_PARAMETER" }, new[] { value(0x11A00011), value(0x11A00021) }); // TxPDO 16#1800 maps both modules' inputs
			Assert.Equal(new[] { "DRAVEVIO_CAN_OUTPUT_PARAMETER", "DRAVEVIO_CAN_OUTPUT_PARAMETER" }, new[] { value(0x11600011), value(0x11600021) });
			Assert.Equal("10", value(0x20000000)); // the mapping SDOs and each module's parameter
			Assert.Equal(new[] { "Filter", "Filter" }, new[] { 0x20001008, 0x20001009 }.Select(l => parameters().GetParameter(l).Name));
			Assert.Equal(new[] { "16#3000", "16#1", "3" }, new[] { "Index", "Subindex", "Value" }.Select(s => parameters().GetParameter(0x20001008).SubElements[s].Value)); // module 1's SDO index (its cust:Module item), the module's filter value
			string bootUp = value(11610), active = value(11611);
			Assert.NotNull(bootUp);
			EthercatProcessDataTests.Update(coupler, "1020 0012", PromptResult.Yes); // Project > Update device... to its own description: the EDS factory is asked again
			Assert.Equal(new[] { "DRAVEVIO_CAN_INPUT_PARAMETER", "DRAVEVIO_CAN_INPUT_PARAMETER", "1" }, new[] { value(0x11A00011), value(0x11A00021), value(32) }); // its PreventIoMappingCreation
			Assert.Equal(new[] { bootUp, active }, new[] { value(11610), value(11611) }); // the boot-up settings part 001 added, kept by an update to the same description
			MainWindowTests.Select(first);
			MainWindowTests.Key(System.Windows.Forms.Keys.Delete);
			Assert.Equal(new[] { "DRAVEVIO_CAN_INPUT_PARAMETER", null, "DRAVEVIO_CAN_OUTPUT_PARAMETER", null }, new[] { value(0x11A00011), value(0x11A00021), value(0x11600011), value(0x11600021) });
			Assert.Equal("9", value(0x20000000));
			Assert.False(parameters().Contains(0x20001009));
			StringWriter messages = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(messages);
			Host.OnDialog<System.Windows.Forms.Form>(box => box.Close());
			try { Assert.Equal(Guid.Empty, AddFromMenu(coupler, "CAN AI module")); } // its word channel fits no PDO
			finally { Console.SetError(error); SystemInstances.Engine.Frame.Form.Hide(); }
			Assert.Contains("Error: Module could not be added.", messages.ToString()); // CanModuleAddedException's message
		}

		/// <summary>The variable typed into the channel's row of the device's I/O Mapping page, as a user types it (the cell left in edit).</summary>
		static void TypeVariable(Guid device, int nRow, string stVariable)
		{
			IoMappingPage page = MappingPage(device);
			page.CurrentCell = page.Rows[nRow].Cells[3];
			page.BeginEdit(true);
			page.EditingControl.Text = stVariable;
		}

		[Fact]
		public void VariablesTypedOnIoMappingPages_CreateConfigurationData_GvlDutLibrariesAndChannelRecords()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			int nProject = node.ProjectHandle;
			Guid ioBus = DeviceRepository.AddDevice(nProject, plc, "1020 0200"), couplerBus = DeviceRepository.AddDevice(nProject, plc, "1020 0201");
			DeviceRepository.AddDevice(nProject, plc, "1020 0032");
			DeviceRepository.AddDevice(nProject, plc, "1020 9100");
			Guid ioBus2 = DeviceRepository.AddDevice(nProject, plc, "1020 0200"); // a second DX module, named "DX module_1"
			TypeVariable(ioBus, 0, "bStart");
			TypeVariable(couplerBus, 3, "stDiag");
			TypeVariable(ioBus2, 1, "bSecond");
			TypeVariable(ioBus2, 2, "wSecondOut");
			MainWindowTests.Select(node.ObjectGuid);
			MainWindowTests.ContextMenu()[0].PerformClick(); // Create configuration data
			SystemInstances.Engine.Frame.Form.Hide();
			ProjectInformation info = ((LegacyPLCLogic)ObjectMgr.GetObjectToRead(nProject, node.ObjectGuid).Object).ProjectInfo;
			V23Project v23 = V23Ide.Get(info.V23ProjectPath);
			// the legacy project file holds what the V2.3 side imported, as XML
			Assert.Equal("4352", (string)V23Object(info.V23ProjectPath, "TARGETSETTINGS/Target").Element("configuration-id")); // 16#1100 of the PLC "1020 1100"
			Assert.Equal(new[] { "debug-task" }, V23Object(info.V23ProjectPath, "TASKCONFIG/Task configuration").Elements().Select(e => e.Name.LocalName));
			Assert.Contains("bStart AT %IB0.0 : BYTE;", (string)V23Object(info.V23ProjectPath, "GVL_OBJECT/DX module_Module_Mapping").Element("interface"));
			Assert.Contains("bStart AT %IB0.0 : BYTE;", v23.Objects["GVL_OBJECT/DX module_Module_Mapping"]);
			Assert.DoesNotContain("stDiag", v23.Objects["GVL_OBJECT/DX module_Module_Mapping"]); // each connector's list holds its own variables only
			Assert.Contains("bSecond AT %IB3.2 : BYTE;", v23.Objects["GVL_OBJECT/DX module_1_Module_Mapping"]); // after the module before it, the safety module at slot 3 (%IB3.0)
			Assert.Contains("wSecondOut AT %QW3.1 : WORD;", v23.Objects["GVL_OBJECT/DX module_1_Module_Mapping"]); // its word output after the safety module's %QB3.0, on a word boundary
			Assert.DoesNotContain("bStart", v23.Objects["GVL_OBJECT/DX coupler module_Module_Mapping"]);
			Assert.Contains("stDiag AT %IB2 : DXcouplermodule_Diag_Mapping_Structure;", v23.Objects["GVL_OBJECT/DX coupler module_Module_Mapping"]);
			Assert.Contains("STRUCT\n\tcmp0 : BYTE;\n\tcmp1 : BYTE;\nEND_STRUCT", v23.Objects["DUT_OBJECT/DXcouplermodule_Diag_Mapping_Structure"]); // the structured channel's type
			Assert.Equal(new[] { "DRAVEVIO_Coupler.lib", "DRAVEVIO_IOBus.lib", "DRAVEVIO_PROFIBUS_DP.lib" }, v23.Libraries.OrderBy(l => l)); // the PLC's connectors and the PROFIBUS master's
			// the safety module's channel records (16 bytes: id, value, type and bit length, flags) carry the bit offsets of its addresses %IB3.0 and %QB3.0 (slot 3)
			byte[] ccf = File.ReadAllBytes(info.ConfigFilePath);
			Func<int, int> at = p => ccf[p] << 24 | ccf[p + 1] << 16 | ccf[p + 2] << 8 | ccf[p + 3];
			int nSafety = Enumerable.Range(0, 30).Select(i => 24 + 20 * i).First(p => at(p) == 0x9100);
			Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, at(nSafety + 8)).Select(i => at(at(nSafety + 12) + 16 * i)));
			Assert.Equal(new[] { 4 * 4096 * 8, 4 * 4096 * 8 }, Enumerable.Range(0, at(nSafety + 8)).Select(i => at(at(nSafety + 12) + 16 * i + 4)));
		}

		[Fact]
		public void OpenNode_OffersStaleConfiguration_CreatesIt_OpensV23ProjectHidingItsMenuItems()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			project.SelectSVNode(ObjectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			MessageService.Answer = PromptResult.Yes;
			try { ((MainFrame)SystemInstances.Engine.Frame).OpenDevice(node.ObjectGuid); }
			finally { MessageService.Answer = null; }
			LegacyPLCLogic logic = (LegacyPLCLogic)ObjectMgr.GetObjectToRead(node.ProjectHandle, node.ObjectGuid).Object;
			Assert.True(logic.ProjectInfo.ConfigUpToDate);
			Assert.True(File.Exists(logic.ProjectInfo.ConfigFilePath));
			V23Project v23 = V23Ide.Get(logic.ProjectInfo.V23ProjectPath);
			Assert.True(v23.Running);
			Assert.Equal(new[] { MenuItemID.MI_V23_ALLCMP, MenuItemID.MI_V23_MC, MenuItemID.MI_V23_CPS, MenuItemID.MI_V23_TRG, MenuItemID.MI_V23_SET }, v23.HiddenMenuItems);
			logic.Communication.CloseCoDeSysV23();
		}

		[Fact]
		public void DeviceChangedInItsEditor_FileSaveCommitsIt_NodeMarkedOutOfDate()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			Guid master = DeviceRepository.AddDevice(node.ProjectHandle, plc, "1020 0032");
			ProjectInformation info = ((LegacyPLCLogic)node.Object).ProjectInfo;
			info.ConfigUpToDate = true;
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.OpenDevice(master);
			Host.Find<System.Windows.Forms.NumericUpDown>(Host.Find<DeviceEditorView>(frame)).Value = 50; // the PROFIBUS master's min. slave interval
			Assert.True(info.ConfigUpToDate);
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{0E1415D3-E28C-46ec-93B1-10A1D470F9DF}"), null); // File > Save
			Assert.False(info.ConfigUpToDate);
			Assert.True(info.ShowNotUpToDateDialog);
		}

		[Fact]
		public void ScanForDevices_TestGatewayScansThroughGatewayLibrary_ItsDeviceItemListed()
		{
			Guid plc;
			NewPlc(out plc);
			MainWindowTests.Select(plc);
			string[] found = null;
			Host.OnDialog<ListDialog>(d => { found = d.List.Items.Cast<string>().ToArray(); ((System.Windows.Forms.Button)d.AcceptButton).PerformClick(); });
			try { MainWindowTests.Menu("&Project", "S&can for devices"); }
			finally { SystemInstances.Engine.Frame.Form.Hide(); }
			Assert.Equal(new[] { "1020 0001 (vendor 1020, type 33500), 10600 = 0, 10601 = 1" }, found);
		}

		/// <summary>Opens the node from the main window (the stale configuration is created): the V2.3 window shows.</summary>
		internal static V23Project OpenNode(IMetaObject node)
		{
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			project.SelectSVNode(ObjectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			MessageService.Answer = PromptResult.Yes;
			try { ((MainFrame)SystemInstances.Engine.Frame).OpenDevice(node.ObjectGuid); }
			finally { MessageService.Answer = null; }
			return V23Ide.Get(((LegacyPLCLogic)ObjectMgr.GetObjectToRead(node.ProjectHandle, node.ObjectGuid).Object).ProjectInfo.V23ProjectPath);
		}

		/// <summary>The objects of a legacy project file, each parsed as XML.</summary>
		static XElement V23Object(string stPath, string stName)
		{
			return XElement.Parse(XElement.Load(stPath).Elements("object").Single(o => (string)o.Attribute("name") == stName).Value);
		}

		[Fact]
		public void V23Window_ChangedPouLeavesProjectDirty_FileSaveListsItAndSavesIt_ClosingEndsRunning_PouKeptOverSaveAsOpenAndCreateConfigurationData()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			V23Project v23 = OpenNode(node);
			Form window = v23.Window;
			window.Controls.Find("PouName", true)[0].Text = "Counter";
			Host.Find<FlowLayoutPanel>(window).Controls.OfType<Button>().Single(b => b.Text == "Add POU").PerformClick();
			TextBox text = (TextBox)window.Controls.Find("Text", true)[0];
			text.Text = text.Text.Replace("[;]", "[n := n + 1;]");
			Host.Find<FlowLayoutPanel>(window).Controls.OfType<Button>().Single(b => b.Text == "Apply").PerformClick();
			Assert.True(v23.Dirty);
			string[] listed = null;
			Host.OnDialog<SaveV23ProjectsDialog>(dlg =>
			{
				listed = Host.Find<TreeTableView>(dlg).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
				Host.Find<Button>(dlg).PerformClick();
			});
			MainWindowTests.Menu("&File", "&Save");
			Assert.Equal(new[] { "Logic" }, listed);
			Assert.False(v23.Dirty);
			string stPath = V23Ide.Projects.Single(p => p.Value == v23).Key;
			Assert.Equal("n := n + 1;", (string)V23Object(stPath, "POU_OBJECT/Counter").Element("st").Element("body"));
			window.Close();
			Assert.False(v23.Running);
			// written under a new path and opened again, the project's POU stays through Create configuration data
			string stNewPath = Path.Combine(Path.GetDirectoryName(SystemInstances.Engine.Projects.PrimaryProject.Path), "New.project");
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("6D0D9CC5-67A2-46fd-9D29-FDFA326321E5"), new[] { stNewPath }); // File > Save As
			MainWindowTests.Menu("&File", "&Close");
			IProject project = SystemInstances.Engine.Projects.OpenProject(stNewPath, true);
			project.SelectSVNode(ObjectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}"), null); // Create configuration data
			Assert.Equal("n := n + 1;", (string)V23Object(((LegacyPLCLogic)ObjectMgr.GetObjectToRead(project.Handle, node.ObjectGuid).Object).ProjectInfo.V23ProjectPath, "POU_OBJECT/Counter").Element("st").Element("body"));
		}
	}
}
