/*
 * Regenerates the CoDeSys V2.3 configuration of a LegacyPLCLogic object, both from the context
 * menu and as the command ExternalOpenCoDeSysEditorFactory runs by guid. ExecuteBatch takes the
 * object from a guid argument or from the selection and backs up the V2.3 project file into a
 * per-object temp folder. It then builds a Configuration, exports mapped variables and libraries
 * through the object's Communication, writes the configuration file, saves the V2.3 project and
 * marks the configuration up to date. On an exception it copies the backup back over the project
 * file. Whenever a target object was found, it writes the modified meta-object back and removes
 * the temp folder. Enabled and IsVisible decide from the current selection whether the command is
 * offered.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Commands;
using System.Drawing;
using DRAVEVIO.LegacyPLCNode.Properties;
using PELTELOR.ElreVia.GarnoRen;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core;
using System.Collections;
using System.IO;

namespace DRAVEVIO.LegacyPLCNode
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}")] // The guid is used in ExternalOpenCoDeSysEditorFactory.cs
    class LegacyPlcCommandos : IStandardCommand, ICoDeSysV23CommunicationCommand
    {
        static private readonly string[] BATCH_COMMAND = null;
        #region implemented abstract members of StandardCommandBase

        public bool Succeeded
        {
            get
            {
                return m_bSucceeded;
            }
            set
            {
                m_bSucceeded = value;
            }
        }
        /// <summary>
        /// The four steps match the PerformProgress calls in ExecuteBatch. The third step is
        /// reached only when the configuration has connectors, so with none only three are
        /// performed.
        /// </summary>
        public int ProgressSteps
        {
            get
            {
                return 4; // In ExecuteBatch will be...1.IoConfigCreated/MapStructCreated ;2.SendVariablesToV23 ;3.WriteConfigurationToFile;4.SaveProject
            }
        }

        /// <summary>
        /// An empty argument array makes ExecuteBatch take its target from the current selection.
        /// </summary>
        public string[] CreateBatchArguments() { return new string[0]; }
        public void AddedToUI() {}
        public string[] BatchCommand
        {
            get
            {
                return BATCH_COMMAND;
            }
        }

        #endregion implemented abstract members of StandardCommandBase
        #region ICommand Members

        /// <summary>
        /// Read from the TypeGuid attribute of DRAVEVIOCommandCategory, which places this command
        /// in that category.
        /// </summary>
        public Guid Category
        {
            get
            {
                return DRAVEVIOCommandCategory.TypeGuid;
            }
        }

        public string Description
        {
            get {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns false without a project or a selection. Each selected LegacyPLCLogic node
        /// overwrites isOnline, so the last such node whose check did not throw decides, and a
        /// throwing check leaves the previous value. IsPlcNodeSelected then additionally requires
        /// at least one LegacyPLCLogic node.
        /// </summary>
        public bool Enabled
        {
            get
            {
                bool isOnline = false;
                if (SystemInstances.Engine.Projects.PrimaryProject == null) return false;

                ISVNode[] selectedNodes = SystemInstances.Engine.Projects.PrimaryProject.SelectedSVNodes;
                if (selectedNodes.Length == 0) return false;

                foreach (ISVNode node in selectedNodes)
                {
                    IMetaObject mo = node.GetObjectToRead();

                    if (mo.Object is LegacyPLCLogic)
                    {
                        try
                        {
                            LegacyPLCLogic o = mo.Object as LegacyPLCLogic;
                            isOnline = o.Communication.IsCoDeSysV23ProjectOnline(o.ProjectInfo.V23ProjectPath);
                        }
                        catch (Exception e)
                        {}
                    }
                }
                return IsPlcNodeSelected() && !isOnline;
            }
        }

        /// <summary>
        /// Returns true at the first selected node whose object is a LegacyPLCLogic.
        /// </summary>
        private bool IsPlcNodeSelected()
        {
            if (SystemInstances.Engine.Projects.PrimaryProject == null) return false;

            ISVNode[] selectedNodes = SystemInstances.Engine.Projects.PrimaryProject.SelectedSVNodes;
            if (selectedNodes.Length == 0) return false;

            foreach (ISVNode node in selectedNodes)
            {
                IMetaObject mo = node.GetObjectToRead();

                if (mo.Object is LegacyPLCLogic)
                {
                   return true;
                }
           }

           return false;
        }

        public void ExecuteBatch(string[] arguments)
        {
            IMetaObject mo = null;
            LegacyPLCLogic plc = null;
            
            // arguments[0] is a guid without braces, as Guid.ToString() produces it; braces are
            // added to build the string that is parsed.
            if (arguments.Length>0)
                mo = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, new Guid("{"+arguments[0]+"}"));
            else
            {
                //in case of the command is started from menu
                ISVNode[] selNodes = SystemInstances.Engine.Projects.PrimaryProject.SelectedSVNodes;
                
                // Stops at the first LegacyPLCLogic whose Safety is false. If there is none, mo
                // keeps the object of the last selected node, and the check below runs the command
                // only if that object is a LegacyPLCLogic, whatever its Safety value.
                foreach (ISVNode node in selNodes)
                {
                    mo = node.GetObjectToRead();

                    if (mo.Object is LegacyPLCLogic)
                    {
                        plc =(mo.Object as LegacyPLCLogic);
                        if(!plc.Safety)
                        {
                            break;
                        }
                    }
                }
            }

            if (mo != null && (mo.Object is LegacyPLCLogic))
            {
                // Open editors are saved before the configuration is built from the project
                // objects.
                SystemInstances.Engine.EditorManager.SaveAllEditors(true);

                // Per-object backup folder made of the temp path, then CoDeSys, then the object
                // guid in its default hyphenated form, so runs for different objects keep separate
                // backups.
                string c_strTempFolder = Path.Combine(Path.Combine(Path.GetTempPath(),"CoDeSys"), System.Convert.ToString(mo.ObjectGuid));

                plc = (mo.Object as LegacyPLCLogic);
                String strFileToRestore = string.Empty;
                List<string> dependentPlcs = new List<string>();

                // check if object can be restored
                try
                {
                    // A modifiable copy is needed so that the ProjectInfo changes below survive
                    // through SetObject in the finally block.
                    mo = SystemInstances.ObjectMgr.GetObjectToModify(mo);
                    plc = (mo.Object as LegacyPLCLogic);

                    plc.ProjectInfo.V23ProjectName = mo.Name;
                    plc.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(mo.ProjectHandle, mo.ObjectGuid).Name;
                    plc.Helper.PerformProgress();

                    // Create the project directory if it doesn't exist
                    if (!Directory.Exists(Path.GetDirectoryName(plc.ProjectInfo.V23ProjectPath)))
                        plc.ProjectInfo.CreateV23Directory();
                    // Check files permissions when directory and file already exists
                    else if (File.Exists(plc.ProjectInfo.V23ProjectPath))
                        if ((File.GetAttributes(plc.ProjectInfo.V23ProjectPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            // A read-only project file aborts the run before any backup is made;
                            // the finally block still writes back the object and deletes the temp
                            // folder.
                            SystemInstances.Engine.MessageService.Error(string.Format(Resources.ERROR_CREATING_CONFIG + " " +Resources.ERROR_WriteProtected, plc.ProjectInfo.V23ProjectPath));
                            return;
                        }

                    if (!Directory.Exists(c_strTempFolder))
                        Directory.CreateDirectory(c_strTempFolder);

                    // The project file is backed up as the V2.3 project name plus .tmp,
                    // overwriting an older backup; this copy is what the catch block restores.
                    if (File.Exists(plc.ProjectInfo.V23ProjectPath))
                        File.Copy(plc.ProjectInfo.V23ProjectPath, Path.Combine(c_strTempFolder, plc.ProjectInfo.V23ProjectName) + ".tmp", true);

                    Configuration configuration = plc.CreateConfiguration();
                    plc.Helper.PerformProgress();

                    ArrayList mappedParameters = configuration.AllMappedParameters;

                    string proFilePath = plc.ProjectInfo.V23ProjectPath;

                    // Variable export, library loading and the target setting happen only when the
                    // configuration has connectors.
                    if (configuration.ConnectorCount > 0)
                    {
                        // Delete objects named with *_Module_Mapping and *_Mapping_Structure in old project.
                        // This is necessary if we are updating an existing project otherwise in such a project there will be mapped variables
                        // which are declared but not used in the current configuration
                        plc.Communication.DeleteObjectsPostfix(CoDeSysObjectType.GVL_OBJECT, "_Module_Mapping");
                        plc.Communication.DeleteObjectsPostfix(CoDeSysObjectType.DUT_OBJECT, "_Mapping_Structure");

                        // Write variables to V2.3
                        VariableListManager manager = new VariableListManager(plc.Communication);
                        foreach (IoConfigConnector c in configuration.Connectors)
                        {
                            if (c.ConnectorModuleType != 4096)  // do not export local bus since it is already declared in IL
                                if (c.MappedParameter.Count > 0)
                                    manager.SendVariablesToV23(c.MappedParameter);

                            // Libraries are added for every connector, including the local bus
                            // type skipped above.
                            ArrayList libList = null;
                            libList = c.Libraries;
                            foreach (string lib in libList)
                            {
                                plc.Communication.AddV23Library(lib);
                            }
                        }
                        // At this point, the required libaries are loaded, so we can set the target
                        manager.SetTarget(ProjectInformation.GetDeviceID(mo));

                        plc.Helper.PerformProgress();
                    }

                    //write Configuration file
                    string c_strConfigFile = plc.ProjectInfo.ConfigFilePath;

                    // The previous configuration file is kept as old_ plus its file name, only to
                    // compare it with the newly written one.
                    strFileToRestore = Path.Combine(c_strTempFolder, "old_" + Path.GetFileName(c_strConfigFile));
                    bool configFileExists = false;

                    if (File.Exists(c_strConfigFile))
                    {
                        if (File.Exists(strFileToRestore))
                            File.Delete(strFileToRestore);
                        File.Copy(c_strConfigFile, strFileToRestore, true);
                        configFileExists = true;
                    }

                    // An empty ini file is created when it is missing, as
                    // ExternalOpenCoDeSysEditorFactory also does before launching.
                    if (!File.Exists(plc.ProjectInfo.IniFilePath)) { File.Create(plc.ProjectInfo.IniFilePath).Close();}
                    configuration.WriteConfigurationToFile(c_strConfigFile);

                    // A clean-all runs only when an earlier configuration existed and the new file
                    // differs from it; a first-time write or an identical file skips it.
                    if (configFileExists && !FileCompare(c_strConfigFile, strFileToRestore))
                    {
                        plc.Communication.BringCoDeSysV23ToFront();
                        plc.Communication.CleanAll();
                    }

                    plc.Communication.SaveProject();

                    plc.Helper.PerformProgress();

                    // Reached only after every step above succeeded; an exception skips it and
                    // leaves the flag unchanged.
                    plc.ProjectInfo.ConfigUpToDate = true;
                }
                catch (Exception e)
                {
                    // Write file: Copy temp file to project file with own name
                    try
                    {
                        // Restores the project file from the backup. If no backup was made, for
                        // example because no project file existed, the copy fails and that error
                        // is ignored, so the original exception is still reported.
                        File.Copy(Path.Combine(c_strTempFolder, plc.ProjectInfo.V23ProjectName) + ".tmp", plc.ProjectInfo.V23ProjectPath, true);
                    }
                    catch 
                    {}
                    plc.Helper.StopProgress();

                    SystemInstances.Engine.MessageService.Error(e.Message);
                }
                finally
                {
                    // Runs on success, on failure and after the read-only early return.
                    if (plc != null && plc.Communication.IsCoDeSysV23RunningWithProject(plc.ProjectInfo.V23ProjectPath))
                        plc.Communication.BringCoDeSysV23ToFront();

                    //delete the copy of the previous configuration file
                    if (strFileToRestore != string.Empty)
                        File.Delete(strFileToRestore);

                    // writeback meta-object
                    if (mo != null && mo.IsToModify)
                        SystemInstances.ObjectMgr.SetObject(mo, true, null);

                    // The .tmp backup and then the whole per-object temp folder are removed, so
                    // nothing is left over between runs.
                    if (File.Exists(Path.Combine(c_strTempFolder, plc.ProjectInfo.V23ProjectName) + ".tmp"))
                        File.Delete(Path.Combine(c_strTempFolder, plc.ProjectInfo.V23ProjectName) + ".tmp");

                    if (Directory.Exists(c_strTempFolder))
                        Directory.Delete(c_strTempFolder, true);
                }
            }
        }

        /// <summary>
        /// The same path counts as equal, and files of different length count as different. Any
        /// exception while reading yields false, but exceptions from opening the two streams reach
        /// the caller.
        /// </summary>
        private bool FileCompare(string stPathFile1, string stPathFile2)
        {
            if (stPathFile1 == stPathFile2)
                return true;

            int file1byte = 0;
            int file2byte = 0;
            FileStream fs1 = new FileStream(stPathFile1, FileMode.Open);
            FileStream fs2 = new FileStream(stPathFile2, FileMode.Open);
            try
            {
                if (!(fs1.Length == fs2.Length))
                {
                    fs1.Close();
                    fs2.Close();
                    return false;
                }
                // Equal lengths mean both streams reach -1 together. For example, two identical
                // 3-byte files take four reads each; the fourth returns -1 on both, the loop ends
                // and the result is true.
                while (!(file1byte == -1))
                {
                    file1byte = fs1.ReadByte();
                    file2byte = fs2.ReadByte();
                    if (!(file1byte == file2byte))
                        return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                fs1.Close();
                fs2.Close();
            }
        }

        /// <summary>
        /// Visible only when every selected node holds a LegacyPLCLogic, and then only in the
        /// context menu, since bContextMenu is returned as is.
        /// </summary>
        public bool IsVisible(bool bContextMenu)
        {
            if (SystemInstances.Engine.Projects.PrimaryProject == null) return false;

            ISVNode[] selectedNodes = SystemInstances.Engine.Projects.PrimaryProject.SelectedSVNodes;
            if (selectedNodes == null || selectedNodes.Length == 0) return false;

            foreach (ISVNode node in selectedNodes)
            {
                IMetaObject mo = node.GetObjectToRead();

                if (!(mo.Object is LegacyPLCLogic)) return false;
            }

            return bContextMenu;
        }

        public System.Drawing.Icon LargeIcon
        {
            get {
                return null;
            }
        }

        public string Name
        {
            get {
                return Resources.CreateConfigurationData;
            }
        }

        public void RemovedFromUI() { }

        public System.Drawing.Icon SmallIcon
        {
            get
            {
                return LargeIcon;
            }
        }

        public string ToolTipText
        {
            get
            {
                return Resources.CreateConfigurationData;
            }
        }

        /// <summary>
        /// Treats the parent node of each selected LegacyPLCLogic node as its device. The device Id
        /// must split on a space into exactly two parts, otherwise null is returned. The second
        /// part is read as hexadecimal and returned in decimal, so an Id of "X 1F" gives "31". With
        /// several such nodes, the last one's device wins.
        /// </summary>
        static public string GetDeviceID()
        {
            string resultId = null;

            ISVNode[] selectedNodes = SystemInstances.Engine.Projects.PrimaryProject.SelectedSVNodes;
            foreach (ISVNode node in selectedNodes)
            {
                IMetaObject mo = node.GetObjectToRead();
                if (mo.Object is LegacyPLCLogic)
                {
                    ISVNode deviceNode = node.Parent;
                    IMetaObject device_mo = deviceNode.GetObjectToRead();
                    _3S.CoDeSys.DeviceObject.IDeviceObject device = device_mo.Object as _3S.CoDeSys.DeviceObject.IDeviceObject;
                    string deviceIDEntry = device.DeviceIdentification.Id;
                    string[] deviceIdDescriptor = deviceIDEntry.Split(' ');
                    if (deviceIdDescriptor == null || deviceIdDescriptor.Length != 2)
                        return null;

                    resultId = deviceIdDescriptor[1];
                }
            }
            return Int32.Parse(resultId, System.Globalization.NumberStyles.HexNumber).ToString();
        }

        #endregion

        /// <summary>
        /// Backing field of Succeeded; starts false.
        /// </summary>
        private bool m_bSucceeded = false;
    }
}
