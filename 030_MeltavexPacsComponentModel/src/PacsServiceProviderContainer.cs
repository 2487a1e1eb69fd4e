using System;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
	/// <summary>
	/// Component container whose services are resolved from a lazily created ServiceContainer.
	/// </summary>
	public class PacsServiceProviderContainer : Container, IPacsServiceProviderContainer
	{
		IServiceContainer _serviceprovider;

		/// <summary>
		/// Provides direct access of a service container.
		/// </summary>
		/// <returns></returns>
		public IServiceContainer ServiceContainer
		{
			get
			{
				// Local services are registered on first access; InitializeLocalServices reads
				// this property again, which is safe because the field is already set.
				if (_serviceprovider == null)
				{
					_serviceprovider = new ServiceContainer();
					InitializeLocalServices();
				}
                return _serviceprovider;
			}
		}

		/// <summary>
		/// Retrieves the service based on the given type.
		/// </summary>
		/// <typeparam name="T">Type of service.</typeparam>
		/// <returns>Service implementing Type T, null if the type is not implemented</returns>
		public T GetService<T>()
		{
			// Throws InvalidCastException if a registered service is not a T; returns default(T)
			// when none is registered.
			return (T)this.ServiceContainer.GetService(typeof(T)); 
		}

		/// <summary>
		/// Gets the service of the specified type.
		/// </summary>
		/// <param name="service">An object that specifies the type of service object to get.</param>
		/// <returns>
		/// A service object of type <paramref name="service"/>.
		///     -or-
		/// null if there is no service object of type <paramref name="service"/>.
		/// </returns>
		protected override object GetService(Type service)
		{
			return ServiceContainer.GetService(service);
		}

		/// <summary>
		/// Retrieves the service based on the given type.
		/// </summary>
		/// <typeparam name="T">Type of service.</typeparam>
		/// <param name="service">Type of service.</param>
		/// <returns>Service implementing Type T, null if the type is not implemented</returns>
		protected T GetService<T>(Type service)
		{
			return (T)GetService(service);
		}

		/// <summary>
		/// Initializes the container's services.
		/// </summary>
		protected virtual void InitializeLocalServices()
		{
			// Makes the container resolvable as IServiceContainer from itself.
			this.ServiceContainer.AddService(typeof(IServiceContainer), this.ServiceContainer);
		}
	}
}
