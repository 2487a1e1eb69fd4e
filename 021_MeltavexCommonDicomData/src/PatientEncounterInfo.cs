namespace Meltavex.Common.DicomData {
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents basic patient information for a document (e.g. scanned document) .
    /// </summary>
    public class PatientEncounterInfo {
        private string _PatientID;
        private string _PatientGroup;
        private string _FirstName;
        private string _MiddleName;
        private string _LastName;
        /// <summary>
        /// Nullable so an unknown birth date is distinct from a real date.
        /// </summary>
        private DateTime? _BirthDate;
        private string _EncounterID;
        private DateTime? _EncounterDate;
        private string _Department;
        private string _VisitID;

        /// <summary>
        /// Constructor for the PatientEncounterInfo class.
        /// </summary>
        /// <param name="patientID">Patient's new MRN.</param>
        /// <param name="patientGroup">Patient Identifier Group/Domain.</param>
        /// <param name="firstName">Patient First Name.</param>
        /// <param name="lastName">Patient Last Name.</param>
        /// <param name="birthDate">Patient Birth Date.</param>
        /// <param name="department">Patient Encounter Department.</param>
        public PatientEncounterInfo(string patientID, string patientGroup, string firstName, string lastName, DateTime? birthDate, string department = "Radiology") {
            // No argument is checked here, so any of these values may be null; only the department
            // falls back to "Radiology", and only when the argument is omitted rather than passed
            // as null.
            this.PatientID = patientID;
            this.PatientGroup = patientGroup;
            this.FirstName = firstName;
            this.LastName = lastName;
            this.BirthDate = birthDate;
            this.Department = department;
        }

        /// <summary>
        /// Represents Patient ID.
        /// </summary>
        public string PatientID {
            get { return _PatientID; }
            set { _PatientID = value; }
        }

        /// <summary>
        /// Represents Patient Identifier Group/Domain associated with Patient ID property.
        /// </summary>
        public string PatientGroup {
            get { return _PatientGroup; }
            set { _PatientGroup = value; }
        }

        /// <summary>
        /// Provides concatanated full name (first middle last).
        /// </summary>
        public string FullName
        {
            get
            {
                // string.Join treats a null part as empty, so a missing middle name leaves two
                // spaces in a row, which the next step collapses.
                var fullName = string.Join(" ", new [] { FirstName, MiddleName, LastName });
                // Every run of whitespace, including any inside a name part, becomes one space; a
                // leading or trailing space is kept, so a null first name yields a result starting
                // with a space.
                fullName = Regex.Replace(fullName, @"\s+", " ", RegexOptions.Multiline);
                return fullName;
            }
        }

        /// <summary>
        /// Represents Patient Firts Name.
        /// </summary>
        public string FirstName {
            get { return _FirstName; }
            set { _FirstName = value; }
        }

        /// <summary>
        /// Represents Patient Middle Name.
        /// </summary>
        public string MiddleName
        {
            get { return _MiddleName; }
            set { _MiddleName = value; }
        }

        /// <summary>
        /// Represents Patient Last Name.
        /// </summary>
        public string LastName {
            get { return _LastName; }
            set { _LastName = value; }
        }

        /// <summary>
        /// Represents Patient Birthdate.
        /// </summary>
        public DateTime? BirthDate {
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }

        /// <summary>
        /// Represents Account/Encounter Number.
        /// </summary>
        public string EncounterID {
            get { return _EncounterID; }
            set { _EncounterID = value; }
        }

        /// <summary>
        /// Represents Admit/Encounter Datetime.
        /// </summary>
        public DateTime? EncounterDate {
            get { return _EncounterDate; }
            set { _EncounterDate = value; }
        }

        /// <summary>
        /// Represents Encounter Department.
        /// </summary>
        public string Department {
            get { return _Department; }
            set { _Department = value; }
        }

        /// <summary>
        /// Represents Visit ID.
        /// </summary>
        public string VisitID {
            get { return _VisitID; }
            set { _VisitID = value; }
        }
    }
}
