using Microsoft.Practices.Unity;
using System;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Registers the service request processor services that are referenced by the <see cref="Request"/> document
    /// services with a Unity container.
    /// </summary>
    public sealed class DocumentServices 
    {
        private IUnityContainer _container;

        #region Constructors

        /// <summary>
        /// Instantiates a instance of the <see cref="DocumentServices"/> class for the given Unity container.
        /// </summary>        
        public DocumentServices(IUnityContainer unityContainer)
        {
            // A missing container is rejected at construction rather than failing later in
            // Initialize.
            if (unityContainer == null)
            {
                throw new ArgumentNullException("unityContainer");
            }
            _container = unityContainer;
        }
        #endregion Constructors

        #region Public Members
        /// <summary>
        /// Registers the request processor services as singletons in the Unity container.
        /// </summary>
        /// <stereotype>method</stereotype>
        public void Initialize()
        {
            // ContainerControlledLifetimeManager makes each processor a singleton for the
            // container's lifetime, so all callers share one queue and its concurrency limit.
            _container.RegisterType
                <ICacheDicomFileRequestProcessorService, CacheDicomFileRequestProcessorService>(
                new ContainerControlledLifetimeManager());

            _container.RegisterType
                <IDisposeDicomFileRequestProcessorService, DisposeDicomFileRequestProcessorService>(
                new ContainerControlledLifetimeManager());

            _container.RegisterType
                <ILoadDicomFileFromDatasourceRequestProcessorService, LoadDicomFileFromDatasourceRequestProcessorService>(
                new ContainerControlledLifetimeManager());

            _container.RegisterType
                <ISaveDicomFileRequestProcessorService, SaveDicomFileRequestProcessorService>(
                new ContainerControlledLifetimeManager());

            _container.RegisterType
                <IStreamDicomFileFromDatasourceRequestProcessorService, StreamDicomFileFromDatasourceRequestProcessorService>(
                new ContainerControlledLifetimeManager());

            // Initialize should run once; registering again replaces the existing mappings.
            _container.RegisterType
                <IUnloadDicomFileRequestProcessorService, UnloadDicomFileRequestProcessorService>(
                new ContainerControlledLifetimeManager());
        }
        #endregion Public Members
    }
}
