namespace Meltavex.Pacs.Documents
{
    using Meltavex.Common.ComponentModel;
    using Meltavex.Common.DicomData;
    using Meltavex.Common.DicomData.Iod;
    using Meltavex.Common.DicomData.MeltavexIODs;
    using static Meltavex.Common.DicomData.VrDictionary;
    using Meltavex.Instrumentation;
    using Meltavex.PACS.Data;
    using Meltavex.Pacs.ComponentModel;
    using Meltavex.Pacs.DocumentServices;
    using Meltavex.Pacs.Documents.Interfaces;
    using Meltavex.Pacs.Documents.Messaging;
    using Meltavex.Pacs.Documents.Models;
    using Meltavex.Pacs.Documents.Requests;
    using Meltavex.Pacs.RequestProcessor;
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;

    /// <summary>
    ///     Document class of the DICOM file type.
    /// </summary>
    public class DicomFileDocument : DicomDocument, ISelectable
    {
        #region Private Fields

        private bool isStreaming;

        #endregion Private Fields

        #region Public Events

        /// <summary>
        ///     Event fired when new pixel data is available. This happens<para/>
        ///     one time if the document is not being streamed and <para/>
        ///     multiple times if the document is streaming.
        /// </summary>
        public event EventHandler<NewPixelDataAvailableEventArgs> NewPixelDataAvailable;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        ///     Determines where and how the cached Dicom files are stored.
        /// </summary>
        public static DataSource CacheDatasource { get; set; }

        /// <summary>
        ///     Determines that cash Dicom file should be cache.
        /// </summary>
        public static bool CacheLoadedDicomFiles { get; set; }

        /// <summary>
        ///     Request processor used to load Dicom file from data source and store
        ///     the results in the Dicom file data model.
        /// </summary>
        public static IRequestProcessor LoadDicomFileFromDataSourceRequestProcessor;

        public bool IsStreaming
        {
            get
            {
                return this.isStreaming;
            }

            set
            {
                if (value != this.isStreaming)
                {
                    this.isStreaming = value;
                    this.OnPropertyChanged("IsStreaming");
                }
            }
        }

        #endregion Public Properties

        #region Fields

        /// <summary>
        ///     Request processor used to stream Dicom file from the data source and store
        ///     the results in the Dicom file data model on the client.
        /// </summary>
        public static IRequestProcessor StreamDicomFileFromDataSourceRequestProcessor;

        /// <summary>
        ///     Request processor used to cache Dicom file to local disk file.
        /// </summary>
        public static IRequestProcessor CacheDicomFileRequestProcessor;

        private SeriesDocument parent;

        private ModelProviderKey modelKey;

        private IModelToken<DicomFileModel> modelToken;

        #endregion Fields

        #region Constructors and Properties

        private DicomFileDocumentData documentData;

        private Exception loadException;

        private string cachedFilePath = string.Empty;

        private string fileName = string.Empty;

        private LoadDicomFileFromDataSourceRequest loadRequest;

        private SaveDicomFileRequest cacheRequest;

        private DicomFileFromDatasourceRequest streamRequest;

        private object syncRoot;

        /// <summary>
        ///     Signals the completion of Dicom file loading.
        /// </summary>
        private ManualResetEvent loadingCompleted;

        /// <summary>
        ///     Signals the completion of Dicom file caching.
        /// </summary>
        private ManualResetEvent cachingCompleted;

        private MetricTimer loadMetricTimer;

        private MetricTimer cacheMetricTimer;

        private bool isCancelling;

        private bool suppressPropertyValueChanged;

        private bool suppressElementValueChanged;

        private bool updatedPixelData;

        private bool isSelected;

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public DicomFileDocument()
        {
            this.Initialize();

            this.DocumentData = new DicomFileDocumentData();
            this.DicomFile = this.CreateDicomFile();
            this.InitializeDocumentDataFromDicomFile();

            this.State = DocumentState.New;
        }

        /// <summary>
        ///     Constructor with document data.
        /// </summary>
        /// <param name="documentData"></param>
        public DicomFileDocument(DicomFileDocumentData documentData)
        {
            if (documentData == null)
                throw new ArgumentNullException("documentData");

            this.DocumentData = documentData;

            this.Initialize();

            this.modelKey = DicomFileKey.FromDocumentData(documentData);
            // When no model exists for the key, the document goes to Initialized with no key, and
            // a later Load sends a request.
            this.modelToken = this.DicomFileModelProvider.GetModel(this.modelKey);

            // If the model is found then the pacs data is loaded.
            if (this.modelToken == null)
            {
                this.modelKey = null;
                this.State = DocumentState.Initialized;
            }
            else
            {
                this.State = DocumentState.Loaded;
            }
        }

        /// <summary>
        ///     Constructor an existing Dicom file.
        /// </summary>
        /// <param name="df"></param>
        public DicomFileDocument(DicomFile df)
        {
            if (df == null)
                throw new ArgumentNullException("df");

            this.Initialize();

            this.DocumentData = new DicomFileDocumentData();
            this.DicomFile = df;
            this.InitializeDocumentDataFromDicomFile();

            this.State = DocumentState.Loaded;
        }

        /// <summary>
        ///     Copy constructor.
        /// </summary>
        /// <param name="src"></param>
        public DicomFileDocument(DicomFileDocument src)
        {
            if (src == null)
                throw new ArgumentNullException("src");

            this.Initialize();

            this.modelKey = src.modelKey;
            // The copy takes its own token on the same shared model, so disposing either document
            // leaves the other's model in place.
            this.modelToken = this.DicomFileModelProvider.GetModel(this.modelKey);
            this.DocumentData = src.DocumentData.Clone();
            this.State = src.State;
        }

