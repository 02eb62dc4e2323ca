// Part 006 online, against the stand-in's online PLC device: the master page's Browse dialog and a
// slave's online page (state, FoE, EEPROM; gone after Online > Logout) on a master with the two slaves of the test ESI.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatOnlineTests : IDisposable
	{
		static Guid plc, ioSlave, soeSlave;

		/// <summary>The test ESI's master and slaves below a PLC, whose application Online > Login logs in.</summary>
		static Guid NewLoggedInMaster()
		{
			Guid master = EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			plc = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, master).ParentObjectGuid;
			MainWindowTests.Menu("&Online", "&Login");
			return master;
		}

		/// <summary>The device's editor, opened in the main window as a double click on the device opens it.</summary>
		static DeviceEditorView Open(Guid device)
		{
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			return Host.Find<DeviceEditorView>(frame);
		}

		/// <summary>The slave's online page: its expert settings switched on, the slave opened again.</summary>
		static DeviceEditorView OnlinePage(Guid slave)
		{
			Click(Open(slave), "_ckbExpert");
			return Open(slave);
		}

		/// <summary>Hides the main window again for the tests that follow.</summary>
		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		static T Get<T>(Control view, string stName) where T : Control { return (T)view.Controls.Find(stName, true).Single(); }

		/// <summary>Clicks the control on its page, the page's tab selected first.</summary>
		static void Click(DeviceEditorView view, string stName)
		{
			Control control = view.Controls.Find(stName, true).Single();
			Control tab = control;
			while (!(tab is TabPage)) tab = tab.Parent;
			view.SelectedTab = (TabPage)tab;
			if (control is CheckBox) ((CheckBox)control).Checked = !((CheckBox)control).Checked;
			else ((Button)control).PerformClick();
		}

		/// <summary>Answers the next file dialog with the path, then, if asked, the FoE file name dialog with OK.</summary>
		static void ChooseFile(string stPath, bool bFoE)
		{
			Host.OnDialog<Form>(dialog =>
			{
				if (bFoE) Host.OnDialog<FileUpDownloadForm>(form => Get<Button>(form, "_btOk").PerformClick());
				dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = stPath;
				dialog.AcceptButton.PerformClick();
			});
		}

		[Fact]
		public void MasterBrowse_ListsMachinesAdapters_ChosenOneIsSource()
		{
			DeviceEditorView view = Open(NewLoggedInMaster());
			string[] macs = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().GetAddressBytes()).Where(m => m.Length == 6).Select(m => BitConverter.ToString(m)).ToArray();
			string[] listed = null, texts = null;
			Host.OnDialog<NetworkAdaptersForm>(form =>
			{
				listed = Host.Find<ListBox>(form).Items.Cast<object>().Select(a => a.ToString()).ToArray();
				texts = new[] { "_okButton", "button1", "label2", "label1" }.Select(n => Get<Control>(form, n).Text).ToArray();
				Get<Button>(form, "_okButton").PerformClick();
			});
			Click(view, "_btnBrowse");
			Assert.NotEmpty(macs);
			Assert.Equal(macs.Select(m => m.Replace("-", "")), listed);
			Assert.Equal(new[] { "OK", "Cancel", "Network adapters of the PLC", "MAC address" }, texts);
			Assert.Equal(macs[0], Get<TextBox>(view, "_DeviceSource").Text);
		}

		[Fact]
		public void OnlinePage_SetsSlaveStates()
		{
			NewLoggedInMaster();
			Click(OnlinePage(ioSlave), "_btOp");
			Click(OnlinePage(soeSlave), "_btPreOp");
			OnlineDevice device = (OnlineDevice)SystemInstances.OnlineMgr.GetOnlineDevice(plc);
			Assert.Equal(new byte[] { 8, 2 }, device.SlaveStates.Values);
		}

		[Fact]
		public void Login_ShowsOnlinePageOfEditorOpenedBefore_Enabled_LogoutRemovesIt()
		{
			EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			DeviceEditorView view = OnlinePage(ioSlave);
			Assert.Empty(view.Controls.Find("_btOp", true));
			MainWindowTests.Menu("&Online", "&Login");
			Assert.True(Get<GroupBox>(view, "_grpStateMachine").Enabled && Get<GroupBox>(view, "_grpEeprom").Enabled);
			MainWindowTests.Menu("&Online", "Log&out");
			Assert.Empty(view.Controls.Find("_btOp", true));
		}

		[Fact]
		public void OnlinePage_FoEAndEeprom_DownloadThenUpload_GiveBackTheBytes()
		{
			NewLoggedInMaster();
			DeviceEditorView view = OnlinePage(ioSlave);
			string stDir = Path.GetDirectoryName(SystemInstances.Engine.Projects.PrimaryProject.Path);
			byte[] firmware = new byte[2500], eeprom = new byte[2048];
			new Random(1).NextBytes(firmware);
			new Random(2).NextBytes(eeprom);
			Directory.CreateDirectory(Path.Combine(stDir, "out"));
			File.WriteAllBytes(Path.Combine(stDir, "Firmware.efw"), firmware);
			File.WriteAllBytes(Path.Combine(stDir, "Eeprom.bin"), eeprom);
			ChooseFile(Path.Combine(stDir, "Firmware.efw"), true);
			Click(view, "_btDownload");
			ChooseFile(Path.Combine(stDir, "out", "Firmware.efw"), true);
			Click(view, "_btUpload");
			ChooseFile(Path.Combine(stDir, "Eeprom.bin"), false);
			Click(view, "_btWriteEeprom");
			ChooseFile(Path.Combine(stDir, "out", "Eeprom.bin"), false);
			Click(view, "_btReadEeprom");
			Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(stDir, "out", "Firmware.efw")));
			Assert.Equal(eeprom, File.ReadAllBytes(Path.Combine(stDir, "out", "Eeprom.bin")));
		}
	}
}
