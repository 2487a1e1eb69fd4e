using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Positron Emission Tomography (PET) Series Module
    /// </summary>
    public sealed class PETSeriesModuleIOD : IODLegacy
    {
        #region Constructors
        /// <summary>
        /// Construct a new PET Series Module 
        /// </summary>
        public PETSeriesModuleIOD()
        {
        }

        /// <summary>
        /// Construct a new PET Series Module 
        /// </summary>
        /// <param name="elist">Element List</param>
        public PETSeriesModuleIOD(ElementList elist)
            : base(elist)
        {
        }
        #endregion // Constructors

        #region Public Properties
        /// <summary>
        /// Date the Series started.
        /// </summary>
        /// <value>DateTime</value>
        public DateTime SeriesDate
        {
            get
            {
                // Only the date part is read here. The time of day lives in the separate
                // SeriesTime element.
                return GetDate(VrDictionary.Tags.SeriesDate);
            }
            set
            {
                SetDate(VrDictionary.Tags.SeriesDate, value);
            }
        }
        /// <summary>
        /// Time the Series started.
        /// </summary>
        /// <value>DateTime</value>
        public DateTime SeriesTime
        {
            get
            {
                return GetTime(VrDictionary.Tags.SeriesTime);
            }
            // Only the time of day is written. The date part of the value is ignored here.
            set
            {
                SetTime(VrDictionary.Tags.SeriesTime, value);
            }
        }
        /// <summary>
        /// Combined SeriesDate and SeriesTime.
        /// </summary>
        /// <value>DateTime</value>
        public DateTime SeriesDateTime
        {
            get
            {
                // Joins the date from SeriesDate and the time of day from SeriesTime into one
                // DateTime.
                return GetCombinedDateTime(VrDictionary.Tags.SeriesDate, VrDictionary.Tags.SeriesTime);
            }
            set
            {
                // One value feeds both elements: its date part goes to SeriesDate and its time
                // part to SeriesTime, so the two stay consistent.
                SetDate(VrDictionary.Tags.SeriesDate, value);
                SetTime(VrDictionary.Tags.SeriesTime, value);
            }
        }
        /// <summary>
        /// Units of the Series data.
        /// </summary>
        /// <value>string</value>
        public string Units
        {
            get
            {
                return GetString(VrDictionary.Tags.Units);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Units is CS, so the value should be a short upper-case code rather than free
                // text.
                SetString(VrDictionary.Tags.Units, VR.CS, value);
            }
        }
        /// <summary>
        /// The source of counts used to reconstruct the image.
        /// Valid values include:
        /// <list type="">
        /// <item>EMISSION</item>
        /// <item>TRANSMISSION</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string CountsSource
        {
            get
            {
                return GetString(VrDictionary.Tags.CountsSource);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.CountsSource, VR.CS, value);
            }
        }
        #region SeriesType
        /// <summary>
        /// <para>
        /// Describes type of Image Set.  May be multi-valued.
        /// </para>
        /// <para>
        /// Enumerated Values:
        /// </para>
        /// <list type="">
        /// <item>REPROJECTION</item>
        /// <item>STATIC</item>
        /// <item>DYNAMIC</item>
        /// <item>CARDIAC_GATED</item>
        /// <item>RESPIRATORY_GATED</item>
        /// </list>
        /// </summary>
        /// <value>StringList</value>
        public StringList SeriesType
        {
            get
            {
                // Reading adds an empty CS element when none exists, so the element list holds
                // SeriesType after any read, even if no value is ever added. The returned list is
                // built over that element.
                if (!elist.Exists(VrDictionary.Tags.SeriesType))
                    elist.Add(new Element(VrDictionary.Tags.SeriesType, VR.CS));
                return new StringList(this.elist.Get(VrDictionary.Tags.SeriesType));
            }
        }
        #endregion SeriesType
        /// <summary>
        /// The indicator of the reprojection method used. Only present if Modality = ‘PT’ and Series Type (0054,0005) Value 1 is “REPROJECTION”
        /// Valid values include:
        /// <list type="">
        /// <item>2D_SINGLE_SLICE</item>
        /// <item>2D_MULTI_SLICE</item>
        /// <item>3D</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string ReprojectionMethod
        {
            get
            {
                return GetString(VrDictionary.Tags.ReprojectionMethod);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ReprojectionMethod, VR.CS, value);
            }
        }
        /// <summary>
        /// Number of RR Intervals. Only present if Modality = ‘PT’ and Series Type (0054,0005) Value 1 = “GATED”. 
        /// One or both of R-R Interval Time Vector (0054,0061) or Number of Time Slots (0054,0071) shall be sent
        /// </summary>
        /// <value>int</value>
        public int NumberOfRRIntervals
        {
            get
            {
                // Stored as an unsigned short and widened to int on read.
                return GetUShort(VrDictionary.Tags.NumberOfRRIntervals);
            }
            set
            {
                // The cast to short keeps only the low 16 bits: 65535 is passed on as -1, and
                // 70000 as 4464.
                SetUShort(VrDictionary.Tags.NumberOfRRIntervals, (short)value);
            }
        }
        /// <summary>
        /// Number of Time Slots. Only present if Modality = ‘PT’ and Series Type (0054,0005) Value 1 is “GATED”.
        /// </summary>
        /// <value>int</value>
        public int NumberOfTimeSlots
        {
            get
            {
                return GetUShort(VrDictionary.Tags.NumberOfTimeSlots);
            }
            set
            {
                // Same 16-bit cast as the other counts: values above 65535 lose their high bits
                // before storing.
                SetUShort(VrDictionary.Tags.NumberOfTimeSlots, (short)value);
            }
        }
        /// <summary>
        /// Number of Time Slices. Only present if Modality = ‘PT’ and Series Type (0054,0005) Value 1 is “DYNAMIC”.
        /// </summary>
        /// <value>int</value>
        public int NumberOfTimeSlices
        {
            get
            {
                return GetUShort(VrDictionary.Tags.NumberOfTimeSlices);
            }
            set
            {
                // Same 16-bit cast: 70000 is passed on as 4464.
                SetUShort(VrDictionary.Tags.NumberOfTimeSlices, (short)value);
            }
        }
        /// <summary>
        /// The number of slices in a reprojection image, which may be different from the Number of Slices (0054,0081) used for tomographic reconstruction.
        /// </summary>
        /// <value>int</value>
        public int NumberOfSlices
        {
            get
            {
                return GetUShort(VrDictionary.Tags.NumberOfSlices);
            }
            set
            {
                // Same 16-bit cast. Reprojection slice counts above 65535 do not survive.
                SetUShort(VrDictionary.Tags.NumberOfSlices, (short)value);
            }
        }
        #region CorrectedImage
        /// <summary>
        /// Image corrections that have been applied in the reconstruction process.
        /// May be multi-valued. Zero or one value may be present for each correction type.
        /// <para>
        /// Enumerated Values:
        /// </para>
        /// <list type="">
        /// <item>NONE</item>
        /// <item>NORM</item>
        /// <item>DTIM</item>
        /// <item>DIFF</item>
        /// <item>NRGY</item>
        /// <item>LINR</item>
        /// <item>GEOM</item>
        /// <item>EVTS</item>
        /// <item>ACV</item>
        /// <item>NDUR</item>
        /// <item>EAMF</item>
        /// <item>RAMLA</item>
        /// <item>FILT</item>
        /// <item>TOF</item>
        /// <item>SCAT</item>
        /// <item>ATTN</item>
        /// <item>ASYM</item>
        /// <item>DEAD</item>
        /// </list>
        /// </summary>
        /// <value>StringList</value>
        public StringList CorrectedImage
        {
            get
            {
                // Reading adds an empty CS element when absent, so the tag appears in the list
                // after any read. Several correction codes may be held as separate values.
                if (!elist.Exists(VrDictionary.Tags.CorrectedImage))
                    elist.Add(new Element(VrDictionary.Tags.CorrectedImage, VR.CS));
                return new StringList(this.elist.Get(VrDictionary.Tags.CorrectedImage));
            }
        }
        #endregion CorrectedImage
        /// <summary>
        /// The Corrections Method used to correct for random coincidences.
        /// Only present if CORR(2) has a value (=DIFF)
        /// </summary>
        /// <value>string</value>
        public string RandomsCorrectionMethod
        {
            get
            {
                return GetString(VrDictionary.Tags.RandomsCorrectionMethod);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // CS here, so the method is a short code. The attenuation method below uses LO
                // instead.
                SetString(VrDictionary.Tags.RandomsCorrectionMethod, VR.CS, value);
            }
        }
        /// <summary>
        /// Describes which method or methods were used to correct for attenuation.
        /// Only present if CORR(3) has a value (=ATTN)
        /// </summary>
        /// <value>string</value>
        public string AttenuationCorrectionMethod
        {
            get
            {
                return GetString(VrDictionary.Tags.AttenuationCorrectionMethod);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // LO rather than CS, so a longer free-text description of one or more methods
                // fits.
                SetString(VrDictionary.Tags.AttenuationCorrectionMethod, VR.LO, value);
            }
        }
        /// <summary>
        /// Describes which method or methods were used to correct for scatter.
        /// Only present if CORR(4) has a value (=SCAT)
        /// </summary>
        /// <value>string</value>
        public string ScatterCorrectionMethod
        {
            get
            {
                return GetString(VrDictionary.Tags.ScatterCorrectionMethod);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ScatterCorrectionMethod, VR.CS, value);
            }
        }
        /// <summary>
        /// Describes which corrections for radioactive decay were applied.
        /// Only present if CORR(1) has a value (=NORM or DTIM)
        /// </summary>
        /// <value>string</value>
        public string DecayCorrection
        {
            get
            {
                return GetString(VrDictionary.Tags.DecayCorrection);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // CS code describing which decay corrections were applied.
                SetString(VrDictionary.Tags.DecayCorrection, VR.CS, value);
            }
        }
        /// <summary>
        /// Diameter of the scan field, in mm.
        /// </summary>
        /// <value>decimal</value>
        public decimal ReconstructionDiameter
        {
            get
            {
                // Diameter in mm, read as a decimal from the stored text.
                return GetDecimal(VrDictionary.Tags.ReconstructionDiameter);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.ReconstructionDiameter, value);
            }
        }
        #region ConvolutionKernel
        /// <summary>
        /// Name of the algorithm used to reconstruct the image data.
        /// May be multi-valued.
        /// <para>
        /// Enumerated Values:
        /// </para>
        /// <list type="">
        /// <item>RAW</item>
        /// <item>LPH</item>
        /// <item>HPH</item>
        /// </list>
        /// </summary>
        /// <value>StringList</value>
        public StringList ConvolutionKernel
          {
              get
              {
                  // Created as SH rather than CS, so kernel names are short strings and not
                  // limited to code characters. Reading adds the element when absent.
                  if (!elist.Exists(VrDictionary.Tags.ConvolutionKernel))
                      elist.Add(new Element(VrDictionary.Tags.ConvolutionKernel, VR.SH));
                  return new StringList(this.elist.Get(VrDictionary.Tags.ConvolutionKernel));
              }
          }
        #endregion ConvolutionKernel
        /// <summary>
        /// The type of reconstruction used.
        /// Valid values include:
        /// <list type="">
        /// <item>MLEM</item>
        /// <item>FBP</item>
        /// <item>FOURIER</item>
        /// <item>OSEM</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string ReconstructionMethod
        {
            get
            {
                return GetString(VrDictionary.Tags.ReconstructionMethod);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ReconstructionMethod, VR.LO, value);
            }
        }
        /// <summary>
        /// An indication of the nature of the Detector Lines of Response used in the reconstruction process (i.e. prompt, smoothed, random subtracted, or normalized).
        /// The response function used for normalization shall be in a different series.
        /// Valid values include:
        /// <list type="">
        /// <item>PROMPT</item>
        /// <item>PR+RSB</item>
        /// <item>COMPLETE</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string DetectorLinesOfResponseUsed
        {
            get
            {
                return GetString(VrDictionary.Tags.DetectorLinesOfResponseUsed);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.DetectorLinesOfResponseUsed, VR.LO, value);
            }
        }
        /// <summary>
        /// The nature of the start condition for the data acquisition.
        /// Valid values include:
        /// <list type="">
        /// <item>ECG TRIGGER</item>
        /// <item>FILL_BY_RADIOTRACER</item>
        /// <item>MANUAL</item>
        /// <item>OPERATOR</item>
        /// <item>ARRIVAL_BY_RADIOTRACER</item>
        /// <item>TIM</item>
        /// <item>TIME</item>
        /// <item>VERSATRIG</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string AcquisitionStartCondition
        {
            get
            {
                return GetString(VrDictionary.Tags.AcquisitionStartCondition);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.AcquisitionStartCondition, VR.CS, value);
            }
        }
        /// <summary>
        /// Data associated with the start condition and with meaning depending on the start condition.
        /// </summary>
        /// <value>int</value>
        public int AcquisitionStartConditionData
        {
            get
            {
                // Integer whose meaning depends on AcquisitionStartCondition. The two must be read
                // together.
                return GetInteger(VrDictionary.Tags.AcquisitionStartConditionData);
            }
            set
            {
                SetInteger(VrDictionary.Tags.AcquisitionStartConditionData, value);
            }
        }
        /// <summary>
        /// The nature of the termination condition for the data acquisition.
        /// Valid values include:
        /// <list type="">
        /// <item>CTS (Total Counts)</item>
        /// <item>LENGTH (Acquisition Time)</item>
        /// <item>MANUAL (Acquisition Time)</item>
        /// <item>NO END</item>
        /// <item>OPERATOR</item>
        /// <item>ROI (Region of Interest)</item>
        /// <item>TIM</item>
        /// <item>VERSATRIG</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string AcquisitionTerminationCondition
        {
            get
            {
                return GetString(VrDictionary.Tags.AcquisitionTerminationCondition);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.AcquisitionTerminationCondition, VR.CS, value);
            }
        }
        /// <summary>
        /// Data associated with the termination condition and with meaning depending on the termination condition.
        /// </summary>
        /// <value>int</value>
        public int AcquisitionTerminationConditionData
        {
            get
            {
                // Integer whose meaning depends on AcquisitionTerminationCondition, for example a
                // count total or a time length.
                return GetInteger(VrDictionary.Tags.AcquisitionTerminationConditionData);
            }
            set
            {
                SetInteger(VrDictionary.Tags.AcquisitionTerminationConditionData, value);
            }
        }
        /// <summary>
        /// Shape of the active area of the field of view indicator.
        /// Valid values include:
        /// <list type="">
        /// <item>RECTANGULAR</item>
        /// <item>HEXAGONAL</item>
        /// <item>CIRCULAR</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string FieldOfViewShape
        {
            get
            {
                return GetString(VrDictionary.Tags.FieldOfViewShape);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // CS shape code. FieldOfViewDimensions is expected alongside it for RECTANGULAR or
                // HEXAGONAL.
                SetString(VrDictionary.Tags.FieldOfViewShape, VR.CS, value);
            }
        }
        #region FieldOfViewDimensions
        /// <summary>
        /// Dimensions of the active area of the field of view indicator in cm.
        /// Shall be present if Field of View Shape (0054,1101) = RECTANGULAR or HEXAGONAL.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Defined Terms:
        /// </para>
        /// <list type="">
        /// <item>Value 1: AXIAL</item>
        /// <item>Value 2: TRANSAXIAL</item>
        /// </list>
        /// </remarks>
        /// <value>IntegerList</value>
        public IntegerList FieldOfViewDimensions
        {
            get
            {
                // Created as IS, so both dimensions are whole centimetres. Value 1 is axial and
                // value 2 is transaxial.
                if (!elist.Exists(VrDictionary.Tags.FieldOfViewDimensions))
                    elist.Add(new Element(VrDictionary.Tags.FieldOfViewDimensions, VR.IS));
                return new IntegerList(this.elist.Get(VrDictionary.Tags.FieldOfViewDimensions));
            }
        }
        #endregion FieldOfViewDimensions
        /// <summary>
        /// The angle between the measured tilt position and the nominal tilt position, in degrees.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Notes:
        /// </para>
        /// <list type="">
        /// <item>1. <i>The detector tilt angle is determined in the same sense as gantry tilt angle (see TC 11, CP266), but is more accurate, with higher precision.</i></item>
        /// <item>2. <i>Gantry Detector Tilt = Angle measured - Angle defined.</i></item>
        /// <item>3. <i>A positive tilt angle indicates a ”rise” from the patient’s head to his feet.</i></item>
        /// <item>4. <i>If a ”zero” tilt angle is defined by a coordinate transformation, the value of this attribute may still be non-zero if the gantry is imperfectly molded to this “zero” coordinate system. For instance, tilt angle may be measured by the accelerometer and a slight error may be introduced.</i></item>
        /// <item>(Note: From DICOM PS 3.3)</item>
        /// </list>
        /// </remarks>
        /// <value>decimal</value>
        public decimal GantryDetectorTilt
        {
            get
            {
                // Signed degrees: positive means a rise from head to feet, and zero is the nominal
                // position.
                return GetDecimal(VrDictionary.Tags.GantryDetectorTilt);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.GantryDetectorTilt, value);
            }
        }
        /// <summary>
        /// The angle between the measured slew position and the nominal slew position, in degrees.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Notes:
        /// </para>
        /// <list type="">
        /// <item>1. <i>The detector slew angle is determined in the same sense as the gantry slew angle (see TC 11, CP 266), but is more accurate, with higher precision.</i></item>
        /// <item>2. <i>Gantry Detector Slew = Angle measured - Angle defined.</i></item>
        /// <item>3. <i>A positive slew angle indicates a “rise” as seen from the patient’s right side towards his left side.</i></item>
        /// <item>4. <i>If a ”zero” slew angle is defined by a coordinate transformation, the value of this attribute may still be non-zero if the gantry is imperfectly mounted to this “zero” coordinate system. For instance, slew angle may be measured by the accelerometer and a slight error may be introduced.</i></item>
        /// <item>(Note: From DICOM PS 3.3)</item>
        /// </list>
        /// </remarks>
        /// <value>decimal</value>
        public decimal GantryDetectorSlew
        {
            get
            {
                // Signed degrees: positive means a rise from the patient's right toward the left.
                return GetDecimal(VrDictionary.Tags.GantryDetectorSlew);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.GantryDetectorSlew, value);
            }
        }
        /// <summary>
        /// The pattern of detector motion during acquisition.
        /// Valid values include:
        /// <list type="">
        /// <item>STEP AND SHOOT</item>
        /// <item>CONTINUOUS</item>
        /// <item>ACQ_MOTION</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string TypeOfDetectorMotion
        {
            get
            {
                return GetString(VrDictionary.Tags.TypeOfDetectorMotion);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TypeOfDetectorMotion, VR.CS, value);
            }
        }
        /// <summary>
        /// Type of camera-mounted collimator.
        /// Valid values include:
        /// <list type="">
        /// <item>PARALLEL</item>
        /// <item>CONVERGING</item>
        /// <item>DIVERGING</item>
        /// <item>PINHOLE</item>
        /// </list>
        /// </summary>
        /// <value>string</value>
        public string CollimatorType
        {
            get
            {
                return GetString(VrDictionary.Tags.CollimatorType);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.CollimatorType, VR.CS, value);
            }
        }
        /// <summary>
        /// The geometry factors specified by the vendor or the user for a pre-defined collimator type identified in  Collimator Type.
        /// </summary>
        /// <value>string</value>
        public string CollimatorGridName
        {
            get
            {
                return GetString(VrDictionary.Tags.CollimatorGridName);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.CollimatorGridName, VR.SH, value);
            }
        }
        /// <summary>
        /// The angular acceptance of the detector in axial  planes, in degrees.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Note:
        /// </para>
        /// <list type="">
        /// <item><i>The angular acceptance is defined for a pair of co-linear detector elements.  It represents the maximum angle between any oblique line of response through those detector elements parallel to the axial plane.</i></item>
        /// </list>
        /// </remarks>
        /// <value>decimal</value>
        public decimal AxialAcceptance
        {
            get
            {
                // Degrees, read as a decimal.
                return GetDecimal(VrDictionary.Tags.AxialAcceptance);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.AxialAcceptance, value);
            }
        }
        #region AxialMash
        /// <summary>
        /// The axial dimension of a group of detector elements which are summed together electronically and used as a single detector or the number of block detectors summed together in an axial direction.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <i>Note: In general not all axial and transaxial combinations are summable. This description assumes that it is. If not, this should be repeated to describe the individual sets of summable detectors.</i>
        /// </para>
        /// <para>
        /// Defined Terms:
        /// </para>
        /// <list type="">
        /// <item>Value 1: AXIAL</item>
        /// <item>Value 2: TRANSAXIAL</item>
        /// </list>
        /// </remarks>
        /// <value>IntegerList</value>
        public IntegerList AxialMash
        {
            get
            {
                // Despite the name, two IS values are held: axial first, then transaxial. Reading
                // adds the element when absent.
                if (!elist.Exists(VrDictionary.Tags.AxialMash))
                    elist.Add(new Element(VrDictionary.Tags.AxialMash, VR.IS));
                return new IntegerList(this.elist.Get(VrDictionary.Tags.AxialMash));
            }
        }
        #endregion AxialMash
        /// <summary>
        /// The transaxial dimension of a group of detector elements which are summed together electronically and used as a single detector or the number of block detectors summed together in a transaxial direction.
        /// </summary>
        /// <value>int</value>
        public int TransverseMash
        {
            get
            {
                // Single integer for the transaxial grouping.
                return GetInteger(VrDictionary.Tags.TransverseMash);
            }
            set
            {
                SetInteger(VrDictionary.Tags.TransverseMash, value);
            }
        }
        #region DetectorElementSize
        /// <summary>
        /// The nominal angular view of a detector element or group of mashed detector elements.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The nominal angular view of a detector element or group of mashed detector elements. For mashed detectors this is different from the actual physical size.
        /// </para>
        /// <para>
        /// Defined Terms:
        /// </para>
        /// <list type="">
        /// <item>Value 1: AXIAL</item>
        /// <item>Value 2: TRANSAXIAL</item>
        /// </list>
        /// </remarks>
        /// <value>DecimalList</value>
        public DecimalList DetectorElementSize
        {
            get
            {
                // Created as DS, so sizes may be fractional. Value 1 is axial and value 2 is
                // transaxial.
                if (!elist.Exists(VrDictionary.Tags.DetectorElementSize))
                    elist.Add(new Element(VrDictionary.Tags.DetectorElementSize, VR.DS));
                return new DecimalList(this.elist.Get(VrDictionary.Tags.DetectorElementSize));
            }
        }
        #endregion DetectorElementSize
        /// <summary>
        /// The witdh of the coincidence window, in ns.
        /// </summary>
        /// <value>decimal</value>
        public decimal CoincidenceWindowWidth
        {
            get
            {
                // Nanoseconds, read as a decimal.
                return GetDecimal(VrDictionary.Tags.CoincidenceWindowWidth);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.CoincidenceWindowWidth, value);
            }
        }
        /// <summary>
        /// Sequence of the energy windows used for the acquisition.
        /// </summary>
        /// <value>ReferencedInstanceIOD</value>
        public ReferencedInstanceIOD EnergyWindowRangeSequence
        {
            get
            {
                // Read-only. Unlike the list properties here, this getter adds no element itself.
                return GetReferencedInstanceIOD(VrDictionary.Tags.EnergyWindowRangeSequence);
            }
        }
        /// <summary>
        /// The lower limit of the energy window, in keV.
        /// </summary>
        /// <value>decimal</value>
        public decimal EnergyWindowLowerLimit
        {
            get
            {
                // keV. Nothing here keeps the lower limit below EnergyWindowUpperLimit.
                return GetDecimal(VrDictionary.Tags.EnergyWindowLowerLimit);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.EnergyWindowLowerLimit, value);
            }
        }
        /// <summary>
        /// The upper limit of the energy window, in keV.
        /// </summary>
        /// <value>decimal</value>
        public decimal EnergyWindowUpperLimit
        {
            get
            {
                return GetDecimal(VrDictionary.Tags.EnergyWindowUpperLimit);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.EnergyWindowUpperLimit, value);
            }
        }
        #region SecondaryCountsType
        /// <summary>
        /// Describes the nature of the correction used to estimate the number and spatial distribution of secondary counts in multi-valued Series (0054,0016).
        /// Specifically, Secondary Counts Acquisition Type to indicate the method of background counting and subtraction and Secondary Counts Recording to indicate the method for recording the secondary counts.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <i>
        /// <b>Notes:</b> There are a number of different possible correction schemes. This attribute helps to identify for later quantification calculations, among other things, the quantity represented.
        /// </i>
        /// </para>
        /// <para>
        /// Defined terms:
        /// </para>
        /// <list type="">
        /// <item>Value 1: NONE</item>
        /// <item>Value 2: SUPT - Subtracted from singles counts</item>
        /// <item>Value 3: SUPE - Short Prompt (65I nsec) removed in singles</item>
        /// <item>Value 4: SUPV - Derived from side acceptance</item>
        /// <item>Value 5: SUPP - Derived from input coincidences</item>
        /// <item>Value 6: SUBTRACT - From random coincidences</item>
        /// <item>Value 7: PROMPT - Used as prompt coincidences</item>
        /// </list>
        /// </remarks>
        /// <value>StringList</value>
        public StringList SecondaryCountsType
        {
            get
            {
                // Reading adds an empty CS element when absent. Each secondary-count scheme is
                // held as a separate value.
                if (!elist.Exists(VrDictionary.Tags.SecondaryCountsType))
                    elist.Add(new Element(VrDictionary.Tags.SecondaryCountsType, VR.CS));
                return new StringList(this.elist.Get(VrDictionary.Tags.SecondaryCountsType));
            }
        }
        #endregion SecondaryCountsType
        #endregion // Public Properties
    }
}
