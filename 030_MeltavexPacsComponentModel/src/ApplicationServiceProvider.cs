using System.ComponentModel.Design;



namespace Meltavex.Pacs.ComponentModel
{
	/// <summary>
	/// Provides common services thare are available across an
	/// application.
	/// </summary>
	public sealed class ApplicationServiceProvider : PacsServiceProviderContainer, IApplicationServiceProvider
	{
		#region Constructors (1) 

		/// <summary>
		/// Initializes the services supported by this service provider.
		/// </summary>
		public ApplicationServiceProvider() : base() { }
		#endregion Constructors 
	}
}
