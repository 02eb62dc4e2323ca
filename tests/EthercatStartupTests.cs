// Part 006 (EtherCAT configurator): the slave editor's startup parameters page (SDOs of the CoE slave,
// IDNs of the SoE slave) driven in-process, saved into the slave's parameters and read back.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatStartupTests : IDisposable
	{
		/// <summary>The startup parameters page of the device's editor, opened as a double click opens it (closing the one open before saves it).</summary>
		static EtherCATSDOPage Open(Guid device)
		{
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			DeviceEditorView view = Host.Find<DeviceEditorView>(frame);
			EtherCATSDOPage page = Host.Find<EtherCATSDOPage>(view);
			view.SelectedTab = (TabPage)page.Parent;
			return page;
		}

		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		static T Get<T>(Control parent, string stName) where T : Control { return (T)parent.Controls.Find(stName, true).Single(); }

		/// <summary>Selects the row showing the name, as a click on it does.</summary>
		static void Select(Control parent, string stName)
		{
			TreeTableView tree = Get<TreeTableView>(parent, "_parametersTree");
			tree.SelectedItems.Clear();
			tree.Nodes.First(n => n.CellValues.Contains(stName)).Selected = true;
		}

		/// <summary>Clicks the page's button; the dialog it shows gets the value (and the object chosen by name) and OK.</summary>
		static void Click<T>(EtherCATSDOPage page, string stButton, Action<T> fill) where T : Form
		{
			Host.OnDialog<T>(dlg => { fill(dlg); Get<Button>(dlg, "_btOK").PerformClick(); });
			Get<Button>(page, stButton).PerformClick();
		}

		/// <summary>Types the text into the number box and leaves it with Tab.</summary>
		static void TypeAndTab(Form dlg, NumericUpDown box, string stText)
		{
			box.Focus();
			box.Controls.OfType<TextBox>().First().Text = stText;
			dlg.SelectNextControl(box, true, true, true, true);
		}

		static string[] Rows(EtherCATSDOPage page)
		{
			return Get<TreeTableView>(page, "_parametersTree").Nodes.Select(n => string.Join("|", n.CellValues.Take(4))).ToArray();
		}

		[Fact]
		public void StartupParameters_SdosAndIdnsNewEditMoveDelete_SavedAndReadBack()
		{
			Guid io, soe;
			EthercatTests.NewMasterWithSlaves(out io, out soe);
			EtherCATSDOPage page = Open(io);
			foreach (string stObject in new[] { "Filter time", "Mode", "Output" }) // each goes in above the selected one
				Click<EthercatSDOSelect>(page, "_btNew", dlg => { Select(dlg, stObject); Get<NumericUpDown>(dlg, "_numValue").Value = stObject.Length; });
			Select(page, "Filter time");
			Click<EthercatSDOSelect>(page, "_btEdit", dlg => Get<NumericUpDown>(dlg, "_numValue").Value = 30);
			Get<Button>(page, "_btMoveUp").PerformClick();
			Select(page, "Output");
			MessageService.Answer = PromptResult.Yes;
			try { Get<Button>(page, "_btDelete").PerformClick(); }
			finally { MessageService.Answer = null; }
			page = Open(soe);
			Click<EthercatIDNSelect>(page, "_btNew", dlg => { Get<NumericUpDown>(dlg, "_numOffset").Value = 32; Get<TextBox>(dlg, "_tbName").Text = "Operation mode"; TypeAndTab(dlg, Get<NumericUpDown>(dlg, "_numValue"), "2"); });
			Assert.Equal(new[] { "1|16#8000:16#0|Filter time|30", "2|16#8001:16#0|Mode|4" }, Rows(Open(io)));
			Assert.Equal(new[] { "1|S-0-0032|Operation mode|2" }, Rows(Open(soe)));
		}

		/// <summary>The slave's PDOs as its process data pages read them: PDO index, entries (index:subindex), name.</summary>
		static string[] Pdos(Guid slave)
		{
			IDeviceObject device = (IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, slave).Object;
			ArrayList pdos = new ArrayList();
			new LoadSavePDOData().LoadDataFromConfig(pdos, device.Connectors[0]);
			return pdos.Cast<PDOITEM>().Select(p => string.Format("{0:X}|{1}|{2}", p.uiIndex, string.Join(",", p.Entry.Cast<PDOITEMENTRY>().Select(e => e.uiIndex.ToString("X") + ":" + e.usSubIndex)), p.sName)).ToArray();
		}

		[Fact]
		public void ModularSlave_ModulesAddedRemovedAndPlugged_PdosAndSdosRegeneratedByItsProfile()
		{
			Guid io, soe;
			Guid master = EthercatTests.NewMasterWithSlaves(out io, out soe);
			int nProject = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			Guid slave = DeviceRepository.AddDevice(nProject, master, "999_MDP");
			Guid first = DeviceRepository.AddDevice(nProject, slave, "999_MDP_1001"); // no editor open: regenerated when one opens
			Open(slave);
			Assert.Equal(new[] { "1A00|6000:1|Test MDP module" }, Pdos(slave));
			DeviceRepository.AddDevice(nProject, slave, "999_MDP_1001"); // with the editor open: at once
			Assert.Equal(new[] { "1A00|6000:1|Test MDP module", "1A01|6010:1|Test MDP module_1" }, Pdos(slave)); // named after each module
			Open(slave);
			ListView inputs = Get<ListView>(Host.Find<EthercatProcessDataSimplePage>(SystemInstances.Engine.Frame.Form), "_lvInputs");
			Assert.Equal(new[] { "16#1A00 Test MDP module", "16#1A01 Test MDP module_1" }, inputs.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text)); // taken by the slave's input sync manager
			((MainFrame)SystemInstances.Engine.Frame).OpenDevice(master);
			Get<CheckBox>(SystemInstances.Engine.Frame.Form, "_checkAutoconfig").Checked = false; // manual addresses
			XElement config = EthercatExportTests.CreateConfiguration(master), exported = config.Elements("Slave").Last();
			Assert.Equal("1003", (string)exported.Element("Info").Element("PhysAddr"));
			Assert.Equal(new[] { "set sm 2 (inputs):0011040020000100", "set fmmu 1(inputs):04000100040000070011000101000000" }, exported.Descendants("InitCmd").Where(c => ((string)c.Element("Comment")).StartsWith("set") && ((string)c.Element("Comment")).EndsWith("(inputs)")).Select(c => c.Element("Comment").Value + ":" + c.Element("Data").Value)); // its two words
			Assert.Equal(new[] { "Test modular slave.Test MDP module", "Test modular slave.Test MDP module_1" }, config.Element("ProcessImage").Element("Inputs").Elements("Variable").Select(v => (string)v.Element("Name")).Skip(2));
			Open(slave); // its editor again
			SystemInstances.ObjectMgr.RemoveObject(nProject, first);
			Assert.Equal(new[] { "1A00|6000:1|Test MDP module_1" }, Pdos(slave));
			Assert.Equal(new[] { "1|16#F030:16#0|Module count|1", "2|16#F030:16#1|Module ident|4097" }, Rows(Open(slave)));
			DeviceRepository.UpdateDevice(nProject, SystemInstances.ObjectMgr.GetObjectToRead(nProject, slave).SubObjectGuids.Single(), "999_MDP_1002"); // another module plugged in its place
			Assert.Equal(new[] { "1|16#F030:16#0|Module count|1", "2|16#F030:16#1|Module ident|4098" }, Rows(Open(slave)));
		}
	}
}
