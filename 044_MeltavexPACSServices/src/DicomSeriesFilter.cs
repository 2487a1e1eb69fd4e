using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Used for QuerystudyInfo remote messages, this class is the server-side query for DicomSeries Info.
    /// </summary>
    [Serializable]
    public class DicomSeriesFilter : FilterBase
    {
        private string _studyUID;

        /// <summary>
        /// Query for a specific Study UID.
        /// </summary>
        [DataMember]
        public string StudyUID
        {
            // The Study UID is converted on read, so any * in it becomes %.
            get { return PrepStringForDBQuery(_studyUID); }
            set { _studyUID = value; }
        }

        private string[] _seriesUIDs;

        /// <summary>
        /// An array of Series UIDs to query for. 
        /// </summary>
        [DataMember]
        public string[] SeriesUIDs
        {
            // The caller's array is rewritten in place each time it is read, with null entries
            // left as they are.
            get
            {
                if (_seriesUIDs != null)
                {
                    for (var x = 0; x < _seriesUIDs.Length; x++)
                    {
                        _seriesUIDs[x] = PrepStringForDBQuery(_seriesUIDs[x]);
                    }
                }
                return _seriesUIDs;
            }
            set { _seriesUIDs = value; }
        }

        private string _modality;

        /// <summary>
        /// Query based on a specific series modality.
        /// </summary>
        [DataMember]
        public string Modality
        {
            // The modality gets the same * to % conversion on read.
            get { return PrepStringForDBQuery(_modality); }
            set { _modality = value; }
        }

        private string _seriesID;

        /// <summary>
        /// Query based on a series ID. This may include wild cards.
        /// </summary>
        [DataMember]
        public string SeriesID
        {
            get { return PrepStringForDBQuery(_seriesID); }
            set { _seriesID = value; }
        }
    }
}
