using System;
using System.Xml.Serialization;
using System.IO;
using _3S.CoDeSys.Core.Objects;
using PELTELOR.ElreVia.LegacyHelper;

namespace PELTELOR.ElreVia.GarnoRen
{
    /// <summary>
    /// This interface describes the service to access the ELREVIA V2.3 application.
    /// </summary>
    public interface ICoDeSysV23Communication
    {
        #region Interface

        /// <summary>
        /// Reads the process id from the v3 system assembly
        /// </summary>
        int ProcessId { get; set; }


        /// <summary>
        /// Sets the interface for a new elrevia v2.3 application.
        /// </summary>
        /// <param name="stV23ProjectPath">Elrevia 2.3 project path</param>
        void SetCoDeSysV23CommunicationInterface(string stV23ProjectPath);

        /// <summary>
        /// Reset the Interface for the elrevia v2.3 application. Used in WM_QUERYENDSESSION.
        /// </summary>
        void ResetCoDeSysV23CommunicationInterface();

        /// <summary>
        /// Closes Elrevia V2.3 (if the application is running).
        /// </summary>
        void CloseCoDeSysV23();

        /// <summary>
        /// Shows the String-MessageBox if shared mode is enabled and calls OpenElreViaV23.
        /// </summary>
        /// <param name="mo">The root node of the version control</param>
        /// <param name="menuItemsToHide">List of menu items to hide</param>
        /// <returns>0 or an ErrorNo.</returns>
        int OpenCodesysV23WithProject(IMetaObject mo, MenuItemID[] menuItemsToHide);

        /// <summary>
        /// Brings the V23 application to the top.
        /// </summary>
        void BringCoDeSysV23ToFront();

        /// <summary>
        /// Check if there is a ElreVia application running and if it owns the project file.
        /// </summary>
        /// <param name="stProjectPath">The path of the application solution file.</param>
        /// <returns>True if the process is running and there is a instance</returns>
        bool IsCoDeSysV23RunningWithProject(string stProjectPath);

        /// <summary>
        /// Check if the app is in login mode?
        /// </summary>
        /// <param name="stProjectPath">The path of the application solution file.</param>
        /// <returns>True if the process is running and there is a instance</returns>
        bool IsCoDeSysV23ProjectOnline(string stProjectPath);

        /// <summary>
        /// Check if the project need to be rebuild?
        /// </summary>
        /// <param name="stProjectPath">The path of the application solution file.</param>
        /// <returns>True if the process is running and there is a instance</returns>
        bool IsCoDeSysV23ProjectDirty(string stProjectPath);

        /// <summary>
        /// Cleans all entries of ELREVIA.
        /// </summary>
        /// <returns>Flag to indicate success or failure</returns>
        bool CleanAll();

        /// <summary>
        /// Creates an archive of the project.
        /// </summary>
        /// <param name="stPath">Path where to store the archive. If the string is empty the users temp directory is used.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool CreateProjectArchive(string stPath);

        /// <summary>
        /// Creates a source code archive.
        /// </summary>
        /// <returns>Flag to indicate success or failure</returns>
        bool CreateSourceArchive();

        /// <summary>
        /// Reads a file from the target and uploads it to the source archive.
        /// </summary>
        /// <param name="stRemotePath">"Path of the target file"</param>
        /// <param name="stTargetPath">Path of the source file to create."</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool GetSourceFileFromTarget(string stRemotePath, string stTargetPath);

        /// <summary>
        /// Writes a file to the target and downloads it from the source archive.
        /// </summary>
        /// <param name="stRemotePath">"Path of the target file"</param>
        /// <param name="stTargetPath">Path of the source file to create."</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool WriteFileToTarget(string stRemotePath, string stTargetPath);

        /// <summary>
        /// Opens the source archive.
        /// </summary>
        /// <param name="stPath">Path of the archive.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool OpenSourceArchive(string stPath);

        /// <summary>
        /// Deletes given objects.
        /// </summary>
        /// <param name="aObjToDelete">Objects to delete</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool DeleteObjects(V23Object[] aObjToDelete);

        /// <summary>
        /// Deletes all objects with the given prefix.
        /// </summary>
        /// <param name="eType">Object type to delete</param>
        /// <param name="stPrefix">Prefix to be deleted. All objects with this Prefix a deleted.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool DeleteObjectsPrefix(CoDeSysObjectType eType, string stPrefix);

        /// <summary>
        /// Deletes all objects with the given postfix.
        /// </summary>
        /// <param name="eType">Object type to delete</param>
        /// <param name="stPostfix">Postfix to be deleted. All objects with this Postfix a deleted.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool DeleteObjectsPostfix(CoDeSysObjectType eType, string stPostfix);

        /// <summary>
        /// Deletes a single object.
        /// </summary>
        /// <param name="objectToDelete">Object that has to be deleted.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool DeleteObject(V23Object objectToDelete);

        /// <summary>
        /// Writes a single object according to its type.
        /// </summary>
        /// <param name="eType">Type of the object to write.</param>
        /// <param name="stObjectName">Name of the object to write.</param>
        /// <param name="stObjectXml">XML description of the object to write.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool WriteObjectXml(CoDeSysObjectType eType, string stObjectName, string stObjectXml);

        /// <summary>
        /// Writes a single object according to its type.
        /// </summary>
        /// <param name="eType">Type of the object to write.</param>
        /// <param name="stObjectName">Name of the object to write.</param>
        /// <param name="stFilePath">Path of a prepared file to upload.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool WriteObjectFile(CoDeSysObjectType eType, string stObjectName, string stFilePath);

        /// <summary>
        /// Writes a single object according to its type.
        /// </summary>
        /// <param name="aObjects">All object that should be written.</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool WriteObjectsXml(V23Object[] aObjects);

        /// <summary>
        /// Sets the target
        /// </summary>
        /// <param name="stDeviceId">Device identification</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool SetTarget(string stDeviceId);

        /// <summary>
        /// Writes a task configuration to the project.
        /// </summary>
        /// <param name="entriesToModify">All values that should be written.</param>
        bool WriteTaskConfig(CoDeSysTaskEntry[] entriesToModify);

        /// <summary>
        /// Stores the project.
        /// </summary>
        /// <returns>Flag to indicate success or failure</returns>
        bool SaveProject();
		
        /// <summary>
        /// creates the library and saves the application (for AS target devices).
        /// </summary>
        /// <returns>Flag to indicate success or failure</returns>
        bool WriteProject();

        /// <summary>
        /// Stores the project under another path.
        /// </summary>
        /// <param name="stNewPath">Path where the project should be stored</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool SaveProjectAs(string stNewPath);

        /// <summary>
        /// Disables subset of menu commands.
        /// </summary>
        /// <param name="menuItems">array of menu item ids, which should be changed</param>
        /// <returns>Flag to indicate success or failure</returns>
        bool DisableMenuCommands(MenuItemID[] menuItems);

        /// <summary>
        /// Adds a new V23 library, that has to be installed in the root V23 project, to be installed
        /// </summary>
        /// <param name="library">name of the library to be installed</param>
        void AddV23Library(string library);
        
        /// <summary>
        /// Installs all libraries, that are in the list of added libraries
        /// </summary>
        bool InstallAddedV23Libraries();

        /// <summary>
        /// Removes all libraries, that were added before to be installed
        /// </summary>
        void ClearV23Libraries();

        #endregion
    }
}
