/*
 * Presents one item of a treatment session beam sequence as typed properties. String properties
 * read with GetString and write with SetString under a fixed tag and value representation,
 * refusing null first; counts, numbers and metersets are kept as IS or DS text, not parsed.
 * Sequence properties check for their tag, add an empty SQ element when it is missing, and wrap
 * the result, so reading them can change the data. Counts such as the number of wedges sit beside
 * the sequences they describe, but nothing here keeps the two in step. An instance starts from the
 * sequence tag or from an existing element whose tag is checked.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Constructs a container for a DICOM Treatment_Session_Beam_Sequence element.
    /// </summary>
    public sealed class TreatmentSessionBeamSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a container for a DICOM Treatment_Session_Beam_Sequence element.
        /// </summary>
        public TreatmentSessionBeamSequenceIOD()
            : base(VrDictionary.Tags.TreatmentSessionBeamSequence)
        {
        }
        /// <summary>
        /// Constructs a container for a DICOM Treatment_Session_Beam_Sequence element.
        /// </summary>
        /// <param name="e">Element to use to construct this container.</param>
        /// <exception cref="ArgumentNullException">Thrown if e is null.</exception>
        /// <exception cref="ApplicationException">Thrown if e is not a Treatment_Session_Beam_Sequence element.</exception>
        public TreatmentSessionBeamSequenceIOD(Element e)
            : base(e)
        {
            // The base constructor has already taken e; null is tested before the tag so that
            // e.Tag is never read through a null reference.
            if (e == null)
                throw new ArgumentNullException("e");
            // Only an element with the beam sequence tag is accepted; any other tag raises
            // ApplicationException.
            if (e.Tag != VrDictionary.Tags.TreatmentSessionBeamSequence)
                throw new ApplicationException("Invalid element for Treatment_Session_Beam_Sequence");
        }
        /// <summary>
        /// referenced Beam Number
        /// </summary>
        public string ReferencedBeamNumber
        {
            // Returns the value GetString gives for the referenced beam number; how a missing
            // element is reported is decided there.
            get { return GetString(VrDictionary.Tags.ReferencedBeamNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The beam number is IS text, for example "2", and is not checked against any beam
                // that exists elsewhere.
                SetString(VrDictionary.Tags.ReferencedBeamNumber, VR.IS, value);
            }
        }
        /// <summary>
        /// Beam Name
        /// </summary>
        public string BeamName
        {
            get { return GetString(VrDictionary.Tags.BeamName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.BeamName, VR.LO, value);
            }
        }
        /// <summary>
        /// Beam Description
        /// </summary>
        public string BeamDescription
        {
            get { return GetString(VrDictionary.Tags.BeamDescription); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // ST is short text, so a description may hold free sentences, unlike the LO beam
                // name above.
                SetString(VrDictionary.Tags.BeamDescription, VR.ST, value);
            }
        }
        /// <summary>
        /// Beam Type
        /// </summary>
        public string BeamType
        {
            get { return GetString(VrDictionary.Tags.BeamType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The beam type is a CS coded term, written as text in the same way as the
                // radiation type and technique type below.
                SetString(VrDictionary.Tags.BeamType, VR.CS, value);
            }
        }

        /// <summary>
        /// Radiation Type
        /// </summary>
        public string RadiationType
        {
            get { return GetString(VrDictionary.Tags.RadiationType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.RadiationType, VR.CS, value);
            }
        }

        /// <summary>
        /// High Dose Technique Type
        /// </summary>
        public string HighDoseTechniqueType
        {
            get { return GetString(VrDictionary.Tags.HighDoseTechniqueType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.HighDoseTechniqueType, VR.CS, value);
            }
        }
        /// <summary>
        /// Referenced Verification Image Sequence
        /// </summary>
        public ReferencedVerificationImageSequenceIOD ReferencedVerificationImageSequence
        {
            get
            {
                // Reading this property has a side effect: when the referenced verification image
                // sequence is missing, an empty SQ element is added through e.Add before
                // GetSequenceElement is called, so that lookup always finds the tag.
                if (!e.Exists(VrDictionary.Tags.ReferencedVerificationImageSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedVerificationImageSequence, VR.SQ));
                }
                // Each read builds a new ReferencedVerificationImageSequenceIOD around the element
                // that GetSequenceElement returns.
                return new ReferencedVerificationImageSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedVerificationImageSequence));
            }
        }

        /// <summary>
        /// Referenced Measured Dose Reference Sequence
        /// </summary>
        public ReferencedMeasuredDoseReferenceSequenceIOD ReferencedMeasuredDoseReferenceSequence
        {
            get
            {
                // This follows the same create-if-missing step, so reading it adds an empty
                // measured dose reference sequence when none exists.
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
                // The calculated dose reference sequence is added empty on first read when it is
                // absent.
                if (!e.Exists(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence, VR.SQ));
                }
                return new ReferencedCalculatedDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence));
            }
        }

        /// <summary>
        /// Source-Axis distance
        /// </summary>
        public DecimalList SourceAxisDistance
        {
            get
            {
                // Unlike the sequence properties, a missing source-axis distance is created as a
                // DS element, not SQ, before it is fetched.
                if (!e.Exists(VrDictionary.Tags.SourceAxisDistance))
                {
                    e.Add(new Element(VrDictionary.Tags.SourceAxisDistance, VR.DS));
                }
                // The element is fetched through GetSequenceElement and wrapped in DecimalList,
                // whose code decides how the DS text is turned into numbers.
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.SourceAxisDistance));
            }
        }

        /// <summary>
        /// Beam Limiting Device Leaf Pairs sequence
        /// </summary>
        public BeamLimitingDeviceLeafPairsSequenceIOD BeamLimitingDeviceLeafPairsSequence
        {
            get
            {
                // Reading this adds an empty leaf pairs sequence when it is missing, then wraps
                // it.
                if (!e.Exists(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence, VR.SQ));
                }
                return new BeamLimitingDeviceLeafPairsSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence));
            }
        }

        /// <summary>
        /// Referenced patient setup number
        /// </summary>
        public string ReferencedPatientSetupNumber
        {
            get { return GetString(VrDictionary.Tags.ReferencedPatientSetupNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The patient setup number is IS text such as "1"; nothing here checks that a
                // matching setup exists.
                SetString(VrDictionary.Tags.ReferencedPatientSetupNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// Number of wedges
        /// </summary>
        public string NumberOfWedges
        {
            get { return GetString(VrDictionary.Tags.NumberOfWedges); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The wedge count is IS text, for example "2"; it is stored on its own, so a
                // caller who adds or removes wedge items must also update this count.
                SetString(VrDictionary.Tags.NumberOfWedges, VR.IS, value);
            }
        }

        /// <summary>
        /// Recorded wedge sequence
        /// </summary>
        public RecordedWedgeSequenceIOD RecordedWedgeSequence
        {
            get
            {
                // Reading the recorded wedge sequence adds it empty when missing; the count above
                // is not changed by this.
                if (!e.Exists(VrDictionary.Tags.RecordedWedgeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.RecordedWedgeSequence, VR.SQ));
                }
                return new RecordedWedgeSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedWedgeSequence));
            }
        }

        /// <summary>
        /// Number of compensators
        /// </summary>
        public string NumberOfCompensators
        {
            get { return GetString(VrDictionary.Tags.NumberOfCompensators); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The compensator count is stored as IS text and, like the wedge count, is not
                // tied to the number of items in the compensator sequence.
                SetString(VrDictionary.Tags.NumberOfCompensators, VR.IS, value);
            }
        }

        /// <summary>
        /// Recorded compensator sequence
        /// </summary>
        public RecordedCompensatorSequenceIOD RecordedCompensatorSequence
        {
            get
            {
                // A missing recorded compensator sequence is added empty on first read.
                if (!e.Exists(VrDictionary.Tags.RecordedCompensatorSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.RecordedCompensatorSequence, VR.SQ));
                }
                return new RecordedCompensatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedCompensatorSequence));
            }
        }

        /// <summary>
        /// Number of boli
        /// </summary>
        public string NumberOfBoli
        {
            get { return GetString(VrDictionary.Tags.NumberOfBoli); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The bolus count is written with VR.CS and is kept apart from the items in the
                // referenced bolus sequence below.
                SetString(VrDictionary.Tags.NumberOfBoli, VR.CS, value);
            }
        }

        /// <summary>
        /// Referenced bolus sequence
        /// </summary>
        public ReferencedBolusSequenceIOD ReferencedBolusSequence
        {
            get
            {
                // Reading this adds an empty referenced bolus sequence when it is absent.
                if (!e.Exists(VrDictionary.Tags.ReferencedBolusSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedBolusSequence, VR.SQ));
                }
                return new ReferencedBolusSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedBolusSequence));
            }
        }

        /// <summary>
        /// Number of blocks
        /// </summary>
        public string NumberOfBlocks
        {
            get { return GetString(VrDictionary.Tags.NumberOfBlocks); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The block count is IS text and must be kept in line with the recorded block
                // sequence by the caller.
                SetString(VrDictionary.Tags.NumberOfBlocks, VR.IS, value);
            }
        }

        /// <summary>
        /// Recorded block sequence
        /// </summary>
        public RecordedBlockSequenceIOD RecordedBlockSequence
        {
            get
            {
                // A missing recorded block sequence is added empty before it is wrapped.
                if (!e.Exists(VrDictionary.Tags.RecordedBlockSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.RecordedBlockSequence, VR.SQ));
                }
                return new RecordedBlockSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedBlockSequence));
            }
        }

        /// <summary>
        /// Applicator sequence
        /// </summary>
        public ApplicatorSequenceIOD ApplicatorSequence
        {
            get
            {
                // Reading the applicator sequence adds it empty when missing, so even a read
                // leaves the tag in the data.
                if (!e.Exists(VrDictionary.Tags.ApplicatorSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ApplicatorSequence, VR.SQ));
                }
                return new ApplicatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ApplicatorSequence));
            }
        }

        /// <summary>
        /// Current fraction number
        /// </summary>
        public string CurrentFractionNumber
        {
            get { return GetString(VrDictionary.Tags.CurrentFractionNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The fraction number is IS text; for the fifth fraction a caller passes "5".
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
                // The delivery type is a CS coded term stored as text.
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
                // The termination status is a CS coded term; the reason for ending sits in the SH
                // termination code below.
                SetString(VrDictionary.Tags.TreatmentTerminationStatus, VR.CS, value);
            }
        }

        /// <summary>
        /// Treatment termination code
        /// </summary>
        public string TreatmentTerminationCode
        {
            get { return GetString(VrDictionary.Tags.TreatmentTerminationCode); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The termination code uses SH, a short string, unlike the CS fields around it.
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
                // The verification status is another CS coded term, set independently of the
                // termination fields.
                SetString(VrDictionary.Tags.TreatmentVerificationStatus, VR.CS, value);
            }
        }

        /// <summary>
        /// Specified primary meterset
        /// </summary>
        public string SpecifiedPrimaryMeterset
        {
            get { return GetString(VrDictionary.Tags.SpecifiedPrimaryMeterset); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // DS is a decimal string: the meterset is passed as text such as "120.5" and is
                // not parsed here, so the caller controls its formatting.
                SetString(VrDictionary.Tags.SpecifiedPrimaryMeterset, VR.DS, value);
            }
        }

        /// <summary>
        /// Specified secondary meterset
        /// </summary>
        public string SpecifiedSecondaryMeterset
        {
            get { return GetString(VrDictionary.Tags.SpecifiedSecondaryMeterset); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The secondary meterset follows the same DS text rule as the primary one.
                SetString(VrDictionary.Tags.SpecifiedSecondaryMeterset, VR.DS, value);
            }
        }

        /// <summary>
        /// Delivered primary meterset
        /// </summary>
        public string DeliveredPrimaryMeterset
        {
            get { return GetString(VrDictionary.Tags.DeliveredPrimaryMeterset); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The delivered primary meterset is DS text, set on its own and never compared
                // with the specified value above.
                SetString(VrDictionary.Tags.DeliveredPrimaryMeterset, VR.DS, value);
            }
        }

        /// <summary>
        /// Delivered secondary meterset
        /// </summary>
        public string DeliveredSecondaryMeterset
        {
            get { return GetString(VrDictionary.Tags.DeliveredSecondaryMeterset); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The delivered secondary meterset is also DS text, written without any check
                // against the specified secondary meterset.
                SetString(VrDictionary.Tags.DeliveredSecondaryMeterset, VR.DS, value);
            }
        }

        /// <summary>
        /// Specified treatment time
        /// </summary>
        public string SpecifiedTreatmentTime
        {
            get { return GetString(VrDictionary.Tags.SpecifiedTreatmentTime); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The treatment time is DS text, for example "30.0", and is not turned into a
                // number here.
                SetString(VrDictionary.Tags.SpecifiedTreatmentTime, VR.DS, value);
            }
        }

        /// <summary>
        /// Delivered treatment time
        /// </summary>
        public string DeliveredTreatmentTime
        {
            get { return GetString(VrDictionary.Tags.DeliveredTreatmentTime); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The delivered treatment time is DS text as well, stored apart from the specified
                // time.
                SetString(VrDictionary.Tags.DeliveredTreatmentTime, VR.DS, value);
            }
        }

        /// <summary>
        /// Number of control points
        /// </summary>
        public string NumberOfControlPoints
        {
            get { return GetString(VrDictionary.Tags.NumberOfControlPoints); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The control point count is IS text; it is not worked out from the control point
                // delivery sequence below, so the caller keeps the two matching.
                SetString(VrDictionary.Tags.NumberOfControlPoints, VR.IS, value);
            }
        }

        /// <summary>
        /// Control point delivery sequence
        /// </summary>
        public ControlPointDeliverySequenceIOD ControlPointDeliverySequence
        {
            get
            {
                // Reading this adds an empty control point delivery sequence when it is missing,
                // then wraps it in ControlPointDeliverySequenceIOD.
                if (!e.Exists(VrDictionary.Tags.ControlPointDeliverySequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ControlPointDeliverySequence, VR.SQ));
                }
                return new ControlPointDeliverySequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ControlPointDeliverySequence));
            }
        }
    }
}
