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
	public class EthercatSlaveTests : IDisposable
	{
		static DeviceEditorView Open(out IConnector connector)
		{
			Guid ioSlave, soeSlave;
			EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			MainFrame frame = (MainFrame)SystemInstances.Engine.Frame;
			frame.Show();
			frame.OpenDevice(ioSlave);
			connector = ((IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, ioSlave).Object).Connectors.Cast<IConnector>().Single();
			return Host.Find<DeviceEditorView>(frame);
		}

		public void Dispose() { SystemInstances.Engine.Frame.Form.Hide(); }

		[Fact]
		public void SlaveEditor_Opens()
		{
			IConnector connector;
			DeviceEditorView view = Open(out connector);
			Assert.Equal(new[] { "Slave", "FMMU/Sync", "Process Data", "Startup Parameters" }, view.TabPages.Cast<TabPage>().Select(t => t.Text).ToArray());
		}
	}
}
