/*
 * Defines a session-bound WCF contract that reads peer reviews by study UID or reviewed user ID,
 * or through a filter.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadPatientPeerReviews")]
    public interface IReadPatientPeerReviews
    {
        [OperationContract(Name = "PeerRvw_05_01_01")]
        List<PeerReviewInfo> ReadPeerReviews(string studyUID);
        [OperationContract(Name = "PeerRvw_05_01_02")]
        List<PeerReviewInfo> ReadPeerReviewsForReviewedUser(int userID);
        /// <summary>
        /// Returns PeerReviewSelectFilteredInfo, a different type from the two unfiltered reads.
        /// </summary>
        [OperationContract(Name = "PeerRvw_09_01_01")]
        List<PeerReviewSelectFilteredInfo> FindPeerReviews(PeerReviewFilter filter);
    }
}
