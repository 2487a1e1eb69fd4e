using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ViewerDependencies
{
    /// <summary>
    /// Used with non-wpf PacsPlugInBase factories (plugins not related to wpf).
    /// </summary>
    /// <typeparam name="PLUGIN_FACTORY_TYPE">Typed to derive from IPlugInFactory.</typeparam>
    public interface IPlugInFactoryService<PLUGIN_FACTORY_TYPE> where PLUGIN_FACTORY_TYPE : IPlugInFactory
    {
        /// <summary>
        /// Observable, so a UI can follow registrations as they happen.
        /// </summary>
        IObservableEnumerable<PLUGIN_FACTORY_TYPE> PlugIns { get; }

        /// <summary>
        /// Throws when the argument is null or its UID is already registered.
        /// </summary>
        void RegisterPlugInFactory(PLUGIN_FACTORY_TYPE plugIn);

        void UnregisterPlugInFactory(PLUGIN_FACTORY_TYPE plugIn);

        /// <summary>
        /// Returns default when no factory has this id.
        /// </summary>
        PLUGIN_FACTORY_TYPE GetPlugInFactory(System.Guid id);
    }
}
