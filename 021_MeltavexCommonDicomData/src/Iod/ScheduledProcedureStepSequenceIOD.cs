using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Sequence defining a new modality worklist item.
    /// </summary>
    public sealed class ScheduledProcedureStepSequenceIOD : SQIOD
    {
        #region Constructor

        ///<summary>
        /// Creates an empty scheduled procedure step sequence
        ///</summary>
        public ScheduledProcedureStepSequenceIOD() : base(VrDictionary.Tags.ScheduledProcedureStepSequence)
        {
        }

        ///<summary>
        /// Wraps an existing scheduled procedure step (or scheduled step attributes) sequence element
        ///</summary>
        public ScheduledProcedureStepSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor runs before this check, so a null element reaches the base
            // before this exception is thrown.
            if (e == null)
                throw new ArgumentNullException("e");

            // Two sequence tags are accepted, so the same accessors serve both the scheduled
            // procedure step item and the scheduled step attributes item.
            if (e.Tag != VrDictionary.Tags.ScheduledProcedureStepSequence &&
                    e.Tag != VrDictionary.Tags.ScheduledStepAttributesSequence)
                throw new ApplicationException("Invalid element for Scheduled Procedure Step Sequence");
        }

        #endregion

        #region IOD Properties

        /// <summary>
        /// AE Title of workstation where procedure step will be performed.
        /// </summary>
        public StringList ScheduledStationAETitle
        {
            get
            {
                // Reading adds an empty AE element when none exists, so even a read changes the
                // sequence.
                if (!e.Exists(VrDictionary.Tags.ScheduledStationAETitle))
                    e.Add(new Element(VrDictionary.Tags.ScheduledStationAETitle, VR.AE));
                return new StringList(e.GetSequenceElement(VrDictionary.Tags.ScheduledStationAETitle));
            }
        }

        /// <summary>
        /// Date on which the schedule procedure step is planned to be started
        /// </summary>
        public DateTime ScheduledProcedureStepStartDate
        {
            get { return GetDate(VrDictionary.Tags.ScheduledProcedureStepStartDate); }
            set { SetDate(VrDictionary.Tags.ScheduledProcedureStepStartDate, value); }
        }

        /// <summary>
        /// Date and time on which the schedule procedure step is planned to be started
        /// </summary>
        public DateTime ScheduledProcedureStepStartDateTime
        {
            // This reads one combined date-time tag, unlike the end date-time below, which is
            // built from separate date and time tags.
            get { return GetDateTime(VrDictionary.Tags.ScheduledProcedureStepStartDateTime); }
            set { SetDateTime(VrDictionary.Tags.ScheduledProcedureStepStartDateTime, value); }
        }

        /// <summary>
        /// Set the range of dates using the DICOM VR.
        /// </summary>
        public void ScheduledProcedureStepStartDateRange(string range)
        {
            // The exception names "value" rather than "range".
            if (range == null)
                throw new ArgumentNullException("value");

            // The text is written unparsed under the DA representation, so a query range such as a
            // "from-to" pair can be stored as it is.
            SetString(VrDictionary.Tags.ScheduledProcedureStepStartDate, VR.DA, range);
        }

        /// <summary>
        /// Date on which the schedule procedure step is planned to be ended
        /// </summary>
        public DateTime ScheduledProcedureStepEndDate
        {
            get { return GetDate(VrDictionary.Tags.ScheduledProcedureStepEndDate); }
            set { SetDate(VrDictionary.Tags.ScheduledProcedureStepEndDate, value); }
        }

        /// <summary>
        /// Date and time on which the schedule procedure step is planned to be ended
        /// </summary>
        public DateTime ScheduledProcedureStepEndDateTime
        {
            // Reads the separate end date and end time tags and combines them into one value.
            get { return GetCombinedDateTime(VrDictionary.Tags.ScheduledProcedureStepEndDate, 
                                             VrDictionary.Tags.ScheduledProcedureStepEndTime); }
            set { 
                    // Both tags take the same DateTime; SetDate keeps its date part and SetTime
                    // keeps its time-of-day part.
                    SetDate(VrDictionary.Tags.ScheduledProcedureStepEndDate, value); 
                    SetTime(VrDictionary.Tags.ScheduledProcedureStepEndTime, value);  
            }
        }

        /// <summary>
        /// Time of day on which the schedule procedure step is planned to be started.
        /// </summary>
        public DateTime ScheduledProcedureStepStartTime
        {
            get { return GetTime(VrDictionary.Tags.ScheduledProcedureStepStartTime); }
            set { SetTime(VrDictionary.Tags.ScheduledProcedureStepStartTime, value); }
        }


        /// <summary>
        /// Time of day on which the schedule procedure step is planned to be end.
        /// </summary>
        public DateTime ScheduledProcedureStepEndTime
        {
            get { return GetTime(VrDictionary.Tags.ScheduledProcedureStepEndTime); }
            set { SetTime(VrDictionary.Tags.ScheduledProcedureStepEndTime, value); }
        }

        /// <summary>
        /// Set the range of times using the DICOM VR.
        /// </summary>
        public void ScheduledProcedureStepStartTimeRange(string range)
        {
            if (range == null)
                throw new ArgumentNullException("value");

            // Like the date range, the text is stored unchecked under the TM representation.
            SetString(VrDictionary.Tags.ScheduledProcedureStepStartTime, VR.TM, range);
        }

        /// <summary>
        /// Modality on which the procedure step is to be performed.
        /// </summary>
        public string Modality
        {
            get { return GetString(VrDictionary.Tags.Modality); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }

        /// <summary>
        /// Physician(s) scheduled to perform the procedure step.
        /// Only a single name is read and written.
        /// </summary>
        public PersonName ScheduledPerformingPhysiciansName
        {
            // Only one name is read, even if the element holds several.
            get { return GetPersonName(VrDictionary.Tags.ScheduledPerformingPhysiciansName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                
                if (value == null)
                    throw new ArgumentNullException("value");

                // Only the full name string is stored, so the name is written as one single value.
                SetString(VrDictionary.Tags.ScheduledPerformingPhysiciansName, VR.PN, value.FullName);
            }
        }

        /// <summary>
        /// Physician scheduled to perform the procedure step.
        /// </summary>
        public PersonIdentificationMacroIOD ScheduledPerformingPhysicianIdentificationSequence
        {
            get
            {
                // Reading adds an empty SQ element when none exists, so the getter changes the
                // sequence.
                if (!e.Exists(VrDictionary.Tags.ScheduledPerformingPhysicianIdentificationSequence))
                    e.Add(new Element(VrDictionary.Tags.ScheduledPerformingPhysicianIdentificationSequence, VR.SQ));
                return new PersonIdentificationMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ScheduledPerformingPhysicianIdentificationSequence));
            }
        }

        /// <summary>
        /// The description of the requested procedure step.
        /// </summary>
        public string ScheduledProcedureStepDescription { 
            get
            {
                return GetString(VrDictionary.Tags.ScheduledProcedureStepDescription);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.ScheduledProcedureStepDescription, VR.LO, value);
            }
        }


        /// <summary>
        /// Identifier of system where the step is to be performed.
        /// </summary>
        public StringList ScheduledStationName
        {
            get {

                // Reading adds an empty SH element when none exists.
                if (!e.Exists(VrDictionary.Tags.ScheduledStationName))
                    e.Add(new Element(VrDictionary.Tags.ScheduledStationName, VR.SH));
                return new StringList(e.GetSequenceElement(VrDictionary.Tags.ScheduledStationName));
            }
        }

        /// <summary>
        /// Location where the requested procedure step is to take place.
        /// </summary>
        public string ScheduledProcedureStepLocation 
        {
            get { return GetString(VrDictionary.Tags.ScheduledProcedureStepLocation); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.ScheduledProcedureStepLocation, VR.SH, value);
            }
        }

        /// <summary>
        /// Coded representation of the assigned protocol (as defined at the time of
        /// scheduling the procedure step).
        /// </summary>
        public ProcedureCodeSequenceIOD ScheduledProtocolCodeSequence
        {
            // The code sequence comes from a shared base helper keyed by this tag.
            get { return GetProcedureCodeSequence(VrDictionary.Tags.ScheduledProtocolCodeSequence); }
        }

        /// <summary>
        /// Premedication agent (drug or other substance) to be administered
        /// prior to performances related to this procedure step.
        /// </summary>
        public string PreMedication
        {
            get { return GetString(VrDictionary.Tags.PreMedication); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.PreMedication, VR.LO, value);
            }
        }

        /// <summary>
        /// An identifier for this procedure step.
        /// </summary>
        public string ScheduledProcedureStepID
        {
            get { return GetString(VrDictionary.Tags.ScheduledProcedureStepId); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.ScheduledProcedureStepId, VR.SH, value);
            }
        }

        /// <summary>
        /// Requested contrast agent to be administered during the course of the
        /// performed procedure step.
        /// </summary>
        public string RequestedContrastAgent
        {
            get { return GetString(VrDictionary.Tags.RequestedContrastAgent); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.RequestedContrastAgent, VR.LO, value);
            }
        }

        /// <summary>
        /// Indicates the state of this worklist item.
        /// Value: SCHEDULED (or other values)
        /// </summary>
        public string ScheduledProcedureStepStatus
        {
            get { return GetString(VrDictionary.Tags.ScheduledProcedureStepStatus); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.ScheduledProcedureStepStatus, VR.CS, value);
            }
        }

        /// <summary>
        /// Comments concerning this scheduled procedure step.
        /// </summary>
        public string CommentsOnTheScheduledProcedureStep
        {
            get { return GetString(VrDictionary.Tags.CommentsOnTheScheduledProcedureStep); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.CommentsOnTheScheduledProcedureStep, VR.LT, value);
            }
        }

        #endregion
    }
}
