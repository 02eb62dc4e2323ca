// Part 006: the EtherCAT slave's device editor (General page, FMMU and sync manager page) driven
// in-process on the test ESI's CoE slave below a master.
using System;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives the CoE slave's device editor in-process and checks what its pages write into the
	/// slave's parameters. Open builds a master with the test ESI's two slaves and sets the
	/// master's auto-configuration before the slave's editor opens. It then shows the main window
	/// with that editor and returns it, along with the slave-type connector. Each test changes
	/// controls, switches tabs or accepts dialogs so the page commits, then reads the connector's
	/// host parameters as strings through Values. Dispose hides the main window after each test.
	/// </summary>
	public class EthercatSlaveTests : IDisposable
	{
		/// <summary>The CoE slave's editor opened in the main window; the master's auto-configuration set first.</summary>
		static DeviceEditorView Open(string stAutoConfig, out IConnector slave)
		{
			Guid ioSlave, soeSlave;
			Guid master = EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			// Picks the first connector of the given module type, so the same lambda serves the
			// master and the slave device.
			Func<Guid, int, IConnector> connector = (g, type) => ((IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, g).Object).Connectors.Cast<IConnector>().First(c => c.ModuleType == type);
			connector(master, ETCConstants.MASTER_TYPE).HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG).Value = stAutoConfig;
			slave = connector(ioSlave, ETCConstants.SLAVE_TYPE);
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(ioSlave);
			return Host.Find<DeviceEditorView>(frame);
		}

		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		/// <summary>
		/// Searches all nested controls by name; Single throws if the name matches no control or
		/// more than one.
		/// </summary>
		static T Get<T>(Control view, string stName) where T : Control { return (T)view.Controls.Find(stName, true).Single(); }

		/// <summary>
		/// Selects by displayed text; a missing item gives IndexOf -1, which clears the selection
		/// instead of throwing.
		/// </summary>
		static void Select(ComboBox box, string stItem) { box.SelectedIndex = box.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(stItem); }

		/// <summary>Types the text into the box's edit field, as a user does.</summary>
		internal static void Type(NumericUpDown box, string stText) { box.Controls.OfType<TextBox>().First().Text = stText; }

		/// <summary>
		/// The null-conditional yields null for an id the slave lacks, so the comparison fails on
		/// that entry rather than throwing.
		/// </summary>
		static string[] Values(IConnector connector, params uint[] ids) { return ids.Select(id => connector.HostParameterSet.GetParameter(id)?.Value).ToArray(); }

		[Fact]
		public void GeneralPage_AddressesAliasDcAndExpertSettings_SavedInSlaveParameters()
		{
			IConnector slave;
			DeviceEditorView view = Open("0", out slave);
			// Without expert settings there is no expert process data tab.
			Assert.Equal(new[] { "Slave", "FMMU/Sync", "Process Data", "Startup Parameters", "I/O Mapping" }, view.TabPages.Cast<TabPage>().Select(t => t.Text));
			Control page = view.TabPages[0].Controls[0];
			Get<NumericUpDown>(page, "_numETCAdr").Value = 1005;
			Get<NumericUpDown>(page, "_numAutoIncAdr").Value = -2;
			Get<CheckBox>(page, "_ckbExpert").Checked = true;
			Get<CheckBox>(page, "_ckbVendorID").Checked = true;
			Get<NumericUpDown>(page, "_numSDOAccess").Value = 2500;
			Get<CheckBox>(page, "_ckbStationAlias").Checked = true;
			Get<NumericUpDown>(page, "_numStationAlias").Value = 7;
			Select(Get<ComboBox>(page, "_cbSelectDC"), "DC-Synchron");
			Select(Get<ComboBox>(page, "_cbSync0UnitCycle"), "x 2");
			Type(Get<NumericUpDown>(page, "_numShiftTime0"), "100");
			Get<CheckBox>(page, "_ckbSync1").Checked = true;
			Select(Get<ComboBox>(page, "_cbSync1UnitCycle"), "x 3");
			view.SelectedIndex = 1; // leaving the page commits it
			// Turning expert settings on inserts "Expert Process Data" as the third tab.
			Assert.Equal(new[] { "Slave", "FMMU/Sync", "Expert Process Data", "Process Data", "Startup Parameters", "I/O Mapping" }, view.TabPages.Cast<TabPage>().Select(t => t.Text));
			// The auto-increment address is stored unsigned: -2 wraps to 2^32 - 2 = 4294967294.
			Assert.Equal(new[] { "1005", "4294967294", "True", "True", "False", "2500", "7" }, Values(slave, ETCConstants.ETC_PHYSADRPARAADR, ETCConstants.ETC_AUTOINCPARAADR,
				ETCConstants.ETC_EXPERTSETTINGS, ETCConstants.ETC_CHECKVENDORID, ETCConstants.ETC_CHECKPRODUCTID, ETCConstants.ETC_SDOTIMEOUT, ETCConstants.ETC_STATIONALIAS));
			// The SYNC1 cycle time 24000 is three SYNC0 cycles of 8000, matching the chosen "x 3".
			Assert.Equal(new[] { "1", "1", "'x 2'", "8000", "100", "1", "'x 3'", "24000", "0" }, Values(slave, ETCConstants.ETC_DC_ENABLE, ETCConstants.ETC_ENABLE_SYNC0, ETCConstants.ETC_DC_SYNC0CYCLEFACTOR,
				ETCConstants.ETC_DC_SYNC0CYCLETIME, ETCConstants.ETC_DC_SYNC0SHIFTTIME, ETCConstants.ETC_ENABLE_SYNC1, ETCConstants.ETC_DC_SYNC1CYCLEFACTOR,
				ETCConstants.ETC_DC_SYNC1CYCLETIME, ETCConstants.ETC_DC_SETTING));
		}

		[Fact]
		public void ExpertSettings_ClickedWithTheFocus_PagesShownAgain_SyncFactorKeptOverARepaint()
		{
			IConnector slave;
			DeviceEditorView view = Open("0", out slave);
			Control page = view.TabPages[0].Controls[0];
			CheckBox expert = Get<CheckBox>(page, "_ckbExpert");
			expert.Focus();
			expert.Checked = true; // as a click: the check box keeps the focus while the pages are shown again
			Assert.Contains("Expert Process Data", view.TabPages.Cast<TabPage>().Select(t => t.Text));
			page.Refresh(); // shown again: the page reloads the expert settings it wrote
			Select(Get<ComboBox>(page, "_cbSelectDC"), "DC-Synchron");
			Select(Get<ComboBox>(page, "_cbSync0UnitCycle"), "x 2"); // the page writes the SYNC0 cycle time at once
			page.Refresh();
			// Switching tabs commits the page, as in the first test.
			view.SelectedIndex = 1;
			Assert.Equal(new[] { "1", "'x 2'", "8000" }, Values(slave, ETCConstants.ETC_DC_ENABLE, ETCConstants.ETC_DC_SYNC0CYCLEFACTOR, ETCConstants.ETC_DC_SYNC0CYCLETIME));
		}

		[Fact]
		public void FmmuSyncPage_SyncManagerAndFmmuEditedInDialogs_SavedInSlaveParameters()
		{
			IConnector slave;
			DeviceEditorView view = Open("0", out slave);
			view.SelectedIndex = 1;
			Control page = view.SelectedTab.Controls[0];
			ListView syncs = Get<ListView>(page, "_listSync"), fmmus = Get<ListView>(page, "_listFMMU");
			// The test ESI's slave starts with four sync managers and three FMMUs.
			Assert.Equal(new[] { 4, 3 }, new[] { syncs.Items.Count, fmmus.Items.Count });
			// List row i corresponds to parameter ETC_SYNCMANPARAADR + i + 1, so the third row is
			// read back below at offset 3.
			syncs.Items[2].Selected = true;
			// The dialog handler is registered before the Edit click that shows the dialog; the
			// length is typed into the edit field so that it goes through the box's own text
			// parsing.
			Host.OnDialog<FormSyncman>(d => { NumericUpDown[] n = d.Controls.OfType<NumericUpDown>().ToArray(); n[0].Value = 0x1200; Type(n[1], "6"); d.AcceptButton.PerformClick(); });
			Get<Button>(page, "_btnEditSync").PerformClick();
			fmmus.Items[0].Selected = true;
			Host.OnDialog<FormFMMU>(d => { Type(Get<NumericUpDown>(d, "_tbLength"), "2"); Get<CheckBox>(d, "_ckbRead").Checked = true; d.AcceptButton.PerformClick(); });
			Get<Button>(page, "_btnEditFMMU").PerformClick();
			Host.OnDialog<FormSyncman>(d => { d.Controls.OfType<NumericUpDown>().First().Value = 0x1400; d.AcceptButton.PerformClick(); });
			// The new sync manager becomes the fifth one, so the base parameter's count goes from
			// 4 to 5 and its settings sit at offset 5.
			Get<Button>(page, "_btnAddSync").PerformClick(); // a parameter of the description's local sync manager type
			// Addresses are shown in IEC hex notation: 0x1200 appears as "16#1200".
			Assert.Equal(new[] { "16#1200", "6" }, syncs.Items[2].SubItems.Cast<ListViewItem.ListViewSubItem>().Take(2).Select(i => i.Text));
			IParameterSet parameters = slave.HostParameterSet;
			// FMMU row 0 is likewise stored at ETC_FMMUPARAADR + 1.
			IParameter sync = parameters.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + 3), fmmu = parameters.GetParameter(ETCConstants.ETC_FMMUPARAADR + 1);
			Assert.Equal(new[] { "16#1200", "6", "16#64", "1", "1" }, new[] { ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR, ETCConstants.ETC_PARAMETER_SYNC_LENGTH, ETCConstants.ETC_PARAMETER_SYNC_FLAGTYPE,
				ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL, ETCConstants.ETC_PARAMETER_SYNC_TYPE }.Select(e => sync.SubElements[e].Value));
			Assert.Equal(new[] { "2", "16#3", "1" }, new[] { ETCConstants.ETC_PARAMETER_MMU_LENGTH, ETCConstants.ETC_PARAMETER_MMU_ACCESS, ETCConstants.ETC_PARAMETER_MMU_FLAGS }.Select(e => fmmu.SubElements[e].Value));
			Assert.Equal(new[] { "5", "16#1400" }, new[] { parameters.GetParameter(ETCConstants.ETC_SYNCMANPARAADR).Value, parameters.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + 5).SubElements[ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR].Value });
		}
	}
}
