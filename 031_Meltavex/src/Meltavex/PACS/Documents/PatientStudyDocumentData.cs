/*
 * Holds the study-level fields of a patient study as bindable properties, filled either from a
 * PatientStudyInfo row or by assignment. Each setter stores a value and raises PropertyChanged
 * only when the value differs from the current one. The row constructor checks both arguments and
 * then runs PopulateFieldsFromPatientStudyRow. That method turns nullable row columns into
 * defaults such as empty strings, -1 user IDs and DateTime.MinValue. Clone builds a new instance
 * through the same setters and rebuilds the user and patient objects rather than sharing them.
 * PersonGenderFromString maps the row's gender text to the PersonGender enum.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents.Models;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Common.DicomData;
using Patient = Meltavex.Pacs.Documents.Models.Patient;

namespace Meltavex.Pacs.Documents
{
    public sealed class PatientStudyDocumentData : Model, ICloneable
    {
        private DataSource _datasource;
        private string _accessionNumber = string.Empty;
        private string _comments = string.Empty;
        private string _custom01 = string.Empty;
        private string _custom02 = string.Empty;
        private string _custom03 = string.Empty;
        /// <summary>
        /// -1 marks a facility ID that has not been set; PopulateFieldsFromPatientStudyRow
        /// overwrites it with the row's value.
        /// </summary>
        private int _facilityID = -1;
        private string _facilityName = string.Empty;
        private bool _hasCriticalFindings;
        private bool _hasKeyImages;
        private bool _hasReport;
        private string _institutionName = string.Empty;
        private bool _isTeachingFile;
        private bool _isStudyOfInterest;
        private string _modality = string.Empty;
        /// <summary>
        /// -1 means the count is unknown; the row constructor replaces it with 0 when NumImages is
        /// null, so -1 survives only on instances built with the parameterless constructor.
        /// </summary>
        private int _numFiles = -1;
        private ProcedureStatus _procedureStatus;
        private string _siteCode = string.Empty;
        private string _studyID = string.Empty;
        private Uid _studyUID;
        /// <summary>
        /// DateTime.MinValue marks a study date that has not been set.
        /// </summary>
        private DateTime _studyDate = DateTime.MinValue;
        private string _studyDescription = string.Empty;
        private StudyPriority _studyPriority;
        private StudyStatus _studyStatus;
        private SystemUser _currentUser;
        private Patient _patient;
        private SystemUser _radiologist;
        private SystemUser _referringPhysician;
        private string _novaExchangeServer;
        private string _institutionalDepartmentName = string.Empty;
        private string _admissionID = string.Empty;

        /// <summary>
        /// Leaves every field at its initializer default; Clone uses this constructor together with
        /// an object initializer.
        /// </summary>
        public PatientStudyDocumentData()
        {
        }
        
        /// <summary>
        /// Null checks run before any assignment, so a failed call sets no field. Datasource is set
        /// before the row fields are copied.
        /// </summary>
        public PatientStudyDocumentData(PatientStudyInfo patientStudyRow, DataSource datasource)
        {
            if (patientStudyRow == null)
                throw new ArgumentNullException("patientStudyRow");
            
            if (datasource == null)
                throw new ArgumentNullException("datasource");
            
            Datasource = datasource;
            
            PopulateFieldsFromPatientStudyRow(patientStudyRow);
        }

        public DataSource Datasource
        {
            get { return _datasource; }

            set
            {
                // Compares by reference, so a different DataSource instance raises a change even
                // if it holds equal content.
                if (!ReferenceEquals(value, _datasource))
                {
                    _datasource = value;
                    OnPropertyChanged("Datasource");
                }
            }
        }

        public string AccessionNumber
        {
            get { return _accessionNumber; }

            set
            {
                // The static String.Equals does an ordinal, case-sensitive comparison and handles
                // nulls. Null and "" count as different, so replacing null with "" raises a
                // change, and so does a change of case alone.
                if (!String.Equals(value, _accessionNumber))
                {
                    _accessionNumber = value;
                    OnPropertyChanged("AccessionNumber");
                }
            }
        }

        public string Comments
        {
            get { return _comments; }

            set
            {
                if (!String.Equals(value, _comments))
                {
                    _comments = value;
                    OnPropertyChanged("Comments");
                }
            }
        }

        public SystemUser CurrentUser
        {
            get 
            {
                // Creates an empty SystemUser on first read without raising PropertyChanged, so
                // the getter never returns null. Setting null only clears the field, and the next
                // read creates a fresh empty user.
                if (_currentUser == null)
                    _currentUser = new SystemUser();
                return _currentUser; 
            }

            set
            {
                if (value != _currentUser)
                {
                    _currentUser = value;
                    OnPropertyChanged("CurrentUser");
                }
            }
        }

        /// <summary>
        /// Custom01 through Custom03 follow the same string pattern and are filled from the row's
        /// Custom1, Custom2 and Custom3.
        /// </summary>
        public string Custom01
        {
            get { return _custom01; }

            set
            {
                if (!String.Equals(value, _custom01))
                {
                    _custom01 = value;
                    OnPropertyChanged("Custom01");
                }
            }
        }

        public string Custom02
        {
            get { return _custom02; }

            set
            {
                if (!String.Equals(value, _custom02))
                {
                    _custom02 = value;
                    OnPropertyChanged("Custom02");
                }
            }
        }

        public string Custom03
        {
            get { return _custom03; }

            set
            {
                if (!String.Equals(value, _custom03))
                {
                    _custom03 = value;
                    OnPropertyChanged("Custom03");
                }
            }
        }

        public int FacilityID
        {
            get { return _facilityID; }

            set
            {
                if (value != _facilityID)
                {
                    _facilityID = value;
                    OnPropertyChanged("FacilityID");
                }
            }
        }

        public string FacilityName
        {
            get { return _facilityName; }

            set
            {
                if (!String.Equals(value, _facilityName))
                {
                    _facilityName = value;
                    OnPropertyChanged("FacilityName");
                }
            }
        }

        public bool HasCriticalFindings
        {
            get { return _hasCriticalFindings; }

            set
            {
                if (value != _hasCriticalFindings)
                {
                    _hasCriticalFindings = value;
                    OnPropertyChanged("HasCriticalFindings");
                }
            }
        }

        public bool HasKeyImages
        {
            get { return _hasKeyImages; }

            set
            {
                if (value != _hasKeyImages)
                {
                    _hasKeyImages = value;
                    OnPropertyChanged("HasKeyImages");
                }
            }
        }

        public bool HasReport
        {
            get { return _hasReport; }

            set
            {
                if (value != _hasReport)
                {
                    _hasReport = value;
                    OnPropertyChanged("HasReport");
                }
            }
        }

        public string InstitutionName
        {
            get { return _institutionName; }

            set
            {
                if (!String.Equals(value, _institutionName))
                {
                    _institutionName = value;
                    OnPropertyChanged("InstitutionName");
                }
            }
        }

        public bool IsTeachingFile
        {
            get { return _isTeachingFile; }

            set
            {
                if (value != _isTeachingFile)
                {
                    _isTeachingFile = value;
                    OnPropertyChanged("IsTeachingFile");
                }
            }
        }

        public bool IsStudyOfInterest
        {
            get { return _isStudyOfInterest; }

            set
            {
                if (value != _isStudyOfInterest)
                {
                    _isStudyOfInterest = value;
                    OnPropertyChanged("IsStudyOfInterest");
                }
            }
        }

        public string Modality
        {
            get { return _modality; }

            set
            {
                if (!String.Equals(value, _modality))
                {
                    _modality = value;
                    OnPropertyChanged("Modality");
                }
            }
        }

        public int NumberOfFiles
        {
            get { return _numFiles; }

            set
            {
                if (value != _numFiles)
                {
                    _numFiles = value;
                    OnPropertyChanged("NumberOfFiles");
                }
            }
        }

        public Patient Patient
        {
            get 
            {
                // Same lazy rule as CurrentUser: reading Patient never yields null, and the first
                // read creates a blank Patient silently.
                if (_patient == null)
                    _patient = new Patient();
                return _patient;
            }

            set
            {
                if (value != _patient)
                {
                    _patient = value;
                    OnPropertyChanged("Patient");
                }
            }
        }

        public ProcedureStatus ProcedureStatus
        {
            get { return _procedureStatus; }

            set
            {
                if (value != _procedureStatus)
                {
                    _procedureStatus = value;
                    OnPropertyChanged("ProcedureStatus");
                }
            }
        }

        public SystemUser Radiologist
        {
            get 
            {
                // Radiologist and ReferringPhysician use the same lazy creation as CurrentUser.
                if (_radiologist == null)
                    _radiologist = new SystemUser();
                return _radiologist;
            }

            set
            {
                if (value != _radiologist)
                {
                    _radiologist = value;
                    OnPropertyChanged("Radiologist");
                }
            }
        }

        public SystemUser ReferringPhysician
        {
            get 
            {
                if (_referringPhysician == null)
                    _referringPhysician = new SystemUser();
                return _referringPhysician; 
            }

            set
            {
                if (value != _referringPhysician)
                {
                    _referringPhysician = value;
                    OnPropertyChanged("ReferringPhysician");
                }
            }
        }
       
        public string SiteCode
        {
            get { return _siteCode; }

            set
            {
                if (!String.Equals(value, _siteCode))
                {
                    _siteCode = value;
                    OnPropertyChanged("SiteCode");
                }
            }
        }

        public DateTime StudyDate
        {
            get { return _studyDate; }

            set
            {
                if (value != _studyDate)
                {
                    _studyDate = value;
                    OnPropertyChanged("StudyDate");
                }
            }
        }

        public string StudyDescription
        {
            get { return _studyDescription; }

            set
            {
                if (!String.Equals(value, _studyDescription))
                {
                    _studyDescription = value;
                    OnPropertyChanged("StudyDescription");
                }
            }
        }

        public string InstitutionalDepartmentName
        {
            get { return _institutionalDepartmentName; }

            set
            {
                if (!String.Equals(value, _institutionalDepartmentName))
                {
                    _institutionalDepartmentName = value;
                    OnPropertyChanged("InstitutionalDepartmentName");
                }
            }
        }

        public string AdmissionID
        {
            get { return _admissionID; }

            set
            {
                if (!String.Equals(value, _admissionID))
                {
                    _admissionID = value;
                    OnPropertyChanged("AdmissionID");
                }
            }
        }

        public string StudyID
        {
            get { return _studyID; }

            set
            {
                if (!String.Equals(value, _studyID))
                {
                    _studyID = value;
                    OnPropertyChanged("StudyID");
                }
            }
        }



        public Uid StudyInstanceUID
        {
            get { return _studyUID; }

            set
            {
                // Uses the != operator of Uid, so whether two distinct Uid objects count as equal
                // depends on that type's definition.
                if (value != _studyUID)
                {
                    _studyUID = value;
                    OnPropertyChanged("StudyInstanceUID");
                }
            }
        }

        public StudyPriority StudyPriority
        {
            get
            {
                return _studyPriority;
            }

            set
            {
                if (_studyPriority != value)
                {
                    _studyPriority = value;
                    OnPropertyChanged("StudyPriority");
                }
            }
        }

        public StudyStatus StudyStatus
        {
            get
            {
                return _studyStatus;
            }

            set
            {
                if (_studyStatus != value)
                {
                    _studyStatus = value;
                    OnPropertyChanged("StudyStatus");
                }
            }
        }

        /// <summary>
        /// The setter is private, so only PopulateFieldsFromPatientStudyRow and Clone inside this
        /// class can assign it.
        /// </summary>
        public string NovaExchangeServer
        {
            get { return _novaExchangeServer; }

            private set
            {
                if (value != _novaExchangeServer)
                {
                    _novaExchangeServer = value;
                    OnPropertyChanged("NovaExchangeServer");
                }
            }
        }


        /// <summary>
        /// Each assignment goes through a public setter, so every field that changes raises
        /// PropertyChanged. Text columns with a null check become string.Empty. FacilityName,
        /// Modality, SiteCode, InstitutionalDepartmentName, AdmissionID and NovaExchangeID are
        /// copied as given, without that fallback.
        /// </summary>
        private void PopulateFieldsFromPatientStudyRow(PatientStudyInfo studyRow)
        {
            AccessionNumber = studyRow.Accession == null ? string.Empty : studyRow.Accession;
            Comments = studyRow.Comments == null ? string.Empty : studyRow.Comments;
            Custom01 = studyRow.Custom1 == null ? string.Empty : studyRow.Custom1;
            Custom02 = studyRow.Custom2 == null ? string.Empty : studyRow.Custom2;
            Custom03 = studyRow.Custom3 == null ? string.Empty : studyRow.Custom3;
            FacilityID = studyRow.FacilityID;
            FacilityName = studyRow.FacilityName;
            // A null HasCriticalFindings reads as false, so "unknown" and "no" cannot be told
            // apart after loading.
            HasCriticalFindings = studyRow.HasCriticalFindings == null ? false : (bool)studyRow.HasCriticalFindings;
            HasKeyImages = studyRow.HasKeyImages;
            HasReport = studyRow.HasReport;
            InstitutionName = studyRow.Institution == null ? string.Empty : studyRow.Institution;
            IsStudyOfInterest = studyRow.IsStudyOfInterest;
            IsTeachingFile = studyRow.IsTeachingFile;
            Modality = studyRow.Modality;
            // A null image count becomes 0, for example NumImages null gives NumberOfFiles 0
            // rather than the field's initial -1.
            NumberOfFiles = studyRow.NumImages == null ? 0 : (int)studyRow.NumImages;
            // ProcedureStatus, Priority and Status are cast straight to their enum types; C# enum
            // casts do no range check, so any number from the row is carried over unchanged.
            ProcedureStatus = (ProcedureStatus)studyRow.ProcedureStatus;
            SiteCode = studyRow.SiteCode;
            StudyID = studyRow.StudyID == null ? string.Empty : studyRow.StudyID;
            // A new Uid is built from the row's StudyUID value each time the row is loaded.
            StudyInstanceUID = new Uid(studyRow.StudyUID);
            StudyDate = studyRow.StudyDate;
            StudyDescription = studyRow.AnatomicalArea == null ? string.Empty : studyRow.AnatomicalArea;
            StudyPriority = (StudyPriority) studyRow.Priority;
            StudyStatus = (StudyStatus) studyRow.Status;
            InstitutionalDepartmentName = studyRow.InstitutionalDepartmentName;
            AdmissionID = studyRow.AdmissionID;
            NovaExchangeServer = studyRow.NovaExchangeID;

            // Each person object is replaced with a newly built one instead of having its fields
            // edited in place. A missing ID becomes -1 and a missing name becomes string.Empty,
            // for example RadiologistID null gives Radiologist.ID -1.
            CurrentUser = new SystemUser
                              {
                                  ID = studyRow.CurrentUser == null ? -1 : (int)studyRow.CurrentUser,
                                  FirstName = studyRow.CurrentUserFirstName == null ? string.Empty : studyRow.CurrentUserFirstName,
                                  LastName = studyRow.CurrentUserLastName == null ? string.Empty : studyRow.CurrentUserLastName,
                                  UserName = studyRow.CurrentUserUserName == null ? string.Empty : studyRow.CurrentUserUserName
                              };

            // Patient ID, names and group are copied as they are. A null BirthTime becomes
            // DateTime.MinValue. Gender is mapped through PersonGenderFromString only when it is
            // non-null, which keeps that method from being called with null; otherwise it is
            // Unknown.
            Patient = new Patient
                          {
                              ID = studyRow.PatientID,
                              FirstName = studyRow.FirstName,
                              LastName = studyRow.LastName,
                              DateOfBirth = studyRow.BirthTime == null ? DateTime.MinValue : (DateTime) studyRow.BirthTime,
                              Gender = (studyRow.Gender == null ? PersonGender.Unknown : PersonGenderFromString(studyRow.Gender)),
                              PatientGroup = studyRow.PatientGroup
                          };

            Radiologist = new SystemUser
                              {
                                  ID = studyRow.RadiologistID == null ? -1 : (int)studyRow.RadiologistID,
                                  FirstName = studyRow.RadiologistFirstName == null ? string.Empty : studyRow.RadiologistFirstName,
                                  LastName = studyRow.RadiologistLastName == null ? string.Empty : studyRow.RadiologistLastName,
                                  UserName = studyRow.RadiologistUserName == null ? string.Empty : studyRow.RadiologistUserName
                              };

            ReferringPhysician = new SystemUser
                                     {
                                         ID = studyRow.StudiesPhysicianID == null ? -1 : (int)studyRow.StudiesPhysicianID,
                                         FirstName = studyRow.PhysicianFirstName == null ? string.Empty : studyRow.PhysicianFirstName,
                                         LastName = studyRow.PhysicianLastName == null ? string.Empty : studyRow.PhysicianLastName,
                                         UserName = studyRow.PhysicianUserName == null ? string.Empty : studyRow.PhysicianUserName
                                     };

        }

        /// <summary>
        /// Reading CurrentUser, Patient, Radiologist and ReferringPhysician here goes through their
        /// lazy getters, so cloning can create blank person objects on the source. Each person is
        /// rebuilt, so edits to the clone's people do not reach the original. The Patient copy is
        /// made from ID, names and group only. Datasource and StudyInstanceUID are assigned as they
        /// are rather than rebuilt.
        /// </summary>
        public PatientStudyDocumentData Clone()
        {
            return new PatientStudyDocumentData
                       {
                           AccessionNumber = AccessionNumber,
                           Comments = Comments,
                           CurrentUser = new SystemUser(CurrentUser.ID, CurrentUser.FirstName, CurrentUser.LastName,
                                                        CurrentUser.UserName),
                           Custom01 = Custom01,
                           Custom02 = Custom02,
                           Custom03 = Custom03,
                           Datasource = Datasource,
                           FacilityID = FacilityID,
                           FacilityName = FacilityName,
                           HasCriticalFindings = HasCriticalFindings,
                           HasKeyImages = HasKeyImages,
                           HasReport = HasReport,
                           InstitutionName = InstitutionName,
                           IsTeachingFile = IsTeachingFile,
                           IsStudyOfInterest = IsStudyOfInterest,
                           Modality = Modality,
                           NumberOfFiles = NumberOfFiles,
                           Patient =
                               new Patient(Patient.ID, Patient.FirstName, Patient.LastName, Patient.PatientGroup),
                           ProcedureStatus = ProcedureStatus,
                           Radiologist = new SystemUser(Radiologist.ID, Radiologist.FirstName, Radiologist.LastName,
                                                        Radiologist.UserName),
                           ReferringPhysician = new SystemUser(ReferringPhysician.ID, ReferringPhysician.FirstName,
                                                               ReferringPhysician.LastName,
                                                               ReferringPhysician.UserName),
                           SiteCode = SiteCode,
                           StudyDate = StudyDate,
                           StudyDescription = StudyDescription,
                           StudyID = StudyID,
                           StudyInstanceUID = StudyInstanceUID,
                           StudyPriority = StudyPriority,
                           StudyStatus = StudyStatus,
                           InstitutionalDepartmentName = InstitutionalDepartmentName,
                           AdmissionID = AdmissionID,
                           NovaExchangeServer = NovaExchangeServer


                       };
        }

        /// <summary>
        /// Trims and upper-cases the text before matching. For example " m " becomes "M" and maps
        /// to Male, and "female" maps to Female. Any other text, including "", stays Unknown. A
        /// null argument throws at the ToUpper call.
        /// </summary>
        public static PersonGender PersonGenderFromString(string gender)
        {
            PersonGender g = PersonGender.Unknown;
            switch (gender.ToUpper().Trim())
            {
                case "M":
                case "MALE":
                    g=PersonGender.Male;
                    break;
                case "F":
                case "FEMALE":
                    g=PersonGender.Female;
                    break;
            }

            return g;
        }

        /// <summary>
        /// The explicit ICloneable member returns the strongly typed Clone result as object.
        /// </summary>
        object ICloneable.Clone() { return Clone(); }
    }
}
