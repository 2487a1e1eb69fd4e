using System.ComponentModel;
using System.IO;
using Meltavex.Common.DicomData;
using Meltavex.PACS.Data;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;
using Meltavex.PACS.Services;


/// <summary>
/// <see cref="IExecutable"/> service that returns a cached or original version of a <see cref="DicomFile"/>.
/// </summary>
internal sealed class DicomFileFromDatasourceExecutable : DicomFileFromDatasource, IStreamDicomFileFromDatasource
{
    #region Public Members
    #endregion

    #region Protected Members

    /// <summary>
    /// Loads a Dicom file from a datasource.
    /// </summary>
    /// <param name="execParams">An instance of DicomFileFromDatasourceParams.</param>
    protected override void OnLoadDicomFile(DicomFileFromDatasourceParams execParams)
    {
        // The whole file is read into memory before parsing, and progress is reported as 50 once
        // the bytes have arrived.
        byte[] bytes = LoadFullDicomFile(execParams);

        OnProgressChanged(new ProgressChangedEventArgs(50, execParams));

        // Result is set only after parsing succeeds; a parse error propagates to the base class,
        // which reports it.
        execParams.Result = GetDicomFile(bytes);            
    }

    #endregion

    #region Private Members
    private byte[] LoadFullDicomFile(DicomFileFromDatasourceParams e)
    {
        // The cache data source is used only when Cached is set, it is present and its status is
        // not Unavailable; in every other case the primary data source is read.
        var ds = (e.Cached && e.CacheDatasource != null && e.CacheDatasource.Status != DataSourceStatus.Unavailable) ?
            e.CacheDatasource : e.Datasource;
        var dsID = new DicomDatasetIdentifier
        {
            PatientGroup = e.PatientGroup,
            PatientID = e.PatientID,
            StudyUID = e.StudyInstanceUID,
            SeriesModality = e.Modality,
            SeriesUID = e.SeriesInstanceUID,
            ImageNum = e.InstanceNumber,
            InstanceUID = e.SOPInstanceUID,
        };

        // Chunk arguments 0 and 0 are passed here to ask for the full image in a single call
        // rather than one pixel chunk.
        return ds.PatientData.GetImageChunk(dsID, 0,0);               
    }

    private DicomFile GetDicomFile(byte[] bytes)
    {
        // The stream wraps the byte array without copying it. It is read-only, and publiclyVisible
        // is true so the buffer can be exposed to the parser.
        using (var ms = new MemoryStream(bytes, 0, bytes.Length, false, true))
        {
            return DicomFile.FromStream(ms);
        }
    }

    #endregion


}
