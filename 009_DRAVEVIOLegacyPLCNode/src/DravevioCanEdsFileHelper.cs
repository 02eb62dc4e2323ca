/*
 * Watches project object events through one shared instance and keeps the CAN module list of a
 * vendor coupler device in step with the project tree. Adding, modifying or removing a device
 * leads to Update, which walks up to the enclosing coupler and rebuilds the current wrapper's
 * module list. While the undo manager is inside a compound action, an undo or a redo, the update
 * is deferred. _bIsInCompoundAction and _currentGuid carry it until an undo-manager event fires.
 * UpdatePdoList writes PDO and SDO configuration back, either through an open device editor or
 * through a modifiable object copy. The factory creates a wrapper and registers it here, and
 * CanParameterIdHelper classifies mapping parameter ids.
 */
using System;
using System.Collections;
using System.Diagnostics;

using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditorCANbus;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.Views;

namespace DRAVEVIO.LegacyPLCNode
{
    public sealed class CanEdsFileHelper
    {
        /// <summary>
        /// Only Instance calls this constructor, so the object-manager handlers are attached once
        /// for each created instance.
        /// </summary>
        private CanEdsFileHelper()
        {
            SystemInstances.ObjectMgr.ObjectRemoved += new ObjectRemovedEventHandler(OnObjectRemoved);
            SystemInstances.ObjectMgr.ObjectAdded += new ObjectEventHandler(OnObjectAdded);
            SystemInstances.ObjectMgr.ObjectAdding += new ObjectAddingEventHandler(OnObjectAdding);
            SystemInstances.ObjectMgr.ObjectModified += new ObjectModifiedEventHandler(OnObjectModified);
        }

        /// <summary>
        /// Replaces the wrapper that Update, CanInsertModule and SaveToConfig work on;
        /// AddCopWrapper sets the same field.
        /// </summary>
        public CopPdoWrapper CopWrapper
        {
            set
            {
                _copWrapper = value;
            }
        }

        /// <summary>
        /// Creation happens under padlock, so concurrent first callers receive the same instance.
        /// OnProjectClosed sets _instance to null, so the next access builds a new instance, which
        /// subscribes again.
        /// </summary>
        public static CanEdsFileHelper Instance
        {
            get
            {
                lock (padlock)
                {
                    if (_instance == null)
                        _instance = new CanEdsFileHelper();
                    return _instance;
                }
            }
        }

        #region private Methods

