namespace Meltavex.Pacs.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Encapsulates services for disparate Pacs functionality.
    /// </summary>
    public interface IPacsServiceProvider
    {
        /// <summary>
        /// Gets the container for service components.
        /// </summary>
        IPacsServiceProviderContainer Components { get; }
    }

    /// <summary>
    /// Standard known service providers in Pacs.
    /// </summary>
    public static class PacsServiceProviders
    {
        /// <summary>
        /// Service provider for singleton components that are used throughout the application, 
        /// such as Study, and Series.
        /// </summary>
        public const string ApplicationServiceProvider = "ApplicationServiceProvider";

        /// <summary>
        /// Service provider for components used within a document in the application.
        /// </summary>
        public const string DocumentServiceProvider = "DocumentServiceProvider";

        /// <summary>
        /// Service provider for IExecutable based components.
        /// </summary>
        public const string ExecutableServiceProvider = "ExecutableServiceProvider";

        /// <summary>
        /// Service provider for IPacsToolService services.
        /// </summary>
        public const string ToolServiceProvider = "ToolServiceProvider";
    }

    /// <summary>
    /// Encapsulates the Components contained in a PacsServiceProvider.
    /// </summary>
    public interface IPacsServiceProviderContainer : IContainer, IDisposable
    {
        /// <summary>
        /// Gets a component of type T if available
        /// </summary>
        /// <typeparam name="T">The type of component to return.</typeparam>
        /// <returns>A component of type T, or null.</returns>
        T GetService<T>();

        /// <summary>
        /// Gets an IServiceContainer used to directly access services, and register new services.
        /// </summary>
        IServiceContainer ServiceContainer { get; }
    }
}
