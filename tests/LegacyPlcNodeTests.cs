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
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditorCANbus;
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
		static IMetaObject NewPlc(out Guid plc)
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
			IIoProvider safety = (IIoProvider)((IDeviceObject)ObjectMgr.GetObjectToRead(project.Handle, DeviceRepository.AddDevice(project.Handle, plc, "1020 9100")).Object).Connectors[0];
			((IAddressAssignmentStrategy)ComponentManager.Singleton.CreateInstance(new Guid("{0A570C4D-CBDB-490e-A743-9AD9B303552B}"))).UpdateAddresses(safety);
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
			Assert.Equal(new[] { 0, 0, 0, 1, 1, 0, 9, 0, 0, 0, 1, 7, 0, 0, 0 }, records(2));
			Assert.Equal(new[] { -1, 0, 1, 2, 3, 1, 5, 6, 1, 8, 9, 1, 11, 0, 13 }, records(4).Select(n => n == 0 ? -1 : (n - 24) / 20));
			// 16-byte parameter records: id, offset of the value, type (2 bytes), bit length (2 bytes), flags
			int nBus = at(records(3)[3] + 4), nName = Enumerable.Range(0, 9).Select(i => records(3)[6] + 16 * i).Single(p => at(p) == 130);
			Assert.Equal(55, ccf[nBus + 6] << 8 | ccf[nBus + 7]); // the PROFIBUS bus parameters: station, highest station, baud rate, min. slave interval
			Assert.Equal(81 * 8, ccf[nName + 10] << 8 | ccf[nName + 11]);
			Assert.Equal("'line7pn'", System.Text.Encoding.ASCII.GetString(ccf, at(nName + 4), 81).TrimEnd('\0'));

			File.SetAttributes(info.V23ProjectPath, FileAttributes.ReadOnly);
			StringWriter messages = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(messages);
			Host.OnDialog<System.Windows.Forms.Form>(box => box.Close());
			try { commands.ExecuteCommand(create, new[] { node.ObjectGuid.ToString() }); }
			finally { Console.SetError(error); File.SetAttributes(info.V23ProjectPath, FileAttributes.Normal); }
			Assert.Contains("The selected Path isn't writable", messages.ToString());
		}

		[Fact]
		public void AddressAssignment_FromConnectorCustomItems_ThreeLevelAndFlat()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			IAddressAssignmentStrategy strategy = (IAddressAssignmentStrategy)ComponentManager.Singleton.CreateInstance(new Guid("{0A570C4D-CBDB-490e-A743-9AD9B303552B}"));
			foreach (string stId in new[] { "1020 0200", "1020 0201" })
			{
				IDeviceObject module = (IDeviceObject)ObjectMgr.GetObjectToRead(node.ProjectHandle, DeviceRepository.AddDevice(node.ProjectHandle, plc, stId)).Object;
				IIoProvider connector = (IIoProvider)module.Connectors[0];
				strategy.UpdateAddresses(connector);
				Assert.Equal(stId == "1020 0200" ? "%IB2.0" : "%IX0.0", strategy.ResolveBaseAddress(DirectVariableLocation.DVLOC_INPUT, connector).ToString());
				Assert.Equal(stId == "1020 0200" ? new[] { "%IB2.0", "%IB2.1", "%QW2.0" } : new[] { "%IB0", "%IB1", "%QW0" },
					connector.ParameterSet.Cast<IParameter>().Select(p => p.IoMapping.IecAddress));
			}
		}

		[Fact]
		public void CanRemoteDevice_PdosFromModules_ModuleNotFittingRefused_AddAndRemoveRewriteMapping()
		{
			Guid plc;
			int project = NewPlc(out plc).ProjectHandle;
			Guid coupler = DeviceRepository.AddDevice(project, plc, "1020 0012");
			Func<IParameterSet> parameters = () => ((IDeviceObject)ObjectMgr.GetObjectToRead(project, coupler).Object).Connectors[0].HostParameterSet;
			ICANEdsFactory factory = (ICANEdsFactory)ComponentManager.Singleton.CreateInstance(new Guid("{6E203B27-4097-4b95-A561-5A48AE8B45C3}"));
			IDeviceObject device = (IDeviceObject)ObjectMgr.GetObjectToRead(project, coupler).Object;
			Assert.True(factory.GetMatch(device));
			factory.GetEdsFile(device);
			Guid module = DeviceRepository.AddDevice(project, coupler, "1020 0013");
			Assert.Equal("DRAVEVIO_CAN_INPUT_PARAMETER", parameters().GetParameter(0x11A00011).Value); // TxPDO 16#1800 maps the module's input
			Assert.Equal("DRAVEVIO_CAN_OUTPUT_PARAMETER", parameters().GetParameter(0x11600011).Value);
			Assert.Equal("9", parameters().GetParameter(0x20000000).Value); // mapping SDOs and the module's parameter
			Assert.Equal("Filter", parameters().GetParameter(0x20001008).Name);
			Assert.Equal("CanModuleAddedException", Assert.ThrowsAny<Exception>(() => DeviceRepository.AddDevice(project, coupler, "1020 0014")).GetType().Name);
			ObjectMgr.RemoveObject(project, module);
			Assert.Equal("0", parameters().GetParameter(0x20000000).Value);
			Assert.False(parameters().Contains(0x11A00011));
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

		/// <summary>A channel's variable, as the host's I/O mapping page gives it (the stand-in has none).</summary>
		class ChannelVariable : IVariableMapping { public string Variable { get; set; } }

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
		public void V23Window_ChangedPouLeavesProjectDirty_FileSaveListsItAndSavesIt_ClosingEndsRunning()
		{
			Guid plc;
			V23Project v23 = OpenNode(NewPlc(out plc));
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
			ToolStripMenuItem file = (ToolStripMenuItem)SystemInstances.FrameForm.MainMenuStrip.Items[0];
			file.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&Save").PerformClick();
			Assert.Equal(new[] { "Logic" }, listed);
			Assert.False(v23.Dirty);
			string stPath = V23Ide.Projects.Single(p => p.Value == v23).Key;
			Assert.Equal("n := n + 1;", (string)V23Object(stPath, "POU_OBJECT/Counter").Element("st").Element("body"));
			window.Close();
			Assert.False(v23.Running);
		}

		[Fact]
		public void CreateConfiguration_V23ProjectFileHoldsTargetTaskConfigurationAndMappedChannelsGvlAsXml()
		{
			Guid plc;
			IMetaObject node = NewPlc(out plc);
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			IDeviceObject module = (IDeviceObject)ObjectMgr.GetObjectToRead(project.Handle, DeviceRepository.AddDevice(project.Handle, plc, "1020 0200")).Object;
			((VariableMappingCollection)((IDataElement)module.Connectors[0].HostParameterSet.GetParameter(1)).IoMapping.VariableMappings).Add(new ChannelVariable { Variable = "bStart" });
			((IAddressAssignmentStrategy)ComponentManager.Singleton.CreateInstance(new Guid("{0A570C4D-CBDB-490e-A743-9AD9B303552B}"))).UpdateAddresses((IIoProvider)module.Connectors[0]);
			project.SelectSVNode(ObjectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}"), new[] { node.ObjectGuid.ToString() });
			string stPath = ((LegacyPLCLogic)ObjectMgr.GetObjectToRead(node.ProjectHandle, node.ObjectGuid).Object).ProjectInfo.V23ProjectPath;
			Assert.Equal("4352", (string)V23Object(stPath, "TARGETSETTINGS/Target").Element("configuration-id")); // 16#1100 of the PLC "1020 1100"
			Assert.Equal(new[] { "debug-task" }, V23Object(stPath, "TASKCONFIG/Task configuration").Elements().Select(e => e.Name.LocalName));
			XElement gvl = V23Object(stPath, "GVL_OBJECT/DX module_Module_Mapping");
			Assert.Equal("DX module_Module_Mapping", (string)gvl.Element("name"));
			Assert.Contains("bStart AT %IB2.0 : BYTE;", (string)gvl.Element("interface"));
		}
	}
}
