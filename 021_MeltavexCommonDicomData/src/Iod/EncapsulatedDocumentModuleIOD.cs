using System;
using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Encapsulates an IOD that contains all the attributes
    /// corresponding to the encapsulated document module.
    /// </summary>
    public sealed class EncapsulatedDocumentModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs an EncapsulatedDocumentModuleIOD with
        /// a new, empty, ElementList.
        /// </summary>
        public EncapsulatedDocumentModuleIOD() : base()
        {
            // Intentionally left blank.
        }
        /// <summary>
        /// Constructs an EncapsulatedDocumentModuleIOD around the given ElementList.
        /// </summary>
        /// <param name="el">
        /// An ElementList containing EncapsulatedDocumentModuleIOD elements.
        /// </param>
        public EncapsulatedDocumentModuleIOD(ElementList el) : base(el)
        {
            // Intentionally left blank.
        }
        /// <summary>
        /// IS: Instance Number (0020,0013)
        /// - A number that identifies this image.
        /// </summary>
        public int InstanceNumber
        {
            get
            {
                // IS is a text value type, so GetInteger and SetInteger convert between the stored
                // text and an int.
                return this.GetInteger(VrDictionary.Tags.InstanceNumber);
            }
            set
            {
                this.SetInteger(VrDictionary.Tags.InstanceNumber, value);
            }
        }
        /// <summary>
        /// DA: Content Date (0008,0023)
        /// - The date the image pixel data creation started. If this is not known then this
        /// should be the same as acquisition date.
        /// </summary>
        public DateTime ContentDate
        {
            get
            {
                return this.GetDate(VrDictionary.Tags.ContentDate);
            }
            set
            {
                // Only the date part of the value is meant for this element; the time lives in
                // Content Time, a separate element.
                this.SetDate(VrDictionary.Tags.ContentDate, value);
            }
        }
        /// <summary>
        /// TM: Content Time (0008,0033)
        /// Time of image pixel data creation.
        /// </summary>
        public DateTime ContentTime
        {
            get
            {
                return this.GetTime(VrDictionary.Tags.ContentTime);
            }
            set
            {
                // Only the time of day is meant for this element; the date lives in Content Date,
                // a separate element.
                this.SetTime(VrDictionary.Tags.ContentTime, value);
            }
        }
        /// <summary>
        /// This property allows to get/set the combined Content Date and Content Time.
        /// </summary>
        /// <returns>
        /// Content date and time.
        /// </returns>
        public DateTime ContentDateTime
        {
            get
            {
                // GetCombinedDateTime method takes care of evaluating 
                // null and empty values in the date and time attributes.
                // If anyone of the element exists then this method will 
                // combine the value for the attribute that exists with
                // the one that is null/empty.
                return this.GetCombinedDateTime(VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime);
            }
            set
            {
                // One DateTime is split across the two elements: for 2 March 09:15:30, Content
                // Date receives the date part and Content Time the time part.
                this.SetDate(VrDictionary.Tags.ContentDate, value);
                this.SetTime(VrDictionary.Tags.ContentTime, value);
            }
        }
        /// <summary>
        /// DT: Acquisition Datetime (0008,002A)
        /// - UTC date and time that the acquisition of data that resulted in this image started.
        /// </summary>
        public DateTime AcquisitionDatetime
        {
            get
            {
                return this.GetDateTime(VrDictionary.Tags.AcquisitionDateTime);
            }
            set
            {
                // This is a single DT element, unlike ContentDateTime, which is split across a DA
                // and a TM element.
                this.SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value);
            }
        }
        /// <summary>
        /// CS: Burned In Annotation (0028,0301). Indicates whether or not image contains sufficient
        /// burned in annotation to identify the patient and date the image was acquired.
        /// </summary>
        public bool BurnedInAnnotation
        {
            get
            {
                // look for 'YES' in the string value
                string val = this.GetString(VrDictionary.Tags.BurnedInAnnotation).Trim().ToUpper();
                if (val == "YES")
                {
                    return true;
                }
                return false;
            }
            set
            {
                string val = value ? "YES" : "NO";
                Element el = new Element(VrDictionary.Tags.BurnedInAnnotation, VR.CS, val);
                // As in the DX image module, a new element is built and passed to Add instead of
                // going through SetString.
                this.elist.Add(el);
            }
        }
        /// <summary>
        /// SQ: Source Instance Sequence (0008,2112)
        /// - A Sequence that identifies SOP Instances of DICOM Encapsulated Document instances that were
        /// used in the creation of this SOP Instance.
        /// </summary>
        public ReferencedInstanceIOD SourceInstanceSequence
        {
            get
            {
                return this.GetReferencedInstanceIOD(VrDictionary.Tags.SourceInstanceSequence);
            }
        }
        /// <summary>
        /// UID: Referenced SOP Class UID (0008,1150)
        /// Unique identifier of the Encapsulated Document SOP Class
        /// that was used to create the acquired instances.
        /// 
        /// Attribute Description (set SOP class of the SOP Instance referenced by “Referenced
        /// SOP Instance UID” (0008,1155).)
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                return this.GetASN(VrDictionary.Tags.ReferencedSopClassUid);
            }
            set
            {
                // The class UID is read as an AbstractSyntax and written through SetUid, just as
                // in the series module.
                this.SetUid(VrDictionary.Tags.ReferencedSopClassUid, value);
            }
        }
        /// <summary>
        /// UI: Referenced SOP Instance UID (0008,1155)
        /// - Unique identifier of an SOP Instance from which this SOP Instance was
        /// created.
        /// 
        /// Attribute Description (set SOP Instance UID of an SOP Instance to which this
        /// Series is related)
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
        /// ST: Document Title (0008,0102).  Defined title of the document.
        /// </summary>
        public string DocumentTitle
        {
            get
            {
                return this.GetString(VrDictionary.Tags.DocumentTitle);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.DocumentTitle, VR.ST, value);
            }
        }
        /// <summary>
        /// SQ: Concept Name Code Sequence (0040,A043) is a Sequence that contains
        /// the coded concept name for the document (title).
        /// </summary>
        public CodeSequenceMacroIOD ConceptNameCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ConceptNameCodeSequence))
                {
                    // create the 0040,A043 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.ConceptNameCodeSequence, VR.SQ);
                    // The concept name sequence is created empty on first read, so this getter
                    // always returns a wrapper and never null.
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ConceptNameCodeSequence));
            }
        }
        /// <summary>
        /// CS: Verification Flag (0040,A493)
        /// - Indicates whether the document has been verified.
        /// </summary>
        public string VerificationFlag
        {
            get
            {
                return this.GetString(VrDictionary.Tags.VerificationFlag);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Any non-null string is stored; the value is not checked against a fixed set.
                this.SetString(VrDictionary.Tags.VerificationFlag, VR.CS, value);
            }
        }
        /// <summary>
        /// OB: Encapsulated Document  (0042,0011)
        /// - A stream containing the report subject of this instance.
        /// </summary>
        public Stream EncapsulatedDocument
        {
            get
            {
                // get the stream in which the underlying bits might be stored
                if (this.elist.Exists(VrDictionary.Tags.EncapsulatedDocument))
                {
                    Element el = elist.Get(VrDictionary.Tags.EncapsulatedDocument);
                    if (el.VM > 0)
                    {
                        // A value that is not a Stream comes back as null, just as a missing or
                        // empty element does.
                        return el.GetValue(0) as Stream;
                    }
                }
                return null;
            }
            set
            {
                // The element is first ensured to exist, then the single value is either added or
                // replaced, so the element always ends up holding exactly one value.
                if (!this.elist.Exists(VrDictionary.Tags.EncapsulatedDocument))
                {
                    Element el = new Element(VrDictionary.Tags.EncapsulatedDocument, VR.OB);
                    // The OB element is created empty, so the first write goes through the e.VM ==
                    // 0 branch below.
                    elist.Add(el);
                }
                Element e = this.elist.Get(VrDictionary.Tags.EncapsulatedDocument);
                if (e.VM == 0)
                {
                    // The stream reference is kept as given; it must stay valid until the dataset
                    // is written, and a null value is stored as a null entry.
                    e.Add(value);
                }
                else
                {
                    e.SetValue(0, value);
                }
            }
        }

        /// <summary>
        /// LO: MIME Type of Encapsulated Document  (0042,0012)
        /// - MIME Type of the Encapsulated Document subject of this instance.
        /// </summary>
        public string MIMETypeOfEncapsulatedDocument
        {
            get
            {
                return this.GetString(VrDictionary.Tags.MIMETypeOfEncapsulatedDocument);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The value is written as given; the MIME type string is not checked.
                this.SetString(VrDictionary.Tags.MIMETypeOfEncapsulatedDocument, VR.LO, value);
            }
        }
    }
}
