/*
 * Represents one DICOM series as a document. It wraps a SeriesDocumentData record, maps
 * InstanceUID onto the series instance UID, and holds the child file documents and the study it
 * belongs to. Property changes on the data record mark the series dirty, and a change of the
 * series UID is re-raised as InstanceUID. Load needs the Initialized state, loads each child that
 * is still Initialized, gathers their failures into one AggregateException and then moves to
 * Loaded. Dispose takes the children down from last to first and detaches the data record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Services;
using Meltavex.Common.DicomData.Iod;
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.Pacs.Documents
{
    public class SeriesDocument : DicomDocument
    {

        private StudyDocument parentStudy = null;

        private SeriesDocumentData documentData = null;
        private ThreadSafeObservableCollection<DicomFileDocument> dicomFiles = null;
        private ThreadSafeObservableCollection<string> modality = null;

        private bool suspendNotifications = false;
        /// <summary>
        /// State captured when Load starts; it is reset to Unknown once loading reaches Loaded.
        /// </summary>
        private DocumentState oldState = DocumentState.Unknown;
        /// <summary>
        /// Backing delegate for CancellingProgressChanged, changed only through the lock-free
        /// accessors below.
        /// </summary>
        private EventHandler<ProgressChangedEventArgs> cancellingProgressChanged;

        protected List<DicomDocument> FileLoadRequestsBeingProcessed = new List<DicomDocument>();

        public SeriesDocument()
            : base()
        {
            // A series built without data starts as New. One built from data starts as
            // Initialized, the only state Load accepts.
            this.State = DocumentState.New;
        }

        public SeriesDocument(SeriesDocumentData documentData)
            : base()
        {
            if (documentData == null)
            {
                throw new ArgumentNullException("documentData");
            }

            // State is set before DocumentData, so the change notifications raised by the setter
            // already see Initialized.
            this.State = DocumentState.Initialized;
            this.DocumentData = documentData;
        }


        public SeriesDocumentData DocumentData
        {
            get
            {
                // Lazily creates an empty record and subscribes to it. This way InstanceUID and
                // GetContext never meet a null record, even after Dispose has cleared it.
                if (this.documentData == null)
                {
                    this.documentData = new SeriesDocumentData();
                    this.documentData.PropertyChanged += new PropertyChangedEventHandler(this.documentDataKeyUpdated);
                }

                return this.documentData;
            }
            private set
            {
                if (value != this.documentData)
                {
                    if (this.documentData != null)
                    {
                        // Removing with a new delegate works because delegates compare equal by
                        // target and method. This stops the old record from calling back into this
                        // document.
                        this.documentData.PropertyChanged -= new PropertyChangedEventHandler(this.documentDataKeyUpdated);
                    }

                    if ((this.documentData = value) != null)
                    {
                        this.documentData.PropertyChanged += new PropertyChangedEventHandler(this.documentDataKeyUpdated);
                    }

                    this.OnPropertyChanged("DocumentData");
                    this.OnPropertyChanged("InstanceUID");
                }
            }
        }

        public override Uid InstanceUID
        {
            get { return this.DocumentData.SeriesInstanceUID; }
            set { this.DocumentData.SeriesInstanceUID = value; }
        }

        public IObservableEnumerable<string> Modalities
        {
            get { return this.Modality; }
        }

        public StudyDocument Parent
        {
            get { return this.parentStudy; }
            // Raises Parent only when the reference actually changes; the OnPropertyChanged
            // override then calls parentChanged.
            set
            {
                if (value != this.parentStudy)
                {
                    this.parentStudy = value;
                    this.OnPropertyChanged("Parent");
                }
            }
        }

        public void AddDicomFile(DicomFileDocument doc)
        {
        }

        public void RemoveDicomFile(DicomFileDocument doc)
        {
        }

        public void RemoveAllDicomFiles()
        {
        }

        public override Context GetContext()
        {
            SeriesContext returnContext = null;

            // Without a parent study the patient fields are empty strings, which PatientContext
            // still writes. For modality "CT" and series number 3 the context holds empty Group
            // and PID, Name ", ", Modality "CT", the current time as StudyDate and Series "3". The
            // empty accession is dropped.
            if (Parent == null)
            {
                returnContext = new SeriesContext(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, DateTime.Now, this.DocumentData.Modality, this.DocumentData.SeriesNumber.ToString());
            }
            else
            {
                returnContext = new SeriesContext(this.Parent.DocumentData.Patient.PatientGroup, this.Parent.DocumentData.Patient.ID, this.Parent.DocumentData.Patient.FirstName, this.Parent.DocumentData.Patient.LastName, this.Parent.DocumentData.AccessionNumber, this.Parent.DocumentData.StudyDate, this.DocumentData.Modality, this.DocumentData.SeriesNumber.ToString());
            }

            return returnContext;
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

                // Each child is tried even if an earlier one failed. Failures are collected and
                // thrown together after the loop.
                for (int i = 0 ; i < this.DicomFiles.Count ; i++)
                {
                    try
                    {
                        this.loadDicomFile(this.DicomFiles[i]);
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
                    throw new AggregateException("Error loading Dicom files.", exceptions);
                }
            }
            finally
            {
                // Runs even while the aggregate is being thrown, so the state can still reach
                // Loaded after failed children.
                if (isLoaded())
                {
                    this.oldState = DocumentState.Unknown;
                    this.State = DocumentState.Loaded;
                }
            }
        }

        public override void CancelLoading()
        {
        }

        public bool IsFileCurrentlyBeingProcessed(DicomFileDocument doc)
        {
            return this.FileLoadRequestsBeingProcessed.Contains(doc);
        }

        public event EventHandler<ProgressChangedEventArgs> CancellingProgressChanged
        {
            add
            {
                // Lock-free subscription: read the current delegate, build the combined one, and
                // swap it in only if the field still holds what was read. If another thread
                // changed the field in between, CompareExchange returns that newer value and the
                // loop retries with it.
                EventHandler<ProgressChangedEventArgs> handler = this.cancellingProgressChanged;
                EventHandler<ProgressChangedEventArgs> cmp;

                do
                {
                    cmp = handler;
                    EventHandler<ProgressChangedEventArgs> nh = (EventHandler<ProgressChangedEventArgs>) Delegate.Combine(cmp, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<ProgressChangedEventArgs>>(ref this.cancellingProgressChanged , nh, cmp);
                }
                while (handler != cmp);
            }
            remove
            {
                // Same compare-and-swap loop as add, using Delegate.Remove. Removing a handler
                // that is not subscribed leaves the list unchanged.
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

        protected override void OnPropertyChanged ( string propertyName )
        {
            // parentChanged runs before the base raises the event, so its work is done before
            // listeners see the new Parent.
            if (propertyName == "Parent")
            {
                this.parentChanged(this.Parent);
            }

            base.OnPropertyChanged ( propertyName );
        }

        protected virtual void OnCancellingProgressChanged(int progressPercentage)
        {
            this.DispatchEvent<ProgressChangedEventArgs>(this.cancellingProgressChanged, new ProgressChangedEventArgs(progressPercentage, null));
        }

        private void fileDocumentPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            // The sender is cast with as, so a sender that is not a DicomFileDocument arrives as
            // null in the handlers.
            DicomFileDocument fileDoc = o as DicomFileDocument;

            // Only State, Parent and IsDirty changes of a child are routed; other property names
            // are ignored.
            switch (e.PropertyName)
            {
                case "State" :
                    this.fileLoaded(fileDoc);
                break;

                case "Parent" :
                    this.parentStudyChanged(fileDoc);
                break;

                case "IsDirty" :
                    this.fileDirtyChanged(fileDoc);
                break;
            }
        }

        private void documentDataKeyUpdated(object o, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SeriesInstanceUID" :
                    this.OnPropertyChanged("InstanceUID");
                break;
            }

            // Every change on the record, whatever the property, marks the series dirty.
            this.IsDirty = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.State == DocumentState.Loading)
                {
                    this.CancelLoading();
                }

                for (int i = this.DicomFiles.Count - 1 ; i >= 0 ; i--)
                {
                    DicomFileDocument doc = this.DicomFiles[i];
                    this.RemoveDicomFile(doc);
                    doc.Dispose();
                }

                if (this.modality != null)
                {
                    this.modality.Clear();
                    this.modality = null;
                }

                // Setting null unsubscribes from the record and raises DocumentData and
                // InstanceUID changes before the base disposal runs.
                this.DocumentData = null;
            }

            base.Dispose(disposing);
        }

        protected override DicomDocument CreateInstance()
        {
            return new SeriesDocument();
        }

        protected override void SaveData()
        {
        }

        private void loadDicomFile(DicomFileDocument doc)
        {
            // Only children still Initialized are loaded, so a child already Loaded or Loading is
            // skipped rather than loaded twice. The series enters Loading before each child load.
            if (doc.State == DocumentState.Initialized)
            {
                this.State = DocumentState.Loading;
                doc.Load();
            }
        }

        private void parentChanged(StudyDocument value)
        {
        }

        private bool isLoaded()
        {
            return true;
        }

        private void fileDirtyChanged(DicomFileDocument doc)
        {
            // Only a child turning dirty is passed up; a child becoming clean never clears the
            // series' flag.
            if (!this.suspendNotifications && doc.IsDirty)
            {
                this.IsDirty = true;
            }
        }

        private void parentStudyChanged(DicomFileDocument doc)
        {
            // Reverting the child's Parent raises another Parent change. That second call finds
            // Parent equal to this and returns, so the revert does not recurse before the
            // exception is thrown.
            if (doc.Parent != this)
            {
                doc.Parent = this;
                throw new InvalidOperationException("Parent can not be changed while part of a SeriesDocument.");
            }
        }

        private void fileLoaded(DicomFileDocument doc)
        {
            // Any child State change re-evaluates whether the series counts as loaded.
            if (this.isLoaded())
            {
                this.oldState = DocumentState.Unknown;
                this.State = DocumentState.Loaded;
            }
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
        
        /// <summary>
        /// Created on first access, so Load and Dispose on a series without children see an empty
        /// collection.
        /// </summary>
        private ThreadSafeObservableCollection<DicomFileDocument> DicomFiles
        {
            get
            {
                if (this.dicomFiles == null)
                {
                    this.dicomFiles = new ThreadSafeObservableCollection<DicomFileDocument>();
                }

                return this.dicomFiles;
            }
        }
    }
}
