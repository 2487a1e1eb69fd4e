/*
 * Defines a session-bound WCF contract with one operation that records a PeerReview; reads are in
 * IReadPatientPeerReviews.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangePatientPeerReviews")]
    public interface IChangePatientPeerReviews
    {
        [OperationContract(Name = "PeerRvw_07_01_01")]
        void InsertPeerReview(PeerReview review);
    }
}
