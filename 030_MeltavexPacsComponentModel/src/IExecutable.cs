namespace Meltavex.Pacs.ComponentModel
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Contract for a unit of work that can run synchronously or in the background, reporting
    /// progress and completion through the standard async event pattern.
    /// </summary>
    public interface IExecutable
    {
        /// <summary>
        /// Executes the specific functionality and returns when complete.
        /// </summary>
        /// <param name="execParams">Parameters for the Execute method.</param>
        void Execute(object execParams);

        /// <summary>
        /// Asynchronously executes the specific functionality.
        /// </summary>
        /// <param name="execParams">Parameters for the Execute method.</param>
        void ExecuteAsync(object execParams);

        /// <summary>
        /// Cancels the pending execution.
        /// </summary>
        void CancelAsync();

        /// <summary>
        /// Reports the progress of the asynchronous execution of this executable.
        /// </summary>
        event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Reports execution of this executable is complete, and whether it completed successfully.
        /// </summary>
        event AsyncCompletedEventHandler Completed;

    }

    /// <summary>
    /// Interface for typed executables.
    /// </summary>
    /// <typeparam name="PARAMS">Type of the parameters for the Execute method.</typeparam>
    public interface IExecutable<PARAMS> : IExecutable
    {
        /// <summary>
        /// Executes the specific functionality and returns when complete.
        /// </summary>
        /// <param name="execParams">Parameters for the Execute method.</param>
        void Execute(PARAMS execParams);

        /// <summary>
        /// Asynchronously executes the specific functionality.
        /// </summary>
        /// <param name="execParams">Parameters for the Execute method.</param>
        void ExecuteAsync(PARAMS execParams);
    }
}
