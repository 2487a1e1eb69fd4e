using System;
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Identifies a DICOM dataset.
    /// </summary>
    [Serializable]
    public class DicomDatasetIdentifier
    {
        /// <summary>
        /// Group of the requested studies.
        /// </summary>
        private string _patientGroup;
        /// <summary>
        /// The four identifying setters reject null or empty values by throwing, so a stored value
        /// is never empty. Until a value is assigned, the getter still returns null.
        /// </summary>
        public string PatientGroup
        {
            get { return _patientGroup; }
            set { if (!String.IsNullOrEmpty(value)) _patientGroup = value; else throw new Exception("Patient Group is required."); }
        }

        /// <summary>
        /// Unique patient Identifier of the requested studies.
        /// </summary>
        private string _patientID;
        public string PatientID
        {
            get { return _patientID; }
            set { if (!String.IsNullOrEmpty(value)) _patientID = value; else throw new Exception("Patient ID is required."); }
        }

        /// <summary>
        /// Unique study instance identifier for a requested image file.
        /// </summary>
        private string _studyUID;
        public string StudyUID
        {
            get { return _studyUID; }
            set { if (!String.IsNullOrEmpty(value)) _studyUID = value; else throw new Exception("Study UID is required."); }
        }

        /// <summary>
        /// Unique series instance identifier for the requested image file.
        /// </summary>
        private string _seriesUID;
        public string SeriesUID
        {
            get { return _seriesUID; }
            set { if (!String.IsNullOrEmpty(value)) _seriesUID = value; else throw new Exception("Series UID is required."); }
        }

        public string SeriesModality
		{
			get { return _seriesModality; }
			// Null is normalised to an empty string, so once set this value is never null. Before
			// any assignment it is still null.
			set { if (value == null) value = ""; _seriesModality = value; }
		}

		private string _seriesModality;

		private int _imageNum;
		/// <summary>
		/// No range check is done here. Zero, negative and missing values are all accepted.
		/// </summary>
		public int ImageNum
		{
			get { return _imageNum; }
			set { _imageNum = value; }
		}

		private string _instanceUID;
		/// <summary>
		/// Unlike the UIDs above, this value is not validated. Null or empty is accepted.
		/// </summary>
		public string InstanceUID
		{
			get { return _instanceUID; }
			set { _instanceUID = value; }
		}
	}
}
