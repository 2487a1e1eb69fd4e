/*
 * Filter for view settings by user ID, manufacturer, modality, and study and series descriptions.
 * The string setters store values untouched and each getter returns the stored value passed
 * through PrepStringForDBQuery, so the object holds raw input while callers read prepared text.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Filter a query for view settings.
    /// </summary>
    [Serializable]
    public class ViewSettingsFilter : FilterBase
    {
        /// <summary>
        /// Explicit parameterless constructor; it sets nothing, so every criterion starts null.
        /// </summary>
        public ViewSettingsFilter()
        {
        }

        /// <summary>
        /// User ID.
        /// </summary>
        [DataMember] public int? UserID { get; set; }

        /// <summary>
        /// Manufacturer.
        /// </summary>
        private string _manufacturer;
        /// <summary>
        /// Each read prepares the raw field afresh and leaves it unchanged, unlike the array
        /// getters of other filters that rewrite their stored elements.
        /// </summary>
        [DataMember]
        public string Manufacturer
        {
            get { return this.PrepStringForDBQuery(_manufacturer); }
            set { _manufacturer = value; }
        }

        /// <summary>
        /// Modality.
        /// </summary>
        private string _modality;
        [DataMember]
        public string Modality
        {
            get { return this.PrepStringForDBQuery(_modality); }
            set { _modality = value; }
        }

        /// <summary>
        /// Study Description.
        /// </summary>
        private string _studyDesc;
        [DataMember]
        public string StudyDesc
        {
            get { return this.PrepStringForDBQuery(_studyDesc); }
            set { _studyDesc = value; }
        }

        /// <summary>
        /// Series Description.
        /// </summary>
        private string _seriesDesc;
        [DataMember]
        public string SeriesDesc
        {
            get { return this.PrepStringForDBQuery(_seriesDesc); }
            set { _seriesDesc = value; }
        }
    }
}
