using PELTELOR.ElreVia.LegacyHelper;
using System;
using System.Xml.Serialization;

namespace PELTELOR.ElreVia.GarnoRen
{
    /// <summary>
    /// Interface for objects to be handled by the command
    /// </summary>
    public interface ICoDeSysV23CommunicationObject
    {
        /// <summary>
        /// Flag if this object contains a valid Elrevia V2.3 configuration
        /// </summary>
        bool IsConfigurationValid { get; set; }

        /// <summary>
        /// Helper for legacy projects
        /// </summary>
        ILegacyHelper Helper { get; }

        /// <summary>
        /// Reference to the elrevia v2.3 application
        /// </summary>
        ICoDeSysV23Communication Communication { get; set; }

        /// <summary>
        /// Information how this object was created
        /// </summary>
        LegacyInformation CreateConfigLegacyInfo { get; set; }

        /// <summary>
        /// Legacy information of this object
        /// </summary>
        LegacyInformation LegacyInfo { get; set; }

        /// <summary>
        /// Project information of this object
        /// </summary>
        ProjectInformation ProjectInfo { get; }

        /// <summary>
        /// Content of the Elrevia V2.3 project
        /// </summary>
        byte[] V23Project { get; set; }

        /// <summary>
        /// Flag if the legacy project is out of date
        /// </summary>
        bool LegacyOutOfDate { get; }

        /// <summary>
        /// Flag for a safety project
        /// </summary>
        bool Safety { get; }

        /// <summary>
        /// Flag if a message is shown when the configuration is not up to date
        /// </summary>
        bool ShowMessageConfigNotUpToDate { get; }

        /// <summary>
        /// Guid of the command that creates the configuration
        /// </summary>
        Guid CreateConfigCommandGuid { get; }
    }
}
