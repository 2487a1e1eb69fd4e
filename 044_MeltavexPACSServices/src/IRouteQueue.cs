/*
 * Declares the WCF operations for a routing queue. Entries can be added from one dataset, a
 * series, a study, a patient, or a study for a user. Callers can read queued datasets, distinct
 * destinations, prioritized entries and summaries, record failures and status changes, and remove
 * entries singly, by series and destination, by age or all at once. Every member carries
 * OperationContract, so every member is exposed by the service.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    [ServiceContract]
    public interface IRouteQueue
    {
        /// <summary>
        /// Takes a filter and a flag; going by the flag's name, one call can both read the next
        /// datasets and take them off the queue.
        /// </summary>
        [OperationContract]
        List<ImagesDetailInfo> ReadNextClientRequestedDatasets(
            ClientRequestedDatasetsFilter filter,
            bool removeImageFromQueue);

        [OperationContract]
        void CreateRouteQueueEntry(RouteQueue routeQueue);

        [OperationContract]
        void CreateRouteQueueEntryFromDataset(RouteQueue routeQueue, string seriesUID, int imageNumber);

        [OperationContract]
        void CreateRouteQueueEntriesFromSeries(RouteQueue routeQueue, string seriesUID);

        [OperationContract]
        void CreateRouteQueueEntriesFromStudy(RouteQueue routeQueue, string studyUID);

        [OperationContract]
        void CreateRouteQueueEntriesFromPatient(RouteQueue routeQueue, PatientIdentifier patientID);

        [OperationContract]
        void CreateRouteQueueEntriesFromStudyForUser(string studyUID, int userID);

        [OperationContract]
        List<RouteQueueDestinationInfo> ReadRouteQueueDistinctDestinations(DestinationType type);

        [OperationContract]
        List<RouteQueueTopPriorityInfo> ReadPrioritizedRouteQueue(int destID);

        [OperationContract]
        bool IsStudyInRouteQueue(string studyUID, int destination);

        [OperationContract]
        void UpdateRouteQueueForFailedDestination(int destinationID, RoutingFailure failure);

        /// <summary>
        /// Identifies the series by a long key, while the creation and deletion operations take a
        /// series UID string.
        /// </summary>
        [OperationContract]
        void UpdateRouteQueueForFailedSeries(long series, RoutingFailure failure);

        [OperationContract]
        void UpdateRouteQueueEntryStatus(int entryID, QueuedImageStatus status);

        /// <summary>
        /// Takes only a status, with no entry or destination, so the reset is not narrowed by
        /// either of those.
        /// </summary>
        [OperationContract]
        void ResetRouteQueueStatus(QueuedImageStatus status);

        [OperationContract]
        void DeleteOldRouteQueueEntries();

        [OperationContract]
        void DeleteRouteQueue();

        [OperationContract]
        void DeleteRouteQueueEntry(int entryID);

        [OperationContract]
        void DeleteRouteQueueEntries(string seriesUID, int destinationID);

        [OperationContract]
        List<RouteQueueSummaryInfo> ReadRouteQueueSummary(int destinationID, DestinationType destinationType);

        [OperationContract]
        RouteQueueSummaryEntryInfo GetBySeriesAndDestination(long series, int destinationID);

        [OperationContract]
        List<RouteQueueSummaryEntryInfo> ReadRouteQueueSummaryEntry(int destinationID, DestinationType destinationType);
    }
}
