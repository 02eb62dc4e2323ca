// Part 006 (EtherCAT configurator): Project > Build on a PLC whose application references the EtherCAT
// driver library (named by the master's description), with a master and two imported slaves; the part's
// messages in the message view.
using System;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using _3S.CoDeSys.TaskConfig;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test builds its own master with slaves through EthercatTests.NewMasterWithSlaves and
	/// works on the primary project.
	/// </summary>
	public class EthercatBuildTests
	{
		static IObjectManager ObjectMgr => SystemInstances.ObjectMgr;

		[Fact]
		public void Build_PutsEtcConstantsOfMasterAndSlaves_MasterAddedCreatedItsTaskWithCycleTime()
		{
			Guid ioSlave, soeSlave;
			// The helper's return value, the master's Guid, is not needed here; the two slaves
			// come back through the out arguments.
			EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			MainWindowTests.Menu("&Project", "&Build");
			// The build fills the ETC_CONSTANTS group with one master, two slaves, no SDO, and
			// four input and four output bytes.
			Assert.Equal("1 2 0 4 4", string.Join(" ", new[] { "MASTERS", "SLAVES", "SDO", "INPUT_BYTES", "OUTPUT_BYTES" }.Select(n => Compiler.GlobalConstants["ETC_CONSTANTS"]["_ETC_NUMBER_OF_" + n])));
			int h = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			IMetaObject application = ObjectMgr.GetObjectToRead(h, SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
			Assert.Equal(new[] { "IoDrvEthercat, 1.0.0.0 (DRAVEVIO)" }, ((ApplicationObject)application.Object).Libraries);
			// Single requires the application to hold only the task configuration, and that to
			// hold only one task, made for the master: named after it, running at 4000 µs and
			// calling its EtherCAT_Task POU.
			IMetaObject taskConfig = ObjectMgr.GetObjectToRead(h, application.SubObjectGuids.Single());
			ITaskObject task = Assert.IsAssignableFrom<ITaskObject>(ObjectMgr.GetObjectToRead(h, taskConfig.SubObjectGuids.Single()).Object);
			Assert.Equal("EtherCAT master 4000 µs EtherCAT master.EtherCAT_Task", string.Join(" ", task.Name, task.Interval, task.IntervalUnit, task.POUs.Single().Name));
		}

		/// <summary>Changes a parameter of the master's EtherCAT connector and stores the master.</summary>
		static void SetMasterParameter(Guid master, uint id, string stValue)
		{
			// Connectors[1], the master's second connector, holds the EtherCAT parameters; the
			// change takes effect only once SetObject stores the modified object.
			IMetaObject mo = ObjectMgr.GetObjectToModify(SystemInstances.Engine.Projects.PrimaryProject.Handle, master);
			((IDeviceObject)mo.Object).Connectors[1].HostParameterSet.GetParameter(id).Value = stValue;
			ObjectMgr.SetObject(mo, true);
		}

		[Fact]
		public void MasterWithoutSourceMac_ShowsEtherCATMessageInMessageView_UntilMacIsSet()
		{
			Guid ioSlave, soeSlave;
			Guid master = EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			ListBox view = Host.Find<MessageView>(SystemInstances.FrameForm);
			const string MESSAGE = "Ethercat: EtherCAT master : Neither the source MAC address nor the network adapter name is set.";
			// Storing any change, here the cycle time, runs the check; with neither a MAC nor an
			// adapter name set, the message appears in the view.
			SetMasterParameter(master, ETCConstants.ETC_MASTER_CYCLETIME, "2000");
			Assert.Contains(MESSAGE, view.Items.Cast<string>());
			// A nonzero source MAC clears the message on the next store.
			SetMasterParameter(master, ETCConstants.ETC_MACADR1, "1");
			Assert.DoesNotContain(MESSAGE, view.Items.Cast<string>());
		}
	}
}
