using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>   Information queue. store the general data of ECG </summary>

    public  class ECGGeneralInfo : ICloneable
    {
        /// <summary>
        /// Text fields start as Strings.NotAvailable so the display never shows null.
        /// </summary>
        public ECGGeneralInfo()
        {
            PatientName = Strings.NotAvailable;
            PatientID =  Strings.NotAvailable;
            PatientAge = Strings.NotAvailable;
            // Both dates default to the current time, not a missing value, so a default cannot be
            // told apart from a real date.
            PatientDOB = DateTime.Now;
            PatientGender = Strings.NotAvailable;
            PatientEthnicGroup = Strings.NotAvailable;
            StudyID = Strings.NotAvailable;
            StudyInstanceUID = Strings.NotAvailable;
            StudyDate = DateTime.Now;
            // Lists start empty, not null; Clone still checks for null because the setters accept
            // it.
            PhysiciansReadingStudy = new List<string>() ;
            Technicians = new List<string>() ;
            ReferringPhysician = Strings.NotAvailable;
        }


        #region public properties

        /// <summary>   Name of the patient.</summary>
        ///
        /// <value> The name of the patient. </value>

        public string PatientName { get; set; }

        /// <summary>   Identifier for the patient.</summary>
        /// <value> The patient's identifier. </value>

        public string PatientID { get; set; }

        /// <summary>   Gets or sets the patient age. </summary>
        /// <value> The patient age. </value>

        public string PatientAge { get; set; }

        /// <summary>   The Patient Birth Date,Type DA. </summary>
        ///
        /// <value> The patient date of birth. </value>

        public DateTime PatientDOB { get; set; }

        /// <summary>   Patient Sex (DICOM tag Type CS From, by TS). </summary>
        /// <value> The patient gender. </value>

        public string PatientGender { get;set; }

        /// <summary>   Gets or sets the patient ethic group. </summary>
        /// <value> The patient ethnic group. </value>

        public string PatientEthnicGroup { get; set; }

        /// <summary>   User or equipment generated Study identifier. </summary>
        ///
        /// <value> Identifier for the study. </value>

        public string StudyID { get; set; }

        /// <summary>   Unique identifier for the Study. </summary>
        ///
        /// <value> The study instance uid. </value>

        public string StudyInstanceUID { get; set; }

        /// <summary>   Date the Study started. </summary>
        ///
        /// <value> The study date. </value>

        public DateTime StudyDate { get; set; }

        /// <summary>   Names of the physicians reading the study. </summary>
        /// <value> The physicians reading study. </value>

        public List<string> PhysiciansReadingStudy { get; set; }

        /// <summary>   Gets or sets the technicians that processing. </summary>
        /// <value> The technicians. </value>

        public List<string> Technicians { get; set; }

        /// <summary>   Gets or sets the name of the physician. </summary>
        /// <value> The name of the referring physician. </value>

        public string ReferringPhysician { get; set; }
        #endregion public properties

        #region Public Methods

        public DateTime[] GetDates()
        {
            // Order is fixed: index 0 is StudyDate, index 1 is PatientDOB.
            return new List<DateTime>{ StudyDate ,PatientDOB}.ToArray();
        }
        /// <summary>   Creates a new object that is a copy of the current instance. </summary>
        ///
        /// <returns>   A new object that is a copy of this instance. </returns>

        public object Clone()
        {
            // Strings and DateTimes are immutable, so a shallow copy is enough for them; only the
            // two lists need new instances so the copies do not share them.
            ECGGeneralInfo copy = (ECGGeneralInfo)MemberwiseClone();
            if (PhysiciansReadingStudy != null)
            {
                copy.PhysiciansReadingStudy = new List<string>(PhysiciansReadingStudy);
            }
            if (Technicians != null)
            {
                copy.Technicians = new List<string>(Technicians);
            }
            return copy;
        }
        #endregion public Methods
    }
}