        /// <summary>
        /// Veto step that runs before insertion. When the parent is a device inside a vendor
        /// coupler, the wrapper rebuilds the module list for that parent and asks whether the new
        /// device fits. A refusal cancels the insertion with an exception whose localized message
        /// carries the new object's name.
        /// </summary>
        private void OnObjectAdding(object sender, ObjectAddingEventArgs e)
        {
            // Besides skipping roots, this guard matters because IsDeviceObject throws on an empty
            // guid.
            if (e.ParentObjectGuid.Equals(Guid.Empty))  // Neues Projekt
                return;
            IDeviceObject copDevice;
            CopPdoWrapper copPdoWrapper;
            CanModuleAddedException ex;

            if (IsDeviceObject(e.ProjectHandle, e.ParentObjectGuid))
            {
                copDevice = GetCopDevice(e.ParentObjectGuid, e.ProjectHandle);
                if (copDevice != null && copDevice.MetaObject != null)
                {
                    IDeviceObject module = e.Object as IDeviceObject;   //Auswahl der Module auf Gültigkeit überprüft werden
                    // Objects that are not devices pass without a check; only here is module
                    // non-null.
                    if (e.Object is IDeviceObject)
                    {
                        // A fresh wrapper built from the found coupler does the check, leaving the
                        // shared _copWrapper untouched.
                        copPdoWrapper = new CopPdoWrapper(copDevice);
                        copPdoWrapper.CreateCanModuleList(e.ParentObjectGuid);
                        if (!copPdoWrapper.CanAddModule(module))
                        {
                            ex = new CanModuleAddedException(string.Format(Properties.Resources.Err_ModuleCouldNotBeAdded, e.Name));
                            e.Cancel(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles only device objects, and only while no Update is running. Inside a compound
        /// action, undo or redo, the handler records the guid and defers the work; otherwise it
        /// updates at once. While a deferral is pending, _currentGuid is still overwritten, so the
        /// deferred update uses the latest modified object.
        /// </summary>
        private void OnObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            if (_bChangeActivated == false && IsDeviceObject(e.ProjectHandle, e.ObjectGuid))
            {
                _currentGuid = e.ObjectGuid;
                IUndoManager2 undoManager = SystemInstances.ObjectMgr.GetUndoManager(e.ProjectHandle) as IUndoManager2;
                Debug.Assert(undoManager != null);
                if (undoManager.InCompoundAction || undoManager.InRedo || undoManager.InUndo)
                {
                    // The flag ensures the three undo handlers are attached once per deferral and
                    // not again for each event inside the same action.
                    if (_bIsInCompoundAction == false)
                    {
                        _bIsInCompoundAction = true;
                        undoManager.AfterEndCompoundAction += new EventHandler(OnUndoMgrAfterEndCompoundAction);
                        undoManager.ActionRedone += new UndoEventHandler(OnUndoMgrActionRedone);
                        undoManager.ActionUndone += new UndoEventHandler(OnUndoMgrActionUndone);
                    }
                }
                else if (_bIsInCompoundAction == false)
                {
                    Update(e.ObjectGuid, e.ProjectHandle);
                }
            }
        }

        /// <summary>
        /// Runs the pending update once, clearing the flag first. It uses the primary project's
        /// handle, not the handle of the event that started the deferral.
        /// </summary>
        private void OnUndoMgrAfterEndCompoundAction(object sender, EventArgs e)
        {
            int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (_bIsInCompoundAction == true)
            {
                _bIsInCompoundAction = false;
                Update(_currentGuid, nProjectHandle);
            }
        }

        /// <summary>
        /// Same deferred path as the end of a compound action; whichever undo event fires first
        /// performs the update, and the flag stops the others.
        /// </summary>
        private void OnUndoMgrActionUndone(object sender, UndoEventArgs e)
        {
            int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (_bIsInCompoundAction == true)
            {
                _bIsInCompoundAction = false;
                Update(_currentGuid, nProjectHandle);
            }
        }

        private void OnUndoMgrActionRedone(object sender, UndoEventArgs e)
        {
            int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (_bIsInCompoundAction == true)
            {
                _bIsInCompoundAction = false;
                Update(_currentGuid, nProjectHandle);
            }
        }

        /// <summary>
        /// Detaches the object-manager handlers and drops the shared instance, so later access
        /// starts from a new one.
        /// </summary>
        private void OnProjectClosed(object sender, ProjectClosedEventArgs e)
        {
            SystemInstances.ObjectMgr.ObjectRemoved -= new ObjectRemovedEventHandler(OnObjectRemoved);
            SystemInstances.ObjectMgr.ObjectAdded -= new ObjectEventHandler(OnObjectAdded);
            SystemInstances.ObjectMgr.ObjectAdding -= new ObjectAddingEventHandler(OnObjectAdding);
            SystemInstances.ObjectMgr.ProjectClosed -= new ProjectClosedEventHandler(OnProjectClosed);
            SystemInstances.ObjectMgr.ObjectModified -= new ObjectModifiedEventHandler(OnObjectModified);
            _instance = null;
        }

        /// <summary>
        /// Drops any wrapper cached for the removed object. For a removed device, the walk to the
        /// coupler starts at the device's parent. The early return applies only while Update runs
        /// and the removed object was a root.
        /// </summary>
        private void OnObjectRemoved(object sender, ObjectRemovedEventArgs e)
        {
            if (_bChangeActivated == true && e.MetaObject.ParentObjectGuid == Guid.Empty)
                return;
            if (_htCopPdoWrapper.Contains(e.MetaObject.ObjectGuid))
                _htCopPdoWrapper.Remove(e.MetaObject.ObjectGuid);
            if (e.MetaObject.Object is IDeviceObject)
            {
                // The parent guid is stored so a deferred update also starts from the parent.
                _currentGuid = e.MetaObject.ParentObjectGuid;
                IUndoManager2 undoManager = SystemInstances.ObjectMgr.GetUndoManager(e.MetaObject.ProjectHandle) as IUndoManager2;
                Debug.Assert(undoManager != null);
                if (undoManager.InCompoundAction || undoManager.InRedo || undoManager.InUndo)
                {
                    if (_bIsInCompoundAction == false)
                    {
                        _bIsInCompoundAction = true;
                        undoManager.AfterEndCompoundAction += new EventHandler(OnUndoMgrAfterEndCompoundAction);
                        undoManager.ActionRedone += new UndoEventHandler(OnUndoMgrActionRedone);
                        undoManager.ActionUndone += new UndoEventHandler(OnUndoMgrActionUndone);
                    }
                }
                else if (_bIsInCompoundAction == false)
                {
                    Update(_currentGuid, e.MetaObject.ProjectHandle);
                }
            }
        }

        /// <summary>
        /// Has no device-type check: GetCopDevice returns null for a non-device object, and Update
        /// then only ends the compound action.
        /// </summary>
        private void OnObjectAdded(object sender, ObjectEventArgs e)
        {
            if (_bChangeActivated == false)
            {
                _currentGuid = e.ObjectGuid;
                IUndoManager2 undoManager = SystemInstances.ObjectMgr.GetUndoManager(e.ProjectHandle) as IUndoManager2;
                Debug.Assert(undoManager != null);
                if (undoManager.InCompoundAction || undoManager.InRedo || undoManager.InUndo)
                {
                    if (_bIsInCompoundAction == false)
                    {
                        _bIsInCompoundAction = true;
                        undoManager.AfterEndCompoundAction += new EventHandler(OnUndoMgrAfterEndCompoundAction);
                        undoManager.ActionRedone += new UndoEventHandler(OnUndoMgrActionRedone);
                        undoManager.ActionUndone += new UndoEventHandler(OnUndoMgrActionUndone);
                    }
                }
                else if (_bIsInCompoundAction == false)
                {
                    Update(e.ObjectGuid, e.ProjectHandle);
                }
            }
        }

        /// <summary>
        /// Finds the coupler above the object. If there is none, it only clears the pending
        /// deferral and detaches the undo handlers. Otherwise it rebuilds the module list with
        /// _bChangeActivated set, so the added and modified handlers ignore the events raised
        /// meanwhile.
        /// </summary>
        private void Update(Guid currentObjectGuid, int nProjectHandle)
        {
            IDeviceObject copDevice;

            copDevice = GetCopDevice(currentObjectGuid, nProjectHandle);
            if (copDevice == null || copDevice.MetaObject == null)
            {
                EndCompoundAction(nProjectHandle);
                return;
            }
            if (copDevice != null && copDevice.MetaObject != null)
            {
                try
                {                
                    _bChangeActivated = true;
                    if (_copWrapper != null)
                        _copWrapper.CreateCanModuleList(copDevice.MetaObject.ObjectGuid);
                }
                catch
                {
                    // A failed rebuild is swallowed here; the finally block still clears the flag
                    // and ends the compound action.
                    return;
                }
                finally
                {
                    _bChangeActivated = false;
                    EndCompoundAction(nProjectHandle);
                }
            }

        }

        /// <summary>
        /// Clears the pending compound action and unsubscribes the undo handlers.
        /// </summary>
        private void EndCompoundAction(int nProjectHandle)
        {
            _bIsInCompoundAction = false;
            IUndoManager2 undoManager = SystemInstances.ObjectMgr.GetUndoManager(nProjectHandle) as IUndoManager2;
            // Delegates built from the same method and instance compare equal, so these removals
            // detach the handlers added by the event handlers.
            undoManager.AfterEndCompoundAction -= new EventHandler(OnUndoMgrAfterEndCompoundAction);
            undoManager.ActionRedone -= new UndoEventHandler(OnUndoMgrActionRedone);
            undoManager.ActionUndone -= new UndoEventHandler(OnUndoMgrActionUndone);
        }

        #endregion
        
        #region internal Methods

        /// <summary>
        /// Both arguments must be present; the decision is delegated to the current wrapper, which
        /// must have been set through AddCopWrapper or CopWrapper.
        /// </summary>
        internal bool CanInsertModule(IDeviceObject moduleToInsert, string stModuleName)
        {
            if (moduleToInsert == null)
                throw new ArgumentNullException("moduleToInsert");
            if (string.IsNullOrEmpty(stModuleName))
                throw new ArgumentNullException("stModuleName");
            return _copWrapper.CanInsertModule(moduleToInsert, stModuleName);
        }

        /// <summary>
        /// A device without a meta object returns without changes. With an open device editor, the
        /// editor's device object is saved and the editor is then told to save. Otherwise a
        /// modifiable copy is taken from the object manager, saved, and committed.
        /// </summary>
        public void UpdatePdoList(IDeviceObject copDevice)
        {
            if (copDevice == null)
                throw new ArgumentNullException("parent");
            if (copDevice.MetaObject == null)
                return;
            IMetaObject metaObject = null;
            IDeviceEditorFrame editor = GetSuitableEditor(copDevice.MetaObject.ObjectGuid);
            IDeviceObject copToSave = null;
            if (editor != null)
            {
                try
                {
                    copToSave = editor.GetDeviceObject(true);
                    if (copToSave != null)
                    {
                        SaveToConfig(copToSave);
                    }
                }
                finally
                {
                    // Runs in finally, so the editor saves even when SaveToConfig throws.
                    editor.Editor.Save(true);
                }
            }
            else
            {
                try
                {
                    metaObject = SystemInstances.ObjectMgr.GetObjectToModify(copDevice.MetaObject);
                    copToSave = metaObject.Object as IDeviceObject;
                    if (copToSave != null)
                    {
                        SaveToConfig(copToSave);
                    }
                }
                finally
                {
                    // Commits only a copy that was actually obtained and is still open for
                    // modification.
                    if (metaObject != null && metaObject.IsToModify)
                        SystemInstances.ObjectMgr.SetObject(metaObject, true, null);
                }
            }
        }

        private void UpdateCanParameters(IDeviceObject copDevice)
        {
        }

        /// <summary>
        /// For each child connector that has host parameters, the transmit helper and then the
        /// receive helper store their PDO configuration and build the IO mapping. After all
        /// connectors, the SDOs are reloaded from the device and saved together with the wrapper's
        /// additional SDO list.
        /// </summary>
        private void SaveToConfig(IDeviceObject devSaveToDevice)
        {
            if (devSaveToDevice == null)
                throw new ArgumentNullException("devSaveToDevice");
            CANHelper canHelper = null;
            canHelper = new CANHelper(devSaveToDevice, _copWrapper, false);
            PDOHelper transmitHelper = _copWrapper.TransmitHelper;
            PDOHelper receiveHelper = _copWrapper.ReceiveHelper;
            if (devSaveToDevice != null)
            {
                foreach (IConnector connector in devSaveToDevice.Connectors)
                {
                    if (connector.HostParameterSet.Count > 0 && connector.ConnectorRole == ConnectorRole.Child)
                    {
                        transmitHelper.SaveToConfig(connector);
                        transmitHelper.CreateIOMapping(devSaveToDevice, connector);
                        receiveHelper.SaveToConfig(connector);
                        receiveHelper.CreateIOMapping(devSaveToDevice, connector);
                    }
                }
                canHelper.LoadSDOFromConfig(false, false);
                canHelper.SaveSDOToConfig(_copWrapper.AdditionalSDOList);
            }
        }        
        #endregion

        /// <summary>
        /// Returns the first open editor for the object that is a device editor frame. Other
        /// editors for the same object are skipped, and the result is null when none is open.
        /// </summary>
        IDeviceEditorFrame GetSuitableEditor(Guid objectGuid)
        {
            if (objectGuid == Guid.Empty)
                throw new ArgumentException("objectGuid");
            IEditor[] editors = SystemInstances.Engine.EditorManager.GetEditors();
            IDeviceEditorFrame editor = null;
            foreach (IEditor eEditor in editors)
            {
                if (eEditor.ObjectGuid == objectGuid)
                {
                    editor = eEditor as IDeviceEditorFrame;
                    if (editor != null)
                    {
                        break;
                    }
                }
            }
            return editor;
        }

        /// <summary>
        /// Checks the type from the stub without loading the object; an empty guid throws.
        /// </summary>
        public static bool IsDeviceObject(int nProjectHandle, Guid objectGuid)
        {
            if (objectGuid.Equals(Guid.Empty))
                throw new ArgumentException("objectGuid");
            IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
            Debug.Assert(metaObjectStub != null);
            return typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType);
        }

        /// <summary>
        /// Starts at the given object and walks up through its parents. It returns the first device
        /// whose identification type is 18 and whose customer id equals the vendor id. An object
        /// whose parent guid is empty is never tested, and the method returns null for an empty
        /// guid, a non-device start or no match.
        /// </summary>
        public static IDeviceObject GetCopDevice(Guid copObjectGuid, int nProjectHandle)
        {
            if (copObjectGuid == Guid.Empty)
                return null;
            IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, copObjectGuid);
            Debug.Assert(metaObjectStub != null);
            if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
            {
                IMetaObject copDevice=SystemInstances.ObjectMgr.GetObjectToRead(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid);
                while (copDevice.ParentObjectGuid != Guid.Empty)
                {
                    // Any exception from this test, including one from GetCustomerID, is rethrown
                    // as a plain Exception carrying only the message.
                    IDeviceObject copObject = copDevice.Object as IDeviceObject;
                    try
                    {
                        if (copObject.DeviceIdentification.Type == 18 
                            && GetCustomerID(copObject) == LegacyPLCLogic.DRAVEVIO_VENDORID)
                        {
                            return copObject;
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception(e.Message);
                    }
                    copDevice = SystemInstances.ObjectMgr.GetObjectToRead(copDevice.ProjectHandle,copDevice.ParentObjectGuid);
                }
            }
            return null;
        }

        /// <summary>
        /// Reads only the object itself, with no walk up the tree; it returns null when the object
        /// is not a device.
        /// </summary>
        public static IDeviceObject GetDeviceObject(int nProjectHandle, Guid deviceGuid)
        {
            if (deviceGuid == Guid.Empty)
                throw new ArgumentException("copObjectGuid");
            IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, deviceGuid);
            Debug.Assert(metaObjectStub != null);
            IDeviceObject copDevice = null;
            if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
            {
                IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid);
                copDevice = deviceMetaObject.Object as IDeviceObject;
            }
            return copDevice;
        }

        /// <summary>
        /// Returns the first space-separated token of the identification id. For example, "ABC 12"
        /// yields "ABC", and an id without spaces is returned whole. Any failure, such as a missing
        /// identification, is rethrown as a bare Exception.
        /// </summary>
        public static string GetCustomerID(IDeviceObject deviceObject)
        {
            try
            {
                string customerId = string.Empty;
                string COPIdentity = deviceObject.DeviceIdentification.Id;
                string[] COPIdentityParts = COPIdentity.Split(' ');
                if (COPIdentityParts == null)
                    throw new Exception();
                customerId = COPIdentityParts[0];
                return customerId;
            }
            catch
            {
                throw new Exception();
            }
        }

        #region Menbers
        /// <summary>
        /// Caches only the first wrapper per object guid, but always makes the given wrapper the
        /// current one.
        /// </summary>
        internal void AddCopWrapper(Guid objectGuid, CopPdoWrapper copWrapper)
        {
            if (copWrapper == null)
                throw new ArgumentNullException("copPdoWrapper == null");
            if(!_htCopPdoWrapper.ContainsKey(objectGuid))
                _htCopPdoWrapper[objectGuid] = copWrapper;
            _copWrapper = copWrapper;
        }
        #endregion  Menbers

        #region Attributes
        static CanEdsFileHelper _instance = null;
        static readonly object padlock = new object();
        
        CopPdoWrapper _copWrapper;
        int _nProjectHandle;
        /// <summary>
        /// Guid of the object whose update is pending while a compound action, undo or redo is
        /// running.
        /// </summary>
        private Guid _currentGuid;
        /// <summary>
        /// Maps object guid to wrapper; an entry is removed when its object is removed.
        /// </summary>
        Hashtable _htCopPdoWrapper = new Hashtable();

        private bool _bIsInCompoundAction = false;
        private bool _bIsInRedoAction = false;
        private bool _bIsInUndoAction = false;
        /// <summary>
        /// True only while Update rebuilds the module list, so the events this raises are ignored.
        /// </summary>
        private bool _bChangeActivated = false;
        #endregion Attributes
    }

    /// <summary>
    /// Both tests subtract a base chosen by direction and check the remainder modulo 16. For the
    /// receive direction, 291504144 gives 16, so 16 % 16 == 0 and the id is suitable. 291504145
    /// gives 17, so 17 % 16 == 1 and the id is additional. C# keeps the sign on %, so ids below the
    /// base never yield 1.
    /// </summary>
    internal static class CanParameterIdHelper
    {
        internal static Boolean IsAditionalMappingId(Int64 nId, Boolean bIsRxMapping)
        {
            Int64 nIndex;
            if (bIsRxMapping)
                nIndex = nId - 291504128;
            else
                nIndex = nId - 295698432;
            return (nIndex % 16 == 1);
        }

        internal static Boolean IsSuitableMappingId(Int64 nId, Boolean bIsRxMapping)
        {
            Int64 nIndex;
            if (bIsRxMapping)
                nIndex = nId - 291504128;
            else
                nIndex = nId - 295698432;
            return (nIndex % 16 == 0);
        }

        /// <summary>
        /// Each MIN is its base plus 16. Each MAX lies 2097136 (131071 × 16) above its base, so
        /// both ends pass IsSuitableMappingId.
        /// </summary>
        public static Int64 TXMAPPINGMIN=295698448;
        public static Int64 TXMAPPINGMAX=297795568;
        public static Int64 RXMAPPINGMIN=291504144;
        public static Int64 RXMAPPINGMAX=293601264;
    }

    /// <summary>
    /// The wrapper is created on the first GetEdsFile call; later calls return that same wrapper
    /// whatever device they pass.
    /// </summary>
    [TypeGuidAttribute("{6E203B27-4097-4b95-A561-5A48AE8B45C3}")]
    public class DravevioCanEdsFileFactory : ICANEdsFactory
    {
        private CopPdoWrapper _copWrapper;

        public DravevioCanEdsFileFactory()
        {
        }

        /// <summary>
        /// Matches on an id prefix, while GetCopDevice compares the exact first token of the id.
        /// </summary>
        public bool GetMatch(IDeviceObject device)
        {
            if (device.DeviceIdentification.Id.StartsWith(LegacyPLCLogic.DRAVEVIO_VENDORID) 
                && device.DeviceIdentification.Type == CANConstants.REMOTE_DEVICE)
                return true;
            else
                return false;
        }

        public ICanEdsFile GetEdsFile(IDeviceObject device)
        {
            if (_copWrapper == null)
            {
                _copWrapper = new CopPdoWrapper(device);
                // Registering here makes this wrapper the one the shared helper uses for updates
                // and saves.
                CanEdsFileHelper.Instance.AddCopWrapper(device.MetaObject.ObjectGuid, _copWrapper);

                GeneratePreventMappingParameter(device);
            }
            return _copWrapper;
        }
        
        /// <summary>
        /// Adds parameter 32 to each child connector that has host parameters; the Contains test
        /// keeps repeated calls from adding it twice.
        /// </summary>
        private void GeneratePreventMappingParameter(IDeviceObject device)
        {
            IParameter5 parameter;
            foreach (IConnector connector in device.Connectors)
            {
                if (connector.ConnectorRole == ConnectorRole.Child 
                    && connector.HostParameterSet.Count > 0 
                    && !connector.HostParameterSet.Contains(32))
                {
                    parameter = connector.HostParameterSet.AddParameter(32, 
                        "PreventIoMappingCreation", 
                        AccessRight.None, 
                        AccessRight.None, 
                        ChannelType.None, 
                        "std:BOOL") as IParameter5;
                    // The parameter is kept out of the download and set to "1".
                    parameter.SetDownload(false);
                    parameter.Value = "1";
                }
            }
        }
    }
}
