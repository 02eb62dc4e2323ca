// Part 006: the EtherCAT slave's process data (PDO assignment and entries) and the parameter merge
// when the user updates the device.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatProcessDataTests : IDisposable
	{
		/// <summary>The device's editor, opened in the main window as a double click on the device opens it.</summary>
		static DeviceEditorView Open(Guid device)
		{
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			Application.DoEvents();
			return Host.Find<DeviceEditorView>(frame);
		}

		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		static T Get<T>(Control view, string stName) where T : Control { return (T)view.Controls.Find(stName, true).Single(); }

		static T Field<T>(object obj, string stName) { return (T)obj.GetType().GetField(stName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj); }

		/// <summary>The page's tab brought to front, so that it shows the device's current values.</summary>
		static void Show(DeviceEditorView view, string stPage)
		{
			view.SelectedTab = view.TabPages.Cast<TabPage>().Single(t => t.Text == stPage);
			Application.DoEvents();
		}

		static string[] Rows(DeviceEditorView view, string stList) { return Get<ListView>(view, stList).Items.Cast<ListViewItem>().Select(i => (i.Checked ? "x " : "") + string.Join(";", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text))).ToArray(); }

		[Fact]
		public void ProcessDataPages_AssignmentAndNewPdoWithEntry_SavedAndReadBack_EditedAndDeletedPdosLeaveTheirSlots()
		{
			Guid io, soe;
			EthercatTests.NewMasterWithSlaves(out io, out soe);
			Get<CheckBox>(Open(io), "_ckbExpert").Checked = true;
			DeviceEditorView view = Open(io); // reopened with the expert page
			Show(view, "Process Data"); // simple page: 16#1600 taken from its sync manager
			ListView outputs = Get<ListView>(view, "_lvOutputs");
			outputs.Items[0].Selected = true;
			outputs.GetType().GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(outputs, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
			Show(view, "Expert Process Data");
			Host.OnDialog<FormPDOList>(f => // a new RxPDO 16#1601 with one entry, its numbers typed
			{
				Field<TextBox>(f, "_tbName").Text = "Extra";
				EthercatSlaveTests.Type(Field<NumericUpDown>(f, "_numIndex"), "1601");
				EthercatSlaveTests.Type(Field<NumericUpDown>(f, "_numSu"), "2");
				EthercatSlaveTests.Type(Field<NumericUpDown>(f, "_numEntryIndex"), "7000");
				EthercatSlaveTests.Type(Field<NumericUpDown>(f, "_numEntrySubIndex"), "2");
				EthercatSlaveTests.Type(Field<NumericUpDown>(f, "_numEntrySize"), "8");
				Field<TextBox>(f, "_tbEntryName").Text = "Extra byte";
				f.Controls.OfType<Button>().First(b => b.Text == "Add entry").PerformClick();
				((Button)f.AcceptButton).PerformClick();
			});
			Get<ListView>(view, "_lvPDOList").ContextMenu.MenuItems[0].PerformClick();
			Get<CheckedListBox>(view, "_clbPDO").SetItemChecked(1, true); // 16#1601 assigned to sync manager 2
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			project.Save();
			project.Close();
			SystemInstances.Engine.Projects.OpenProject(project.Path, true);
			view = Open(io); // read back from the project file
			Assert.Equal(new[] { "16#1600 Outputs", "Output;UINT;16#7000:00", "x 16#1601 Extra", "Extra byte;;16#7000:02" }, Rows(view, "_lvOutputs"));
			Assert.Equal("16#1601;1.0;Extra;;2;1", Rows(view, "_lvPDOList")[1]); // index, size, name, flags, sync manager
			Assert.Equal("2;1;Outputs", Rows(view, "_lvSync")[2]); // sync manager 2 now holds one byte
			Show(view, "Expert Process Data");
			Host.OnDialog<FormPDOList>(f => { Field<ComboBox>(f, "_cbType").SelectedIndex = 1; EthercatSlaveTests.Type(Field<NumericUpDown>(f, "_numSu"), "3"); ((Button)f.AcceptButton).PerformClick(); });
			ListView pdos = Get<ListView>(view, "_lvPDOList");
			pdos.ContextMenu.MenuItems[3].PerformClick(); // Edit: the selected 16#1600 made a TxPDO
			Assert.Equal("1", Slave(io).HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value);
			pdos.Items[0].Selected = false; // 16#1601 deleted again: sync manager 2 is empty
			pdos.Items[1].Selected = true;
			MessageService.Answer = PromptResult.Yes;
			pdos.ContextMenu.MenuItems[1].PerformClick();
			MessageService.Answer = null;
			Assert.Equal("0", Slave(io).HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + 3).SubElements["length"].Value);
		}

		static IConnector Slave(Guid device) { return ((IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, device).Object).Connectors[0]; }

		/// <summary>An element of the slave's first RxPDO (16#1600).</summary>
		static IDataElement RxPdo(Guid device, string stElement) { return Slave(device).HostParameterSet.GetParameter(ETCConstants.ETC_RXPDO_ENTRIES).SubElements[stElement]; }

		/// <summary>Project > Update device... on the device selected in the tree, the description stId picked in its dialog.</summary>
		internal static void Update(Guid device, string stId, PromptResult answer)
		{
			MainWindowTests.Select(device);
			Host.OnDialog<ListDialog>(d =>
			{
				d.List.SelectedIndex = DeviceRepository.Devices.Select(x => x.Key).ToList().IndexOf(stId);
				((Button)d.AcceptButton).PerformClick();
			});
			MessageService.Answer = answer;
			try { MainWindowTests.Menu("&Project", "&Update device..."); }
			finally { MessageService.Answer = null; }
		}

		[Fact]
		public void UpdateDevice_SameDeviceKeepsOrDropsPdoSettingsAsAnswered_OtherDeviceDropsThem()
		{
			Guid io, soe;
			EthercatTests.NewMasterWithSlaves(out io, out soe);
			IParameter sync = Slave(io).HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + 3);
			RxPdo(io, ETCConstants.ETC_PARAMETER_PDO_SM).Value = "-1"; // 16#1600 taken from its sync manager
			sync.SubElements["length"].Value = "4";
			Update(io, EthercatTests.IO_SLAVE, PromptResult.Yes);
			Assert.Equal("-1", RxPdo(io, ETCConstants.ETC_PARAMETER_PDO_SM).Value);
			Assert.Same(sync, Slave(io).HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + 3));
			Update(io, EthercatTests.IO_SLAVE, PromptResult.No);
			Assert.Equal("2", RxPdo(io, ETCConstants.ETC_PARAMETER_PDO_SM).Value);
			Assert.Equal("0", Slave(io).HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + 3).SubElements["length"].Value);
			RxPdo(io, ETCConstants.ETC_PARAMETER_PDO_SM).Value = "-1";
			Update(io, EthercatTests.SOE_SLAVE, PromptResult.Yes); // not asked: another device
			Assert.Equal(EthercatTests.SOE_SLAVE, ((IDeviceObject)Slave(io).GetDeviceObject()).DeviceIdentification.Id);
			Assert.Equal("'Command'", RxPdo(io, ETCConstants.ETC_PARAMETER_PDO_NAME).Value);
			Assert.Equal("2", RxPdo(io, ETCConstants.ETC_PARAMETER_PDO_SM).Value);
			Assert.Equal("16#00005678", Slave(io).HostParameterSet.GetParameter(ETCConstants.ETC_PRODUCTCODESLAVE).Value);
		}
	}
}
