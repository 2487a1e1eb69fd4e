/*
 * Holds one series record of the exchange cache as a plain class marked only [Serializable], with
 * no data-contract attributes, so binary serialization writes the backing field of every
 * auto-property.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class ExchangeCacheSeriesInfo
    {
        // Constructors

        public ExchangeCacheSeriesInfo()
        {
            // This is an empty constructor
        }

        // Properties

        public Int64    ID                      { get; set; }

        public string   SeriesUID               { get; set; }

        /// <summary>
        /// Same Int64 type as ExchangeCacheStudyInfo.ID, so the two compare without conversion.
        /// </summary>
        public Int64    ExchangeCacheStudyID    { get; set; }

        public string   SeriesID                { get; set; }

        public string   Modality                { get; set; }

        public int      Type                    { get; set; }

        public string   Description             { get; set; }

        /// <summary>
        /// Plain int here, whereas PatientStudyInfo.NumImages is nullable.
        /// </summary>
        public int      NumImages               { get; set; }

        public bool     IsKeyImages             { get; set; }

        public bool     HasCriticalFindings     { get; set; }

        public string   Manufacturer            { get; set; }
    }
}
