using System;

namespace Meltavex.Common.DicomData.Iod
{

    /// <summary>
    /// Summary description for ControlPointSequenceIOD.
    /// </summary>
    public sealed class ControlPointSequenceIOD : SQIOD
    {
        #region constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public ControlPointSequenceIOD()
            : base(VrDictionary.Tags.ControlPointSequence)
        {
        }

        /// <summary>
        /// Constructor that used an Element containing a pre-populated treatment control point.
        /// </summary>
        /// <param name="e">Element containing prepopulated Control Point Sequence data.</param>
        public ControlPointSequenceIOD(Element e)
            : base(e)
        {
            // base(e) has already run with this element before the null check is reached.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // An element with any other tag is refused, so only a Control Point Sequence is
            // wrapped.
            if (e.Tag != VrDictionary.Tags.ControlPointSequence)
            {
                throw new ApplicationException("Invalid Element for Control_Point_Sequence");
            }
        }
        #endregion // constructors


        #region private fields

        #endregion // fields

        #region public properties
        /// <summary>
        /// Control Point Index: An integer starting from 0 for this Control Point
        /// </summary>
        public string ControlPointIndex
        {
            get
            {
                // The index is returned as stored IS text, not as an int.
                return GetString(VrDictionary.Tags.ControlPointIndex);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as IS text. That it starts at 0 or is a whole number is left to the
                // caller.
                SetString(VrDictionary.Tags.ControlPointIndex, VR.IS, value);
            }
        }

        /// <summary>
        /// Cumulative Meterset Weight: Range 0.0 - 1.0
        /// Cumulative weight to current control point.
        /// </summary>
        public string CumulativeMetersetWeight
        {
            get
            {
                // The weight comes back as text. The 0.0–1.0 range in the summary is not enforced
                // on read.
                return GetString(VrDictionary.Tags.CumulativeMetersetWeight);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS with no check that the value lies between 0.0 and 1.0. For
                // example, "1.5" is stored unchanged.
                SetString(VrDictionary.Tags.CumulativeMetersetWeight, VR.DS, value);
            }
        }

