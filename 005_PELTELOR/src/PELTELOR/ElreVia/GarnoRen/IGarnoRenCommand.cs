namespace PELTELOR.ElreVia.GarnoRen
{
    /// <summary>
    /// Communication Manager that is handled by the command to call
    /// </summary>
    public interface ICoDeSysV23CommunicationCommand
    {
        /// <summary>
        /// Progress steps of the command
        /// </summary>
        int ProgressSteps { get; }

        /// <summary>
        /// Flag if succsessfully executed
        /// </summary>
        bool Succeeded { get;set;}
    }
}
