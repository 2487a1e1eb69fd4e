/*
 * Declares saving, deleting and reading facility details by integer facility ID, with no WCF
 * attributes.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IFacilityDetails
    {
        /// <summary>
        /// Returns a list of FacilityDetailInfo after the save.
        /// </summary>
        List<FacilityDetailInfo> SaveFacilityDetails(FacilityDetails details);
        void DeleteFacilityDetails(int facilityID);
        List<FacilityDetailInfo> ReadFacilityDetails();
        /// <summary>
        /// Returns a list for a single facility ID.
        /// </summary>
        List<FacilityDetailInfo> ReadFacilityDetail(int facilityID);
    }
}
