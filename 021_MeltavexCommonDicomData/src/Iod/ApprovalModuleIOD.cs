namespace Meltavex.Common.DicomData.Iod { 
    using System;

    /// <summary>
    /// PS3.3 2007 - Section C.8.9.3
    /// Approval Module
    /// </summary>
    public sealed class ApprovalModuleIOD
        : IODLegacy {

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ApprovalModuleIOD() {
            // no-op
        }

        /// <summary>
        /// Constructor that wraps an element list
        /// </summary>
        public ApprovalModuleIOD(ElementList el)
            : base(el) {
            // no-op
        }

        #endregion

        #region Properties

        /// <summary>
        /// PS3.3 2007 - Section C.8.9.3.1
        /// (300E, 0002) Approval Status
        /// </summary>
        public string ApprovalStatus {
            get {
                return GetString(VrDictionary.Tags.ApprovalStatus);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ApprovalStatus, VR.CS, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.9.3.2
        /// Review Date
        /// </summary>
        public DateTime ReviewDate {
            get {
                return GetDate(VrDictionary.Tags.ReviewDate);
            }
            set {
                SetDate(VrDictionary.Tags.ReviewDate, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.9.3.3
        /// Review Time
        /// </summary>
        public DateTime ReviewTime {
            get {
                return GetTime(VrDictionary.Tags.ReviewTime);
            }
            set {
                SetTime(VrDictionary.Tags.ReviewTime, value);
            }
        }
        /// <summary>
        /// Review Date and Review Time combined
        /// </summary>
        public DateTime ReviewDateTime {
            get {
                // Date and time are read from two separate attributes and joined into one value;
                // if either is absent the result depends on GetCombinedDateTime.
                return GetCombinedDateTime(VrDictionary.Tags.ReviewDate, VrDictionary.Tags.ReviewTime);
            }
            set {
                // The same DateTime is written twice, once as the date part and once as the time
                // part, so the two attributes always change together through this setter.
                SetDate(VrDictionary.Tags.ReviewDate, value);
                SetTime(VrDictionary.Tags.ReviewTime, value);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Section C.8.9.3.5
        /// Reviewer Name
        /// </summary>
        public PersonName ReviewerName {
            get {
                return GetPersonName(VrDictionary.Tags.ReviewerName);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                // Only FullName is written, as one PN string.
                SetString(VrDictionary.Tags.ReviewerName, VR.PN, value.FullName);
            }
        }

        #endregion Properties
    }
}