        public override Uid InstanceUID
        {
            get
            {
                return this.DocumentData.SOPInstanceUID;
            }
            set
            {
                if (value != this.DocumentData.SOPInstanceUID)
                {
                    this.DocumentData.SOPInstanceUID = value;
                    this.OnPropertyChanged("InstanceUID");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the file name of the Dicom file's stream.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                if (!string.Equals(value, this.fileName))
                {
                    this.fileName = value;
                    this.OnPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the parent document.
        /// </summary>
        public SeriesDocument Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                if (value != this.parent)
                {
                    this.parent = value;
                    this.OnPropertyChanged("Parent");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Dicom File document data.
        /// </summary>
        public DicomFileDocumentData DocumentData
        {
            get
            {
                return this.documentData;
            }
            private set
            {
                if (value != this.documentData)
                {
                    if (this.documentData != null)
                    {
                        this.documentData.PropertyChanged -= this.OnDocumentDataPropertyChanged;
                    }

                    this.documentData = value;

                    if (this.documentData != null)
                    {
                        this.documentData.PropertyChanged += this.OnDocumentDataPropertyChanged;
                    }

                    this.OnPropertyChanged("DocumentData");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Dicom file.
        /// </summary>
        public DicomFile DicomFile
        {
            get
            {
                if (this.modelToken != null)
                {
                    return this.modelToken.Model.DicomFile;
                }

                return null;
            }
            private set
            {
                DicomFile oldValue = this.modelToken == null ? null : this.modelToken.Model.DicomFile;
                if (value != oldValue)
                {
                    // Reset the file name.
                    this.FileName = null;

                    // Cleanup the old data.
                    if (oldValue != null)
                    {
                        if (oldValue.DataSet != null)
                        {
                            oldValue.DataSet.CollectionChanged -= this.OnCollectionChanged;
                            oldValue.DataSet.ElementValueChanged -= this.OnElementValueChanged;
                        }
                        else
                        {
                            Logging.Default.Verbose(string.Format("DicomFile's Dataset is null. Correlate this with calls to set DicomFile's Dataset property to null. InstanceUID = {0}", this.InstanceUID));
                        }

                        // Release the model.
                        this.modelToken.Dispose();
                        this.modelToken = null;
                        this.modelKey = null;
                    }

                    // Set new pacs data and model.
                    if (value != null)
                    {
                        this.modelKey = DicomFileKey.FromDicomFile(value);
                        // Models are shared through the registry by key. An existing model is
                        // reused, and the value passed in is only registered when no model exists
                        // for the key. In that case the event handlers attach to the registered
                        // model's file, which may not be value.
                        if ((this.modelToken = this.DicomFileModelProvider.GetModel(this.modelKey)) == null)
                        {
                            this.modelToken = this.DicomFileModelProvider.RegisterModel(this.modelKey, new DicomFileModel(value));
                        }

                        this.modelToken.Model.DicomFile.DataSet.CollectionChanged += this.OnCollectionChanged;
                        this.modelToken.Model.DicomFile.DataSet.ElementValueChanged += this.OnElementValueChanged;

                        if (value.FileStream != null)
                        {
                            this.FileName = value.FileStream.Name;

                            // It's probably not the best idea to hang on to a cached file stream when all
                            // it does is waste the same amount of memory as the file itself.
                            // The work it does, or was intended to do, has already been done.
                            value.FileStream.Dispose();
                        }
                    }

                    this.OnPropertyChanged("DicomFile");
                }
            }
        }

        /// <summary>
        ///     Exception from Dicom file loading.
        /// </summary>
        public Exception LoadException
        {
            get
            {
                return this.loadException;
            }
            protected internal set
            {
                if (value != this.loadException)
                {
                    this.loadException = value;
                    this.OnPropertyChanged("LoadException");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the cache file path.
        /// </summary>
        public string CachedFilePath
        {
            get
            {
                return this.cachedFilePath;
            }
            set
            {
                if (!string.Equals(value, this.cachedFilePath))
                {
                    this.cachedFilePath = value;
                    this.OnPropertyChanged("CachedFilePath");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        #endregion Constructors and Properties

        #region DicomDocument Overrides

        /// <summary>
        ///     To allow Clone() to work correctly.
        /// </summary>
        /// <returns></returns>
        public override DicomDocument Clone()
        {
            // Cloning is refused while a request is in flight, because the copy would not own the
            // pending request or its handlers.
            if (this.State == DocumentState.Loading)
                throw new InvalidOperationException("Can't clone while document is loading.");

            var obj = base.Clone() as DicomFileDocument;
            obj.Parent = this.Parent;
            obj.DocumentData = this.DocumentData.Clone();
            obj.CachedFilePath = this.CachedFilePath;
            obj.LoadException = this.LoadException;
            obj.modelKey = this.modelKey;
            // The clone gets a separate token for the same model key, not the original's token, so
            // each document can dispose its own.
            obj.modelToken = this.modelToken == null ? null : this.DicomFileModelProvider.GetModel(this.modelKey);

            return obj;
        }

        public override Logging.Context GetContext()
        {
            Meltavex.PACS.Services.InstanceContext patientContext = null;
            if (this.LoadException == null)
            {
                NRSOPCommonModuleIOD nrSopCommonModuleIOD = null;
                NRGeneralStudyModuleIOD nrGeneralStudyModuleIOD = null;
                NRGeneralSeriesModuleIOD nrGeneralSeriesModuleIOD = null;
                NRPatientModuleIOD nrPatientModuleIOD = null;

                try
                {
                    nrSopCommonModuleIOD = GetIOD<NRSOPCommonModuleIOD>();
                    nrGeneralStudyModuleIOD = GetIOD<NRGeneralStudyModuleIOD>();
                    nrGeneralSeriesModuleIOD = GetIOD<NRGeneralSeriesModuleIOD>();
                    nrPatientModuleIOD = GetIOD<NRPatientModuleIOD>();

                    patientContext = new Meltavex.PACS.Services.InstanceContext(
                        nrPatientModuleIOD != null ? nrPatientModuleIOD.PatientGroup : string.Empty,
                        nrPatientModuleIOD != null ? nrPatientModuleIOD.PatientID : string.Empty,
                        nrPatientModuleIOD != null ? nrPatientModuleIOD.PatientName.GivenName : string.Empty,
                        nrPatientModuleIOD != null ? nrPatientModuleIOD.PatientName.FamilyName : string.Empty,
                        nrGeneralStudyModuleIOD != null ? nrGeneralStudyModuleIOD.AccessionNumber : string.Empty,
                        nrGeneralStudyModuleIOD != null ? nrGeneralStudyModuleIOD.StudyDate : DateTime.MinValue,
                        nrGeneralStudyModuleIOD != null ? nrGeneralSeriesModuleIOD.Modality : string.Empty,
                        nrGeneralStudyModuleIOD != null ? nrGeneralSeriesModuleIOD.SeriesNumber.ToString() : string.Empty,
                        nrSopCommonModuleIOD != null ? nrSopCommonModuleIOD.InstanceNumber : 0);
                }
                catch (Exception e)
                {
                    e.CreateMeltavexExceptionReport(nrSopCommonModuleIOD, nrGeneralStudyModuleIOD, nrGeneralSeriesModuleIOD, nrPatientModuleIOD);
                    Logging.LogExceptionReport("DicomFileDocument.GetContext", e, null, null);
                }
            }

            return patientContext;
        }

        /// <summary>
        ///     Gets the IOD of the given type from the Dicom file model.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>The IOD, or the default value when there is no model.</returns>
        public T GetIOD<T>() where T : IODLegacy
        {
            if (this.modelToken != null)
            {
                return this.modelToken.Model.GetIOD<T>();
            }

            return default(T);
        }

        /// <summary>
        ///     Gets the sequence IOD of the given type and tag from the Dicom file model.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tag"></param>
        /// <returns>The sequence IOD, or the default value when there is no model.</returns>
        public T GetSequenceIOD<T>(Tags tag) where T : SQIOD
        {
            if (this.modelToken != null)
            {
                return this.modelToken.Model.GetSequenceIOD<T>(tag);
            }

            return default(T);
        }

        /// <summary>
        ///     Determines if two Dicom file documents are the same.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override bool Equals(DicomDocument doc)
        {
            var src = doc as DicomFileDocument;
            // Two documents are equal only when the base comparison, the data source and the
            // instance number all match. A document with null DocumentData is never equal to
            // another.
            return src != null
                && base.Equals(doc)
                && this.DocumentData != null
                && src.DocumentData != null
                && this.DocumentData.Datasource == src.DocumentData.Datasource
                && this.DocumentData.InstanceNumber == src.DocumentData.InstanceNumber;
        }

        public override void Load()
        {
            this.LoadDicomFile(0);
        }

        public override void CancelLoading()
        {
            var ms = this.CreateMetricTimer("Cancelling loading.");
            ms.Start();
            try
            {
                // Cancel the db request first because it's safe to cancel multiple times.
                lock (this.syncRoot)
                {
                    if (this.loadRequest != null)
                    {
                        this.loadRequest.Cancel();
                    }

                    if (this.streamRequest != null)
                    {
                        this.StreamDicomFileFromDataSourceRequestProcessorService.CancelRequest(this.streamRequest);
                    }
                }

                // The second pass sets isCancelling under the same lock that the load and stream
                // callbacks take, so a callback that runs after this point sees the flag and
                // returns early without touching the model.
                lock (this.syncRoot)
                {
                    this.isCancelling = true;
                    this.State = DocumentState.Cancelling;
                    if (this.streamRequest != null)
                    {
                        // Remove load request complete handler.
                        this.CancelStreamingLoadRequest();

                        // Cancel load request.
                        if (this.streamRequest != null)
                        {
                            this.StreamDicomFileFromDataSourceRequestProcessorService.CancelRequest(this.streamRequest);
                        }
                    }
                }

                // Wait for the load and cache to complete, etc.
                if (this.loadingCompleted != null)
                {
                    // This blocks until the completion handler sets loadingCompleted. If the
                    // handler returns early on isCancelling, its finally block still sets the
                    // event, so the wait ends either way.
                    this.loadingCompleted.WaitOne();
                }
                if (this.cachingCompleted != null)
                {
                    this.cachingCompleted.WaitOne();
                }

                // Initialized is one of the two states that LoadDicomFile accepts, so a cancelled
                // document can be loaded again.
                this.State = DocumentState.Initialized;
            }
            catch (ObjectDisposedException)
            {
                // If the document has been released we are done.
                return;
            }
            catch (Exception e)
            {
                Logging.Default.Warning("DicomFileDocument.CancelLoading detected an error but recovered.", e);
            }
            finally
            {
                ms.Stop();
            }
        }

        #endregion DicomDocument Overrides

        #region Public Methods

        /// <summary>
        ///     Perform reload.
        /// </summary>
        public virtual void Reload()
        {
            this.Reload(0);
        }

        /// <summary>
        ///     Get Dicom file document as a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.DocumentData.SOPInstanceUID;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        ///     Raises the <see cref="NewPixelDataAvailable"/> event.
        /// </summary>
        private void OnNewPixelDataAvailable(NewPixelDataAvailableEventArgs e)
        {
            this.DispatchEvent(this.NewPixelDataAvailable, e);
        }

        /// <summary>
        ///     Set the properties from the datasource.
        /// </summary>
        private void OnDocumentDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.suppressPropertyValueChanged)
            {
                switch (e.PropertyName)
                {
                    case "SOPInstanceUID":
                        this.UpdateSOPInstanceUID(this.DocumentData.SOPInstanceUID);
                        break;

                    case "SeriesInstanceUID":
                        this.UpdateSeriesInstanceUID(this.DocumentData.SeriesInstanceUID);
                        break;

                    case "InstanceNumber":
                        this.UpdateInstanceNumber(this.DocumentData.InstanceNumber);
                        break;
                }
            }
        }

        /// <summary>
        ///     Monitor the Dicom file's data and update doc data properties accordingly.
        /// </summary>
        private void OnElementValueChanged(object sender, ElementValueChangedEventArgs e)
        {
            if (!this.suppressElementValueChanged)
            {
                switch (e.ElementTag)
                {
                    case Tags.SopInstanceUid:
                        this.OnSOPInstanceUIDChanged(this.GetIOD<SOPCommonModuleIOD>().SOPInstanceUID);
                        break;

                    case Tags.SeriesInstanceUid:
                        this.OnSeriesInstanceUIDChanged(this.GetIOD<NRGeneralSeriesModuleIOD>().SeriesInstanceUID);
                        break;

                    case Tags.InstanceNumber:
                        this.OnInstanceNumberChanged(this.GetIOD<SOPCommonModuleIOD>().InstanceNumber);
                        break;
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Element element in e.NewItems)
                {
                    switch (element.Tag)
                    {
                        case Tags.SopInstanceUid:
                            this.OnSOPInstanceUIDChanged(this.GetIOD<SOPCommonModuleIOD>().SOPInstanceUID);
                            break;

                        case Tags.SeriesInstanceUid:
                            this.OnSeriesInstanceUIDChanged(this.GetIOD<NRGeneralSeriesModuleIOD>().SeriesInstanceUID);
                            break;

                        case Tags.InstanceNumber:
                            this.OnInstanceNumberChanged(this.GetIOD<SOPCommonModuleIOD>().InstanceNumber);
                            break;
                    }
                }
            }
        }

        /// <summary>
        ///     Called to process the load or reload response.
        /// </summary>
        private void OnDicomFileLoadRequestComplete(object requestProcessor, AsyncCompletedEventArgs args)
        {
            this.ProcessDicomFileLoadRequestComplete(args);
        }

        /// <summary>
        ///     Handles the streaming progress changed event.
        /// </summary>
        private void OnStreamPixelDataProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.ProcessStreamDicomFileFromDatasourceProgressChanged(e);
        }

        /// <summary>
        ///     Called to process the cache response.
        /// </summary>
        private void OnCachingRequestComplete(object requestProcessor, AsyncCompletedEventArgs args)
        {
            this.ProcessDicomFileCacheRequestComplete(args);
        }

        /// <summary>
        ///     Release unmanaged and managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (this.DocumentData != null)
            {
                this.Trace("Dispose", string.Format("Disposing DicomFileDocument: {0}.", this.DocumentData.SOPInstanceUID));
            }

            // Cancelling first waits for any outstanding load or cache callbacks. They finish
            // before the model and DocumentData are released below.
            this.CancelLoading();

            // Release the Dicom file explicitly.
            this.DicomFile = null;

            if (disposing)
            {
                this.DocumentData = null;
                this.CachedFilePath = null;
                this.LoadException = null;
                this.State = DocumentState.Unknown;

                // These properties keep references to the objects they pass in.
                this.loadingCompleted = null;
                this.cachingCompleted = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Create a new instance for the clone.
        /// </summary>
        protected override DicomDocument CreateInstance()
        {
            return new DicomFileDocument();
        }

        /// <summary>
        ///     Saves the document by writing its Dicom file to the local cache.
        /// </summary>
        protected override void SaveData()
        {
            this.RequestToCacheDicomFile(this.DicomFile);
        }

        #endregion Private Methods

        #region Initialize Functions

        /// <summary>
        ///     Initializes member fields.
        /// </summary>
        private void Initialize()
        {
            // Note that the done events are signaled from the start and<para/>
            // must be reset when load or cache requests are sent off.
            this.syncRoot = new object();
            // Both events start signalled, so CancelLoading and Dispose do not block on a document
            // that has never loaded or cached anything. Each request resets its event before it is
            // submitted.
            this.loadingCompleted = new ManualResetEvent(true);
            this.cachingCompleted = new ManualResetEvent(true);
        }

        /// <summary>
        ///     Sets Dicom data model 's values to the DicomFileDocumentData.
        /// </summary>
        private void InitializeDocumentDataFromDicomFile()
        {
            // Suppression stops OnDocumentDataPropertyChanged from writing these values back into
            // the file they were just read from.
            this.suppressPropertyValueChanged = true;

            SOPCommonModuleIOD sopCommon = this.GetIOD<SOPCommonModuleIOD>();
            this.DocumentData.SOPInstanceUID = sopCommon.SOPInstanceUID;
            this.DocumentData.InstanceNumber = sopCommon.InstanceNumber;

            NRGeneralSeriesModuleIOD generalSeries = this.GetIOD<NRGeneralSeriesModuleIOD>();
            this.DocumentData.SeriesInstanceUID = generalSeries.SeriesInstanceUID;

            this.suppressPropertyValueChanged = false;
        }

        private DicomFile CreateDicomFile()
        {
            var df = new DicomFile();

            var sopCommon = new SOPCommonModuleIOD(df.DataSet);
            sopCommon.Owned = false;
            sopCommon.SOPInstanceUID = Uid.Generate(DicomData.ImplementationRoot);

            return df;
        }

        private DicomFile CreateDicomFile(DicomFileDocumentData documentData)
        {
            var df = new DicomFile();

            var sopCommon = new SOPCommonModuleIOD(df.DataSet);
            sopCommon.SOPInstanceUID = documentData.SOPInstanceUID;
            sopCommon.InstanceNumber = documentData.InstanceNumber;

            var generalSeries = new GeneralSeriesModuleIOD(df.DataSet);
            generalSeries.SeriesInstanceUID = documentData.SeriesInstanceUID;

            return df;
        }

        /// <summary>
        ///     Sets the Dicom data model's values to the DicomFileDocumentData.<para/>
        /// </summary>
        private void UpdateDocumentDataFromDicomFile()
        {
            SOPCommonModuleIOD sopCommon = this.GetIOD<SOPCommonModuleIOD>();
            if (this.DocumentData.SOPInstanceUID != sopCommon.SOPInstanceUID)
            {
                // A database value of "0" is treated as a placeholder and replaced by the UID from
                // the file. Any other mismatch is only logged, and the database value is kept.
                if ((string)this.DocumentData.SOPInstanceUID == "0")
                {
                    this.DocumentData.SOPInstanceUID = sopCommon.SOPInstanceUID;
                }
                else
                {
                    // This can happen if the DB data is a SOPInstanceUID that is 64 chars.  EIDBi guarantees
                    // that no Dicom UID is larger than this. But the dicom value may be shorter, and won't include the trailing zero.
                    this.OnLogRequest(new LogRequestEventArgs(
                        string.Format("Inconsistency between database record and Dicom file data (SOPInstanceUID): Database: {0} Dicom file: {1}.", this.DocumentData.SOPInstanceUID, sopCommon.SOPInstanceUID)));
                }
            }

            if (this.DocumentData.InstanceNumber != sopCommon.InstanceNumber)
            {
                this.OnLogRequest(new LogRequestEventArgs(
                    string.Format("Inconsistency between database record and Dicom file data (InstanceNumber): Database: {0} Dicom file: {1}.", this.DocumentData.InstanceNumber, sopCommon.InstanceNumber)));
            }

            NRGeneralSeriesModuleIOD generalSeries = this.GetIOD<NRGeneralSeriesModuleIOD>();
            if (this.DocumentData.SeriesInstanceUID != generalSeries.SeriesInstanceUID)
            {
                this.OnLogRequest(new LogRequestEventArgs(
                    string.Format("Inconsistency between database record and Dicom file data (SeriesInstanceUID): Database: {0} Dicom file: {1}.", this.DocumentData.SeriesInstanceUID, generalSeries.SeriesInstanceUID)));
            }
        }

        #endregion Initialize Functions

        #region Service Properties

        /// <summary>
        ///     Gets the <see cref="IModelRegistry{DicomFileModel}"/> from the service provider.
        /// </summary>
        private IModelRegistry<DicomFileModel> DicomFileModelProvider
        {
            get
            {
                // The service is looked up on every access. If no provider is configured, or the
                // registry is not registered, MissingServiceException is thrown, which includes
                // the constructors that read this property.
                var service = DicomDocument.ServiceProvider == null ? null : DicomDocument.ServiceProvider.Components.GetService<IModelRegistry<DicomFileModel>>();
                if (service == null)
                    throw new MissingServiceException(MissingRequiredServiceText(typeof(IModelRegistry<DicomFileModel>)));

                return service;
            }
        }

        /// <summary>
        ///     Gets the <see cref="IStreamDicomFileFromDatasourceRequestProcessorService"/> from the service provider.
        /// </summary>
        private IStreamDicomFileFromDatasourceRequestProcessorService StreamDicomFileFromDataSourceRequestProcessorService
        {
            get
            {
                var service = DicomDocument.ServiceProvider == null ? null : DicomDocument.ServiceProvider.Components.GetService<IStreamDicomFileFromDatasourceRequestProcessorService>();
                if (service == null)
                    throw new MissingServiceException(MissingRequiredServiceText(typeof(IStreamDicomFileFromDatasourceRequestProcessorService)));

                return service;
            }
        }

        #endregion Service Properties

        #region Load Functions

        /// <summary>
        ///     Loads the Dicom file.
        /// </summary>
        /// <param name="frameNumber">Frame number of the Dicom file to retrieve.</param>
        protected void LoadDicomFile(int frameNumber)
        {
            // Loading is only allowed from Initialized or Loaded. A document that is loading,
            // cancelling, in error or new must be moved into one of these states first.
            if (this.State != DocumentState.Initialized && this.State != DocumentState.Loaded)
            {
                throw new InvalidOperationException(DocumentInInvalidStateText(this.State));
            }

            if (frameNumber < 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("frameNumber must be >= 0: {0}", frameNumber));
            }

            // Already loaded, throw the "loaded" event.
            this.modelKey = DicomFileKey.FromDocumentData(this.DocumentData);
            // When another document has already registered this instance in the model registry,
            // that shared model is reused and no request is sent.
            if ((this.modelToken = this.DicomFileModelProvider.GetModel(this.modelKey)) != null)
            {
                this.OnPropertyChanged("DicomFile");
                this.State = DocumentState.Loaded;
                return;
            }

            // Reset in case this is a retry.
            this.modelKey = null;
            this.isCancelling = false;

            // Start the metric timer.
            this.loadMetricTimer = this.CreateMetricTimer(string.Format("Loading DicomFile {0}", this.InstanceUID));
            this.loadMetricTimer.Start();

            this.State = DocumentState.Loading;

            // Mark the document as "not done" before the load request.
            this.loadingCompleted.Reset();

            // Create and initialize the load request.
            if (this.DocumentData.Datasource.StreamImages)
            {
                // Streaming.
                this.IsStreaming = true;

                lock (this.syncRoot)
                {
                    this.streamRequest = this.CreateDicomFileRequest();
                    this.streamRequest.ProgressChanged += this.OnStreamPixelDataProgressChanged;
                    this.streamRequest.Completed += this.OnDicomFileLoadRequestComplete;
                }
                this.StreamDicomFileFromDataSourceRequestProcessorService.SubmitRequest(this.streamRequest);

                // Return before it is processed.
                return;
            }
            else
            {
                // Not streaming.
                lock (this.syncRoot)
                {
                    this.loadRequest = this.CreateLoadRequest();
                    this.loadRequest.Completed += this.OnDicomFileLoadRequestComplete;
                }
                LoadDicomFileFromDataSourceRequestProcessor.SubmitRequest(this.loadRequest);
            }
        }

        /// <summary>
        ///     Reload the Dicom file.<para/>
        ///     Synchronous call.
        /// </summary>
        /// <param name="frameNumber"></param>
        protected void Reload(int frameNumber)
        {
            if (this.State != DocumentState.Loaded)
            {
                throw new InvalidOperationException("Can't reload Dicom file because it has not been loaded.");
            }

            Meltavex.Pacs.RequestProcessor.IRequest request = this.CreateLoadRequest();
            try
            {
                request.Execute();

                // When the file is successfully reloaded (not error or cancelled).
                if (request.State == RequestState.Completed)
                {
                    // Set the new Dicom file data model.
                    this.DicomFile = request.StateData as DicomFile;

                    // Cache file if it hasn't been done after loading.
                    if (string.IsNullOrEmpty(this.CachedFilePath) || !File.Exists(this.CachedFilePath))
                    {
                        if (CacheLoadedDicomFiles)
                        {
                            this.CachedFilePath = string.Empty;
                            this.RequestToCacheDicomFile(this.DicomFile);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.OnLogRequest(new LogRequestEventArgs(
                    string.Format("Unable to reload Dicom file: {0}.", this.DocumentData.SOPInstanceUID), LogLevel.Verbose, e));
                // Rethrowing with throw e resets the stack trace to this point.
                throw e;
            }
        }

        #endregion Load Functions

        #region Load Or Stream Functions

        /// <summary>
        ///     Process the response to the load or reload request.<para/>
        ///     Called when a response is available.<para/>
        ///     This callback is essential to render the image findings on the image<para/>
        ///     since events are only fired on property changes.
        /// </summary>
        private void ProcessDicomFileLoadRequestComplete(AsyncCompletedEventArgs args)
        {
            try
            {
                this.loadMetricTimer.Stop();
                this.loadMetricTimer = null;

                // Lock the operation so it can't be canceled in the middle leaving the file locked.
                lock (this.syncRoot)
                {
                    // Cancellation has been requested.
                    // Note that this block must be put before any operation related to the "doneEvent".
                    if (this.isCancelling)
                    {
                        // Returning here skips every state and model change, but the finally block
                        // still detaches the handlers and sets loadingCompleted. If that set were
                        // skipped, CancelLoading would wait forever.
                        return;
                    }

                    if (args.Error != null)
                    {
                        // Create the default data model.
                        this.DocumentData.Datasource.Logging.Error("Error occurred while loading Dicom file.", args.Error);
                        // When a load fails, the document gets a stub file built only from
                        // DocumentData. GetIOD and the UID sync handlers then still have a model
                        // to work on.
                        this.DicomFile = this.CreateDicomFile(this.DocumentData);
                        this.LoadException = args.Error;
                        this.State = DocumentState.Error;
                    }
                    else if (!args.Cancelled)
                    {
                        // Load DicomFile.
                        if (this.loadRequest != null)
                        {
                            this.updatedPixelData = true;
                            this.DicomFile = args.UserState as DicomFile;
                            this.UpdateDocumentDataFromDicomFile();
                        }
                        else if (this.streamRequest != null)
                        {
                            this.IsStreaming = false;
                            this.DicomFile.Unlock();
                        }

                        // State becomes Loaded before the loaded message goes out and before
                        // caching starts, so receivers of the message see the document as Loaded.
                        this.State = DocumentState.Loaded;

                        // Send that the document has been loaded
                        var loadedMessage = new DicomFileLoadedMessage
                        {
                            Document = this,
                            StudyUID = this.loadRequest == null ? string.Empty : this.loadRequest.StudyInstanceUID
                        };
                        DicomFileMediator.Instance.NotifyColleagues(DicomFileMessages.DicomFileLoaded, loadedMessage);

                        // Cache file.
                        if (CacheLoadedDicomFiles)
                        {
                            this.RequestToCacheDicomFile(this.DicomFile);
                        }
                    }
                    else
                    {
                        this.Trace("DicomFileLoadRequestComplete", string.Format("Loading cancelled: {0}.", this.InstanceUID));
                        if (this.streamRequest != null)
                        {
                            this.IsStreaming = false;
                            if (this.DicomFile != null && this.DicomFile.IsLocked)
                                this.DicomFile.Unlock();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.OnLogRequest(new LogRequestEventArgs(
                    string.Format("Error while processing load request complete: {0}.", e.Message), LogLevel.Verbose, e));
            }
            finally
            {
                // The handlers are detached and the fields cleared under the lock. CancelLoading
                // then cannot cancel a request that has already finished and is about to be
                // dropped.
                lock (this.syncRoot)
                {
                    if (this.loadRequest != null)
                    {
                        this.loadRequest.Completed -= this.OnDicomFileLoadRequestComplete;
                        this.loadRequest = null;
                    }
                    if (this.streamRequest != null)
                    {
                        this.streamRequest.ProgressChanged -= this.OnStreamPixelDataProgressChanged;
                        this.streamRequest.Completed -= this.OnDicomFileLoadRequestComplete;
                        this.streamRequest = null;
                    }
                }

                // Mark the document as "done".
                this.loadingCompleted.Set();
            }
        }

        /// <summary>
        ///     Called when the Dicom file is being streamed.
        /// </summary>
        /// <param name="args"></param>
        private void ProcessStreamDicomFileFromDatasourceProgressChanged(ProgressChangedEventArgs args)
        {
            try
            {
                this.Trace("StreamDicomFileFromDatasourceProgressChanged", this.streamRequest.ToString());

                // Lock the operation so it can't be canceled in the middle leaving the file locked.
                lock (this.syncRoot)
                {
                    // Cancellation has been requested.
                    // Note that this block must be put before any operation related to the "doneEvent".
                    if (this.isCancelling)
                    {
                        return;
                    }

                    var localArgs = args as StreamDicomFileFromDatasourceProgressChangedEventArgs;
                    // The first progress event that carries a file builds the document's model.
                    // Every later event is treated as a new frame. updatedPixelData is never reset
                    // in this class, so a second streamed load of the same instance goes straight
                    // to the frame path.
                    if (this.updatedPixelData == false && localArgs.DicomFile != null)
                    {
                        // This is the first frame.
                        this.updatedPixelData = true;

                        // Clone the Dicom file because it no longer belongs to the request.
                        var lightFile = new DicomFile();
                        lightFile.MetaData = new MetaDataIod(localArgs.DicomFile.MetaData.BaseElementList.Clone());
                        lightFile.DataSet = localArgs.DicomFile.DataSet.Clone();
                        // The copy stays locked while streaming is in progress. The completion
                        // handler unlocks it on success or cancel.
                        lightFile.Lock();

                        this.DicomFile = lightFile;
                        this.UpdateDocumentDataFromDicomFile();
                    }
                    else
                    {
                        this.InvokeNewPixelDataAvailableEvent(localArgs.DicomFile, localArgs.Frame);
                    }
                }
            }
            catch (Exception e)
            {
                this.OnLogRequest(new LogRequestEventArgs(
                    string.Format("Error while processing stream pixel data progress update: {0}.", e.Message), LogLevel.Verbose, e));
            }
        }

        /// <summary>
        ///     Reads the pixel data of the given frame and raises the new pixel data available event.
        /// </summary>
        /// <param name="df"></param>
        /// <param name="frame"></param>
        private void InvokeNewPixelDataAvailableEvent(DicomFile df, uint frame)
        {
            // The frame number is cast from uint to int before it is used as the element value
            // index. A frame above int.MaxValue would become negative.
            var pixelData = df.DataSet.Get(Tags.PixelData).GetValue((int)frame) as Stream;
            var bytes = new Byte[pixelData.Length];

            // Note that it returns number of bytes read that we ignore.
            pixelData.Read(bytes, 0, bytes.Length);
            this.OnNewPixelDataAvailable(new NewPixelDataAvailableEventArgs(frame, bytes));
        }

        /// <summary>
        ///     Creates the Dicom file load request.
        /// </summary>
        /// <returns>The created request.</returns>
        private LoadDicomFileFromDataSourceRequest CreateLoadRequest()
        {
            string modality = string.Empty;
            string patientGroup = string.Empty;
            string patientID = string.Empty;
            string studyInstanceUID = string.Empty;

            // Get the following parameters from the parent.
            if (this.Parent != null)
            {
                modality = this.Parent.DocumentData.Modality;

                if (this.Parent.Parent != null)
                {
                    patientID = this.Parent.Parent.DocumentData.Patient.ID;
                    patientGroup = this.Parent.Parent.DocumentData.Patient.PatientGroup;
                    studyInstanceUID = this.Parent.Parent.DocumentData.StudyInstanceUID;
                }
            }

            return new LoadDicomFileFromDataSourceRequest(
                this.DocumentData.Datasource, DicomFileDocument.CacheDatasource,
                this.DocumentData.FileVersion, this.DocumentData.InstanceNumber,
                modality, patientGroup, patientID,
                this.DocumentData.SeriesInstanceUID, this.DocumentData.SOPInstanceUID, studyInstanceUID);
        }

        /// <summary>
        ///     Creates the Dicom file request.
        /// </summary>
        /// <returns>The created request.</returns>
        private DicomFileFromDatasourceRequest CreateDicomFileRequest()
        {
            var request = new DicomFileFromDatasourceRequest
            {
                SOPInstanceUID = this.DocumentData.SOPInstanceUID,
                InstanceNumber = this.DocumentData.InstanceNumber,
                CurrentFileVersion = (int)this.DocumentData.FileVersion,
                SeriesInstanceUID = this.DocumentData.SeriesInstanceUID,
                Datasource = this.DocumentData.Datasource,
                CacheDatasource = CacheDatasource
            };

            // Get the following parameters from the parent.
            if (this.Parent != null)
            {
                request.Modality = this.Parent.DocumentData.Modality;

                if (this.Parent.Parent != null)
                {
                    request.PatientID = this.Parent.Parent.DocumentData.Patient.ID;
                    request.PatientGroup = this.Parent.Parent.DocumentData.Patient.PatientGroup;
                    request.StudyInstanceUID = this.Parent.Parent.DocumentData.StudyInstanceUID;
                }
            }

            return request;
        }

        #endregion Load Or Stream Functions

        #region Cache Functions

        /// <summary>
        ///     Request the Dicom file caching without removing pixel data.
        /// </summary>
        /// <param name="df"></param>
        private void RequestToCacheDicomFile(DicomFile df)
        {
            // Start the metric timer.
            this.cacheMetricTimer = this.CreateMetricTimer(string.Format("Caching DicomFile {0}", this.InstanceUID));
            this.cacheMetricTimer.Start();

            string patientGroup = null;
            if (this.Parent != null && this.Parent.Parent != null && this.Parent.Parent.DocumentData != null && this.Parent.Parent.DocumentData.Patient != null)
                patientGroup = this.Parent.Parent.DocumentData.Patient.PatientGroup;

            // Create and submit the cache request.
            lock (this.syncRoot)
            {
                this.cacheRequest = new SaveDicomFileRequest(this.DocumentData.Datasource, df, patientGroup);
                this.cacheRequest.Completed += this.OnCachingRequestComplete;
            }

            // Mark the document as "not done" before the cache request.
            this.cachingCompleted.Reset();

            CacheDicomFileRequestProcessor.SubmitRequest(this.cacheRequest);
        }

        /// <summary>
        /// Processes the cache response.
        /// </summary>
        private void ProcessDicomFileCacheRequestComplete(AsyncCompletedEventArgs args)
        {
            try
            {
                this.Trace("DicomFileCacheRequestComplete", this.cacheRequest.ToString());

                this.cacheMetricTimer.Stop();
                this.cacheMetricTimer = null;

                lock (this.syncRoot)
                {
                    this.cacheRequest.Completed -= this.OnCachingRequestComplete;
                    this.cacheRequest = null;
                }

                if (args.Error != null)
                {
                    this.DocumentData.Datasource.Logging.Error("Error occurred while caching Dicom file.", args.Error);
                }
                else if (!args.Cancelled)
                {
                    // On success, UserState carries the path that the cache processor wrote.
                    this.CachedFilePath = (string)args.UserState;
                }
            }
            catch (Exception e)
            {
                this.OnLogRequest(new LogRequestEventArgs(
                    string.Format("Error while processing cache request complete: {0}.", e.Message), LogLevel.Verbose, e));
            }
            finally
            {
                // Mark the document as "done".
                if (this.cachingCompleted != null)
                {
                    this.cachingCompleted.Set();
                }
            }
        }

        /// <summary>
        ///     Cancel the streaming document load request.
        /// </summary>
        private void CancelStreamingLoadRequest()
        {
            if (this.streamRequest != null)
            {
                this.Trace("CancelStreamingLoadRequest", "Begin...");

                // Remove handlers.
                this.streamRequest.ProgressChanged -= this.OnStreamPixelDataProgressChanged;

                // Only ProgressChanged is detached here. Completed stays attached, so the
                // completion handler still runs and sets loadingCompleted. That handler sees
                // isCancelling and returns early.
                this.StreamDicomFileFromDataSourceRequestProcessorService.CancelRequest(this.streamRequest);

                this.Trace("CancelStreamingLoadRequest", "End...");
            }
        }

        #endregion Cache Functions

        #region DocumentData Property Sync Functions

        private void OnSOPInstanceUIDChanged(Uid uid)
        {
            // The suppress flags break the two-way sync loop. A change to a file element updates
            // DocumentData, and that update must not write back to the element, and the reverse
            // holds too. The flags are plain fields, so this only works when both sides run on the
            // same thread.
            this.suppressPropertyValueChanged = true;

            // Update the document data's property value.
            this.DocumentData.SOPInstanceUID = uid;

            this.suppressPropertyValueChanged = false;
        }

        private void UpdateSOPInstanceUID(Uid uid)
        {
            this.suppressElementValueChanged = true;

            // After a failed load the file is a stub, so edits to DocumentData are not pushed into
            // it.
            if (this.LoadException == null)
            {
                // Update the Dicom file's element value.
                this.GetIOD<SOPCommonModuleIOD>().SOPInstanceUID = uid;
            }

            this.suppressElementValueChanged = false;
        }

        private void OnSeriesInstanceUIDChanged(Uid uid)
        {
            this.suppressPropertyValueChanged = true;

            // Update the document data's property value.
            this.DocumentData.SeriesInstanceUID = uid;

            this.suppressPropertyValueChanged = false;
        }

        private void UpdateSeriesInstanceUID(Uid uid)
        {
            this.suppressElementValueChanged = true;

            if (this.LoadException == null)
            {
                // Update the Dicom file's element value.
                this.GetIOD<NRGeneralSeriesModuleIOD>().SeriesInstanceUID = uid;
            }

            this.suppressElementValueChanged = false;
        }

        private void OnInstanceNumberChanged(int number)
        {
            this.suppressPropertyValueChanged = true;

            // Update the document data's property value.
            this.DocumentData.InstanceNumber = number;

            this.suppressPropertyValueChanged = false;
        }

        private void UpdateInstanceNumber(int number)
        {
            this.suppressElementValueChanged = true;

            if (this.LoadException == null)
            {
                // Update the Dicom file's element value.
                this.GetIOD<SOPCommonModuleIOD>().InstanceNumber = number;
            }

            this.suppressElementValueChanged = false;
        }

        #endregion DocumentData Property Sync Functions

        #region Nested Types

        /// <summary>
        ///     Event arguments carrying the pixel data of a frame.
        /// </summary>
        public class NewPixelDataAvailableEventArgs : EventArgs
        {
            /// <summary>
            /// Frame is the zero-based index passed to the pixel data element. PixelData holds that
            /// frame's bytes.
            /// </summary>
            public NewPixelDataAvailableEventArgs(uint frame, byte[] pixelData)
            {
                this.Frame = frame;
                this.PixelData = pixelData;
            }

            public uint Frame { get; set; }

            public byte[] PixelData { get; set; }
        }

        #endregion Nested Types
    }
}
