/*
 * Defines a session-bound WCF contract for editing series. It covers updating, deleting and moving
 * series between studies, rewriting series files and setting the critical-findings flag.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangeSeries")]
    public interface IChangeSeries
    {
        /// <summary>
        /// Returns a long from the SeriesStudyInfo update.
        /// </summary>
        [OperationContract(Name = "Series_07_01_02")]
        long UpdateSeries(SeriesStudyInfo seriesStudyInfo);
        /// <summary>
        /// Takes the current series UID plus the new ID and description to apply to that series'
        /// files.
        /// </summary>
        [OperationContract(Name = "Series_07_01_03")]
        void UpdateSeriesFiles(string currentSeriesUID, string newSeriesID, string newDescription);
        [OperationContract(Name = "Series_07_01_05")]
        void DeleteSeries(string seriesUID);
        /// <summary>
        /// Both arguments are UIDs: the series to move and the study that receives it.
        /// </summary>
        [OperationContract(Name = "Series_07_01_07")]
        void MoveSeriesToStudy(string seriesUID, string newStudyUID);
        [OperationContract(Name = "Series_07_01_08")]
        void UpdateSeriesHasCriticalFindings(string seriesUID, bool hasCriticalFindings);
    }
}
