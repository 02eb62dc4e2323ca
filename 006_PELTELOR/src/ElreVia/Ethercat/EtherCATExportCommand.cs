using System;
using System.Drawing;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Exports the configuration of the selected EtherCAT master into the file given as the only
	/// argument. Not shown in a menu: Create configuration data runs it in batch.
	/// </summary>
	[TypeGuid("{4F4611EE-4A7F-4d83-B59B-AD0469B2E32B}")]
	public class EtherCATExportCommand : IStandardCommand
	{
		public Guid Category => Guid.Empty;
		public string Name => "Export EtherCAT configuration";
		public string Description => Name;
		public string ToolTipText => Name;
		public Icon SmallIcon => null;
		public Icon LargeIcon => null;
		public bool Enabled => true;
		public string[] BatchCommand => new[] { "ethercat", "export" };
		public void AddedToUI() { }
		public void RemovedFromUI() { }
		public bool IsVisible(bool bContextMenu) { return false; }
		public string[] CreateBatchArguments() { return null; }

		public void ExecuteBatch(string[] arguments)
		{
			new EtherCATExportXML().Export(arguments[0], true);
		}
	}
}
