// Part 006's configuration export, run by part 009's Create configuration data into Config.ccf.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using DRAVEVIO.LegacyPLCNode;
using Xunit;

namespace Tests
{
	public class EthercatExportTests
	{
		[Fact]
		public void CreateConfiguration_EmbedsExportedMasterXmlInConfigFile()
		{
			Host.Start();
			Guid ioSlave, soeSlave;
			Guid master = EthercatTests.NewMasterWithSlaves(out ioSlave, out soeSlave);
			IObjectManager objectMgr = SystemInstances.ObjectMgr;
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			Guid plc = objectMgr.GetObjectToRead(project.Handle, master).ParentObjectGuid;
			IMetaObject node = objectMgr.GetObjectToRead(project.Handle, plc).SubObjectGuids.Select(g => objectMgr.GetObjectToRead(project.Handle, g)).Single(m => m.Object is LegacyPLCLogic);
			project.SelectSVNode(objectMgr.GetStructuredView(project.Handle, Guid.Empty).GetNode(node.ObjectGuid), false);
			((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}"), new[] { node.ObjectGuid.ToString() });
			byte[] ccf = File.ReadAllBytes(((LegacyPLCLogic)objectMgr.GetObjectToRead(project.Handle, node.ObjectGuid).Object).ProjectInfo.ConfigFilePath);
			Func<int, int> at = i => ccf[i] << 24 | ccf[i + 1] << 16 | ccf[i + 2] << 8 | ccf[i + 3];
			int record = Enumerable.Range(0, (at(16) - 24) / 20).Select(i => 24 + 20 * i).Single(r => at(r) == 0x40); // the master's connector record
			int parameters = at(record + 12); // parameter 1 points at the XML, parameter 2 holds its size
			XElement config = XElement.Parse(Encoding.GetEncoding("ISO8859-1").GetString(ccf, at(parameters + 4), at(parameters + 20))).Element("Config");
			Assert.Equal("FFFFFFFFFFFF", (string)config.Element("Master").Element("Info").Element("Destination"));
			XElement[] slaves = config.Elements("Slave").ToArray(); // in ring order, auto-addressed, their mailbox protocol from the ESI
			Assert.Equal(new[] { "Test IO 16:1001:4660:CoE:#x1600", "Test SoE drive:1002:22136:SoE:#x1600" }, slaves.Select(s => string.Join(":", (string)s.Element("Info").Element("Name"), (string)s.Element("Info").Element("PhysAddr"),
				(string)s.Element("Info").Element("ProductCode"), (string)s.Element("Mailbox").Element("Protocol"), (string)s.Element("ProcessData").Element("RxPdo").Element("Index"))));
			Assert.Contains(slaves[0].Descendants("Comment"), c => c.Value == "set fmmu 2(mailbox state)"); // its FMMU on the mailbox's status register
			Assert.Equal("2", (string)config.Element("Cyclic").Element("Frame").Element("Cmd").Element("Cnt")); // the state read counts both slaves
			Assert.Equal(new[] { "Test IO 16.Input", "Test SoE drive.Status word" }, config.Element("ProcessImage").Element("Inputs").Elements("Variable").Select(v => (string)v.Element("Name")));
		}
	}
}
