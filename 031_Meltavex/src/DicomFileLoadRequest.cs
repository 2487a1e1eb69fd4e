using System;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.PACS.Data;

/// <summary>
/// Loads one DICOM image through CacheLoader from the given datasource.
/// </summary>
class DicomFileLoadRequest : Request
{
    #region Fields

    private CacheLoader.ImageRequest m_imageRequest;

    #endregion
    #region Properties

    public Boolean Cached
    {
        get { return m_imageRequest.Cached; }
    }
    /// <summary>
    /// The constructor ignores cacheDataSource, so this returns whatever ImageRequest holds by
    /// default.
    /// </summary>
    public DataSource CacheDatasource
    {
        get { return m_imageRequest.CacheDatasource; }
    }
    public Int32 CurrentFileVersion
    {
        get { return m_imageRequest.CurrentFileVersion; }
    }
    public DataSource Datasource
    {
        get { return m_imageRequest.Datasource; }
    }
    public Int32 InstanceNumber
    {
        get { return m_imageRequest.InstanceNumber; }
    }
    public String Modality
    {
        get { return m_imageRequest.Modality; }
    }
    public String PatientGroup
    {
        get { return m_imageRequest.PatientGroup; }
    }
    public String PatientID
    {
        get { return m_imageRequest.PatientID; }
    }
    public String SeriesInstanceUID
    {
        get { return m_imageRequest.SeriesInstanceUID; }
    }
    public String SOPInstanceUID
    {
        get { return m_imageRequest.SOPInstanceUID; }
    }
    public String StudyInstanceUID
    {
        get { return m_imageRequest.StudyInstanceUID; }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Failures come back as a result in the Error state with the exception as its payload.
    /// </summary>
    protected override RequestResult DoExecute()
    {
        RequestResult result;

        try
        {
            DicomFile df = CacheLoader.GetDicomFile(m_imageRequest);
            result = new RequestResult(RequestState.Success, df);
        }
        catch (Exception ex)
        {
            result = new RequestResult(RequestState.Error, ex);
        }

        return result;
    }

    #endregion
    #region Initialization

    public DicomFileLoadRequest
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
        // Built in a local and assigned only once fully populated.
        CacheLoader.ImageRequest imageRequest = new CacheLoader.ImageRequest();
        // Cached is false, so the load goes to the datasource rather than the cache.
        imageRequest.Cached = false;
        imageRequest.CurrentFileVersion = currentFileVersion;
        imageRequest.Datasource = dataSource;
        imageRequest.InstanceNumber = instanceNumber;
        imageRequest.Modality = modality;
        imageRequest.PatientGroup = patientGroup;
        imageRequest.PatientID = patientID;
        imageRequest.SeriesInstanceUID = seriesInstanceUID;
        imageRequest.SOPInstanceUID = sopInstanceUID;
        imageRequest.StudyInstanceUID = studyInstanceUID;
        m_imageRequest = imageRequest;
    }

    #endregion
}
