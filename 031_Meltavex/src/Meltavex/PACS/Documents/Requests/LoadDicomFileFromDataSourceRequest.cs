using System;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.PACS.Data;

namespace Meltavex.Pacs.Documents.Requests
{
    /// <summary>
    /// Loads a dicom file from one of the datasources defined from the value passed into this request.
    /// </summary>
    public class LoadDicomFileFromDataSourceRequest : Request
    {
        #region Fields

        /// <summary>
        /// All public properties read straight from this request; it is built once in the
        /// constructor and never replaced.
        /// </summary>
        private CacheLoader.ImageRequest m_pacsRequest;

        #endregion
        #region Properties

        public Boolean Cached
        {
            get { return m_pacsRequest.UseDatasourceOverride; }
        }
        /// <summary>
        /// cacheDataSource is never copied into the request, so this property keeps CacheLoader's
        /// default.
        /// </summary>
        public DataSource CacheDatasource
        {
            get { return m_pacsRequest.DatasourceOverride; }
        }
        public Int32 CurrentFileVersion
        {
            get { return m_pacsRequest.FileVersion; }
        }
        public DataSource Datasource
        {
            get { return m_pacsRequest.DataSource; }
        }
        public Int32 InstanceNumber
        {
            get { return m_pacsRequest.ImageNumber; }
        }
        public String Modality
        {
            get { return m_pacsRequest.SeriesModality; }
        }
        public String PatientGroup
        {
            get { return m_pacsRequest.PatientGroup; }
        }
        public String PatientID
        {
            get { return m_pacsRequest.PatientID; }
        }
        public String SeriesInstanceUID
        {
            get { return m_pacsRequest.SeriesUID; }
        }
        public String SOPInstanceUID
        {
            get { return m_pacsRequest.InstanceUID; }
        }
        public String StudyInstanceUID
        {
            get { return m_pacsRequest.StudyUID; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Runs the load through CacheLoader; any exception becomes a result in the Error state, so
        /// callers must check the state rather than catch.
        /// </summary>
        protected override RequestResult DoExecute()
        {
            RequestResult result;

            try
            {
                DicomFile df = CacheLoader.GetDicomFile(m_pacsRequest);
                // The loaded DicomFile is the success payload.
                result = new RequestResult(RequestState.Completed, df);
            }
            catch (Exception ex)
            {
                result = new RequestResult(RequestState.Error, ex);
            }

            return result;
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Create an instance of the <b>LoadDicomFileFromDataSourceRequest</b> object.
        /// </summary>
        /// <param name="dataSource">The datasource for which to load the dicom file from.</param>
        /// <param name="cacheDataSource">The cacheDatasource for which to load the dicom file from, if the file was cached.</param>
        /// <param name="currentFileVersion">The current file version.</param>
        /// <param name="instanceNumber">The instance number of the file</param>
        /// <param name="modality">The modality of the file.</param>
        /// <param name="patientGroup">The patient group of the file.</param>
        /// <param name="patientID">The patient ID of the file.</param>
        /// <param name="seriesInstanceUID">The Series instance UID of the file.</param>
        /// <param name="sopInstanceUID">The SOP instance UID of the file.</param>
        /// <param name="studyInstanceUID">The Study instance of the file.</param>
        public LoadDicomFileFromDataSourceRequest
        (
            DataSource dataSource,
            DataSource cacheDataSource,
            Int32 currentFileVersion,
            Int32 instanceNumber,
            String modality,
            String patientGroup,
            String patientID,
            String seriesInstanceUID,
            String sopInstanceUID,
            String studyInstanceUID
        )
        {
            // The request object is filled before any property can be read, so the getters never
            // see a null request.
            m_pacsRequest = new CacheLoader.ImageRequest();
            m_pacsRequest.UseDatasourceOverride = false; // This will always be false for this open type, since we will cache this file!
            m_pacsRequest.FileVersion = currentFileVersion;
            m_pacsRequest.DataSource = dataSource;
            m_pacsRequest.ImageNumber = instanceNumber;
            m_pacsRequest.SeriesModality = modality;
            m_pacsRequest.PatientGroup = patientGroup;
            m_pacsRequest.PatientID = patientID;
            m_pacsRequest.SeriesUID = seriesInstanceUID;
            m_pacsRequest.InstanceUID = sopInstanceUID;
            m_pacsRequest.StudyUID = studyInstanceUID;
        }

        #endregion
    }
}
