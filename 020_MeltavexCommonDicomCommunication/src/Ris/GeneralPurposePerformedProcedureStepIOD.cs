using System;
using System.Text;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using VR = Meltavex.Common.DicomData.VR;

namespace Meltavex.Common.DicomCommunications.Ris
{
    /// <summary>
    /// General Purpose Performed Procedure Step IOD class.
    /// PS 3.3 Section C.4.2.x
    /// </summary>
    public sealed class GeneralPurposePerformedProcedureStepIOD : IODLegacy
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GeneralPurposePerformedProcedureStepIOD()
            : base()
        {
        }

        /// <summary>
        /// Constructor that takes an ElementList as an argument.
        /// All the Elements will be added to the ElementList object.
        /// Elements originally on the list will first be removed.
        /// </summary>
        /// <param name="el">ElementList to encapsulate.</param>
        public GeneralPurposePerformedProcedureStepIOD(ElementList el)
            : base(el)
        {
        }


        //{{{ C.12.1.1 SOP Common Module */
        /// <summary>
        /// Gets the value of the Specific Character Set.
        /// </summary>
        /// <value>Value of Specific Character Set.</value>
        public Meltavex.Common.DicomData.CharacterSet SpecificCharacterSet
        {
            get
            {
                // Reading this property changes the list: when the element is missing, an empty CS
                // element is added first, so a fresh object gains Specific Character Set on first
                // access.
                if (!elist.Exists(VrDictionary.Tags.SpecificCharacterSet))
                {
                    elist.Add(new Element(VrDictionary.Tags.SpecificCharacterSet, VR.CS));
                }

                // The returned CharacterSet wraps the element held in the list, so the result
                // always rests on an element that now exists, even if it has no value.
                return new CharacterSet(elist.Get(VrDictionary.Tags.SpecificCharacterSet));
            }
        }
        // }}}
        //{{{ 2.2.8 Referenced Request Sequence */
        /// <summary>
        /// Gets the value of the referenced request sequence.
        /// </summary>
        /// <value>Sequence of referenced requests.</value>
        public ReferencedRequestSequenceIOD ReferencedRequestSequence
        {
            get
            {
                // Every sequence getter in this class follows one rule: it creates an empty SQ
                // element on first read and returns a wrapper over that stored element. Reading a
                // sequence only to check it therefore leaves an empty sequence behind in the data
                // that gets written.
                if (!elist.Exists(VrDictionary.Tags.ReferencedRequestSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedRequestSequence, VR.SQ));
                }

                // A new wrapper is built on each call, but every wrapper refers to the same stored
                // element, so items added through one are seen through the next.
                return new ReferencedRequestSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedRequestSequence));
            }
        }
        //}}}
        //{{{ 2.3.13 Referenced General Purpose Scheduled Procedure Step Sequence*/
        /// <summary>
        /// Gets the value of the Referenced General Purpose Scheduled Procedure Step Sequence.
        /// </summary>
        /// <value>Value of the Referenced General Purpose Scheduled Procedure Step Sequence.</value>
        public ReferencedGeneralPurposeScheduledProcedureStepSequenceIOD ReferencedGeneralPurposeScheduledProcedureStepSequence
        {
            get
            {
                // An empty sequence is added here on read, so this reference exists in the output
                // even if the caller never adds an item.
                if (!elist.Exists(VrDictionary.Tags.ReferencedGeneralPurposeScheduledProcedureStepSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedGeneralPurposeScheduledProcedureStepSequence, VR.SQ));
                }

                return new ReferencedGeneralPurposeScheduledProcedureStepSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedGeneralPurposeScheduledProcedureStepSequence));
            }
        }
        //}}}
        // {{{ 2.9.1.1 General Patient Macro
        /// <summary>
        /// Gets the value of the Patient Name.
        /// </summary>
        /// <value>Value of the Patient Name.</value>
        public PersonName PatientName
        {
            set
            {
                // A null name is rejected before anything is written, so a failed set leaves the
                // stored value unchanged.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Only FullName is stored; the name is written as a single PN string.
                SetString(VrDictionary.Tags.PatientsName, VR.PN, value.FullName);
            }
            get
            {
                return GetPersonName(VrDictionary.Tags.PatientsName);
            }
        }

        /// <summary>
        /// Gets the value of the Patient ID.
        /// </summary>
        /// <value>Value of the Patient ID.</value>
        public string PatientID
        {
            set
            {
                // Null is rejected, but an empty string is passed through to SetString.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.PatientId, VR.LO, value);
            }

            get
            {
                return GetString(VrDictionary.Tags.PatientId);
            }
        }

        /// <summary>
        /// Gets the value of the Issuer Of Patient ID.
        /// </summary>
        /// <value>Value of the Issuer Of Patient ID.</value>
        public string IssuerOfPatientID
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.IssuerOfPatientId, VR.LO, value);
            }

            get
            {
                return GetString(VrDictionary.Tags.IssuerOfPatientId);
            }
        }

        /// <summary>
        /// Gets the value of the Patient Birth Date.
        /// </summary>
        /// <value>Value of the Patient Birth Date.</value>
        public DateTime PatientBirthDate
        {
            set
            {
                // Only the date part of the value is stored; its time of day is dropped here.
                SetDate(VrDictionary.Tags.PatientsBirthDate, value);
            }

            get
            {
                return GetDate(VrDictionary.Tags.PatientsBirthDate);
            }
        }

        /// <summary>
        /// Gets the value of the Patient Birth Date and Time.
        /// </summary>
        /// <value>Value of the Patient Birth Time.</value>
        public DateTime PatientBirthDateTime
        {
            set
            {
                // The date and the time are written as two separate elements. Setting
                // PatientBirthDate afterwards changes only the date and leaves the stored time as
                // it was.
                SetDate(VrDictionary.Tags.PatientsBirthDate, value);
                SetTime(VrDictionary.Tags.PatientsBirthTime, value);
            }

            get
            {
                // The getter joins the two elements again. For example, a date element of 20240115
                // with a time element of 1030 gives one DateTime, January 15 at 10:30.
                return GetCombinedDateTime(VrDictionary.Tags.PatientsBirthDate, VrDictionary.Tags.PatientsBirthTime);
            }
        }

        /// <summary>
        /// Gets the value of the Patient Sex.
        /// </summary>
        /// <value>Value of the Patient Sex.</value>
        public string PatientSex
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // value is already a string, so ToString returns the same text; the getter is what
                // normalizes it.
                SetString(VrDictionary.Tags.PatientsSex, VR.CS, value.ToString());
            }

            get
            {
                // The value is read back trimmed and upper-cased, so a stored "m " reads as "M"
                // while the element keeps its original text. Reading and then setting the property
                // writes the normalized form.
                return GetString(VrDictionary.Tags.PatientsSex).Trim().ToUpper();
            }
        }
        //}}} 
        /** Patient Medical */
        //{{{ 2.9.1.3 Patient Medical Macro
        /// <summary>
        /// Gets the value of the Admission ID.
        /// </summary>
        /// <value>Value of the Admission ID.</value>
        public string AdmissionID
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.AdmissionId, VR.LO, value);
            }

            get
            {
                return GetString(VrDictionary.Tags.AdmissionId);
            }
        }

        /// <summary>
        /// Gets the value of the Issuer Of Admission ID.
        /// </summary>
        /// <value>Value of the Issuer Of Admission ID.</value>
        public string IssuerOfAdmissionID
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.IssuerOfAdmissionId, VR.LO, value);
            }

            get
            {
                return GetString(VrDictionary.Tags.IssuerOfAdmissionId);
            }
        }
        //}}}
        /** GeneralStepSummary */
        /// <summary>
        /// Gets the value of the Actual Human Performers Sequence.
        /// </summary>
        /// <value>Value of the Actual Human Performers Sequence.</value>
        public  ScheduledHumanPerformersSequenceIOD ActualHumanPerformersSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ActualHumanPerformersSequence))
                {
                    // This reuses the scheduled performers wrapper for the actual performers tag.
                    // The element comes from the ActualHumanPerformersSequence tag and only the
                    // item layout is shared.
                    elist.Add(new Element(VrDictionary.Tags.ActualHumanPerformersSequence, VR.SQ));
                }

                return new ScheduledHumanPerformersSequenceIOD(elist.Get(VrDictionary.Tags.ActualHumanPerformersSequence));
            }
        }
        //}}}
       /* Performed Procedure Step Summary  */
        /// <summary>
        /// Gets the value of the Performed Procedure Step ID.
        /// </summary>
        /// <value>Value of the Performed Procedure Step ID.</value>
        public string PerformedProcedureStepID
        {
            get 
            {
                return base.GetString(VrDictionary.Tags.PerformedProcedureStepId);
            }
            set 
            {
                // Null is rejected; the value is written as SH, which allows shorter text than the
                // LO fields above.
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                base.SetString(VrDictionary.Tags.PerformedProcedureStepId, Meltavex.Common.DicomData.VR.SH, value);
            }
        }



        //{{{ 2.9.5.x - 2.9.16.x Machine Identification Modules
        /// <summary>
        /// Gets the Performed Station Name Code Sequence.
        /// </summary>
        /// <value>Value of the Performed Station Name Code Sequence.</value>
        public Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD PerformedStationNameCodeSequence
        {
            get
            {
                // All four station and application code sequences share the same code-sequence
                // wrapper and create an empty SQ element when first read.
                if (!elist.Exists(VrDictionary.Tags.PerformedStationNameCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PerformedStationNameCodeSequence, Meltavex.Common.DicomData.VR.SQ));
                }

                return new Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedStationNameCodeSequence));
            }
        }

        /// <summary>
        /// Gets the Performed Station Class Code Sequence.
        /// </summary>
        /// <value>Value of the Performed Station Class Code Sequence.</value>
        public Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD PerformedStationClassCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PerformedStationClassCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PerformedStationClassCodeSequence, Meltavex.Common.DicomData.VR.SQ));
                }
                return new Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedStationClassCodeSequence));
            }
        }

        /// <summary>
        /// Gets the Performed Station Geographic Location Code Sequence.
        /// </summary>
        /// <value>Value of the Performed Station Geographic Location Code Sequence.</value>
        public Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD PerformedStationGeographicLocationCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PerformedStationGeographicLocationCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PerformedStationGeographicLocationCodeSequence, Meltavex.Common.DicomData.VR.SQ));
                }
                return new Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedStationGeographicLocationCodeSequence));
            }
        }

         /// <summary>
        /// Gets the value of the Performed Processing Applications Code Sequence.
        /// </summary>
        public Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD PerformedProcessingApplicationsCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PerformedProcessingApplicationsCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PerformedProcessingApplicationsCodeSequence, Meltavex.Common.DicomData.VR.SQ));
                }
                return new Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedProcessingApplicationsCodeSequence));
            }
        }
        //}}}
        //{{{2.12.1.1.2 Performed Procedure Step Relationship Macro
        /// <summary>
        /// Gets the value of the Performed Procedure Step Start Date.
        /// </summary>
        /// <value>Value of the Performed Procedure Step Start Date.</value>
        public DateTime PerformedProcedureStepStartDate
        {
            set
            {
                // This setter stores only the date. Use PerformedProcedureStepStartDateTime to
                // write the date and the time together.
                SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
            }

            get
            {
                return GetDate(VrDictionary.Tags.PerformedProcedureStepStartDate);
            }
        }

        /// <summary>
        /// Gets the value of the Performed Procedure Step Start Time.
        /// </summary>
        /// <value>Value of the Performed Procedure Step Start Time.</value>
        public DateTime PerformedProcedureStepStartTime
        {
            set
            {
                // This setter stores only the time of day; the date element is left untouched.
                SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
            }

            get
            {
                return GetTime(VrDictionary.Tags.PerformedProcedureStepStartTime);
            }
        }

        /// <summary>
        /// Gets the value of the Performed Procedure Step Start Date and Time.
        /// </summary>
        /// <value>Value of the Performed Procedure Step Start Date and Time.</value>
        public DateTime PerformedProcedureStepStartDateTime
        {
            set
            {
                // The date and time are written as two separate elements, so setting only one of
                // them later can leave a start date and time that no longer match.
                SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
                SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
            }

            get
            {
                return GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepStartDate, VrDictionary.Tags.PerformedProcedureStepStartTime);
            }
        }

        /// <summary>
        /// Gets the value of the General Purpose Performed Procedure Step Status.
        /// </summary>
        /// <value>Value of General Purpose Performed Procedure Step Status.</value>
        public string GeneralPurposePerformedProcedureStepStatus
        {
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                // The text is stored as given, with no check against a set of allowed status
                // words.
                SetString(VrDictionary.Tags.GeneralPurposePerformedProcedureStepStatus, VR.CS, value);
            }

            get
            {
                return GetString(VrDictionary.Tags.GeneralPurposePerformedProcedureStepStatus);
            }
        }
        //}}}
        //{{{ 2.12.1.1.3 Performed Procedure Step Information Macro
        /// <summary>
        /// Gets the value of the Performed Procedure Step Description.
        /// </summary>
        /// <value>Value of the Performed Procedure Step Description.</value>
        public string PerformedProcedureStepDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.PerformedProcedureStepDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.PerformedProcedureStepDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// Gets the value of the Comments On The Performed Procedure Step.
        /// </summary>
        /// <value>Value of the Comments On The Performed Procedure Step.</value>
        public string CommentsOnThePerformedProcedureStep
        {
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                // LT is used for free text that can run longer than the LO description.
                SetString(VrDictionary.Tags.CommentsOnThePerformedProcedureStep, VR.LT, value);
            }

            get
            {
                return GetString(VrDictionary.Tags.CommentsOnThePerformedProcedureStep);
            }
        }
        //}}}
        //{{{ 2.12.1.xx Performed Work Item Macro
        /// <summary>
        /// Gets the value of the Performed Workitem Code Sequence.
        /// </summary>
        /// <value>Value of the Performed Workitem Code Sequence.</value>
        public Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD PerformedWorkitemCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PerformedWorkitemCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PerformedWorkitemCodeSequence, Meltavex.Common.DicomData.VR.SQ));
                }
                return new Meltavex.Common.DicomData.Iod.CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedWorkitemCodeSequence));
            }
        }
        //}}}

        //{{{ 2.12.1.1.4 Performed Procedure Step Termination Macro
        /// <summary>
        /// Gets the value of the Performed Procedure Step End Date.
        /// </summary>
        /// <value>Value of the Performed Procedure Step End Date.</value>
        public DateTime PerformedProcedureStepEndDate
        {
            set
            {
                SetDate(VrDictionary.Tags.PerformedProcedureStepEndDate, value);
            }

            get
            {
                return GetDate(VrDictionary.Tags.PerformedProcedureStepEndDate);
            }
        }

        /// <summary>
        /// Gets the value of the Performed Procedure Step End Time.
        /// </summary>
        /// <value>Value of the Performed Procedure Step End Time.</value>
        public DateTime PerformedProcedureStepEndTime
        {
            set
            {
                SetTime(VrDictionary.Tags.PerformedProcedureStepEndTime, value);
            }

            get
            {
                return GetTime(VrDictionary.Tags.PerformedProcedureStepEndTime);
            }
        }

        /// <summary>
        /// Gets the value of the Performed Procedure Step End Date and Time.
        /// </summary>
        /// <value>Value of the Performed Procedure Step End Date and Time.</value>
        public DateTime PerformedProcedureStepEndDateTime
        {
            set
            {
                // The end date and time follow the same split as the start; the combined getter
                // joins them again.
                SetDate(VrDictionary.Tags.PerformedProcedureStepEndDate, value);
                SetTime(VrDictionary.Tags.PerformedProcedureStepEndTime, value);
            }

            get
            {
                return GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepEndDate, VrDictionary.Tags.PerformedProcedureStepEndTime);
            }
        }
        //}}}
        // {{{2.12.1.2.1 Output Information Sequence Macro
        /// <summary>
        /// Gets the value of the Output Information Sequence.
        /// </summary>
        /// <value>Value of the Output Information Sequence.</value>
        public OutputInformationSequenceIOD OutputInformationSequence
        {
            get
            {
                // An empty output sequence is added when this is first read, even if no outputs
                // are ever added.
                if (!elist.Exists(VrDictionary.Tags.OutputInformationSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.OutputInformationSequence, VR.SQ));
                }

                return new OutputInformationSequenceIOD(elist.Get(VrDictionary.Tags.OutputInformationSequence));
            }
        }
   
   
        // {{{ Requested Subsequent Workitem Code Sequence
        /// <summary>
        /// Gets the value of the Requested Subsequent Workitem Code Sequence.
        /// </summary>
        /// <value>Value of the Requested Subsequent Workitem Code Sequence.</value>
        public CodeSequenceMacroIOD RequestedSubsequentWorkitemCodeSequence
        {
            get
            {
                // As with the other sequences, simply reading this property adds an empty
                // sequence.
                if (!elist.Exists(VrDictionary.Tags.RequestedSubsequentWorkitemCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.RequestedSubsequentWorkitemCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.RequestedSubsequentWorkitemCodeSequence));
            }
        }
        // }}}


        // {{{ 2.12.1.2.3 Non-DICOM Output Code Sequence Macro
        /// <summary>
        /// Gets the value of the Non-Dicom  Output Code Sequence.
        /// </summary>
        /// <value>Value of the Non-Dicom  Output Code Sequence.</value>
        public CodeSequenceMacroIOD NonDICOMOutputCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.NonDicomOutputCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.NonDicomOutputCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.NonDicomOutputCodeSequence));
            }
        }
        // }}}

    }
}
