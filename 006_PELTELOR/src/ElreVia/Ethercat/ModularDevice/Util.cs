/*
 * Keeps the configuration of EtherCAT modular devices in step with the profile that each device's
 * factory produces. DeviceUtil reads the slave devices under a device. ModularDeviceManager is a
 * single instance that watches object add, remove and modify events and plug events, and queues
 * which modular device each change lies under. At the end of a compound action, an undo or a redo,
 * it marks those devices dirty and notifies any open editor. Dirty devices are rebuilt when an
 * editor registers or asks for it, and all modular devices are rebuilt before a compile or a save.
 * A rebuild regenerates the SDO list, keeping the user's remaining SDOs, and replaces the PDOs on
 * the module connector with the profile's PDOs.
 */
using System;
using System.Collections;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.EthercatModularDevice;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Ethercat.ModularDevice {

	/// <summary>
	/// helper to find ethercat slave devices
	/// </summary>
	internal class DeviceUtil {

		/// <summary>
		/// collects the direct child devices of a device
		/// </summary>
		internal static List<IDeviceObject> FindChildDevices(IDeviceObject device) {
			// Only sub-objects that pass GetDevice's device and slave checks are added, so an
			// empty list means no slave children, not no children.
			List<IDeviceObject> children = new List<IDeviceObject>();
			// Only direct sub-objects are visited; grandchildren are not searched.
			foreach (Guid childGuid in device.MetaObject.SubObjectGuids) {
				IDeviceObject child = GetDevice(device.MetaObject.ProjectHandle, childGuid);
				if (child != null)
					children.Add(child);
			}
			return children;
		}

		/// <summary>
		/// get slave device by project handle and guid
		/// </summary>
		public static IDeviceObject GetDevice(int projectHandle, Guid guid) {
			IMetaObjectStub stub = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, guid);
			if (typeof(IDeviceObject).IsAssignableFrom(stub.ObjectType)) {
				// The flag starts true and is passed by ref, so the stub counts as a slave unless
				// CheckDeviceProperties clears it.
				bool matches = true;
				ETCHelper.CheckDeviceProperties(stub, ref matches, ETCConstants.SLAVE_TYPE);
				if (matches)
					return GetDevice(stub);
			}
			// Returns null for objects that are not devices and for devices that fail the slave
			// check.
			return null;
		}

		/// <summary>
		/// get device by meta object stub
		/// </summary>
		public static IDeviceObject GetDevice(IMetaObjectStub mos) {
			if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType)) {
				// Loads a read view of the object. The second type check tests the loaded object
				// itself, not just the type recorded in the stub.
				IMetaObject metaObject = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid);
				if (metaObject != null && typeof(IDeviceObject).IsAssignableFrom(metaObject.Object.GetType()))
					return metaObject.Object as IDeviceObject;
			}
			// Returns null when the stub's type or the loaded object is not a device, or when
			// nothing could be loaded.
			return null;
		}
	}

	/// <summary>
	/// singleton to work with modular devices
	/// </summary>
	internal class ModularDeviceManager {

		/// <summary>
		/// singleton instance
		/// </summary>
		static ModularDeviceManager instance;
		/// <summary>
		/// Only the constructor that takes a device manager sets this. AddEditor reads it, so such
		/// a manager must exist before any editor registers.
		/// </summary>
		internal static ModularDeviceManager Instance { get { return instance; } private set { instance = value; } }

		/// <summary>
		/// keeps track of modified editors to open
		/// </summary>
        static Dictionary<Guid, EthercatSlaveConnectorEditor> editorRefs = new Dictionary<Guid, EthercatSlaveConnectorEditor>();

		/// <summary>
		/// Supplies device infos, the device buffer and the plug events; only the second
		/// constructor sets it.
		/// </summary>
		IDeviceManager deviceManager = null;
		/// <summary>
		/// Holds the guids of the devices that CheckModularDevice accepts. Every event handler and
		/// every update pass iterates it.
		/// </summary>
		IDeviceManagerBuffer modularDevices;
		/// <summary>
		/// Undo manager of the current primary project. It is swapped on a project switch so that
		/// the handlers follow the active project.
		/// </summary>
		IUndoManager2 undoManager = null; //project related
		/// <summary>
		/// Each pending map goes from a changed object's guid to the modular device above it.
		/// Events fill the maps and PerformPendingUpdates drains them. Because the key is the
		/// object, an object under two nested modular devices keeps only the device iterated last.
		/// </summary>
		Dictionary<Guid, Guid> pendingAdded = new Dictionary<Guid, Guid>();
		Dictionary<Guid, Guid> pendingRemoved = new Dictionary<Guid, Guid>();
        Dictionary<Guid, Guid> pendingModified = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Modular devices whose configuration is out of date. An entry is removed after a
        /// successful single update, and the whole list is cleared by RebuildProfiles.
        /// </summary>
        List<Guid> dirtyDevices = new List<Guid>();

		//avoid recursion
		Guid currentUpdateGuid = Guid.Empty;

		/// <summary>
		/// Leaves the managers and the buffer null, hooks no events and does not set Instance.
		/// </summary>
		internal ModularDeviceManager() { }

		/// <summary>
		/// some initialization
		/// </summary>
        internal ModularDeviceManager(IDeviceManager deviceManager) { 
			
			//singleton
			this.deviceManager = deviceManager;
			// The predicate decides membership, so only devices whose info yields a profile
			// factory are tracked.
			this.modularDevices = deviceManager.CreateDeviceBuffer(new Predicate<IDeviceManagerInfo>(this.CheckModularDevice));

			//init events
			InitEvents();
			// The first manager built this way becomes Instance; building a second one throws.
			if (ModularDeviceManager.instance == null) ModularDeviceManager.instance = this;
			else throw new Exception("Duplicate Instance of MDP");
            
		}

        /// <summary>
        /// register editor for editor going modified
        /// </summary>
        internal static void AddEditor(Guid deviceGuid, EthercatSlaveConnectorEditor editor) {
            // The indexer overwrites any earlier registration, so each device guid has at most one
            // editor.
            editorRefs[deviceGuid] = editor;
            
            // A device that became dirty while no editor was open is updated now, by guid, through
            // the object manager.
            if (Instance.dirtyDevices.Contains(deviceGuid))
                Instance.PerformPendingUpdate(deviceGuid);

        }

        /// <summary>
        /// unregister editor from dirtyness list.
        /// </summary>
        internal static void RemoveEditor(Guid deviceGuid) {
            // Dirty state is kept, so the device is still rebuilt on the next compile, save or
            // AddEditor.
            editorRefs.Remove(deviceGuid);
        }

		/// <summary>
		/// check if deviceobject is modular device
		/// </summary>
		internal bool CheckModularDevice(IDeviceObject device) {
			// Converts the device to an info so that both overloads apply one test.
			return CheckModularDevice(deviceManager.CreateInfo(device));
		}

        /// <summary>
        /// check if info has modular device profile
        /// </summary>
        internal bool CheckModularDevice(IDeviceManagerInfo info) {
            // Any exception from connector lookup, parameter conversion or component creation
            // counts as not modular instead of reaching the buffer's predicate caller.
            try {
                IModularDeviceProfileFactory factory = GetModularDeviceProfileFactory(info);
                if (factory == null) return false;
                else return true;
            } catch (Exception) {
                return false;
            }
            
        }

        /// <summary>
        /// provides factory for modular device profile
        /// </summary>
        internal IModularDeviceProfileFactory GetModularDeviceProfileFactory(IDeviceManagerInfo info) {

            // Only child-role connectors of the slave type are searched.
            IList<IConnector> connectors = info.FindConnectors(ETCConstants.SLAVE_TYPE, ConnectorRole.Child);
            foreach (IConnector connector in connectors) {

                // Host parameter 1000 carries the factory guid; connectors without it are skipped.
                IParameter parameter = connector.HostParameterSet.GetParameter(1000);
                if (parameter != null) {
                    Guid factoryGuid = new Guid(parameter.Value);

                    // The first connector that has the parameter decides. If the created component
                    // is not an IModularDeviceProfileFactory, the as-cast gives null and no later
                    // connector is tried.
                    return _3S.CoDeSys.Core.Components.ComponentManager.Singleton.CreateInstance(factoryGuid) as IModularDeviceProfileFactory;

                }

            }

            // Reached when no connector matches or none carries parameter 1000.
            return null;
        }

        /// <summary>
        /// add event handler
        /// </summary>
        private void InitEvents() {
            // Nothing in this class detaches these handlers, so they stay attached as long as the
            // manager's event sources keep it.
            IObjectManager5 objManager = (IObjectManager5)_3S.CoDeSys.Core.Components.ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IObjectManager).FullName);
            objManager.ObjectAdded += new ObjectEventHandler(OnObjectAdded);
            objManager.ObjectRemoving2 += new ObjectRemovingEventHandler(OnObjectRemoving2);
            objManager.ObjectModified += new ObjectModifiedEventHandler(OnObjectModified);

            // Compile and save both run a full rebuild, so generated SDOs and PDOs are current in
            // what gets compiled or stored.
            _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.BeforeCompile += new _3S.CoDeSys.Core.Compiler.CompileEventHandler(OnBeforeCompile);


            // The undo-manager handlers are attached on a project switch, so pending changes are
            // only drained once a primary project has been switched in.
            _3S.CoDeSys.Core.SystemInstances.Engine.Projects.AfterPrimaryProjectSwitched += new _3S.CoDeSys.Core.PrimaryProjectSwitchedEventHandler(OnPrimaryProjectSwitched);

            objManager.ProjectSaving += new _3S.CoDeSys.Core.Objects.ProjectSavingEventHandler(OnProjectSaving);
            
            // Plug and unplug feed the same pending queues as object add and remove.
            deviceManager.DevicePlugged += new DeviceEventHandler(OnDevicePlugged);
            deviceManager.DevicePlugging += new DeviceCancelEventHandler(OnDevicePlugging);

        }

        private void OnProjectSaving(object sender, _3S.CoDeSys.Core.Objects.ProjectSavingEventArgs e) {
            RebuildProfiles();
        }

        private void OnBeforeCompile(object sender, _3S.CoDeSys.Core.Compiler.CompileEventArgs e) {
            RebuildProfiles();
        }

        /// <summary>
        /// rebuild all mod devs
        /// </summary>
        private void RebuildProfiles() {
            // Iterates a copy of the buffer's guids, so changes to the buffer during the updates
            // do not disturb the loop.
            List<Guid> guids = new List<Guid>(modularDevices.DeviceGuids);
            foreach (Guid guid in guids) {

                EthercatSlaveConnectorEditor editor=null;

                // An open editor holds its own device object, which is updated directly. Otherwise
                // the object is fetched for modification by guid and written back.
                if(editorRefs.TryGetValue(guid, out editor)) {
                    IDeviceObject device = editor.ConnectorEditorFrame.GetAssociatedDeviceObject(true);

                    UpdateDevice(device);

                }else{
                    // UpdateObject reports and swallows its failures, yet dirtyDevices is still
                    // cleared below.
                    UpdateObject(guid);
                }
            }

            //all devices are updated not dirty anymore
            dirtyDevices.Clear();

        }

        /// <summary>
        /// handle device unplugging
        /// </summary>
        private void OnDevicePlugging(object sender, DeviceCancelEventArgs e) {

            // A plugging event with no device identification is treated as the object being
            // removed.
            if (e.DeviceIdentification == null)
                OnObjectRemoved(e.ProjectHandle, e.ObjectGuid);

        }

        /// <summary>
        /// handle device plugging
        /// </summary>
        private void OnDevicePlugged(object sender, DeviceEventArgs e) {
            // Only plug events that carry a device identification count as additions.
            if (e.DeviceIdentification != null)
                OnObjectAdded(e.ProjectHandle, e.ObjectGuid);
        }

        /// <summary>
        /// handle added event
        /// </summary>
        private void OnObjectAdded(object sender, ObjectEventArgs e) {
            OnObjectAdded(e.ProjectHandle, e.ObjectGuid);
        }

        /// <summary>
        /// projectHandle is not used, because CheckChild always looks in the primary project.
        /// </summary>
        private void OnObjectAdded(int projectHandle, Guid objectGuid) {
            foreach (Guid mdpGuid in modularDevices.DeviceGuids) {
                if (CheckChild(mdpGuid, objectGuid)) {
                    pendingAdded[objectGuid] = mdpGuid;
                }
            }
        }

        /// <summary>
        /// Walks up from the object's parent until a parent guid is empty, and returns true if
        /// mdpGuid is met on the way. The object is not counted as its own child. Example: for the
        /// chain object → S → MDP → empty, the loop checks S and then MDP, and returns true.
        /// </summary>
        internal bool CheckChild(Guid mdpGuid, Guid guid) {

            // Always uses the primary project, whichever project raised the event.
            int projectHandle = _3S.CoDeSys.Core.SystemInstances.Engine.Projects.PrimaryProject.Handle;

            IMetaObjectStub metaObjectStub = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, guid);
            Guid parentGuid = metaObjectStub.ParentObjectGuid;
            
            //lookin for project
            while (parentGuid != Guid.Empty) {

                if (parentGuid == mdpGuid)
                    return true;

                metaObjectStub = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, parentGuid);
                parentGuid = metaObjectStub.ParentObjectGuid;

            }

            //if this places it isnt a child
            return false;
        }

        /// <summary>
        /// handle removing event
        /// </summary>
        private void OnObjectRemoving2(object sender, ObjectRemovingEventArgs e) {
            OnObjectRemoved(e.ProjectHandle, e.ObjectGuid);
        }

        /// <summary>
        /// Mirrors OnObjectAdded but fills pendingRemoved; it is reached both from object removal
        /// and from unplugging.
        /// </summary>
        private void OnObjectRemoved(int projectHandle, Guid objectGuid) {
            foreach (Guid mdpGuid in modularDevices.DeviceGuids) {
                if (CheckChild(mdpGuid, objectGuid)) {
                    pendingRemoved[objectGuid] = mdpGuid;
                }
            }

        }

        /// <summary>
        /// Queues only changes below a modular device. A change to the modular device object itself
        /// fails CheckChild and is not queued.
        /// </summary>
        private void OnObjectModified(object sender, ObjectModifiedEventArgs e) {
            foreach (Guid mdpGuid in modularDevices.DeviceGuids) {
                if (CheckChild(mdpGuid, e.ObjectGuid)) {
                    pendingModified[e.ObjectGuid] = mdpGuid;
                }
            }
        }

        /// <summary>
        /// Moves the three subscriptions from the old undo manager to the new one. If the new
        /// project is null, the old subscriptions stay attached.
        /// </summary>
        private void OnPrimaryProjectSwitched(IProject oldProject, IProject newProject) {

            if (newProject != null) {
                if (undoManager != null) {
                    undoManager.AfterEndCompoundAction -= new EventHandler(OnAfterEndCompoundAction);
                    undoManager.ActionUndone -= new UndoEventHandler(OnActionUndone);
                    undoManager.ActionRedone -= new UndoEventHandler(OnActionRedone);
                }

                undoManager = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetUndoManager(newProject.Handle) as IUndoManager2;

                undoManager.AfterEndCompoundAction += new EventHandler(OnAfterEndCompoundAction);
                undoManager.ActionUndone += new UndoEventHandler(OnActionUndone);
                undoManager.ActionRedone += new UndoEventHandler(OnActionRedone);
            }

        }

        private void OnActionRedone(object sender, UndoEventArgs e) {
            PerformPendingUpdates();
        }

        private void OnActionUndone(object sender, UndoEventArgs e) {
            PerformPendingUpdates();
        }

        /// <summary>
        /// Compound-action end, undo and redo all drain the queues, so changes made during one user
        /// action are handled once.
        /// </summary>
        private void OnAfterEndCompoundAction(object sender, EventArgs e) {
            PerformPendingUpdates();
        }

        /// <summary>
        /// Only marks devices dirty and notifies editors. The rebuild itself happens through the
        /// editor's callback, AddEditor, compile or save.
        /// </summary>
        private void PerformPendingUpdates() {
            List<Guid> guids = new List<Guid>(modularDevices.DeviceGuids);
            foreach (Guid guid in guids) {

                bool bPending = false;

                // A device is pending if it is the value for any changed object in any of the
                // three maps.
                if (pendingAdded.ContainsValue(guid)) {
                    bPending = true;
                }

                if (pendingRemoved.ContainsValue(guid)) {
                    bPending = true;
                }

                if (pendingModified.ContainsValue(guid)) {
                    bPending = true;
                }

                if (bPending) {

                    //set dirty
                    if (!dirtyDevices.Contains(guid)) dirtyDevices.Add(guid);

                    //if editor axist notify
                    EthercatSlaveConnectorEditor editor;

                    if (editorRefs.TryGetValue(guid, out editor)) {
                        // The editor may call back into PerformPendingUpdate. The
                        // currentUpdateGuid guard stops that call from restarting an update of the
                        // same device.
                        editor.PerformPendingUpdate();
                    }
                }

            }

            //anyway clear the queue
            pendingAdded.Clear(); pendingRemoved.Clear(); pendingModified.Clear();

        }

		/// <summary>
		/// update device by device
		/// </summary>
		internal bool PerformPendingUpdate(IDeviceObject device) {
			// Returns true when the device was dirty and an update ran, and false when it was
			// clean or this guid is already being updated.
			Guid deviceGuid = device.MetaObject.ObjectGuid;

			//check for running pending operation
			if (deviceGuid != currentUpdateGuid) {

				//save for editor calls
				currentUpdateGuid = deviceGuid;

				//still pending
				if (dirtyDevices.Contains(deviceGuid)) {

                    //try, could be aborted
                    if (UpdateDevice(device)) {
                        // UpdateDevice returns true even when there is no factory, so such a
                        // device also leaves the dirty list.
                        currentUpdateGuid = Guid.Empty;
                        dirtyDevices.Remove(deviceGuid);
                    }

					return true;
				}
				//no problem nothing pending
				currentUpdateGuid = Guid.Empty;
				return false;
			}
			return false;
		}

        /// <summary>
        /// Works on the given object and never calls SetObject, unlike UpdateObject.
        /// </summary>
        private bool UpdateDevice(IDeviceObject device) {
            
            IDeviceManagerInfo info = deviceManager.CreateInfo(device);

            IModularDeviceProfileFactory factory = GetModularDeviceProfileFactory(info);

            if (factory != null) {

                // Builds the profile from the device's current state before the profile is applied
                // back to the same device.
                IModularDeviceProfile profile = factory.CreateProfile(device);
                UpdateDevice(device,profile);
                return true;
            }

            return true;
        }

		/// <summary>
		/// update by guid
		/// </summary>
		internal bool PerformPendingUpdate(Guid guid) {
			// The guard blocks a nested update of the same guid, for example one started by an
			// editor during this update.
			if (guid != currentUpdateGuid) {
				currentUpdateGuid = guid;
				if (dirtyDevices.Contains(guid)) {

                    //try, some cross check errors occur, so we retry on open editor
                    if (UpdateObject(guid)) {
                        currentUpdateGuid = Guid.Empty;
                        dirtyDevices.Remove(guid);
                    }
                    // The guard is cleared on failure too; the device stays dirty and is retried
                    // later, for example when an editor opens.
                    currentUpdateGuid = Guid.Empty;


					// True means the device was dirty and an update was tried, not that it
					// succeeded.
					return true;
				}
				currentUpdateGuid = Guid.Empty;
				return false;
			}
			return false;
		}

        internal bool UpdateObject(Guid mdpGuid) {

            try {
                int projectHandle = _3S.CoDeSys.Core.SystemInstances.Engine.Projects.PrimaryProject.Handle;

                IDeviceManagerInfo mdpInfo = deviceManager.CreateInfo(projectHandle, mdpGuid);

                IModularDeviceProfileFactory factory = GetModularDeviceProfileFactory(mdpInfo);

                if (factory != null) {
                    // The profile is built from the read view held by the info. The write goes to
                    // a separate object fetched for modification below.
                    IDeviceObject mdp = mdpInfo.Object as IDeviceObject;
                    IModularDeviceProfile profile = factory.CreateProfile(mdp);

                    UpdateObject(projectHandle, mdpGuid, profile, null);
                    return true;
                }
            } catch (Exception) {
                // Catches any exception, including an unknown data type from GetDataTypeString.
                // Returning false keeps the device dirty in PerformPendingUpdate(Guid).
                SystemInstances.Engine.MessageService.Error("error updateing MDP");
            }

            // Also returned when the device has no profile factory.
            return false;
        }


        internal void UpdateObject(int nProjectHandle, Guid objectGuid, IModularDeviceProfile profile, IEditor editor) {

            IMetaObject metaObject=null;
            try {
                metaObject = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, objectGuid);
                if (metaObject != null && metaObject.IsToModify) {
                    IDeviceObject mdp = metaObject.Object as IDeviceObject;

                    UpdateDevice(mdp, profile);
                }
            } finally {
                // Runs in finally, so an object taken for modification is written back even if
                // UpdateDevice threw partway through.
                if (metaObject != null && metaObject.IsToModify)
                    _3S.CoDeSys.Core.SystemInstances.ObjectMgr.SetObject(metaObject, true, editor);
            }
        }

        private void UpdateDevice(IDeviceObject device, IModularDeviceProfile profile) {

            // SDOs are generated first, so an unmapped data type throws before the device's
            // configuration is touched.
            List<SDOITEM> generatedSDOList = GenerateSDOList(profile.SDOList);

            XMLFileHelper xmlHelper = new XMLFileHelper(device);
            xmlHelper.LoadSDOFromConfig();
            
            

            // Generated SDOs come first and kept SDOs follow. Example: the profile generates
            // 8000:1, and the config holds writable 8000:1, writable 8001:0 and read-only 8002:0.
            // The result is the generated 8000:1 followed by 8001:0.
            ArrayList newUserList = new ArrayList();
            //add all generated sdos
            foreach (SDOITEM genSDO in generatedSDOList){
                newUserList.Add(genSDO);
            }

            //keep all untouched sdos
            foreach (SDOITEM existingSDO in xmlHelper.GetSDOList) {

                // Generated SDOs replace user SDOs that share the same index and subindex. The
                // read-only ones generated before are the profile's and go; the user's other SDOs
                // are kept after the generated ones.
                SDOITEM item = generatedSDOList.Find(sdoItem => (sdoItem.uiIndex == existingSDO.uiIndex &&
                                                                    sdoItem.usSubIndex == existingSDO.usSubIndex)
                                                                 );                

                if(item ==null && !existingSDO.bReadOnly)
                    newUserList.Add(existingSDO);
                
            }

            // The helper's own list is refilled in place before it is saved.
            xmlHelper.GetSDOList.Clear();
            xmlHelper.GetSDOList.AddRange(newUserList);
            
            //save new combined sdo list
            xmlHelper.SaveSDOToConfig();

            //handle pdos
            List<PDOITEM> newPdos = GeneratePDOList(profile.PDOList);
            // Unlike SDOs, PDOs are not merged: every PDO on the connector is deleted and the
            // profile's PDOs are added.
            LoadSavePDOData pdoData = new LoadSavePDOData();
            // The first child connector with module type 65; the loaded and added PDOs belong to
            // it.
            IConnector c = GetEthercatModuleConnector(device);
            
            ArrayList pdoList = new ArrayList();
            pdoData.LoadDataFromConfig(pdoList, c);

            //remove old
            foreach (PDOITEM tobeDeleted in pdoList) {
                pdoData.DeletePDOItem(pdoList, tobeDeleted, c);
            }

            
            ArrayList newPdoList = new ArrayList();
            LoadSavePDOData pd = new LoadSavePDOData();

            //generate new config
            foreach (PDOITEM pdo in newPdos) {
                newPdoList.Add(pdo);
                // newPdoList grows by one before each AddPDOItem call, so each call sees the PDOs
                // added so far plus the new one.
                pdoData.AddPDOItem(newPdoList, pdo, c);
            }

        }

        private List<PDOITEM> GeneratePDOList(List<IPDO> pdos) {
            List<PDOITEM> list = new List<PDOITEM>();

            foreach (IPDO pdo in pdos) {
                PDOITEM item = CreatePDO(pdo);
                list.Add(item);
            }

            return list;
        }

        private PDOITEM CreatePDO(IPDO pdo) {
            PDOITEM pdoItem = new PDOITEM();

            pdoItem.iConfigIndex = -1;

            //In: 2
            //Out:3
            pdoItem.iSm = pdo.IOType == EthercatPDOType.In ? 2 : 3; 
            
            // Every generated PDO gets sync unit 0. The sync manager is 2 for In, and 3 for any
            // other IO type.
            pdoItem.iSu = 0; 
            
            pdoItem.sName = pdo.Name;
            //In : 0
            //Out: 1
            pdoItem.Type = pdo.IOType == EthercatPDOType.In ? PDOTYPE.TX : PDOTYPE.RX;
            
            // The PDO index comes from the profile. Each entry copies name, index, subindex and
            // bit size.
            pdoItem.uiIndex = pdo.Index;

            foreach (IDictionaryObject entry in pdo.Entries) {
                PDOITEMENTRY pdoItemEntry = new PDOITEMENTRY();
                pdoItemEntry.sName = entry.Name;
                pdoItemEntry.uiIndex = entry.Index;
                pdoItemEntry.usSubIndex = entry.SubIndex;
                pdoItemEntry.uiSize = entry.BitSize;
                
                // Throws for entry types that GetDataTypeString does not map, which aborts the
                // whole update.
                pdoItemEntry.sDataType = GetDataTypeString(entry.Type);

                pdoItem.Entry.Add(pdoItemEntry);
            }

            // Every generated PDO is marked fixed and mandatory.
            pdoItem.bFixed = true;
            pdoItem.bMandatory = true;
            // Set after the loop, so the count equals the number of entries added.
            pdoItem.iPdoEntryCount = pdoItem.Entry.Count;
            
            return pdoItem;
        }
        
        private List<SDOITEM> GenerateSDOList(List<ISDO> sdos) {
            List<SDOITEM> list = new List<SDOITEM>();

            foreach (ISDO sdo in sdos) {
                SDOITEM item = CreateSDO(sdo);
                list.Add(item);
            }

            return list;
        }

        private SDOITEM CreateSDO(ISDO sdo) {
            // bReadOnly true marks the SDO as generated. On the next rebuild the merge in
            // UpdateDevice drops it and regenerates it.
            return new SDOITEM(){
                uiIndex = sdo.Index,
                usSubIndex = sdo.SubIndex,
                sName = sdo.Name,
                bCompleteAccess = sdo.IsCompleteAccess,
                sDataType = GetDataTypeString(sdo.Type),
                uiSize = sdo.BitSize,
                sValue = GetValueString(sdo),
                bReadOnly = true,
                bIsWritable = false
            };
        }

        private string GetValueString(ISDO sdo) {
            // Array data must be a byte[]. If it is not, the as-cast yields null and the foreach
            // in CreateCommaSeparatedString throws NullReferenceException. Other types use
            // Data.ToString(), so null Data throws.
            if (sdo.Type == EthercatType.Array)
                return CreateCommaSeparatedString(sdo.Data as byte[]);
            else
                return sdo.Data.ToString();
        }

        /// <summary>
        /// Array maps to an empty string. Any type not listed throws, which stops the update that
        /// asked.
        /// </summary>
        private string GetDataTypeString(EthercatType ethercatType) {
            switch (ethercatType) {
                case EthercatType.Bit: return "BIT";
                case EthercatType.Boolean: return "BOOL";
                case EthercatType.UnsignedInt8: return "USINT";
                case EthercatType.UnsignedInt16: return "UINT";
                case EthercatType.UnsignedInt32: return "UDINT";
                case EthercatType.Array: return "";
                default: throw new Exception("Unkomw dataytew");
            }
        }

        /// <summary>
        /// Joins the bytes as decimal numbers. Example: {1, 16, 255} gives "1,16,255", and an empty
        /// array gives "".
        /// </summary>
        private string CreateCommaSeparatedString(byte[] array) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            string empty = string.Empty;
            string separator = ",";
            foreach (byte b in array)
            {
                // Appends the empty prefix before the first byte and a comma before each later
                // byte, so there is no trailing separator.
                builder.Append(empty);
                builder.Append(b);
                empty = separator;
            }
            return builder.ToString();
        }

        private IConnector GetEthercatModuleConnector(IDeviceObject device) {
            foreach (IConnector c in device.Connectors) {
                if (c.ModuleType == 65 && c.ConnectorRole == ConnectorRole.Child)
                    return c; 
            }
            // Null when the device has no child connector with module type 65.
            return null;
        }


        /// <summary>
        /// True only for index 63488; the subindex and the other fields are ignored.
        /// </summary>
        internal bool CheckGeneratedSDO(SDOITEM item)
        {
            //this is our fixed element
            return item.uiIndex == 63488;
        }
    }

}
