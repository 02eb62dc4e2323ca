// Part 006 (EtherCAT configurator): the shipped profile's start loads it as a plug-in; the test ESI
// (Data/EtherCAT_Test.xml) is imported through its converter and its slaves added under a master.
using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatTests
	{
		public const string MASTER = "0000 0001", IO_SLAVE = "999_0000123400010000", SOE_SLAVE = "999_0000567800010000";

		/// <summary>The converter that Project > Import device description offers.</summary>
		public static IDeviceDescriptionConverterFactory Converter
		{
			get
			{
				ComponentManager componentMgr = ComponentManager.Singleton;
				return componentMgr.GetActiveTypes(typeof(IDeviceDescriptionConverterFactory)).Select(g => (IDeviceDescriptionConverterFactory)componentMgr.CreateInstance(g)).Single();
			}
		}

		/// <summary>A new project: the test ESI imported, a PLC (with its application), an EtherCAT master below it and the CoE and SoE slaves below that.</summary>
		public static Guid NewMasterWithSlaves(out Guid ioSlave, out Guid soeSlave)
		{
			IProject project = Host.NewProject();
			DeviceRepository.Import(Converter, Path.Combine(Program.Dir, "Data", "EtherCAT_Test.xml"));
			Guid plc = DeviceRepository.AddDevice(project.Handle, Guid.Empty, "1020 1100");
			Guid master = DeviceRepository.AddDevice(project.Handle, plc, MASTER);
			ioSlave = DeviceRepository.AddDevice(project.Handle, master, IO_SLAVE);
			soeSlave = DeviceRepository.AddDevice(project.Handle, master, SOE_SLAVE);
			return master;
		}

		[Fact]
		public void ShippedProfileStart_CreatesNotificationInstance_AndOffersEditorFactory()
		{
			Host.Start();
			ComponentManager componentMgr = ComponentManager.Singleton;
			Assert.IsType<ETCNotification>(componentMgr.InstanceFactory.GetSystemInstance(typeof(IETCNotification).FullName));
			Guid editorFactory = new Guid("{A1ADFFA9-28CB-44d1-9528-C0F208F82EF3}");
			Assert.NotNull(componentMgr.ActiveProfile.GetVersionConstraint(editorFactory));
			Assert.IsType<EthercatEditorFactory>(componentMgr.CreateInstance(editorFactory));
		}

		[Fact]
		public void ImportDeviceDescription_WritesSlavesIntoRepository_SlaveAddedUnderMaster()
		{
			Host.Start();
			Assert.Equal("EtherCAT XML device description", Converter.Name);
			Assert.EndsWith("|*.xml", Converter.FileFilter);
			Guid ioSlave, soeSlave;
			Guid master = NewMasterWithSlaves(out ioSlave, out soeSlave);
			Assert.Contains(DeviceRepository.Devices, d => d.Value == "Test SoE drive"); // its description has no Physics attribute
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			IDeviceObject slave = (IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, ioSlave).Object;
			Assert.Equal(ETCConstants.SLAVE_TYPE, slave.DeviceIdentification.Type);
			IConnector connector = slave.Connectors.Cast<IConnector>().Single();
			Assert.Equal(ConnectorRole.Child, connector.ConnectorRole);
			Assert.Equal("16#999", connector.HostParameterSet.GetParameter(ETCConstants.ETC_VENDORIDSLAVE).Value);
			Assert.Equal(master, SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, ioSlave).ParentObjectGuid);
		}
	}
}
