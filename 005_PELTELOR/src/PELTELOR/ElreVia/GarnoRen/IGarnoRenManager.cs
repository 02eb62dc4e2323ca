namespace PELTELOR.ElreVia.GarnoRen
{
    /// <summary>
    /// Communication Manager that is handled by the command to call
    /// </summary>
    public interface IGarnoRenManager
    {
        /// <summary>
        /// Get the elrevia v23 application
        /// </summary>
        IGarnoRen GetGarnoRen();

        /// <summary>
        /// Event for a closed ElreViaV23
        /// </summary>
        event ElreViaV23ClosedEventHandler ElreViaV23Closed;
        
        /// <summary>
        /// Event for activating project
        /// </summary>
        event ElreViaV3ActivatedEventHandler ElreViaV3Activated;

        /// <summary>
        /// Event for a opened ElreViaV23 mapping file
        /// </summary>
        event ElreViaV23MappingOpenedEventHandler ElreViaV23MappingOpened;

        /// <summary>
        /// Event for a Save in ElreViaV23
        /// </summary>
        event ElreViaV23SavedEventHandler ElreViaV23Saved;

        /// <summary>
        /// Event for a legacy project information changed
        /// </summary>
        event LegacyInformationChangedEventHandler LegacyInformationChanged;
    }
}
