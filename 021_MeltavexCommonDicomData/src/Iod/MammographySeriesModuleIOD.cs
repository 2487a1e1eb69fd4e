/*
 * Maps mammography series attributes onto the element list held by IODLegacy. Strings go through
 * GetString and SetString with the VR given for each tag, and UIDs go through GetUid and SetUid.
 * Each sequence property adds an empty SQ element if its tag is absent and then wraps elist.Get
 * for that tag. So the first read of a sequence changes the list, and later reads find the element
 * already there. Request, study and procedure-step details sit in this module alongside Modality.
 */
using System;
using System.Text;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// based on DICOM Supplement 131: Mammography Computer-Assisted Detection Structured Reporting Storage SOP Classes
    ///    ( http://medical.nema.org/Dicom/Supps/DrftSupp/sup131_ft.pdf )
    /// </summary>
    /// The Mammography Series Module specifies Mammography acquisition attributes to describe the origin of a Series of instances.
    public sealed class MammographySeriesModuleIOD : IODLegacy
    {

        public MammographySeriesModuleIOD()
            : base()
        {
        }

        public MammographySeriesModuleIOD(ElementList elist)
            : base(elist)
        {
        }

        public string Modality
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.Modality));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Null is refused before the write; any other value, even an empty string, goes
                // straight to SetString as CS.
                this.SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }

        public ReferencedInstanceIOD RequestAttributesSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.RequestAttributesSequence))
                {
                    // The empty SQ element is added only when the tag is missing, so an existing
                    // request attributes sequence is wrapped as it stands.
                    elist.Add(new Element(VrDictionary.Tags.RequestAttributesSequence, VR.SQ));
                }
                // Wrapped as ReferencedInstanceIOD, the same type used for ReferencedStudySequence
                // below.
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.RequestAttributesSequence));
            }
        }


        public string RequestedProcedureID
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.RequestedProcedureId));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as SH; the setter throws on null.
                this.SetString(VrDictionary.Tags.RequestedProcedureId, VR.SH, value);
            }
        }


        public string AccessionNumber
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.AccessionNumber));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as SH like RequestedProcedureID, and null is refused the same way.
                this.SetString(VrDictionary.Tags.AccessionNumber, VR.SH, value);
            }
        }


        public Uid StudyInstanceUID
        {
            get { return (this.GetUid(VrDictionary.Tags.StudyInstanceUid)); }
            set { this.SetUid(VrDictionary.Tags.StudyInstanceUid, value); }
        }


        public ReferencedInstanceIOD ReferencedStudySequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedStudySequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReferencedStudySequence, VR.SQ));
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedStudySequence));
            }
        }

        public AbstractSyntax ReferencedSOPClassUID
        {
            // The getter returns an AbstractSyntax through GetASN, while the setter passes the
            // value to SetUid.
            get { return (this.GetASN(VrDictionary.Tags.ReferencedSopClassUid)); }
            set { this.SetUid(VrDictionary.Tags.ReferencedSopClassUid, value); }
        }

        public Uid ReferencedSOPInstanceUID
        {
            get { return (this.GetUid(VrDictionary.Tags.ReferencedSopInstanceUid)); }
            set { this.SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value); }
        }


        public string RequestedProcedureDescription
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.RequestedProcedureDescription));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as LO; the setter throws on null.
                this.SetString(VrDictionary.Tags.RequestedProcedureDescription, VR.LO, value);
            }
        }


        public CodeSequenceMacroIOD RequestedProcedureCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.RequestedProcedureCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.RequestedProcedureCodeSequence, VR.SQ));
                }
                // The requested procedure, reason and scheduled protocol code sequences each use
                // CodeSequenceMacroIOD over their own tag.
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.RequestedProcedureCodeSequence));
            }
        }


        public string ScheduledProcedureStepDescription
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.ScheduledProcedureStepDescription));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as LO; null throws before the write.
                this.SetString(VrDictionary.Tags.ScheduledProcedureStepDescription, VR.LO, value);
            }
        }


        public CodeSequenceMacroIOD ReasonForRequestedProcedureCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence));
            }
        }


        public string ScheduledProcedureStepID
        {
            get
            {
                return (this.GetString(VrDictionary.Tags.ScheduledProcedureStepId));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as SH; null throws before the write.
                this.SetString(VrDictionary.Tags.ScheduledProcedureStepId, VR.SH, value);
            }
        }


        public CodeSequenceMacroIOD ScheduledProtocolCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ScheduledProtocolCodeSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ScheduledProtocolCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ScheduledProtocolCodeSequence));
            }
        }


        public ContentItemMacroIOD ProtocolContextSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ProtocolContextSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ProtocolContextSequence, VR.SQ));
                }
                // ProtocolContextSequence and ContentItemModifierSequence are both wrapped as
                // ContentItemMacroIOD after the same lazy creation.
                return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ProtocolContextSequence));
            }
        }


        public ContentItemMacroIOD ContentItemModifierSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ContentItemModifierSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ContentItemModifierSequence, VR.SQ));
                }
                return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ContentItemModifierSequence));
            }
        }

    }
}
