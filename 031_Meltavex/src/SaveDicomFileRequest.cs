/*
 * Queues caching of a DICOM file. The constructor fills CacheLoader.FileCacheArgs and puts the
 * patient group into DataSourceName. DoExecute returns EnsureCachedFile's string in a Completed
 * result, or any exception in an Error result.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.PACS.Data;

class SaveDicomFileRequest : Request
{
    private CacheLoader.FileCacheArgs m_args;

    public SaveDicomFileRequest(DataSource dataSource, DicomFile df, String patientGroup)
    {
        m_args = new CacheLoader.FileCacheArgs();
        m_args.SourceDataSource = dataSource;
        m_args.SourceFile = df;
        m_args.DataSourceName = patientGroup;
    }


    protected override RequestResult DoExecute()
    {
        RequestResult result;

        try
        {
            String cachedFile = CacheLoader.EnsureCachedFile(m_args);
            result = new RequestResult(RequestState.Completed, cachedFile);
        }
        catch (Exception ex)
        {
            result = new RequestResult(RequestState.Error, ex);
        }

        return result;
    }
}
