// Part 002: the PROFINET scan page on the endpoint adapter below a netX coupler, run in-process
// through the plug-in's own code against the gateway stand-in (stations from a copy of its data file).
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Most state is static and shared by every fact: each fact calls OpenAdapter, which replaces
	/// project, coupler, adapter and stStations. Helpers such as RootItems, Stations and Open
	/// therefore always work on the running fact's project. xUnit makes a new instance for each
	/// fact and disposes it afterwards, so Dispose runs after every fact.
	/// </summary>
	public class ProfinetScanTests : IDisposable
	{
		static IProject project;
		/// <summary>
		/// coupler is the root device whose custom items hold the stored gateway, and adapter is
		/// the device below it that carries the scan page.
		/// </summary>
		static Guid coupler, adapter;
		static string stStations;

		/// <summary>A new project with a coupler and an endpoint adapter below it; the adapter's editor opened.</summary>
		static DeviceEditorView OpenAdapter()
		{
			project = Host.NewProject();
			coupler = DeviceRepository.AddDevice(project.Handle, Guid.Empty, "0000 8B6A");
			// The stations file is copied beside the new project and GHANDLE_STATIONS points at
			// the copy, so the names, addresses and resets a fact writes change only that copy;
			// Stations() reads the same copy for its expected rows.
			stStations = Path.Combine(Path.GetDirectoryName(project.Path), "Stations.txt");
			File.Copy(Path.Combine(Program.Dir, "GHandleStations.txt"), stStations);
			Environment.SetEnvironmentVariable("GHANDLE_STATIONS", stStations);
			return Open(adapter = DeviceRepository.AddDevice(project.Handle, coupler, "0000 0080"));
		}

		/// <summary>The device's editor, opened in the main window as a double click on the device opens it.</summary>
		static DeviceEditorView Open(Guid device)
		{
			// The frame is shown before the device is opened, and the editor is then looked up in
			// the frame's controls instead of being taken from OpenDevice.
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(device);
			return Host.Find<DeviceEditorView>(frame);
		}

		/// <summary>Logs out and hides the main window again for the tests that follow.</summary>
		public void Dispose()
		{
			// Controls.Find with true searches nested controls, and the null-conditional operators
			// leave nothing to click when no editor is open, so Dispose also works after a fact
			// that failed early.
			Button logout = Host.Find<DeviceEditorView>(SystemInstances.Engine.Frame.Form)?.Controls.Find("Logout", true).OfType<Button>().FirstOrDefault();
			logout?.PerformClick();
			// Clears the gateway that one fact sets, so later logins do not inherit it.
			Environment.SetEnvironmentVariable("GHANDLE_GATEWAY", null);
			SystemInstances.Engine.Frame.Form.Hide();
		}

		/// <summary>
		/// Single throws when no control, or more than one, has the name, and the cast throws on
		/// another control type, so a renamed control fails the fact here.
		/// </summary>
		static T Get<T>(Control view, string stName) where T : Control { return (T)view.Controls.Find(stName, true).Single(); }

		static void Click(Control view, string stButton, bool bConfirm = false)
		{
			// The handler must be registered before PerformClick, because PerformClick runs the
			// button's handler at once and the box opens during it; OK answers it as confirmed.
			if (bConfirm) Host.OnDialog<Form>(box => box.DialogResult = DialogResult.OK);
			Get<Button>(view, stButton).PerformClick();
		}

		static string Status(Control view) { return Host.Find<StatusStrip>(view).Items.Cast<ToolStripItem>().Single().Text; }

		/// <summary>The status line as drawn: its background (a transparent one shows black) is not its text's colour.</summary>
		static void AssertReadable(Control view)
		{
			StatusStrip strip = Host.Find<StatusStrip>(view);
			using (Bitmap bitmap = new Bitmap(strip.Width, strip.Height))
			{
				strip.DrawToBitmap(bitmap, new Rectangle(Point.Empty, strip.Size));
				// Row 1 at half width is taken as the background, and it is premultiplied by its
				// alpha as it would show: with A = 0 every channel becomes 0, which is black, and
				// with A = 128 and R = 200 the red becomes 200 * 128 / 255 = 100.
				Color back = bitmap.GetPixel(strip.Width / 2, 1);
				Assert.NotEqual(strip.Items[0].ForeColor.ToArgb(), Color.FromArgb(back.R * back.A / 255, back.G * back.A / 255, back.B * back.A / 255).ToArgb());
			}
		}

		/// <summary>
		/// Expected status texts come from the plug-in's own resource table, so they follow its
		/// wording instead of copies held in the test.
		/// </summary>
		static string Text(string stName) { return new ResourceManager("GarteDor.Properties.Resources", typeof(GarteDor.ProfinetScanControl).Assembly).GetString(stName); }

		static DeviceEditorView LoggedIn()
		{
			DeviceEditorView view = OpenAdapter();
			// Logging in through the gateway button is what the other facts need before ScanSlaves
			// is enabled.
			Click(view, "SelectGateway");
			return view;
		}

		/// <summary>Scans and returns the list's rows, each as its columns joined by ';'.</summary>
		static string[] Scan(Control view)
		{
			Click(view, "ScanSlaves");
			// A disabled ScanSlaves button counts as a scan in progress. Application.DoEvents lets
			// the page handle its messages until the button is enabled again. After 60 seconds the
			// loop stops and returns whatever rows the list holds.
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!Get<Button>(view, "ScanSlaves").Enabled && DateTime.Now < end) Application.DoEvents();
			return Get<ListView>(view, "listView1").Items.Cast<ListViewItem>().Select(i => string.Join(";", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
		}

		static ICustomItemList2 RootItems() { return (ICustomItemList2)((IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, coupler).Object).CustomItems; }

		/// <summary>The data of the root device's custom item, base64 as stored.</summary>
		static string RootItem(string stName) { return XElement.Parse(RootItems().Cast<ICustomItem>().Single(i => i.Name == stName).Data).Value; }

		/// <summary>
		/// FlashLed deletes this file first, so Led reads only the entries that fact writes.
		/// </summary>
		static string LedFile => Application.StartupPath + "\\ProfinetScanLed.xml";

		/// <summary>The LED state the page keeps for the MAC address.</summary>
		static string Led(string stMac)
		{
			// Single throws if the MAC address has no entry or several; the returned LedState text
			// is compared with "true" or "false".
			return XDocument.Load(LedFile).Descendants("LED_STATE").Single(e => (string)e.Element("MacAddress") == stMac).Element("LedState").Value;
		}

		static void Select(Control view, int nRow) { Get<ListView>(view, "listView1").Items[nRow].Selected = true; }

		/// <summary>The data file's stations in the list's column order: name, type, IP, MAC, vendor, device, role, mask, gateway.</summary>
		static string[] Stations()
		{
			// Lines starting with '#' are skipped, and the fields are reordered to the list's
			// columns: a line "a;b;c;d;e;f;g;h;i" becomes "a;b;c;f;g;h;i;d;e".
			return File.ReadAllLines(stStations).Where(l => !l.StartsWith("#")).Select(l => l.Split(';')).Select(f => string.Join(";", f[0], f[1], f[2], f[5], f[6], f[7], f[8], f[3], f[4])).ToArray();
		}

		[Fact]
		public void ScanFactory_GivesTheModuleType80ConnectorItsPage_OtherConnectorsNone()
		{
			DeviceEditorView view = OpenAdapter();
			Assert.Equal(new[] { "Assign Station name" }, view.TabPages.Cast<TabPage>().Select(p => p.Text));
			Assert.Equal("ProfinetScanControl", view.Editors.Single().GetType().Name);
			// The adapter has two connectors but its editor shows a single tab, so only one
			// connector gets the page.
			Assert.Equal(2, view.GetAssociatedDeviceObject(false).Connectors.Count);
			Assert.Empty(Open(coupler).TabPages);
		}

		[Fact]
		public void SelectGateway_StoresTheChosenGatewayInTheRootDevice_NextLoginReadsItBack_StatusLineReadable()
		{
			// This gateway is set before the login and is the one the root items must then hold.
			Environment.SetEnvironmentVariable("GHANDLE_GATEWAY", "Tcp/Ip;192.168.1.50");
			DeviceEditorView view = LoggedIn();
			Assert.True(Get<Button>(view, "ScanSlaves").Enabled);
			Assert.False(Get<Button>(view, "SelectGateway").Enabled);
			string stParameter = RootItem("GatewayParameter"), stDevDesc = RootItem("GatewayDevDesc");
			// The stored data is base64; it is decoded as ASCII and compared byte for byte with
			// fixed strings that contain the address and the device name.
			Assert.Equal("\x01\0\0\0\x0C\0\0\0192.168.1.50", Encoding.ASCII.GetString(Convert.FromBase64String(stParameter)));
			Assert.Equal("Tcp/Ip\0\0Tcp/Ip\0", Encoding.ASCII.GetString(Convert.FromBase64String(stDevDesc)));
			Click(view, "Logout");
			// Saving, closing and reopening from disk makes the later RootItem reads come from the
			// saved project, not from the objects in memory.
			project.Save();
			project.Close();
			project = SystemInstances.Engine.Projects.OpenProject(project.Path, true);
			Environment.SetEnvironmentVariable("GHANDLE_GATEWAY", null); // the dialog confirms what the login read back
			view = Open(adapter);
			Click(view, "SelectGateway");
			Assert.True(Get<Button>(view, "ScanSlaves").Enabled);
			// Equal values show that the second login read the stored gateway back and kept it
			// unchanged.
			Assert.Equal(stParameter, RootItem("GatewayParameter"));
			Assert.Equal(stDevDesc, RootItem("GatewayDevDesc"));
			Scan(view);
			// The status is the resource text followed by the count, so three stations would give
			// that text with "3" appended.
			Assert.Equal(Text("ActualFoundSlaves") + Stations().Length, Status(view));
			AssertReadable(view);
			Select(view, 0);
			Get<ComboBox>(view, "IPAddressCombo").Text = "127.0.0.5";
			Click(view, "AssignIPAddress");
			Assert.Equal(Text("IpaddressInvalid"), Status(view));
			AssertReadable(view);
		}

		[Fact]
		public void Scan_ListsEachStationOfTheDataFile()
		{
			DeviceEditorView view = LoggedIn();
			// Rows come in the data file's order; the other facts select stations by this index.
			Assert.Equal(Stations(), Scan(view));
			Assert.Equal(Text("ActualFoundSlaves") + Stations().Length, Status(view));
		}

		[Fact]
		public void SetStationNameAndIp_NextScanShowsThem_BadIpAddressRefused()
		{
			DeviceEditorView view = LoggedIn();
			Scan(view);
			Select(view, 2);
			Get<ComboBox>(view, "ConfStationName").Text = "drive-1";
			Click(view, "SendConf", true);
			Assert.Equal(Text("AssignSuccess"), Status(view));
			Select(view, 2);
			Get<ComboBox>(view, "IPAddressCombo").Text = "10.0.0.7";
			Get<TextBox>(view, "NetworkMaskOfSlave").Text = "255.0.0.0";
			Get<TextBox>(view, "GatewayAddr").Text = "10.0.0.1";
			Click(view, "AssignIPAddress");
			Assert.Equal(Text("AssignIPSuccess"), Status(view));
			// Only the name, IP, mask and gateway changed; the other columns keep their data-file
			// values.
			Assert.Equal("drive-1;PN drive;10.0.0.7;00-30-11-00-00-03;286;1027;1;255.0.0.0;10.0.0.1", Scan(view)[2]);
			Select(view, 0);
			Get<ComboBox>(view, "IPAddressCombo").Text = "127.0.0.5";
			Click(view, "AssignIPAddress");
			Assert.Equal(Text("IpaddressInvalid"), Status(view));
			// The refused assignment leaves row 0 as the data file has it.
			Assert.Equal(Stations()[0], Scan(view)[0]);
		}

		[Fact]
		public void FlashLed_OnAndOffKeptInLedFile_FactoryResetClearsNameAndIp()
		{
			File.Delete(LedFile);
			DeviceEditorView view = LoggedIn();
			Scan(view);
			Select(view, 1);
			// The first click turns the LED on and the second turns it off. Each click changes the
			// button's text and the state kept under row 1's MAC address.
			Click(view, "SetLED");
			Assert.Equal(Text("SetLEDSuccess"), Status(view));
			Assert.Equal(Text("StopLEDSignal"), Get<Button>(view, "SetLED").Text);
			Assert.Equal("true", Led("00-30-11-00-00-02"));
			Click(view, "SetLED");
			Assert.Equal(Text("ResetLEDSuccess"), Status(view));
			Assert.Equal(Text("SetLEDSignal"), Get<Button>(view, "SetLED").Text);
			Assert.Equal("false", Led("00-30-11-00-00-02"));
			Click(view, "FactoryReset");
			Assert.Equal(Text("FactoryResetSuccess"), Status(view));
			Assert.Equal(";PN IO device;0.0.0.0;00-30-11-00-00-02;286;515;1;0.0.0.0;0.0.0.0", Scan(view)[1]);
		}

		[Fact]
		public void Logout_ClearsTheListAndOffersTheGatewayAgain()
		{
			DeviceEditorView view = LoggedIn();
			Assert.NotEmpty(Scan(view));
			Click(view, "Logout");
			// Logout empties the list and leaves SelectGateway as the only one of these buttons
			// that is enabled.
			Assert.Empty(Get<ListView>(view, "listView1").Items);
			Assert.True(Get<Button>(view, "SelectGateway").Enabled);
			Assert.False(Get<Button>(view, "ScanSlaves").Enabled);
			Assert.False(Get<Button>(view, "Logout").Enabled);
		}
	}
}
