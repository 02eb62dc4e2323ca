/*
 * Wraps the host's standard Save and Save As commands so that CoDeSys V2.3 project data stored in
 * the primary project is handled together with the project. Each wrapper forwards its UI and
 * metadata members to the original command it receives. The wrappers add work only in the batch
 * steps. Save first calls LegacyHelper.SaveV23Projects. Save As refuses to build arguments while a
 * V2.3 communication is running with a project. Otherwise it copies and zips every V2.3 object's
 * directory beside the new target before running the original command. LegacyHelperManager exposes
 * the shared LegacyHelper.Helper instance as a system interface.
 */
using System;
using System.Drawing;
using _3S.CoDeSys.Core.Commands;
using PELTELOR.ElreVia.GarnoRen;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Utilities;
using ErrorLogging;

namespace PELTELOR.ElreVia.LegacyHelper
{
	/// <summary>
	/// Replaces the command identified by FileCommandGuids.SAVE. Every member except ExecuteBatch
	/// simply forwards to the original command.
	/// </summary>
	[TypeGuid("{8BB5F4D4-5A23-4712-A2A4-BC40C19C6622}")]
	public class CustomizedSaveCommand : ICustomizedStandardCommand
	{
		#region ICustomizedStandardCommand Members

		readonly static Guid EXPORTCOMMAND = FileCommandGuids.SAVE;

		public Guid OriginalCommandGuid
		{
			get
			{
				return EXPORTCOMMAND;
			}
		}

		#endregion

		#region ICustomizedCommand Members

		public void AddedToUI(ICommand originalCommand)
		{
			originalCommand.AddedToUI();
		}

		public void RemovedFromUI(ICommand originalCommand)
		{
			originalCommand.RemovedFromUI();
		}

		public Guid GetCategory(ICommand originalCommand)
		{
			return originalCommand.Category;
		}

		public string GetName(ICommand originalCommand)
		{
			return originalCommand.Name;
		}

		public string GetDescription(ICommand originalCommand)
		{
			return originalCommand.Description;
		}

		public string GetToolTipText(ICommand originalCommand)
		{
			return originalCommand.ToolTipText;
		}

		public Icon GetSmallIcon(ICommand originalCommand)
		{
			return originalCommand.SmallIcon;
		}

		public Icon GetLargeIcon(ICommand originalCommand)
		{
			return originalCommand.LargeIcon;
		}

		public bool GetEnabled(ICommand originalCommand)
		{
			return originalCommand.Enabled;
		}

		public bool IsVisible(bool bContextMenu, ICommand originalCommand)
		{
			return originalCommand.IsVisible(bContextMenu);
		}

		public string[] GetBatchCommand(ICommand originalCommand)
		{
			return originalCommand.BatchCommand;
		}

		public void ExecuteBatch(string[] arguments, ICommand originalCommand)
		{
			// V2.3 projects are saved before the original save runs, so an exception thrown here
			// propagates and the original save is never reached.
			LegacyHelper.SaveV23Projects();
			originalCommand.ExecuteBatch(arguments);
		}

		public string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand)
		{
			return originalCommand.CreateBatchArguments();
		}

