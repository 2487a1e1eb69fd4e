/*
 * Exposes the attributes of a modality worklist item as typed properties over the element list
 * held in the inherited elist field. Scalar getters read through base helpers such as GetString,
 * GetDate, GetTime, GetCombinedDateTime, GetUid, GetDecimal, GetUShort, GetAge and GetPersonName.
 * Setters write through the matching Set helpers, each with a value representation fixed per
 * attribute. Most sequence and multi-valued properties create an empty element for their tag the
 * first time they are read, then return a new wrapper object around the stored element, so merely
 * reading one of them adds that tag to the list. The date-and-time pair properties write one
 * DateTime to two separate tags and join the two tags again when read.
 */
using System;
using System.Text;

using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;
using static Meltavex.Common.DicomData.TransferSyntax;
using Meltavex.Common.DicomData.Iod;


namespace Meltavex.Common.DicomCommunications.Ris
{
    /// <summary>
    /// The class declares no fields of its own. Every property reads or writes the inherited
    /// element list, so two property accesses on the same instance always see the same stored
    /// elements.
    /// </summary>
    public sealed class ModalityWorklistIOD : Meltavex.Common.DicomData.Iod.IODLegacy
    {
        /// <summary>
        /// Builds the object through the base class's parameterless constructor and adds nothing
        /// here. An attribute enters the list only when a setter writes it or when a sequence or
        /// list getter creates it.
        /// </summary>
        public ModalityWorklistIOD() : base()
        {
        }

        /// <summary>
        /// Wraps an existing element list by handing it to the base class. From then on every
        /// getter below reads from that list, and every setter and create-if-absent getter writes
        /// into it.
        /// </summary>
        public ModalityWorklistIOD(ElementList el) : base(el)
        {
        }

        //SOP Common

        /// <summary>
        /// (R) Type 1. Defines character sets that are used in the identified study.
        /// If more than one character set is used, they have to be send in as list.
        ///  Valid values are combinations of following single byte character sets:
        ///  
        ///    ISO_IR 100 (ISO Latin Alphabet No. 1)
        ///    ISO_IR 101 (ISO Latin Alphabet No. 2)
        ///    ISO_IR 109 (ISO Latin Alphabet No. 3)
        ///    ISO_IR 110 (ISO Latin Alphabet No. 4)
        ///    ISO_IR 127 (Arabic)
        ///    ISO_IR 144 (Cyrillic)
        ///    ISO_IR 148 (ISO Latin Alphabet No. 5)
        ///    ISO_IR 166 (Thai)
        ///    ISO_IR 192 (UTF-8)
        ///    
        /// and following multi byte character sets:
        /// 
        ///    ISO 2022 IR 1006 (JIS X 0201-1976 Romaji)
        ///    ISO 2022 IR 13  (JIS X 0201-1976 Romaji and JIS X 0201-1976 Kana)
        ///    ISO 2022 IR 149 (Korean)
        ///    ISO 2022 IR 6    (ASCII)
        ///    ISO 2022 IR 58  (Chinese)
        ///    ISO 2022 IR 87  (japanese)
        ///    ISO 2022 IR 165 (Pinyin)
        /// </summary>
        public CharacterSet SpecificCharacterSet
        {
            // Adds an empty CS element for the tag when it is missing, so CharacterSet is always
            // built around an element that exists. As a side effect, reading this property puts
            // SpecificCharacterSet into the list even if no caller ever sets a value.
            get
            {
                if(!elist.Exists(Tags.SpecificCharacterSet))
                    elist.Add(new Element(Tags.SpecificCharacterSet, VR.CS));
                // A new CharacterSet object is built on every read. Nothing is cached in this
                // class between calls.
                return new CharacterSet(elist.Get(Tags.SpecificCharacterSet));
            }
        }

        //SOP Content
        //Request Attributes

        /// <summary>
        /// (RO)
        /// </summary>
        public ScheduledProcedureStepSequenceIOD ScheduledProcedureStepSequence
        {
            // Same create-if-absent pattern, here with VR.SQ. A missing scheduled procedure step
            // sequence is added empty before being wrapped, so the wrapper always receives an
            // existing element.
            get
            {
                if(!elist.Exists(Tags.ScheduledProcedureStepSequence))
                    elist.Add(new Element(Tags.ScheduledProcedureStepSequence,VR.SQ));
                return new ScheduledProcedureStepSequenceIOD(elist.Get(Tags.ScheduledProcedureStepSequence));		
            }
        }

