using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for ProposedStudySequenceIOD.
    /// </summary>
    /// 
    public sealed class ProposedStudySequenceIOD : SQIOD
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref='ProposedStudySequenceIOD' />.
        /// </summary>
        ///
        public ProposedStudySequenceIOD()
            : base(VrDictionary.Tags.ProposedStudySequenceRetired)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref='ProposedStudySequenceIOD' />.
        /// </summary>
        /// <param name="e">An <see cref='Element'/> which represents the Dicom item for the Proposed Study sequence.</param>
        /// 
        public ProposedStudySequenceIOD(Element e)
            : base(e)
        {
        }


        #region Properties
        /// <summary>
        /// Patient's Name
        /// VR: PN
        /// VM: 1
        /// Type:  2 
        /// Patient's name the proposal being requested.
        /// </summary>
        public PersonName PatientName
        {
            get
            {
                return GetPersonName(VrDictionary.Tags.PatientsName);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PatientsName, VR.PN, value.FullName);
            }
        }


        /// <summary>
        /// Patient ID.
        /// VR: LO
        /// VM: 1
        /// Type: 2
        /// </summary>
        public string PatientID
        {
            get
            {
                return GetString(VrDictionary.Tags.PatientId);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PatientId, VR.LO, value);
            }
        }


        /// <summary>
        /// Patient's Birth Date.
        /// VR: DA
        /// VM: 1
        /// Type: 2
        /// </summary>
        public DateTime PatientBirthDate
        {
            get
            {
                return GetDate(VrDictionary.Tags.PatientsBirthDate);
            }
            set
            {
                SetDate(VrDictionary.Tags.PatientsBirthDate, value);

            }
        }

        /// <summary>
        /// combines Patient's Birth Date and Patient's Birth Time
        /// </summary>
        public DateTime PatientBirthDateTime
        {
            get
            {
                // The result combines two tags, and the birth time may be missing, since both are
                // Type 2.
                return GetCombinedDateTime(VrDictionary.Tags.PatientsBirthDate, VrDictionary.Tags.PatientsBirthTime);
            }
            set
            {
                // This writes both the birth date and the birth time from one value;
                // PatientBirthDate on its own sets only the date tag.
                SetDate(VrDictionary.Tags.PatientsBirthDate, value);
                SetTime(VrDictionary.Tags.PatientsBirthTime, value);

            }
        }



        /// <summary>
        /// Patient's Sex 
        /// VR: CS
        /// VM: 1
        /// Type: 2
        /// </summary>
        public string PatientSex
        {
            get
            {
                // The value is returned trimmed and upper-cased, so "m " reads back as "M".
                return (GetString(VrDictionary.Tags.PatientsSex)).Trim().ToUpper();
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                // Only the first character is kept, so "Male" is stored as "M"; an empty string is
                // stored as an empty value.
                SetString(VrDictionary.Tags.PatientsSex, VR.CS, (value.ToString()).Substring(0, Math.Min(1, value.Length)));
            }
        }


        /// <summary>
        /// Patient's Birth Time
        /// VR: TM
        /// VM: 1
        /// Type:  2 
        /// Birth time of the patient for whom the study was requested.
        /// </summary>
        public DateTime PatientBirthTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.PatientsBirthTime);
            }
            set
            {
                SetTime(VrDictionary.Tags.PatientsBirthTime, value);

            }
        }


        /// <summary>
        /// Other Patient IDs.
        /// VR: LO
        /// VM: 1-n
        /// Type: 3
        /// </summary>
        public StringList OtherPatientIDs
        {
            get
            {
                // Reading this property adds an empty LO element when the tag is missing.
                if (!e.Exists(VrDictionary.Tags.OtherPatientIds))
                    e.Add(new Element(VrDictionary.Tags.OtherPatientIds, VR.LO));
                // GetSequenceElement is used to fetch a multi-valued LO attribute here, not a
                // sequence.
                return new StringList(e.GetSequenceElement(VrDictionary.Tags.OtherPatientIds));
            }
        }


        /// <summary>
        /// Other Patient Names.
        /// VR: PN
        /// VM: 1-n
        /// Type: 3
        /// </summary>
        public PersonNameList OtherPatientNames
        {
            get
            {
                return GetPersonNameList(VrDictionary.Tags.OtherPatientNames);
            }
        }


        /// <summary>
        /// Ethnic Group.
        /// VR: SH
        /// VM: 1
        /// Type: 2
        /// </summary>
        public string EthnicGroup
        {
            get
            {
                return GetString(VrDictionary.Tags.EthnicGroup);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.EthnicGroup, VR.SH, value);
            }
        }


        /// <summary>
        /// Patient Comments.
        /// VR: LT
        /// VM: 1
        /// Type: 3
        /// </summary>
        public string PatientComments
        {
            get
            {
                return GetString(VrDictionary.Tags.PatientComments);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PatientComments, VR.LT, value);
            }
        }


        /// <summary>
        /// Study Instance UID.
        /// VR: UI
        /// VM: 1
        /// Type:  2 
        /// Study Instance UID of the study being requested, if it already exists. Zero Length if the identified study does not exist.
        /// </summary>
        public Uid StudyInstanceUID
        {
            get
            {
                // Type 2 allows a zero-length value when the study does not exist yet.
                return GetUid(VrDictionary.Tags.StudyInstanceUid, 0);
            }
            set
            {
                SetUid(VrDictionary.Tags.StudyInstanceUid, value, 0);
            }
        }


        /// <summary>
        /// Study Date.
        /// VR: DA
        /// VM: 1
        /// Type:  2 
        /// Date the proposed study is reqested for.
        /// </summary>
        public DateTime StudyDate
        {
            get
            {
                return GetDate(VrDictionary.Tags.StudyDate);
            }
            set
            {
                SetDate(VrDictionary.Tags.StudyDate, value);
            }
        }


        /// <summary>
        /// Study Time.
        /// VR: TM
        /// VM: 1
        /// Type:  2 
        /// Time the proposed study is reqested for.
        /// </summary>
        public DateTime StudyTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.StudyTime);
            }
            set
            {
                SetTime(VrDictionary.Tags.StudyTime, value);
            }
        }

        /// <summary>
        /// combines Study Date and Study Time
        /// </summary>
        public DateTime StudyDateTime
        {
            get
            {
                return GetCombinedDateTime(VrDictionary.Tags.StudyDate, VrDictionary.Tags.StudyTime);
            }
            set
            {
                // Date and time are both taken from the same DateTime value.
                SetDate(VrDictionary.Tags.StudyDate, value);
                SetTime(VrDictionary.Tags.StudyTime, value);
            }
        }


        /// <summary>
        /// Referring Physician's Name.
        /// VR: PN
        /// VM:  1
        /// Type:  2 
        /// Name of the Referring Physician for the proposed study.
        /// </summary>
        public PersonName ReferringPhysiciansName
        {
            get
            {
                return GetPersonName(VrDictionary.Tags.ReferringPhysiciansName);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.ReferringPhysiciansName, VR.PN, value.FullName);
            }
        }


        /// <summary>
        /// Study ID.
        /// VR: SH
        /// VM: 1
        /// Type: 2
        /// </summary>
        public string StudyID
        {
            get
            {
                return GetString(VrDictionary.Tags.StudyId);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.StudyId, VR.SH, value);
            }
        }


        /// <summary>
        /// Accession Number.
        /// VR: SH
        /// VM: 1
        /// Type: 2
        /// </summary>
        public string AccessionNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.AccessionNumber);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.AccessionNumber, VR.SH, value);
            }
        }


        /// <summary>
        /// Study Description.
        /// VR: LO
        /// VM: 1
        /// Type: 3
        /// </summary>
        public string StudyDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.StudyDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.StudyDescription, VR.LO, value);
            }
        }


        /// <summary>
        /// Name of Physicians Reading Study.
        /// VR: PN
        /// VM: 1-n
        /// Type: 3
        /// </summary>
        public PersonNameList NameOfPhysiciansReadingStudy
        {
            get
            {
                return GetPersonNameList(VrDictionary.Tags.NameOfPhysiciansReadingStudy);
            }
        }


        /// <summary>
        /// Admitting Diagnoses Description.
        /// VR: LO
        /// VM: 1-n
        /// Type: 3
        /// </summary>
        public StringList AdmittingDiagnosesDescription
        {
            get
            {
                // Reading this property adds an empty LO element when it is absent, the same way
                // as for OtherPatientIDs.
                if (!e.Exists(VrDictionary.Tags.AdmittingDiagnosesDescription))
                    e.Add(new Element(VrDictionary.Tags.AdmittingDiagnosesDescription, VR.LO));
                return new StringList(e.GetSequenceElement(VrDictionary.Tags.AdmittingDiagnosesDescription));
            }
        }


        /// <summary>
        /// Patients Age.
        /// VR: AS
        /// VM: 1
        /// Type: 3
        /// </summary>
        public PatientAge PatientsAge
        {
            get
            {
                return GetAge(VrDictionary.Tags.PatientsAge);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                // The age is stored as the string form of the PatientAge object.
                SetString(VrDictionary.Tags.PatientsAge, VR.AS, value.ToString());
            }
        }


        /// <summary>
        /// Patients Size.
        /// VR: DS
        /// VM: 1
        /// Type: 3
        /// </summary>
        public decimal PatientsSize
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.PatientsSize);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.PatientsSize, value);
            }
        }


        /// <summary>
        /// Patients Weight.
        /// VR: DS
        /// VM: 1
        /// Type: 3
        /// </summary>
        public decimal PatientsWeight
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.PatientsWeight);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.PatientsWeight, value);
            }
        }


        /// <summary>
        /// Occupation.
        /// VR: SH
        /// VM: 1
        /// Type: 3
        /// </summary>
        public string Occupation
        {
            get
            {
                return GetString(VrDictionary.Tags.Occupation);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.Occupation, VR.SH, value);
            }
        }


        /// <summary>
        /// Additional Patient History.
        /// VR: LT
        /// VM: 1
        /// Type: 3
        /// </summary>
        public string AdditionalPatientHistory
        {
            get
            {
                return GetString(VrDictionary.Tags.AdditionalPatientHistory);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.AdditionalPatientHistory, VR.LT, value);
            }
        }


        /// <summary>
        /// Series Number.
        /// VR: IS
        /// VM: 1
        /// Type: 2
        /// </summary>
        public int SeriesNumber
        {
            get
            {
                return GetInteger(VrDictionary.Tags.SeriesNumber);
            }
            set
            {
                SetInteger(VrDictionary.Tags.SeriesNumber, value);
            }
        }

        #endregion

    }
}
