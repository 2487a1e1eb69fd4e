/*
 * Wraps one image fetch as a queued request. The constructor packs the instance's identifying
 * values into a CacheLoader.ImageRequest, the read-only properties give those values back, and
 * DoExecute passes the whole record to CacheLoader.GetDicomFile. Success and failure both return
 * as a RequestResult, not as a thrown exception.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.PACS.Data;

class DicomFileLoadRequest : Request
{
    #region Fields

    /// <summary>
    /// This is the single record that the properties read and that DoExecute sends. It is created
    /// once in the constructor and never replaced here.
    /// </summary>
    private CacheLoader.ImageRequest m_imageRequest;

    #endregion
    #region Properties

    /// <summary>
    /// Reports the override flag. The constructor sets it to false, so requests built here start
    /// out not using the override data source.
    /// </summary>
    public Boolean Cached
    {
        get { return m_imageRequest.UseDatasourceOverride; }
    }
    public DataSource CacheDatasource
    {
        get { return m_imageRequest.DatasourceOverride; }
    }
    public Int32 CurrentFileVersion
    {
        get { return m_imageRequest.FileVersion; }
    }
    public DataSource Datasource
    {
        get { return m_imageRequest.DataSource; }
    }
    public Int32 InstanceNumber
    {
        get { return m_imageRequest.ImageNumber; }
    }
    public String Modality
    {
        get { return m_imageRequest.SeriesModality; }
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
        get { return m_imageRequest.SeriesUID; }
    }
    public String SOPInstanceUID
    {
        get { return m_imageRequest.InstanceUID; }
    }
    public String StudyInstanceUID
    {
        get { return m_imageRequest.StudyUID; }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Any exception from the load becomes an Error result that carries the exception, so callers
    /// check the result state instead of catching. A loaded file is returned inside a Completed
    /// result.
    /// </summary>
    protected override RequestResult DoExecute()
    {
        RequestResult result;

        try
        {
            DicomFile df = CacheLoader.GetDicomFile(m_imageRequest);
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
        CacheLoader.ImageRequest imageRequest = new CacheLoader.ImageRequest();
        imageRequest.UseDatasourceOverride = false;
        imageRequest.FileVersion = currentFileVersion;
        imageRequest.DataSource = dataSource;
        imageRequest.ImageNumber = instanceNumber;
        imageRequest.SeriesModality = modality;
        imageRequest.PatientGroup = patientGroup;
        imageRequest.PatientID = patientID;
        imageRequest.SeriesUID = seriesInstanceUID;
        imageRequest.InstanceUID = sopInstanceUID;
        imageRequest.StudyUID = studyInstanceUID;
        m_imageRequest = imageRequest;
    }

    #endregion
}
