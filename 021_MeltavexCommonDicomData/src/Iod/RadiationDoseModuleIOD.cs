namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Contains a description of the dose provided to a patient undergoing fluoroscopy or mammography.
    /// </summary>
    /// 
    public sealed class RadiationDoseModuleIOD : IODLegacy
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref='RadiationDoseModuleIOD' />.
        /// </summary>
        ///
        public RadiationDoseModuleIOD() : base()
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref='RadiationDoseModuleIOD' />.
        /// </summary>
        /// <param name="el">An <see cref='ElementList'/> which represents the Dicom Attributes for the instance.</param>
        public RadiationDoseModuleIOD(ElementList el)
            : base(el)
        {
        }


        /// <summary>
        /// Anatomic Structure, Space or Region Sequence.
        /// Type: 3
        /// </summary>
        public CodeSequenceMacroIOD AnatomicStructureSpaceorRegionSequence
        {
            get
            {
                // Reading this property inserts an empty sequence if it is absent.
                if (!elist.Exists(VrDictionary.Tags.AnatomicStructureSpaceOrRegionSequence))
                    elist.Add(new Element(VrDictionary.Tags.AnatomicStructureSpaceOrRegionSequence, VR.SQ));

                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AnatomicStructureSpaceOrRegionSequence));
            }
        }




        /// <summary>
        /// Total Time of Fluoroscopy.
        /// VR: US
        /// VM: 1
        /// Type:  1C
        /// Fluoroscopy time that contributed to entrance exposure index in seconds.
        /// Required if the entering device is a System and Acquire Frames (0018,9302) is YES. 
        /// May be present otherwise.
        /// </summary>
        public int TotalTimeofFluoroscopy
        {
            get
            {
                return GetUShort(VrDictionary.Tags.TotalTimeOfFluoroscopy);
            }
            set
            {
                // Casting to ushort wraps out-of-range values; for example, -1 becomes 65535 and
                // 70000 becomes 4464.
                SetUShort(VrDictionary.Tags.TotalTimeOfFluoroscopy, (ushort)value);
            }
        }


        /// <summary>
        /// Total Number of Exposures.
        /// VR: US
        /// VM: 1
        /// Type:  1C
        /// Total number of exposures used by the device in producing the instance.
        /// Required if the entering device is a System and Acquire Frames (0018,9302) is YES. 
        /// May be present otherwise.
        /// </summary>
        public int TotalNumberofExposures
        {
            get
            {
                return GetUShort(VrDictionary.Tags.TotalNumberOfExposures);
            }
            set
            {
                SetUShort(VrDictionary.Tags.TotalNumberOfExposures, (ushort)value);
            }
        }


        /// <summary>
        /// Distance Source to Detector.
        /// VR: DS
        /// VM: 1
        /// Type:  1C
        /// Distance Source to Detector (x-ray focus to face of detector assembly) in mm.
        /// Required if the entering device is a mammography Unit or C-Arm or Bi-Plane.
        /// May be present otherwise.
        /// </summary>
        public decimal DistanceSourcetoDetector
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DistanceSourceToDetector);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToDetector, value);
            }
        }


        /// <summary>
        /// Distance Source To Entrance.
        /// VR: DS
        /// VM: 1
        /// Type:  1C
        /// Distance Source to patient entrance in mm.
        /// Required if the entering device is a mammography Unit or C-Arm or Bi-Plane.
        /// May be present otherwise.
        /// </summary>
        public decimal DistanceSourceToEntrance
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.DistanceSourceToEntrance);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.DistanceSourceToEntrance, value);
            }
        }




        /// <summary>
        /// Entrance Dose (retired item).
        /// VR: US
        /// VM: 1
        /// Type:  3
        /// </summary>
        public int EntranceDose
        {
            get
            {
                return GetUShort(VrDictionary.Tags.EntranceDose);
            }
            set
            {
                // This casts to short, not ushort, so values above 32767 are stored as negative
                // numbers.
                SetUShort(VrDictionary.Tags.EntranceDose, (short)value);
            }
        }

        /// <summary>
        /// Entrance Dose In mGy.
        /// VR: DS
        /// VM: 1
        /// Type:  1C
        /// Radiation dose measured on the X-ray tube side of the patient entrance reference point.
        /// Required if the entering device is a mammography Unit or C-Arm or Bi-Plane.
        /// May be present otherwise.
        /// </summary>
        public decimal EntranceDoseInMGy
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.EntranceDoseInMgy);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.EntranceDoseInMgy, value);
            }
        }


        /// <summary>
        /// Exposed Area(Rectangular)
        /// VR: US
        /// VM: 2
        /// Type:  1C
        /// Exposed area (width and height at IRP perpendicular to a line from the X-ray focus and intersecting the center of the IRP.
        /// Required if the entering device is a grayscale medical image Xray detector OR (Radiation Dose: Recommended Display Frame Rate (0018,115A) is present with the value of " 0" and Radiation Dose: X-Ray Grid ID Number (0018,9214) is absent).
        /// May be present otherwise.
        /// </summary>
        public ExposedAreaIOD ExposedArea_Rectangular
        {
            get
            {
                // The rectangular and round exposed-area properties share one tag; reading the
                // rectangular form may create a US element that the round getter then reads.
                if (!elist.Exists(VrDictionary.Tags.ExposedArea))
                    elist.Add(new Element(VrDictionary.Tags.ExposedArea, VR.US));
                return new ExposedAreaIOD(elist.Get(VrDictionary.Tags.ExposedArea));
            }
        }


        /// <summary>
        /// Exposed Area (Round)
        /// VR: US
        /// VM: 1
        /// Type:  1C
        /// Exposed area (diameter) In mm.
        /// Required if the entering device is a grayscale medical image Xray detector OR (Radiation Dose: Image Area Dose Product (0018,115E) is present with a value not of "0" and the Radiation Dose: Geometry of Calibration Measurement (0018,9225) value is "RECTANGLE"). May  be present otherwise.
        /// </summary>
        public int ExposedArea_Round
        {
            get
            {
                return GetUShort(VrDictionary.Tags.ExposedArea);
            }
            set
            {
                // Writing the round value uses the same tag as the rectangular pair, so it
                // replaces that pair.
                SetUShort(VrDictionary.Tags.ExposedArea, (ushort)value);
            }
        }


        /// <summary>
        /// Image Area Dose Product
        /// VR: DS
        /// VM: 1
        /// Type:  1C
        /// Product of dose at reference point and the dose area product meter readings in uGy-cm2.
        /// Required if value or component is not zero.
        /// May be present otherwise.
        /// </summary>
        public decimal ImageAreaDoseProduct
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.ImageAndFluroscopyAreaDoseProduct);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ImageAndFluroscopyAreaDoseProduct, value);
            }
        }


        /// <summary>
        /// Comments On Radiation Dose.
        /// VR: ST
        /// VM: 1
        /// Type:  1C
        /// Comments concerning radiation dose due to the Instance described by this Composite IOD.
        /// Required if any data is present within the IOD data that requires clarification.  
        /// Shall not be present if there is no additional information concerning radiation dose.
        /// </summary>
        public string CommentsOnRadiationDose
        {
            get
            {
                return GetString(VrDictionary.Tags.CommentsOnRadiationDose);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.CommentsOnRadiationDose, VR.ST, value);
            }
        }


        /// <summary>
        /// Exposure Dose Sequence.
        /// Type:  1C
        /// </summary>
        public ReferencedInstanceIOD ExposureDoseSequence
        {
            get
            {
                // Creation of the element, if any, is left to GetReferencedInstanceIOD.
                return GetReferencedInstanceIOD(VrDictionary.Tags.ExposureDoseSequence);
            }
        }


        /// <summary>
        /// Radiation Mode.
        /// VR: CS
        /// VM: 1
        /// Type:  2C
        /// Mode of radiation.
        /// Required if the entering device is an pulsed or continuous X-Ray System.
        /// May be present otherwise.
        /// </summary>
        public string RadiationMode
        {
            get
            {
                return GetString(VrDictionary.Tags.RadiationMode);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RadiationMode, VR.CS, value);
            }
        }


        /// <summary>
        /// KVP.
        /// VR: DS
        /// VM: 1
        /// Type:  3
        /// </summary>
        public decimal KVP
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.Kvp);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.Kvp, value);
            }
        }


        /// <summary>
        /// X-Ray Tube Current In uA.
        /// VR: DS
        /// VM: 1
        /// Type:  2C
        /// X-Ray tube current in uA.
        /// Required if the entering device is an pulsed or continuous X-Ray System.
        /// May be present otherwise.
        /// </summary>
        public decimal XRayTubeCurrentInUA
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.XrayTubeCurrentInuA);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.XrayTubeCurrentInuA, value);
            }
        }


        /// <summary>
        /// Exposure Time.
        /// VR: IS
        /// VM: 1
        /// Type:  3
        /// </summary>
        public int ExposureTime
        {
            get
            {
                return GetInteger(VrDictionary.Tags.ExposureTime);
            }
            set
            {
                SetInteger(VrDictionary.Tags.ExposureTime, value);
            }
        }


        /// <summary>
        /// Filter Type.
        /// VR: SH
        /// VM: 1
        /// Type:  3
        /// </summary>
        public string FilterType
        {
            get
            {
                return GetString(VrDictionary.Tags.FilterType);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.FilterType, VR.SH, value);
            }
        }


        /// <summary>
        /// Filter Material.
        /// VR: SH
        /// VM: 1-n
        /// Type:  1C
        /// Required if the X-ray tube filer was used for the exposure.
        /// May be present otherwise.
        /// </summary>
        public StringList FilterMaterial
        {
            get
            {
                // The placeholder element is created with VR CS, although the attribute is
                // documented as SH.
                if (!elist.Exists(VrDictionary.Tags.FilterMaterial))
                    elist.Add(new Element(VrDictionary.Tags.FilterMaterial, VR.CS));
                return new StringList(elist.Get(VrDictionary.Tags.FilterMaterial));
            }
        }
    }
}
