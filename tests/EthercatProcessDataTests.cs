// Part 006: the EtherCAT slave's process data (PDO assignment and entries) and the parameter merge
// when the user updates the device.
using System;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Host;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatProcessDataTests
	{
		static IConnector Slave(Guid device) { return ((IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, device).Object).Connectors[0]; }

		/// <summary>An element of the slave's first RxPDO (16#1600).</summary>
		static IDataElement RxPdo(Guid device, string stElement) { return Slave(device).HostParameterSet.GetParameter(ETCConstants.ETC_RXPDO_ENTRIES).SubElements[stElement]; }

		static void Update(Guid device, string stId, PromptResult answer)
		{
			MessageService.Answer = answer;
			try { DeviceRepository.UpdateDevice(SystemInstances.Engine.Projects.PrimaryProject.Handle, device, stId); }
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
