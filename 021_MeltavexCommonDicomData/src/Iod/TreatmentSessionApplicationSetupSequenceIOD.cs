/*
 * Presents one item of a treatment session application setup sequence as typed properties. Each
 * string property reads with GetString and writes with SetString, passing a fixed tag and value
 * representation, and refuses null before anything is written. Each nested sequence property first
 * checks whether its tag exists, adds an empty SQ element if it does not, and then wraps the
 * sequence element in its own wrapper class, so even reading such a property can add data. The one
 * decimal property goes through GetDecimal and SetDecimal instead. An instance is built either
 * from the sequence tag alone or from an existing element whose tag is checked.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Constructs a container for a DICOM Treatment_Session_Application_Setup_Sequence element.
    /// </summary>
    public sealed class TreatmentSessionApplicationSetupSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a container for a DICOM Treatment_Session_Application_Setup_Sequence element.
        /// </summary>
        public TreatmentSessionApplicationSetupSequenceIOD()
            : base(VrDictionary.Tags.TreatmentSessionApplicationSetupSequence)
        {
        }
        /// <summary>
        /// Constructs a container for a DICOM Treatment_Session_Application_Setup_Sequence element.
        /// </summary>
        /// <param name="e">Element to use to construct this container.</param>
        /// <exception cref="ArgumentNullException">Thrown if e is null.</exception>
        /// <exception cref="ApplicationException">Thrown if e is not a Treatment_Session_Application_Setup_Sequence element.</exception>
        public TreatmentSessionApplicationSetupSequenceIOD(Element e)
            : base(e)
        {
            // These checks run only after the base constructor has received e; null is tested
            // before the tag so that e.Tag is never read through a null reference.
            if (e == null)
                throw new ArgumentNullException("e");
            // An element carrying any other tag is refused with ApplicationException, so this
            // wrapper cannot be laid over the wrong sequence.
            if (e.Tag != VrDictionary.Tags.TreatmentSessionApplicationSetupSequence)
                throw new ApplicationException("Invalid element for Treatment_Session_Application_Setup_Sequence");
        }

        /// <summary>
        /// Application Setup Type
        /// </summary>
        public string ApplicationSetupType
        {
            // Whatever GetString returns for the tag is passed straight through; how a missing
            // element is reported is decided there, not here.
            get { return GetString(VrDictionary.Tags.ApplicationSetupType); }
            set
            {
                // Null is refused before SetString is called, so a failed set leaves the stored
                // value as it was; an empty string is not caught and is written as given.
                if (value == null)
                    throw new ArgumentNullException("value");
                // CS marks a code string, so the setup type is stored as a coded term in text
                // form.
                SetString(VrDictionary.Tags.ApplicationSetupType, VR.CS, value);
            }
        }

        /// <summary>
        /// Referenced Brachy Application Setup Number
        /// </summary>
        public string ReferencedBrachyApplicationSetupNumber
        {
            get { return GetString(VrDictionary.Tags.ReferencedBrachyApplicationSetupNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // IS is an integer string: the setup number is written as text, for example "1",
                // and is neither parsed nor range-checked here.
                SetString(VrDictionary.Tags.ReferencedBrachyApplicationSetupNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Application Setup Name
        /// </summary>
        public string ApplicationSetupName
        {
            get { return GetString(VrDictionary.Tags.ApplicationSetupName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Names and manufacturers use LO, a long string, while the template type below
                // uses the shorter SH.
                SetString(VrDictionary.Tags.ApplicationSetupName, VR.LO, value);
            }
        }

        /// <summary>
        /// Application Setup Manufacturer
        /// </summary>
        public string ApplicationSetupManufacturer
        {
            get { return GetString(VrDictionary.Tags.ApplicationSetupManufacturer); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ApplicationSetupManufacturer, VR.LO, value);
            }
        }

        /// <summary>
        /// Template Number
        /// </summary>
        public string TemplateNumber
        {
            get { return GetString(VrDictionary.Tags.TemplateNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Like the setup number, the template number is IS text such as "12"; a value that
                // is not a number is not rejected at this point.
                SetString(VrDictionary.Tags.TemplateNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Template Type
        /// </summary>
        public string TemplateType
        {
            get { return GetString(VrDictionary.Tags.TemplateType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TemplateType, VR.SH, value);
            }
        }

        /// <summary>
        /// Template Name
        /// </summary>
        public string TemplateName
        {
            get { return GetString(VrDictionary.Tags.TemplateName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TemplateName, VR.LO, value);
            }
        }

        /// <summary>
        /// Application Setup Check
        /// </summary>
        public string ApplicationSetupCheck
        {
            get { return GetString(VrDictionary.Tags.ApplicationSetupCheck); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The check result is another CS value, written as text in the same way as the
                // setup type.
                SetString(VrDictionary.Tags.ApplicationSetupCheck, VR.CS, value);
            }
        }

        /// <summary>
        /// Referenced Verification Image Sequence
        /// </summary>
        public ReferencedInstanceIOD ReferencedVerificationImageSequence
        {
            get
            {
                // Reading this property has a side effect: if the referenced verification image
                // sequence is missing, an empty SQ element with that tag is added through e.Add
                // first, so GetSequenceElement is only called once the tag exists. That empty
                // sequence stays in the data even if the caller never adds an item to it.
                if (!e.Exists(VrDictionary.Tags.ReferencedVerificationImageSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedVerificationImageSequence, VR.SQ));
                }
                // Each read builds a new ReferencedInstanceIOD around the element returned by
                // GetSequenceElement.
                return new ReferencedInstanceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedVerificationImageSequence));
            }
        }

        /// <summary>
        /// Total Reference Air Kerma
        /// </summary>
        public decimal TotalReferenceAirKerma
        {
            // The setter has no null check because decimal is a value type, and no VR is passed;
            // converting to and from the stored form is left to GetDecimal and SetDecimal.
            get { return GetDecimal(VrDictionary.Tags.TotalReferenceAirKerma); }
            set { SetDecimal(VrDictionary.Tags.TotalReferenceAirKerma, value); }
        }

        /// <summary>
        /// Referenced Measured Dose Reference Sequence
        /// </summary>
        public ReferencedMeasuredDoseReferenceSequenceIOD ReferencedMeasuredDoseReferenceSequence
        {
            get
            {
                // This uses the same create-if-missing step as the sequence property above, so the
                // first read adds an empty measured dose reference sequence.
                if (!e.Exists(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence, VR.SQ));
                }
                return new ReferencedMeasuredDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence));
            }
        }

        /// <summary>
        /// Referenced Calculated Dose Reference Sequence
        /// </summary>
        public ReferencedCalculatedDoseReferenceSequenceIOD ReferencedCalculatedDoseReferenceSequence
        {
            get
            {
                // Reading the calculated dose reference sequence adds an empty SQ element under
                // its tag when it is not there yet.
                if (!e.Exists(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence, VR.SQ));
                }
                return new ReferencedCalculatedDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence));
            }
        }

        /// <summary>
        /// Current fraction number
        /// </summary>
        public string CurrentFractionNumber
        {
            // The fraction number is IS text; for the third fraction a caller passes "3".
            get { return GetString(VrDictionary.Tags.CurrentFractionNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.CurrentFractionNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Treatment delivery type
        /// </summary>
        public string TreatmentDeliveryType
        {
            get { return GetString(VrDictionary.Tags.TreatmentDeliveryType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TreatmentDeliveryType, VR.CS, value);
            }
        }

        /// <summary>
        /// Treatment termination status
        /// </summary>
        public string TreatmentTerminationStatus
        {
            get { return GetString(VrDictionary.Tags.TreatmentTerminationStatus); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TreatmentTerminationStatus, VR.CS, value);
            }
        }

        /// <summary>
        /// Treatment termination code
        /// </summary>
        public string TreatmentTerminationCode
        {
            // The termination code is SH text, while the status and verification fields around it
            // are CS.
            get { return GetString(VrDictionary.Tags.TreatmentTerminationCode); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TreatmentTerminationCode, VR.SH, value);
            }
        }

        /// <summary>
        /// Treatment verification status
        /// </summary>
        public string TreatmentVerificationStatus
        {
            get { return GetString(VrDictionary.Tags.TreatmentVerificationStatus); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TreatmentVerificationStatus, VR.CS, value);
            }
        }

        /// <summary>
        /// Recorded brachy accessory device sequence
        /// </summary>
        public RecordedBrachyAccessoryDeviceSequenceIOD RecordedBrachyAccessoryDeviceSequence
        {
            get
            {
                // Reading this property adds an empty recorded brachy accessory device sequence if
                // none exists, before the wrapper is built.
                if (!e.Exists(VrDictionary.Tags.RecordedBrachyAccessoryDeviceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.RecordedBrachyAccessoryDeviceSequence, VR.SQ));
                }
                return new RecordedBrachyAccessoryDeviceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedBrachyAccessoryDeviceSequence));
            }
        }

        /// <summary>
        /// Recorded channel sequence
        /// </summary>
        public RecordedChannelSequenceIOD RecordedChannelSequence
        {
            get
            {
                // This is the last create-if-missing sequence property; a recorded channel
                // sequence is added empty on first read if absent, then wrapped.
                if (!e.Exists(VrDictionary.Tags.RecordedChannelSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.RecordedChannelSequence, VR.SQ));
                }
                return new RecordedChannelSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedChannelSequence));
            }
        }
    }
}
