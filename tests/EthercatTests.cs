// Part 006 (EtherCAT configurator): the shipped profile's start loads it as a plug-in.
using System;
using _3S.CoDeSys.Core.Components;
using PELTELOR.ElreVia.Ethercat;
using Xunit;

namespace Tests
{
	public class EthercatTests
	{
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
	}
}
