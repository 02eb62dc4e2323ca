namespace PELTELOR.ElreVia.GarnoRen
{
    /// <summary>
    /// Communication Manager that is handled by the command to call
    /// </summary>
    public interface ICoDeSysV23CommunicationManager
    {
        /// <summary>
        /// Get the elrevia v23 application
        /// </summary>
        ICoDeSysV23Communication GetCoDeSysV23Communication();

        /// <summary>
        /// Event for a closed ElreViaV23
        /// </summary>
        event CoDeSysV23ClosedEventHandler CoDeSysV23Closed;
        
        /// <summary>
        /// Event for activating project
        /// </summary>
        event CoDeSysV3ActivatedEventHandler CoDeSysV3Activated;

        /// <summary>
        /// Event for a opened ElreViaV23 mapping file
        /// </summary>
        event CoDeSysV23MappingOpenedEventHandler CoDeSysV23MappingOpened;

        /// <summary>
        /// Event for a Save in ElreViaV23
        /// </summary>
        event CoDeSysV23SavedEventHandler CoDeSysV23Saved;

        /// <summary>
        /// Event for a legacy project information changed
        /// </summary>
        event LegacyInformationChangedEventHandler LegacyInformationChanged;
    }
}
