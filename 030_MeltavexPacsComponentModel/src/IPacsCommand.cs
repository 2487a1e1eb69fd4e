namespace Meltavex.Pacs.ComponentModel
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Command contract extending ICommand with an activity switch, display texts and a way to make
    /// bound controls query CanExecute again.
    /// </summary>
    public interface IPacsCommand : ICommand
    {
        /// <summary>
        /// Gets and sets whether this command is active or not.  Setting this value
        /// to false will raise the CanExecuteChanged event.
        /// </summary>
        Boolean Active { get; set; }

        /// <summary>
        /// Gets an abbreviated name for this command
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Gets a description of this command
        /// </summary>
        String Description { get; }

        /// <summary>
        /// Tells all the commands to reevaluate whether they can execute.  Call this method
        /// when something, probably external to this class, has changed that will change the
        /// result of the CanExecute method.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
