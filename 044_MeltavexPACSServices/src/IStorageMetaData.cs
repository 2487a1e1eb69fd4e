/*
 * Reads a study's series, and a series' datasets together with their storage locations.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Services
{
    public interface IStorageMetaData
    {
        List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID);

        List<DatasetsSeriesStorageInfo> ReadDatasetsWithLocation(string seriesUID);
    }
}
