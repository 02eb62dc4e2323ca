// Part 006's configuration export, run by part 009's Create configuration data into Config.ccf.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using DRAVEVIO.LegacyPLCNode;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatExportTests
	{
		/// <summary>Runs Create configuration data on the master's PLC and reads the master's configuration XML back from Config.ccf.</summary>
		internal static XElement CreateConfiguration(Guid master)
		{
			IObjectManager objectMgr = SystemInstances.ObjectMgr;
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			// The master's parent is the PLC, whose LegacyPLCLogic child Single requires to be
			// unique.
			Guid plc = objectMgr.GetObjectToRead(project.Handle, master).ParentObjectGuid;
			IMetaObject node = objectMgr.GetObjectToRead(project.Handle, plc).SubObjectGuids.Select(g => objectMgr.GetObjectToRead(project.Handle, g)).Single(m => m.Object is LegacyPLCLogic);
			// The node is selected in the structured view, and its Guid is passed as the command's
			// argument, before the command runs.
			project.SelectSVNode(objectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}"), new[] { node.ObjectGuid.ToString() });
			// The command has written Config.ccf at the path named by the node's project info.
			byte[] ccf = File.ReadAllBytes(((LegacyPLCLogic)objectMgr.GetObjectToRead(project.Handle, node.ObjectGuid).Object).ProjectInfo.ConfigFilePath);
			// Reads a big-endian 32-bit integer at offset i; for example, bytes 00 00 00 40 give
			// 0x40.
			Func<int, int> at = i => ccf[i] << 24 | ccf[i + 1] << 16 | ccf[i + 2] << 8 | ccf[i + 3];
			// The records are 20 bytes each, running from offset 24 up to the offset stored at 16;
			// at(16) = 64 gives two records, at 24 and 44. Single throws unless exactly one record
			// starts with 0x40, the master's module type.
			int record = Enumerable.Range(0, (at(16) - 24) / 20).Select(i => 24 + 20 * i).Single(r => at(r) == 0x40); // the master's connector record
			int parameters = at(record + 12); // parameter 1 points at the XML, parameter 2 holds its size
			// The two parameter entries are 16 bytes apart, with each value 4 bytes in; the bytes
			// are decoded as ISO-8859-1, and the Config element below the root is returned.
			return XElement.Parse(Encoding.GetEncoding("ISO8859-1").GetString(ccf, at(parameters + 4), at(parameters + 20))).Element("Config");
		}

		[Fact]
		public void CreateConfiguration_EmbedsExportedMasterXmlInConfigFile()
		{
			Host.Start();
			Guid ioSlave, soeSlave;
			XElement config = CreateConfiguration(EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave));
			// All FF is the broadcast destination that the master keeps by default.
			Assert.Equal("FFFFFFFFFFFF", (string)config.Element("Master").Element("Info").Element("Destination"));
			XElement[] slaves = config.Elements("Slave").ToArray(); // in ring order, auto-addressed, their mailbox protocol from the ESI
			// Each slave yields Name:PhysAddr:ProductCode:Protocol:first RxPdo index; the physical
			// addresses 1001 and 1002 follow ring order.
			Assert.Equal(new[] { "Test IO 16:1001:4660:CoE:#x1600", "Test SoE drive:1002:22136:SoE:#x1600" }, slaves.Select(s => string.Join(":", (string)s.Element("Info").Element("Name"), (string)s.Element("Info").Element("PhysAddr"),
				(string)s.Element("Info").Element("ProductCode"), (string)s.Element("Mailbox").Element("Protocol"), (string)s.Element("ProcessData").Element("RxPdo").Element("Index"))));
			Assert.Contains(slaves[0].Descendants("Comment"), c => c.Value == "set fmmu 2(mailbox state)"); // its FMMU on the mailbox's status register
			Assert.Equal("2", (string)config.Element("Cyclic").Element("Frame").Element("Cmd").Element("Cnt")); // the state read counts both slaves
			// Input variables are named after the slave, a dot and the entry name.
			Assert.Equal(new[] { "Test IO 16.Input", "Test SoE drive.Status word" }, config.Element("ProcessImage").Element("Inputs").Elements("Variable").Select(v => (string)v.Element("Name")));
		}

		[Fact]
		public void CreateConfiguration_LrwWithManualAddresses_EndsWithEachAddressUsedOnce()
		{
			Guid io, soe;
			Guid master = EthercatTests.NewMasterWithSlaves(out io, out soe);
			IObjectManager objectMgr = SystemInstances.ObjectMgr;
			int h = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			IMetaObject mo = objectMgr.GetObjectToModify(h, master);
			IParameterSet set = ((IDeviceObject)mo.Object).Connectors.Cast<IConnector>().First(c => c.HostParameterSet.Count > 0).HostParameterSet;
			// LRW is switched on, autoconfig off and the input image set to 147456 (0x24000), so
			// the slaves get manual addresses starting there.
			set.GetParameter(ETCConstants.ETC_MASTER_USELRW).Value = "True";
			set.GetParameter(ETCConstants.ETC_AUTOCONFIG).Value = "0";
			set.GetParameter(ETCConstants.ETC_PIMAGEINADR).Value = "147456";
			objectMgr.SetObject(mo, true);
			Guid io2 = DeviceRepository.AddDevice(h, master, EthercatTests.IO_SLAVE); // laid out after the others
			Func<Guid, uint, string> fmmu = (g, n) => ((IDeviceObject)objectMgr.GetObjectToRead(h, g).Object).Connectors.Cast<IConnector>().First(c => c.HostParameterSet.Count > 0).HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR + n).SubElements[ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR].Value;
			// Each slave takes two 2-byte FMMU areas, outputs then inputs, so the three slaves
			// fill 0x24000 to 0x2400B.
			Assert.Equal(new[] { "16#24000", "16#24002", "16#24004", "16#24006", "16#24008", "16#2400A" }, new[] { io, soe, io2 }.SelectMany(g => new[] { fmmu(g, 1), fmmu(g, 2) })); // outputs, then inputs
			XElement config = CreateConfiguration(master);
			XElement lrw = config.Element("Cyclic").Element("Frame").Element("Cmd"); // one read/write of the slaves' addresses
			// Expected: command 12, address 147456, 12 data bytes for the six areas, and inputs at
			// offset 16384.
			Assert.Equal("12:147456:12:16384", string.Join(":", new[] { "Cmd", "Addr", "DataLength", "InputOffs" }.Select(n => (string)lrw.Element(n))));
			XElement image = config.Element("ProcessImage"); // each variable where its FMMU puts it in the read/write's data
			// Bit offsets turned into bytes, minus 16384, give 0 to 10 in steps of 2, the FMMU
			// areas' distances from 0x24000.
			Assert.Equal(new[] { 0, 2, 4, 6, 8, 10 }, image.Descendants("Variable").Select(v => (int)v.Element("BitOffs") / 8 - 16384).OrderBy(o => o));
		}
	}
}