        /// <summary>
        /// (R) Type 1 Attribute
        /// </summary>
        public string RequestedProcedureID
        {
            get
            {
                // Reads the stored value through GetString, which takes no VR. The VR of the
                // element is therefore decided only by the setter below.
                return this.GetString(Tags.RequestedProcedureId);
            }

            set
            {
                // Null is rejected with ArgumentNullException before anything is written, so an
                // existing value stays untouched. An empty string passes this check and is written
                // as given. The same rule holds for every string setter in this class.
                if(value == null)
                    throw new ArgumentNullException("value");


                // Written as VR.SH, the short-string representation. The getter and the setter
                // must name the same tag for a value to round-trip.
                this.SetString(Tags.RequestedProcedureId,VR.SH,value);
            }
        }

        /// <summary>
        /// Stored with VR.SH, like RequestedProcedurePriority further down. Neither property checks
        /// its text beyond rejecting null.
        /// </summary>
        public string ReportingPriority
        {
            get
            {
                return this.GetString(Tags.ReportingPriority);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.ReportingPriority,VR.SH,value);
            }
        }

        /// <summary>
        /// Read-only here. Any change to the names has to go through the PersonNameList returned by
        /// GetPersonNameList. Unlike the sequence getters in this class, this getter is not
        /// preceded by an inline existence check.
        /// </summary>
        public PersonNameList NamesOfIntendedRecipientsOfResults
        {
            get
            {
                return this.GetPersonNameList(Tags.NamesOfIntendedRecipientsOfResults);
            }
        }

        public PhysiciansIdentificationSequenceIOD IntendedRecipientsofResultIdentificationSequence
        {
            get
            {
                // Creates the identification sequence empty when absent and wraps it as a
                // PhysiciansIdentificationSequenceIOD. The same wrapper type serves the requesting
                // and referring physician sequences below.
                if(!elist.Exists(Tags.IntendedRecipientsOfResultsIdentificationSequence))
                    elist.Add(new Element(Tags.IntendedRecipientsOfResultsIdentificationSequence,VR.SQ));
                return new PhysiciansIdentificationSequenceIOD(elist.Get(Tags.IntendedRecipientsOfResultsIdentificationSequence));			
            }
        }

        /// <summary>
        /// (R) (if no Requested Procedure ID is passed )Type 1C Attribute
        /// Reason For Requested Procedure
        /// </summary>
        public string ReasonForTheRequestedProcedure
        {
            get
            {
                return this.GetString(Tags.ReasonForTheRequestedProcedure);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Written as VR.LO, the long-string representation, whereas the comments property
                // below uses LT. Changing the VR here changes how the element is typed in the
                // list.
                this.SetString(Tags.ReasonForTheRequestedProcedure,VR.LO,value);
            }
        }

        /// <summary>
        /// (R) (if no Requested Procedure ID is passed )Type 1 Attribute
        /// Requested Procedure Comments
        /// </summary>
        public string RequestedProcedureComments
        {
            get
            {
                return this.GetString(Tags.RequestedProcedureComments);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Uses VR.LT, the long-text representation. ImagingServiceRequestComments,
                // VisitComments, PatientComments and AdditionalPatientHistory use the same
                // representation.
                this.SetString(Tags.RequestedProcedureComments,VR.LT,value);
            }
        }

        /// <summary>
        /// (R) (if no Requested Procedure ID is passed )Type 1C Attribute
        /// Requested Procedure Description
        /// </summary>
        public string RequestedProcedureDescription
        {
            get
            {
                return this.GetString(Tags.RequestedProcedureDescription);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                    this.SetString(Tags.RequestedProcedureDescription,VR.LO,value);
            }
        }

        public CodingSchemeIdentificationSequenceIOD RequestedProcedureCodeSequence
        {
            get
            {
                // Requested procedure codes are wrapped as CodingSchemeIdentificationSequenceIOD,
                // the same wrapper AdmittingDiagnosesCodeSequence uses. The empty SQ element is
                // created on first read.
                if(!elist.Exists(Tags.RequestedProcedureCodeSequence))
                    elist.Add(new Element(Tags.RequestedProcedureCodeSequence,VR.SQ));
                return new CodingSchemeIdentificationSequenceIOD(elist.Get(Tags.RequestedProcedureCodeSequence));			
            }
        }

        /// <summary>
        /// (R) Type 1C Attribute
        /// Unique identifer for the study. This value is recommended to match Accession Number.
        /// </summary>
        public Uid StudyInstanceUID 
        {
            get
            {
                // Uid values go through GetUid and SetUid, which take no VR argument. How the UID
                // element is typed is left to those base helpers.
                return this.GetUid(Tags.StudyInstanceUid);
            }

            set
            {
                // Unlike the string setters, this passes value to SetUid without a null check.
                this.SetUid(Tags.StudyInstanceUid, value);
            }
        }

