using System;

namespace Meltavex.Common.DicomData.Iod
{

    /// <summary>
    /// This class aids in accessing and manipulating elements contained
    /// within the Control Point Delivery Sequence for RT Ion Machine.
    /// </summary>
    public sealed class ControlPointDeliverySequenceIOD : SQIOD
    {
        #region constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public ControlPointDeliverySequenceIOD()
            : base(VrDictionary.Tags.ControlPointDeliverySequence)
        {
        }

        /// <summary>
        /// Constructor that used an Element containing a pre-populated Control Point Delivery Sequence.
        /// </summary>
        /// <param name="e">Element containing prepopulated Control Point Delivery Sequence data.</param>
        public ControlPointDeliverySequenceIOD(Element e)
            : base(e)
        {
            // This check runs only after base(e), because a constructor initializer always
            // executes before the body. A null element therefore reaches the base constructor
            // before this guard can throw ArgumentNullException.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Only an element tagged ControlPointDeliverySequence is accepted. Any other tag is
            // rejected here so the wrapper never reads or writes the fields of a different
            // sequence.
            if (e.Tag != VrDictionary.Tags.ControlPointDeliverySequence)
            {
                throw new ApplicationException("Invalid element for Control_Point_Delivery_Sequence");
            }
        }
        #endregion // constructors


        #region private fields

        #endregion // fields

        #region public properties
        /// <summary>
        /// Referenced Control Point Index: An integer that specifies the index of the control point in the Brachy Control Point Sequence (300A,02D0) of the Brachy Application Setup Sequence (300A,0230) that corresponds to the delivered values specified in this Control Point Delivery Sequence item. 
        /// Required if Control Point Delivery Sequence contains one or more items (i.e., TreatmentDelivered is ON or IN_PROGRESS). 
        /// </summary>
        public string ReferencedControlPointIndex
        {
            get
            {
                // The index comes back as the stored text. It is not parsed, so callers must
                // convert it to an integer themselves.
                return GetString(VrDictionary.Tags.ReferencedControlPointIndex);
            }

            set
            {
                // A null value is rejected here, so this property never writes an element from
                // null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The value is written as IS (integer string) exactly as passed. Its content is
                // not checked to be a whole number.
                SetString(VrDictionary.Tags.ReferencedControlPointIndex, VR.IS, value);
            }
        }

        /// <summary>
        /// Treatment Control Point Date: Treatment date corresponding to item of (300F,0014) 
        /// Used in point dose tracking (refer to Annex L.2.1.2.4 of DICOM standard Supp74). 
        /// Required if Control Point Delivery Sequence contains one or more items (i.e., TreatmentDelivered is ON or IN_PROGRESS).
        /// </summary>
        public DateTime TreatmentControlPointDate
        {
            get
            {
                // The date is read on its own from the date tag. The time tag has no part in this
                // value.
                return GetDate(VrDictionary.Tags.TreatmentControlPointDate);
            }

            set
            {
                SetDate(VrDictionary.Tags.TreatmentControlPointDate, value);
            }
        }
        /// <summary>
        /// Treatment Control Point Time: Treatment time corresponding to item of (300F,0014)
        /// Used in point dose tracking (refer to Annex L.2.1.2.4 of DICOM standard Supp74). 
        /// Required if Control Point Delivery Sequence contains one or more items (i.e., TreatmentDelivered is ON or IN_PROGRESS).
        /// </summary>
        public DateTime TreatmentControlPointTime
        {
            get
            {
                // Only the time tag is read, so the date part of the result carries no meaning
                // from this element.
                return GetTime(VrDictionary.Tags.TreatmentControlPointTime);
            }

            set
            {
                SetTime(VrDictionary.Tags.TreatmentControlPointTime, value);
            }
        }
        /// <summary>
        /// Treatment Control Point Date Time 
        /// </summary>
        public DateTime TreatmentControlPointDateTime
        {
            get
            {
                // Date and time are read from two separate tags and joined into one value. A
                // change to either TreatmentControlPointDate or TreatmentControlPointTime shows up
                // here.
                return GetCombinedDateTime(VrDictionary.Tags.TreatmentControlPointDate, VrDictionary.Tags.TreatmentControlPointTime);
            }

            set
            {
                // One DateTime feeds both tags: its date part goes to the date element and its
                // time part to the time element. That keeps the three date and time properties in
                // step.
                SetDate(VrDictionary.Tags.TreatmentControlPointDate, value);
                // The time is written after the date from the same value. Setting only
                // TreatmentControlPointDate later changes the date and leaves this time as it is.
                SetTime(VrDictionary.Tags.TreatmentControlPointTime, value);
            }
        }

