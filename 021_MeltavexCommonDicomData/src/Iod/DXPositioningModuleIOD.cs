using System;

namespace Meltavex.Common.DicomData.Iod 
{
    /// <summary>
    /// Encapsulates an IOD that contains all the attributes related with the 
    /// DX Positioning related Items;
    /// </summary>
    public sealed class DXPositioningModuleIOD : ImageIOD
    {
        /// <summary>
        /// Constructs a DXPositioningModuleIOD with a new, empty, ElementList.
        /// </summary>
        public DXPositioningModuleIOD() : base()
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// Constructs a DXPositioningModuleIOD around the given ElementList.
        /// </summary>
        /// <param name="el">
        /// An ElementList containing Image Module Attributes.
        /// </param>
        public DXPositioningModuleIOD(ElementList el) : base(el)
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// SQ: Projection Eponymous Name Code Sequence (0008,2218): A coded
        /// description of the projection when entities with well-known
        /// scientific names are used to describe the projection.
        /// </summary>
        public CodeSequenceMacroIOD ProjectionEponymousNameCodeSequence
        {
            // Reading this sequence adds an empty SQ element on first access, so even a read-only
            // check leaves the element on the dataset.
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ProjectionEponymousNameCodeSequence))
                {
                    // create the 0008,2218 element, SQ is of dim 1-n,
                    // set value multiplicity must be >= 1,
                    Element el = new Element(VrDictionary.Tags.ProjectionEponymousNameCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ProjectionEponymousNameCodeSequence));
            }
        }
        /// <summary>
        /// CS: Patient Position (0018,5100): The orientation of the patient,
        /// relative to gravity. In certain multi-sided equipment, such as
        /// mammography, head positioning is recorded; also the positioning
        /// direction such as HFS (Head-First-Superior).
        ///     Head First-Superior = HFS
        ///     Head First-Inferior = HFI
        ///     Feet First-Superior = FFS
        ///     Feet First-Inferior = FFI
        ///     Head First-Decubitus Right = HFDR
        ///     Feet First-Decubitus Left = FFDL
        ///     Head First-Decubitus Left = HFDL
        ///     Feet First-Decubitus Right = FFDR
        ///     Head First-Prone = HFP
        ///     Feet First-Prone = FFP
        ///     Head First-Decubitus Prone Left = HFDPL
        ///     Feet First-Decubitus Prone Right = FFDPR
        ///     Head First-Decubitus Prome Right = HFDPR
        ///     Feet First-Decubitus Prone Left = FFDPL
        ///     X-Ray Tube Left = AXL
        ///     X-Ray Tube Right = AXR
        ///     CC-Exaggerated Cranial = CXCR
        ///     CC-Exaggerated Caudal = CXCA
        /// </summary>
        public PatientPositionIOD PatientPosition
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.PatientPosition))
                {
                    // create the 0018,5100 element, cs is of dim 1,
                    Element el = new Element(VrDictionary.Tags.PatientPosition, VR.CS);
                    elist.Add(el);
                }
                // The element is created with no value, so the wrapper starts empty and gets its
                // single CS value through PatientPositionIOD.
                return new PatientPositionIOD(elist.Get(VrDictionary.Tags.PatientPosition));
            }
        }
        /// <summary>
        /// CS: View Position (0018,5101): The position and direction of the image in
        /// relation to the patient and direction of gravity (i.e. looking at the
        /// patient from the face, side, foot or spine).
        ///     AP = AP
        ///     PA = PA
        ///     LL = Lt Lat
        ///     RL = Rt Lat
        ///     LM = Left Medio-Lateral
        ///     RM = Right Medio-Lateral
        /// </summary>
        public string ViewPosition
        {
            get
            {
                return this.GetString(VrDictionary.Tags.ViewPosition);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Null is rejected, but any string is written as given; the view codes listed
                // above are not checked.
                this.SetString(VrDictionary.Tags.ViewPosition, VR.CS, value);
            }
        }
        /// <summary>
        /// SQ: View Code Sequence (0054,0220): A sequence that defines
        /// codes for View. Only a single item shall be included in this sequence.
        /// </summary>
        public CodeSequenceMacroIOD ViewCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ViewCodeSequence))
                {
                    // create the 0054,0220 element, SQ is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.ViewCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                // One item is allowed by the attribute definition, but the wrapper does not
                // enforce it; keeping the count to one is the caller's job.
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ViewCodeSequence));
            }
        }
        /// <summary>
        /// SQ: View Modifier Code Sequence (0054,0222): A sequence that
        /// further specifies attributes of the position captured in View Position(0018,5101)
        /// and View Code Sequence (0054,0220). Only a single item shall be included in this sequence.
        /// </summary>
        public CodeSequenceMacroIOD ViewModifierCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.ViewModifierCodeSequence))
                {
                    // create the 0054,0222 element, SQ is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.ViewModifierCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ViewModifierCodeSequence));
            }
        }
        /// <summary>
        /// SQ: Patient Orientation Code Sequence (0054,0410): 
        /// A sequence that provides
        /// anatomic context to orient the patient's position (anterior/posterior,
        /// head/foot, right/left). Only a single item shall be included in this
        /// sequence.
        /// </summary>
        public CodeSequenceMacroIOD PatientOrientationCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.PatientOrientationCodeSequence))
                {
                    // create the 0054,0410 element, SQ is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.PatientOrientationCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientOrientationCodeSequence));
            }
        }
        /// <summary>
        /// SQ: Patient Orientation Modifier Code Sequence (0054,0412): 
        /// A sequence that provides
        /// further detail of the patient’s position. Only a single item shall be included in this
        /// sequence.
        /// </summary>
        public CodeSequenceMacroIOD PatientOrientationModifierCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.PatientOrientationModifierCodeSequence))
                {
                    // create the 0054,0412 element, SQ is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.PatientOrientationModifierCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientOrientationModifierCodeSequence));
            }
        }
        /// <summary>
        /// SQ: Patient Gantry Relationship Code Sequence (0054,0414): 
        /// A sequence that
        /// defines the position of the patient’s body part with respect to
        /// the Gantry/detector. Only a single item shall be included in this sequence.
        /// </summary>
        public CodeSequenceMacroIOD PatientGantryRelationshipCodeSequence
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.PatientGantryRelationshipCodeSequence))
                {
                    // create the 0054,0414 element, SQ is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.PatientGantryRelationshipCodeSequence, VR.SQ);
                    elist.Add(el);
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PatientGantryRelationshipCodeSequence));
            }
        }
        /// <summary>
        /// DS: Distance Source to Patient (0018,1111): 
        /// The distance (in mm) from the source (x-ray tube) to the reference
        /// point (usually the center of rotation [isocenter]) of the equipment along the principal
        /// ray of the beam.
        /// </summary>
        public decimal DistanceSourcetoPatient
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.DistanceSourceToPatient);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.DistanceSourceToPatient, value);
            }
        }
        /// <summary>
        /// DS: Distance Source to Detector (0018,1110): 
        /// The distance (in mm) from the source (x-ray tube) to the active area of the imaging detector.
        /// </summary>
        public decimal DistanceSourcetoDetector
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.DistanceSourceToDetector);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, value);
            }
        }
        /// <summary>
        /// DS: Estimated Radiographic Magnification Factor (0028,1114): 
        /// Estimated magnification factor (SID/SOD)
        /// of the radiographic projection.
        /// </summary>
        public decimal EstimatedRadiographicMagnificationFactor
        {
            get
            {
                // The factor is stored as given and is not worked out from the two distances; for
                // example, a source-to-detector distance of 1100 mm and a source-to-patient
                // distance of 1000 mm give 1.1, and the caller must set that value.
                return this.GetDecimal(VrDictionary.Tags.EstimatedRadiographicMagnificationFactor);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.EstimatedRadiographicMagnificationFactor, value);
            }
        }
        /// <summary>
        /// CS: Positioner Type (0018,1508): 
        /// Type of positioner used to acquire the image.
        ///     GANTRY = GANTRY
        ///     C ARM = C-ARM
        ///     AXIAL = AXIAL
        ///     BREAST LATERAL = BREAST LATERAL
        ///     BREAST CC = BREAST CC
        ///     FLUORO ARM = FLUORO ARM
        /// </summary>
        public string PositionerType
        {
            get
            {
                return this.GetString(VrDictionary.Tags.PositionerType);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.PositionerType, VR.CS, value);
            }
        }                
        /// <summary>
        /// DS: Positioner Primary Angle (0018,1510): 
        ///  The angle (in
        /// degrees) of the primary (or X-ray tube) positioner relative to the anatomy being
        /// examined.
        /// </summary>
        public decimal PositionerPrimaryAngle
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.PositionerPrimaryAngle);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.PositionerPrimaryAngle, value);
            }
        }
        /// <summary>
        /// DS: Positioner Secondary Angle (0018,1511): 
        ///  The angle (in
        /// degrees) of the secondary (or cassette) positioner relative to the anatomy being
        /// examined.
        /// </summary>
        public decimal PositionerSecondaryAngle
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.PositionerSecondaryAngle);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.PositionerSecondaryAngle, value);
            }
        }
        /// <summary>
        /// DS: Detector Primary Angle (0018,1530): 
        /// The primary angle (in degrees) of the detector
        /// relative to the anatomy being examined.
        /// </summary>
        public decimal DetectorPrimaryAngle
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.DetectorPrimaryAngle);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.DetectorPrimaryAngle, value);
            }
        }
        /// <summary>
        /// DS: Detector Secondary Angle (0018,1531): 
        /// The secondary angle (in degrees) of the
        /// detector relative to the anatomy being examined.
        /// </summary>
        public decimal DetectorSecondaryAngle
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.DetectorSecondaryAngle);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.DetectorSecondaryAngle, value);
            }
        }
        /// <summary>
        /// DS: Column Angulation (0018,1120): 
        /// Angle of the column relative to the patient.
        /// The value is an integer, 0 degrees at the patient's top, 90 degrees at the
        /// patient's right hand side, 180 at the patient's feet, and 270 degrees at
        /// the patient's left hand side.
        /// </summary>
        public decimal ColumnAngulation
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.ColumnAngulation);
            }
            set
            {
                // This is stored as a decimal with no range or integer check, so 45.5 or 400 are
                // written as given.
                this.SetDecimal(VrDictionary.Tags.ColumnAngulation, value);
            }
        }
        /// <summary>
        /// CS: Table Type (0018,9508): 
        /// Type of table.
        /// The enumerated values are:
        ///     Tilting = TILTING
        ///     Floating = FLOATING
        /// </summary>
        public string TableType
        {
            get
            {
                return this.GetString(VrDictionary.Tags.TableType);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.SetString(VrDictionary.Tags.TableType, VR.CS, value);
            }
        }                
        /// <summary>
        /// DS: Table Angle (0018,9509): 
        /// The angle (in degrees) of the patient support system with respect to horizontal axis.
        /// </summary>
        public DecimalList TableAngle
        {
            get
            {
                // create the element if it does not already exist
                // on the dataset.
                if (!elist.Exists(VrDictionary.Tags.TableAngle))
                {
                    // create the 0018,9509 element, DS is of dim 1-n,
                    Element el = new Element(VrDictionary.Tags.TableAngle, VR.DS);
                    // Table Angle is kept as a list, created empty on first read, even though the
                    // attribute describes a single angle.
                    elist.Add(el);
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.TableAngle));
            }
        }
        
        /// <summary>
        /// DS: Body Part Thickness (0018,11A0): 
        /// The minimum thickness of the body part being imaged prior
        /// to compression. UID = (0018,11A0) VR = DS VM = 1 
        /// </summary>
        public decimal BodyPartThickness
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.BodyPartThickness);
            }
            set
            {
                // The thickness is stored as DS through SetDecimal; no unit conversion or range
                // check is applied.
                this.SetDecimal(VrDictionary.Tags.BodyPartThickness, value);
            }
        }
        /// <summary>
        /// DS: Compression Force (0018,11A2): 
        /// Newtons of force.
        /// </summary>
        public decimal CompressionForce
        {
            get
            {
                return this.GetDecimal(VrDictionary.Tags.CompressionForce);
            }
            set
            {
                this.SetDecimal(VrDictionary.Tags.CompressionForce, value);
            }
        }
    }
}
