// A legacy node for the tests of parts 005, 007 and 008, in the place of part 009's legacy PLC
// logic object: it keeps its V2.3 project information, zip and snapshots in the project file.
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.PlcLogicObject;
using PELTELOR.ElreVia.GarnoRen;
using PELTELOR.ElreVia.LegacyHelper;

namespace Tests
{
	public class LegacyNode : GenericObject, ICoDeSysV23CommunicationObject, IPlcLogicObject
	{
		[DefaultSerialization("ProjectInfo")] private ProjectInformation _projectInfo = new ProjectInformation();
		[DefaultSerialization("V23Project")] private byte[] _abyV23Project = new byte[0];
		[DefaultSerialization("LegacyInfo")] private LegacyInformation _legacyInfo = new LegacyInformation();
		[DefaultSerialization("CreateConfigLegacyInfo")] private LegacyInformation _createConfigLegacyInfo = new LegacyInformation();

		public LegacyNode()
		{
			Communication = ((ICoDeSysV23CommunicationManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICoDeSysV23CommunicationManager).FullName)).GetCoDeSysV23Communication();
			Helper = ((ILegacyHelperManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ILegacyHelperManager).FullName)).Helper;
		}

		public bool IsConfigurationValid { get; set; }
		public ILegacyHelper Helper { get; }
		public ICoDeSysV23Communication Communication { get; set; }
		public LegacyInformation CreateConfigLegacyInfo { get { return _createConfigLegacyInfo; } set { _createConfigLegacyInfo = value; } }
		public LegacyInformation LegacyInfo { get { return _legacyInfo; } set { _legacyInfo = value; } }
		public ProjectInformation ProjectInfo => _projectInfo;
		public byte[] V23Project { get { return _abyV23Project; } set { _abyV23Project = value; } }
		public bool Safety => false;
		public bool ShowMessageConfigNotUpToDate => true;
		public Guid CreateConfigCommandGuid => Guid.Empty;

		public bool LegacyOutOfDate
		{
			get
			{
				LegacyInformation current = new LegacyInformation();
				current.Refresh(Path.GetDirectoryName(_projectInfo.V23ProjectPath));
				return !_legacyInfo.IsEqual(current);
			}
		}
	}

	/// <summary>A legacy command in the place of part 009's: it reports two of its three steps, then stops the progress.</summary>
	[TypeGuid("{7E4A1C55-2B1D-4B8E-9C61-0F3A2D5B7E01}")]
	public class LegacyCommand : IStandardCommand, ICoDeSysV23CommunicationCommand
	{
		public static string[] StatusSeen;

		public int ProgressSteps => 3;
		public bool Succeeded { get; set; }
		public Guid Category => Guid.Empty;
		public string Name => "Create configuration";
		public string Description => Name;
		public string ToolTipText => Name;
		public Icon SmallIcon => null;
		public Icon LargeIcon => null;
		public bool Enabled => true;
		public string[] BatchCommand => null;
		public void AddedToUI() { }
		public void RemovedFromUI() { }
		public bool IsVisible(bool bContextMenu) { return true; }
		public string[] CreateBatchArguments() { return new string[0]; }

		public void ExecuteBatch(string[] arguments)
		{
			ILegacyHelper helper = ((ILegacyHelperManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ILegacyHelperManager).FullName)).Helper;
			ToolStripStatusLabel status = ((MainFrame)SystemInstances.FrameForm).Status;
			helper.PerformProgress();
			helper.PerformProgress();
			string stRunning = status.Text;
			helper.StopProgress();
			StatusSeen = new[] { stRunning, status.Text };
		}
	}
}
