/*
 * Exposes the RT Series module attributes of an ElementList as typed properties: modality and
 * descriptions as strings, the series UID and number, performed procedure step details, and three
 * sequences. The step start date and time are kept in separate tags; a combined property reads
 * both through GetCombinedDateTime and writes both from one DateTime. Sequence properties add an
 * empty SQ element when their tag is missing, so reading them can change the list.
 * RequestAttributesSequence reaches the list through Exists and BaseElementList and returns a
 * generic SequenceIOD of RequestAttributesMacroIOD items.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// RT Series Module 
    /// C.8.8.1.3 RT SERIES MODULE
    /// </summary>
    public sealed class RTSeriesModuleIOD : IODLegacy
    {
        /// <summary>
        /// RTSeriesModuleIOD default constructor
        /// </summary>
        public RTSeriesModuleIOD() : base() { }

        /// <summary>
        /// RTSeriesModuleIOD constructor
        /// </summary>
        /// <param name="elist">Element list to use</param>
        public RTSeriesModuleIOD(ElementList elist) : base(elist) { }

        /// <summary>
        /// Modality
        /// </summary>
        public string Modality
        {
            get { return GetString(VrDictionary.Tags.Modality); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Modality is a CS code; only null is refused.
                SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }

        /// <summary>
        /// SeriesInstanceUID
        /// </summary>
        public Uid SeriesInstanceUID
        {
            // The series UID goes through the Uid-typed base helpers rather than as a string.
            get { return GetUid(VrDictionary.Tags.SeriesInstanceUid); }
            set { SetUid(VrDictionary.Tags.SeriesInstanceUid, value); }
        }

        /// <summary>
        /// SeriesNumber
        /// </summary>
        public int SeriesNumber
        {
            // Series number is read and written through the integer helpers.
            get { return GetInteger(VrDictionary.Tags.SeriesNumber); }
            set { SetInteger(VrDictionary.Tags.SeriesNumber, value); }
        }

        /// <summary>
        /// SeriesDescription
        /// </summary>
        public string SeriesDescription
        {
            get { return GetString(VrDictionary.Tags.SeriesDescription); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Series description is written as LO after the null check.
                SetString(VrDictionary.Tags.SeriesDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// ReferencedPerformedProcedureStepSequence
        /// </summary>
        public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
        {
            get
            {
                // Created empty on read and wrapped as a ReferencedInstanceIOD, the same wrapper
                // type the RT image module uses for its referenced plan.
                if (!elist.Exists(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence))
                    elist.Add(new Element(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence, VR.SQ));

                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence));
            }
        }

        /// <summary>
        /// RequestAttributesSequence
        /// </summary>
        public SequenceIOD<RequestAttributesMacroIOD> RequestAttributesSequence
        {
            get
            {
                // Checked through the base Exists and, if absent, added to BaseElementList as an
                // empty SQ element before it is fetched.
                if (!Exists(VrDictionary.Tags.RequestAttributesSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.RequestAttributesSequence, VR.SQ));

                // Items are typed as RequestAttributesMacroIOD through the generic SequenceIOD
                // wrapper around the fetched element.
                return new SequenceIOD<RequestAttributesMacroIOD>(BaseElementList.Get(VrDictionary.Tags.RequestAttributesSequence), 0);
            }
        }


        /// <summary>
        /// PerformedProcedureStepID
        /// </summary>
        public string PerformedProcedureStepID
        {
            get { return GetString(VrDictionary.Tags.PerformedProcedureStepId); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Step ID is written as SH after the null check.
                SetString(VrDictionary.Tags.PerformedProcedureStepId, VR.SH, value);
            }
        }

        /// <summary>
        /// PerformedProcedureStepStartDate
        /// </summary>
        public DateTime PerformedProcedureStepStartDate
        {
            // Date part only; the time is kept in its own tag and read by the next property.
            get { return GetDate(VrDictionary.Tags.PerformedProcedureStepStartDate); }
            set { SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value); }
        }

        /// <summary>
        /// PerformedProcedureStepStartTime
        /// </summary>
        public DateTime PerformedProcedureStepStartTime
        {
            // Time part only, read from its own tag; the combined property below joins the two.
            get { return GetTime(VrDictionary.Tags.PerformedProcedureStepStartTime); }
            set { SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value); }
        }

        /// <summary>
        /// PerformedProcedureStepStartDateTime
        /// </summary>
        public DateTime PerformedProcedureStepStartDateTime
        {
            // Reads the date tag and the time tag and joins them into one DateTime through
            // GetCombinedDateTime.
            get { return GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepStartDate, VrDictionary.Tags.PerformedProcedureStepStartTime); }
            set
            {
                // The same DateTime is passed to both the date tag and the time tag, so one
                // assignment replaces both; setting the date or time property alone changes only
                // one of them.
                SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
                SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
            }
        }

        /// <summary>
        /// PerformedProcedureStepDescription
        /// </summary>
        public string PerformedProcedureStepDescription
        {
            get { return GetString(VrDictionary.Tags.PerformedProcedureStepDescription); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Step description is written as LO after the null check.
                SetString(VrDictionary.Tags.PerformedProcedureStepDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// PerformedProtocolCodeSequence
        /// </summary>
        public PerformedProtocolCodeSequenceIOD PerformedProtocolCodeSequence
        {
            get
            {
                // The performed protocol code sequence is created empty on first read and then
                // wrapped.
                if (!elist.Exists(VrDictionary.Tags.PerformedProtocolCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.PerformedProtocolCodeSequence, VR.SQ));

                return new PerformedProtocolCodeSequenceIOD(elist.Get(VrDictionary.Tags.PerformedProtocolCodeSequence));
            }
        }

    } // end class RTSeriesModuleIOD
}
