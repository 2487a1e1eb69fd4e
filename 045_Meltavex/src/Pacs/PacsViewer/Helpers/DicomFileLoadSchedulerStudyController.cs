/*
 * Decides which DICOM file each load worker fetches next, and whether that worker reads from disk
 * or from the network. RequestExecutionContextFileLoadSourceController binds each request
 * execution context to Disk or Network the first time it is seen. It weighs how many contexts each
 * source already holds against the configured thread counts, and keeps that binding until
 * disposal. DicomFileLoadSchedulerStudyController follows the series of added studies through
 * collection and Visible property events. It sorts them into newly added, high-priority,
 * foreground and background lists guarded by _lockSeries. A worker calls
 * GetNextDicomFileDocumentToLoad with its source: documents already deferred to that source come
 * first, otherwise series are polled round-robin in priority order, and a file whose cache state
 * doesn't suit the asking source is queued for the other one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Common.ComponentModel;
using static Meltavex.Instrumentation.MemoryMonitor;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.PacsViewer.Helpers
{
    /// <summary>
    /// Each context, once added to the Disk or Network list, keeps that source until Dispose,
    /// because nothing else in this class removes it; the lists are read and changed under lock
    /// (this).
    /// </summary>
    internal sealed class RequestExecutionContextFileLoadSourceController
      : Model
    {
        /// <summary>
        /// These limits are read only by AssignExecutionContextToFileLoadSource to weigh where a
        /// new context goes; they don't cap either list, and a source can go past its count when
        /// the balancing rules pick it.
        /// </summary>
        private uint _numDiskIOThreads = 0;
        private uint _numNetworkIOThreads = 0;

        private IDictionary<FileLoadSource, IList<Meltavex.Pacs.RequestProcessor.IRequestExecutionContext>> _fileLoadSourceExecutionContexts;

        public RequestExecutionContextFileLoadSourceController(uint numDiskIOThreads, uint numNetworkIOThreads)
        {
            _numDiskIOThreads = numDiskIOThreads;
            _numNetworkIOThreads = numNetworkIOThreads;
        }

        protected override void Dispose(bool disposing)
        {
            // The null check skips cleanup when no lookup ever created the dictionary; reading the
            // property here would build it just to clear it.
            if (disposing && _fileLoadSourceExecutionContexts != null)
            {
                _fileLoadSourceExecutionContexts[FileLoadSource.Disk].Clear();
                _fileLoadSourceExecutionContexts[FileLoadSource.Network].Clear();

                _fileLoadSourceExecutionContexts.Clear();
                _fileLoadSourceExecutionContexts = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the Disk and Network lists on first use, so every lookup can index either key
        /// directly; Unknown is never a key.
        /// </summary>
        private IDictionary<FileLoadSource, IList<Meltavex.Pacs.RequestProcessor.IRequestExecutionContext>> InternalFileLoadSourceExecutionContexts
        {
            get
            {
                if (_fileLoadSourceExecutionContexts == null)
                {
                    _fileLoadSourceExecutionContexts = new Dictionary<FileLoadSource, IList<Meltavex.Pacs.RequestProcessor.IRequestExecutionContext>>();
                    _fileLoadSourceExecutionContexts[FileLoadSource.Disk] = new List<Meltavex.Pacs.RequestProcessor.IRequestExecutionContext>();
                    _fileLoadSourceExecutionContexts[FileLoadSource.Network] = new List<Meltavex.Pacs.RequestProcessor.IRequestExecutionContext>();
                }

                return _fileLoadSourceExecutionContexts;
            }
        }

        /// <summary>
        /// Returns the source already bound to the context, or binds it now, so repeated calls with
        /// the same context give the same answer; matching uses List.Contains equality for the
        /// context type.
        /// </summary>
        public FileLoadSource GetFileLoadSource(Meltavex.Pacs.RequestProcessor.IRequestExecutionContext executionContext)
        {
            FileLoadSource fileLoadSource = this.GetFileLoadSourceFromExecutionContext(executionContext);
            if (fileLoadSource == FileLoadSource.Unknown)
            {
                fileLoadSource = this.AssignExecutionContextToFileLoadSource(executionContext);
            }

            return fileLoadSource;
        }

        /// <summary>
        /// Maps Disk to Network and Network to Disk; Unknown or any other value yields Unknown.
        /// </summary>
        public FileLoadSource GetAlternateFileLoadSource(FileLoadSource fls)
        {
            FileLoadSource alternateLoadSource = FileLoadSource.Unknown;
            switch (fls)
            {
                case FileLoadSource.Disk:
                    alternateLoadSource = FileLoadSource.Network;
                    break;
                case FileLoadSource.Network:
                    alternateLoadSource = FileLoadSource.Disk;
                    break;
            }

            return alternateLoadSource;
        }

        /// <summary>
        /// Disk is tested first; Unknown means the context is in neither list yet.
        /// </summary>
        private FileLoadSource GetFileLoadSourceFromExecutionContext(Meltavex.Pacs.RequestProcessor.IRequestExecutionContext executionContext)
        {
            FileLoadSource fileLoadSource = FileLoadSource.Unknown;

            lock (this)
            {
                if (this.InternalFileLoadSourceExecutionContexts[FileLoadSource.Disk].Contains(executionContext))
                {
                    fileLoadSource = FileLoadSource.Disk;
                }
                else if (this.InternalFileLoadSourceExecutionContexts[FileLoadSource.Network].Contains(executionContext))
                {
                    fileLoadSource = FileLoadSource.Network;
                }
            }

            return fileLoadSource;
        }

        /// <summary>
        /// The counts are read under the lock, the choice is made outside it, and the context is
        /// then added under a second lock. Rules in order: an empty source wins, Disk if both are
        /// empty; then, as the two flags are computed, Disk when the disk count is under
        /// _numDiskIOThreads while the network count has reached _numNetworkIOThreads, and Network
        /// in the mirror case; otherwise the source with fewer contexts wins, and a tie goes to
        /// Disk.
        /// </summary>
        private FileLoadSource AssignExecutionContextToFileLoadSource(Meltavex.Pacs.RequestProcessor.IRequestExecutionContext executionContext)
        {
            uint numCurrentDiskExecutionContexts = 0;
            uint numCurrentNetworkExecutionContexts = 0;

            lock (this)
            {
                numCurrentDiskExecutionContexts = (uint)this.InternalFileLoadSourceExecutionContexts[FileLoadSource.Disk].Count;
                numCurrentNetworkExecutionContexts = (uint)this.InternalFileLoadSourceExecutionContexts[FileLoadSource.Network].Count;
            }

            // Example with 2 disk and 2 network threads: counts disk 2, network 1 give
            // roomOnNetwork false and roomOnDisk true, so Network is picked; counts 1 and 1 make
            // both flags true, and the tie goes to Disk.
            bool roomOnNetwork = numCurrentDiskExecutionContexts < _numDiskIOThreads;
            bool roomOnDisk = numCurrentNetworkExecutionContexts < _numNetworkIOThreads;

            FileLoadSource fileLoadSource = FileLoadSource.Unknown;
            // This runs before the thread limits are consulted, so each source gets its first
            // context even when its thread count is 0.
            if ((numCurrentDiskExecutionContexts == 0) || (numCurrentNetworkExecutionContexts == 0))
            {
                if (numCurrentDiskExecutionContexts == 0)
                {
                    fileLoadSource = FileLoadSource.Disk;
                }
                else
                {
                    fileLoadSource = FileLoadSource.Network;
                }
            }
            else if (roomOnNetwork && !roomOnDisk)
            {
                fileLoadSource = FileLoadSource.Disk;
            }
            else if (roomOnDisk && !roomOnNetwork)
            {
                fileLoadSource = FileLoadSource.Network;
            }
            else if (numCurrentDiskExecutionContexts > numCurrentNetworkExecutionContexts)
            {
                fileLoadSource = FileLoadSource.Network;
            }
            else if (numCurrentNetworkExecutionContexts > numCurrentDiskExecutionContexts)
            {
                fileLoadSource = FileLoadSource.Disk;
            }
            else
            {
                fileLoadSource = FileLoadSource.Disk;
            }

            lock (this)
            {
                this.InternalFileLoadSourceExecutionContexts[fileLoadSource].Add(executionContext);
            }

            return fileLoadSource;
        }
    }

    /// <summary>
    /// The series lists and pending queues are shared between the study and series event handlers
    /// and the callers of GetNextDicomFileDocumentToLoad, and are read and changed under
    /// _lockSeries.
    /// </summary>
    internal sealed class DicomFileLoadSchedulerStudyController
      : Model
    {
        /// <summary>
        /// Monitor locks are reentrant, so helpers such as RemovePendingRequestsForSeries take this
        /// lock again safely while their caller already holds it.
        /// </summary>
        readonly object _lockSeries = new object();

        /// <summary>
        /// _seriesIndex is one round-robin cursor shared by all four series lists in
        /// GetNextDocumentToLoad; a value past the end of a shorter list is reset to 0 there.
        /// _foregroundSeriesIndex is a separate cursor that walks the foreground list backwards
        /// when matching pending documents.
        /// </summary>
        private uint _seriesIndex = 0;
        private int _foregroundSeriesIndex = 0;
        private IList<StudyDocumentViewModel> _studies;
        private IList<ILoadDisplaySet> _highPrioritySeries;
        private IList<ILoadDisplaySet> _foregroundSeries;
        private IList<ILoadDisplaySet> _backgroundSeries;
        /// <summary>
        /// Holds series that arrived through AddStudy or a collection change; GetNextDocumentToLoad
        /// serves each one file ahead of the other lists and then drops it from here.
        /// </summary>
        private IList<ILoadDisplaySet> _newlyAddedSeries;
        /// <summary>
        /// Holds documents that GetNextDocumentToLoad passed over because their cache state suits
        /// the other source; only Disk and Network are keys.
        /// </summary>
        private IDictionary<FileLoadSource, IList<DicomFileDocument>> _pendingDocumentsToLoad;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_studies != null)
                {
                    // Iterates a copy, so each study's collection handler is detached and its
                    // series dropped before the list is released.
                    foreach (StudyDocumentViewModel study in _studies.ToList())
                    {
                        this.RemoveStudy(study);
                    }

                    _studies = null;
                }

                if (_highPrioritySeries != null)
                    _highPrioritySeries = null;

                if (_foregroundSeries != null)
                    _foregroundSeries = null;

                if (_backgroundSeries != null)
                    _backgroundSeries = null;

                if (_pendingDocumentsToLoad != null)
                {
                    _pendingDocumentsToLoad.Clear();
                    _pendingDocumentsToLoad = null;
                }
            }

            base.Dispose(disposing);
        }

        private IList<StudyDocumentViewModel> InternalStudies
        {
            get
            {
                if (_studies == null)
                {
                    _studies = new List<StudyDocumentViewModel>();
                }

                return _studies;
            }
        }

        private IList<ILoadDisplaySet> HighPrioritySeries
        {
            get
            {
                if (_highPrioritySeries == null)
                {
                    _highPrioritySeries = new List<ILoadDisplaySet>();
                }
                return _highPrioritySeries;
            }
        }

        private IList<ILoadDisplaySet> InternalForegroundSeries
        {
            get
            {
                if (_foregroundSeries == null)
                {
                    _foregroundSeries = new List<ILoadDisplaySet>();
                }

                return _foregroundSeries;
            }
        }

        private IList<ILoadDisplaySet> InternalBackgroundSeries
        {
            get
            {
                if (_backgroundSeries == null)
                {
                    _backgroundSeries = new List<ILoadDisplaySet>();
                }
                return _backgroundSeries;
            }
        }

        public IList<ILoadDisplaySet> NewlyAddedSeries
        {
            get
            {
                if (_newlyAddedSeries == null)
                {
                    _newlyAddedSeries = new List<ILoadDisplaySet>();
                }
                return _newlyAddedSeries;
            }
        }

        /// <summary>
        /// Builds both queues on first use, so callers can index Disk or Network without checking
        /// for null or a missing key.
        /// </summary>
        private IDictionary<FileLoadSource, IList<DicomFileDocument>> InternalPendingDocumentsToLoad
        {
            get
            {
                if (_pendingDocumentsToLoad == null)
                {
                    _pendingDocumentsToLoad = new Dictionary<FileLoadSource, IList<DicomFileDocument>>();
                    _pendingDocumentsToLoad[FileLoadSource.Disk] = new List<DicomFileDocument>();
                    _pendingDocumentsToLoad[FileLoadSource.Network] = new List<DicomFileDocument>();
                }

                return _pendingDocumentsToLoad;
            }
        }

        /// <summary>
        /// Dataset series go to the high-priority list. Every series the study enumerates then goes
        /// to the newly added list, and to foreground or background by its Visible flag. A series
        /// reached by both loops has the PropertyChanged handler attached by each.
        /// CollectionChanged is hooked last, so later additions and removals are followed.
        /// </summary>
        public void AddStudy(StudyDocumentViewModel study)
        {
            foreach (ILoadDisplaySet series in study.DatasetSeriesList)
            {
                this.AddToHighPrioritySeries(series);
            }

            foreach (ILoadDisplaySet series in study)
            {
                this.SeriesAddedToStudy(series);
            }

            study.CollectionChanged += this.OnStudySeriesCollectionChanged;
        }

        /// <summary>
        /// The collection handler is detached before the series are dropped. Every tracked series
        /// whose parent study UID matches is then removed, together with its pending documents.
        /// </summary>
        public void RemoveStudy(StudyDocumentViewModel study)
        {
            study.CollectionChanged -= this.OnStudySeriesCollectionChanged;
            this.RemoveAllSeriesForStudy(study);
        }

        /// <summary>
        /// Deferred documents for this source come first, so a file passed over by the other
        /// source's worker is served before any new file is pulled from a series.
        /// </summary>
        public DicomFileDocument GetNextDicomFileDocumentToLoad(FileLoadSource fls)
        {
            DicomFileDocument dfd = null;
            if ((dfd = this.GetNextPendingDocumentToLoad(fls)) == null)
            {
                dfd = this.GetNextDocumentToLoad(fls);
            }

            return dfd;
        }

        /// <summary>
        /// Removals are handled before additions, so a Replace moves the old series out and the new
        /// one in. A Reset normally carries no item lists and is handled by dropping every tracked
        /// series whose study UID matches the sender's.
        /// </summary>
        private void OnStudySeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            StudyDocumentViewModel studyViewModel = sender as StudyDocumentViewModel;

            if (e.OldItems != null)
            {
                foreach (ILoadDisplaySet oldSeries in e.OldItems)
                {
                    this.SeriesRemovedFromStudy(oldSeries);
                }
            }
            if (e.NewItems != null)
            {
                foreach (ILoadDisplaySet newSeries in e.NewItems)
                {
                    this.SeriesAddedToStudy(newSeries);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.RemoveAllSeriesForStudy(studyViewModel);
            }
        }

        /// <summary>
        /// Only a Visible change matters: a visible series moves from background to foreground, and
        /// any other value moves it back. Remove does nothing when the series isn't in that list.
        /// </summary>
        private void OnSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DicomDocument doc = sender as DicomDocument;
            switch (e.PropertyName)
            {
                case "Visible":
                    {
                        lock (doc)
                        {
                            // A document of neither view-model type counts as not visible and is
                            // sent to the background.
                            bool IsDocumentVisible = false;

                            if (doc is DatasetSeriesDocumentViewModel)
                            {
                                IsDocumentVisible = ((DatasetSeriesDocumentViewModel)doc).Visible;
                            }
                            else if (doc is DisplaySetDocumentViewModel)
                            {
                                IsDocumentVisible = ((DisplaySetDocumentViewModel)doc).Visible;
                            }

                            lock (_lockSeries)
                            {
                                if (IsDocumentVisible)
                                {
                                    InternalBackgroundSeries.Remove(sender as ILoadDisplaySet);
                                    InternalForegroundSeries.Add(sender as ILoadDisplaySet);
                                }
                                else
                                {
                                    InternalForegroundSeries.Remove(sender as ILoadDisplaySet);
                                    InternalBackgroundSeries.Add(sender as ILoadDisplaySet);
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Background series are polled only when the memory service reports High system quality or
        /// Normal memory status; otherwise GetNextDocumentToLoad stops after the foreground list.
        /// </summary>
        private bool CanLoadBackgroundSeries
        {
            get
            {
                return ((App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().SystemQuality == SystemQuality.High)
                  || (App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().CurrentMemoryStatus == MemoryStatus.Normal));
            }
        }

        /// <summary>
        /// The handler is attached after the lock is released; when it runs, it takes the document
        /// lock and then _lockSeries.
        /// </summary>
        private void AddToHighPrioritySeries(ILoadDisplaySet series)
        {
            lock (_lockSeries)
            {
                this.HighPrioritySeries.Add(series);
            }
            series.PropertyChanged += this.OnSeriesPropertyChanged;
        }

        /// <summary>
        /// Visibility is read once here; later changes arrive through OnSeriesPropertyChanged,
        /// which is attached below.
        /// </summary>
        private void SeriesAddedToStudy(ILoadDisplaySet series)
        {
            lock (_lockSeries)
            {
                this.NewlyAddedSeries.Add(series);
                if (series.Visible)
                {
                    this.InternalForegroundSeries.Add(series);
                }
                else
                {
                    this.InternalBackgroundSeries.Add(series);
                }
            }

            series.PropertyChanged += this.OnSeriesPropertyChanged;
        }

        /// <summary>
        /// The handler is detached first, so no later Visible event puts the series back into the
        /// foreground or background list.
        /// </summary>
        private void SeriesRemovedFromStudy(ILoadDisplaySet series)
        {
            series.PropertyChanged -= this.OnSeriesPropertyChanged;
            lock (_lockSeries)
            {
                this.InternalForegroundSeries.Remove(series);
                this.InternalBackgroundSeries.Remove(series);
                this.HighPrioritySeries.Remove(series);
                this.RemovePendingRequestsForSeries(series);
            }
        }

        /// <summary>
        /// Series are matched by the StudyInstanceUID of their parent study, so series tracked
        /// under another study object with the same UID are removed too.
        /// </summary>
        private void RemoveAllSeriesForStudy(StudyDocumentViewModel study)
        {
            var studyUid = study.Model.DocumentData.StudyInstanceUID;
            IList<ILoadDisplaySet> foregroundItems = null;
            IList<ILoadDisplaySet> backgroundItems = null;
            IList<ILoadDisplaySet> highPriorityItems = null;
            lock (_lockSeries)
            {
                var foregroundQuery =
                  from o in this.InternalForegroundSeries
                  where (o.Parent.Model.DocumentData.StudyInstanceUID == studyUid)
                  select o;
                // ToList takes a snapshot; removing from a List while a LINQ query over it is
                // still being enumerated would throw InvalidOperationException.
                foregroundItems = foregroundQuery.ToList();

                var backgroundQuery =
                  from o in this.InternalBackgroundSeries
                  where (o.Parent.Model.DocumentData.StudyInstanceUID == studyUid)
                  select o;
                backgroundItems = backgroundQuery.ToList();

                var highPriorityQuery =
                  from o in this.HighPrioritySeries
                  where (o.Parent.Model.DocumentData.StudyInstanceUID == studyUid)
                  select o;
                highPriorityItems = highPriorityQuery.ToList();

                foreach (ILoadDisplaySet item in foregroundItems)
                {
                    item.PropertyChanged -= this.OnSeriesPropertyChanged;
                    this.RemovePendingRequestsForSeries(item);
                    this.InternalForegroundSeries.Remove(item);
                }

                foreach (ILoadDisplaySet item in backgroundItems)
                {
                    item.PropertyChanged -= this.OnSeriesPropertyChanged;
                    this.RemovePendingRequestsForSeries(item);
                    this.InternalBackgroundSeries.Remove(item);
                }

                foreach (ILoadDisplaySet item in highPriorityItems)
                {
                    item.PropertyChanged -= this.OnSeriesPropertyChanged;
                    this.RemovePendingRequestsForSeries(item);
                    this.HighPrioritySeries.Remove(item);
                }
            }
        }

        /// <summary>
        /// Each queue is walked from the end, so RemoveAt never shifts an entry that hasn't been
        /// visited yet. Example for series s1 and queue [a(s1), b(s2), c(s1)]: i=2 removes c, i=1
        /// keeps b, i=0 removes a, leaving [b]. Entries with null DocumentData are removed on every
        /// call, whatever series is given.
        /// </summary>
        private void RemovePendingRequestsForSeries(ILoadDisplaySet series)
        {
            lock (_lockSeries)
            {
                for (int i = this.InternalPendingDocumentsToLoad[FileLoadSource.Disk].Count - 1; i >= 0; i--)
                {
                    if ((InternalPendingDocumentsToLoad[FileLoadSource.Disk][i].DocumentData == null)
                      || (InternalPendingDocumentsToLoad[FileLoadSource.Disk][i].DocumentData.SeriesInstanceUID == series.InstanceUID))
                    {
                        InternalPendingDocumentsToLoad[FileLoadSource.Disk].RemoveAt(i);
                    }
                }

                for (int i = this.InternalPendingDocumentsToLoad[FileLoadSource.Network].Count - 1; i >= 0; i--)
                {
                    if ((InternalPendingDocumentsToLoad[FileLoadSource.Network][i].DocumentData == null)
                      || (InternalPendingDocumentsToLoad[FileLoadSource.Network][i].DocumentData.SeriesInstanceUID == series.InstanceUID))
                    {
                        InternalPendingDocumentsToLoad[FileLoadSource.Network].RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Any source other than Disk or Network gets null here, so the caller goes on to the
        /// series scan.
        /// </summary>
        private DicomFileDocument GetNextPendingDocumentToLoad(FileLoadSource fs)
        {
            DicomFileDocument dfd = null;
            lock (_lockSeries)
            {
                switch (fs)
                {
                    case FileLoadSource.Disk:
                        {
                            dfd = this.GetNextPendingDocumentForFileLoadSource(FileLoadSource.Disk);
                        }
                        break;
                    case FileLoadSource.Network:
                        {
                            dfd = this.GetNextPendingDocumentForFileLoadSource(FileLoadSource.Network);
                        }
                        break;
                }
            }

            return dfd;
        }

        /// <summary>
        /// When the queue has entries, it prefers one that some foreground series reports as
        /// currently being processed. The foreground list is walked backwards from
        /// _foregroundSeriesIndex, wrapping from 0 to the last series, until a match or a full lap.
        /// Without a match the oldest queued entry, at position 0, is taken; either way the chosen
        /// entry leaves the queue.
        /// </summary>
        private DicomFileDocument GetNextPendingDocumentForFileLoadSource(FileLoadSource loadSourceType)
        {
            DicomFileDocument dfd = null;
            if (InternalPendingDocumentsToLoad[loadSourceType].Any())
            {
                Trace("GetNextPendingDocumentToLoad", "Got next pending disk load operation.");

                int index = 0;
                lock (_lockSeries)
                {
                    if (InternalForegroundSeries.Any())
                    {
                        // Both checks pull a cursor that is out of range, for example after series
                        // were removed, back to the last valid position before indexing.
                        if (_foregroundSeriesIndex < 0)
                        {
                            _foregroundSeriesIndex = InternalForegroundSeries.Count - 1;
                        }
                        if (_foregroundSeriesIndex > InternalForegroundSeries.Count - 1)
                        {
                            _foregroundSeriesIndex = InternalForegroundSeries.Count - 1;
                        }
                        // endIndex is -1 only before the first pass, so the body runs at least
                        // once and then records where the walk started.
                        int endIndex = -1;

                        // Example with three foreground series and _foregroundSeriesIndex 1:
                        // series 1, then 0 are checked, then the cursor wraps to 2; after that it
                        // is back at 1, equal to endIndex, and the loop stops. After a hit, the
                        // cursor is left one below the matching series, so the next call starts
                        // there.
                        while ((dfd == null) && (_foregroundSeriesIndex != endIndex))
                        {
                            if (endIndex == -1)
                            {
                                endIndex = _foregroundSeriesIndex;
                            }

                            // Entries that aren't a SeriesDocument are skipped, but they still
                            // advance the cursor.
                            SeriesDocument series = InternalForegroundSeries[_foregroundSeriesIndex--] as SeriesDocument;
                            if (series != null)
                            {
                                // index follows dfdTest's position in the queue, so the RemoveAt
                                // below removes exactly the matched entry.
                                index = 0;
                                foreach (DicomFileDocument dfdTest in InternalPendingDocumentsToLoad[loadSourceType])
                                {
                                    if (series.IsFileCurrentlyBeingProcessed(dfdTest))
                                    {
                                        dfd = dfdTest;
                                        break;
                                    }
                                    index++;
                                }
                            }

                            if (_foregroundSeriesIndex < 0)
                            {
                                _foregroundSeriesIndex = InternalForegroundSeries.Count - 1;
                            }
                        }
                    }
                }

                if (dfd == null)
                {
                    index = 0;
                    dfd = InternalPendingDocumentsToLoad[loadSourceType][index];
                }

                InternalPendingDocumentsToLoad[loadSourceType].RemoveAt(index);
            }
            return dfd;
        }

        /// <summary>
        /// Polls one candidate per pass, from newly added series first, then high-priority, then
        /// foreground, then background when CanLoadBackgroundSeries allows, all through the shared
        /// _seriesIndex. A candidate whose cache state suits fs is returned; one that doesn't is
        /// queued for the other source, and the search goes on. The result is null when no list
        /// yields a file, or when _seriesIndex returns to its value on entry.
        /// </summary>
        private DicomFileDocument GetNextDocumentToLoad(FileLoadSource fs)
        {
            DicomFileDocument dfd = null;
            uint firstSeriesChecked = this._seriesIndex;
            int indexUsed = -1;
            bool keepChecking = false;
            // Setting keepChecking to true is what ends this loop.
            while (!keepChecking)
            {
                DicomFileDocument dfdTest = null;
                lock (_lockSeries)
                {
                    Trace("GetNextDocumentToLoad", string.Format("Checking high priority series: Index {0} Count{1}", _seriesIndex, InternalForegroundSeries.Count));

                    // A hit in NewlyAddedSeries drops that series from the list, so each newly
                    // added series is served one file ahead of the rest. On a miss, the cursor is
                    // restored so that scan doesn't move the shared position.
                    uint saveSeriesIndex = this._seriesIndex;

                    dfdTest = this.GetNextSeriesDocument(this.NewlyAddedSeries, ref this._seriesIndex, out indexUsed);
                    if ((dfdTest != null) && (indexUsed != -1))
                    {
                        this._newlyAddedSeries.RemoveAt(indexUsed);
                    }

                    if (dfdTest == null)
                    {
                        this._seriesIndex = saveSeriesIndex;
                        dfdTest = this.GetNextSeriesDocument(this.HighPrioritySeries, ref this._seriesIndex, out indexUsed);
                    }
                    if (dfdTest == null)
                    {
                        Trace("GetNextDocumentToLoad", string.Format("Checking foreground series: Index {0} Count{1}", _seriesIndex, InternalForegroundSeries.Count));
                        dfdTest = this.GetNextSeriesDocument(this.InternalForegroundSeries, ref this._seriesIndex, out indexUsed);
                    }
                    if ((dfdTest == null) && this.CanLoadBackgroundSeries)
                    {
                        Trace("GetNextDocumentToLoad", string.Format("Checking background series: Index {0} Count{1}", _seriesIndex, InternalBackgroundSeries.Count));
                        dfdTest = this.GetNextSeriesDocument(this.InternalBackgroundSeries, ref this._seriesIndex, out indexUsed);
                    }
                }

                if (dfdTest == null)
                {
                    keepChecking = true;
                    continue;
                }

                // Example with fs Disk: a candidate with no file in the cache is added to the
                // Network queue and the loop polls the next series; a Network worker later gets it
                // first through GetNextPendingDocumentToLoad.
                bool fileCachedLocally = IsFileCachedLocally(dfdTest);
                switch (fs)
                {
                    case FileLoadSource.Disk:
                        {
                            if (fileCachedLocally)
                            {
                                Trace("GetNextDocumentToLoad", "Got next disk load operation.");
                                dfd = dfdTest;
                            }
                            else
                            {
                                InternalPendingDocumentsToLoad[FileLoadSource.Network].Add(dfdTest);
                            }
                        }
                        break;
                    case FileLoadSource.Network:
                        {
                            if (!fileCachedLocally)
                            {
                                Trace("GetNextDocumentToLoad", "Got next network load operation.");
                                dfd = dfdTest;
                            }
                            else
                            {
                                InternalPendingDocumentsToLoad[FileLoadSource.Disk].Add(dfdTest);
                            }
                        }
                        break;
                }

                // Stopping when the cursor is back at its starting value bounds the loop even if
                // every candidate was deferred. With one series and cursor 0, the cursor is 0
                // again after the first candidate, so a deferred candidate ends the call at once
                // with null.
                if ((dfd != null) || (this._seriesIndex == firstSeriesChecked))
                {
                    keepChecking = true;
                }
            }
            return dfd;
        }

        /// <summary>
        /// Round-robin over items: each series, starting at seriesIndex, is asked for its next file
        /// until one returns a document or the cursor completes a lap. seriesIndex is left just
        /// past the series tried last, wrapping to 0. indexUsed is the position that gave the
        /// document, or -1.
        /// </summary>
        private DicomFileDocument GetNextSeriesDocument(IEnumerable<ILoadDisplaySet> items, ref uint seriesIndex, out int indexUsed)
        {
            DicomFileDocument dfd = null;
            indexUsed = -1;

            if (items.Count() > 0)
            {
                // Example with three series and seriesIndex 5: the cursor resets to 0; if series 0
                // returns null and series 1 returns a file, indexUsed is 1 and seriesIndex ends at
                // 2. An empty list returns null and leaves seriesIndex unchanged.
                if (seriesIndex >= items.Count())
                {
                    seriesIndex = 0;
                }

                uint firstSeriesChecked = seriesIndex;

                do
                {
                    dfd = items.ElementAt((int)seriesIndex).GetNextFileToLoad();
                    if (dfd != null)
                    {
                        indexUsed = (int)seriesIndex;
                    }

                    seriesIndex = seriesIndex + 1;
                    if (seriesIndex >= items.Count())
                    {
                        seriesIndex = 0;
                    }
                }
                while ((dfd == null) && (seriesIndex != firstSeriesChecked));
            }

            return dfd;
        }

        // This routine is currently used only to pick the DicomDocument's load source.
        // It might make more sense to pick the load source using the IFilepathHandler GetFilepathResult method,
        // but that would probably break things.  In any case, this method makes it so studies are downloaded
        // from the network rather than redownloaded from disk, which is a much more frequent occurance.
        // This cuts download times substantially in some cases.
        private bool IsFileCachedLocally(DicomFileDocument dfd)
        {
            // A document with no parent, or with a parent of neither view-model type, gets an
            // empty path and counts as not cached, so a Disk request defers it and a Network
            // request takes it.
            StudyDocumentViewModel study = null;
            SeriesDocument seriesDoc = dfd.Parent;

            string filepath = string.Empty;
            if (seriesDoc != null)
            {
                if (seriesDoc is DatasetSeriesDocumentViewModel)
                {
                    study = ((DatasetSeriesDocumentViewModel)seriesDoc).Parent;
                }
                else if (seriesDoc is DisplaySetDocumentViewModel)
                {
                    study = ((DisplaySetDocumentViewModel)seriesDoc).Parent;
                }

                if (study != null)
                {
                    // The path is the cache folder built from patient group, patient ID and study
                    // UID, combined with a file name built from modality, series UID and instance
                    // number; File.Exists then checks that exact file.
                    filepath = Path.Combine(Meltavex.Libraries.DicomFileSystem.Instance.CreateCacheFolderName(study.Model.DocumentData.Patient.PatientGroup, ((Meltavex.Pacs.Documents.Models.Person<string>)study.Model.DocumentData.Patient).ID, (string)study.Model.DocumentData.StudyInstanceUID),
                      Meltavex.Libraries.DicomFileSystem.Instance.CreateFileName(seriesDoc.DocumentData.Modality, (string)dfd.DocumentData.SeriesInstanceUID, dfd.DocumentData.InstanceNumber));
                }
            }

            return ((filepath.Length > 0) && File.Exists(filepath));
        }

        /// <summary>
        /// Logs a verbose trace line, "method: message", through OnLogRequest while IsTracingEnabled
        /// is on.
        /// </summary>
        private void Trace(string method, string message)
        {
            // The check skips building the combined line and raising the log request, though the
            // callers' own string.Format arguments are still evaluated before the call.
            if (IsTracingEnabled)
            {
                OnLogRequest(new LogRequestEventArgs(string.Format("{0}: {1}", method, message), LogLevel.Verbose, null));
            }
        }
    }
}
