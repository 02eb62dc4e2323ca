// Part 001: the coupler editors opened on devices from the repository, and the coupler service,
// run in-process through the plug-in's own code as the program loads it.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using DRAVEVIO.AC500.DeviceEditor_Couplers;
using DRAVEVIO_IPAddressControlLibrary;
using Xunit;

namespace Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it, so the main window
	/// that Open shows is hidden again before the next test; the only state carried between tests
	/// is the static project field and the running program itself.
	/// </summary>
	public class CouplerTests : IDisposable
	{
		/// <summary>
		/// Repository identifiers that Add passes on; each test starts from a CPU at the top of a
		/// new project and adds couplers below it, with a slave below its master or bus.
		/// </summary>
		const string CPU = "1020 1000", PN_MASTER = "1020 0080", PN_SLAVE = "1020 0081", PB_MASTER = "1020 0032", PB_SLAVE = "1020 0033", CAN_BUS = "1020 0035", CAN_SLAVE = "0000 0018";
		/// <summary>
		/// Set only by NewCpu and read by Add and Param through its handle, so every test must call
		/// NewCpu before adding or reading devices; a later NewCpu replaces the project that
		/// earlier devices belong to.
		/// </summary>
		static IProject project;

		/// <summary>
		/// The device is added as a child of parent in the current project, and its new object Guid
		/// is returned; Guid.Empty as parent adds it at the top level, as NewCpu does.
		/// </summary>
		static Guid Add(Guid parent, string stId) { return DeviceRepository.AddDevice(project.Handle, parent, stId); }

		/// <summary>
		/// The project is stored before the CPU is added, because Add reads its handle.
		/// </summary>
		static Guid NewCpu() { project = Host.NewProject(); return Add(Guid.Empty, CPU); }

		/// <summary>The device's editor, opened in the main window as a double click on the device opens it.</summary>
		static DeviceEditorView Open(Guid device)
		{
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			return Host.Find<DeviceEditorView>(frame);
		}

		/// <summary>Hides the main window again for the tests that follow.</summary>
		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		/// <summary>
		/// Controls.Find with true searches all nested controls; Single throws unless exactly one
		/// control carries the name, so a renamed or duplicated control fails the test at this
		/// call.
		/// </summary>
		static T Get<T>(DeviceEditorView view, string stName) where T : Control { return (T)view.Controls.Find(stName, true).Single(); }

		/// <summary>
		/// Reads the device object and asks each connector's host parameter set in turn for lId;
		/// the first non-null result is returned, and First throws if no connector has the
		/// parameter.
		/// </summary>
		static IParameter Param(Guid device, long lId)
		{
			IDeviceObject obj = (IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, device).Object;
			return obj.Connectors.Cast<IConnector>().Select(c => c.HostParameterSet.GetParameter(lId)).First(p => p != null);
		}

		/// <summary>
		/// Walks sub-element indices from the parameter: Sub(a, 512, 2, 4) takes parameter 512,
		/// then its sub-element 2, then that one's sub-element 4, and returns its value text; with
		/// no path, Aggregate returns the parameter's own value.
		/// </summary>
		static string Sub(Guid device, long lId, params int[] path) { return path.Aggregate((IDataElement)Param(device, lId), (e, i) => e.SubElements[i]).Value; }

		/// <summary>
		/// The protected handler, such as OnKeyPress or OnLeave, is invoked through reflection so
		/// that the control reacts as it would to real input; if the name is not found, GetMethod
		/// returns null and Invoke throws.
		/// </summary>
		static void Call(Control control, string stMethod, EventArgs e) { control.GetType().GetMethod(stMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e }); }

		/// <summary>
		/// The texts of the messages in the coupler category, which the tests search for what the
		/// editors and the service report.
		/// </summary>
		static string[] Messages() { return SystemInstances.MessageStorage.GetMessages(CouplerMessageCategory.Message).Select(m => m.Text).ToArray(); }

		[Fact]
		public void EditorChoice_EachCouplerConnectorGetsItsPage_OtherConnectorsNone()
		{
			Guid cpu = NewCpu();
			// Each call adds a new device of that type under the CPU, opens it and joins the type
			// names of its view's editors; an empty string means the device has no coupler page.
			string Editors(string stId) { return string.Join(",", Open(Add(cpu, stId)).Editors.Select(e => e.GetType().Name)); }
			// The CPU itself gets no coupler page.
			Assert.Equal("", string.Join(",", Open(cpu).Editors.Select(e => e.GetType().Name)));
			Assert.Equal("ProfinetMaster_Control", Editors(PN_MASTER));
			Assert.Equal("ProfinetSlave_Control", Editors(PN_SLAVE));
			Assert.Equal("ProfibusMaster_Control", Editors(PB_MASTER));
			Assert.Equal("ProfibusSlave_Control", Editors(PB_SLAVE));
			Assert.Equal("CANBus_Control", Editors(CAN_BUS));
			Assert.Equal("CANSlave_Control", Editors(CAN_SLAVE));
			Assert.Equal("", Editors("0000 0081")); // a PROFINET slave that is no AC500 device
			// The PROFINET slave page sits on the first tab of its editor.
			Assert.Equal("PROFINET slave", Open(Add(cpu, PN_SLAVE)).TabPages[0].Text);
		}

		[Fact]
		public void ProfinetSlave_SettingsGoIntoParameter512_BadOrTakenStationNamesAreReported()
		{
			// Two slaves on one master, so that b can later try the name a already holds.
			Guid master = Add(NewCpu(), PN_MASTER), a = Add(master, PN_SLAVE), b = Add(master, PN_SLAVE);
			DeviceEditorView view = Open(a);
			// Each address box writes its four bytes into one sub-element of sub-element 2 of
			// parameter 512, shown in hex: 10 becomes 16#A and 255 becomes 16#FF.
			Get<DRAVEVIO_IPAddressUserControl>(view, "ipAddress").SetAddressBytes(new byte[] { 10, 1, 2, 3 });
			Get<DRAVEVIO_IPAddressUserControl>(view, "subNetMask").SetAddressBytes(new byte[] { 255, 255, 0, 0 });
			Get<DRAVEVIO_IPAddressUserControl>(view, "defaultGateway").SetAddressBytes(new byte[] { 10, 1, 0, 254 });
			Get<ComboBox>(view, "cboRtClass").SelectedIndex = 2;
			Get<NumericUpDown>(view, "updownVlanID").Value = 5;
			Get<NumericUpDown>(view, "updownVlanPrio").Value = 3;
			Get<ComboBox>(view, "cboSendClock").SelectedIndex = 3;
			Get<ComboBox>(view, "cboReducRatio").SelectedIndex = 2;
			Get<CheckBox>(view, "chkWatchdog").Checked = true;
			Get<NumericUpDown>(view, "updownTime").Value = 100;
			TextBox name = Get<TextBox>(view, "txtStationName");
			name.Text = "io_1";
			// The station name is committed by an Enter key press, sent here as the character '\r'
			// through OnKeyPress.
			Call(name, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.Equal(new[] { "[16#A,16#1,16#2,16#3]", "[16#FF,16#FF,16#0,16#0]", "[16#A,16#1,16#0,16#FE]" }, new[] { 0, 1, 2 }.Select(i => Sub(a, 512, 2, i)));
			Assert.Equal("'io_1'", Sub(a, 512, 2, 4));
			// Sub-elements 3 to 8 are read in the order the settings above were made; the combo
			// box indexes are not stored as they are, with send clock index 3 giving 64 and
			// reduction ratio index 2 giving 4.
			Assert.Equal(new[] { "2", "5", "3", "64", "4", "100" }, new[] { 3, 4, 5, 6, 7, 8 }.Select(i => Sub(a, 512, i)));
			// The name is stored, as the check of sub-element 4 shows, even though it is reported
			// for invalid characters.
			Assert.Contains("Stationname contains invalid characters: io_1 for Device Guid: " + a, Messages());
			name = Get<TextBox>(Open(b), "txtStationName");
			name.Text = "io_1";
			Call(name, "OnKeyPress", new KeyPressEventArgs('\r'));
			// The second slave under the same master gets the duplicate-name message, carrying its
			// own Guid.
			Assert.Contains("Stationname already exists: io_1 for Device Guid: " + b, Messages());
			Assert.Equal("io_1", Get<TextBox>(Open(a), "txtStationName").Text); // its stored name shown again, not the default
		}

		[Fact]
		public void ProfinetMaster_StationNameAndIpSettingsGoIntoTheirParameters()
		{
			Guid master = Add(NewCpu(), PN_MASTER);
			DeviceEditorView view = Open(master);
			Get<TextBox>(view, "txtStationName").Text = "plc1";
			string[] boxes = { "ipAddress", "subNetMask", "defaultGateway", "ipAddressFirstSlave", "ipAddressLastSlave", "subNetMaskSlave", "defaultGatewaySlave" };
			for (int i = 0; i < boxes.Length; i++)
				Get<DRAVEVIO_IPAddressUserControl>(view, boxes[i]).SetAddressBytes(new byte[] { 10, 9, 8, (byte)(i + 1) });
			Assert.Equal("'plc1'", Param(master, 130).Value);
			// Parameters 256 to 258 and 384 to 387 take the boxes in the order listed; because the
			// last byte stays below 10, writing it in decimal after 16# matches its hex form.
			Assert.Equal(new[] { 256, 257, 258, 384, 385, 386, 387 }.Select((id, i) => "[16#A,16#9,16#8,16#" + (i + 1) + "]"), new long[] { 256, 257, 258, 384, 385, 386, 387 }.Select(id => Param(master, id).Value));
			Param(master, 130).Value = "'plc2'"; // a change from elsewhere reloads the page
			// The page shows the name without the quotes that the parameter stores.
			Assert.Equal("plc2", Get<TextBox>(view, "txtStationName").Text);
		}

		[Fact]
		public void ProfibusSlave_PageAndGroupsDialogWriteTheSlaveParameters_DefaultValuesReloads()
		{
			Guid slave = Add(Add(NewCpu(), PB_MASTER), PB_SLAVE);
			DeviceEditorView view = Open(slave);
			// The handler is registered before the Groups button is clicked, so it runs when the
			// dialog opens: it ticks groups 2 and 5 and closes the dialog with OK.
			Host.OnDialog<PB_Groups_Dlg>(dlg =>
			{
				((CheckBox)dlg.Controls.Find("chkGroup2", true)[0]).Checked = true;
				((CheckBox)dlg.Controls.Find("chkGroup5", true)[0]).Checked = true;
				((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();
			});
			Get<Button>(view, "btnGroups").PerformClick();
			Get<CheckBox>(view, "chkWatchdog").Checked = false;
			Get<NumericUpDown>(view, "upDownWdTime").Value = 1000;
			Get<NumericUpDown>(view, "upDownTSDR").Value = 20;
			Get<ComboBox>(view, "cboDPV1").SelectedIndex = 0;
			Get<ComboBox>(view, "cboBlockParameter").SelectedIndex = 1;
			Get<ComboBox>(view, "cboDiagnosis").SelectedIndex = 0;
			Get<NumericUpDown>(view, "upDownAddress").Value = 7;
			// These are the sub-elements of parameter 0x50000 after the edits above; index 4 is
			// not checked.
			Assert.Equal(new[] { "176", "1", "100", "20", "18" }, new[] { 0, 1, 2, 3, 5 }.Select(i => Sub(slave, 0x50000, i)));
			// Sub-element 6 holds an array whose first element is compared whole, as text.
			Assert.Equal("[0,0,0,1,0]", Sub(slave, 0x50000, 6, 0));
			Assert.Equal("0", Sub(slave, 0x50002, 0));
			Assert.Equal("7", Param(slave, 0x50001).Value);
			// The button resets the slave parameters and the page reloads them, as the combo box
			// indexes 1, 0, 1 and the changed array value below show.
			Get<Button>(view, "btnDefaultValues").PerformClick();
			Assert.Equal(new[] { 1, 0, 1 }, new[] { "cboDPV1", "cboBlockParameter", "cboDiagnosis" }.Select(n => Get<ComboBox>(view, n).SelectedIndex));
			Assert.Equal("[128,0,0,0,1]", Sub(slave, 0x50000, 6, 0));
		}

		[Fact]
		public void ProfibusMaster_PageShowsAndWritesTheBusParameters()
		{
			Guid master = Add(NewCpu(), PB_MASTER);
			DeviceEditorView view = Open(master);
			// Host.Find returns the page's combo box, here the baud rate, which shows its stored
			// 1500000 before any change.
			ComboBox baudrate = Host.Find<ComboBox>(view);
			Assert.Equal("1500000", baudrate.Text);
			baudrate.Text = "12000000";
			Host.Find<NumericUpDown>(view).Value = 50; // the min. slave interval
			// The baud rate text and the minimum slave interval are stored in sub-elements 2 and 3
			// of parameter 0x50000 as entered.
			Assert.Equal("12000000", Sub(master, 0x50000, 2));
			Assert.Equal("50", Sub(master, 0x50000, 3));
		}

		[Fact]
		public void CanBus_PageWritesBusSettingsAndShowsMaskAndCodeInHex()
		{
			Guid bus = Add(NewCpu(), CAN_BUS);
			DeviceEditorView view = Open(bus);
			Get<ComboBox>(view, "cboBaudrate").Text = "500";
			Get<NumericUpDown>(view, "upDownNetwork").Value = 2;
			Get<CheckBox>(view, "chkStopInError").Checked = true;
			Get<CheckBox>(view, "chkSendStartNode").Checked = false;
			Get<CheckBox>(view, "chkEnable29bitCobID").Checked = true;
			Assert.True(Get<TextBox>(view, "txtMaskByte0").Enabled);
			// Mask byte 3 is the most significant, so 1F, FF, FF, FF give 0x1FFFFFFF, which
			// parameter 11603 holds as 536870911.
			Get<TextBox>(view, "txtMaskByte3").Text = "1F";
			foreach (string stBox in new[] { "txtMaskByte2", "txtMaskByte1", "txtMaskByte0" }) Get<TextBox>(view, stBox).Text = "FF";
			// Leaving one mask box stores the mask built from all four boxes, so the three boxes
			// filled before it need no leave of their own.
			Call(Get<TextBox>(view, "txtMaskByte3"), "OnLeave", EventArgs.Empty);
			Get<TextBox>(view, "txtCodeByte0").Text = "12";
			Call(Get<TextBox>(view, "txtCodeByte0"), "OnLeave", EventArgs.Empty);
			// Parameters 0 and 2 take the baud rate and network number, 11600 to 11602 take the
			// three check boxes as 1 or 0, 11603 takes the mask and 11604 the code, whose byte 0
			// of hex 12 is 18.
			Assert.Equal(new[] { "500", "2", "1", "0", "1", "536870911", "18" }, new long[] { 0, 2, 11600, 11601, 11602, 11603, 11604 }.Select(id => Param(bus, id).Value));
			// A value written from outside is split back into the boxes in hex, with byte 0
			// holding the least significant byte, 0x78.
			Param(bus, 11603).Value = 0x12345678.ToString();
			Assert.Equal(new[] { "78", "56", "34", "12" }, new[] { 0, 1, 2, 3 }.Select(i => Get<TextBox>(view, "txtMaskByte" + i).Text));
			Get<TextBox>(view, "txtMaskByte0").Text = "5";
			Call(Get<TextBox>(view, "txtMaskByte0"), "OnLeave", EventArgs.Empty);
			Assert.Equal(0x12345605.ToString(), Param(bus, 11603).Value); // a one-digit box is a byte of its own
		}

		[Fact]
		public void CanBus_NumberTypedAndNotLeft_StoredByFileSave()
		{
			Guid bus = Add(NewCpu(), CAN_BUS);
			// The number is typed into the up-down's inner text box and not committed by leaving
			// it; File > Save, run through the command Guid below, must still store it in
			// parameter 2.
			Get<NumericUpDown>(Open(bus), "upDownNetwork").Controls.OfType<TextBox>().Single().Text = "3"; // typed, the box not left
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{0E1415D3-E28C-46ec-93B1-10A1D470F9DF}"), null); // File > Save
			Assert.Equal("3", Param(bus, 2).Value);
		}

		[Fact]
		public void CanSlave_BootUpPageShowsAndWritesNodeActiveAndSteps()
		{
			Guid slave = Add(Add(NewCpu(), CAN_BUS), CAN_SLAVE);
			DeviceEditorView view = Open(slave);
			// These are the defaults of a newly added CAN slave: node active and reset on, check
			// node off, profile 401 and type 5, and the profile box disabled.
			Assert.True(Get<CheckBox>(view, "chkNodeActive").Checked);
			Assert.False(Get<CheckBox>(view, "chkCheckNode").Checked);
			Assert.True(Get<CheckBox>(view, "chkNodeReset").Checked);
			Assert.Equal(new[] { "401", "5" }, new[] { Get<TextBox>(view, "txtProfile").Text, Get<TextBox>(view, "txtType").Text });
			Assert.False(Get<TextBox>(view, "txtProfile").Enabled);
			Get<CheckBox>(view, "chkNodeActive").Checked = false;
			Get<CheckBox>(view, "chkCheckNode").Checked = true;
			Get<CheckBox>(view, "chkInitiatePDO").Checked = false;
			// The three changes are written at once: 11611 goes from its starting 1 to 0, 11610
			// from 2 to 0x80 (128), and the profile box becomes editable.
			Assert.Equal("0", Param(slave, 11611).Value);
			Assert.Equal(0x80.ToString(), Param(slave, 11610).Value);
			Assert.True(Get<TextBox>(view, "txtProfile").Enabled);
			Assert.False(Get<Control>(view, "excludeCheckNode").Visible);
		}

		[Fact]
		public void CouplerService_AddsBootUpParameters_RecomputesTtr_ForgetsStationsOnClose()
		{
			Guid cpu = NewCpu();
			Guid canSlave = Add(Add(cpu, CAN_BUS), CAN_SLAVE);
			// The service adds the boot-up parameters, starting at 2 and 1, as soon as the CAN
			// slave is added, without its editor being opened.
			Assert.Equal(new[] { "2", "1" }, new[] { Param(canSlave, 11610).Value, Param(canSlave, 11611).Value });
			Guid master = Add(cpu, PB_MASTER);
			Guid slave = Add(master, PB_SLAVE);
			// (5682 + 0) * (1 + repeater 1) + one slave (2 * 9 * 11 + 37); slot time 6 * 20
			Assert.Equal(new[] { "11599", "120" }, new[] { Sub(master, 0x50000, 8), Sub(master, 0x50000, 15) });
			SystemInstances.ObjectMgr.RemoveObject(project.Handle, slave);
			// Removing the slave drops its 235, which leaves 11364.
			Assert.Equal("11364", Sub(master, 0x50000, 8));
			TextBox name = Get<TextBox>(Open(Add(Add(cpu, PN_MASTER), PN_SLAVE)), "txtStationName");
			name.Text = "io1";
			Call(name, "OnKeyPress", new KeyPressEventArgs('\r'));
			// NewCpu replaces the project, and the same name in the new project raises no
			// duplicate message, so the service has dropped the first project's station names; io1
			// also contains no character that the check rejects.
			name = Get<TextBox>(Open(Add(Add(NewCpu(), PN_MASTER), PN_SLAVE)), "txtStationName");
			name.Text = "io1";
			Call(name, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.Empty(Messages());
		}
	}
}
