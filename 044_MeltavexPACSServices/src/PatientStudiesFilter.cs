/*
 * Collects search criteria for patient studies and renders the ones that are set as one line of
 * text. Data-contract string properties keep raw input in private fields and return it through
 * FilterBase's PrepStringForDBQuery on each read, while the two string-array properties prepare
 * their elements in place. Public fields carry the remaining dates, flags, ID lists and status
 * arrays. ToString reads both kinds of member and appends a labelled entry only for criteria that
 * hold a value.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>
	/// With [DataContract], DataContractSerializer includes only [DataMember] members, so the
	/// public fields and the unmarked auto-property below travel only through [Serializable] binary
	/// serialization.
	/// </summary>
	[Serializable][DataContract]
	public class PatientStudiesFilter : FilterBase
	{
		public const string AssignedToCurrentUserNameToken = "[[CURRENTUSERNAME]]";

		/// <summary>
		/// Stored as given with no range check, so zero or a negative count is accepted here.
		/// </summary>
		private int _maxStudies;
		[DataMember] public int MaxStudies
		{
			get { return _maxStudies; }
			set { _maxStudies = value; }
		}

		private bool _getAllStudies;
		[DataMember] public bool GetAllStudies
		{
			get { return _getAllStudies; }
			set { _getAllStudies = value; }
		}
		/// <summary>
		/// Holds the caller's array reference; the getter below overwrites its elements, so the
		/// caller's own array changes too.
		/// </summary>
		private string[] patientGroup;
		[DataMember] public string[] PatientGroup
		{
			get
			{
				// On each read every element is replaced by its PrepStringForDBQuery result and
				// the same array is returned; reading twice prepares already-prepared text a
				// second time, and a null array is returned as null.
				if (patientGroup != null)
				{
					for (int i = 0; i < patientGroup.Length; i++)
					{
						patientGroup[i] = this.PrepStringForDBQuery(patientGroup[i]);
					}
				}
				return patientGroup;
			}
			set { patientGroup = value; }
		}
		private string patientID;
		[DataMember] public string PatientID
		{
			// Unlike the arrays, scalar getters leave the field raw and prepare a fresh result per
			// read, so reading never changes the stored value.
			get { return this.PrepStringForDBQuery(patientID); }
			set { patientID = value; }
		}
		private string patientLastName;
		[DataMember] public string PatientLastName
		{
			get { return this.PrepStringForDBQuery(patientLastName); }
			set { patientLastName = value; }
		}
		private string patientFirstName;
		[DataMember] public string PatientFirstName
		{
			get { return this.PrepStringForDBQuery(patientFirstName); }
			set { patientFirstName = value; }
		}
		private string patientGender;
		[DataMember] public string PatientGender
		{
			get { return this.PrepStringForDBQuery(patientGender); }
			set { patientGender = value; }
		}
		private string studyID;
		[DataMember] public string StudyID
		{
			get { return this.PrepStringForDBQuery(studyID); }
			set { studyID = value; }
		}
		private string studyUID;
		[DataMember] public string StudyUID
		{
			get { return this.PrepStringForDBQuery(studyUID); }
			set { studyUID = value; }
		}
		private string accession;
		[DataMember] public string Accession
		{
			get { return this.PrepStringForDBQuery(accession); }
			set { accession = value; }
		}
		private string institution;
		[DataMember] public string Institution
		{
			get { return this.PrepStringForDBQuery(institution); }
			set { institution = value; }
		}
		private string studyAnatomicalArea;
		[DataMember] public string StudyAnatomicalArea
		{
			get { return this.PrepStringForDBQuery(studyAnatomicalArea); }
			set { studyAnatomicalArea = value; }
		}
		private string radiologistLastName;
		/// <summary>
		/// The property name differs from its field name; the data contract uses the property name,
		/// while binary serialization records the field.
		/// </summary>
		[DataMember] public string StudyRadiologistLastNameOrUserName
		{
			get { return this.PrepStringForDBQuery(radiologistLastName); }
			set { radiologistLastName = value; }
		}
		private string physicianLastName;
		[DataMember] public string StudyPhysicianLastNameOrUserName
		{
			get { return this.PrepStringForDBQuery(physicianLastName); }
			set { physicianLastName = value; }
		}
		private string currentUserName;
		[DataMember] public string CurrentUserName
		{
			get { return this.PrepStringForDBQuery(currentUserName); }
			set { currentUserName = value; }
		}
		private string custom1;
		[DataMember] public string Custom1
		{
			get { return this.PrepStringForDBQuery(custom1); }
			set { custom1 = value; }
		}
		private string custom2;
		[DataMember] public string Custom2
		{
			get { return this.PrepStringForDBQuery(custom2); }
			set { custom2 = value; }
		}
		private string custom3;
		[DataMember] public string Custom3
		{
			get { return this.PrepStringForDBQuery(custom3); }
			set { custom3 = value; }
		}
		private string _assignedTo;
		[DataMember] public string AssignedTo
		{
			get { return this.PrepStringForDBQuery(_assignedTo); }
			set { _assignedTo = value; }
		}
		private string[] studyModalities;
		[DataMember] public string[] StudyModalities
		{
			get
			{
				if (studyModalities != null)
				{
					for (int i = 0; i < studyModalities.Length; i++)
					{
						studyModalities[i] = this.PrepStringForDBQuery(studyModalities[i]);
					}
				}
				return studyModalities;
			}
			set { studyModalities = value; }
		}
		private string _pathologicEntity;
		[DataMember] public string PathologicEntity
		{
			get { return this.PrepStringForDBQuery(_pathologicEntity); }
			set { _pathologicEntity = value; }
		}

		/// <summary>
		/// Auto-property with no [DataMember], so it sits outside the data contract like the public
		/// fields that follow.
		/// </summary>
		public DateTime? BirthDateRangeStart { get; set; }
		/// <summary>
		/// The exact birth date and the BirthDateRangeStart/BirthDateRangeEnd bounds are
		/// independent; ToString lists each one that has a value, with nothing tying them together
		/// or ordering the range.
		/// </summary>
		public DateTime? PatientBirthDate;

		public string[] FacilityID;

		public int[] StudyRadiologistID;
		public int[] StudyPhysicianID;

		public string[] OrganSystems;
		public string[] AnatomicLocations;
		public string[] PathologicCategories;
		public string[] Qualities;
		public string[] Difficulties;
		public bool? HasKeyImages;
		public bool? HasCriticalFindings;
		public bool? IsTeachingFile;
		public bool? IsStudyOfInterest;
		public bool? HasReport;
		public bool? HasNotes;
		public bool? IsAssignedTo;
		/// <summary>
		/// The field shares its name with the ProcedureStatus type, which is why ToString names the
		/// type by its full namespace when iterating; StudyStatus and StudyPriority do the same.
		/// </summary>
		public ProcedureStatus[] ProcedureStatus;
		public bool? IsValid;
		public StudyStatus[] StudyStatus;
		public DateTime? StudyLastStatusUpdate;
		public int[] StudyCurrentUserID;
		public StudyPriority[] StudyPriority;
		public DateTime? StudyDateRangeStart;
		public DateTime? StudyDateRangeEnd;
		/// <summary>
		/// ToString compares this to "Custom" with case-sensitive equality to decide whether the
		/// study date range is shown.
		/// </summary>
		public string StudyDateValue;
		public DateTime? LastUpdatedDate;
		public string LastUpdatedValue;
        /// <summary>
        /// A data member, so it travels in the contract, unlike the neighbouring public fields.
        /// </summary>
        private string _institutionalDepartmentName;
        [DataMember]
        public string InstitutionalDepartmentName
        {
            get { return PrepStringForDBQuery(_institutionalDepartmentName); }
            set { _institutionalDepartmentName = value; }
        }
		public DateTime? AssignedToDate;
		public DateTime? BirthDateRangeEnd;
		public string[] PreliminaryResults;

        /// <summary>
        /// Like InstitutionalDepartmentName, a data member whose getter prepares the stored
        /// admission ID on each read.
        /// </summary>
        private string _admissionID;
        [DataMember]
        public string AdmissionID
        {
            get
            {
                return this.PrepStringForDBQuery(_admissionID);
            }
            set
            {
                this._admissionID = value;
            }
        }
		
		/// <summary>
		/// Builds the text in a fixed order: scalar strings, assignment and flag values, date
		/// selectors, birth range, then the lists. Entries are concatenated with no separator
		/// between them, so two set criteria read as Patient ID: &lt;…&gt;Study ID: &lt;…&gt;.
		/// </summary>
		public override string ToString()
		{
			var output = new StringBuilder();
			// String checks go through the getters, so both the test and the printed text use the
			// prepared value; whitespace-only results are skipped.
			if (!string.IsNullOrWhiteSpace(this.PatientID))
			{
				output.Append("Patient ID: <" + this.PatientID + ">");
			}
			if (!string.IsNullOrWhiteSpace(this.PatientLastName))
			{
				output.Append("Patient Last Name: <" + this.PatientLastName + ">");
			}
			if (!string.IsNullOrWhiteSpace(this.PatientFirstName))
			{
				output.Append("Patient First Name: <" + this.PatientFirstName + ">");
			}
			if (!string.IsNullOrWhiteSpace(PatientGender))
			{
				output.Append("Gender Name: <" + this.PatientGender + ">");
			}
			if (!string.IsNullOrWhiteSpace(StudyID))
			{
				output.Append("Study ID: <" + this.StudyID + ">");
			}
			if (!string.IsNullOrWhiteSpace(StudyUID))
			{
				output.Append("Study UID: <" + this.StudyUID + ">");
			}
			if (!string.IsNullOrWhiteSpace(Accession))
			{
				output.Append($"Accession: <{Accession}>");
			}
			if (!string.IsNullOrWhiteSpace(Institution))
			{
				output.Append($"Institution: <{Institution}>");
			}
			if (!string.IsNullOrWhiteSpace(StudyAnatomicalArea))
			{
				output.Append($"Anatomical Area: <{StudyAnatomicalArea}>");
			}
			if (!string.IsNullOrWhiteSpace(StudyRadiologistLastNameOrUserName))
			{
				output.Append($"Radiologist Last Name: <{StudyRadiologistLastNameOrUserName}>");
			}
			if (!string.IsNullOrWhiteSpace(StudyPhysicianLastNameOrUserName))
			{
				output.Append($"Physician First Name: <{StudyPhysicianLastNameOrUserName}>");
			}
			if (!string.IsNullOrWhiteSpace(CurrentUserName))
			{
				output.Append($"Current User Name: <{CurrentUserName}>");
			}
			if (!string.IsNullOrWhiteSpace(Custom1))
			{
				output.Append("Custom1: <" + Custom1 + ">");
			}
			if (!string.IsNullOrWhiteSpace(Custom2))
			{
				output.Append("Custom2: <" + Custom2 + ">");
			}
			if (!string.IsNullOrWhiteSpace(Custom3))
			{
				output.Append("Custom3: <" + Custom3 + ">");
			}
			if (!string.IsNullOrWhiteSpace(AssignedTo))
			{
				output.Append("Assigned To: <" + AssignedTo + ">");
			}
			// Nullable values are concatenated directly, so the DateTime or bool prints with its
			// default ToString, which for dates depends on the current culture.
			if (AssignedToDate.HasValue)
			{
				output.Append("Assigned To Date: <" + AssignedToDate + ">");
			}
			if (IsAssignedTo.HasValue)
			{
				// Prints whenever set, so false appears as Is Assigned To: <False>.
				output.Append("Is Assigned To: <" + IsAssignedTo.ToString() + ">");
			}
			if (PatientBirthDate.HasValue)
			{
				output.Append("Patient Birthdate: <" + this.PatientBirthDate + ">");
			}
			if (HasKeyImages.HasValue)
			{
				output.Append("Has Key Images: <" + HasKeyImages + ">");
			}
			if (HasCriticalFindings.HasValue)
			{
				output.Append("Has Critical Findings: <" + HasCriticalFindings + ">");
			}
			if (IsTeachingFile.HasValue)
			{
				output.Append("Is TeachingFile: <" + IsTeachingFile + ">");
			}
			if (HasReport.HasValue)
			{
				output.Append("Has Report: <" + HasReport + ">");
			}
			if (HasNotes.HasValue)
			{
				output.Append("Has Notes: <" + HasNotes + ">");
			}
			// The selector text is printed whenever non-empty, but the range bounds below only
			// when it equals "Custom" exactly; with "custom" or null, set bounds are omitted.
			if (!string.IsNullOrEmpty(StudyDateValue))
			{
				output.Append("Study Date Value: <" + this.StudyDateValue + ">");
			}
			if (StudyDateValue == "Custom")
			{
				if (StudyDateRangeStart.HasValue)
				{
					output.Append("Study Date Range Start: <" + StudyDateRangeStart + ">");
				}
				if (StudyDateRangeEnd.HasValue)
				{
					output.Append("Study Date Range End: <" + StudyDateRangeEnd + ">");
				}
			}
			if (!string.IsNullOrEmpty(LastUpdatedValue))
			{
				output.Append("Last Updated Value: <" + this.LastUpdatedValue + ">");
			}
			// Same rule for the last-updated date: shown only under the exact value "Custom".
			if (LastUpdatedValue == "Custom")
			{
				if (LastUpdatedDate.HasValue)
				{
					output.Append("Last Updated Date: <" + LastUpdatedDate + ">");
				}
			}
			// Birth date bounds print independently of any selector value, unlike the study and
			// last-updated dates.
			if (BirthDateRangeStart.HasValue)
			{
				output.Append("Patient Birthdate Start: <" + BirthDateRangeStart + ">");
			}
			if (BirthDateRangeEnd.HasValue)
			{
				output.Append("Patient Birthdate End: <" + this.BirthDateRangeEnd + ">");
			}
			// Lists read the backing fields rather than the getters, so no preparation runs here;
			// the arrays show prepared text only if the PatientGroup or StudyModalities getter has
			// already run.
			if (patientGroup != null)
			{
				output.Append("Patient Groups: <");
                // Each element is followed by a space, so {"A","B"} prints as Patient Groups: <A B
                // > and an empty array as Patient Groups: <>; a null element adds just the space.
                foreach (var o in patientGroup)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (studyModalities != null)
			{
				output.Append("Modalities: <");
				foreach (string s in studyModalities)
				{
					output.Append(s + " ");
				}
				output.Append(">");
			}
			if (StudyRadiologistID != null)
			{
				output.Append("Radiologist IDs: <");
				// Integer IDs go through string concatenation, so 7 and 12 print as <7 12 >.
				foreach (Int32 o in StudyRadiologistID)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (StudyPhysicianID != null)
			{
				output.Append("Physician IDs: <");
				foreach (Int32 i in StudyPhysicianID)
				{
					output.Append(i + " ");
				}
				output.Append(">");
			}
			if (this.ProcedureStatus != null)
			{
				output.Append("Procedure Status: <");
                foreach (Meltavex.PACS.Services.ProcedureStatus o in this.ProcedureStatus)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.StudyStatus != null)
			{
				output.Append("Study Status: <");
                foreach (Meltavex.PACS.Services.StudyStatus o in this.StudyStatus)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (StudyLastStatusUpdate.HasValue)
			{
				output.Append("Study Last Status Update: <" + StudyLastStatusUpdate + ">");
			}
			if (StudyCurrentUserID != null)
			{
				output.Append("Study User ID: <");
				foreach (Int32 o in StudyCurrentUserID)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
            if (this.StudyPriority != null)
			{
				output.Append("Study Priority: <");
                foreach (Meltavex.PACS.Services.StudyPriority o in this.StudyPriority)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.FacilityID != null)
			{
				output.Append("Facitility ID: <");
                foreach (string o in FacilityID)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.OrganSystems != null)
			{
				output.Append("Organ System: <");
                foreach (string o in OrganSystems)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.AnatomicLocations != null)
			{
				output.Append("Anatomic Location: <");
                foreach (string o in AnatomicLocations)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.PathologicCategories != null)
			{
				output.Append("Pathologic Category: <");
                foreach (string o in PathologicCategories)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			// The single pathologic entity string sits among the list entries but prints like the
			// other prepared strings, skipped when blank.
			if (!string.IsNullOrWhiteSpace(PathologicEntity))
			{
				output.Append($"PathologicEntity: <{PathologicEntity}>");
			}
			if (this.Qualities != null)
			{
				output.Append("Quality: <");
                foreach (string o in Qualities)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.Difficulties != null)
			{
				output.Append("Difficulty: <");
                foreach (string o in Difficulties)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (this.PreliminaryResults != null)
			{
				output.Append("PreliminaryResults: <");
                foreach (string o in PreliminaryResults)
				{
					output.Append(o + " ");
				}
				output.Append(">");
			}
			if (!string.IsNullOrWhiteSpace(InstitutionalDepartmentName))
			{
				output.Append("Institutional Department Name: <" + InstitutionalDepartmentName + ">");
			}
            if (!string.IsNullOrWhiteSpace(AdmissionID))
            {
                output.Append("AdmissionID: <" + AdmissionID + ">");
            }
			// Returns an empty string when no criterion is set.
			return output.ToString();
		}
	}
}
