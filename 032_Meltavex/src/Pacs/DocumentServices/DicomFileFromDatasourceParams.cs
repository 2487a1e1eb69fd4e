using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;
using Meltavex.PACS.Data;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// Provides information used by an <see cref="IDicomFileFromDatasource"/> service.
    /// </summary>
    public sealed class DicomFileFromDatasourceParams : ExecutableParams<DicomFile>
    {
        /// <summary>
        /// Selects whether LoadFullDicomFile reads from CacheDatasource. The local file cache is
        /// tried regardless of this flag.
        /// </summary>
        private bool _cached;
        /// <summary>
        /// Used only when Cached is true and the source's status is not Error; it may be left null.
        /// </summary>
        private DataSource _cds;
        /// <summary>
        /// Minimum accepted version for a locally cached file. Cached files with a lower
        /// MeltavexFileVersion are deleted and reloaded.
        /// </summary>
        private int _currentFileVersion;
        private DataSource _ds;
        /// <summary>
        /// Together with modality, series, study, patient and group, this selects the cache file
        /// name.
        /// </summary>
        private int _instanceNumber;
        private string _modality;
        private string _patientGroup;
        private string _patientID;
        private string _seriesUID;
        /// <summary>
        /// The value "0" stops loading from the data source when no cached copy exists.
        /// </summary>
        private string _sopInstanceUID;
        private string _studyInstanceUID;
        
        #region public members

        /// <summary>
        /// Gets or sets a value indicating whether to return a cached or unaltered <see cref="DataSource"/> Dicom file.
        /// The value of <b>true</b> gets/sets a cached <see cref="DataSource"/> Dicom file.
        /// The value of <b>false</b> gets/sets an unaltered <see cref="DataSource"/> Dicom file.
        /// </summary>
        public bool Cached
        {
            get { return _cached; }
            set { _cached = value; }
        }
        /// <summary>
        /// Gets or sets the cached <see cref="DataSource"/>.
        /// Setting the value shoudl only be done if the Cached value = true
        /// </summary>
        public DataSource CacheDatasource
        {
            get { return _cds; }
            set { _cds = value; }
        }
        /// <summary>
        /// Gets or sets the version of the Meltavex file to use as the cache version.
        /// </summary>
        public int CurrentFileVersion
        {
            get { return _currentFileVersion; }
            set { _currentFileVersion = value; }
        }
        /// <summary>
        /// Gets or sets the <see cref="DataSource"/> to use to get a Dicom file.
        /// </summary>
        public DataSource Datasource
        {
            get { return _ds; }
            set { _ds = value; }
        }
        /// <summary>
        /// Gets or sets the InstanceNumber.
        /// </summary>
        public int InstanceNumber
        {
            get { return _instanceNumber; }
            set { _instanceNumber = value; }
        }
        /// <summary>
        /// Gets or sets the Modality.
        /// </summary>
        public string Modality
        {
            get { return _modality; }
            set { _modality = value; }
        }
        /// <summary>
        /// Gets or sets the PatientGroup.
        /// </summary>
        public string PatientGroup
        {
            get { return _patientGroup; }
            set { _patientGroup = value; }
        }
        /// <summary>
        /// Gets or sets the PatientID.
        /// </summary>
        public string PatientID
        {
            get { return _patientID; }
            set { _patientID = value; }
        }
        /// <summary>
        /// Gets or sets the DICOM series uniqueID.
        /// </summary>
        public string SeriesInstanceUID
        {
            get { return _seriesUID; }
            set { _seriesUID = value; }
        }
        /// <summary>
        /// Gets or sets the DICOM SOP uniqueID.
        /// </summary>
        public string SOPInstanceUID
        {
            get { return _sopInstanceUID; }
            set { _sopInstanceUID = value; }
        }
        /// <summary>
        /// Gets or sets the DICOM study uniqueID.
        /// </summary>
        public string StudyInstanceUID
        {
            get { return _studyInstanceUID; }
            set { _studyInstanceUID = value; }
        }
        #endregion public members

    }
}
