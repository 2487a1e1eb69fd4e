/*
 * Builds the application around a product definition and a Unity container, creating the container
 * when none is given and handing it to the definition. Initialize registers one provider per
 * definition name, then lets the definition set up its packages, then passes each resolved
 * provider back for service registration. Shutdown disposes the container and drops the
 * definition.
 */
using System;
using Meltavex.Common.ComponentModel;
using Microsoft.Practices.Unity;

namespace Meltavex.Pacs.ComponentModel
{
    public sealed class PacsApplication : Model
    {
        private IUnityContainer UnityContainer { get; set; }

        ProductDefinition Definition { get; set; }

        public static event EventHandler<LogRequestEventArgs> LogRequest;

        public PacsApplication(ProductDefinition definition, IUnityContainer unity = null)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            if (unity == null)
            {
                UnityContainer = new UnityContainer();
            }
            else
            {
                UnityContainer = unity;
            }

            Definition = definition;
            Definition.UnityContainer = UnityContainer;
            // Log requests raised through the base Model.LogRequest are re-raised through this
            // class's own static LogRequest.
            Model.LogRequest += new EventHandler<LogRequestEventArgs>(OnLogRequest);
        }

        public void Initialize()
        {
            foreach (string name in Definition.ServiceProviders)
            {
                // ContainerControlledLifetimeManager keeps one provider instance per name, so the
                // Resolve below returns that same instance.
                UnityContainer.RegisterInstance<IPacsServiceProvider>(name,
                    new PacsServiceProvider(UnityContainer), new ContainerControlledLifetimeManager());
            }

            Definition.InitializePackages();

            foreach (string name in Definition.ServiceProviders)
            {
                Definition.RegisterServices(name, UnityContainer.Resolve<IPacsServiceProvider>(name));
            }
        }

        public IPacsServiceProvider GetServiceProvider(string serviceProvider)
        {
            IPacsServiceProvider sp = null;

            // Any resolution failure, such as an unregistered name, is swallowed and null is
            // returned.
            try
            {
                sp = UnityContainer.Resolve<IPacsServiceProvider>(serviceProvider);
            }
            catch { }

            return sp;
        }

        public void Shutdown()
        {
            UnityContainer.Dispose();
            Definition = null;
        }

        private void OnLogRequest(object sender, LogRequestEventArgs e)
        {
            DispatchEvent(LogRequest, e);
        }
    }
}
