/*
 * Converts the service-layer SeriesStudyInfo into the viewer's series models and back.
 * ToSeriesModel builds a SeriesModel with Uid-wrapped series and study UIDs and normalises the
 * manufacturer, series type and series number. ToBrowserSeriesModel and FromBrowserSeriesModel
 * copy fields one to one between SeriesStudyInfo and BrowserSeriesModel, converting only the type
 * by cast.
 */
using System;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.StudyBrowserView.Models.Series;

namespace Meltavex.PACS.Services
{
    public static class SeriesStudyInfoExtensions
    {
        public static SeriesModel ToSeriesModel(this SeriesStudyInfo src)
        {
            var dataset = new SeriesModel
                {
                    SeriesInstanceUID = new Meltavex.Common.DicomData.Uid(src.SeriesUID),
                    StudyInstanceUID = new Meltavex.Common.DicomData.Uid(src.StudyUID),
                    Modality = src.Modality,
                    SeriesDescription = src.Description,
                    NumberOfFiles = src.NumImages,
                    IsKeyImages = src.IsKeyImages,
                };
                dataset.Manufacturer = string.IsNullOrEmpty(src.Manufacturer) ? string.Empty : src.Manufacturer;
                dataset.HasCriticalFindings = src.HasCriticalFindings;
                // Type is used only when it names a defined DatasetType member; any other number
                // becomes DatasetType value 0.
                dataset.SeriesType = (DatasetType)((System.Enum.IsDefined(typeof(DatasetType), src.Type))
                                         ? src.Type
                                         : 0);
                dataset.ModifiedDate = src.ModifiedDate;
                // SeriesNumber is -1 when SeriesID is null or empty, and otherwise TryParse
                // decides. Because a failed TryParse sets its out value to 0, text "12" gives 12
                // but "A1" gives 0, not -1.
                int seriesNumber = -1;
                if (!string.IsNullOrEmpty(src.SeriesID))
                {
                    int.TryParse(src.SeriesID, out seriesNumber);
                }
                dataset.SeriesNumber = seriesNumber;
                return dataset;
        }

        /// <summary>
        /// Unlike ToSeriesModel, Type is cast without checking that it is defined, and Manufacturer
        /// and SeriesID are kept as raw text, null included.
        /// </summary>
        public static BrowserSeriesModel ToBrowserSeriesModel(this SeriesStudyInfo seriesInfo)
        {
            return new BrowserSeriesModel
                {
                    Description = seriesInfo.Description,
                    HasCriticalFindings = seriesInfo.HasCriticalFindings,
                    IsKeyImages = seriesInfo.IsKeyImages,
                    ID = seriesInfo.ID,
                    SeriesID = seriesInfo.SeriesID,
                    ImageCount = seriesInfo.NumImages,
                    Manufacturer = seriesInfo.Manufacturer,
                    Modality = seriesInfo.Modality,
                    ModifiedDate = seriesInfo.ModifiedDate,
                    SeriesUid = seriesInfo.SeriesUID,
                    StudyUid = seriesInfo.StudyUID,
                    Type = (BrowserSeriesModel.DatasetType) seriesInfo.Type
                };
        }

        /// <summary>
        /// Inverse of ToBrowserSeriesModel; the browser Type enum is narrowed back to a byte.
        /// </summary>
        public static SeriesStudyInfo FromBrowserSeriesModel(this BrowserSeriesModel seriesModel)
        {
            return new SeriesStudyInfo
                {
                    Description = seriesModel.Description,
                    HasCriticalFindings = seriesModel.HasCriticalFindings,
                    IsKeyImages = seriesModel.IsKeyImages,
                    ID = seriesModel.ID,
                    SeriesID = seriesModel.SeriesID,
                    Manufacturer = seriesModel.Manufacturer,
                    Modality = seriesModel.Modality,
                    ModifiedDate = seriesModel.ModifiedDate,
                    NumImages = seriesModel.ImageCount,
                    SeriesUID = seriesModel.SeriesUid,
                    StudyUID = seriesModel.StudyUid,
                    Type = (byte) seriesModel.Type
                };
        }
    }
}
