using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
	/// <summary>
	/// List of all services that use PhysicianData.
	/// </summary>
	[DataContract]
	public enum PhysicianDataServiceNames
	{
		/// <summary>
		/// Value for the physician data service that the RIS supports will be listed here.
		/// </summary>
		IntegrationPhysicianDataService = 0
	}
}
