/*
 * Opens a LegacyPLCLogic object in the external CoDeSys V2.3 editor. Create first reads the
 * object. If its configuration is not up to date and the V2.3 project is not online, it asks the
 * user; on Yes it runs the command whose guid matches LegacyPlcCommandos and then rereads the
 * object to see the result. Next it reopens the object for modification, fills in the project and
 * device names and launches V2.3. When the configuration is invalid, it only resets the validity
 * flag instead. The finally block writes a modified object back and saves the primary project
 * unless the project already counted as dirty.
 */
using System;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.Core.Objects;
using System.Runtime.InteropServices;
using System.Security;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using PELTELOR.ElreVia.GarnoRen;
using DRAVEVIO.LegacyPLCNode.Properties;
using PELTELOR.ElreVia.LegacyHelper;
using System.IO;

namespace DRAVEVIO.LegacyPLCNode
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{9BCBB031-5F18-4ad7-AB8F-8B27C25C907B}")]
    public class ExternalOpenCoDeSysEditorFactory : IExternalEditorViewFactory
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int ShowWindow(int hwnd, int nCmdShow);

        /// <summary>
        /// Passed to OpenCodesysV23WithProject on every launch; the array is static, so all factory
        /// instances share the same list.
        /// </summary>
        private static MenuItemID[] MenuItemsToHide = { MenuItemID.MI_V23_ALLCMP, MenuItemID.MI_V23_MC, MenuItemID.MI_V23_CPS, MenuItemID.MI_V23_TRG, MenuItemID.MI_V23_SET };

        /// <summary>
        /// Gets the object of type PLCLogic (CoDeSys.V23Editor.PLCObject) and creates the v2.3 project.
        /// </summary>
        /// <param name="mos">IMetaObjectStub</param>
        public void Create(IMetaObjectStub mos)
        {
            IMetaObject mo = null;
            ICoDeSysV23CommunicationObject c_obj = null;
            // If the project was clean, the finally block saves it after the write-back, so
            // opening the editor does not leave it marked as modified. A successful regeneration
            // sets this flag to true; then no save is made and the project stays dirty.
            bool dirty = SystemInstances.Engine.Projects.PrimaryProject.Dirty;
            bool configValid = true;

            try
            {
                mo = SystemInstances.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid);
                c_obj = (ICoDeSysV23CommunicationObject)mo.Object;

                if (!c_obj.ProjectInfo.ConfigUpToDate)
                {
                    // When the V2.3 project is already online, the user is only told; configValid
                    // stays true and V2.3 is opened with the stale configuration.
                    if (c_obj.Communication.IsCoDeSysV23ProjectOnline(c_obj.ProjectInfo.V23ProjectPath))
                        SystemInstances.Engine.MessageService.Prompt(string.Format(Resources.MSG_ConfigNotUpToDate_AndV23Online, c_obj.ProjectInfo.V23ProjectName), PromptChoice.OK, PromptResult.OK);
                    else
                    {
                        PromptResult promptResult = SystemInstances.Engine.MessageService.Prompt(string.Format(Resources.MSG_ConfigNotUpToDate, c_obj.ProjectInfo.V23ProjectName), PromptChoice.YesNoCancel, PromptResult.Yes);
                        if (promptResult == PromptResult.Yes)
                        {
                            // Create reset configuration Command
                            Guid id = new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}");

                            ((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(id, new string[] { mo.ObjectGuid.ToString() });

                            ICoDeSysV23CommunicationCommand command;

                            command = SystemInstances.Engine.CommandManager.GetCommand(id) as ICoDeSysV23CommunicationCommand;

                            // Returning here leaves mo a read-only object, so the finally block
                            // writes nothing and saves nothing.
                            if (!command.Succeeded) return;    // Command not OK Exit!

                            // Read new data from objects
                            mo = SystemInstances.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid);
                            c_obj = (ICoDeSysV23CommunicationObject)mo.Object;

                            if (!c_obj.IsConfigurationValid)
                            {
                                SystemInstances.Engine.MessageService.Prompt(Resources.MSG_ConfigNotUpToDate_AndNotValid, PromptChoice.OK, PromptResult.OK);
                                configValid = false;
                            }
                            else dirty = true;
                        }
                        else if (promptResult == PromptResult.No)
                        {
                            // On No the existing configuration is kept, but an invalid one still
                            // blocks the launch.
                            if (!c_obj.IsConfigurationValid)
                            {
                                SystemInstances.Engine.MessageService.Prompt(Resources.MSG_ConfigNotUpToDate_AndNotValid, PromptChoice.OK, PromptResult.OK);
                                configValid = false;
                            }
                        }
                        else if (promptResult == PromptResult.Cancel) return;
                    }
                }

                ///////////////////////////
                // CoDeSys opening
                ///////////////////////////

                // create the ini file, if it doesn't exist
                if (!File.Exists(c_obj.ProjectInfo.IniFilePath))
                    File.Create(c_obj.ProjectInfo.IniFilePath).Close();

                // the object MUST be written after the new configuration was generated, because the configuration is part of meta-object
                mo = SystemInstances.ObjectMgr.GetObjectToModify(mos.ProjectHandle, mos.ObjectGuid);
                c_obj = (ICoDeSysV23CommunicationObject)mo.Object;

                // open CoDeSys
                if (configValid) // Open CoDeSys normaly
                {
                    // The modifiable copy gets the current object name and top-level device name
                    // before launch; the SetObject call in finally persists them.
                    c_obj.ProjectInfo.V23ProjectName = mo.Name;
                    c_obj.ProjectInfo.TopLevelDeviceName = ObjectHelper.GetTopLevelDevice(mo.ProjectHandle, mo.ObjectGuid).Name;
                    c_obj.Communication.OpenCodesysV23WithProject(mo, MenuItemsToHide);
                }
                else // Config invalid.
                {
                    // With an invalid configuration V2.3 is not started; the flag is set back to
                    // true on the modifiable copy and written back in finally.
                    c_obj.IsConfigurationValid = true;
                }

                return;
            }
            catch (ExternalException ex)
            {
                // COMException and other ExternalException types show their message unchanged; all
                // other exceptions get the ERROR_CODESYS prefix.
                SystemInstances.Engine.MessageService.Error(ex.Message);
            }
            catch (Exception ex)
            {
                SystemInstances.Engine.MessageService.Error(Resources.ERROR_CODESYS + ": " + ex.Message);
            }
            finally
            {
                // Only a meta-object taken through GetObjectToModify is written back; the early
                // returns happen while mo is still read-only.
                if ((mo != null) && (mo.IsToModify))
                {
                    SystemInstances.ObjectMgr.SetObject(mo, true, null);
                    if (!dirty) SystemInstances.Engine.Projects.PrimaryProject.Save();
                }
            }
        }

        /// <summary>
        /// Interface IEditorViewFactory.
        /// </summary>
        /// <param name="objectType">Type</param>
        /// <param name="embeddedObjectTypes">Type[]</param>
        /// <returns>bool</returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // Accepts LegacyPLCLogic and its subclasses, and only when there are no embedded
            // object types, whether the array is null or empty.
            return typeof(LegacyPLCLogic).IsAssignableFrom(objectType) && (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0);
        }

        /// <summary>
        /// Interface IEditorViewFactory.
        /// </summary>
        public string Description
        {
            get { return Resources.EditorDescription; }
        }

        /// <summary>
        /// Interface IEditorViewFactory.
        /// </summary>
        public System.Drawing.Icon LargeIcon
        {
            // The large icon is the same resource as the small one.
            get { return SmallIcon; }
        }

        /// <summary>
        /// Interface IEditorViewFactory.
        /// </summary>
        public string Name
        {
            get { return Resources.EditorName; }
        }

        /// <summary>
        /// Interface IEditorViewFactory.
        /// </summary>
        public System.Drawing.Icon SmallIcon
        {
            get { return Resources.SmallIcon; }
        }
    }
}
