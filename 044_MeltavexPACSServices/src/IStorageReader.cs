using System;
using System.Collections.Generic;
using System.IO;

namespace Meltavex.PACS.Services
{
    public interface IStorageReader : IDisposable, IStorageProvider
    {
        /// <summary>
        /// Reads the data at the given position
        /// </summary>
        /// <param name="dataInfo">position and path to read data from</param>
        /// <returns>A stream of data at the input position</returns>
        Stream ReadData(
            StorageDataInfo dataInfo,
            Meltavex.PACS.Data.Storage.IDataAccessForStorage dataAccess);
        
        /// <summary>
        /// Pulls data into local storage without returning a stream, unlike ReadData.
        /// </summary>
        void DownloadData(StorageDataInfo dataInfo, Meltavex.PACS.Data.Storage.IDataAccessForStorage dataAccess);
        /// <summary>
        /// Batch form of the overload above, handling a whole list in one call.
        /// </summary>
        void DownloadData(List<StorageDataInfo> dataInfoList, Meltavex.PACS.Data.Storage.IDataAccessForStorage dataAccess);

        /// <summary>
        /// Checks to see if the input data exists in storage
        /// </summary>
        /// <param name="dataInfo">The data's path b/c or position in storage</param>
        /// <returns>Whether the data exists</returns>
        bool DataExists(StorageDataInfo dataInfo);

        IStorageSettings Settings { get; }

        /// <summary>
        /// When false, the ReadSeries and ReadDatasets members below can't be used to list this
        /// storage's contents.
        /// </summary>
        bool CanQueryForData { get; }

        /// <summary>
        /// Query for all series from the storage CSP.
        /// </summary>
        /// <param name="studyUID">The study attached to the query series.</param>
        List<SeriesStudyInfo> ReadSeries(string studyUID);

        /// <summary>
        /// Takes a study UID only, so the results cover every series in the study.
        /// </summary>
        List<DatasetsSeriesInfo> ReadDatasetsForStudy(string studyUID);

        List<DatasetsSeriesInfo> ReadDatasetsForSeries(string studyUID, string seriesUID);
    }
}