        /// <summary>
        /// Specified Meterset: Specifies the cumulative meterset of the RT Ion Beam in Monitor Units (MU) to be delivered at this Control Point. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public string SpecifiedMeterset
        {
            get
            {
                // The meterset is handed back as stored decimal-string text.
                return GetString(VrDictionary.Tags.SpecifiedMeterset);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS, so the value should be a decimal number in text form. No parsing
                // is done before storing.
                SetString(VrDictionary.Tags.SpecifiedMeterset, VR.DS, value);
            }
        }
        /// <summary>
        /// Delivered Meterset: 
        /// Meterset delivered at this Control Point.  
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public string DeliveredMeterset
        {
            get
            {
                // The text is returned without conversion to a number.
                return GetString(VrDictionary.Tags.DeliveredMeterset);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS without a check that the text parses as a decimal.
                SetString(VrDictionary.Tags.DeliveredMeterset, VR.DS, value);
            }
        }
        /// <summary>
        /// Dose Rate Set: Specifies the Dose Rate in MU/sec to be delivered during this Control Point. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public string DoseRateSet
        {
            get
            {
                return GetString(VrDictionary.Tags.DoseRateSet);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The dose rate is kept as DS text. Its units and range are left to the caller.
                SetString(VrDictionary.Tags.DoseRateSet, VR.DS, value);
            }
        }

        /// <summary>
        /// Dose RateDelivered: Dose rate in MU/sec delivered during this Control Point. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON or IN_PROGRESS.
        /// </summary>
        public string DoseRateDelivered
        {
            get
            {
                return GetString(VrDictionary.Tags.DoseRateDelivered);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS text exactly as given.
                SetString(VrDictionary.Tags.DoseRateDelivered, VR.DS, value);
            }
        }

        /// <summary>
        /// Nominal Beam Energy: 
        /// Indicates mean or nominal energy of beams.  
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON or IN_PROGRESS.
        /// </summary>
        public string NominalBeamEnergy
        {
            get
            {
                return GetString(VrDictionary.Tags.NominalBeamEnergy);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Stored as DS text. The unit lives in the separate NominalBeamEnergyUnit element.
                SetString(VrDictionary.Tags.NominalBeamEnergy, VR.DS, value);
            }
        }
        /// <summary>
        /// Nominal Beam Energy Unit: 
        /// Indicates unit of energy of RT Ion Beam.  
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON or IN_PROGRESS.
        /// </summary>
        public string NominalBeamEnergyUnit
        {
            get
            {
                return GetString(VrDictionary.Tags.NominalBeamEnergyUnit);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The unit text is stored under the VR shown on this line, and the value is passed
                // through unchanged.
                SetString(VrDictionary.Tags.NominalBeamEnergyUnit, VR.DS, value);
            }
        }



