/*
 * WCF contract for physician data operations; the RIS IIntegration contract inherits it, so these
 * operations are exposed there too.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Meltavex.Integration.Shared
{
	[ServiceContract]
	public interface IPhysicianData
	{
		[OperationContract]
		List<PhysicianData> FindPhysiciansData(PhysicianDataFilter filter);

		[OperationContract]
		PhysicianData FindPhysicianDataByID(long physicianID);

		/// <summary>
		/// One call covers both insert and update; the implementation picks which.
		/// </summary>
		[OperationContract]
		void AddOrUpdatePhysicianData(PhysicianData physician);

		[OperationContract]
		PhysicianDataReference GetPhysicianDataReference();

		[OperationContract]
		bool TestPhysicianDataOperation();
	}
}
