using System;
using System.Runtime.Serialization;



namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Contains the info about a routing rule.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteRule
    {
        #region Public Methods

        /// <summary>
        /// The unique ID of rule.
        /// </summary>
        [DataMember()]
        public virtual Int32 RuleID
        {
            // A routing rule. Datasets that match Modality, Radiologist, Physician and the time
            // window go to DestinationID at this Priority.
            get;
            set;
        }

        /// <summary>
        /// The destination of the rule.
        /// </summary>
        [DataMember()]
        public virtual Int32 DestinationID
        {
            get;
            set;
        }

        /// <summary>
        /// the active state of the current rule. If its set to false this rule is
        /// not used.
        /// </summary>
        [DataMember()]
        public virtual Byte Active
        {
            // Active is a byte, not a bool, so any nonzero value passes a nonzero test. Code that
            // compares it to 1 will treat other nonzero values differently.
            get;
            set;
        }

        /// <summary>
        /// The activation date/time relative to the last time a dataset was routed.
        /// </summary>
        [DataMember()]
        public virtual DateTime? Start
        {
            // Start and Stop are nullable, so null leaves that side of the window open.
            get;
            set;
        }

        /// <summary>
        /// The deactivation date/time relative to the last time a dataset was routed.
        /// </summary>
        [DataMember()]
        public virtual DateTime? Stop
        {
            get;
            set;
        }

        /// <summary>
        /// a bit wise filed representing the days that this rule should be active.
        /// </summary>
        [DataMember()]
        public virtual Byte DaysOfTheWeek
        {
            // The bits of a byte give room for all seven days. Which bit stands for which day is
            // not defined in this type.
            get;
            set;
        }

        /// <summary>
        /// The priority of this rule, any dataset that matches this rule will be placed
        /// at this priority. If this is set it will override any previously trumped
        /// analytics rules.
        /// </summary>
        [DataMember()]
        public virtual Byte Priority
        {
            // A byte, so rule priorities range from 0 to 255.
            get;
            set;
        }

        /// <summary>
        /// An ID that represents a radiologist.
        /// </summary>
        [DataMember()]
        public virtual Int32? Radiologist
        {
            // Radiologist and Physician are nullable, so null means the rule places no condition
            // on that person.
            get;
            set;
        }

        /// <summary>
        /// An ID that represents a physician.
        /// </summary>
        [DataMember()]
        public virtual Int32? Physician
        {
            get;
            set;
        }

        /// <summary>
        /// Contains a list of modality a semi-colon delimited that this rule
        /// should apply to.
        /// </summary>
        [DataMember()]
        public virtual String Modality
        {
            // This holds several modalities in one string separated by ';', so readers must split
            // it rather than compare the whole string.
            get;
            set;
        }

        /// <summary>
        /// Contains a custom field
        /// </summary>
        [DataMember()]
        public virtual String Custom1
        {
            get;
            set;
        }

        /// <summary>
        /// Contains a custom field
        /// </summary>
        [DataMember()]
        public virtual String Custom2
        {
            get;
            set;
        }

        /// <summary>
        /// Contains a custom field
        /// </summary>
        [DataMember()]
        public virtual String Custom3
        {
            get;
            set;
        }

        #endregion
    }
}
