/*
 * Defines a session-bound WCF contract that reads series by UID, by study, as detail, or as
 * candidates for compression.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadSeries")]
    public interface IReadSeries
    {
        [OperationContract(Name = "Ser_05_01_01")]
        SeriesStudyInfo ReadSeries(string seriesUID);
        [OperationContract(Name = "Load_07_01_01")]
        List<SeriesStudyInfo> ReadSeriesForStudy(string studyUID);
        [OperationContract(Name = "Ser_05_01_02")]
        SeriesDetailInfo ReadSeriesDetailBySeriesUID(string seriesUID);
        /// <summary>
        /// Candidates are chosen by modality, a byte ratio and a maximum study date.
        /// </summary>
        [OperationContract(Name = "Ser_05_01_03")]
        List<SeriesDetailInfo> ReadSeriesDetailForCompression(string modality, byte ratio, DateTime maxStudyDate);
    }
}
