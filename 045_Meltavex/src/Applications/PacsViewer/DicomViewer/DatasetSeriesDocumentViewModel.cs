/*
 * Tracks the image datasets of one series: it builds them from the study's data source, or from
 * the local cache when the cached copy is at least as new, and hands unloaded ones out one at a
 * time to loaders. LoadOld fills a working list and, for data sources other than DicomPatientData,
 * loads each document directly. It then reports the ones already loaded through
 * OnImageStatusChanged and queues the rest in _documentLoadQueue. GetNextDatasetToLoad moves each
 * dequeued document into FileLoadRequestsBeingProcessed, and OnDatasetPropertyChanged removes it
 * again once its State becomes Loaded. Each loaded dataset decrements the parent study's
 * NumImagesExpected, and the study model is set to Loaded when that count reaches zero. Cancel
 * sets ExitEvent and drains both the queue and the in-flight set, and the shared collections are
 * guarded by locking on the collection objects themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Meltavex.Common.DicomData;
using Meltavex.Instrumentation;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.ViewerDicomImaging;
using IAnnotationManager = Meltavex.Pacs.ViewerDicomImaging.IAnnotationManager;
using PresentationStateManager = Meltavex.Pacs.ViewerDicomImaging.PresentationStateManager;
using DicomFile = Meltavex.Libraries.Dicom.DicomFile;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IGraphicsRenderer = Meltavex.Pacs.ViewerDicomImaging.IGraphicsRenderer;
    using IPresentationStateManager = Meltavex.Pacs.ViewerDicomImaging.IPresentationStateManager;

    /// <summary>
    /// View model representing a series document.
    /// </summary>
    public class DatasetSeriesDocumentViewModel : SeriesDocument, IEnumerable, ILoadDisplaySet
    {

        #region Public Instance Fields

        /// <summary>
        /// Network I/O request processor.
        /// </summary>
        public static IRequestProcessor NetworkIORequestProcessor;

        #endregion Public Instance Fields

        #region Fields

        /// <summary>
        /// Certain threads, such as the initial series loader, hang while loading.  When they finally return, they poke into
        /// the series document and try to do some work; as part of this, they can decrement the image counter for the study
        /// and even set the study to a finished state.  This is a problem if the study has been reclaimed for other work;
        /// really, we need to kill these other threads, but that's a more nontrivial change.  For the time being, when 
        /// a document is reclaimed, setting this event will cause other documents to return immediately if the document hasn't
        /// yet finished loading,  preventing them from doing a decrement of the image counter.
        /// </summary>
        protected ManualResetEvent ExitEvent { get; set; }

        /// <summary>
        /// Event fired whenever there is a change in the study.
        /// </summary>
        public event DocumentChangedHandler DocumentChanged;

        /// <summary>
        /// The studies abstracted by this collection.
        /// </summary>
        private List<DatasetDocumentViewModel> _datasets = new List<DatasetDocumentViewModel>();

        /// <summary>
        /// The queue used to process image load requests.
        /// </summary>
        private Queue<DatasetDocumentViewModel> _documentLoadQueue = new Queue<DatasetDocumentViewModel>();

        /// <summary>
        /// The studies that are currently being loaded.
        /// </summary>
        private List<DicomDocument> _datasetsBeingLoaded = new List<DicomDocument>();

        /// <summary>
        /// The last control ID.
        /// </summary>
        private int _lastControlID = -1;

        /// <summary>
        /// The study model this document is tied to.
        /// </summary>
        private StudyDocumentViewModel _parent;


        /// <summary>
        /// True if we are currently cancelling an image load.
        /// </summary>
        private bool CancellingLoad = false;
        #endregion Fields

        #region PublicMembers

        /// <summary>
        /// Called whenever the document status has changed.
        /// </summary>
        /// <param name="sender">Document in question.</param>
        public delegate void DocumentChangedHandler(DicomDocument sender);

        #endregion PublicMembers

        #region Properties

        /// <summary>
        /// Control ID from the last plug-in that activated a container.
        /// </summary>
        public int LastControlID
        {
            get
            {
                return _lastControlID;
            }

            set
            {
                // Stores the ID and raises PropertyChanged only when the value actually differs,
                // so assigning the same ID again is silent.
                if (value != _lastControlID)
                {
                    _lastControlID = value;

                    OnPropertyChanged("LastControlID");
                }
            }
        }

        /// <summary>
        /// The study this document is parented to.
        /// </summary>
        public StudyDocumentViewModel Parent
        {
            get
            {
                return _parent;
            }

            set
            {
                // Keeps base.Parent in step with the wrapped study model; a null study clears both
                // references.
                _parent = value;

                if (_parent == null)
                {
                    base.Parent = null;
                }
                else
                {
                    base.Parent = _parent.Model;
                }
            }
        }

        /// <summary>
        /// The number of times this document is visible.
        /// </summary>
        private long _visibleRefCount = 0;

        /// <summary>
        /// Indicates whether the document is currently visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                // Visibility is reference-counted: any positive count means visible, so several
                // views can show the document at once.
                return _visibleRefCount > 0;
            }
            set
            {
                // Each true adds one and each false removes one; for example true, true, false
                // leaves the count at 1, still visible, and raises no notification.
                bool oldValue = Visible;

                if (value)
                {
                    Interlocked.Increment(ref this._visibleRefCount);
                }
                else
                {
                    Interlocked.Decrement(ref this._visibleRefCount);

                    // Clamps the count at zero so an unmatched false does not leave a negative
                    // count that a later true would fail to lift above zero.
                    if (this._visibleRefCount < 0)
                    {
                        this._visibleRefCount = 0;
                    }
                }

                // PropertyChanged fires only when the count crosses between zero and one, not on
                // every increment or decrement.
                if (Visible != oldValue)
                {
                    OnPropertyChanged("Visible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the presentation state manager.
        /// </summary>
        /// <value>
        /// The presentation state manager.
        /// </value>
        public IPresentationStateManager PresentationStateManager { get; set; }

        /// <summary>
        /// Gets or sets the annotation manager.
        /// </summary>
        /// <value>
        /// The annotation manager.
        /// </value>
        public IAnnotationManager AnnotationManager { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="study">Reference to study document.</param>
        /// <param name="row">Series row from database.</param>
        public DatasetSeriesDocumentViewModel(StudyDocumentViewModel study, SeriesStudyInfo row)
            : base(new SeriesDocumentData(row, study.Model.DocumentData.Datasource))
        {
            base.Parent = study.Model;
            // The Parent setter stores the study view model and also points base.Parent at
            // study.Model.
            this.Parent = study;

            // ExitEvent starts unset; Cancel sets it and nothing here resets it, so once set it
            // stays set for this document.
            ExitEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Builds a series with no database row; only the parent links and ExitEvent are set up.
        /// </summary>
        public DatasetSeriesDocumentViewModel(StudyDocumentViewModel study)
        {
            base.Parent = study.Model;
            this.Parent = study;

            ExitEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Builds the series from the header of a single DICOM file and marks it Loaded at once,
        /// since no dataset rows are fetched.
        /// </summary>
        public DatasetSeriesDocumentViewModel(StudyDocument study, DicomFile dataset)
        {
            base.Parent = study;

            ExitEvent = new ManualResetEvent(false);

            string seriesInstanceUID = null;
            // The header values are read into local strings, and any that are absent stay null.
            dataset.GetString((DicomDataset.Tag)0x0020000E, ref seriesInstanceUID);
            this.InstanceUID = new Uid(seriesInstanceUID);

            string seriesDescription = null;
            dataset.GetString((DicomDataset.Tag)0x0008103E, ref seriesDescription);

            string seriesNumber = null;
            dataset.GetString((DicomDataset.Tag)0x00200011, ref seriesNumber);

            string modality = null;
            dataset.GetString((DicomDataset.Tag)0x00080060, ref modality);

            base.DocumentData.StudyInstanceUID = study.InstanceUID;
            base.DocumentData.SeriesDescription = seriesDescription;
            // int.Parse throws when the series number is missing or not numeric, which aborts
            // construction.
            base.DocumentData.SeriesNumber = int.Parse(seriesNumber);
            base.DocumentData.Modality = modality;
            base.State = DocumentState.Loaded;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>An IEnumerator.</returns>
        public IEnumerator GetEnumerator()
        {
            lock (this._datasets)
            {
                return this._datasets.GetEnumerator();
            }
        }

        /// <summary>
        /// Adds the image document.
        /// </summary>
        /// <param name="dataset">The image doc.</param>
        public void AddDatasetDocument(DatasetDocumentViewModel dataset)
        {
            // Adds the dataset only when it is not already present, so repeated calls leave a
            // single entry.
            if (!_datasets.Contains(dataset))
            {
                this._datasets.Add(dataset);
            }
        }

        #endregion Public Methods

        #region Destructors

        protected override void Dispose(bool disposing)
        {
            // Cancel runs first: it sets ExitEvent so late-returning loaders stop adding datasets,
            // and it cancels the queued and in-flight loads.
            this.Cancel();

            lock (this._documentLoadQueue)
            {
                foreach (var document in this._documentLoadQueue)
                {
                    document.Dispose();
                }

                this._documentLoadQueue.Clear();
            }

            lock (this._datasets)
            {
                // Disposes every dataset owned by the series and then empties the list.
                foreach (var document in this._datasets)
                {
                    document.Dispose();
                }

                this._datasets.Clear();
            }

            lock (this.FileLoadRequestsBeingProcessed)
            {
                foreach (var document in this.FileLoadRequestsBeingProcessed)
                {
                    ((DicomFileDocument)document).Dispose();
                }

                this.FileLoadRequestsBeingProcessed.Clear();
            }
            
            // Base disposal runs only after all children have been released.
            base.Dispose(disposing);
        }

        #endregion Destructors

        protected virtual void OnDocumentChanged()
        {
            // Does nothing when there are no subscribers; otherwise this series is passed as the
            // sender.
            if (this.DocumentChanged != null)
            {
                this.DocumentChanged(this);
            }
        }

        public void Cancel()
        {
            // The original state is captured so it can be restored once the children have been
            // cancelled.
            DocumentState originalState = this.State;

            // Stays set afterwards, so from now on OnImageStatusChanged no longer adds datasets to
            // _datasets.
            this.ExitEvent.Set();

            // While this flag is true, GetNextDatasetToLoad returns null and
            // OnDatasetPropertyChanged ignores child state changes raised during the cancellation.
            this.CancellingLoad = true;

            this.State = DocumentState.Cancelling;

            this.CancelChildren();

            this.CancellingLoad = false;

            this.State = originalState;
        }

        public void LoadOld()
        {
            // Takes the parent study's data source when this series has none of its own.
            if (base.DocumentData.Datasource == null && this.Parent != null && this.Parent.Model.DocumentData.Datasource != null)
            {
                base.DocumentData.Datasource = this.Parent.Model.DocumentData.Datasource;
            }

            try
            {
                base.State = DocumentState.Loading;

                // Previous contents are cleared so a reload does not keep datasets from an earlier
                // load.
                lock (this._datasets)
                {
                    this._datasets.Clear();
                }

                lock (this._documentLoadQueue)
                {
                    this._documentLoadQueue.Clear();
                }

                var datasets = new List<DicomFileDocument>();

                List<DatasetsSeriesInfo> series = null;
                // Queries the dataset rows for this series from the study's data source; the call
                // blocks until it finishes and rethrows request errors, and series stays null
                // unless the request completes.
                DelegateRequest request = new DelegateRequest(() => this.Parent.Model.DocumentData.Datasource.PatientData.ReadDatasets(this.InstanceUID));
                this.DoSynchronousRemotingRequest(request);

                if (request.State == RequestState.Completed)
                {
                    series = request.StateData as List<DatasetsSeriesInfo>;
                }                

                // The cache path is used only when the study is marked cached and the cache data
                // source exists and is not Unavailable.
                if (this.Parent.Cached && Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource != null && Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource.Status != DataSourceStatus.Unavailable)
                {
                    List<DatasetsSeriesInfo> datasetContents = null;
                    request = new DelegateRequest(() => Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource.PatientData.ReadDatasets(this.InstanceUID));
                    this.DoSynchronousRemotingRequest(request);

                    if (request.State == RequestState.Completed)
                    {
                        datasetContents = request.StateData as List<DatasetsSeriesInfo>;
                    }

                    foreach (var datasetRow in series)
                    {
                        // Matches the cached row by Series against the remote row's ID;
                        // SingleOrDefault throws if more than one cached row matches.
                        var contentRow = datasetContents.Where(dataset => dataset.Series == datasetRow.ID).SingleOrDefault();

                        // The cached row wins when its Version is at least the remote one: cached
                        // 3 against remote 2 uses the cache, cached 1 against remote 2 uses the
                        // remote row, and no cached row uses the remote row.
                        var usingCachedRow = contentRow != null && contentRow.Version >= datasetRow.Version;

                        var document = new DatasetDocumentViewModel(
                            this,
                            usingCachedRow ? contentRow : datasetRow,
                            usingCachedRow
                       );

                        datasets.Add(document);

                        // Each child shares the series' annotation and presentation state
                        // managers.
                        document.AnnotationManager = this.AnnotationManager;
                        document.PresentationStateManager = this.PresentationStateManager;
                    }
                }
                else
                {
                    foreach (DatasetsSeriesInfo datasetRow in series)
                    {
                        var dataset = new DatasetDocumentViewModel(this, datasetRow);
                        datasets.Add(dataset);

                        dataset.AnnotationManager = this.AnnotationManager;
                        dataset.PresentationStateManager = this.PresentationStateManager;
                    }
                }

                this.Trace("LoadOld",
                    string.Format("Document load queue count for series: {0} - {1}.",
                     this._documentLoadQueue.Count,
                     this.ToString()
                   ));

                // For data sources other than DicomPatientData, each document is loaded here in
                // order. ExitEvent is polled with a zero timeout before each one and the loop
                // stops as soon as it is set. For DicomPatientData sources, documents stay
                // unloaded and are queued below.
                if (!(this.DocumentData.Datasource.PatientData is DicomPatientData))
                {
                    foreach (DicomFileDocument dataset in datasets)
                    {
                        if (this.ExitEvent.WaitOne(0))
                        {
                            this.Trace("LoadOld",
                                string.Format("Exit event set during load for series: {0}.",
                                 this.ToString()
                               ));
                            break;
                        }
                        dataset.Load();
                    }
                }

                foreach (var dataset in datasets)
                {
                    // Documents that are already loaded are reported now, which counts them
                    // against the study's expected total, and the rest wait in the queue for
                    // GetNextDatasetToLoad.
                    if (dataset.State == DocumentState.Loaded)
                    {
                        this.OnImageStatusChanged(dataset, dataset.State);
                    }
                    else
                    {
                        this._documentLoadQueue.Enqueue(dataset as DatasetDocumentViewModel);
                    }
                    // Every document is subscribed, loaded or not, so later State changes reach
                    // this series.
                    dataset.PropertyChanged += OnDatasetPropertyChanged;
                }

                datasets.Clear();
            }
            catch (Exception exception)
            {
                // Marks the series Error and wraps the original exception; the finally block below
                // still runs.
                base.State = DocumentState.Error;
                throw new ApplicationException(Strings.SeriesDocument0007, exception);
            }
            finally
            {
                // Runs on success and on failure alike: the series becomes Loaded only when
                // nothing is left queued, and DocumentChanged is always raised.
                if (this._documentLoadQueue.Count == 0)
                {
                    base.State = DocumentState.Loaded;
                }

                this.OnDocumentChanged();
            }
        }

        public override void CancelLoading()
        {
            // Cancelling a load is the same operation as Cancel, including setting ExitEvent.
            this.Cancel();
        }

        public void Draw(IGraphicsRenderer g, Rectangle clientRect, Rectangle destRect, Rectangle imageRect, List<string> datasetUIDs, int frame, FindingPartType partToDisplay)
        {
            // Passes the same arguments to every dataset; choosing which UIDs, frame and part to
            // render is left to each dataset's Draw.
            foreach (DatasetDocumentViewModel dataset in this._datasets)
            {
                dataset.Draw(g, clientRect, destRect, imageRect, datasetUIDs, frame, partToDisplay);
            }
        }

        public override Instrumentation.Logging.Context GetContext()
        {
            // The logging context combines the parent study's patient and study fields with this
            // series' modality, so Parent must be set.
            return new SeriesContext
            {
                PatientGroup = this.Parent.Model.DocumentData.Patient.PatientGroup,
                PatientID = this.Parent.Model.DocumentData.Patient.ID,
                PatientFirstName = this.Parent.Model.DocumentData.Patient.FirstName,
                PatientLastName = this.Parent.Model.DocumentData.Patient.LastName,
                Accession = this.Parent.Model.DocumentData.AccessionNumber,
                StudyDate = this.Parent.Model.DocumentData.StudyDate,
                Modality = this.DocumentData.Modality
            };
        }

        public int NumExpectedImages
        {
            get
            {
                // Reports 0 when there is no DocumentData rather than throwing.
                return (this.DocumentData != null) ? this.DocumentData.NumberOfFiles : 0;
            }
        }

        /// <summary>
        /// Adds a new image document to this series document
        /// </summary>
        /// <param name="datasetDoc"></param>
        /// <returns>Whether this was the first image to be added to this series</returns>
        public bool AddDataset(DatasetDocumentViewModel datasetDoc)
        {
            // Returns true only when the dataset was newly added; a duplicate leaves the list
            // unchanged.
            if (!this._datasets.Contains(datasetDoc))
            {
                _datasets.Add(datasetDoc);
                return true;
            }

            return false;
        }
        

        /// <summary>
        /// Does the same hand-off as GetNextDatasetToLoad but without the CancellingLoad check; it
        /// returns null when the queue is empty.
        /// </summary>
        DicomFileDocument ILoadDisplaySet.GetNextFileToLoad()
        {
            DicomFileDocument nextDoc = null;
            lock (this._documentLoadQueue)
            {
                if (this._documentLoadQueue.Count > 0)
                {
                    nextDoc = this._documentLoadQueue.Dequeue();
                    // The in-flight lock is taken while the queue lock is held, so a dequeued
                    // document is never outside both collections as seen by other lock holders.
                    lock (this.FileLoadRequestsBeingProcessed)
                    {
                        this.FileLoadRequestsBeingProcessed.Add(nextDoc);
                        this.Trace("GetNextDatasetToLoad",
                            string.Format("Number of pending load requests: {0}.",
                            this.FileLoadRequestsBeingProcessed.Count
                        ));
                    }
                }
            }
            return nextDoc;
        }
        public ILoadDatasetDocument GetNextDatasetToLoad()
        {
            DicomFileDocument nextDoc = null;
            // Hands out nothing while a cancellation is in progress, and nothing when the queue is
            // empty.
            if (!CancellingLoad)
            {
                lock (this._documentLoadQueue)
                {
                    if (this._documentLoadQueue.Count > 0)
                    {
                        nextDoc = this._documentLoadQueue.Dequeue();
                        lock (this.FileLoadRequestsBeingProcessed)
                        {
                            this.FileLoadRequestsBeingProcessed.Add(nextDoc);
                            this.Trace("GetNextDatasetToLoad",
                                string.Format("Number of pending load requests: {0}.",
                                this.FileLoadRequestsBeingProcessed.Count
                            ));
                        }
                    }
                }
            }
            // The document has already moved into the in-flight set even if this cast yields null.
            return nextDoc as ILoadDatasetDocument;
        }

        protected void OnDatasetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DicomDocument doc = sender as DicomDocument;
            // Reacts only to State changes and ignores them during cancellation. Other states are
            // forwarded too, but OnImageStatusChanged acts only on Loaded.
            if (!CancellingLoad)
            {
                switch (e.PropertyName)
                {
                    case "State":

                        if (doc.State == DocumentState.Loaded)
                        {
                            this.Trace(string.Format("Document finished loading: {0}.", doc.ToString()));
                            // A finished document leaves the in-flight set, so that set holds only
                            // documents still loading.
                            lock (FileLoadRequestsBeingProcessed)
                            {
                                if (FileLoadRequestsBeingProcessed.Contains(doc)) FileLoadRequestsBeingProcessed.Remove(doc);
                            }
                        }
                        this.OnImageStatusChanged(doc, doc.State);
                        break;
                }
            }
        }

        protected override void SaveData()
        {
            var wasDirty = this.IsDirty;
            // Saving the series means saving each of its datasets.
            this.SaveChildren();
        }

        private void SaveChildren()
        {
            if (this._datasets == null) return;
            var indexesToRemove = new List<int>();
            for (int i=0; i< this._datasets.Count; i++)
            {
                DatasetDocumentViewModel ds = this._datasets[i];
                // Null entries are recorded and removed after the loop so the indexes stay valid
                // while iterating.
                if (ds == null)
                {
                    indexesToRemove.Add(i);
                    Instrumentation.Logging.Default.Verbose("Encountered null dataset in DatasetSeriesDocumentViewModel");
                    continue;
                }
                
                // Datasets that failed to load are left unsaved.
                if (ds.LoadException != null)
                {
                    continue;
                }
                ((DicomDocument)ds).Save();
            }

            // Removing from the highest index down keeps the lower indexes valid; for nulls at 1
            // and 3, 3 is removed first, then 1.
            indexesToRemove.Reverse();
            foreach(var index in indexesToRemove)
            {
                this._datasets.RemoveAt(index);
            }
        }


        /// <summary>
        /// Calls the remote server synchronously.
        /// </summary>
        /// <param name="r">Request parameters.</param>
        private void DoSynchronousRemotingRequest(IRequest r)
        {
            // Blocks the calling thread until the request's Completed event fires.
            AutoResetEvent blockingEvent = new AutoResetEvent(false);
            r.Completed += new System.ComponentModel.AsyncCompletedEventHandler((sender, e) =>
            {
                blockingEvent.Set();
            });

            // Uses the shared static processor, which must be assigned before any series loads.
            DatasetSeriesDocumentViewModel.NetworkIORequestProcessor.SubmitRequest(r);
            blockingEvent.WaitOne();

            // Only the Error state rethrows its stored exception; other unfinished states return
            // normally and callers check request.State themselves.
            if (r.State == RequestState.Error)
            {
                throw (r.StateData as Exception);
            }
        }

        protected void CancelChildren()
        {
            int numCancelled = 0;

            // Both the queue and the in-flight set are copied into this list and cleared under
            // their own locks, so loaders see nothing left to take.
            var documents = new List<DicomFileDocument>();

            List<Exception> exceptions = null;

            if (this._documentLoadQueue != null)
            {
                lock (this._documentLoadQueue)
                {
                    foreach (var doc in this._documentLoadQueue)
                    {
                        documents.Add(doc);
                    }

                    this._documentLoadQueue.Clear();
                }
            }

            if (this.FileLoadRequestsBeingProcessed != null)
            {
                lock (this.FileLoadRequestsBeingProcessed)
                {
                    foreach (DicomFileDocument doc in this.FileLoadRequestsBeingProcessed)
                    {
                        documents.Add(doc);
                    }

                    this.FileLoadRequestsBeingProcessed.Clear();
                }
            }
            lock (this._datasets)
            {
                foreach (var doc in documents)
                {
                    // A failure on one document is recorded and the loop carries on, so every
                    // document gets a cancel attempt.
                    try
                    {
                        if (doc != null)
                        {
                            doc.CancelLoading();
                        }
                    }
                    catch (Exception exception)
                    {
                        if (exceptions == null) exceptions = new List<Exception>();

                        exceptions.Add(exception);
                    }
                    finally
                    {
                        ++numCancelled;

                        // Reports percent done after each attempt, for example 3 of 4 gives 75;
                        // with no documents the loop is skipped and only the final 100 is
                        // reported.
                        this.OnCancellingProgressChanged((int)((((float)numCancelled) / ((float)documents.Count)) * 100.0));
                    }
                }

                this.OnCancellingProgressChanged(100);

                if (exceptions != null)
                {
                    // After all attempts, the collected failures are thrown together as one
                    // flattened AggregateException.
                    AggregateException aggregateEx = new AggregateException(exceptions);

                    throw aggregateEx.Flatten();
                }
            }
        }


        /// <summary>
        /// An event to be called from the imageDocVM based on its status changing,
        /// Here so that we can do things to the series or study after it's loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="status"></param>
        protected void OnImageStatusChanged(DicomDocument sender, DocumentState status)
        {
            // The cast runs before the status check, so a sender that is not a
            // DatasetDocumentViewModel throws even for non-Loaded states.
            DatasetDocumentViewModel imageDoc = (DatasetDocumentViewModel)sender;

            if (status != DocumentState.Loaded) return;


            // After ExitEvent is set, loaded datasets are no longer added to this series, but they
            // are still counted below.
            if (!ExitEvent.WaitOne(0, false))
            {
                AddDataset(imageDoc);
            }

            // A load exception is logged with the dataset's context, and the dataset still counts
            // as finished.
            if (imageDoc.LoadException != null)
            {
                Instrumentation.Logging.Default.Error(string.Format(Strings.StudyLoader0001, imageDoc.FileName),
                    imageDoc.LoadException, imageDoc.GetContext());
            }

            // Atomically decrements the study-wide counter shared by all series; with 3 expected,
            // the third loaded image brings it to 0 and marks the study model Loaded.
            if (Interlocked.Decrement(ref imageDoc.Series.Parent.NumImagesExpected) <= 0)
            {
                imageDoc.Series.Parent.Model.State = DocumentState.Loaded;
            }
        }
    }
}