		#endregion
	}

	/// <summary>
	/// Replaces the command identified by FileCommandGuids.SAVEAS. Only ExecuteBatch and
	/// CreateBatchArguments do more than forward to the original command.
	/// </summary>
	[TypeGuid("{5DF04956-665C-47a9-8AFB-D18BD132D3CB}")]
	public class CustomizedSaveAsCommand : ICustomizedStandardCommand
	{
		#region ICustomizedStandardCommand Members

		readonly static Guid EXPORTCOMMAND = FileCommandGuids.SAVEAS;

		public Guid OriginalCommandGuid
		{
			get
			{
				return EXPORTCOMMAND;
			}
		}

		#endregion

		#region ICustomizedCommand Members

		public void AddedToUI(ICommand originalCommand)
		{
			originalCommand.AddedToUI();
		}

		public void RemovedFromUI(ICommand originalCommand)
		{
			originalCommand.RemovedFromUI();
		}

		public Guid GetCategory(ICommand originalCommand)
		{
			return originalCommand.Category;
		}

		public string GetName(ICommand originalCommand)
		{
			return originalCommand.Name;
		}

		public string GetDescription(ICommand originalCommand)
		{
			return originalCommand.Description;
		}

		public string GetToolTipText(ICommand originalCommand)
		{
			return originalCommand.ToolTipText;
		}

		public Icon GetSmallIcon(ICommand originalCommand)
		{
			return originalCommand.SmallIcon;
		}

		public Icon GetLargeIcon(ICommand originalCommand)
		{
			return originalCommand.LargeIcon;
		}

		public bool GetEnabled(ICommand originalCommand)
		{
			return originalCommand.Enabled;
		}

		public bool IsVisible(bool bContextMenu, ICommand originalCommand)
		{
			return originalCommand.IsVisible(bContextMenu);
		}

		public string[] GetBatchCommand(ICommand originalCommand)
		{
			return originalCommand.BatchCommand;
		}

		public void ExecuteBatch(string[] arguments, ICommand originalCommand)
		{
			// Walks every object of the primary project and handles only those whose payload
			// implements ICoDeSysV23CommunicationObject.
			int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			foreach (Guid objGuid in SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle))
			{
				IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, objGuid);
				// Objects are first opened for reading, so only V2.3 communication objects are
				// ever opened for modification.
				if (metaObj.Object is ICoDeSysV23CommunicationObject)
				{
					try
					{
						metaObj = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, objGuid);
						ICoDeSysV23CommunicationObject v23Obj = metaObj.Object as ICoDeSysV23CommunicationObject;
						v23Obj.ProjectInfo.V23ProjectName = metaObj.Name;
						v23Obj.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(metaObj.ProjectHandle, metaObj.ObjectGuid).Name;
						// The first batch argument is the target. The V2.3 directory is copied to
						// a directory derived from it, and that copy is then zipped.
						v23Obj.ProjectInfo.CopyV23DirectoryContentToNewDirectory(v23Obj.ProjectInfo.V23ProjectPath, arguments[0]);
						LegacyHelper.ZipV23ProjectDirectory(v23Obj, v23Obj.ProjectInfo.GetV23DirectoryName(arguments[0]));
					}
					catch (Exception ex) 
					{
						ReportExcept.ReportException(ex, "Error in ExecuteBatch", false);
						// Returning here skips the remaining V2.3 objects and the original Save
						// As, so a single failing object stops the whole save.
						return;
					}
					finally 
					{ 
						// This runs on both paths, including after the return above, so the
						// modified object is stored back even when copying failed. If
						// GetObjectToModify itself threw, metaObj still holds the read instance.
						if (metaObj.IsToModify)
						{
							SystemInstances.ObjectMgr.SetObject(metaObj, true, this);
						}							
					}
				}
			}
			// Reached only when every V2.3 object was processed without an exception.
			originalCommand.ExecuteBatch(arguments);
		}

		public string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand)
		{
			int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			bool bIsV23CommOpen = false;
			// Stops at the first V2.3 object whose communication reports that it is running with
			// that object's project path.
			foreach (Guid objGuid in SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle))
			{
				IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, objGuid);
				if (metaObj.Object is ICoDeSysV23CommunicationObject)
				{
					ICoDeSysV23CommunicationObject v23Obj = metaObj.Object as ICoDeSysV23CommunicationObject;
					if (v23Obj.Communication.IsCoDeSysV23RunningWithProject(v23Obj.ProjectInfo.V23ProjectPath))
					{
						bIsV23CommOpen = true;
						break;
					}
				}
			}
			if (bIsV23CommOpen)
			{
				SystemInstances.Engine.MessageService.Information(global::DRAVEVIO.LegacyHelper.Properties.Resources.MSG_CANNOTSAVEAS);
				// Instead of batch arguments, the user gets an information message and the caller
				// receives null.
				return null;
			}

			return originalCommand.CreateBatchArguments();
		}

		#endregion
	}

	/// <summary>
	/// Holds the identifiers of the two standard commands the wrappers above replace. The fields
	/// are static but not readonly.
	/// </summary>
	class FileCommandGuids
	{
		public static Guid SAVE = new Guid("0E1415D3-E28C-46ec-93B1-10A1D470F9DF");
		public static Guid SAVEAS = new Guid("6D0D9CC5-67A2-46fd-9D29-FDFA326321E5");
	}

	[TypeGuid("{5B590AFB-78AF-4ba0-BD1F-572B8C87A91D}")]
	[SystemInterface("PELTELOR.ElreVia.LegacyHelper.ILegacyHelperManager")]
	public class LegacyHelperManager : ILegacyHelperManager
	{
		/// <summary>
		/// Creating the helper subscribes its handlers.
		/// </summary>
		public LegacyHelperManager()
		{
			// The discard only forces LegacyHelper.Helper to be evaluated at construction. Callers
			// later reach the same instance through the Helper property.
			_ = LegacyHelper.Helper;
		}

		#region ILegacyHelperManager Members

		public ILegacyHelper Helper
		{
			get
			{
				return LegacyHelper.Helper;
			}
		}

		#endregion
	}
}
