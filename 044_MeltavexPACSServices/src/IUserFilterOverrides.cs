/*
 * Declares WCF operations that create, list and remove search filter overrides and assign them to
 * medical groups.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract]
    public interface IUserFilterOverrides
    {
        /// <summary>
        /// Takes an array of medical group ids, so one call assigns an override to many groups; the
        /// removal call below works the same way.
        /// </summary>
        [OperationContract]
        void AssignFilterOverrideToMedicalGroups(int filterOverrideId, int[] medicalGroupIds);

        [OperationContract]
        SearchFilterOverrideInfo[] GetFilterOverridesForMedicalGroup(int medicalGroupId);

        [OperationContract]
        void RemoveFilterOverrideFromMedicalGroups(int filterOverrideId, int[] medicalGroupIds);

        /// <summary>
        /// Overrides are read per user here, per medical group above, or all at once below.
        /// </summary>
        [OperationContract]
        SearchFilterOverrideInfo[] GetFilterOverridesForUser(int userId);

        [OperationContract]
        SearchFilterOverrideInfo[] GetAllFilterOverrides();

        [OperationContract]
        void InsertOrUpdateSearchFilterOverride(SearchFilterOverrideInfo filterOverrideInfo);

        [OperationContract]
        void RemoveSearchFilterOverride(int filterOverrideId);
    }
}