        /// <summary>
        /// Referenced Dose Reference Sequence: Reference to one or more Dose Reference UIDs.
        /// </summary>
        public ReferencedDoseReferenceSequenceIOD ReferencedDoseReferenceSequence
        {
            get
            {
                // Reading creates an empty ReferencedDoseReferenceSequence when missing, which
                // changes the dataset.
                if (!e.Exists(VrDictionary.Tags.ReferencedDoseReferenceSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedDoseReferenceSequence, VR.SQ));
                }
                // Each read returns a new wrapper over the same sequence element.
                return new ReferencedDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedDoseReferenceSequence));
            }
        }

        /// <summary>
        /// Referenced Dose Sequence: UID reference to dose. 
        /// </summary>
        public ReferencedInstanceIOD ReferencedDoseSequence
        {
            get
            {
                // A missing ReferencedDoseSequence is added as an empty SQ on first read.
                if (!e.Exists(VrDictionary.Tags.ReferencedDoseSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedDoseSequence, VR.SQ));
                }
                // The sequence is wrapped as a ReferencedInstanceIOD, so its items are read
                // through the referenced-instance fields.
                return new ReferencedInstanceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedDoseSequence));
            }
        }


        /// <summary>
        /// Nominal Beam Energy: Ion Beam Energy in MeV 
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
                // Written as DS text. The MeV unit in the summary is not checked.
                SetString(VrDictionary.Tags.NominalBeamEnergy, VR.DS, value);
            }
        }

        /// <summary>
        /// Dose Rate Set: Dose Rate in MU/sec.  If the machine can support variable dose rates across a control point, then this rate is the average dose rate.  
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
                // Stored as DS text without a range check.
                SetString(VrDictionary.Tags.DoseRateSet, VR.DS, value);
            }
        }


        /// <summary>
        /// Wedge Position Sequence: Wedge positions at this control point.
        /// </summary>
        public WedgePositionSequenceIOD WedgePositionSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.WedgePositionSequence))
                {
                    // A read adds an empty WedgePositionSequence if absent.
                    e.Add(new Element(VrDictionary.Tags.WedgePositionSequence, VR.SQ));
                }
                return new WedgePositionSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.WedgePositionSequence));
            }
        }

        /// <summary>
        /// Beam Limiting Device Position Sequence: Beam limiting device positions at this control point.
        /// </summary>
        public BeamLimitingDevicePositionSequenceIOD BeamLimitingDevicePositionSequence
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.BeamLimitingDevicePositionSequence))
                {
                    // A read adds an empty BeamLimitingDevicePositionSequence if absent.
                    e.Add(new Element(VrDictionary.Tags.BeamLimitingDevicePositionSequence, VR.SQ));
                }
                return new BeamLimitingDevicePositionSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BeamLimitingDevicePositionSequence));
            }
        }

        /// <summary>
        /// Gantry Angle: Gantry angle of radiation source in degrees at this control point.
        /// </summary>
        public string GantryAngle
        {
            get
            {
                return GetString(VrDictionary.Tags.GantryAngle);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Stored as DS, with no normalisation of the angle in degrees.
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
                // Stored as CS with no check of the code.
                SetString(VrDictionary.Tags.GantryRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Gantry Pitch Angle: Gantry rotation about lateral axis (that is, item 1 of axis per (300A,0320)) with respect to gantry, rotating about yaw axis (that is, item 2 of axis per (300A,0320)) with respect to global.
        /// </summary>
        public FloatList GantryPitchAngle
        {
            get
            {
                // A missing FL element is created on first access, so the returned list always has
                // a backing element.
                if (!e.Exists(VrDictionary.Tags.GantryPitchAngle))
                {
                    e.Add(new Element(VrDictionary.Tags.GantryPitchAngle, VR.FL));
                }
                // Items changed through the returned list go straight into the stored element.
                return new FloatList(e.GetSequenceElement(VrDictionary.Tags.GantryPitchAngle));
            }
        }

        /// <summary>
        /// Gantry Pitch Rotation Direction: Direction of Gantry pitch rotation.  
        /// Required if GantryPitchAngle is sent.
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
                // Written as CS text without validation.
                SetString(VrDictionary.Tags.GantryPitchRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Beam Limiting Device Angle: Beam limiting device angle in degrees.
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
                // Written as DS, in degrees, without a range check.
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
                // CW, CC and NONE are not enforced by this setter.
                SetString(VrDictionary.Tags.BeamLimitingDeviceRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Patient Support Angle: Ion Couch top rotation about Z axis in degrees. 
        /// </summary>
        public decimal PatientSupportAngle
        {
            get
            {
                // Read as decimal, unlike the DS properties above that are exposed as strings.
                return GetDecimal(VrDictionary.Tags.PatientSupportAngle);
            }

            set
            {
                // Value type, so there is no null guard.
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
                // Written as CS text with no check on the code.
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
                return GetDecimal(VrDictionary.Tags.TableTopEccentricAxisDistance);
            }

            set
            {
                // Stored through SetDecimal with no bounds applied.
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
                // Stored through SetDecimal with no bounds applied.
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
        /// Tabletop Vertical Position
        /// </summary>
        public decimal TableTopVerticalPosition
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.TableTopVerticalPosition);
            }

            set
            {
                // Written through SetDecimal as passed.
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
                // Written through SetDecimal as passed.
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
                // Written through SetDecimal as passed.
                SetDecimal(VrDictionary.Tags.TableTopLateralPosition, value);
            }
        }

        /// <summary>
        /// Isocenter Position: Position of isocenter in XYZ DICOM Coordinate System of patient
        /// </summary>
        public string IsocenterPosition
        {
            get
            {
                // The isocenter is returned as one DS text value. Any multi-value split is left to
                // the caller.
                return GetString(VrDictionary.Tags.IsocenterPosition);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS text exactly as given, with no check on the number of coordinates.
                SetString(VrDictionary.Tags.IsocenterPosition, VR.DS, value);
            }
        }

        /// <summary>
        /// Surface Entry Point: Location of point on patient’s external surface through which the beam axis enters the patient.
        /// </summary>
        public string SurfaceEntryPoint
        {
            get
            {
                return GetString(VrDictionary.Tags.SurfaceEntryPoint);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The entry point is stored as DS text as passed.
                SetString(VrDictionary.Tags.SurfaceEntryPoint, VR.DS, value);
            }
        }

        /// <summary>
        /// Source to Surface Distance: Source to patient surface distance in mm.
        /// </summary> 
        public string SourceToSurfaceDistance
        {
            get
            {
                return GetString(VrDictionary.Tags.SourceToSurfaceDistance);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Written as DS text. The mm unit is not checked.
                SetString(VrDictionary.Tags.SourceToSurfaceDistance, VR.DS, value);
            }
        }
        #endregion // properties
    }
}
