using System;
using System.Collections.Generic;

using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.ViewerDependencies.Interfaces
{
    /// <summary>
    /// The CommandAggregatorService allows components to register / unregister commands that will be displayed in aggregated containers.
    /// </summary>
    public interface ICommandAggregator : IDisposable
    {
        /// <summary>
        /// Gets an observable enumerable of registered commands.
        /// </summary>
        IObservableEnumerable<CommandAggregatorCommand> Commands { get; }

        /// <summary>
        /// Registers a command with the service.
        /// </summary>
        /// <param name="command">The CommandAggregatorCommand to be registered.</param>
        void RegisterCommand(CommandAggregatorCommand command);

        /// <summary>
        /// Registers a range of commands with the service.
        /// </summary>
        /// <param name="commands">The CommandAggregatorCommands to be registered.</param>
        void RegisterCommandRange(IEnumerable<CommandAggregatorCommand> commands);

        /// <summary>
        /// Removes a command from this service.
        /// </summary>
        /// <param name="command">The CommandAggregatorCommand to be unregistered.</param>
        void UnregisterCommand(CommandAggregatorCommand command);

        /// <summary>
        /// Unregisters a range of commands from this service.
        /// </summary>
        /// <param name="commands">The CommandAggregatorCommands to be unregistered.</param>
        void UnregisterCommandRange(IEnumerable<CommandAggregatorCommand> commands);
    }
}
