using Meltavex.Common.DicomData;
using Meltavex.PACS.Data;
using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Pacs.DocumentServices
{
    /// <summary>
    /// A <see cref="Request"/> to the <see cref="DicomFileFromDatasourceRequestProcessorService"/> service.
    /// </summary>
    public class DicomFileFromDatasourceRequest: Request
    {
        /// <summary>
        /// Every property forwards to this params object, which is handed to the executable
        /// unchanged.
        /// </summary>
        private DicomFileFromDatasourceParams _p;

        /// <summary>
        /// Default constructor
        /// </summary>
        public DicomFileFromDatasourceRequest() : base()
        {
            // The params are created here so the forwarding properties never meet a null.
            _p = new DicomFileFromDatasourceParams();
        }
        /// <summary>
        /// Flag to use the cache version of the file.
        /// </summary>
        public bool Cached
        {
            // When true, and CacheDatasource is usable, the file is read from the cache data
            // source instead of Datasource.
            get { return _p.Cached; }
            set { _p.Cached = value; }
        }
        /// <summary>
        /// Gets or sets the cached DataSource.
        /// </summary>
        /// <value>The cache data source.</value>
        public DataSource CacheDatasource
        {
            get { return _p.CacheDatasource; }
            set { _p.CacheDatasource = value; }
        }
        /// <summary>
        /// Get or sets the current version of the file.
        /// </summary>
        /// <value>The current file version.</value>
        public int CurrentFileVersion
        {
            // Cached files below this version are discarded. With the default of 0, any cached
            // file with a non-negative version is accepted.
            get { return _p.CurrentFileVersion; }
            set { _p.CurrentFileVersion = value; }
        }
        /// <summary>
        /// Gets or sets the <see cref="DataSource"/> for retreving the <see cref="DicomFile"/>.
        /// </summary>
        /// <value>The data source.</value>
        public DataSource Datasource
        {
            get { return _p.Datasource; }
            set { _p.Datasource = value; }
        }

        /// <summary>
        /// Gets or sets the instance number of the image to retrieve.
        /// </summary>
        /// <value>The instance number.</value>
        public int InstanceNumber
        {
            get { return _p.InstanceNumber; }
            set { _p.InstanceNumber = value; }
        }
        /// <summary>
        /// Gets or sets Modality.
        /// </summary>
        /// <value>The modality.</value>
        public string Modality
        {
            get { return _p.Modality; }
            set { _p.Modality = value; }
        }
        /// <summary>
        /// Gets or sets the PatientGroup for which to retrieve the image.
        /// </summary>
        /// <value>The patient group.</value>
        public string PatientGroup
        {
            get { return _p.PatientGroup; }
            set { _p.PatientGroup = value; }
        }
        /// <summary>
        /// Gets or sets the PatientID for which to retrieve the image.
        /// </summary>
        /// <value>The patient ID.</value>
        public string PatientID
        {
            get { return _p.PatientID; }
            set { _p.PatientID = value; }
        }
        /// <summary>
        /// Gets or sets the UID for the series for which to retrieve the image.
        /// </summary>
        /// <value>The series instance UID.</value>
        public string SeriesInstanceUID
        {
            get { return _p.SeriesInstanceUID; }
            set { _p.SeriesInstanceUID = value; }
        }
        /// <summary>
        /// Gets or sets the UID for the specfic DICOM file.
        /// </summary>
        /// <value>The SOP instance UID.</value>
        public string SOPInstanceUID
        {
            // Setting this to "0" suppresses the data-source load and returns only a cached copy,
            // if one exists.
            get { return _p.SOPInstanceUID; }
            set { _p.SOPInstanceUID = value; }
        }
        /// <summary>
        /// Gets or sets the UID for the study containing the image to retrieve.
        /// </summary>
        /// <value>The study instance UID.</value>
        public string StudyInstanceUID
        {
            get { return _p.StudyInstanceUID; }
            set { _p.StudyInstanceUID = value; }
        }

        /// <summary>
        /// Gets the parameters for the <see cref="DicomFileFromDatasource"/> service.
        /// </summary>
        /// <value>An instance of a <see cref="DicomFileFromDatasourceParams"/> object.</value>
        public override object ExecutableParameters
        {
            // The same instance is returned each time, so the executable writes Result into the
            // object this request owns.
            get { return _p; }
        }
    }
}
