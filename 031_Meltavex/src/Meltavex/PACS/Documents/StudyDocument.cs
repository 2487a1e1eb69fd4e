/*
 * Represents one study as a document that owns its SeriesDocument children. It wraps a
 * PatientStudyDocumentData record and listens to each series' property changes, keeping its own
 * state, dirty flag and modality list in step with them. Load walks the series, loads each one
 * still Initialized and gathers failures into one AggregateException; CancelLoading can cut it
 * short through an AutoResetEvent. Code that locks both the Series object and individual series
 * takes the Series lock first. While suspendNotifications is set, the study neither raises
 * property changes nor marks itself dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Services;
using static Meltavex.Instrumentation.Logging;


namespace Meltavex.Pacs.Documents
{
    public class StudyDocument : DicomDocument
    {
        private PatientStudyDocumentData documentData = null;
        private ThreadSafeObservableCollection<SeriesDocument> seriesCollection = null;
        private ThreadSafeObservableCollection<string> modality = null;

        private bool suspendNotifications = false;
        /// <summary>
        /// State held before Load. CancelLoading restores it, and it is reset to Unknown when
        /// loading ends in Loaded.
        /// </summary>
        private DocumentState oldState = DocumentState.Unknown;
        /// <summary>
        /// Signalled by CancelLoading; created fresh on each Load and polled between series.
        /// </summary>
        private AutoResetEvent cancelTask = null;

        /// <summary>
        /// Static, so one setting applies to every StudyDocument in the process.
        /// </summary>
        private static bool allowSeriesLevelDICOMQuery = false;

        private EventHandler<ProgressChangedEventArgs> cancellingProgressChanged;

        public static bool AllowSeriesLevelDICOMQuery
        {
            get { return StudyDocument.allowSeriesLevelDICOMQuery; }
            set { StudyDocument.allowSeriesLevelDICOMQuery = value; }
        }

        public StudyDocument() : base()
        {
            this.State = DocumentState.New;
        }

        public StudyDocument(PatientStudyDocumentData documentData) : base()
        {
            if (documentData == null)
            {
                throw new ArgumentNullException("documentData");
            }

            this.DocumentData = documentData;
            this.State = DocumentState.Initialized;
            
            this.LoadStudy(this.DocumentData);
        }

        public StudyDocument(PatientStudyDocumentData documentData, IEnumerable<SeriesDocument> series) : this(documentData)
        {
            // Notifications are suspended while the given series are added, so building a study
            // from existing series neither leaves it dirty nor raises change events. A null
            // sequence adds nothing.
            this.suspendNotifications = true;

            if (series != null)
            {
                foreach (SeriesDocument s in series)
                {
                    this.AddSeries(s);
                }
            }

            this.suspendNotifications = false;
        }

        public PatientStudyDocumentData DocumentData
        {
            get
            {
                // A study created without data gets an empty record with a newly generated
                // StudyInstanceUID under the implementation root, so even a blank study has its
                // own UID.
                if (this.documentData == null)
                {
                    this.documentData = new PatientStudyDocumentData();
                    this.documentData.StudyInstanceUID = Uid.Generate(DicomData.ImplementationRoot);
                    this.documentData.PropertyChanged += new PropertyChangedEventHandler(this.studyKeyUpdated);
                }

                return this.documentData;
            }
            // Unlike SeriesDocument's setter, this one raises no change notifications; it only
            // moves the subscription from the old record to the new one.
            private set
            {
                if (value != this.documentData)
                {
                    if (this.documentData != null)
                    {
                        this.documentData.PropertyChanged -= new PropertyChangedEventHandler(this.studyKeyUpdated);
                    }

                    if ((this.documentData = value) != null)
                    {
                        this.documentData.PropertyChanged += new PropertyChangedEventHandler(this.studyKeyUpdated);
                    }
                }
            }
        }

        public override Uid InstanceUID
        {
            get { return this.DocumentData.StudyInstanceUID; }
            set { this.DocumentData.StudyInstanceUID = value; }
        }

        public IObservableEnumerable<string> Modalities
        {
            get { return this.Modality; }
        }

        public IObservableEnumerable<SeriesDocument> Series
        {
            // Returns the same object as SeriesCollection, so lock(this.Series) and the private
            // property guard one instance.
            get { return this.SeriesCollection; }
        }

        private bool allSeriesLoaded()
        {
            // True when every series is Loaded or Error, and true for an empty study. States
            // Loaded and Error give true, while Loaded and Loading stop at the second series and
            // give false.
            bool allLoaded = true;
            
            lock (this.Series)
            {
                foreach (SeriesDocument series in this.Series)
                {
                    // Each series is locked while its State is read, so the check cannot
                    // interleave with loadSeriesDocument, which holds the same lock across Load.
                    lock (series)
                    {
                        if (series.State != DocumentState.Loaded && series.State != DocumentState.Error)
                        {
                            allLoaded = false;
                            break;
                        }
                    }
                }
            }

            return allLoaded;
        }

        private ThreadSafeObservableCollection<string> Modality
        {
            get
            {
                if (this.modality == null)
                {
                    this.modality = new ThreadSafeObservableCollection<string>();
                }

                return this.modality;
            }
        }

        private ThreadSafeObservableCollection<SeriesDocument> SeriesCollection
        {
            get
            {
                if (this.seriesCollection == null)
                {
                    this.seriesCollection = new ThreadSafeObservableCollection<SeriesDocument>();
                }

                return this.seriesCollection;
            }
        }

        public void AddSeries(SeriesDocument series)
        {
            // A series already present, as judged by the collection's Contains, is rejected before
            // anything changes.
            if (this.SeriesCollection.Contains(series))
            {
                throw new ArgumentException("A SeriesDocument with the same InstanceUID already exists in the StudyDocument.");
            }

            this.SeriesCollection.Add(series);
            this.addSeriesToStudy(series);
        }

        public void RemoveSeries(SeriesDocument series)
        {
            // A series that is not present is ignored.
            if (this.SeriesCollection.Contains(series))
            {
                this.SeriesCollection.Remove(series);
                this.removeSeriesFromStudy(series);
            }
        }

        public void RemoveAllSeries()
        {
            lock (this.Series)
            {
                // Counts down because RemoveSeries takes the entry out of the collection, leaving
                // lower indices in place. The Series lock taken again inside by the same thread is
                // re-entered, which Monitor allows.
                for (int i = this.SeriesCollection.Count - 1; i >= 0; i--)
                {
                    this.RemoveSeries(this.SeriesCollection[i]);
                }
            }
        }

        public override Context GetContext()
        {
            // The study-level context has no patient names, and an empty accession or modality is
            // left out by StudyContext.
            return new StudyContext(DocumentData.Patient.PatientGroup, DocumentData.Patient.ID, DocumentData.AccessionNumber, DocumentData.StudyDate, DocumentData.Modality);
        }

        public override void Load()
        {
            if (this.State != DocumentState.Initialized)
            {
                throw new InvalidOperationException(DocumentInInvalidStateText(this.State));
            }

            try
            {
                List<Exception> exceptions = null;

                this.oldState = this.State;
               
                // A new unsignalled event each run, so a cancel from an earlier run does not stop
                // this one.
                this.cancelTask = new AutoResetEvent(false);
                
                this.State = DocumentState.Loading;

                lock (this.Series)
                {
                    foreach (SeriesDocument series in this.Series)
                    {
                        // WaitOne(0) tests the event without blocking. Once CancelLoading has
                        // signalled it, the remaining series are left unloaded.
                        if (this.cancelTask.WaitOne(0))
                        {
                            break;
                        }

                        try
                        {
                            this.loadSeriesDocument(series);
                        }
                        catch (Exception ex)
                        {
                            if (exceptions == null)
                            {
                                exceptions = new List<Exception>();
                            }

                            exceptions.Add(ex);
                        }
                    }
                }

                // Failures are thrown together after every series has been tried.
                if (exceptions != null)
                {
                    throw new AggregateException("Error loading series.", exceptions);
                }
            }
            finally
            {
                // Runs even while an exception propagates. An empty study, or one whose series all
                // ended Loaded or Error, becomes Loaded here; otherwise the state stays as the
                // loop left it.
                if (this.allSeriesLoaded())
                {
                    this.cancelTask = null;
                    this.oldState = DocumentState.Unknown;
                    this.State = DocumentState.Loaded;
                }
            }
        }

        public override void CancelLoading()
        {
            if (this.State != DocumentState.Loading)
            {
                throw new InvalidOperationException(DocumentInInvalidStateText(this.State));
            }

            // The event is set before the Series lock is taken. A Load loop holding that lock on
            // another thread therefore sees the signal at its next series, breaks and releases the
            // lock.
            if (this.cancelTask != null)
            {
                this.cancelTask.Set();

                List<Exception> exceptions = null;

                lock (this.Series)
                {
                    foreach (DicomDocument doc in this.Series)
                    {
                        try
                        {
                            lock (doc)
                            {
                                // Only series that are themselves Loading are cancelled. Failures
                                // are collected so that every series gets its cancel.
                                if (doc.State == DocumentState.Loading)
                                {
                                    doc.CancelLoading();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (exceptions == null)
                            {
                                exceptions = new List<Exception>();
                            }

                            exceptions.Add(ex);
                        }
                    }
                }

                // The earlier state is restored even when some series failed to cancel, and before
                // those failures are thrown.
                this.State = this.oldState;
                this.oldState = DocumentState.Unknown;

                if (exceptions != null)
                {
                    throw new AggregateException("Error occurred while canceling loading of series documents.", exceptions);
                }
            }
        }

        public bool Equals(StudyDocument doc)
        {
            // Two studies are equal only if the base comparison holds and their records have the
            // same Datasource by ==. Equals(DicomDocument) passes null for a non-study, which
            // gives false.
            return doc != null && base.Equals(doc) && DocumentData.Datasource == doc.DocumentData.Datasource;
        }

        public override bool Equals(DicomDocument doc)
        {
            return this.Equals(doc as StudyDocument);
        }

        public event EventHandler<ProgressChangedEventArgs> CancellingProgressChanged
        {
            add
            {
                EventHandler<ProgressChangedEventArgs> handler = this.cancellingProgressChanged;
                EventHandler<ProgressChangedEventArgs> cmp;

                do
                {
                    cmp = handler;
                    EventHandler<ProgressChangedEventArgs> nh = (EventHandler<ProgressChangedEventArgs>) Delegate.Combine(cmp, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ProgressChangedEventArgs>>(ref this.cancellingProgressChanged, nh, cmp);
                }
                while (handler != cmp);
            }
            remove
            {
                EventHandler<ProgressChangedEventArgs> handler = this.cancellingProgressChanged;
                EventHandler<ProgressChangedEventArgs> cmp;

                do
                {
                    cmp = handler;
                    EventHandler<ProgressChangedEventArgs> nh = (EventHandler<ProgressChangedEventArgs>) Delegate.Remove(cmp, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ProgressChangedEventArgs>>(ref this.cancellingProgressChanged, nh, cmp);
                } while (handler != cmp);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // While notifications are suspended, every change event of the study is dropped,
            // including the InstanceUID re-raise from studyKeyUpdated.
            if (!this.suspendNotifications)
            {
                base.OnPropertyChanged(propertyName);
            }
        }

        protected virtual void OnCancellingProgressChanged(int progressPercentage)
        {
            this.DispatchEvent<ProgressChangedEventArgs>(this.cancellingProgressChanged, new ProgressChangedEventArgs(progressPercentage, null));
        }

        private void studyKeyUpdated(object o, PropertyChangedEventArgs e)
        {
            // A UID change is re-raised as InstanceUID. Only HasKeyImages and IsTeachingFile mark
            // the study dirty, so other record changes leave IsDirty as it is.
            switch (e.PropertyName)
            {
                case "StudyInstanceUID" :
                    this.OnPropertyChanged("InstanceUID");
                break;

                case "HasKeyImages" :
                case "IsTeachingFile" :
                    if (!this.suspendNotifications)
                    {
                        this.IsDirty = true;
                    }
                break;
            }
        }

        private void seriesDocumentPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            SeriesDocument sd = o as SeriesDocument;

            // Routes the series' State, Parent and IsDirty changes; other property names are
            // ignored.
            switch (e.PropertyName)
            {
                case "State" :
                    this.checkSeriesStateProperty(sd);
                break;

                case "Parent" :
                    this.checkSeriesParentProperty(sd);
                break;

                case "IsDirty" :
                    this.checkSeriesIsDirtyProperty(sd);
                break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.State == DocumentState.Loading)
                {
                    this.CancelLoading();
                }

                // Counts down because RemoveSeries shrinks the collection. Each series is
                // unsubscribed and detached before it is disposed.
                for (int i = this.SeriesCollection.Count - 1 ; i >= 0 ; i--)
                {
                    SeriesDocument doc = this.SeriesCollection[i];
                    this.RemoveSeries(doc);
                    doc.Dispose();
                }

                if (this.modality != null)
                {
                    this.modality.Clear();
                    this.modality = null;
                }

                // Clearing the record unsubscribes studyKeyUpdated.
                this.DocumentData = null;
            }

            base.Dispose(disposing);
        }

        protected override DicomDocument CreateInstance()
        {
            return new StudyDocument();
        }

        protected override void SaveData()
        {
        }

        private void SaveSeriesData()
        {
            lock (this.Series)
            {
                List<Exception> exceptions = null;

                // Saves each series under its own lock, keeps going past failures and throws them
                // together at the end.
                foreach (DicomDocument doc in this.Series)
                {
                    try
                    {
                        lock (doc)
                        {
                            doc.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (exceptions == null)
                        {
                            exceptions = new List<Exception>();
                        }

                        exceptions.Add(ex);
                    }
                }

                if (exceptions != null)
                {
                    throw new AggregateException("Error saving series documents.", exceptions);
                }
            }
        }

        private void loadSeriesDocument(SeriesDocument doc)
        {
            lock (doc)
            {
                // Only Initialized series are loaded, and the study enters Loading first. The
                // series lock is held across Load.
                if (doc.State == DocumentState.Initialized)
                {
                    this.State = DocumentState.Loading;
                    doc.Load();
                }
            }
        }

        private void addSeriesToStudy(SeriesDocument doc)
        {
            lock (doc)
            {
                // Parent is set before the handler is attached, so this assignment never reaches
                // checkSeriesParentProperty.
                doc.Parent = this;
                doc.PropertyChanged += new PropertyChangedEventHandler(this.seriesDocumentPropertyChanged);
            }

            // A series added to a study that is already Loaded is loaded at once. This puts the
            // study back into Loading until checkSeriesStateProperty finds all series Loaded or
            // Error again.
            if (this.State == DocumentState.Loaded)
            {
                this.loadSeriesDocument(doc);
            }

            if (!this.suspendNotifications)
            {
                this.IsDirty = true;
            }

            this.UpdateModalitiesForSeries();
        }

        private void removeSeriesFromStudy(SeriesDocument doc)
        {
            lock (doc)
            {
                // The handler is detached before Parent is cleared. In the other order,
                // checkSeriesParentProperty would see the change, put Parent back and throw.
                doc.PropertyChanged -= new PropertyChangedEventHandler(this.seriesDocumentPropertyChanged);
                doc.Parent = null;
            }

            if (!this.suspendNotifications)
            {
                this.IsDirty = true;
            }

            this.UpdateModalitiesForSeries();
        }

        private void checkSeriesStateProperty(SeriesDocument doc)
        {
            // Each series State change re-runs the check, so the last series to finish turns the
            // study Loaded. For example, the study becomes Loaded when the third of three series
            // moves from Loading to Loaded.
            if (this.allSeriesLoaded())
            {
                this.oldState = DocumentState.Unknown;
                this.State = DocumentState.Loaded;
            }
        }

        private void checkSeriesParentProperty(SeriesDocument doc)
        {
            // Reverting raises another Parent change, which finds Parent equal to this and
            // returns, so the revert does not recurse before the exception is thrown.
            if (doc.Parent != this)
            {
                doc.Parent = this;
                throw new InvalidOperationException("SeriesDocument.Parent can not be changed while a member of a StudyDocument.");
            }
        }

        private void checkSeriesIsDirtyProperty(SeriesDocument doc)
        {
            // Only a series turning dirty is passed up; a series becoming clean never clears the
            // study's flag.
            if (!this.suspendNotifications && doc.IsDirty)
            {
                this.IsDirty = true;
            }
        }

        private void LoadStudy(PatientStudyDocumentData  docData)
        {
            this.suspendNotifications = true;

            this.suspendNotifications = false;
        }

        private void UpdateModalitiesForSeries()
        {
            // First collects the distinct modalities of the series in collection order.
            List<string> modalities = new List<string>();

            lock (this.Series)
            {
                foreach (SeriesDocument series in this.Series)
                {
                    lock (series)
                    {
                        if (!modalities.Contains(series.DocumentData.Modality))
                        {
                            modalities.Add(series.DocumentData.Modality);
                        }
                    }
                }
            }

            lock (this.Modalities)
            {
                // Reconciles the existing list in place. Walking backward, an entry still wanted
                // is kept and struck from the pending list, a stale one is removed, and whatever
                // is left pending is appended. Existing [CT, MR] with series modalities [MR, PT]
                // keeps MR, removes CT and appends PT, giving [MR, PT]. A repeated entry is kept
                // once, since its first match already struck it from the pending list.
                for (int i = this.Modality.Count - 1 ; i >= 0 ; i--)
                {
                    if (modalities.Contains(this.Modality[i]))
                    {
                        modalities.Remove(this.Modality[i]);
                    }
                    else
                    {
                        this.Modality.Remove(this.Modality[i]);
                    }
                }
            }

            foreach (string modality in modalities)
            {
                this.Modality.Add(modality);
            }
        }
    }
}
