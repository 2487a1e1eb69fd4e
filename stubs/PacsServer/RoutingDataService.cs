// Stand-in for the PACS server's routing data service (RoutingDataService): the DICOM nodes it
// routes to and its route queue. The nodes are the lines ("AETITLE@HOST:PORT") of the file beside
// the archive folder named as the folder plus ".destinations", read at each call (the real server
// keeps them in its database); a study, series or image queued for one of them is sent to it at
// once by C-STORE, where the real server's routing shell would send it later. Other members are
// refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class RoutingDataService : MarshalByRefObject, IReadDestination, IRouteQueue
    {
        private readonly FolderArchive _archive;
        private readonly string _destinationsFile;

        public RoutingDataService(FolderArchive archive, string folder)
        {
            _archive = archive;
            _destinationsFile = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + ".destinations";
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public List<Destination> ReadDestinations()
        {
            var destinations = new List<Destination>();
            foreach (string node in File.Exists(_destinationsFile) ? File.ReadAllLines(_destinationsFile).Where(line => line.Trim().Length > 0) : new string[0])
            {
                string[] parts = node.Trim().Split('@', ':');
                destinations.Add(new Destination { DestinationID = destinations.Count + 1, Name = parts[0], AETitle = parts[0], Address = parts[1], Port = int.Parse(parts[2]), NumTries = 1 });
            }
            return destinations;
        }

        public void CreateRouteQueueEntriesFromStudy(RouteQueue routeQueue, string studyUID)
        {
            Meltavex.PACS.Data.OfflinePatientData index = _archive.Index();
            Send(routeQueue, index.ReadSeriesForStudy(studyUID).SelectMany(series => Files(index, series.SeriesUID)));
        }

        public void CreateRouteQueueEntriesFromSeries(RouteQueue routeQueue, string seriesUID)
        {
            Send(routeQueue, Files(_archive.Index(), seriesUID));
        }

        public void CreateRouteQueueEntryFromDataset(RouteQueue routeQueue, string seriesUID, int imageNumber)
        {
            Send(routeQueue, new[] { _archive.FindFile(seriesUID, imageNumber, null) });
        }

        private IEnumerable<string> Files(Meltavex.PACS.Data.OfflinePatientData index, string seriesUID)
        {
            return index.ReadDatasets(seriesUID).Select(dataset => _archive.FindFile(seriesUID, dataset.InstanceNumber, dataset.InstanceUID)).ToList();
        }

        private void Send(RouteQueue routeQueue, IEnumerable<string> files)
        {
            Destination destination = ReadDestinations().Single(o => o.DestinationID == routeQueue.DestinationID);
            using (var request = new DicomStoreRequest())
            {
                foreach (string file in files)
                {
                    request.AddFile(file);
                }
                new DicomStoreSCU("PACSSERVER").SendRequest(destination.AETitle, destination.Address, destination.Port, request);
            }
        }

        Destination IReadDestination.ReadDestination(int destinationID) { throw new NotSupportedException(); }
        List<Destination> IReadDestination.ReadDestinationsForUser(int userID) { throw new NotSupportedException(); }
        List<int> IReadDestination.ReadUserIDsForDestination(int destinationID) { throw new NotSupportedException(); }
        List<UserDestinationInfo> IReadDestination.ReadAllUserDestinations() { throw new NotSupportedException(); }
        void IReadDestination.Test(int destinationID) { throw new NotSupportedException(); }
        int IReadDestination.OnCallDestination { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        List<ImagesDetailInfo> IRouteQueue.ReadNextClientRequestedDatasets(ClientRequestedDatasetsFilter filter, bool removeImageFromQueue) { throw new NotSupportedException(); }
        void IRouteQueue.CreateRouteQueueEntry(RouteQueue routeQueue) { throw new NotSupportedException(); }
        void IRouteQueue.CreateRouteQueueEntriesFromPatient(RouteQueue routeQueue, PatientIdentifier patientID) { throw new NotSupportedException(); }
        void IRouteQueue.CreateRouteQueueEntriesFromStudyForUser(string studyUID, int userID) { throw new NotSupportedException(); }
        List<RouteQueueDestinationInfo> IRouteQueue.ReadRouteQueueDistinctDestinations(DestinationType type) { throw new NotSupportedException(); }
        List<RouteQueueTopPriorityInfo> IRouteQueue.ReadPrioritizedRouteQueue(int destID) { throw new NotSupportedException(); }
        bool IRouteQueue.IsStudyInRouteQueue(string studyUID, int destination) { throw new NotSupportedException(); }
        void IRouteQueue.UpdateRouteQueueForFailedDestination(int destinationID, RoutingFailure failure) { throw new NotSupportedException(); }
        void IRouteQueue.UpdateRouteQueueForFailedSeries(long series, RoutingFailure failure) { throw new NotSupportedException(); }
        void IRouteQueue.UpdateRouteQueueEntryStatus(int entryID, QueuedImageStatus status) { throw new NotSupportedException(); }
        void IRouteQueue.ResetRouteQueueStatus(QueuedImageStatus status) { throw new NotSupportedException(); }
        void IRouteQueue.DeleteOldRouteQueueEntries() { throw new NotSupportedException(); }
        void IRouteQueue.DeleteRouteQueue() { throw new NotSupportedException(); }
        void IRouteQueue.DeleteRouteQueueEntry(int entryID) { throw new NotSupportedException(); }
        void IRouteQueue.DeleteRouteQueueEntries(string seriesUID, int destinationID) { throw new NotSupportedException(); }
        List<RouteQueueSummaryInfo> IRouteQueue.ReadRouteQueueSummary(int destinationID, DestinationType destinationType) { throw new NotSupportedException(); }
        RouteQueueSummaryEntryInfo IRouteQueue.GetBySeriesAndDestination(long series, int destinationID) { throw new NotSupportedException(); }
        List<RouteQueueSummaryEntryInfo> IRouteQueue.ReadRouteQueueSummaryEntry(int destinationID, DestinationType destinationType) { throw new NotSupportedException(); }
    }
}