        /// <summary>
        /// (R) Date scheduled study to be completed.
        /// </summary>
        public DateTime StudyDate
        {
            get
            {
                // DateTime is a value type, so neither StudyDate nor any other DateTime setter
                // here needs a null check. StudyDateTime below reads and writes the same StudyDate
                // tag as this property.
                return this.GetDate(Tags.StudyDate);
            }

            set
            {
                this.SetDate(Tags.StudyDate,value);
            }
        }

        /// <summary>
        /// (R) Time scheduled study to be completed
        /// </summary>
        public DateTime StudyTime
        {
            get
            {
                // Reads the StudyTime tag on its own. StudyDateTime also reads this tag, together
                // with StudyDate, so the two properties share one stored value.
                return this.GetTime(Tags.StudyTime);
            }

            set
            {
                this.SetTime(Tags.StudyTime,value);
            }
        }

        /// <summary>
        /// (R) Time scheduled study to be completed
        /// </summary>
        public DateTime StudyDateTime
        {
            get
            {
                // Joins the separately stored StudyDate and StudyTime elements into a single
                // DateTime through GetCombinedDateTime. It reads exactly the elements that
                // StudyDate and StudyTime read.
                return this.GetCombinedDateTime(Tags.StudyDate, Tags.StudyTime);
            }

            set
            {
                // Passes one DateTime to two helpers, SetDate for the StudyDate tag and SetTime
                // for the StudyTime tag. The two tags are updated by two separate calls, one after
                // the other.
                this.SetDate(Tags.StudyDate,value);
                this.SetTime(Tags.StudyTime,value);
            }
        }

        public ReferencedInstanceIOD ReferencedStudySequence
        {
            get
            {
                // Referenced sequences go through the base helper GetReferencedInstanceIOD instead
                // of the inline create-if-absent code used elsewhere in this class. The same
                // helper serves ReferencedPatientSequence, ReferencedVisitSequence and
                // ReferencedPatientAliasSequence.
                return GetReferencedInstanceIOD(Tags.ReferencedStudySequence);
            }
        }
        
        /// <summary>
        /// (R) Urgency of requested procedure
        /// </summary>
        public string RequestedProcedurePriority
        {
            get
            {
                return this.GetString(Tags.RequestedProcedurePriority);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stored as VR.SH with no check of the text beyond rejecting null.
                this.SetString(Tags.RequestedProcedurePriority,VR.SH,value);
            }
        }

