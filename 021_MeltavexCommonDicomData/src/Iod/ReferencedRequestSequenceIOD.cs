namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Referenced Request Sequence
    /// </summary>
    public sealed class ReferencedRequestSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Referenced Request Sequence IOD
        /// </summary>
        public ReferencedRequestSequenceIOD()
            : base(VrDictionary.Tags.ReferencedRequestSequence)
        {
        }

        /// <summary>
        /// Constructs a new Referenced Request Sequence IOD using an existing element
        /// </summary>
        /// <param name="e">An element</param>
        public ReferencedRequestSequenceIOD(Element e)
            : base(e)
        {
        }

        /// <summary>
        /// Gets a Study Instance UID.
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set is called with null</exception>
        public Uid StudyInstanceUID
        {
            get
            {
                // Wraps whatever string is stored, so a missing value produces a Uid built from
                // that string.
                return (new Uid(GetString(VrDictionary.Tags.StudyInstanceUid)));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Written as UI text through ToString, not through SetUid as the other UID setters
                // do.
                SetString(VrDictionary.Tags.StudyInstanceUid, VR.UI, value.ToString());
            }
        }

        /// <summary>
        /// Gets a Referenced Instance Sequence.
        /// </summary>
        public ReferencedInstanceIOD ReferencedInstanceSequence
        {
            get
            {
                // The getter adds an empty SQ element when missing, so a read changes the element.
                if (!e.Exists(VrDictionary.Tags.ReferencedInstanceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedInstanceSequence, VR.SQ));
                }

                // The wrapper works on the element held in e, so changes to it show up in this
                // sequence.
                return (new ReferencedInstanceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedInstanceSequence)));
            }
        }

        /// <summary>
        /// Gets or sets an accession number.
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set is called with null</exception>
        public string AccessionNumber
        {
            get
            {
                return (GetString(VrDictionary.Tags.AccessionNumber));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.AccessionNumber, VR.SH, value);
            }
        }

        /// <summary>
        /// Gets or sets a requested procedure code
        /// </summary>
        public CodeSequenceMacroIOD RequestedProcedureCodeSequence
        {
            get
            {
                // Reading creates the code sequence if it is absent, leaving an empty sequence
                // behind.
                if (!e.Exists(VrDictionary.Tags.RequestedProcedureCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.RequestedProcedureCodeSequence, VR.SQ));
                }

                // Returns a fresh wrapper each call; all of them share the same underlying
                // element.
                return (new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.RequestedProcedureCodeSequence)));
            }
        }

        /// <summary>
        /// Gets or sets a placer order number for imaging service
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set is called with a null</exception>
        public string PlacerOrderNumberImagingServiceRequest
        {
            get
            {
                return (GetString(VrDictionary.Tags.PlacerOrderNumberImagingServiceRequest));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // LO allows longer text than the SH used for the accession number.
                SetString(VrDictionary.Tags.PlacerOrderNumberImagingServiceRequest, VR.LO, value);
            }
        }

        /// <summary>
        /// Gets or sets a filler order number for imaging service
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set is called with a null</exception>
        public string FillerOrderNumberImagingServiceRequest
        {
            get
            {
                return (GetString(VrDictionary.Tags.FillerOrderNumberImagingServiceRequest));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.FillerOrderNumberImagingServiceRequest, VR.LO, value);
            }
        }

        /// <summary>
        /// Gets or sets a Requested Procedure ID.
        /// </summary>
        /// <exception cref="ArgumentNullException">if Set is called with a null</exception>
        public string RequestedProcedureID
        {
            get
            {
                return (GetString(VrDictionary.Tags.RequestedProcedureId));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // SH, like the accession number, so the ID must fit the short-string length.
                SetString(VrDictionary.Tags.RequestedProcedureId, VR.SH, value);
            }
        }

        /// <summary>
        /// Gets or sets a requested procedure description
        /// </summary>
        /// <exception cref="ArgumentNullException">If Set is called with a null</exception>
        public string RequestedProcedureDescription
        {
            get
            {
                return (GetString(VrDictionary.Tags.RequestedProcedureDescription));
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.RequestedProcedureDescription, VR.LO, value);
            }
        }
    }
}