        /// <summary>
        /// Wedge Position Sequence: Wedge position during this Control Point Delivery Sequence Item. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public WedgePositionSequenceIOD WedgePositionSequence
        {
            get
            {
                // Reading this property adds an empty SQ element when none exists, so even a plain
                // read changes the dataset.
                if (!e.Exists(VrDictionary.Tags.WedgePositionSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.WedgePositionSequence, VR.SQ));
                }
                // Each read builds a new wrapper over the same stored sequence element. Changes
                // made through any of these wrappers land in that one element.
                return new WedgePositionSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.WedgePositionSequence));
            }
        }

        /// <summary>
        /// Beam Limiting Device Position Sequence: Beam Limiting Device Position during this Control Point Delivery Sequence Item. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public BeamLimitingDevicePositionSequenceIOD BeamLimitingDevicePositionSequence
        {
            get
            {
                // A missing sequence is created on first read, so the getter never returns a
                // wrapper over a null element.
                if (!e.Exists(VrDictionary.Tags.BeamLimitingDevicePositionSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.BeamLimitingDevicePositionSequence, VR.SQ));
                }
                // A fresh wrapper is returned on every call, but each one points at the same
                // underlying element.
                return new BeamLimitingDevicePositionSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BeamLimitingDevicePositionSequence));
            }
        }

        /// <summary>
        /// Gantry Angle: Beam Gantry Position during this Control Point in degrees. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON or IN_PROGRESS, and required if GantryAngle(300A,011E) is absent in the RT Ion Beam Sequence of the RT Ion Plan.
        /// </summary>
        public string GantryAngle
        {
            get
            {
                // The angle is returned as stored DS text, in degrees.
                return GetString(VrDictionary.Tags.GantryAngle);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS. Values are not normalised to any angular range.
                SetString(VrDictionary.Tags.GantryAngle, VR.DS, value);
            }
        }

        /// <summary>
        /// Gantry Rotation Direction: Direction of Gantry rotation.  
        /// Not required Value is absent.
        /// </summary>
        public string GantryRotationDirection
        {
            get
            {
                return GetString(VrDictionary.Tags.GantryRotationDirection);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Stored as CS code-string text. The value is not checked against any list of
                // allowed codes.
                SetString(VrDictionary.Tags.GantryRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Gantry Pitch Angle: Gantry rotation about lateral axis (that is, item 1 of axis per (300A,0320)) with respect to gantry, rotating about yaw axis (that is, item 2 of axis per (300A,0320)) with respect to global.
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED and if Gantry Pitch supported.
        /// </summary>
        public FloatList GantryPitchAngle
        {
            get
            {
                // A missing FL element is added on first read, so the returned list is never
                // backed by null.
                if (!e.Exists(VrDictionary.Tags.GantryPitchAngle))
                {
                    e.Add(new Element(VrDictionary.Tags.GantryPitchAngle, VR.FL));
                }
                // The list wraps the stored element, so items added through it change the dataset.
                return new FloatList(e.GetSequenceElement(VrDictionary.Tags.GantryPitchAngle));
            }
        }

        /// <summary>
        /// Gantry Pitch Rotation Direction: Direction of Gantry pitch rotation.  
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED and if Gantry Pitch Angle is sent.
        /// </summary>
        public string GantryPitchRotationDirection
        {
            get
            {
                return GetString(VrDictionary.Tags.GantryPitchRotationDirection);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as CS without checking the value against a list of codes.
                SetString(VrDictionary.Tags.GantryPitchRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Beam Stopper Position: Whether beam stopper is available and its position.  
        /// Value may be AVAILABLE_IN, AVAILABLE_OUT, NOT_AVAILABLE.  
        /// Required if Referenced in the Beam Limiting Device Position Sequence but may be sent if not referenced and Beam Stopping Device is available.
        /// </summary>
        public string BeamStopperPosition
        {
            get
            {
                return GetString(VrDictionary.Tags.BeamStopperPosition);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The text is stored as given. AVAILABLE_IN, AVAILABLE_OUT or NOT_AVAILABLE are
                // not enforced here.
                SetString(VrDictionary.Tags.BeamStopperPosition, VR.CS, value);
            }
        }

        /// <summary>
        /// Beam Limiting Device Angle: Beam limiting device angle in degrees. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public string BeamLimitingDeviceAngle
        {
            get
            {
                return GetString(VrDictionary.Tags.BeamLimitingDeviceAngle);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS text in degrees. No range check is made.
                SetString(VrDictionary.Tags.BeamLimitingDeviceAngle, VR.DS, value);
            }
        }

        /// <summary>
        /// Directions of rotation of beam limiting device as seen by viewer looking at gantry from patient side.  Values are: CW, CC, NONE
        /// Not required: Value is absent
        /// </summary>
        public string BeamLimitingDeviceRotationDirection
        {
            get
            {
                return GetString(VrDictionary.Tags.BeamLimitingDeviceRotationDirection);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Stored as CS. CW, CC and NONE are not enforced by this setter.
                SetString(VrDictionary.Tags.BeamLimitingDeviceRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Patient Support Angle: Ion Couch top rotation about Z axis in degrees. 
        /// Required if TreatmentDelivered (300A,0119) in General Treatment Record Module in RT Ion Plan IOD is ON, IN_PROGRESS, or VERIFIED.
        /// </summary>
        public decimal PatientSupportAngle
        {
            get
            {
                // The value type is decimal, so the setter needs no null check. How a missing
                // element is read is up to GetDecimal.
                return GetDecimal(VrDictionary.Tags.PatientSupportAngle);
            }

            set
            {
                // The decimal is written through SetDecimal, which decides its text form.
                SetDecimal(VrDictionary.Tags.PatientSupportAngle, value);
            }
        }

        /// <summary>
        /// Directions of rotation of patient support angle as seen by viewer looking at gantry from patient side.  Values are: CW, CC, NONE
        /// Not required: Value is absent
        /// </summary>
        public string PatientSupportRotationDirection
        {
            get
            {
                return GetString(VrDictionary.Tags.PatientSupportRotationDirection);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as CS text with no check on the allowed codes.
                SetString(VrDictionary.Tags.PatientSupportRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Tabletop Eccentric Axis Distance.
        /// </summary>
        public decimal TableTopEccentricAxisDistance
        {
            get
            {
                // Returned as decimal through GetDecimal, unlike the string-typed DS properties in
                // this class.
                return GetDecimal(VrDictionary.Tags.TableTopEccentricAxisDistance);
            }

            set
            {
                // As a value type this setter accepts any decimal and has no null guard.
                SetDecimal(VrDictionary.Tags.TableTopEccentricAxisDistance, value);
            }
        }

        /// <summary>
        /// Tabletop Eccentric Angle.
        /// </summary>
        public decimal TableTopEccentricAngle
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.TableTopEccentricAngle);
            }

            set
            {
                // Stored through SetDecimal, with no range check on the angle.
                SetDecimal(VrDictionary.Tags.TableTopEccentricAngle, value);
            }
        }

        /// <summary>
        /// Directions of rotation as seen by viewer looking at gantry from patient side.  Values are: CW, CC, NONE
        /// Not required: Value is absent
        /// </summary>
        public string TableTopEccentricRotationDirection
        {
            get
            {
                return GetString(VrDictionary.Tags.TableTopEccentricRotationDirection);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Stored as CS without validating the code.
                SetString(VrDictionary.Tags.TableTopEccentricRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Tabletop Vertical Position.
        /// </summary>
        public decimal TableTopVerticalPosition
        {
            get
            {
                // Read as decimal, so no text handling is needed by callers.
                return GetDecimal(VrDictionary.Tags.TableTopVerticalPosition);
            }

            set
            {
                // Written through SetDecimal as given.
                SetDecimal(VrDictionary.Tags.TableTopVerticalPosition, value);
            }
        }

        /// <summary>
        /// Tabletop Longitudinal Position
        /// </summary>
        public decimal TableTopLongitudinalPosition
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.TableTopLongitudinalPosition);
            }

            set
            {
                // Written through SetDecimal with no bounds applied.
                SetDecimal(VrDictionary.Tags.TableTopLongitudinalPosition, value);
            }
        }


        /// <summary>
        /// Tabletop lateral position
        /// </summary>
        public decimal TableTopLateralPosition
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.TableTopLateralPosition);
            }

            set
            {
                // Written through SetDecimal with no bounds applied.
                SetDecimal(VrDictionary.Tags.TableTopLateralPosition, value);
            }
        }

        /// <summary>
        /// This Sequence indicates an updated data element.  For example, the treatment may be paused and resumed later on with a different value.  
        /// Not required: value is absent
        /// </summary>
        public CorrectedParameterSequenceIOD CorrectedParameterSequence
        {
            get
            {
                // A read adds an empty CorrectedParameterSequence when it is missing, so checking
                // for corrections through this getter leaves an empty sequence behind.
                if (!e.Exists(VrDictionary.Tags.CorrectedParameterSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.CorrectedParameterSequence, VR.SQ));
                }
                // Each call builds a new wrapper around the same sequence element.
                return new CorrectedParameterSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.CorrectedParameterSequence));
            }
        }

        /// <summary>
        /// This Sequence indicates that this particular item should be overriden and why.  For example, a beam might be aborted or interrupted.  
        /// Not required; value is absent.
        /// </summary>
        public OverrideSequenceIOD OverrideSequence
        {
            get
            {
                // A read creates an empty OverrideSequence when absent. The getter therefore
                // alters the dataset even if no override is added.
                if (!e.Exists(VrDictionary.Tags.OverrideSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.OverrideSequence, VR.SQ));
                }
                // Returns a new wrapper over the shared sequence element on every access.
                return new OverrideSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.OverrideSequence));
            }
        }

        #endregion // properties
    }
}
