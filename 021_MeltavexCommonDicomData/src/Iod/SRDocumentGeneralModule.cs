/*
 * Exposes the identifying and status attributes of an SR document as typed properties over the
 * element list held by the IODLegacy base. Each scalar property is bound to one tag. It reads and
 * writes through base helpers such as GetString/SetString, GetInteger, GetDate, GetTime and
 * GetUid, and string writes carry an explicit VR. Every sequence property follows one pattern: on
 * read, it adds an empty SQ element if the tag is absent, then returns a new wrapper around the
 * element from elist.Get. Simply reading such a property therefore makes the attribute appear in
 * the data. Every string setter refuses null with ArgumentNullException before writing.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;
    using System.Text;
    using Meltavex.Common.ComponentModel;

    #region DICOM SR Document General Module
    /// <summary>
    ///	Records the Attributes which are associated with the identifying and status information
    ///	for a General Document SOP Instance.
    /// </summary>
    public sealed class SRDocumentGeneralModule : IODLegacy
    {
        public SRDocumentGeneralModule()
        {
        }

        /// <summary>
        /// Hands the given element list to the base; the properties below then work on the list the
        /// base holds.
        /// </summary>
        public SRDocumentGeneralModule(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Read and written through the base integer helpers, with no range check here.
        /// </summary>
        public int InstanceNumber
        {
            get { return GetInteger(VrDictionary.Tags.InstanceNumber); }
            set { SetInteger(VrDictionary.Tags.InstanceNumber, value); }
        }
        /// <summary>
        /// Written with VR CS. A null value throws rather than removing or blanking the attribute.
        /// </summary>
        public string CompletionFlag
        {
            get { return this.GetString(VrDictionary.Tags.CompletionFlag); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.CompletionFlag, VR.CS, value);
            }
        }
        /// <summary>
        /// Written with VR LO, under the same null rule as CompletionFlag.
        /// </summary>
        public string CompletionFlagDescription
        {
            get { return this.GetString(VrDictionary.Tags.CompletionFlagDescription); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.CompletionFlagDescription, VR.LO, value);
            }
        }
        /// <summary>
        /// Written with VR CS, under the same null rule as the other string setters.
        /// </summary>
        public string VerificationFlag
        {
            get { return this.GetString(VrDictionary.Tags.VerificationFlag); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.VerificationFlag, VR.CS, value);
            }
        }
        /// <summary>
        /// Touches only the date tag. ContentDateTime below reads and writes this same tag together
        /// with ContentTime, so changes through either are visible to the other.
        /// </summary>
        public DateTime ContentDate
        {
            get { return this.GetDate(VrDictionary.Tags.ContentDate); }
            set { this.SetDate(VrDictionary.Tags.ContentDate, value); }
        }
        /// <summary>
        /// Touches only the time tag, which ContentDateTime shares.
        /// </summary>
        public DateTime ContentTime
        {
            get { return this.GetTime(VrDictionary.Tags.ContentTime); }
            set { this.SetTime(VrDictionary.Tags.ContentTime, value); }
        }
        /// <summary>
        /// The getter joins the separate ContentDate and ContentTime tags into one value through
        /// GetCombinedDateTime. The setter passes the same DateTime to both SetDate and SetTime, so
        /// one assignment updates both tags.
        /// </summary>
        public DateTime ContentDateTime
        {
            get { return this.GetCombinedDateTime(VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime); }
            set
            {
                this.SetDate(VrDictionary.Tags.ContentDate, value);
                this.SetTime(VrDictionary.Tags.ContentTime, value);
            }
        }

        #region Optional
        /// <summary>
        /// If the tag is missing, an empty SQ element is created and added first. Either way the
        /// returned wrapper is built around whatever elist.Get yields for the tag. Each read makes
        /// a new wrapper, and a second read never adds a second element because Exists then
        /// succeeds.
        /// </summary>
        public VerifyingObserverSequenceIod VerifyingObserverSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.VerifyingObserverSequence))
                {
                    Element e = new Element(VrDictionary.Tags.VerifyingObserverSequence, VR.SQ);
                    elist.Add(e);
                }
                return new VerifyingObserverSequenceIod(elist.Get(VrDictionary.Tags.VerifyingObserverSequence));
            }
        }
        /// <summary>
        /// Same create-if-absent pattern, wrapped as ReferencedInstanceIOD. The evidence, author
        /// observer, participant, custodial organization and identical documents sequences below
        /// use this same wrapper type.
        /// </summary>
        public ReferencedInstanceIOD PredecessorDocumentsSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PredecessorDocumentsSequence))
                {
                    Element e = new Element(VrDictionary.Tags.PredecessorDocumentsSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.PredecessorDocumentsSequence));
            }
        }

        /// <summary>
        /// Same create-if-absent pattern with a request-specific wrapper type.
        /// </summary>
        public ReferencedRequestSequenceIOD ReferencedRequestSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedRequestSequence))
                {
                    Element e = new Element(VrDictionary.Tags.ReferencedRequestSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedRequestSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedRequestSequence));
            }
        }

        /// <summary>
        /// Wrapped as a code sequence macro; InstitutionCodeSequence below uses the same wrapper
        /// type.
        /// </summary>
        public CodeSequenceMacroIOD PerformedProcedureCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PerformedProcedureCodeSequence))
                {
                    Element e = new Element(VrDictionary.Tags.PerformedProcedureCodeSequence, VR.SQ);
                    elist.Add(e);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedProcedureCodeSequence));
            }
        }

        public ReferencedInstanceIOD CurrentRequestedProcedureEvidenceSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.CurrentRequestedProcedureEvidenceSequence))
                {
                    Element e = new Element(VrDictionary.Tags.CurrentRequestedProcedureEvidenceSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.CurrentRequestedProcedureEvidenceSequence));
            }
        }

        public ReferencedInstanceIOD PertinentOtherEvidenceSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PertinentOtherEvidenceSequence))
                {
                    Element e = new Element(VrDictionary.Tags.PertinentOtherEvidenceSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.PertinentOtherEvidenceSequence));
            }
        }
        public ReferencedInstanceIOD AuthorObserverSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AuthorObserverSequence))
                {
                    Element e = new Element(VrDictionary.Tags.AuthorObserverSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.AuthorObserverSequence));
            }
        }

        public ReferencedInstanceIOD ParticipantSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ParticipantSequence))
                {
                    Element e = new Element(VrDictionary.Tags.ParticipantSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ParticipantSequence));
            }
        }

        /// <summary>
        /// Written to this module's own element list as CS, not into an item of
        /// ParticipantSequence.
        /// </summary>
        public string ParticipationType
        {
            get { return this.GetString(VrDictionary.Tags.ParticipationType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.ParticipationType, VR.CS, value);
            }
        }
        /// <summary>
        /// Unlike ContentDateTime, this value lives in a single tag and is read and written whole
        /// through GetDateTime and SetDateTime.
        /// </summary>
        public DateTime ParticipationDatetime
        {
            get { return GetDateTime(VrDictionary.Tags.ParticipationDatetime); }
            set { SetDateTime(VrDictionary.Tags.ParticipationDatetime, value); }
        }

        public ReferencedInstanceIOD CustodialOrganizationSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.CustodialOrganizationSequence))
                {
                    Element e = new Element(VrDictionary.Tags.CustodialOrganizationSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.CustodialOrganizationSequence));
            }
        }

        /// <summary>
        /// Written with VR LO into the module's own list, beside InstitutionCodeSequence rather
        /// than inside it.
        /// </summary>
        public string InstitutionName
        {
            get { return this.GetString(VrDictionary.Tags.InstitutionName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.InstitutionName, VR.LO, value);
            }
        }
        public CodeSequenceMacroIOD InstitutionCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.InstitutionCodeSequence))
                {
                    Element e = new Element(VrDictionary.Tags.InstitutionCodeSequence, VR.SQ);
                    elist.Add(e);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.InstitutionCodeSequence));
            }
        }

        public ReferencedInstanceIOD IdenticalDocumentsSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.IdenticalDocumentsSequence))
                {
                    Element e = new Element(VrDictionary.Tags.IdenticalDocumentsSequence, VR.SQ);
                    elist.Add(e);
                }
                return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.IdenticalDocumentsSequence));
            }
        }

        /// <summary>
        /// Read as an AbstractSyntax through GetASN but written through the same SetUid call used
        /// for plain UID values.
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid); }
            set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value); }
        }
        /// <summary>
        /// A plain Uid held at module level, paired with ReferencedSOPClassUID above.
        /// </summary>
        public Uid ReferencedSOPInstanceUID
        {
            get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid); }
            set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value); }
        }
        #endregion
    }
    #endregion
}
