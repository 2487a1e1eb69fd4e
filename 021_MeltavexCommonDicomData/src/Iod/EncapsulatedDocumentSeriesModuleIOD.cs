using Meltavex.Common.DicomData.Iod;
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Encapsulates an IOD that contains all the attributes
    /// corresponding to the encapsulated document series module.
    /// </summary>
    public sealed class EncapsulatedDocumentSeriesModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs an EncapsulatedDocumentSeriesModuleIOD with
        /// a new, empty, ElementList.
        /// </summary>
        public EncapsulatedDocumentSeriesModuleIOD()
            : base()
        {
            // Intentionally left blank.
        }
        /// <summary>
        /// Constructs an EncapsulatedDocumentSeriesModuleIOD around the given ElementList.
        /// </summary>
        /// <param name="el">
        /// An ElementList containing EncapsulatedDocumentSeriesModuleIOD elements.
        /// </param>
        public EncapsulatedDocumentSeriesModuleIOD(ElementList el)
            : base(el)
        {
            // Intentionally left blank.
        }
        /// <summary>
        /// CS: Modality (0008,0060). Type of equipment that originally acquired
        /// the data used to create the images in this Series.
        ///     Enumerated Values = DOC
        /// </summary>
        public string Modality
        {
            get
            {
                return this.GetString(VrDictionary.Tags.Modality);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The only enumerated value given is DOC, but any non-null string is accepted and
                // stored.
                this.SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }
        /// <summary>
        /// UI: Series Instance UID (0020,000E). Unique identifier of the Series.
        /// </summary>
        public Uid SeriesInstanceUID
        {
            get
            {
                return this.GetUid(VrDictionary.Tags.SeriesInstanceUid);
            }
            set
            {
                // A null Uid is passed straight to SetUid; what happens then is left to that
                // helper.
                this.SetUid(VrDictionary.Tags.SeriesInstanceUid, value);
            }
        }
        /// <summary>
        /// IS: Series Number  (0020,0011). A number that identifies this Series.
        /// </summary>
        public int SeriesNumber
        {
            get
            {
                return this.GetInteger(VrDictionary.Tags.SeriesNumber);
            }
            set
            {
                // The series number is stored as IS text through SetInteger, so negative numbers
                // and zero are passed through without a check.
                this.SetInteger(VrDictionary.Tags.SeriesNumber, value);
            }
        }
        /// <summary>
        /// SQ: Referenced Performed Procedure Step Sequence (0008,1111):
        /// A sequence of items identifying the
        /// SOP Instances to which the instance applies. This sequence is
        /// typically used to point to the modality performed
        /// procedure step object that created this instance.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
        {
            get
            {
                return this.GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence);
            }
        }

        /// <summary>
        /// UI: Referenced SOP Class UID (0008,1150)
        /// - Value = SOP class of the SOP Instance referenced by “Referenced
        /// SOP Instance UID” (0008,1155).
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                return this.GetASN(VrDictionary.Tags.ReferencedSopClassUid);
            }
            set
            {
                this.SetUid(VrDictionary.Tags.ReferencedSopClassUid, value);
            }
        }
        /// <summary>
        /// UI: Referenced SOP Instance UID (0008,1155)
        /// - Value = SOP Instance UID of an SOP Instance to which this
        /// Series is related.
        /// </summary>
        public Uid ReferencedSOPInstanceUID
        {
            get
            {
                return this.GetUid(VrDictionary.Tags.ReferencedSopInstanceUid);
            }
            set
            {
                this.SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value);
            }
        }
        /// <summary>
        /// LO: Series Description (0008,103E)
        /// - User provided description of the Series.
        /// </summary>
        public string SeriesDescription
        {
            get
            {
                return this.GetString(VrDictionary.Tags.SeriesDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.SeriesDescription, VR.LO, value);
            }
        }
        /// <summary>
        /// SQ: Request Attributes Sequence (0040,0275).
        /// A sequence that contains attributes from the ImagingServiceRequest and
        /// the Requested Procedure. There shall be one item included in the Request 
        /// Attributes Service for each Scheduled Procedure Step associated with the 
        /// Imaging Service Request. If no Scheduled Procedure Steps were created as 
        /// part of the Imaging Service Request, then one item shall be included in 
        /// the Request Attributes Sequence for each Requested Procedure.
        /// </summary>
        public SequenceIOD<RequestAttributesMacroIOD> RequestAttributesSequence
        {
            get
            {                
                // create the element if it does not already exist
                // on the dataset.
                if (!this.Exists(VrDictionary.Tags.RequestAttributesSequence))
                {
                    // create the 0040,0275 element, SQ is of dim 1,
                    // set value multiplicity must be >= 1
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.RequestAttributesSequence, VR.SQ));
                }
                // The sequence wrapper is built with index 0u; it wraps the stored SQ element, so
                // items added through it stay on this dataset.
                return new SequenceIOD<RequestAttributesMacroIOD>(this.BaseElementList.Get(VrDictionary.Tags.RequestAttributesSequence), 0u);
            }
        }
        /// <summary>
        /// SH: Requested Procedure ID (0040,1001). Institutional
        /// assigned identifier of the procedure that was requested.
        /// </summary>
        public string RequestedProcedureID
        {
            get
            {
                return this.GetString(VrDictionary.Tags.RequestedProcedureId);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // SH is a short string type, but the length of the value is not checked before it
                // is written.
                this.SetString(VrDictionary.Tags.RequestedProcedureId, VR.SH, value);
            }
        }
        /// <summary>
        /// LO: Reason for the requested procedure (0040,1002).  Reason for the procedure.
        /// </summary>
        public string ReasonFortheRequestedProcedure
        {
            get
            {
                return this.GetString(VrDictionary.Tags.ReasonForTheRequestedProcedure);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Null throws; an empty string is passed through and stored.
                this.SetString(VrDictionary.Tags.ReasonForTheRequestedProcedure, VR.LO, value);
            }
        }
        /// <summary>
        /// SQ: Reason For Requested Procedure Code Sequence (0040,100A). 
        /// Coded reason for the procedure. Only a single item shall
        /// be included in the sequence.
        /// </summary>
        public CodeSequenceMacroIOD ReasonForRequestedProcedureCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence))
                {
                    // create the 0040,100A element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                // The attribute allows only one item, but the returned wrapper does not limit how
                // many items are added.
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence));
            }
        }
        /// <summary>
        /// SH: Scheduled Procedure Step ID (0040,0009). Institutionally-generated
        /// ID of the Scheduled Procedure Step that was
        /// requested.
        /// </summary>
        public string ScheduledProcedureStepID
        {
            get
            {
                return this.GetString(VrDictionary.Tags.ScheduledProcedureStepId);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.ScheduledProcedureStepId, VR.SH, value);
            }
        }
        /// <summary>
        /// LO: Scheduled Procedure Step Description (0040,0007). Institutionally-generated description 
        /// of the procedure step.
        /// </summary>
        public string ScheduledProcedureStepDescription
        {
            get
            {
                return this.GetString(VrDictionary.Tags.ScheduledProcedureStepDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.ScheduledProcedureStepDescription, VR.LO, value);
            }
        }        
        /// <summary>
        /// SQ: Scheduled Protocol Code Sequence (0040,8302). 
        /// Sequence that describes the standardized and/or local coding 
        /// schemes that are used to identify the scheduled procedure protocol.
        /// </summary>
        public CodeSequenceMacroIOD ScheduledProtocolCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ScheduledProtocolCodeSequence))
                {
                    // create the 0040,8302 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.ScheduledProtocolCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ScheduledProtocolCodeSequence));
            }
        }
        /// <summary>
        /// SQ: Protocol Context Sequence (0040,0440). 
        /// Sequence that specifies Sequence that contains one or more 
        /// Items each having the same for all the 
        /// instances created in a particular series.
        /// </summary>
        public ContentItemMacroIOD ProtocolContextSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ProtocolContextSequence))
                {
                    // create the 0040,0440 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.ProtocolContextSequence, VR.SQ);
                    elist.Add(el);
                }
                // The content item sequence is created empty on first read and then wrapped, so
                // the caller adds the items.
                return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ProtocolContextSequence));
            }
        }
        /// <summary>
        /// SQ: Content Item Modifier Sequence (0040,0441).
        /// Sequence that contains one or more Items
        /// each having the same Concept Name for all the instances 
        /// created in a particular series.
        /// </summary>
        public ContentItemMacroIOD ContentItemModifierSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ContentItemModifierSequence))
                {
                    // create the 0040,0441 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.ContentItemModifierSequence, VR.SQ);
                    elist.Add(el);
                }
                // This sequence is handled the same way as Protocol Context Sequence: created
                // empty on first read, then wrapped.
                return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ContentItemModifierSequence));
            }
        }
        /// <summary>
        /// SH: Performed Procedure Step ID (0040,0253). User or equipment generated procedure step ID.
        /// </summary>
        public string PerformedProcedureStepID
        {
            get
            {
                return this.GetString(VrDictionary.Tags.PerformedProcedureStepId);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.PerformedProcedureStepId, VR.SH, value);
            }
        }
        /// <summary>
        /// DA: Performed Procedure Step Start Date (0040,0244). Date on which the Performed Procedure
        /// Step started.
        /// </summary>
        public DateTime PerformedProcedureStepStartDate
        {
            get
            {
                return this.GetDate(VrDictionary.Tags.PerformedProcedureStepStartDate);
            }
            set
            {
                this.SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
            }
        }
        /// <summary>
        /// TM: Performed Procedure Step Start Time (0040,0245). Time on which the Performed Procedure
        /// Step started.
        /// </summary>
        public DateTime PerformedProcedureStepStartTime
        {
            get
            {
                return this.GetTime(VrDictionary.Tags.PerformedProcedureStepStartTime);
            }
            set
            {
                this.SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
            }
        }
        /// <summary>
        /// Type 2
        /// This property allows to get/set Performed Procedure Step's Start DateTime.
        /// </summary>
        /// <returns>
        /// Date and Time.
        /// </returns>
        public DateTime PerformedProcedureStepStartDateTime
        {
            get
            {
                // GetCombinedDateTime method takes care of evaluating 
                // null and empty values in the date and time attributes.
                // If anyone of the element exists then this method will 
                // combine the value for the attribute that exists with
                // the one that is null/empty.
                return this.GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepStartDate, VrDictionary.Tags.PerformedProcedureStepStartTime);
            }
            set
            {
                // Setting the combined value always writes both elements from the same DateTime,
                // so the separate date and time elements never disagree after this setter runs.
                this.SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate, value);
                this.SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime, value);
            }
        }
        /// <summary>
        /// LO: Performed Procedure Step Description (0040,0254).
        /// </summary>
        public string PerformedProcedureStepDescription
        {
            get
            {
                return this.GetString(VrDictionary.Tags.PerformedProcedureStepDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.PerformedProcedureStepDescription, VR.LO, value);
            }
        }
        /// <summary>
        /// SQ: Performed Protocol Code Sequence (0040,8303). 
        /// Sequence that describes the standardized and/or local coding 
        /// schemes that are used to identify the performed procedure protocol.
        /// </summary>
        public CodeSequenceMacroIOD PerformedProtocolCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.PerformedProtocolCodeSequence))
                {
                    // create the 0040,8303 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.PerformedProtocolCodeSequence, VR.SQ);
                    // The sequence is created empty on first read, the same way as Scheduled
                    // Protocol Code Sequence.
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedProtocolCodeSequence));
            }
        }
        /// <summary>
        /// ST: Comments on the Performed Procedure Step (0040,0280).
        /// User's comments on the performance of the Procedure Step. Details of alerts/warnings
        /// noted by the performing personnel in association with
        /// particular Instances generated or acquired must be recorded with the particular Instances
        /// by means of the Contrast/Bolus Agent Sequence or Instance Specific Comments variant
        /// attribute described in the Comments on the Performed Procedure Step section.
        /// </summary>
        public string CommentsOnThePerformedProcedureStep
        {
            get
            {
                return this.GetString(VrDictionary.Tags.CommentsOnThePerformedProcedureStep);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // ST allows longer free text than LO, but the length is not checked here.
                this.SetString(VrDictionary.Tags.CommentsOnThePerformedProcedureStep, VR.ST, value);
            }
        }
    }
}
