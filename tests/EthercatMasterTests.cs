// Part 006: the EtherCAT master page (connector module type 0x40) in the device editor, and the
// project notifications about masters, run in-process as the program joins them.
using System;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using _3S.CoDeSys.TaskConfig;
using PELTELOR.ElreVia.Ethercat;
using PELTELOR.ElreVia.Ethercat.Controls;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Dispose hides the main window that the Open helper shows, after each test.
	/// </summary>
	public class EthercatMasterTests : IDisposable
	{
		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		static IParameterSet Params(Guid device)
		{
			IDeviceObject obj = (IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, device).Object;
			// The first connector with any host parameter is taken, and its whole set is returned;
			// the EtherCAT parameters are on it.
			return obj.Connectors.Cast<IConnector>().First(c => c.HostParameterSet.Count > 0).HostParameterSet;
		}

		static string Value(Guid device, uint id) { return Params(device).GetParameter(id).Value; }

		/// <summary>The device's editor, opened in the main window as a double click opens it.</summary>
		static DeviceEditorView Open(Guid device)
		{
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			return Host.Find<DeviceEditorView>(frame);
		}

		static T Get<T>(DeviceEditorView view, string stName) where T : Control { return (T)view.Controls.Find(stName, true).Single(); }

		/// <summary>
		/// Runs File &gt; Save with an empty argument list.
		/// </summary>
		static void SaveProject() { ((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{0E1415D3-E28C-46ec-93B1-10A1D470F9DF}"), new string[0]); }

		/// <summary>
		/// Returns the global start address held in the slave's nth FMMU parameter, ETC_FMMUPARAADR
		/// + n; in these tests 1 holds the outputs and 2 the inputs.
		/// </summary>
		static string Fmmu(Guid slave, uint n) { return Params(slave).GetParameter(ETCConstants.ETC_FMMUPARAADR + n).SubElements[ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR].Value; }

		[Fact]
		public void MasterPage_ShowsAndWritesMasterParameters_SaveUpdatesSlaveTimingAndManualAddresses()
		{
			Guid io, soe;
			Guid master = EthercatTests.NewMasterWithSlaves(out io, out soe);
			IParameterSet set = Params(master);
			set.GetParameter(ETCConstants.ETC_MACADR1).Value = "17";
			// MACADR1 holds the MAC's first two bytes and MACADR2 its last four: 17 is 0x0011 and
			// 573785173 is 0x22334455.
			set.GetParameter(ETCConstants.ETC_MACADR2).Value = "573785173"; // 00-11-22-33-44-55
			set.GetParameter(ETCConstants.ETC_MASTER_NETWORKNAME).Value = "'eth0'";
			set.GetParameter(ETCConstants.ETC_MASTER_SLAVEAUTORESTART).Value = "True";
			set.GetParameter(ETCConstants.ETC_MASTER_CYCLETIME).Value = "2000";
			// The IO slave is given DC sync parameters so that Save has them to update.
			Params(io).AddParameter(ETCConstants.ETC_DC_SYNC0CYCLETIME, "Sync0", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:DWORD");
			Params(io).AddParameter(ETCConstants.ETC_DC_SYNC0CYCLEFACTOR, "Sync0Factor", AccessRight.Read, AccessRight.Read, ChannelType.None, "std:STRING").Value = "'x 2'";
			DeviceEditorView view = Open(master);
			Assert.Equal("00-11-22-33-44-55", Get<TextBox>(view, "_DeviceSource").Text);
			Assert.Equal("FF-FF-FF-FF-FF-FF", Get<TextBox>(view, "_DeviceDest").Text);
			Assert.True(Get<CheckBox>(view, "_checkBroadcast").Checked);
			Assert.Equal("eth0", Get<TextBox>(view, "_tbNetworkName").Text);
			Assert.False(Get<TextBox>(view, "_tbNetworkName").Enabled); // selected by MAC
			Assert.True(Get<CheckBox>(view, "_checkAutoconfig").Checked);
			Assert.False(Get<CheckBox>(view, "_ckbUseLRW").Checked);
			Assert.True(Get<CheckBox>(view, "_ckbAutoRestart").Checked);
			Assert.Equal(2000, Get<NumericUpDown>(view, "numericUpDown1").Value);
			// The input and output images default to 0x10000 and 0x20000.
			Assert.Equal("16#10000", Get<Control>(view, "_InAdress").Text);
			Assert.Equal("16#20000", Get<Control>(view, "_OutAdress").Text);

			// The address is typed without separators and is shown back below as
			// 00-0A-0B-0C-0D-0E.
			Get<TextBox>(view, "_DeviceSource").Text = "000a0b0c0d0e";
			Get<TextBox>(view, "_tbNetworkName").Text = "eth1";
			Get<CheckBox>(view, "_checkBroadcast").Checked = false;
			Get<TextBox>(view, "_DeviceDest").Text = "01-02-03-04-05-06";
			Get<CheckBox>(view, "_ckbAutoRestart").Checked = false;
			Get<CheckBox>(view, "_ckbUseLRW").Checked = true;
			// The check box writes its parameter at once, before it is unchecked again.
			Assert.Equal("True", Value(master, ETCConstants.ETC_MASTER_USELRW));
			Get<CheckBox>(view, "_ckbUseLRW").Checked = false;
			Get<NumericUpDown>(view, "numericUpDown1").Value = 1000;
			Get<CheckBox>(view, "_checkAutoconfig").Checked = false;
			Get<NumericalHexControl>(view, "_InAdress").Value = 0x30000;
			Assert.Equal("00-0A-0B-0C-0D-0E", Get<TextBox>(view, "_DeviceSource").Text);
			// The MAC addresses are split the same way as above: 0x000A is 10 and 0x0B0C0D0E is
			// 185339150, while the destination's 0x0102 is 258 and 0x03040506 is 50595078; 196608
			// is 0x30000.
			Assert.Equal(new[] { "10", "185339150", "258", "50595078", "'eth1'", "False", "False", "1000", "0", "196608" }, new[] { ETCConstants.ETC_MACADR1, ETCConstants.ETC_MACADR2, ETCConstants.ETC_MACADRDEST1, ETCConstants.ETC_MACADRDEST2, ETCConstants.ETC_MASTER_NETWORKNAME,
				ETCConstants.ETC_MASTER_SLAVEAUTORESTART, ETCConstants.ETC_MASTER_USELRW, ETCConstants.ETC_MASTER_CYCLETIME, ETCConstants.ETC_AUTOCONFIG, ETCConstants.ETC_PIMAGEINADR }.Select(id => Value(master, id)));
			Assert.Equal("16#10000", Fmmu(io, 2)); // manual mode: the slaves' inputs laid out from the input image

			SaveProject();
			Assert.Equal("2000", Value(io, ETCConstants.ETC_DC_SYNC0CYCLETIME));
			// After Save, the IO slave's outputs stay at 0x20000 and its inputs move to the new
			// input image at 0x30000.
			Assert.Equal(new[] { "16#20000", "16#30000" }, new[] { Fmmu(io, 1), Fmmu(io, 2) });
		}

		[Fact]
		public void Notifications_MasterWithoutMacOrAdapterName_ManualModeAddsSlaveAddresses_MasterTaskChecked()
		{
			Guid io, soe;
			Guid master = EthercatTests.NewMasterWithSlaves(out io, out soe);
			int h = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			IObjectManager objectMgr = SystemInstances.ObjectMgr;
			Guid app = SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication; // the PLC's, below its Plc Logic
			// Only messages in the EtherCAT category are counted.
			string[] Messages() { return SystemInstances.MessageStorage.GetMessages(EtherCATMessageCategory.Instance).Select(m => m.Text).ToArray(); }
			// Reads the device for modification, changes one parameter on its first non-empty
			// connector and stores it, which triggers the project notifications.
			void Modify(Guid device, uint id, string stValue)
			{
				IMetaObject mo = objectMgr.GetObjectToModify(h, device);
				((IDeviceObject)mo.Object).Connectors.Cast<IConnector>().First(c => c.HostParameterSet.Count > 0).HostParameterSet.GetParameter(id).Value = stValue;
				objectMgr.SetObject(mo, true);
			}
			Guid other = DeviceRepository.AddDevice(h, objectMgr.GetObjectToRead(h, master).ParentObjectGuid, EthercatTests.MASTER); // checked after the first
			// The second master is given a source MAC, so the single message left belongs to the
			// first master.
			Modify(other, ETCConstants.ETC_MACADR2, "2");
			Assert.Single(Messages());
			// Any stored change rechecks the master; the input image at 262144 (0x40000) is used
			// below once addressing becomes manual.
			Modify(master, ETCConstants.ETC_PIMAGEINADR, "262144");
			Assert.Equal(new[] { "EtherCAT master : Neither the source MAC address nor the network adapter name is set." }, Messages());
			Modify(master, ETCConstants.ETC_MACADR2, "1");
			Assert.Empty(Messages());
			// Selecting by name with no name set counts as unset again.
			Modify(master, ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME, "True");
			Assert.Single(Messages()); // selected by name, but no name
			Modify(master, ETCConstants.ETC_MASTER_NETWORKNAME, "'eth0'");
			Assert.Empty(Messages());
			// While autoconfig is on, no FMMU address is written.
			Assert.Equal("", Fmmu(io, 2));
			Modify(master, ETCConstants.ETC_AUTOCONFIG, "0");
			Guid io2 = DeviceRepository.AddDevice(h, master, EthercatTests.IO_SLAVE);
			// Turning autoconfig off lays the inputs out from 0x40000 at 2 bytes per slave, and a
			// slave added afterwards gets the next address.
			Assert.Equal(new[] { "16#40000", "16#40002", "16#40004" }, new[] { Fmmu(io, 2), Fmmu(soe, 2), Fmmu(io2, 2) }); // laid out one after the other from the input image
			IMetaObject taskConfig = objectMgr.GetObjectToRead(h, objectMgr.GetObjectToRead(h, app).SubObjectGuids.Single());
			ITaskObject task = taskConfig.SubObjectGuids.Select(g => (ITaskObject)objectMgr.GetObjectToRead(h, g).Object).Single(t => t.Name == "EtherCAT master"); // the other master's is "EtherCAT master_1"
			// The task configuration below the application holds the master's task, running at
			// 4000 µs and calling EtherCAT_Task.
			Assert.Equal("Task Configuration/EtherCAT master 4000µs EtherCAT master.EtherCAT_Task", taskConfig.Name + "/" + task.Name + " " + task.Interval + task.IntervalUnit + " " + task.POUs.Single().Name);
			Get<NumericUpDown>(Open(master), "numericUpDown1").Value = 1000;
			// Saving after the cycle time is set to 1000 on the master page sets the same task's
			// interval to 1000.
			SaveProject(); // the master page corrects the task's interval
			Assert.Equal("1000", task.Interval);
		}
	}
}
