using System.ComponentModel.Design;
using Microsoft.Practices.Unity;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
	public class PacsServiceProvider : Model, IPacsServiceProvider
	{
		IPacsServiceProviderContainer _serviceprovider;

		/// <summary>
		/// The Unity container is registered as a service so consumers resolve it through
		/// Components.
		/// </summary>
		internal PacsServiceProvider(IUnityContainer unity)
		{
			this._serviceprovider = new PacsServiceProviderContainer();
			this._serviceprovider.ServiceContainer.AddService(typeof(IUnityContainer), unity);
		}

		/// <summary>
		/// Retrieves the service provider supplied with the initializer
		/// of a PacsServiceProvider instance.
		/// 
		/// All the services that have been added are available through
		/// this service provider instance.
		/// </summary>
		public IPacsServiceProviderContainer Components
		{
			get { return this._serviceprovider; }
		}


		/// <summary>
		/// Releases all the resources used by this PacsServiceProvider instance.
		/// 
		/// The management of the Dispose proceding (disposing) is set to true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The Unity entry is removed before disposing the container so disposal does not
				// reach the Unity container itself.
				this._serviceprovider.ServiceContainer.RemoveService(typeof(IUnityContainer));
				this._serviceprovider.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
