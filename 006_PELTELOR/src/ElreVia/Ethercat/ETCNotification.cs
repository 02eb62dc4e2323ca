using System;
using System.Collections;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using System.Windows.Forms;
using PELTELOR.ElreVia.Ethercat.ModularDevice;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Messages;
using PELTELOR.ElreVia.Ethercat;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Compiler;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Manages the level 2 notification from ElreVia.
	/// </summary>
	[SystemInterface("PELTELOR.ElreVia.Ethercat.IETCNotification")]
	[TypeGuid("{F23B563B-A52C-4a43-96AC-16A42CD97D58}")]
	public class ETCNotification : IETCNotification
	{
		private bool _bInitialized = false;

		IDeviceManager _deviceManager = null;
		ModularDeviceManager _modularDeviceManager = null;

		/// <summary>
		/// Returns the buffered IDeviceManager of EtherCAT master devices
		/// </summary>
		internal static IDeviceManagerBuffer MasterBuffer
		{
			get
			{
				return _EtcMasterBuffer;
			}
		}

		/// <summary>
		/// Buffered IDeviceManager of EtherCAT master devices
		/// </summary>
		private static IDeviceManagerBuffer _EtcMasterBuffer;

		/// <summary>
		/// ElreVia interface
		/// </summary>
		IUndoManager2 _undoMgr = null;
		bool _bUndoActive = false;
		int _iProjectHandle = -1;
		Guid _ObjectGuid = Guid.Empty;

		/// <summary>
		/// EtherCAT Notification
		/// </summary>
		public ETCNotification()
		{
			// Initialisation waits until all four system services exist. Otherwise it retries on
			// each new system instance.
			if (CheckForObjectManager() && CheckForLanguageModelManager()
				&& CheckForDeviceManager() && CheckForIEngine())
			{
				Init();
			}
			else
			{
				ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated += new EventHandler(OnSystemInstanceCreated);
			}
		}

		/// <summary>
		/// A system instance was created and stored to the InstanceFactory, 
		/// if the event handler should be called. If so the Init-method will be executed.
		/// </summary>
		/// <param name="sender">contains a reference of the instance factory</param>
		/// <param name="e">unused</param>
		private void OnSystemInstanceCreated(object sender, EventArgs e)
		{
			if (CheckForObjectManager() && CheckForLanguageModelManager()
				&& CheckForDeviceManager() && CheckForIEngine())
			{
				Init();
				// Unsubscribing with a new delegate works because delegate equality compares the
				// target and the method.
				ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated -= new EventHandler(OnSystemInstanceCreated);
			}
		}

		/// <summary>
		/// Check if IEngine is available
		/// </summary>
		/// <returns>true if IEngine is available, false otherwise.</returns>
		private bool CheckForIEngine()
		{
			return ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IEngine).FullName);
		}

		/// <summary>
		/// Check if the IObjectManager is available
		/// </summary>
		/// <returns>true if IObjectManager is available, false otherwise.</returns>
		private bool CheckForObjectManager()
		{
			return ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IObjectManager).FullName);
		}

		/// <summary>
		/// Check if the ILanguageModelManager is available.
		/// </summary>
		/// <returns>true if ILanguageModelManager is available, false otherwise.</returns>
		private bool CheckForLanguageModelManager()
		{
			return ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(ILanguageModelManager).FullName);
		}

		/// <summary>
		/// Check if IDeviceManager is available
		/// </summary>
		/// <returns>true if IDeviceManager is available, false otherwise.</returns>
		private bool CheckForDeviceManager()
		{
			return ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IDeviceManager).FullName);
		}

		/// <summary>
		/// The component is completely loaded and other components are available, so the initialisation can be executed.
		/// </summary>
		private void Init()
		{
			// Guards against double subscription if the constructor and the event both reach Init.
			if (_bInitialized)
			{
				return;
			}
			_bInitialized = true;

			SystemInstances.ObjectMgr.ObjectModified += new ObjectModifiedEventHandler(OnObjectModified);
			SystemInstances.ObjectMgr.ObjectAdded += new ObjectEventHandler(ObjectMgr_ObjectAdded);
			SystemInstances.ObjectMgr.ObjectRemoving += new ObjectCancelEventHandler(ObjectMgr_ObjectRemoving);
			// ObjectAdded has two handlers. Both run on each add.
			SystemInstances.ObjectMgr.ObjectAdded += new ObjectEventHandler(OnObjectAdded);
			SystemInstances.ObjectMgr.ObjectRenamed += new ObjectRenamedEventHandler(ObjectMgr_ObjectRenamed);
			SystemInstances.LanguageModelMgr.BeforeCompile += new CompileEventHandler(OnCompile);

			//initialisierung DeviceManager und ModularDeviceManager
			_deviceManager = (IDeviceManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IDeviceManager).FullName);
			_modularDeviceManager = new ModularDeviceManager(_deviceManager);

			// The buffer keeps only devices with a parent connector of the master type, as decided
			// by IsMaster.
			_EtcMasterBuffer = _deviceManager.CreateDeviceBuffer(this.IsMaster);
		}

		/// <summary>
		/// Check and add the masters to the buffer
		/// </summary>
		/// <param name="deviceInfo">Gets the infos of devices</param>
		private bool IsMaster(IDeviceManagerInfo deviceInfo)
		{
			return deviceInfo.FindConnectors(ETCConstants.MASTER_TYPE, ConnectorRole.Parent).Count > 0;
		}

		/// <summary>
		/// Sets the end of the current undo action.
		/// </summary>
		/// <param name="iProjectHandle">Project handle.</param>
		private void SetEndCompound(Int32 iProjectHandle, Guid ObjectGuid)
		{
			// Stores the handle and GUID in fields, so a later call before the action ends
			// replaces the target and only the last object is processed.
			_undoMgr = SystemInstances.ObjectMgr.GetUndoManager(iProjectHandle) as IUndoManager2;
			_iProjectHandle = iProjectHandle;
			_ObjectGuid = ObjectGuid;
			// Inside a compound action, undo or redo, processing is deferred to the undo manager
			// events so that the object is not modified mid-action. Handlers are attached only
			// once, while _bUndoActive is false.
			if (_undoMgr != null &&
				(_undoMgr.InCompoundAction
				|| _undoMgr.InRedo
				|| _undoMgr.InUndo))
			{
				if (!_bUndoActive)
				{
					_undoMgr.AfterEndCompoundAction += new EventHandler(_undoMgr_AfterEndCompoundAction);
					_undoMgr.ActionUndone += new UndoEventHandler(_undoMgr_ActionUndone);
					_undoMgr.ActionRedone += new UndoEventHandler(_undoMgr_ActionRedone);
				}
				_bUndoActive = true;
			}
			else
			{
				// Outside an undo context the work runs immediately. The flag blocks re-entry from
				// events this work raises.
				if (!_bUndoActive)
				{
					_bUndoActive = true;
					try
					{
						EndActions();
					}
					finally
					{
						_bUndoActive = false;
					}
				}
			}
		}

		/// <summary>
		/// The compound action has ended
		/// </summary>
		private void _undoMgr_AfterEndCompoundAction(object sender, EventArgs e)
		{
			EndActions();
		}

		/// <summary>
		/// Undo
		/// </summary>
		private void _undoMgr_ActionUndone(object sender, UndoEventArgs e)
		{
			EndActions();
		}

		/// <summary>
		/// Redo
		/// </summary>
		private void _undoMgr_ActionRedone(object sender, UndoEventArgs e)
		{
			EndActions();
		}

		/// <summary>
		/// Applies deferred work for the stored object. On a master it checks the task
		/// configuration and recalculates manual configurations; for any other device it rebuilds
		/// the coupler PDO data under a modify lock.
		/// </summary>
		private void EndActions()
		{
			try
			{
				// Exceptions from the processing are swallowed, so the state reset and the handler
				// removal below still run.
				if (_iProjectHandle != -1
					&& _ObjectGuid != Guid.Empty
					)
				{
					IMetaObject MetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_iProjectHandle, _ObjectGuid);
					if (MetaObject != null
						&& typeof(IDeviceObject).IsAssignableFrom(MetaObject.Object.GetType()))
					{
						IDeviceObject device = (IDeviceObject)MetaObject.Object;
						//master
						if (device.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
						{
							ETCGlobalVariable GlobalVariable = new ETCGlobalVariable();
							GlobalVariable.CheckTaskconfig(true);

							IParameter parameter;
							int iAutoConfig;
							foreach (IConnector TempConnector in device.Connectors)
							{
								parameter = TempConnector.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG);
								if (parameter != null)
								{
									Int32.TryParse(parameter.Value, out iAutoConfig);
									// Bit 0 of the autoconfig value set means automatic. When it
									// is clear, or the value cannot be parsed, which yields 0, the
									// configuration is manual and gets recalculated.
									if ((iAutoConfig & 1) == 0)
									{
										ETCHelper.CalcManualConfig(device.MetaObject, true);
									}
								}
							}
						}
						else
						{
							IMetaObject Obj = null;
							bool bSetSucceded = true;
							SystemInstances.Engine.EditorManager.GetEditors(_iProjectHandle, _ObjectGuid);
							try
							{
								Obj = SystemInstances.ObjectMgr.GetObjectToModify(_iProjectHandle, _ObjectGuid);
								if (Obj != null)
								{
									UpdateModularDeviceData(Obj.Object as IDeviceObject);
								}
							}
							catch
							{
								bSetSucceded = false;
							}
							finally
							{
								// The object is always handed back after GetObjectToModify. The
								// success flag tells the object manager whether the change is
								// committed.
								if (Obj != null && Obj.IsToModify)
								{
									SystemInstances.ObjectMgr.SetObject(Obj, bSetSucceded, null);
								}
							}
						}
					}
				}
			}
			catch
			{
			}
			if (_bUndoActive == true)
			{
				_iProjectHandle = -1;
				_ObjectGuid = Guid.Empty;
				_bUndoActive = false;
			}

			// Handlers are detached after every run, so a deferred registration serves only one
			// ending action. Without an undo manager the work ran at once and none was attached.
			if (_undoMgr != null)
			{
				_undoMgr.AfterEndCompoundAction -= new EventHandler(_undoMgr_AfterEndCompoundAction);
				_undoMgr.ActionUndone -= new UndoEventHandler(_undoMgr_ActionUndone);
				_undoMgr.ActionRedone -= new UndoEventHandler(_undoMgr_ActionRedone);
			}
		}

		/// <summary>
		/// Event Callback for object rename.
		/// </summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">Event arguments.</param>
		void ObjectMgr_ObjectRenamed(object sender, ObjectRenamedEventArgs e)
		{
			CheckModuleChange(e.ProjectHandle, e.ObjectGuid);
		}

		/// <summary>
		/// Checks if a module was removed or added to a coupler
		/// </summary>
		/// <param name="nProjectHandle">The project handle</param>
		/// <param name="ObjectGuid">The guid of the object</param>
		private void CheckModuleChange(Int32 nProjectHandle, Guid ObjectGuid)
		{
			if (SystemInstances.ObjectMgr.ExistsObject(nProjectHandle, ObjectGuid))
			{
				IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, ObjectGuid);
				if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
				{
					bool isEtcDevice = true;
					ETCHelper.CheckDeviceProperties(metaObjectStub, ref isEtcDevice, ETCConstants.MODULE_TYPE);
					if (isEtcDevice)
					{
						IMetaObject ModuleMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, ObjectGuid);
						if (ModuleMetaObject != null
							&& typeof(IDeviceObject).IsAssignableFrom(ModuleMetaObject.Object.GetType()))
						{
							IDeviceObject device = (IDeviceObject)ModuleMetaObject.Object;
							//slave
							if (device.DeviceIdentification.Type == ETCConstants.MODULE_TYPE)
							{
								// A module change acts on its parent coupler, whose PDO mapping is
								// then rebuilt.
								SetEndCompound(nProjectHandle, ModuleMetaObject.ParentObjectGuid);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks if a slave was removed or added to the coupler
		/// </summary>
		/// <param name="nProjectHandle">The project handle</param>
		/// <param name="ObjectGuid">The guid of the object</param>
		private void CheckManualConfig(Int32 nProjectHandle, Guid ObjectGuid)
		{
			if (SystemInstances.ObjectMgr.ExistsObject(nProjectHandle, ObjectGuid))
			{
				IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, ObjectGuid);
				if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
				{
					bool isEtcDevice = true;
					ETCHelper.CheckDeviceProperties(metaObjectStub, ref isEtcDevice, ETCConstants.SLAVE_TYPE);
					if (isEtcDevice)
					{
						IConnector SlaveConnectorMaster = ETCHelper.GetConnectorMaster(ObjectGuid, nProjectHandle);
						if (SlaveConnectorMaster != null)
						{
							if (SlaveConnectorMaster.ModuleType == ETCConstants.MASTER_TYPE)
							{
								IParameter parameter = SlaveConnectorMaster.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG);
								if (parameter != null)
								{
									Int32 iAutoConfig;
									Int32.TryParse(parameter.Value, out iAutoConfig);
									// Only masters in manual configuration (bit 0 clear) are
									// queued for recalculation.
									if ((iAutoConfig & 1) == 0)
									{
										SetEndCompound(nProjectHandle, SlaveConnectorMaster.GetDeviceObject().MetaObject.ObjectGuid);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Event Callback for object added.
		/// </summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">Event arguments.</param>
		private void ObjectMgr_ObjectAdded(object sender, ObjectEventArgs e)
		{
			//setzt checkt module
			CheckModuleChange(e.ProjectHandle, e.ObjectGuid);

			// setzt checkt autoconfig des parent object
			CheckManualConfig(e.ProjectHandle, e.ObjectGuid);
		}

		/// <summary>
		/// Event Callback for object removed.
		/// </summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">Event arguments.</param>
		private void ObjectMgr_ObjectRemoving(object sender, ObjectCancelEventArgs e)
		{
			//checkt objects, setzt compoundaction, setzt endcompoundaction
			CheckModuleChange(e.ProjectHandle, e.ObjectGuid);

			//trigger auslösen bei sync unit
			CheckManualConfig(e.ProjectHandle, e.ObjectGuid);
		}

		/// <summary>
		/// Aligns the data
		/// </summary>
		/// <param name="type">PDO direction to align</param>
		/// <param name="arModulePdoItems">PDO items of the modules</param>
		/// <param name="pdoGroup">Module PDO group holding the alignment</param>
		private void DoAlignmentType(PDOTYPE type, ArrayList arModulePdoItems, ModulePdoGroup pdoGroup)
		{
			// Sums the bit sizes of the items of this direction across the whole list, not only
			// the current group, because the list is cumulative.
			UInt32 uiTotalSize = 0;
			// determine size of all application pdos and the modules SM index
			int iModuleSmIndex = -1;
			foreach (PDOITEM pdoItem in arModulePdoItems)
			{
				if (pdoItem.Type == type)
				{
					// Stays -1 if no item of this direction exists. The pad item then carries SM
					// and SU -1.
					iModuleSmIndex = pdoItem.iSm; // SM of all application pdos must be equal, take last one
					foreach (PDOITEMENTRY pdoItemEntry in pdoItem.Entry)
					{
						uiTotalSize += pdoItemEntry.uiSize;
					}
				}
			}

			// determine alignment size
			UInt32 uiAlignmentSize = pdoGroup.uiAlignment;
			// uiAlignment is in bytes while entry sizes are in bits, hence the factor 8. An
			// alignment of 0 means no padding, and a total that is already a multiple adds
			// nothing.
			if (uiAlignmentSize != 0 && (uiTotalSize % (uiAlignmentSize * 8)) != 0)
			{
				// insert alignment
				PDOITEM pdoNewItem = new PDOITEM();
				pdoNewItem.Type = type;
				if (type == PDOTYPE.RX)
				{
					pdoNewItem.uiIndex = pdoGroup.usRxPdo;
				}
				else
				{
					pdoNewItem.uiIndex = pdoGroup.usTxPdo;
				}
				PDOITEMENTRY pdoNewItemEntry = new PDOITEMENTRY();
				// Pads up to the next multiple of the alignment. Example: alignment 2 bytes gives
				// 16 bits, total 21 bits, so 21 % 16 = 5 and the pad is 16 - 5 = 11 bits.
				pdoNewItemEntry.uiSize = uiAlignmentSize * 8 - uiTotalSize % (uiAlignmentSize * 8);
				pdoNewItemEntry.sName = string.Empty;
				pdoNewItemEntry.sDataType = string.Empty;
				pdoNewItem.Entry.Add(pdoNewItemEntry);
				pdoNewItem.iSm = iModuleSmIndex;
				pdoNewItem.iSu = iModuleSmIndex;
				pdoNewItem.bFixed = true;
				pdoNewItem.sName = string.Empty;
				pdoNewItem.iPdoEntryCount = 1;
				arModulePdoItems.Add(pdoNewItem);
			}
		}

		/// <summary>
		/// Aligns the Data
		/// </summary>
		/// <param name="pdoGroup">Module PDO group holding the alignment</param>
		/// <param name="arModulePdoItems">PDO items of the modules</param>
		private void DoGroupAligment(ModulePdoGroup pdoGroup, ArrayList arModulePdoItems)
		{
			DoAlignmentType(PDOTYPE.RX, arModulePdoItems, pdoGroup);
			DoAlignmentType(PDOTYPE.TX, arModulePdoItems, pdoGroup);
		}

		/// <summary>
		/// Updates the data of a coupler
		/// </summary>
		/// <param name="couplerdevice">Coupler object</param>
		private void UpdateModularDeviceData(IDeviceObject couplerdevice)
		{
			if (couplerdevice == null)
			{
				return;
			}
			XMLFileHelper fileHelper = new XMLFileHelper(couplerdevice);

			List<ModulePdoGroup> groups = null;
			if (fileHelper.HasModulePdoGroup())
			{
				groups = fileHelper.ModulePdoGroup;
			}

			LoadSavePDOData lpd = new LoadSavePDOData();
			// collect all modules within the config
			ArrayList arrItems = new ArrayList();
			SortedList<int, ArrayList> sortedModules = new SortedList<int, ArrayList>();
			// coupler parameters
			IConnector pdoConnector = null;
			// now loop the locale connectors, get the adapter modules, and include the module pdo
			// configuration
			foreach (IConnector iCon in couplerdevice.Connectors)
			{
				// The connector carrying host parameters is treated as the coupler's PDO holder.
				// If several have them, the last one wins, yet all of them load into arrItems.
				if (iCon.HostParameterSet.Count > 0)
				{
					// this is the adapter
					pdoConnector = iCon;
					// PLC open files
					lpd.LoadDataFromConfig(arrItems, iCon);
				}
				//because the ModularCoupler need only a Local Connector min 12064
				if (iCon.ConnectorRole == ConnectorRole.Parent)
				{
					// The counter runs across all adapters of this connector and counts modules
					// even when they cannot be read, so index positions follow the slot order.
					uint j = 0;
					foreach (IAdapter iAdap in iCon.Adapters)
					{
						foreach (Guid guid in iAdap.Modules)
						{
							j++;
							IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(couplerdevice.MetaObject.ProjectHandle, guid);
							if (mo != null && mo.Object is IDeviceObject)
							{
								IDeviceObject recivemodule = mo.Object as IDeviceObject;
								foreach (IConnector module in recivemodule.Connectors)
								{
									int mapping = 0;
									if (module.HostParameterSet.Contains(ETCConstants.ETC_MODULE_MODULEPDOGROUP))
									{
										IParameter signalparam = module.HostParameterSet.GetParameter(ETCConstants.ETC_MODULE_MODULEPDOGROUP);
										if (!string.IsNullOrEmpty(signalparam.Value))
										{
											Int32.TryParse(signalparam.Value, out mapping);
										}
									}
									LoadSavePDOData mlpd = new LoadSavePDOData();
									ArrayList aktModuleArr = new ArrayList();
									// get the modules data
									mlpd.LoadDataFromConfig(aktModuleArr, module);
									// now loop the modules items, take one and set its correct index, also the
									// index for each entry must be set
									foreach (PDOITEM item in aktModuleArr)
									{
										if (item.Type == PDOTYPE.RX)
										{
											// Each module gets its own mapping index from its
											// 1-based position j, e.g. the third module gets RX
											// 0x1602 and TX 0x1A02.
											item.uiIndex = 0x1600u + j - 1;
										}
										else
										{
											item.uiIndex = 0x1A00u + j - 1;
										}
										foreach (PDOITEMENTRY entry in item.Entry)
										{
											if (entry.uiIndex != 0)
											{
												// Entry object indexes are shifted 16 per module
												// position, e.g. 0x6000 for the third module becomes
												// 0x6020. Index 0 entries (gaps) stay 0.
												entry.uiIndex = entry.uiIndex + ((j - 1) * 16);
											}
											if (entry.sName != string.Empty)
											{
												entry.sName = mo.Name + " " + entry.sName;
											}
											else if (entry.uiIndex == 0 && entry.usSubIndex == 0)
											{
												entry.sName = "---";
											}
										}
									}
									// Sort key puts the group index in the upper 16 bits and the
									// running module counter in the low bits, so modules order by
									// group first and then by position. Example: group 2, module 3
									// gives 0x20003. The connectors of one module all get the same
									// j, so a second one in the same group adds its items to the
									// first one's.
									int sortvalue = (mapping << 16) + (int)j;
									if (sortedModules.ContainsKey(sortvalue))
										sortedModules[sortvalue].AddRange(aktModuleArr);
									else
										sortedModules.Add(sortvalue, aktModuleArr);
								}
							}
						}
					}
				}
			}
			// this is the filled collection in order of mm address
			ArrayList updatedModulesData = new ArrayList();
			// here is the moduledefined data
			int iCurrentAddr = 0;
			foreach (int addr in sortedModules.Keys)
			{
				// Recovers the group index from the sort key, e.g. 0x20003 >> 16 = 2.
				int iActualAddr = addr >> 16;
				// Alignment padding for the group just left is appended only when the group
				// changes. It is taken from groups[iActualAddr], the group being entered, not the
				// one whose items are already in the list.
				if (iCurrentAddr != iActualAddr)
				{
					// new module, do the mapping here.
					if (groups != null && groups.Count > iActualAddr)
					{
						DoGroupAligment(groups[iActualAddr], updatedModulesData);
					}
				}
				iCurrentAddr = iActualAddr;
				ArrayList value = sortedModules[addr];
				foreach (PDOITEM item in value)
				{
					PDOITEM newitem = new PDOITEM();
					newitem.Clone(item);
					newitem.bNoChannels = false;
					updatedModulesData.Add(newitem);
				}
			}
			// Pads after the last group so the final block is also aligned. This runs even when no
			// module was found, with iCurrentAddr still 0.
			if (groups != null && groups.Count > iCurrentAddr)
			{
				DoGroupAligment(groups[iCurrentAddr], updatedModulesData);
			}

			if (pdoConnector != null)
			{
				// clear the coupler first
				lpd.DeleteAllPdos(pdoConnector, arrItems);
				ArrayList sortArr = new ArrayList();
				int iRxPdoLocalIndex = 0;
				int iTxPdoLocalIndex = 0;

				//Add the existing Items of the Coupler into List, except items mapping objects 0x6000 <= index < 0x8000 or index 0
				int iExitsingApplicationPdosCount = 0;
				foreach (PDOITEM item in arrItems)
				{
					bool doContinue = false;
					// 0x16FF and 0x1AFF are always kept. Other items are dropped when any entry
					// maps an object in 0x6000 to below 0x8000 or index 0, because those come from
					// the modules and are regenerated.
					if (item.uiIndex != 0x16FF 
						&& item.uiIndex != 0x1AFF)
					{
						foreach (PDOITEMENTRY PdoItemEntry in item.Entry)
						{
							if ((PdoItemEntry.uiIndex >= 0x6000
								&& PdoItemEntry.uiIndex < 0x8000)
								|| PdoItemEntry.uiIndex == 0)
							{
								doContinue = true;
								break;
							}
						}
					}

					// RX and TX config indexes are numbered separately and continue into the
					// module items below, so existing items come first.
					if (!doContinue)
					{
						if (item.Type == PDOTYPE.RX)
						{
							item.iConfigIndex = iRxPdoLocalIndex++;
						}
						else
						{
							item.iConfigIndex = iTxPdoLocalIndex++;
						}
						sortArr.Add(item);
						iExitsingApplicationPdosCount++;
					}
				}

				//Check count of found Modules against the length of arrItems
				foreach (PDOITEM item in updatedModulesData)
				{
					if (item.Type == PDOTYPE.RX)
					{
						item.iConfigIndex = iRxPdoLocalIndex++;
					}
					else
					{
						item.iConfigIndex = iTxPdoLocalIndex++;
					}
					// do mm settings here, generated from the parser infos
					foreach (PDOITEMENTRY entryA in item.Entry)
					{
						foreach (PDOITEM item2 in arrItems)
						{
							foreach (PDOITEMENTRY entryB in item2.Entry)
							{
								// For auto-generated mappings, compare names.
								// For user-defined mappings, compare index/subindex values.
								if (entryB.sName == entryA.sName ||
									updatedModulesData.Count + iExitsingApplicationPdosCount == arrItems.Count &&
									entryB.uiIndex == entryA.uiIndex && entryB.usSubIndex == entryA.usSubIndex)
								{
									if (!string.IsNullOrEmpty(entryB.stMappingVariable))
									{
										entryA.stMappingVariable = entryB.stMappingVariable;
									}
								}
							}
						}
					}
					sortArr.Add(item);
				}
				// add new elements to the signal list
				foreach (PDOITEM item in sortArr)
				{
					// Each item is added with the full list passed in, in the order of sortArr.
					lpd.AddPDOItem(sortArr, item, pdoConnector);
				}
			}
		}

		/// <summary>
		/// Check if there is an invilid Data and create an Eror Message.
		/// </summary>
		/// <param name="iProjectHandle">Project handle.</param>
		/// <param name="ObjectGuid">Meta objects GUID.</param>
		void CheckData(int iProjectHandle, Guid ObjectGuid)
		{
			IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(iProjectHandle, ObjectGuid);
			if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
			{
				bool isEtcDevice = true;
				ETCHelper.CheckDeviceProperties(metaObjectStub, ref isEtcDevice, ETCConstants.SLAVE_TYPE);
				if (isEtcDevice)
				{
					IMetaObject device = SystemInstances.ObjectMgr.GetObjectToRead(iProjectHandle, ObjectGuid);
					if (device != null
						&& typeof(IDeviceObject).IsAssignableFrom(device.Object.GetType()))
					{
						IDeviceObject etcDevice = (IDeviceObject)device.Object;
						if (etcDevice.DeviceIdentification.Type == ETCConstants.SLAVE_TYPE)
						{
							bool isEditorActive = false;
							// Get.
							IEditor[] editors = SystemInstances.Engine.EditorManager.GetEditors();
							// Slave validation through a page instance is skipped while an editor
							// for that slave is open.
							foreach (IEditor editor in editors)
							{
								if (editor.ObjectGuid == ObjectGuid)
								{
									isEditorActive = true;
								}
							}

							if (!isEditorActive)
							{
								EthercatSlaveEditorPage slave = new EthercatSlaveEditorPage();
								slave.CheckData(ObjectGuid, iProjectHandle);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Add global variables to the language model during the compilation.
		/// </summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">Event arguments.</param>
		void OnCompile(object sender, CompileEventArgs e)
		{
			// Runs before each compile, so the global variables are rebuilt for the application
			// being compiled.
			SystemInstances.LanguageModelMgr.PutLanguageModel(new ETCGlobalVariable(e.ApplicationGuid), true);
		}

		/// <summary>
		/// Event Callback for object added.
		/// </summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">Event arguments.</param>
		private void OnObjectAdded(object sender, ObjectEventArgs e)
		{
			IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
			if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
			{
				bool isEtcDevice = true;
				ETCHelper.CheckDeviceProperties(metaObjectStub, ref isEtcDevice, ETCConstants.MASTER_TYPE);
				if (isEtcDevice)
				{
					IMetaObject ModuleMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);
					if (ModuleMetaObject != null
						&& typeof(IDeviceObject).IsAssignableFrom(ModuleMetaObject.Object.GetType()))
					{
						IDeviceObject device = (IDeviceObject)ModuleMetaObject.Object;
						//master
						if (device.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
						{
							SetEndCompound(e.ProjectHandle, e.ObjectGuid);
						}
					}
				}
			}
			CheckData(e.ProjectHandle, e.ObjectGuid);
		}

		/// <summary>
		/// Check if there is an invilid MAC-Adr in the Master and create an Eror Message.
		/// </summary>
		/// <param name="masterdevice">Object.</param>
		public void CheckData(IDeviceObject masterdevice)
		{
			//object has changed an checks againt the configured adapter
			if (masterdevice != null && masterdevice.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
			{
				uint iMacAdr1 = 0, iMacAdr2 = 0;
				bool initSrMac = false;
				string ethernetAdapterName = string.Empty;

				foreach (IConnector connector in masterdevice.Connectors)
				{
					if (connector.ModuleType == ETCConstants.MASTER_TYPE
						&& connector.HostParameterSet.Count > 0)
					{
						if (connector.HostParameterSet.Contains(ETCConstants.ETC_MACADR1))
						{
							string mac1 = connector.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR1).Value;
							if (mac1 != null && mac1 != string.Empty)
							{
								UInt32.TryParse(mac1, out iMacAdr1);
							}
						}

						if (connector.HostParameterSet.Contains(ETCConstants.ETC_MACADR2))
						{
							string mac2 = connector.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR2).Value;
							if (mac2 != null && mac2 != string.Empty)
							{
								UInt32.TryParse(mac2, out iMacAdr2);
							}
						}

						if (connector.HostParameterSet.Contains(ETCConstants.ETC_MASTER_NETWORKNAME))
						{
							string ethernetAdapter = connector.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_NETWORKNAME).Value;
							if (!string.IsNullOrEmpty(ethernetAdapter))
							{
								// Single quotes around the stored name are stripped before the
								// emptiness check.
								ethernetAdapterName = ethernetAdapter.Replace("'", "");
							}
						}

						if (connector.HostParameterSet.Contains(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME))
						{
							string selectNetworkByName = connector.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_SELECTNETWORKBYNAME).Value;
							if (!string.IsNullOrEmpty(selectNetworkByName))
							{
								bool.TryParse(selectNetworkByName, out initSrMac);
							}
						}
					}
				}
				// Error when both MAC values are 0 and selection by name is off, or selection by
				// name is on with no adapter name. Values that fail to parse count as 0 or false.
				if ((0 == iMacAdr1 && 0 == iMacAdr2 && initSrMac == false)	// 'ConfigureMaster' view is not initialized yet
					|| initSrMac == true && string.IsNullOrEmpty(ethernetAdapterName)) // network adapter name is not set
				{
					string errorMessage = Strings.ErrorSetSourceMacID;
					errorMessage = masterdevice.DeviceInfo.Name + " : " + errorMessage;
					EtherCATMessage message = new EtherCATMessage(errorMessage, Severity.Error);
					SystemInstances.MessageStorage.AddMessage(EtherCATMessageCategory.Instance, message);
				}
			}
		}

		/// <summary>
		/// Check all Data in the device.
		/// </summary>
		public void CheckData()
		{
			int iProjectHandle = -1;
			if(SystemInstances.Engine.Projects.PrimaryProject != null)
			{
				iProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			}
			// Without a primary project the handle stays -1 and nothing is checked.
			if (iProjectHandle >= 0)
			{
				// Clears the EtherCAT messages once before all masters are checked, so each master's result stays.
				SystemInstances.MessageStorage.ClearMessages(EtherCATMessageCategory.Instance);
				// get the central coupler
				Guid[] allObjects = SystemInstances.ObjectMgr.GetAllObjects(iProjectHandle);
				foreach (Guid guid in allObjects)
				{
					IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(iProjectHandle, guid);
					if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType) &&
						!typeof(IHiddenObject).IsAssignableFrom(metaObjectStub.ObjectType))
					{
						bool isEtcDevice = true;
						ETCHelper.CheckDeviceProperties(metaObjectStub, ref isEtcDevice, ETCConstants.MASTER_TYPE);
						if (isEtcDevice)
						{
							IMetaObject device = SystemInstances.ObjectMgr.GetObjectToRead(iProjectHandle, guid);
							if (typeof(IDeviceObject).IsAssignableFrom(device.Object.GetType()))
							{
								IDeviceObject Master = (IDeviceObject)device.Object;
								CheckData(Master);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Event Callback for object modified. Check the coupler and the modules.
		/// </summary>
		/// <param name="sender">Object.</param>
		/// <param name="e">Event arguments.</param>
		private void OnObjectModified(object sender, ObjectModifiedEventArgs e)
		{
			// Every modification in any object triggers a full scan of all masters in the primary
			// project.
			CheckData();
		}
	}
}
