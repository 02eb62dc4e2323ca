using System;
using _3S.CoDeSys;
using _3S.CoDeSys.DeviceObject;
using DRAVEVIO.LegacyPLCNode.Properties;



namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// structure to store all informations about the remote modules 
    /// </summary>
    public class RemoteModules
    {
        /// <summary>
        /// stores the module name from the eds file and hardware file 
        /// </summary>
        public string stModuleName;
        /// <summary>
        /// stores the vendor name from the eds file and hardware file 
        /// </summary>
        public string stModuleVendor;
        /// <summary>
        /// stores the module id from the eds file and hardware file 
        /// </summary>
        public uint uiModuleID;
        /// <summary>
        /// stores the module number from the eds file and hardware file 
        /// </summary>
        public uint uiModuleNumber;
        /// <summary>
        /// stores the module config name from the hardware file 
        /// </summary>
        public string stConfigName;
        /// <summary>
        /// handle of the current project to add the ST-text to the configuration area 
        /// </summary>
        public int iProjectHandle;
        /// <summary>
        /// device identifier 
        /// </summary>
        public Guid guidObject;
    }
}