        public string PatientTransportArrangements
        {
            get
            {
                return this.GetString(Tags.PatientTransportArrangements);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.PatientTransportArrangements,VR.LO,value);
            }
        }

        public string RequestedProcedureLocation
        {
            get
            {
                // The tag is spelled RequestedProcedureLocaton in Tags, and both the getter and
                // the setter use it in that form.
                return this.GetString(Tags.RequestedProcedureLocaton);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.RequestedProcedureLocaton,VR.LO,value);
            }
        }

        public string ConfidentialityCode
        {
            get
            {
                return this.GetString(Tags.ConfidentialityCode);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.ConfidentialityCode,VR.LO,value);
            }
        }

        public string ReasonForTheImagingServiceRequest
        {
            get
            {
                // Both the getter and the setter use the tag
                // ReasonForTheImagingServiceRequestRetired, so this property reads and writes only
                // that tag.
                return this.GetString(Tags.ReasonForTheImagingServiceRequestRetired);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.ReasonForTheImagingServiceRequestRetired,VR.LO,value);
            }
        }

        public string ImagingServiceRequestComments
        {
            get
            {
                return this.GetString(Tags.ImagingServiceRequestComments);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.ImagingServiceRequestComments,VR.LT,value);
            }
        }

        public PersonName RequestingPhysician
        {
            get
            {
                return this.GetPersonName(Tags.RequestingPhysician);
            }

            set
            {
                // This null check comes before value.FullName is read. Without it a null argument
                // would raise a NullReferenceException instead of ArgumentNullException.
                if(value == null)
                    throw new ArgumentNullException("value");

                // Only value.FullName is stored, as a single PN string. Whatever else the
                // PersonName object holds reaches the list only as far as FullName includes it.
                this.SetString(Tags.RequestingPhysician, VR.PN, value.FullName);
            }
        }

        public PhysiciansIdentificationSequenceIOD RequestingPhysicianIdentificationSequence
        {
            get
            {
                if(!elist.Exists(Tags.RequestingPhysicianIdentificationSequence))
                    elist.Add(new Element(Tags.RequestingPhysicianIdentificationSequence,VR.SQ));
                // Create-if-absent sequence wrapped as PhysiciansIdentificationSequenceIOD,
                // matching the intended recipients and referring physician sequences.
                return new PhysiciansIdentificationSequenceIOD(elist.Get(Tags.RequestingPhysicianIdentificationSequence));			
            }
        }

        public PersonName ReferringPhysiciansName
        {
            get
            {
                return GetPersonName(Tags.ReferringPhysiciansName);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Same PN pattern as RequestingPhysician: the full name string is written under
                // ReferringPhysiciansName.
                this.SetString(Tags.ReferringPhysiciansName, VR.PN, value.FullName);
            }
        }

        public PhysiciansIdentificationSequenceIOD ReferringPhysicianIdentificationSequence
        {
            get
            {
                if(!elist.Exists(Tags.ReferringPhysicianIdentificationSequence))
                    elist.Add(new Element(Tags.ReferringPhysicianIdentificationSequence,VR.SQ));
                // The referring physician identification sequence is added empty on first read,
                // like the other physician sequences.
                return new PhysiciansIdentificationSequenceIOD(elist.Get(Tags.ReferringPhysicianIdentificationSequence));			
            }
        }

        public string RequestingService
        {
            get
            {
                return this.GetString(Tags.RequestingService);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Written as VR.LO, with null rejected beforehand.
                this.SetString(Tags.RequestingService,VR.LO,value);
            }
        }

        /// <summary>
        /// (R) Type 2 Attribute
        /// Accession Number
        /// </summary>
        public string AccessionNumber
        {
            get
            {
                return this.GetString(Tags.AccessionNumber);
            }

            set
            {
                // Null is refused here, so a caller who wants an empty accession number passes an
                // empty string.
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.AccessionNumber,VR.SH,value);
            }
        }

        /// <summary>
        /// (R)
        /// </summary>
        public DateTime IssueDateOfImagingServiceRequest
        {
            get
            {
                // The issue date and the issue time are kept under two tags. The combined property
                // below reads both of them.
                return this.GetDate(Tags.IssueDateOfImagingServiceRequest);
            }

            set
            {
                this.SetDate(Tags.IssueDateOfImagingServiceRequest,value);
            }
        }

        /// <summary>
        /// (R)
        /// </summary>
        public DateTime IssueTimeOfImagingServiceRequest
        {
            get
            {
                return this.GetTime(Tags.IssueTimeOfImagingServiceRequest);
            }

            set
            {
                this.SetTime(Tags.IssueTimeOfImagingServiceRequest,value);
            }
        }

        /// <summary>
        /// (R)
        /// </summary>
        public DateTime IssueDateTimeOfImagingServiceRequest
        {
            get
            {
                // Combines IssueDateOfImagingServiceRequest and IssueTimeOfImagingServiceRequest
                // into one DateTime, the same way StudyDateTime combines its pair.
                return this.GetCombinedDateTime(Tags.IssueDateOfImagingServiceRequest, Tags.IssueTimeOfImagingServiceRequest);
            }

            set
            {
                // Writes the same DateTime through SetDate and then SetTime, each helper targeting
                // its own issue tag.
                this.SetDate(Tags.IssueDateOfImagingServiceRequest,value);
                this.SetTime(Tags.IssueTimeOfImagingServiceRequest,value);
            }
        }

        public string PlacerOrderNumberImagingServiceRequest
        {
            get
            {
                return this.GetString(Tags.PlacerOrderNumberImagingServiceRequest);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Placer and filler order numbers are both stored as VR.LO through the same
                // null-checked pattern.
                this.SetString(Tags.PlacerOrderNumberImagingServiceRequest,VR.LO,value);
            }
        }

        public string FillerOrderNumberImagingServiceRequest
        {
            get
            {
                return this.GetString(Tags.FillerOrderNumberImagingServiceRequest);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.FillerOrderNumberImagingServiceRequest,VR.LO,value);
            }
        }
        
        public PersonName OrderEnteredBy
        {
            get
            {
                return this.GetPersonName(Tags.OrderEnteredBy);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stores the orderer's FullName as a PN string. The getter reads it back through
                // GetPersonName.
                this.SetString(Tags.OrderEnteredBy, VR.PN, value.FullName);
            }
        }

        public string OrderEnterersLocation
        {
            get
            {
                return this.GetString(Tags.OrderEnterersLocation);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Location and callback phone number are both stored as VR.SH.
                this.SetString(Tags.OrderEnterersLocation,VR.SH,value);
            }
        }

        public string OrderCallbackPhoneNumber
        {
            get
            {
                return this.GetString(Tags.OrderCallbackPhoneNumber);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.OrderCallbackPhoneNumber,VR.SH,value);
            }
        }

        public string InstitutionName
        {
            get
            {
                return this.GetString(Tags.InstitutionName);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stored as VR.LO. The address below uses ST instead.
                this.SetString(Tags.InstitutionName,VR.LO,value);
            }
        }

        public string InstitutionAddress
        {
            get
            {
                return this.GetString(Tags.InstitutionAddress);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Uses VR.ST, the short-text representation, also used for
                // ReferringPhysiciansAddress. PatientsAddress uses LO.
                this.SetString(Tags.InstitutionAddress,VR.ST,value);
            }
        }

        public CodeSequenceMacroIOD InstitutionCodeSequence
        {
            get
            {
                // Created empty on first read and wrapped as CodeSequenceMacroIOD, the same
                // wrapper as PatientsInsurancePlanCodeSequence.
                if(!elist.Exists(Tags.InstitutionCodeSequence))
                    elist.Add(new Element(Tags.InstitutionCodeSequence,VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(Tags.InstitutionCodeSequence));			
            }
        }

        //Visit Attributes

        public string AdmissionID
        {
            get 
            { 
                return this.GetString(Tags.AdmissionId);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Admission identifiers and their issuer are stored as VR.LO.
                this.SetString(Tags.AdmissionId,VR.LO,value);
            }
        }

        public string IssuerOfAdmissionID
        {
            get 
            { 
                return this.GetString(Tags.IssuerOfAdmissionId);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.IssuerOfAdmissionId,VR.LO,value);
            }
        }

        public string VisitStatusID
        {
            get
            {
                return GetString(Tags.VisitStatusId);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.CS, the code-string representation, like TypeOfPatientID and
                // PatientsSex.
                SetString(Tags.VisitStatusId,VR.CS,value);
            }
        }
        public string CurrentPatientLocation
        {
            get
            {
                return GetString(Tags.CurrentPatientLocation);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.LO after the usual null check.
                SetString(Tags.CurrentPatientLocation,VR.LO,value);
            }
        }
        public string PatientsInstitutionResidence
        {
            get
            {
                return GetString(Tags.PatientsInstitutionResidence);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                SetString(Tags.PatientsInstitutionResidence,VR.LO,value);
            }
        }
        public string VisitComments
        {
            get
            {
                return GetString(Tags.VisitComments);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Visit comments use VR.LT, like the other comment properties in this class.
                SetString(Tags.VisitComments,VR.LT,value);
            }
        }
        public ReferencedInstanceIOD ReferencedPatientSequence
        {
            get
            {
                // Delegates to GetReferencedInstanceIOD rather than creating the sequence inline.
                return GetReferencedInstanceIOD(Tags.ReferencedPatientSequence);
            }
        }

        public string ReferringPhysiciansAddress
        {
            get
            {
                return GetString(Tags.ReferringPhysiciansAddress);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.ST, the same representation as InstitutionAddress.
                SetString(Tags.ReferringPhysiciansAddress,VR.ST,value);
            }
        }
        public StringList ReferringPhysiciansTelephoneNumbers
        {
            get
            {	
                // Multi-valued strings are wrapped in a StringList over an element created empty
                // on first read. Telephone numbers use VR.SH, while the diagnoses descriptions
                // below use VR.LO.
                if(!elist.Exists(Tags.ReferringPhysiciansTelephoneNumbers))
                    elist.Add(new Element(Tags.ReferringPhysiciansTelephoneNumbers,VR.SH));
                return new StringList(elist.Get(Tags.ReferringPhysiciansTelephoneNumbers));
            }
        }	

        public StringList AdmittingDiagnosesDescription
        {
            get
            {
                if(!elist.Exists(Tags.AdmittingDiagnosesDescription))
                    elist.Add(new Element(Tags.AdmittingDiagnosesDescription,VR.LO));
                // Returns a new StringList over the stored LO element on every read.
                return new StringList(elist.Get(Tags.AdmittingDiagnosesDescription));
            }
        }

        public CodingSchemeIdentificationSequenceIOD AdmittingDiagnosesCodeSequence
        {
            get
            {
                // The property is named AdmittingDiagnosesCodeSequence, but it reads and creates
                // the tag AdmittingDiagnosisCodeSequence.
                if(!elist.Exists(Tags.AdmittingDiagnosisCodeSequence))
                    elist.Add(new Element(Tags.AdmittingDiagnosisCodeSequence,VR.SQ));
                return new CodingSchemeIdentificationSequenceIOD(elist.Get(Tags.AdmittingDiagnosisCodeSequence));		
            }

        }

        public string RouteOfAdmissions
        {
            get
            {
                return GetString(Tags.RouteOfAdmissions);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.LO with null rejected.
                SetString(Tags.RouteOfAdmissions,VR.LO,value);
            }
        }
        public DateTime AdmittingDate
        {
            get
            {
                return GetDate(Tags.AdmittingDate);
            }
            set
            {
                // The admitting date and the admitting time are separate tags. AdmittingDateTime
                // below reads and writes both.
                SetDate(Tags.AdmittingDate,value);
            }
        }
        public DateTime AdmittingTime
        {
            get
            {
                return GetTime(Tags.AdmittingTime);
            }
            set
            {
                SetTime(Tags.AdmittingTime,value);
            }
        }

        public DateTime AdmittingDateTime
        {
            get
            {
                // Combines AdmittingDate and AdmittingTime through GetCombinedDateTime.
                return GetCombinedDateTime(Tags.AdmittingDate,Tags.AdmittingTime);
            }
            set
            {
                // Passes one DateTime to SetDate and then SetTime, each for its own tag. The two
                // tags are updated by separate calls.
                SetDate(Tags.AdmittingDate,value);
                SetTime(Tags.AdmittingTime,value);
            }
        }

        public ReferencedInstanceIOD ReferencedVisitSequence
        {
            get
            {
                return GetReferencedInstanceIOD(Tags.ReferencedVisitSequence);
            }
        }

        public ReferencedInstanceIOD ReferencedPatientAliasSequence
        {
            get
            {
                // Delegates to GetReferencedInstanceIOD like the other referenced sequences.
                return GetReferencedInstanceIOD(Tags.ReferencedPatientAliasSequence);
            }
        }


        // Identification Module

        /// <summary>
        /// (R) Type 1 Attribute
        /// Patient's First , middle, Last Name from HL7 XPN field reptition
        /// </summary>
        public PersonName PatientName
        {
            get
            {
                return this.GetPersonName(Tags.PatientsName);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Writes the patient's FullName as a single PN string.
                this.SetString(Tags.PatientsName,VR.PN,value.FullName);
            }
        }

        /// <summary>
        /// (R) 
        /// Patient's ID 
        /// </summary>
        public string PatientID
        {
            get
            {
                return this.GetString(Tags.PatientId);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stored as VR.LO.
                this.SetString(Tags.PatientId,VR.LO,value);
            }
        }

        /// <summary>
        /// (R) Type 1 Attribute 
        /// Issuer Of Patient's ID 
        /// from HL7 XPN.9 field
        /// </summary>
        public string IssuerOfPatientID
        {
            get
            {
                return this.GetString(Tags.IssuerOfPatientId);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.IssuerOfPatientId,VR.LO,value);
            }
        }

        public string TypeOfPatientID
        {
            get
            {
                return this.GetString(Tags.TypeOfPatientID);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stored as VR.CS.
                this.SetString(Tags.TypeOfPatientID,VR.CS,value);
            }
        }

        public PersonNameList OtherPatientNames
        {
            get
            {
                // Read-only here. Other names are reached only through the PersonNameList from
                // GetPersonNameList.
                return this.GetPersonNameList(Tags.OtherPatientNames);
            }
        }

        public PersonName PatientsBirthName
        {
            get
            {
                return this.GetPersonName(Tags.PatientsBirthName);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Same FullName-to-PN pattern as PatientName.
                this.SetString(Tags.PatientsBirthName,VR.PN,value.FullName);
            }
        }

        public PersonName PatientsMothersBirthName
        {
            get
            {
                return this.GetPersonName(Tags.PatientsMothersBirthName);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Same FullName-to-PN pattern as PatientName.
                this.SetString(Tags.PatientsMothersBirthName,VR.PN,value.FullName);
            }
        }

        /// <summary>
        /// (R)
        /// </summary>
        public string MedicalRecordLocator
        {
            get
            {
                return this.GetString(Tags.MedicalRecordLocator);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.MedicalRecordLocator,VR.LO,value);
            }
        }

        public PatientAge PatientsAge
        {
            get
            {
                // Returns a PatientAge built by GetAge from the stored value.
                return this.GetAge(Tags.PatientsAge);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stored as VR.AS text produced by PatientAge.ToString(), so the exact text
                // written is whatever that method returns.
                this.SetString(Tags.PatientsAge,VR.AS,value.ToString());
            }
        }

        public string Occupation
        {
            get
            {
                return this.GetString(Tags.Occupation);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // Stored as VR.SH.
                this.SetString(Tags.Occupation,VR.SH,value);
            }
        }

        public DateTime PatientsBirthDate
        {
            get
            {
                return this.GetDate(Tags.PatientsBirthDate);
            }

            set
            {
                this.SetDate(Tags.PatientsBirthDate,value);
            }
        }

        public DateTime PatientsBirthTime
        {
            get
            {
                return this.GetTime(Tags.PatientsBirthTime);
            }

            set
            {
                this.SetTime(Tags.PatientsBirthTime,value);
            }
        }

        public DateTime PatientsBirthDateTime
        {
            get
            {
                // Combines PatientsBirthDate and PatientsBirthTime into one DateTime.
                return this.GetCombinedDateTime(Tags.PatientsBirthDate, Tags.PatientsBirthTime);
            }

            set
            {
                // Passes one DateTime to SetDate and then SetTime, each for its own birth tag.
                this.SetDate(Tags.PatientsBirthDate,value);
                this.SetTime(Tags.PatientsBirthTime,value);
            }
        }

        public CodeSequenceMacroIOD PatientsInsurancePlanCodeSequence
        {
            get
            {
                if(!elist.Exists(Tags.PatientsInsurancePlanCodeSequence))
                    elist.Add(new Element(Tags.PatientsInsurancePlanCodeSequence,VR.SQ));
                // Wrapped as CodeSequenceMacroIOD after an empty SQ element is created on first
                // read.
                return new CodeSequenceMacroIOD(elist.Get(Tags.PatientsInsurancePlanCodeSequence));
            }
        }

        public decimal PatientsSize
        {
            get
            {
                // Read through GetDecimal, which takes no VR, so the representation is decided in
                // the base helper.
                return this.GetDecimal(Tags.PatientsSize);
            }

            set
            {
                // No range check is made here. Any decimal, including zero or a negative value, is
                // handed to SetDecimal.
                this.SetDecimal(Tags.PatientsSize,value);
            }
        }

        public string PatientsSex
        {
            get
            {
                // Normalizes the stored code on read, so a stored " m " comes back as "M". ToUpper
                // without an argument uses the current culture.
                return this.GetString(Tags.PatientsSex).Trim().ToUpper();
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                // The value is written as given, without trimming or upper-casing. A value set as
                // "f" is stored as "f" and read back as "F".
                this.SetString(Tags.PatientsSex,VR.CS, value.ToString());
            }
        }

        public StringList OtherPatientIDs
        {
            get
            {
                if(!elist.Exists(Tags.OtherPatientIds))
                    elist.Add(new Element(Tags.OtherPatientIds,VR.LO));
                // A StringList over an LO element that is created empty on first read.
                return new StringList(elist.Get(Tags.OtherPatientIds));
            }
        }

        public PrimaryLanguageCodeSequenceIOD PatientsPrimaryLanguageCodeSequence
        {
            get
            {
                if(!elist.Exists(Tags.PatientsPrimaryLanguageCodeSequence))
                    elist.Add(new Element(Tags.PatientsPrimaryLanguageCodeSequence,VR.SQ));
                // Created empty when absent and wrapped as PrimaryLanguageCodeSequenceIOD.
                return new PrimaryLanguageCodeSequenceIOD(elist.Get(Tags.PatientsPrimaryLanguageCodeSequence));		
            }
        }

        //demog
        public string PatientsAddress
        {
            get
            {
                return this.GetString(Tags.PatientsAddress);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // The patient's address uses VR.LO, whereas the institution and referring
                // physician addresses use ST.
                this.SetString(Tags.PatientsAddress,VR.LO,value);
            }
        }
        public string MilitaryRank
        {
            get
            {
                return this.GetString(Tags.MilitaryRank);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Military rank, branch, country and region of residence are all stored as VR.LO
                // through the same null-checked pattern.
                this.SetString(Tags.MilitaryRank,VR.LO,value);
            }
        }
        public string BranchOfService
        {
            get
            {
                return this.GetString(Tags.BranchOfService);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                this.SetString(Tags.BranchOfService,VR.LO,value);
            }
        }
        public string CountryOfResidence
        {
            get
            {
                return this.GetString(Tags.CountryOfResidence);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                this.SetString(Tags.CountryOfResidence,VR.LO,value);
            }
        }
        public string RegionOfResidence
        {
            get
            {
                return this.GetString(Tags.RegionOfResidence);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                this.SetString(Tags.RegionOfResidence,VR.LO,value);
            }
        }
        public StringList PatientsTelephoneNumbers
        {
            get
            {
                if(!elist.Exists(Tags.PatientsTelephoneNumbers))
                    elist.Add(new Element(Tags.PatientsTelephoneNumbers,VR.SH));
                // Patient telephone numbers follow the same SH StringList pattern as the referring
                // physician's numbers.
                return new StringList(elist.Get(Tags.PatientsTelephoneNumbers));
            }
        }
        public string EthnicGroup
        {
            get
            {
                return this.GetString(Tags.EthnicGroup);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.SH.
                this.SetString(Tags.EthnicGroup,VR.SH,value);
            }
        }
        public string PatientsReligiousPreference
        {
            get
            {
                return GetString(Tags.PatientsReligiousPreference);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.LO.
                SetString(Tags.PatientsReligiousPreference,VR.LO,value);
            }
        }
        public string PatientComments
        {
            get
            {
                return this.GetString(Tags.PatientComments);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Stored as VR.LT.
                this.SetString(Tags.PatientComments,VR.LT,value);
            }
        }
        // Patient relevant history
        public decimal PatientsWeight
        {
            get
            {
                return this.GetDecimal(Tags.PatientsWeight);
            }

            set
            {
                // Like PatientsSize, any decimal is passed to SetDecimal unchecked.
                this.SetDecimal(Tags.PatientsWeight,value);
            }
        }
        
        public string ConfidentialityConstraintOnPatientData 
        {
            get
            {
                // The property is backed by the tag
                // ConfidentialityConstraintOnPatientDataDescription.
                return this.GetString(Tags.ConfidentialityConstraintOnPatientDataDescription);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.ConfidentialityConstraintOnPatientDataDescription,VR.LO,value);
            }
        }

        public StringList MedicalAlerts
        {
            get
            {
                if(!elist.Exists(Tags.MedicalAlerts))
                    elist.Add(new Element(Tags.MedicalAlerts,VR.LO));
                // Medical alerts and contrast allergies are both StringList wrappers over LO
                // elements created empty on first read.
                return new StringList(elist.Get(Tags.MedicalAlerts));
            }
        }

        public StringList ContrastAllergies
        {
            get
            {
                if(!elist.Exists(Tags.ContrastAllergies))
                    elist.Add(new Element(Tags.ContrastAllergies,VR.LO));
                return new StringList(elist.Get(Tags.ContrastAllergies));
            }
        }

        public bool SmokingStatus
        {
            get
            {
                // Only a stored value equal to "YES" after trimming and upper-casing counts as
                // true. For example " yes " gives true, while "NO", an empty value or any other
                // text gives false.
                if(GetString(Tags.SmokingStatus).Trim().ToUpper() == "YES")
                    return true;
                return false;
            }
            set
            {
                // Maps true to "YES" and false to "NO", matching the getter's comparison.
                string val = value ? "YES" : "NO";
                // Unlike the other setters, this adds a new CS element directly to elist instead
                // of calling SetString. What happens when the tag is already present is decided by
                // ElementList.Add.
                elist.Add(new Element(Tags.SmokingStatus,VR.CS,val));
            }
        }

        public string AdditionalPatientHistory
        {
            get 
            { 
                return this.GetString(Tags.AdditionalPatientHistory);
            }

            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");

                this.SetString(Tags.AdditionalPatientHistory,VR.LT,value);
            }
        }

        public int PregnancyStatus 
        {
            get
            {
                // Read through GetUShort and returned widened to int.
                return this.GetUShort(Tags.PregnancyStatus);
            }

            set
            {
                // The int is passed to SetUShort as is, and this class applies no range check.
                this.SetUShort(Tags.PregnancyStatus,value);
            }
        }

        public DateTime LastMenstrualDate
        {
            get
            {
                // Read through GetDate, like the other date-only tags.
                return this.GetDate(Tags.LastMenstrualDate);
            }

            set
            {
                this.SetDate(Tags.LastMenstrualDate,value);
            }
        }

        public string SpecialNeeds
        {
            get
            {
                return GetString(Tags.SpecialNeeds);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                // Special needs and patient state are both stored as VR.LO.
                SetString(Tags.SpecialNeeds,VR.LO,value);
            }
        }

        public string PatientState
        {
            get
            {
                return GetString(Tags.PatientState);
            }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("value");
                SetString(Tags.PatientState,VR.LO,value);
            }
        }

        public PertinentDocumentsSequenceIOD PertinentDocumentsSequence
        {
            get
            {
                // Created empty on first read and wrapped as PertinentDocumentsSequenceIOD, so
                // reading this property also adds the tag to the list.
                if(!elist.Exists(Tags.PertinentDocumentsSequence))
                    elist.Add(new Element(Tags.PertinentDocumentsSequence, VR.SQ));
                return new PertinentDocumentsSequenceIOD(elist.Get(Tags.PertinentDocumentsSequence));
            }
        }
    }
}
