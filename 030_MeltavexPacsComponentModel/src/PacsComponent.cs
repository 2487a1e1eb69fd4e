using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Model that can be sited in a component container and look up services through its site.
    /// </summary>
    public class PacsComponent : Model, IComponent
    {
        #region IComponent Members

        event EventHandler IComponent.Disposed
        {
            add { Disposed += value; }
            remove { Disposed -= value; }
        }

        /// <summary>
        /// Derived from IComponent. This member isn't associated with any user interface elements.
        /// It gets the container that holds the control.
        /// </summary>
        [ Browsable(false),
          DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
          XmlIgnore]
        public IContainer Container
        {
            get
            {
                return ((Site != null) ? Site.Container : null);
            }
        }

        /// <summary>
        /// Derived from IComponent. This member isn't associated with any UI elements.
        /// It gets or sets the component's site.
        /// </summary>
        [ Browsable(false),
          DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
          XmlIgnore]
        public virtual ISite Site
        {
            get
            {
                return _site;
            }
            // Every assignment, null included, calls RegisterServices so derived types can refresh
            // what they take from the site.
            set
            {
                _site = value;
                RegisterServices();
            }
        }

        private ISite _site;

        #endregion

        #region Methods (4)

        // Protected Methods (4)

        /// <summary>
        /// Disposes of resources used by derivations of this object.
        /// </summary>
        /// <param name="disposing">Indicating whether this is running from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes itself from its site's container on explicit dispose so the container
                // keeps no disposed member.
                lock (this)
                {
                    // Remove this from the site's container if we have one.
                    if (_site != null && _site.Container != null)
                    {
                        _site.Container.Remove(this);
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Derivations from PacsComponent will override this method to be notified of services made available via its site.
        /// </summary>
        protected virtual void RegisterServices()
        {
        }

        /// <summary>
        /// Gets service registed with the system.
        /// </summary>
        /// <typeparam name="T">The type/interface of the service you would like.</typeparam>
        /// <returns>The service asked for if it exists; otherwise null.</returns>
        protected virtual T GetService<T>()
        {
            // Without a site this returns default(T), which is null for reference types. A service
            // of another type makes the cast throw.
            if (Site != null)
            {
                return (T)Site.GetService(typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// Caches the type specified in the system if available.
        /// </summary>
        /// <param name="serviceType">Type of interface to this Object to register.</param>
        protected void RegisterServiceInterface(Type serviceType)
        {
            IServiceContainer serviceContainer = GetService<IServiceContainer>();

            if (serviceContainer != null)
            {
                serviceContainer.AddService(serviceType, this);
            }
        }

        #endregion

        /// <summary>
        /// Logs a verbose trace line, "method: message", through OnLogRequest while IsTracingEnabled
        /// is on.
        /// </summary>
        protected void Trace(string message)
        {
            if (IsTracingEnabled)
            {
                OnLogRequest(new LogRequestEventArgs(message, LogLevel.Verbose, null));
            }
        }

        protected void Trace(string method, string message)
        {
            if (IsTracingEnabled)
            {
                OnLogRequest(new LogRequestEventArgs(string.Format("{0}: {1}", method, message), LogLevel.Verbose, null));
            }
        }
    }
}
