/*
 * Queues a fetch of series models for one study from a given data source. The constructor fills
 * CacheLoader.SeriesArgs, and DoExecute returns the result of CacheLoader.GetSeriesModels in a
 * Completed result, or any exception in an Error result.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.PACS.Data;

class LoadSeriesRequest : Request
{
    private CacheLoader.SeriesArgs m_pacsRequest;

    public LoadSeriesRequest(DataSource dataSource, Uid studyInstanceUID)
    {
        m_pacsRequest = new CacheLoader.SeriesArgs();
        m_pacsRequest.Datasource = dataSource;
        m_pacsRequest.StudyUID = studyInstanceUID;
    }


    protected override RequestResult DoExecute()
    {
        RequestResult result;

        try
        {
            IEnumerable<SeriesModel> models = CacheLoader.GetSeriesModels(m_pacsRequest);
            result = new RequestResult(RequestState.Completed, models);
        }
        catch (Exception ex)
        {
            result = new RequestResult(RequestState.Error, ex);
        }

        return result;
    }
}
