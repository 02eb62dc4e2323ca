/*
 * Keeps the CoDeSys V2.3 project folders on disk in step with the V2.3 communication objects of
 * the main project, and prepares safety files and parameters for safe I/O devices. One lazily
 * created instance subscribes to object manager, command manager and V2.3 communication manager
 * events. When an object is loaded or added, its zipped V2.3 folder is unpacked to disk. On rename
 * the folder is moved and its files renamed, on removal or project close the folder is deleted,
 * and on V2.3 save, V2.3 close or before closing the folder is zipped back into the object's byte
 * array. Each object opened with GetObjectToModify is handed back with SetObject in a finally
 * block.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.GarnoRen;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.Safety;
using _3S.CoDeSys.Core.Commands;

#endregion

namespace PELTELOR.ElreVia.LegacyHelper
{
    /// <summary>
    /// Implements ILegacyHelper. The constructor is private, so the only instance comes from
    /// Helper, and the event handlers below are live only after Helper has been read at least once.
    /// </summary>
    public sealed class LegacyHelper : ILegacyHelper
    {
        #region Private fields
        /// <summary>
        /// Compared as a string prefix against the device identification Id in OnObjectAdded.
        /// Devices whose Id starts with it do not get the connector host parameter added there. The
        /// field is static but not readonly, so other code in the assembly can change it.
        /// </summary>
        internal static string DRAVEVIO_VENDORID = "1020";
        /// <summary>
        /// Set by OnObjectAdded just before it renames a new object that is both a communication
        /// object and a PLC logic object. While set, OnObjectRenaming skips its name checks and
        /// OnObjectRenamed skips the folder move. It is cleared only in OnObjectRenamed, on its
        /// branch for a renamed communication object.
        /// </summary>
        private bool _bRenamedByMethod;
        /// <summary>
        /// True from the point OnCommandExecuting has set the communication interface of the chosen
        /// object until the finally block of OnCommandExecuted. While true, OnCoDeSysV23Saved
        /// ignores save notifications.
        /// </summary>
        private bool _bCommandExecuting;

        /// The one and only LegacyHelper instance
        private static LegacyHelper _helper = null;

        /// <summary>
        /// Created by OnCommandExecuting and finished and cleared by OnCommandExecuted, by either
        /// catch block or by StopProgress. PerformProgress and StopProgress use it without a null
        /// check, so they may be called only while a V2.3 command is running.
        /// </summary>
        private IProgressCallback _cb;

        /// <summary>
        /// Guid of the communication object chosen by OnCommandExecuting. OnCommandExecuted reads
        /// it and resets it to Guid.Empty only when the command has no batch arguments; with batch
        /// arguments it uses the first argument instead and leaves this field as it is.
        /// </summary>
        private Guid _guidSelectedCoDeSysV23CommunicationObject;
        #endregion

        /// <summary>
        /// Subscribes the handlers to the object, project and command events, and to the V2.3
        /// events once the V2.3 communication manager exists.
        /// </summary>
        private LegacyHelper()
        {
            // Object events drive the folder handling. Loaded and added unpack or create, renaming
            // validates, renamed moves, modified and removed flag out-of-date configurations,
            // removing closes V2.3, and project closing repacks and deletes.
            IObjectManager om = SystemInstances.ObjectMgr;
            om.ObjectLoaded += OnObjectLoaded;
            om.ObjectAdded += OnObjectAdded;
            om.ObjectRenaming += OnObjectRenaming;
            om.ObjectRenamed += OnObjectRenamed;
            om.ObjectModified += OnObjectModified;
            om.ObjectRemoving += OnObjectRemoving;
            om.ObjectRemoved += OnObjectRemoved;
            om.ProjectClosing += OnProjectClosing;
            // The two command events bracket every V2.3 communication command. Together they share
            // _cb, _bCommandExecuting and _guidSelectedCoDeSysV23CommunicationObject.
            SystemInstances.Engine.CommandManager.CommandExecuting += OnCommandExecuting;
            SystemInstances.Engine.CommandManager.CommandExecuted += OnCommandExecuted;
            // The V2.3 communication manager may not exist yet when the helper is created. The
            // handler is therefore subscribed for later instance creation and also called once at
            // once, so a manager that already exists is hooked up without waiting.
            ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated += OnSystemInstanceCreated;
            OnSystemInstanceCreated(null, EventArgs.Empty);
        }

        /// <summary>
        /// Looks up the V2.3 communication manager by its interface's full name and returns quietly
        /// while it is missing. Once it is found, the handler unsubscribes itself before attaching
        /// the V2.3 saved, closed and legacy-information handlers. Because of that, those three are
        /// attached once, however many system instances are created afterwards.
        /// </summary>
        private void OnSystemInstanceCreated(object sender, EventArgs e)
        {
            ICoDeSysV23CommunicationManager commMgr = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ICoDeSysV23CommunicationManager).FullName) as ICoDeSysV23CommunicationManager;
            if (commMgr == null)
            {
                return;
            }

            ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated -= OnSystemInstanceCreated;
            commMgr.CoDeSysV23Saved += OnCoDeSysV23Saved;
            commMgr.CoDeSysV23Closed += OnCoDeSysV23Closed;
            commMgr.LegacyInformationChanged += OnLegacyInformationChanged;
        }
        
        #region Properties

        /// <summary>
        /// Lazily creates the single instance on first read. Because the constructor performs all
        /// event subscriptions, this first read is what switches the helper on.
        /// </summary>
        public static LegacyHelper Helper
        {
            get
            {
                // If there isn't already an instance of this class created...
                if (_helper == null)
                {
                    // ...create a new one.
                    _helper = new LegacyHelper();
                }

                // Return the instance.
                return _helper;
            }
        }

        #endregion
        
        #region Event handlers

        /// <summary>
        /// Occurs when a CoDeSys V2.3 project was saved.
        /// </summary>
        private void OnCoDeSysV23Saved(object sender, CoDeSysV23SavedEventArgs e)
        {
            if (_bCommandExecuting)
            {
                // no action if our own command was executed
                return;
            }

            // The object is first opened for reading. bModified records whether a repack happened,
            // so the finally block knows whether to save the primary project.
            IMetaObject oMetaObj = null;
            bool bModified = false;

            try
            {
                // The object may no longer exist. Returning with oMetaObj null makes the finally
                // block do nothing.
                oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjGuid);
                if (oMetaObj == null)
                {
                    return;
                }

                ICoDeSysV23CommunicationObject ccLegacyObj = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                // A fresh snapshot of the folder as it is now on disk. It is compared with
                // CreateConfigLegacyInfo, the snapshot taken after the last successful write in
                // OnCommandExecuted.
                LegacyInformation liNewLegacyInfo = new LegacyInformation();
                
                liNewLegacyInfo.Refresh(Path.GetDirectoryName(ccLegacyObj.ProjectInfo.V23ProjectPath));

                // Repacks only when the object reports its legacy data as out of date and the
                // folder no longer matches the last configuration snapshot. If either is false,
                // the stored zip is kept and nothing is saved.
                if (ccLegacyObj.LegacyOutOfDate && !ccLegacyObj.CreateConfigLegacyInfo.IsEqual(liNewLegacyInfo))
                {
                    // The read copy cannot be changed, so the object is reopened for modification
                    // and the interface reference is taken again from that copy.
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(e.ProjectHandle, e.ObjGuid);
                    ccLegacyObj = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                    // ZipV23ProjectDirectory replaces the stored V23Project bytes with the current
                    // folder and refreshes LegacyInfo as well.
                    ZipV23ProjectDirectory(ccLegacyObj, Path.GetDirectoryName(ccLegacyObj.ProjectInfo.V23ProjectPath));
                    bModified = true;
                }
            }
            catch (Exception exc)
            {
                ErrorLogging.ReportExcept.ReportException(exc, "Error in OnCoDeSysV23Saved", false);
            }
            finally
            {
                // Only a copy opened with GetObjectToModify has to be handed back. If the
                // exception happened before the reopen, the read copy is left alone.
                if (oMetaObj != null && oMetaObj.IsToModify)
                {
                    SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                }
                
                // The primary project is saved only after a successful repack, so the new zip
                // bytes reach the project file. When an exception follows the reopen, the object
                // is still handed back but not saved here.
                if (bModified)
                {
                    SystemInstances.Engine.Projects.PrimaryProject.Save();
                }
            }
        }

        private void OnLegacyInformationChanged(object sender, LegacyInformationChangedEventArgs e)
        {
            // RefreshLegacyInfo creates LegacyInfo when it is null and then rescans the folder
            // named by the event.
            RefreshLegacyInfo(e.LegacyObject, e.FolderPath);
        }

        /// <summary>
        /// Occurs after the object was loaded. Is called for each object in the project.
        /// </summary>
        private void OnObjectLoaded(object sender, ObjectEventArgs e)
        {
            // Load events can arrive while no primary project is set. CreateSafetyFiles and the
            // V2.3 handling both need it, so nothing is done then.
            if (SystemInstances.Engine.Projects.PrimaryProject == null)
            {
                return;
            }

            IMetaObject oMetaObj = null;
            // The stub gives the object type without loading the object. Only devices and V2.3
            // communication objects are loaded below.
            IMetaObjectStub oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);

            System.Diagnostics.Debug.Assert(oMetaObjStub != null);

            // For a safe I/O device, the safety files are written out of the project's auxiliary
            // entries to the work folder. Read access is enough, because CreateSafetyFiles writes
            // only files on disk.
            if (typeof(IDeviceObject).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid);
                IDeviceObject devo = oMetaObj.Object as IDeviceObject;

                if (ObjectHelper.IsSafeIoDevice(devo))
                {
                    CreateSafetyFiles(devo);
                }
            }
            else if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                try
                {               
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid);
                    ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                    // The process id is set to -1, the same value OnObjectAdded and
                    // OnCoDeSysV23Closed use after a V2.3 instance is gone.
                    object23.Communication.ProcessId = -1;
                    // The V2.3 project name and top-level device name are taken from the current
                    // object tree before the folder is unpacked. ExtractV23ProjectDirectory uses
                    // the V23ProjectPath that results from them.
                    object23.ProjectInfo.V23ProjectName = oMetaObj.Name;
                    object23.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(oMetaObj.ProjectHandle, oMetaObj.ObjectGuid).Name;

                    // Objects may come without either snapshot. Empty ones are created so that
                    // later Refresh and IsEqual calls, as in OnCoDeSysV23Saved, have an instance
                    // to work on.
                    if (object23.LegacyInfo == null)
                    {
                        object23.LegacyInfo = new LegacyInformation();
                    }

                    if (object23.CreateConfigLegacyInfo == null)
                    {
                        object23.CreateConfigLegacyInfo = new LegacyInformation();
                    }

                    // Unpacks the stored zip into the project folder, or creates a new V2.3
                    // project there when nothing is stored, then refreshes LegacyInfo. Any failure
                    // in this branch is reported under the same message.
                    ExtractV23ProjectDirectory(object23);
                }
                catch (Exception ex)
                {
                    ErrorLogging.ReportExcept.ReportException(ex, "Error in ExtractV23ProjectDirectory", false);
                }
            }
        }

        /// <summary>
        /// Occurs after the object was added to the project structure.
        /// </summary>
        private void OnObjectAdded(object sender, ObjectEventArgs e)
        {
            IMetaObject oMetaObj = null;
            IMetaObjectStub oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            System.Diagnostics.Debug.Assert(oMetaObjStub != null);
                    
            // For a new safe I/O device, the object is reopened for modification. Its safety files
            // are written, a connector host parameter may be added, and default F parameters are
            // set before the object is handed back in the finally block.
            if (typeof(IDeviceObject).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid);
                IDeviceObject devo = oMetaObj.Object as IDeviceObject;

                if (ObjectHelper.IsSafeIoDevice(devo))
                {
                    try
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid);
                        devo = oMetaObj.Object as IDeviceObject;

                        CreateSafetyFiles(devo);

                        // Devices whose identification Id starts with DRAVEVIO_VENDORID are left
                        // without the host parameter.
                        if (!devo.DeviceIdentification.Id.StartsWith(DRAVEVIO_VENDORID))
                        {                            
                            // Parameter 10894 is added as "Safety module" of type std:INT with
                            // value "1" to the first connector that lacks it, and the loop then
                            // stops. Connectors that already have it are passed over, so each call
                            // adds it to at most one connector.
                            foreach (IConnector connector in devo.Connectors)
                            {
                                if (!connector.HostParameterSet.Contains(10894L))
                                {
                                   connector.HostParameterSet.AddParameter(10894L,
                                        "Safety module", AccessRight.Default, AccessRight.Default, ChannelType.Default, "std:INT");

                                    IParameter param = connector.HostParameterSet.GetParameter(10894L);
                                    param.Value = "1";

                                    break;
                                }
                            }
                        }
                        
                        // IoBus safety devices get IoBus defaults. bIOPSafetyModule is true when
                        // GetFParameter returns at least 14 elements, so 14 gives true and 13
                        // gives false. Every other safe I/O device gets the PROFINET defaults.
                        if (FParameterHelper.IsIoBusSafetyDevice(devo))
                        {
                            bool g_PnFParameter = false;
                            // The FParameterHelper.GetFParameter() fills g_PnFParameter.
                            bool bIOPSafetyModule = FParameterHelper.GetFParameter(out g_PnFParameter, devo).Length >= 14;
                            FParameterHelper.SetDefaultIoBusFParameter(devo, bIOPSafetyModule);
                        }
                        else
                        {
                            FParameterHelper.SetDefaultProfiNetFParameterValues(devo);
                        }                                                   
                    }
                    catch (Exception exc)
                    {
                        ErrorLogging.ReportExcept.ReportException(exc, "Error during OnObjectAdded (safety handling) occured", false);
                    }
                    finally
                    {                         
                        if (oMetaObj != null && oMetaObj.IsToModify)
                        {
                            SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                        }
                      
                        // Focus goes back to the main frame after the safety handling, whether or
                        // not it failed.
                        SystemInstances.FrameForm.Focus();
                    }
                }
            }
            else if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                try
                {
                    // A communication object that is also a PLC logic object is renamed at once to
                    // an identifier made unique by CreateUniqueIdentifier. The flag tells both
                    // rename handlers that this rename comes from here, so they neither validate
                    // it nor move a folder.
                    if (typeof(IPlcLogicObject).IsAssignableFrom(oMetaObjStub.ObjectType))
                    {
                        _bRenamedByMethod = true;
                        SystemInstances.ObjectMgr.RenameObject(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid, CoDeSysV23CommunicationObjectsHelper.CreateUniqueIdentifier(oMetaObjStub.ProjectHandle, oMetaObjStub));
                    }

                    // Opened after the rename, so oMetaObj.Name is already the unique name written
                    // into V23ProjectName below.
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid);
                    ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                    object23.Communication.ProcessId = -1;
                    // The old path and old name are captured before the name is overwritten.
                    // V23ProjectPath read after the update gives the new location, and the old
                    // file name is needed to find the files to rename.
                    string oldProjectPath = object23.ProjectInfo.V23ProjectPath;
                    string oldProjectName = object23.ProjectInfo.V23ProjectName;
                    object23.ProjectInfo.V23ProjectName = oMetaObj.Name;                    
                    object23.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(oMetaObj.ProjectHandle, oMetaObj.ObjectGuid).Name;


                    // A non-empty previous name means the object already carries a V2.3 project.
                    // Both snapshots are reset, the stored zip is unpacked at the new location,
                    // and files named after the old project file get the new name. An empty
                    // previous name means a new object, so a folder and a new V2.3 project are
                    // created instead.
                    if (oldProjectName != string.Empty)
                    {
                        object23.LegacyInfo = new LegacyInformation();
                        object23.CreateConfigLegacyInfo = new LegacyInformation();

                        ExtractV23ProjectDirectory(object23);

                        string stFolderPath = Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath);
                        RenameFiles(stFolderPath, Path.GetFileName(oldProjectPath), object23.ProjectInfo.V23ProjectName);

                        // Rescans after the renaming, so LegacyInfo describes the file names now
                        // on disk.
                        RefreshLegacyInfo(object23, stFolderPath);
                    }
                    else
                    {
                        object23.ProjectInfo.CreateV23Directory();
                        ProjectInformation.CreateCoDeSysV23Project(object23.ProjectInfo.V23ProjectPath);
                    }
                }
                catch (Exception exc)
                {
                    ErrorLogging.ReportExcept.ReportException(exc, "Error in CreateCoDeSysV23Project", false);
                }
                finally
                {
                    if (oMetaObj != null && oMetaObj.IsToModify)
                    {
                        SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                    }

                    SystemInstances.FrameForm.Focus();
                }
            }
        }

        /// <summary>
        /// Writes the device's blob, val and val CRC auxiliary entries from the primary project
        /// into the safety work folder, each only if the entry exists. It then looks up the path of
        /// the common safety SDD file and initializes the safety parameter tool with it. Every
        /// failure is reported and swallowed. The two inner try blocks let the tool initialization
        /// run even when the SDD lookup failed, and then it gets an empty path.
        /// </summary>
        public static void CreateSafetyFiles(IDeviceObject devo)
        {
            try
            {
                // The work folder must exist before the FileStreams below can be created in it.
                if (!System.IO.Directory.Exists(SafetyFileAndDirHelper.WORKFOLDER_PATH))
                {
                    System.IO.Directory.CreateDirectory(SafetyFileAndDirHelper.WORKFOLDER_PATH);
                }

                if (SystemInstances.ObjectMgr.ExistsAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, SafetyFileAndDirHelper.GetBlobFileName(devo.MetaObject.ObjectGuid)))
                {
                    // FileMode.Create truncates any file left from earlier, so the file on disk
                    // always matches the project entry. The stream is closed right after the copy
                    // so the file is not held open.
                    FileStream fs = new System.IO.FileStream(SafetyFileAndDirHelper.GetBlobFilePath(devo.MetaObject.ObjectGuid), FileMode.Create);
                    SystemInstances.ObjectMgr.GetAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, SafetyFileAndDirHelper.GetBlobFileName(devo.MetaObject.ObjectGuid), fs);
                    fs.Close();
                }

                if (SystemInstances.ObjectMgr.ExistsAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, SafetyFileAndDirHelper.GetValFileName(devo.MetaObject.ObjectGuid)))
                {
                    FileStream fs = new System.IO.FileStream(SafetyFileAndDirHelper.GetValFilePath(devo.MetaObject.ObjectGuid), FileMode.Create);
                    SystemInstances.ObjectMgr.GetAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, SafetyFileAndDirHelper.GetValFileName(devo.MetaObject.ObjectGuid), fs);
                    fs.Close();
                }

                if (SystemInstances.ObjectMgr.ExistsAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, SafetyFileAndDirHelper.GetValCrcFileName(devo.MetaObject.ObjectGuid)))
                {
                    FileStream fs = new System.IO.FileStream(SafetyFileAndDirHelper.GetValCrcFilePath(devo.MetaObject.ObjectGuid), FileMode.Create);
                    SystemInstances.ObjectMgr.GetAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, SafetyFileAndDirHelper.GetValCrcFileName(devo.MetaObject.ObjectGuid), fs);
                    fs.Close();
                }

                // stFileRefPath stays empty unless the SDD reference resolves to a FileStream.
                IRepositoryFileReference fileref = null;
                string stFileRefPath = String.Empty;

                // Open file reference and get the path of the SafeIoSDD.xml
                // In a further step Safety Parameter Tool will be initialized with the SafeIoSDD.xml,
                // in order to ensure, that the parameter tool is shown without asking for the SDD file.

                try
                {
                    fileref = devo.DeviceInfo.AdditionalFiles[SafetyFileAndDirHelper.FILEKEY_COMMON_SAFETYSDD];

                    if (fileref != null)
                    {
                        Stream fs = fileref.OpenFileStream();

                        // Only a FileStream exposes a file system path through Name. Any other
                        // stream type leaves the path empty, and the stream is closed in either
                        // case.
                        if (fs is FileStream)
                        {
                            stFileRefPath = (fs as FileStream).Name;
                        }
                        fs.Close();
                    }
                }
                catch (Exception exc)
                {
                    ErrorLogging.ReportExcept.ReportException(exc, "Error during CreateSafetyFiles (safety handling) occured", false);
                }

                try
                {
                    // Initialize Safety Parameter Tool with SDD file path, because SafetyParamterTool does only show the GUI if
                    // InitializeSafetyView is called.
                    ISafetyParameterTool safetyParamTool = (ISafetyParameterTool)ComponentManager.Singleton.CreateInstance(Guids.GUID_SAFETYPARAMETERTOOL);
                    // The blob file path passed here is the one written above from the auxiliary
                    // entry, so the tool opens the same data the project holds.
                    safetyParamTool.InitializeSafetyView(stFileRefPath, SafetyFileAndDirHelper.GetBlobFilePath(devo.MetaObject.ObjectGuid), SafetyFileAndDirHelper.SDD_FACET_NAME, true);
                    safetyParamTool = null;
                }
                catch (Exception exc)
                {
                    ErrorLogging.ReportExcept.ReportException(exc, "Error during CreateSafetyFiles (safety handling) occured", false);
                }
            }
            catch (Exception exc)
            {
                ErrorLogging.ReportExcept.ReportException(exc, "Error during CreateSafetyFiles (safety handling) occured", false);
            }
        }

        /// <summary>
        /// Occurs before the object will be renamed.
        /// </summary>
        private void OnObjectRenaming(object sender, ObjectRenamingEventArgs e)
        {
            // Names containing '<' or '>' skip all checks below, and the rename goes ahead without
            // validation.
            if (e.NewName.Contains("<") || e.NewName.Contains(">"))
            {
                return;
            }

            IMetaObjectStub mosModified = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            System.Diagnostics.Debug.Assert(mosModified != null);                     
            // Trimming means a name of only spaces counts as empty. The checks use the trimmed
            // name, and nothing here changes the name that is actually applied.
            string stName = e.NewName.Trim();

            // Objects that are both communication objects and PLC logic objects must have a
            // non-empty name that CoDeSysV23CommunicationObjectsHelper accepts as unique in the
            // project. Renames made by OnObjectAdded are not checked.
            if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(mosModified.ObjectType) && typeof(IPlcLogicObject).IsAssignableFrom(mosModified.ObjectType))
            {
                if (!_bRenamedByMethod)
                {
                    // For example, "  " trims to "" and gets ERROR_NameIsEmpty, while a name
                    // already in use gets ERROR_NameNotUnique formatted with the trimmed name.
                    if ((string.IsNullOrEmpty(stName) || !CoDeSysV23CommunicationObjectsHelper.CheckUniqueIdentifier(mosModified.ProjectHandle, stName)))
                    {
                        string stError = string.Empty;
                
                        if (string.IsNullOrEmpty(stName))
                        {
                            stError = DRAVEVIO.LegacyHelper.Properties.Resources.ERROR_NameIsEmpty;
                        }
                        else
                        {
                            stError = string.Format(DRAVEVIO.LegacyHelper.Properties.Resources.ERROR_NameNotUnique, stName);
                        }

                        // Cancelling with an exception stops the rename and carries the message
                        // for the error.
                        e.Cancel(new Exception(stError));
                    }
                }
            }
            else if (typeof(IDeviceObject).IsAssignableFrom(mosModified.ObjectType))
            {
                // Device names are checked for uniqueness against the Guid of the top-level
                // device, so the scope of the check is that device's tree.
                IMetaObjectStub mosTopLevelDevice = ObjectHelper.GetTopLevelDevice(mosModified.ProjectHandle, mosModified.ObjectGuid);

                if ((string.IsNullOrEmpty(stName) || !ObjectHelper.CheckUniqueIdentifier(mosModified.ProjectHandle, stName, mosTopLevelDevice.ObjectGuid)))
                {
                    string stError = string.Empty;
                
                    if (string.IsNullOrEmpty(stName))
                    {
                        stError = DRAVEVIO.LegacyHelper.Properties.Resources.ERROR_NameIsEmpty;
                    }
                    else
                    {
                        stError = string.Format(DRAVEVIO.LegacyHelper.Properties.Resources.ERROR_NameNotUnique, stName);
                    }

                    e.Cancel(new Exception(stError));
                }
            }
        }

        /// <summary>
        /// Occurs after the object was renamed.
        /// </summary>
        private void OnObjectRenamed(object sender, ObjectRenamedEventArgs e)
        {
            // Both the loaded object and its stub are read. The stub gives parent and type, and
            // the object is needed for the type test on the second branch.
            IMetaObject oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);
            IMetaObjectStub oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);

            ICoDeSysV23CommunicationObject object23 = null;

            System.Diagnostics.Debug.Assert(oMetaObjStub != null && oMetaObj != null);

            // Renaming a top-level device, meaning one without a parent that implements
            // IDeviceObject3, changes TopLevelDeviceName of every communication object below it.
            // Each of their folders is moved in turn.
            if (oMetaObjStub.ParentObjectGuid == Guid.Empty && typeof(IDeviceObject3).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                // The list is taken before the loop, so reusing oMetaObjStub inside the loop does
                // not change which objects are visited.
                Guid[] CoDeSysV23CommunicationObjects = GetICoDeSysV23CommunicationObjects(oMetaObjStub);

                foreach (Guid guid in CoDeSysV23CommunicationObjects)
                {
                    oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, guid);

                    if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
                    {
                        try
                        {
                            oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(e.ProjectHandle, guid);
                            object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                            // The communication interface is set before any change and always
                            // reset in the finally block, even when the move fails.
                            object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);
                            // The path from before the name updates is the folder's current
                            // location. V23ProjectPath read after the updates is the target of the
                            // move.
                            string stOldPath = object23.ProjectInfo.V23ProjectPath;
                            object23.ProjectInfo.V23ProjectName = oMetaObj.Name;
                            object23.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(oMetaObj.ProjectHandle, oMetaObj.ObjectGuid).Name;

                            // If a folder already exists at the new path, it is deleted without
                            // the recursive flag, so this succeeds only when that folder is empty.
                            // The old folder is then moved to the new path.
                            if (Directory.Exists(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath)))
                            {
                                Directory.Delete(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));
                            }
                            // Moves the whole folder to the location derived from the updated
                            // names. RenameFiles then renames the files inside it that still carry
                            // the old project file name.
                            Directory.Move(Path.GetDirectoryName(stOldPath), Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));

                            string stFolderPath = Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath);
                            RenameFiles(stFolderPath, Path.GetFileName(stOldPath), object23.ProjectInfo.V23ProjectName);
  
                            // Clears a read-only flag on any file still at the old path. The
                            // recursive delete of a remaining old folder is then not stopped by
                            // it.
                            if (File.Exists(stOldPath) && (File.GetAttributes(stOldPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(stOldPath, FileAttributes.Normal);
                            }

                            if (Directory.Exists(Path.GetDirectoryName(stOldPath)))
                            {
                                Directory.Delete(Path.GetDirectoryName(stOldPath), true);
                            }
                        }
                        catch (Exception exc)
                        {
                            ErrorLogging.ReportExcept.ReportException(exc, "Error in OnObjectRenamed", false);
                        }
                        finally
                        {
                            if (oMetaObj != null && oMetaObj.IsToModify)
                            {
                                SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                            }                               

                            if (object23 != null)
                            {
                                object23.Communication.ResetCoDeSysV23CommunicationInterface();
                            }
                        }
                    }
                }
            }
            else if (oMetaObj.Object is ICoDeSysV23CommunicationObject)
            {
                // A rename made by OnObjectAdded already handled the folder there, so only user
                // renames move it. The else branch clears the flag that OnObjectAdded set.
                if (!_bRenamedByMethod)
                {
                    try
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(e.ProjectHandle, e.ObjectGuid);
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                        string stOldPath = object23.ProjectInfo.V23ProjectPath;
                        object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);
                        object23.ProjectInfo.V23ProjectName = oMetaObj.Name;
                        object23.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(oMetaObj.ProjectHandle, oMetaObj.ObjectGuid).Name;

                        // Same folder handling as in the top-level branch above: clear the target
                        // if it is empty, move, rename files, then remove what is left at the old
                        // location.
                        if (Directory.Exists(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath)))
                        {
                            Directory.Delete(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));
                        }
                        Directory.Move(Path.GetDirectoryName(stOldPath), Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));

                        string stFolderPath = Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath);
                        RenameFiles(stFolderPath, Path.GetFileName(stOldPath), object23.ProjectInfo.V23ProjectName);

                        if (File.Exists(stOldPath) && (File.GetAttributes(stOldPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(stOldPath, FileAttributes.Normal);
                        }

                        if (Directory.Exists(Path.GetDirectoryName(stOldPath)))
                        {
                            Directory.Delete(Path.GetDirectoryName(stOldPath), true);
                        }
                    }
                    catch (Exception exc)
                    {
                        ErrorLogging.ReportExcept.ReportException(exc, "Error in OnObjectRenamed", false);
                    }
                    finally
                    {
                        if (oMetaObj != null && oMetaObj.IsToModify)
                        {
                            SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                        }                               

                        if (object23 != null)
                        {
                            object23.Communication.ResetCoDeSysV23CommunicationInterface();
                        }
                    }
                }
                else
                {
                    _bRenamedByMethod = false;
                }
            }
        }

        /// <summary>
        /// Renames each file directly in the folder whose name without extension equals that of the
        /// old project file, keeping its extension. For example, with old "Line1.pro" and new
        /// "Line2", "Line1.pro" becomes "Line2.pro" and "Line1.bak" becomes "Line2.bak", while
        /// "Line1x.pro" and subfolders are left alone. The comparison is case-sensitive.
        /// </summary>
        private void RenameFiles(string stNewDirectoryName, string stOldProjectName, string stNewProjcetName)
        {
            // An empty argument throws ArgumentNullException with the empty value as parameter
            // name. A null argument throws from the Equals call itself.
            if (stNewDirectoryName.Equals(string.Empty))
            {
                throw new ArgumentNullException(stNewDirectoryName);
            }

            if (stOldProjectName.Equals(string.Empty))
            {
                throw new ArgumentNullException(stOldProjectName);
            }

            if (stNewProjcetName.Equals(string.Empty))
            {
                throw new ArgumentNullException(stNewProjcetName);
            }

            string[] stFilePaths = Directory.GetFiles(stNewDirectoryName);
            string stOldProject = System.IO.Path.GetFileNameWithoutExtension(stOldProjectName);

            foreach (string stFilePath in stFilePaths)
            {               
                string stFileName = System.IO.Path.GetFileNameWithoutExtension(stFilePath);

                if (stOldProject.Equals(stFileName))
                {
                    string stExtension = System.IO.Path.GetExtension(stFilePath);                    
                    string stNewFileName = System.IO.Path.Combine(stNewDirectoryName, System.IO.Path.GetFileNameWithoutExtension(stNewProjcetName) + stExtension);
                    FileInfo file = new FileInfo(stFilePath);
                    // MoveTo throws if a file with the new name already exists. Files processed
                    // before that point stay renamed.
                    file.MoveTo(stNewFileName);
                }
            }
        }

        private void OnObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            IMetaObjectStub mosModified = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            IMetaObject oMetaObj = null;

            // Changes to communication objects themselves are ignored here; only device changes
            // lead to the marking below.
            if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(mosModified.ObjectType))
            {
                return;
            }

            // A changed device marks every communication object under the same top-level device as
            // having an out-of-date configuration, so the not-up-to-date dialog will be shown.
            if (typeof(IDeviceObject).IsAssignableFrom(mosModified.ObjectType))
            {
                oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(mosModified.ProjectHandle, mosModified.ObjectGuid);
                IDeviceObject devo = oMetaObj.Object as IDeviceObject;

                IMetaObjectStub mosTopLevelDevice = ObjectHelper.GetTopLevelDevice(oMetaObj.ProjectHandle, oMetaObj.ObjectGuid);
                
                Guid[] CoDeSysV23CommunicationObjects = GetICoDeSysV23CommunicationObjects(mosTopLevelDevice);

                foreach (Guid guid in CoDeSysV23CommunicationObjects)
                {
                    // The variable is reused for each communication object's stub. The list was
                    // built before the loop and the project handle is the same, so this does not
                    // affect the iteration.
                    mosTopLevelDevice = SystemInstances.ObjectMgr.GetMetaObjectStub(mosTopLevelDevice.ProjectHandle, guid);

                    if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(mosTopLevelDevice.ObjectType))
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(mosTopLevelDevice.ProjectHandle, guid);
                        ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                        // Skipped when the communication object is a safety one and the changed
                        // device is not a safe I/O device, or when the object has this message
                        // turned off. For example, a safety object and an ordinary device give a
                        // skip, while a non-safety object with the message on is marked for any
                        // device.
                        if ((object23.Safety && !ObjectHelper.IsSafeIoDevice(devo)) || !object23.ShowMessageConfigNotUpToDate)
                        {
                            continue;
                        }

                        try
                        {
                            // This overload reopens the already loaded read copy for modification.
                            oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObj);
                            object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                            object23.ProjectInfo.ConfigUpToDate = false;
                            object23.ProjectInfo.ShowNotUpToDateDialog = true;
                        }
                        catch (Exception exc)
                        {
                            ErrorLogging.ReportExcept.ReportException(exc, "Error during OnObjectModified (safety handling) occured", false);
                        }
                        finally
                        {
                            if (oMetaObj != null && oMetaObj.IsToModify)
                            {
                                SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                            }                                                     
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs before the object will be removed.
        /// </summary>
        private void OnObjectRemoving(object sender, ObjectCancelEventArgs e)
        {
            IMetaObject oMetaObj = null;
            IMetaObjectStub oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            System.Diagnostics.Debug.Assert(oMetaObjStub != null);

            // Before a communication object is removed, a V2.3 instance that has its project open
            // is saved and closed. OnObjectRemoved deletes the folder afterwards.
            if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid);
                System.Diagnostics.Debug.Assert(oMetaObj != null);

                ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                try
                {
                    object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);
                    if (object23.Communication.IsCoDeSysV23RunningWithProject(object23.ProjectInfo.V23ProjectPath))
                    {
                        object23.Communication.SaveProject();
                        object23.Communication.CloseCoDeSysV23();
                    }
                }
                catch (Exception exc)
                {
                    ErrorLogging.ReportExcept.ReportException(exc, "Error in OnObjectRemoving", false);
                }
                finally
                {                    
                    // The interface is reset before the object is handed back, whether or not
                    // saving or closing failed.
                    object23.Communication.ResetCoDeSysV23CommunicationInterface();

                    if (oMetaObj != null && oMetaObj.IsToModify)
                    {
                        SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs after the object was removed from the project structure.
        /// </summary>
        private void OnObjectRemoved(object sender, ObjectRemovedEventArgs e)
        {
            // The object is already out of the project, so the event's own copy is used rather
            // than a lookup.
            IMetaObject oMetaObj = e.MetaObject;
            IMetaObjectStub oMetaObjStub = null;

            System.Diagnostics.Debug.Assert(oMetaObj != null);

            if (oMetaObj.Object is IDeviceObject)
            {
                IDeviceObject devo = oMetaObj.Object as IDeviceObject;

                // A removed top-level device has no tree left to look up, so nothing is marked.
                if (oMetaObj.ParentObjectGuid == Guid.Empty)
                {
                    return;
                }

                // The removed device itself is gone, so the top-level device is found from its
                // former parent.
                oMetaObjStub = ObjectHelper.GetTopLevelDevice(oMetaObj.ProjectHandle, oMetaObj.ParentObjectGuid);
                Guid[] CoDeSysV23CommunicationObjects = GetICoDeSysV23CommunicationObjects(oMetaObjStub);

                foreach (Guid guid in CoDeSysV23CommunicationObjects)
                {
                    oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(oMetaObjStub.ProjectHandle, guid);

                    if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(oMetaObjStub.ProjectHandle, guid);
                        ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                        // Same filter as in OnObjectModified: safety objects ignore non-safe
                        // devices, and objects with the message turned off are skipped.
                        if ((object23.Safety && !ObjectHelper.IsSafeIoDevice(devo)) || !object23.ShowMessageConfigNotUpToDate)
                        {
                            continue;
                        }

                        try
                        {
                            oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObj);
                            object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                            object23.ProjectInfo.ConfigUpToDate = false;
                            object23.ProjectInfo.ShowNotUpToDateDialog = true;
                        }
                        catch (Exception exc)
                        {
                            ErrorLogging.ReportExcept.ReportException(exc, "Error during OnObjectRemoved occured", false);
                        }
                        finally
                        {
                            if (oMetaObj != null && oMetaObj.IsToModify)
                            {
                                SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                            }                                                     
                        }
                    }
                }
            }
            else if (oMetaObj.Object is ICoDeSysV23CommunicationObject)
            {
                // A removed communication object has its V2.3 folder deleted from disk. A
                // read-only project file is made writable first so the recursive delete can remove
                // it.
                ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                try
                {
                    if (Directory.Exists(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath)))
                    {
                        if (File.Exists(object23.ProjectInfo.V23ProjectPath) && (File.GetAttributes(object23.ProjectInfo.V23ProjectPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(object23.ProjectInfo.V23ProjectPath, FileAttributes.Normal);
                        }

                        if (Directory.Exists(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath)))
                        {
                            Directory.Delete(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath), true);
                        }
                    }
                }
                catch (Exception exc)
                {
                    ErrorLogging.ReportExcept.ReportException(exc, "Error during OnObjectRemoved occured", false);
                }
            }
        }

        /// <summary>
        /// Perform the progress of the <see cref="IProgressCallback">progress callback</see> by one. 
        /// </summary>
        public void PerformProgress()
        {
            // Advances the current task by one step with an empty text.
            _cb.TaskProgress("", 1);
        }

        /// <summary>
        /// Ends the progress of the <see cref="IProgressCallback">progress callback</see>
        /// </summary>
        public void StopProgress()
        {
            // Finishes the lengthy operation and drops the callback. A second call without a new
            // command in between dereferences null.
            _cb.Finish();
            _cb = null;
        }

        /// <summary>
        /// Occurs before the command will be executed.
        /// </summary>
        private void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {      
            // Only V2.3 communication commands are bracketed with progress, interface setup and
            // the executing flag.
            if (typeof(ICoDeSysV23CommunicationCommand).IsAssignableFrom(e.Command.GetType()))
            {
                IMetaObject oMetaObj = null;
                ICoDeSysV23CommunicationObject object23 = null;
                (e.Command as ICoDeSysV23CommunicationCommand).Succeeded = false;
                
                // The operation cannot be aborted, so it runs until OnCommandExecuted finishes it
                // or a catch block does.
                _cb = SystemInstances.Engine.StartLengthyOperation();
                _cb.Abortable = false;
                int ProgressSteps = 0;
                // The total step count is the command's steps plus those of a customized command
                // of the same kind. For example, 3 plus 2 gives 5 steps for this task.
                ProgressSteps += (e.Command as ICoDeSysV23CommunicationCommand).ProgressSteps;

                if ((e.CustomizedCommand != null) && typeof(ICoDeSysV23CommunicationCommand).IsAssignableFrom(e.CustomizedCommand.GetType()))
                {
                    ProgressSteps += (e.CustomizedCommand as ICoDeSysV23CommunicationCommand).ProgressSteps;
                }
                
                _cb.NextTask(e.Command.Name, ProgressSteps, "");
                
                // A first batch argument is a Guid string without braces; the braces are added
                // before parsing. An argument that is not a Guid throws here, outside the try
                // block.
                if (e.BatchArguments.Length > 0)
                {
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, new Guid("{" + e.BatchArguments[0] + "}"));
                }
                else
                {
                    // Without batch arguments, the first selected node whose object is a
                    // communication object is used. If none matches, oMetaObj ends up as the last
                    // node's object, or null when nothing is selected, and the check below rejects
                    // it.
                    ISVNode[] nodes = SystemInstances.Engine.Projects.PrimaryProject.SelectedSVNodes;

                    foreach (ISVNode node in nodes)
                    {
                        oMetaObj = node.GetObjectToRead();

                        if (oMetaObj.Object is ICoDeSysV23CommunicationObject)
                        {
                            break;
                        }
                    }

                }

                if (oMetaObj != null && oMetaObj.Object is ICoDeSysV23CommunicationObject)
                {
                    // Remembered so OnCommandExecuted can find the same object without batch
                    // arguments, even if the selection changes while the command runs.
                    _guidSelectedCoDeSysV23CommunicationObject = oMetaObj.ObjectGuid;
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObj);

                    try
                    {
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                        object23.ProjectInfo.V23ProjectName = oMetaObj.Name;
                
                        // The interface stays set for the command and is reset in
                        // OnCommandExecuted. The executing flag is raised only after it was set
                        // without error.
                        object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);
                        _bCommandExecuting = true;
                    }
                    catch (Exception exc)
                    {
                        // On failure the progress is finished at once and the executing flag stays
                        // false.
                        ErrorLogging.ReportExcept.ReportException(exc, "Error in OnCommandExecuting", false);

                        if (_cb != null)
                        {
                            _cb.Finish();
                            _cb = null;
                        }
                    }
                    finally
                    {                    
                        if (oMetaObj != null && oMetaObj.IsToModify)
                        {
                            SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs after the command was successfully executed.
        /// </summary>
        private void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {            
            if (typeof(ICoDeSysV23CommunicationCommand).IsAssignableFrom(e.Command.GetType()))
            {
                IMetaObject oMetaObj = null;
                ICoDeSysV23CommunicationObject object23 = null;

                // A command counts as succeeded only when it finished without an exception.
                if (e.Exception == null)
                {
                    (e.Command as ICoDeSysV23CommunicationCommand).Succeeded = true;
                }

                if (e.BatchArguments.Length > 0)
                {
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, new Guid("{" + e.BatchArguments[0] + "}"));
                }
                else
                {
                    // The Guid is cleared after use, so a later command run without a fitting
                    // selection does not pick up this object.
                    if (_guidSelectedCoDeSysV23CommunicationObject != Guid.Empty)
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, _guidSelectedCoDeSysV23CommunicationObject);
                    }

                    _guidSelectedCoDeSysV23CommunicationObject = Guid.Empty;
                }

                if (oMetaObj != null && oMetaObj.Object is ICoDeSysV23CommunicationObject)
                {                    
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(oMetaObj);

                    try
                    {
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                        object23.ProjectInfo.V23ProjectName = oMetaObj.Name;

                        // After a successful command, a successful WriteProject refreshes
                        // CreateConfigLegacyInfo from the folder. That snapshot is the baseline
                        // OnCoDeSysV23Saved and OnCoDeSysV23Closed compare against.
                        if ((e.Command as ICoDeSysV23CommunicationCommand).Succeeded)
                        {
                            if (object23.Communication.WriteProject())
                            {
                                if (object23.CreateConfigLegacyInfo == null)
                                {
                                    object23.CreateConfigLegacyInfo = new LegacyInformation();
                                }

                                object23.CreateConfigLegacyInfo.Refresh(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));
                            }
                        }

                        // The final progress step, taken whether or not the command succeeded.
                        if (_cb != null)
                        {
                            _cb.TaskProgress("", 1);
                        }

                        // Added V2.3 libraries are installed before the interface set in
                        // OnCommandExecuting is reset.
                        object23.Communication.InstallAddedV23Libraries();
                        object23.Communication.ResetCoDeSysV23CommunicationInterface();
                    }
                    catch (Exception exc)
                    {
                        ErrorLogging.ReportExcept.ReportException(exc, "Error in OnCommandExecuted", false);

                        if (_cb != null)
                        {
                            _cb.Finish();
                            _cb = null;
                        }
                    }
                    finally
                    {
                        // Cleared in the finally block, so a failed write still lets
                        // OnCoDeSysV23Saved react to later saves.
                        _bCommandExecuting = false;
                        if (oMetaObj != null && oMetaObj.IsToModify)
                        {
                            SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                        }                        
                    }
                }

                // Finishes the progress on every path that did not already do so, including the
                // case where no communication object was found.
                if (_cb != null)
                {
                    _cb.Finish();
                    _cb = null;
                }
            }
        }

        /// <summary>
        /// Occurs after a CoDeSys V2.3 instance was closed.
        /// </summary>        
        private void OnCoDeSysV23Closed(object sender, CoDeSysV23ClosedEventArgs e)
        {
            // The closed event carries only the object Guid, so the object is looked up in the
            // primary project.
            int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            IMetaObject oMetaObj = null;
            bool bModified = false;

            IMetaObjectStub oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, e.ObjGuid);

            if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
            {
                try
                {
                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, e.ObjGuid);
                    ICoDeSysV23CommunicationObject object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                    // An out-of-date object is repacked from its folder. The project is marked for
                    // saving only if a fresh snapshot differs from CreateConfigLegacyInfo, the
                    // state at the last configuration write.
                    if (object23.LegacyOutOfDate)
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, e.ObjGuid);
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                        ZipV23ProjectDirectory(object23, Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));

                        LegacyInformation liLegacyInfo = new LegacyInformation();
                        liLegacyInfo.Refresh(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));

                        if (!object23.CreateConfigLegacyInfo.IsEqual(liLegacyInfo))
                        {
                            bModified = true;
                        }
                    }

                    // Reset on every path through the try block, whether or not a repack took
                    // place.
                    object23.Communication.ProcessId = -1;
                }
                catch (Exception exc)
                {
                    ErrorLogging.ReportExcept.ReportException(exc, "Error in OnCoDeSysV23Closed", false);
                }
                finally
                {
                    if (oMetaObj != null && oMetaObj.IsToModify)
                    {
                        SystemInstances.ObjectMgr.SetObject(oMetaObj, true);

                        // The primary project is saved only when the object was opened for
                        // modification and its folder differed from the last configuration
                        // snapshot.
                        if (bModified)
                        {
                            SystemInstances.Engine.Projects.PrimaryProject.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks which running, dirty legacy projects should be saved, saves the chosen ones, and
        /// then repacks every legacy folder into its object. Returns false when the user cancels
        /// the dialog, in which case nothing is repacked, or when a folder could not be repacked.
        /// </summary>
        public static bool SaveV23Projects()
        {
            int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] oGuids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle);
            List<Guid> oGuidList = new List<Guid>();
            IMetaObject oMetaObj = null;
            ICoDeSysV23CommunicationObject object23 = null;
            IMetaObjectStub oMetaObjStub = null;

            // First pass: collects the communication objects whose V2.3 instance is running with
            // their project and has unsaved changes. An object whose check throws is left off the
            // list.
            foreach (Guid guid in oGuids)
            {
                oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);

                if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
                {
                    try
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guid);
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                        object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);

                        if (object23.Communication.IsCoDeSysV23RunningWithProject(object23.ProjectInfo.V23ProjectPath) && object23.Communication.IsCoDeSysV23ProjectDirty(object23.ProjectInfo.V23ProjectPath))
                        {
                            oGuidList.Add(oMetaObj.ObjectGuid);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (object23 != null)
                        {
                            object23.Communication.ResetCoDeSysV23CommunicationInterface();
                        }
                    }
                }
            }
            
            // The dialog appears only when at least one dirty project is running. With none, the
            // method goes straight to repacking.
            if (oGuidList.Count > 0)
            {
                Guid[] projectGuids = new Guid[oGuidList.Count];
                oGuidList.CopyTo(projectGuids);
                SaveV23ProjectsDialog dlg = new SaveV23ProjectsDialog();
                dlg.Initialize(nProjectHandle, projectGuids);

                if (dlg.ShowDialog(SystemInstances.Engine.Frame.Form) == DialogResult.OK)
                {
                    Guid[] saveGuids = (dlg as SaveV23ProjectsDialog).V23ProjectsToSave;

                    for (int i = 0; i < saveGuids.Length; ++i)
                    {
                        try
                        {                   
                            oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, saveGuids[i]);
                            object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                            object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);
                            // A write-protected project file produces an error message and is
                            // skipped; the other chosen projects are still saved. Any other
                            // failure while saving is swallowed.
                            if ((File.GetAttributes(object23.ProjectInfo.V23ProjectPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                // The two resource texts are joined with a space before
                                // formatting, so the path fills a placeholder in either text.
                                SystemInstances.Engine.MessageService.Error(string.Format(DRAVEVIO.LegacyHelper.Properties.Resources.ERROR_SAVEV23 + " " + DRAVEVIO.LegacyHelper.Properties.Resources.ERROR_WriteProtected, object23.ProjectInfo.V23ProjectPath));
                                continue;
                            }
                
                            object23.Communication.SaveProject();
                        }
                        catch
                        {
                        }
                        finally
                        {                    
                            if (object23 != null)
                            {
                                object23.Communication.ResetCoDeSysV23CommunicationInterface();
                            }
                        }
                    }
                }
                else
                {
                    // Cancelling returns before any folder is zipped, and the caller then stops
                    // its close handling.
                    return false;
                }
            }

            // A half-second pause comes between the saves above and the zipping below.
            System.Threading.Thread.Sleep(500);
            bool bRepacked = true;

            // Second pass: every communication object's folder is zipped, not only those just
            // saved. A failure is reported and makes the result false, but the remaining objects
            // are still repacked.
            foreach (Guid guid in oGuids)
            {
                oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);

                if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
                {
                    try
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, guid);
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                        ZipV23ProjectDirectory(object23, Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));
                    }
                    catch (Exception exc)
                    {
                        ErrorLogging.ReportExcept.ReportException(exc, "Error in SaveV23Projects", false);
                        bRepacked = false;
                    }
                    finally
                    {
                        if (oMetaObj != null && oMetaObj.IsToModify)
                        {
                            SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                        }                        
                    }
                }
            }
        
            return bRepacked;
        }
        
        /// <summary>
        /// Zips the whole folder into memory and stores the bytes as the object's V23Project.
        /// LegacyInfo is then refreshed, so it describes the folder that was just packed. The
        /// caller must hold the object open for modification.
        /// </summary>
        public static void ZipV23ProjectDirectory(ICoDeSysV23CommunicationObject plcLogic, string stFolderPath)
        {
            MemoryStream folderZip = new MemoryStream();
            ZipUtil.ZipDir(stFolderPath, folderZip);
            plcLogic.V23Project = folderZip.ToArray();
            RefreshLegacyInfo(plcLogic, stFolderPath);
        }

        /// <summary>
        /// Makes sure the folder for V23ProjectPath exists. Non-empty stored bytes are unzipped
        /// into it, and empty bytes lead to a new V2.3 project being created at that path. Either
        /// way, LegacyInfo is refreshed from the folder afterwards.
        /// </summary>
        public static void ExtractV23ProjectDirectory(ICoDeSysV23CommunicationObject plcLogic)
        {
            string stDirectoryPath = Path.GetDirectoryName(plcLogic.ProjectInfo.V23ProjectPath);

            if (!Directory.Exists(stDirectoryPath))
            {
                Directory.CreateDirectory(stDirectoryPath);
            }

            if (plcLogic.V23Project.Length > 0)
            {
                Stream source = new MemoryStream(plcLogic.V23Project);
                ZipUtil.UnzipDir(stDirectoryPath, source);  
            }
            else
            {
                ProjectInformation.CreateCoDeSysV23Project(plcLogic.ProjectInfo.V23ProjectPath);
            }
            RefreshLegacyInfo(plcLogic, Path.GetDirectoryName(plcLogic.ProjectInfo.V23ProjectPath));
        }

        /// <summary>
        /// Creates LegacyInfo when it is null, then lets it rescan the given folder. Callers pass
        /// the directory of V23ProjectPath or a folder path from an event.
        /// </summary>
        public static void RefreshLegacyInfo(ICoDeSysV23CommunicationObject legacyObject, string stFolderPath)
        {
            if (legacyObject.LegacyInfo == null)
            {
                legacyObject.LegacyInfo = new LegacyInformation();
            }

            legacyObject.LegacyInfo.Refresh(stFolderPath);
        }

        /// <summary>
        /// Occurs before the project will be closed.
        /// </summary>      
        private void OnProjectClosing(object sender, ProjectClosingEventArgs e)
        {         
            // All objects are listed before any V2.3 instance is closed, and this list drives the
            // loop below.
            int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            Guid[] oGuids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle);

            // save CoDeSys V2.3 projects first, before they are forced to close
            bool projectHasSaveCount = SystemInstances.Engine.Projects.PrimaryProject.Dirty;
            // SaveV23Projects runs only when the main project is not dirty at close. The same flag
            // decides whether the project is saved at the end. When it fails (its dialog cancelled
            // or a folder not repacked), the legacy projects stay open and their folders on disk.
            if (!projectHasSaveCount)
            {
                if (!SaveV23Projects())
                    return;
            }

            IMetaObjectStub oMetaObjStub = null;
            IMetaObject oMetaObj = null;

            // For each communication object, a V2.3 instance running with its project is saved
            // when the file is writable and dirty. LegacyInfo is then refreshed, and the instance
            // is brought to the front and closed. A read-only project file is then made writable
            // and the folder deleted. When the main project was dirty, the folders are deleted
            // without the repack done by SaveV23Projects.
            foreach (Guid guid in oGuids)
            {
                oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);

                if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType))
                {
                    ICoDeSysV23CommunicationObject object23 = null;

                    try
                    {
                        oMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guid);
                        object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;

                        if (object23.Communication.IsCoDeSysV23RunningWithProject(object23.ProjectInfo.V23ProjectPath))
                        {
                            object23.Communication.SetCoDeSysV23CommunicationInterface(object23.ProjectInfo.V23ProjectPath);
                            // A write-protected project file is not saved, but its instance is
                            // still closed below.
                            if ((File.GetAttributes(object23.ProjectInfo.V23ProjectPath) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                            {
                                if (object23.Communication.IsCoDeSysV23ProjectDirty(object23.ProjectInfo.V23ProjectPath))
                                {
                                    object23.Communication.SaveProject();                               

                                    // Opened for modification only after a save, so only saved
                                    // objects are handed back with SetObject in the finally block.
                                    oMetaObj = SystemInstances.ObjectMgr.GetObjectToModify(nProjectHandle, guid);
                                    object23 = oMetaObj.Object as ICoDeSysV23CommunicationObject;
                                    RefreshLegacyInfo(object23, Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath));
                                }                                
                            }
                            object23.Communication.BringCoDeSysV23ToFront();
                            object23.Communication.CloseCoDeSysV23();
                        }

                        // Clears read-only on the project file so the recursive delete of its
                        // folder can remove it.
                        if ((File.Exists(object23.ProjectInfo.V23ProjectPath)) && ((File.GetAttributes(object23.ProjectInfo.V23ProjectPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
                        {
                            File.SetAttributes(object23.ProjectInfo.V23ProjectPath, FileAttributes.Normal);
                        }

                        // delete Legacy project
                        if (Directory.Exists(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath)))
                        {
                            Directory.Delete(Path.GetDirectoryName(object23.ProjectInfo.V23ProjectPath), true);
                        }
                    }
                    catch (Exception exc)
                    {
                        ErrorLogging.ReportExcept.ReportException(exc, "Error in OnProjectClosing", false);
                    }
                    finally
                    {
                        if (oMetaObj != null && oMetaObj.IsToModify)
                        {
                            SystemInstances.ObjectMgr.SetObject(oMetaObj, true);
                        }                        

                        if (object23 != null)
                        {
                            object23.Communication.ResetCoDeSysV23CommunicationInterface();
                        }
                    }
                }
            }

            // save project (if it has been modified now)
            if (!projectHasSaveCount && SystemInstances.Engine.Projects.PrimaryProject.Dirty)
            {
                SystemInstances.Engine.Projects.PrimaryProject.Save();
            }
        }

        #endregion

        /// <summary>
        /// Scans every object in the project and returns, in the order GetAllObjects gives them,
        /// the Guids of the communication objects whose top-level device has the same Guid as the
        /// given stub. GetTopLevelDevice is called once for each communication object found. The
        /// result is an empty array when none match.
        /// </summary>
        public static Guid[] GetICoDeSysV23CommunicationObjects(IMetaObjectStub mosTopLevelDevice)
        {
            IMetaObjectStub oMetaObjStub = null;
            int nProjectHandle = mosTopLevelDevice.ProjectHandle;

            List<Guid> oObject23List = new List<Guid>();
            Guid[] oGuids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle);
            foreach (Guid guid in oGuids)
            {
                oMetaObjStub = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (typeof(ICoDeSysV23CommunicationObject).IsAssignableFrom(oMetaObjStub.ObjectType) && ObjectHelper.GetTopLevelDevice(oMetaObjStub.ProjectHandle, oMetaObjStub.ObjectGuid).ObjectGuid == mosTopLevelDevice.ObjectGuid) 
                {
                    oObject23List.Add(guid);
                }
            }

            Guid[] Object23Array = new Guid[oObject23List.Count];
            oObject23List.CopyTo(Object23Array);
            return Object23Array;
        }
    }
}
