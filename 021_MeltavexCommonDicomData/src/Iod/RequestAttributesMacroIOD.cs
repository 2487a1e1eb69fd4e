namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Request Attributes Macro
    /// </summary>
    public sealed class RequestAttributesMacroIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a new Request Attributes Macro IOD
        /// </summary>
        public RequestAttributesMacroIOD()
        {
        }

        /// <summary>
        /// Constructs a new Request Attributes Macro using an existing element list.
        /// </summary>
        /// <param name="e">the element list</param>
        public RequestAttributesMacroIOD(ElementList e)
            : base(e)
        {
            // Runs after the base constructor has received the list; null still ends in an
            // exception.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
        }

        /// <summary>
        /// Gets or sets a requested procedure ID
        /// </summary>
        public string RequestedProcedureID
        {
            get
            {
                return GetString(VrDictionary.Tags.RequestedProcedureId);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // SH for the ID, as in ReferencedRequestSequenceIOD.
                SetString(VrDictionary.Tags.RequestedProcedureId, VR.SH, value);
            }
        }

        /// <summary>
        /// Gets or sets a reason for the requested procedure.
        /// </summary>
        public string ReasonForTheRequestedProcedure
        {
            get
            {
                return GetString(VrDictionary.Tags.ReasonForTheRequestedProcedure);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // LO keeps the reason as free text; the coded form is in the sequence below.
                SetString(VrDictionary.Tags.ReasonForTheRequestedProcedure, VR.LO, value);
            }
        }
        
        /// <summary>
        /// Gets or sets a Reason for the requested procedure.
        /// </summary>
        public SequenceIOD<CodeMacroIod> ReasonForRequestedProcedureCodeSequence
        {
            get
            {
                // Reading inserts an empty SQ element when none exists, so even a read changes the
                // list.
                if (!Exists(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence))
                {
                    BaseElementList.Add(new Element(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence, VR.SQ));
                }

                // If the stored element has a different VR, a new detached SQ element is wrapped
                // instead, so edits through it are never stored in the list.
                return BaseElementList.Get(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence).VR != VR.SQ
                            ? new SequenceIOD<CodeMacroIod>(new Element(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence, VR.SQ))
                            : new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.ReasonForRequestedProcedureCodeSequence));
            }
        }

        /// <summary>
        /// Gets or sets a scheduled procedure step ID.
        /// </summary>
        public string ScheduledProcedureStepID
        {
            get
            {
                return GetString(VrDictionary.Tags.ScheduledProcedureStepId);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.ScheduledProcedureStepId, VR.SH, value);
            }
        }

        /// <summary>
        /// Gets or sets a scheduled procedure step description.
        /// </summary>
        public string ScheduledProcedureStepDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.ScheduledProcedureStepDescription);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.ScheduledProcedureStepDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// Gets or sets a scheduled protocol code
        /// </summary>
        public SequenceIOD<CodeMacroIod> ScheduledProtocolCodeSequence
        {
            get
            {
                // Created on demand; unlike the reason sequence, the stored VR is not checked
                // here.
                if (!Exists(VrDictionary.Tags.ScheduledProtocolCodeSequence))
                {
                    BaseElementList.Add(new Element(VrDictionary.Tags.ScheduledProtocolCodeSequence, VR.SQ));
                }

                return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.ScheduledProtocolCodeSequence));
            }
        }
    }
}
