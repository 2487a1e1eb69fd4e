using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// The US image pixel data.
    /// </summary>
    /// <remarks>
    /// US Image Module Attributes pg708
    /// </remarks>
    public sealed class USImageModuleIOD : IODLegacy
    {
        /// <summary>
        /// Initialize a new instance of the USImageModuleIOD class.
        /// </summary>
        public USImageModuleIOD()
            : base()
        {
        }

        /// <summary>
        /// Initialize a new instance of the USImageModuleIOD specifying
        /// an element list for this module.
        /// </summary>
        /// <param name="el">the element list containing the data for US image pixel.</param>
        public USImageModuleIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Samples per pixel
        /// </summary>
        public int SamplesPerPixel
        {
            get { return GetUShort(VrDictionary.Tags.SamplesPerPixel); }
            set { SetUShort(VrDictionary.Tags.SamplesPerPixel, value); }
        }

        /// <summary>
        /// Photometric interpretation.
        /// </summary>
        public string PhotometricInterpretation
        {
            get { return GetString(VrDictionary.Tags.PhotometricInterpretation); }
            set
            {
                if( value == null )
                {
                    throw new ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
            }
        }

        /// <summary>
        /// Number of bits to allocate for each pixel sample
        /// </summary>
        public int BitsAllocated
        {
            get { return GetUShort(VrDictionary.Tags.BitsAllocated); }
            set
            {
                // Only 8, 16 or 32 are accepted; any other width throws before the tag is touched.
                if (value != 8 && value != 16 && value != 32)
                {
                    throw new System.ArgumentException(" Invalid argument");
                }

                SetUShort(VrDictionary.Tags.BitsAllocated, value);
                // Runs after the width is stored, so the pixel data VR is derived from the new
                // value.
                UpdatePixelDataVr();
            }
        }

        /// <summary>
        /// Number of bits to represent each pixel sample
        /// </summary>
        public int BitsStored
        {
            get { return GetUShort(VrDictionary.Tags.BitsStored); }
            set { SetUShort(VrDictionary.Tags.BitsStored, value); }
        }

        /// <summary>
        /// High bit for each pixel sample
        /// </summary>
        public int HighBit
        {
            get { return GetUShort(VrDictionary.Tags.HighBit); }
            set { SetUShort(VrDictionary.Tags.HighBit, value); }
        }

        /// <summary>
        /// Planar configuration
        /// </summary>
        public int PlanarConfiguration
        {
            get { return GetUShort(VrDictionary.Tags.PlanarConfiguration); }
            set { SetUShort(VrDictionary.Tags.PlanarConfiguration, value); }
        }

        /// <summary>
        /// Pixel representation
        /// </summary>
        public int PixelRepresentation
        {
            get { return GetUShort(VrDictionary.Tags.PixelRepresentation); }
            set { SetUShort(VrDictionary.Tags.PixelRepresentation, value); }
        }

        /// <summary>
        /// Frame increment pointer; the tag is added if it is absent.
        /// </summary>
        public TagList FrameIncrementPointer
        {
            get
            {
                // Reading this property adds an empty AT element when absent, so a plain read
                // changes the data set.
                if( ! elist.Exists(VrDictionary.Tags.FrameIncrementPointer) )
                {
                    elist.Add(new Element(VrDictionary.Tags.FrameIncrementPointer, VR.AT));
                }

                return new TagList(elist.Get(VrDictionary.Tags.FrameIncrementPointer));
            }
        }

        /// <summary>
        /// Return an M1.1 IOD for image type.
        /// </summary>
        public ImageTypeIOD ImageType
        {
            get
            {
                // A read inserts an empty ImageType element if none exists; reading alone
                // therefore alters what is written out.
                if( ! elist.Exists(VrDictionary.Tags.ImageType))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
                }

                return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
            }
        }

        /// <summary>
        /// Get or set whether or not lossy image compression was used on an image.
        /// </summary>
        public bool LossyImageCompression
        {
            get 
            {
                // Only the last character counts: "01" and "1" read as true, "00", "0" and an
                // empty value as false.
                if (GetString(VrDictionary.Tags.LossyImageCompression).Trim().ToUpper().EndsWith("1"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (value)
                {
                    // The setter always writes two-digit forms, which the getter's
                    // trailing-character test reads back correctly.
                    SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "01");
                }
                else
                {
                    SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "00");
                }
            }
        }

        /// <summary>
        /// Get or set the number of stages from touch user interface.
        /// </summary>
        public int NumberOfStages
        {
            get { return GetInteger(VrDictionary.Tags.NumberOfStages); }
            set { SetInteger(VrDictionary.Tags.NumberOfStages, value); }
        }
        /// <summary>
        /// Get or set the number of views in a stage from touch user interface.
        /// </summary>
        public int NumberOfViewsInStage
        {
            get { return GetInteger(VrDictionary.Tags.NumberOfViewsInStage); }
            set { SetInteger(VrDictionary.Tags.NumberOfViewsInStage, value); }
        }
        /// <summary>
        /// Get the cardiac synchronization times. The time from the previous
        /// R-wave to the acquisition start time, the peak of the current 
        /// R-wave, and the time following the acquisition end time to the
        /// next R-wave.  Required if captured during a cardiac sequence.
        /// </summary>
        public FloatList RWaveTimeVector
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.RWaveTimeVector))
                    elist.Add(new Element(VrDictionary.Tags.RWaveTimeVector, VR.FL));
                return new FloatList(elist.Get(VrDictionary.Tags.RWaveTimeVector));
            }
        }
        /// <summary>
        /// Get or set the ultrasound color data present
        /// </summary>
        public bool UltrasoundColorDataPresent
        {
            // Any nonzero stored value reads as true, while the setter only ever writes 0 or 1.
            get { return GetUShort(VrDictionary.Tags.UltrasoundColorDataPresent) > 0; }
            set 
            {
                ushort val = 0;
                if (value)
                    val = 1;
                SetUShort(VrDictionary.Tags.UltrasoundColorDataPresent, val); 
            }
        }
        /// <summary>
        /// Get the referenced overlay sequence.
        /// </summary>
        public ReferencedInstanceIOD ReferencedOverlaySequence
        {
            // Uses the retired overlay sequence tag.
            get { return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedOverlaySequenceRetired); }
        }
        /// <summary>
        /// Get the referenced curve sequence.
        /// </summary>
        public ReferencedInstanceIOD ReferencedCurveSequence
        {
            get { return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedCurveSequenceRetired); }
        }

        /// <summary>
        /// Get or set the name or description of the stage the touch UI was in
        /// when the image was acquired.
        /// </summary>
        public string StageName
        {
            get { return GetString(VrDictionary.Tags.StageName); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.StageName, VR.SH, value);
            }
        }

        /// <summary>
        /// Get the stage code sequence that indicates the name or description of the stage
        /// the touch UI was in when the image was acquired.
        /// </summary>
        public CodeSequenceMacroIOD StageCodeSequence
        {
            get
            {
                // Reading creates an empty sequence element when missing, so an empty stage code
                // sequence can end up in the output.
                if (! elist.Exists( VrDictionary.Tags.StageCodeSequence ))
                    elist.Add(new Element(VrDictionary.Tags.StageCodeSequence, VR.SQ));

                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.StageCodeSequence));
            }
        }
        /// <summary>
        /// Get or set the stage from the touch user UI.
        /// </summary>
        public int StageNumber
        {
            get { return GetInteger(VrDictionary.Tags.StageNumber); }
            set { SetInteger(VrDictionary.Tags.StageNumber, value); }
        }
        /// <summary>
        /// Get or set the view name the touch UI was in when the image was captured.
        /// </summary>
        public string ViewName
        {
            get { return GetString(VrDictionary.Tags.ViewName); }
            set 
            {
                if( value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ViewName, VR.SH, value); 
            }
        }
        /// <summary>
        /// Get or set the view number from the touch UI when the image was captured.
        /// </summary>
        public int ViewNumber
        {
            get { return GetInteger(VrDictionary.Tags.ViewNumber); }
            set { SetInteger(VrDictionary.Tags.ViewNumber, value); }
        }
        /// <summary>
        /// Get or set the number of ultrasound timers.
        /// </summary>
        public int NumberOfEventTimers
        {
            get { return GetInteger(VrDictionary.Tags.NumberOfEventTimers); }
            set { SetInteger(VrDictionary.Tags.NumberOfEventTimers, value); }
        }
        /// <summary>
        /// Get the time (in seconds) the ultrasound timers have elapsed since 
        /// the ultrasound exam was started.
        /// </summary>
        public DecimalList EventElapsedTimes
        {
            get
            {
                // Added as an empty DS element when absent; entries pair by index with
                // EventTimerNames, with nothing here keeping the counts equal.
                if (!elist.Exists(VrDictionary.Tags.EventElapsedTimes))
                    elist.Add(new Element(VrDictionary.Tags.EventElapsedTimes, VR.DS));

                return new DecimalList(elist.Get(VrDictionary.Tags.EventElapsedTimes));
            }
        }
        /// <summary>
        /// Get the name of the US timers.
        /// </summary>
        public StringList EventTimerNames
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.EventTimerNames))
                    elist.Add(new Element(VrDictionary.Tags.EventTimerNames, VR.LO));

                return new StringList(elist.Get(VrDictionary.Tags.EventTimerNames));
            }
        }
        /// <summary>
        /// Get the view code sequence - Used to record c0 and c1 information for a secondary image.
        /// </summary>
        public ViewCodeSequenceIOD ViewCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ViewCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.ViewCodeSequence, VR.SQ));

                return new ViewCodeSequenceIOD(elist.Get(VrDictionary.Tags.ViewCodeSequence));
            }
        }
        /// <summary>
        /// Get the anatomic regions that are visualized in this image.
        /// </summary>
        public AnatomicRegionSequenceIOD AnatomicRegionSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AnatomicRegionSequence))
                    elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));

                return new AnatomicRegionSequenceIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
            }
        }
        /// <summary>
        /// Get the main anatomic structures that are intentionally being imaged.
        /// </summary>
        public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));

                return new PrimaryAnatomicStructureSequenceIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
            }
        }
        /// <summary>
        /// Get or set the acquisition date and time of this image.
        /// </summary>
        public DateTime AcquisitionDateTime
        {
            get { return GetDateTime(VrDictionary.Tags.AcquisitionDateTime); }
            set { SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value); }
        }
        /// <summary>
        /// Get or set the time of the image, expressed in seconds after the Cardiac Trigger
        /// Delay Time (0018, 1066) of the Cardiac Synchronization associated with the image,
        /// in the cinematic sequence of images from which the image is taken.
        /// 
        /// Note: the intention is to allow reconstruction of the time sequence in a manner
        /// similar to that used by human cardiologists. A float would suffice for this element,
        /// but the standard published a decimal.
        /// </summary>
        public decimal TriggerTime
        {
            get { return GetDecimal(VrDictionary.Tags.TriggerTime); }
            set { SetDecimal(VrDictionary.Tags.TriggerTime, value); }
        }
        /// <summary>
        /// Get or set the average Cardiac Trigger Delay Time in milliseconds.
        /// </summary>
        public int NominalInterval
        {
            get { return GetInteger(VrDictionary.Tags.NominalInterval); }
            set { SetInteger(VrDictionary.Tags.NominalInterval, value); }
        }
        /// <summary>
        /// Get or set whether or not reject has been enabled in the Cardiac Synchronization.
        /// </summary>
        public bool BeatRejectionFlag
        {
            get
            {
                // Only "YES" in any case, with spaces trimmed, reads as true; "Y", "NO" or an
                // empty value read as false.
                if (GetString(VrDictionary.Tags.BeatRejectionFlag).Trim().ToUpper() == "YES")
                    return true;
                return false;
            }
            set
            {
                string val = value ? "YES" : "NO";
                // Writes by adding an element directly instead of a Set call; the value is always
                // "YES" or "NO".
                elist.Add(new Element(VrDictionary.Tags.BeatRejectionFlag, VR.CS, val));
            }
        }

        /// <summary>
        /// Get or set the minimum allowable Rwave-to-Rwave interval for averaging
        /// in milliseconds.
        /// </summary>
        public int LowRRValue
        {
            get { return GetInteger(VrDictionary.Tags.LowRRValue); }
            set { SetInteger(VrDictionary.Tags.LowRRValue, value); }
        }
        /// <summary>
        /// Get or set the maximum allowable Rwave-to-Rwave interval for averaging
        /// in milliseconds.
        /// </summary>
        public int HighRRValue
        {
            get { return GetInteger(VrDictionary.Tags.HighRRValue); }
            set { SetInteger(VrDictionary.Tags.HighRRValue, value); }
        }

        /// <summary>
        /// Get or set the patient's heart rate.
        /// </summary>
        public int HeartRate
        {
            get { return GetInteger(VrDictionary.Tags.HeartRate); }
            set { SetInteger(VrDictionary.Tags.HeartRate, value); }
        }
        /// <summary>
        /// Get or set whether or not recording interval was gated, triggered, or
        /// looped.
        /// </summary>
        /// <remarks>
        /// GATED: the recording interval is gated with a fixed time (user) from the
        /// ECG R-wave trigger.
        /// TRIGGERED: acquisition data collected only during a fixed time (user) from
        /// the ECG R-wave trigger using the X-ray ON trigger.
        /// LOOPED: the acquisition data collected is asynchronous from the cardiac cycle.
        /// </remarks>
        public string IVUSAcquisition
        {
            get { return GetString(VrDictionary.Tags.IvusAcquisition); }
            set { 
                if( value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.IvusAcquisition, VR.CS, value); 
            }
        }
        /// <summary>
        /// Get or set the IVUS pullback rate.
        /// </summary>
        public decimal IVUSPullbackRate
        {
            get { return GetDecimal(VrDictionary.Tags.IvusPullbackRate); }
            set { SetDecimal(VrDictionary.Tags.IvusPullbackRate, value); }
        }
        /// <summary>
        /// Get or set the IVUS gated frame rate in milliseconds.
        /// </summary>
        /// <remarks>
        /// This attribute is only used if values of the Acquisition Mode or IVUS Acquisition are 
        /// 
        /// * GATED or 
        /// * TRIGGERED.
        /// 
        /// </remarks>
        public decimal IVUSGatedRate
        {
            get { return GetDecimal(VrDictionary.Tags.IvusGatedRate); }
            set { SetDecimal(VrDictionary.Tags.IvusGatedRate, value); }
        }

        /// <summary>
        /// Get or set the IVUS pullback start frame number.
        /// </summary>
        public int IVUSPullbackStartFrameNumber
        {
            get { return GetInteger(VrDictionary.Tags.IvusPullbackStartFrameNumber); }
            set { SetInteger(VrDictionary.Tags.IvusPullbackStartFrameNumber, value); }
        }
        /// <summary>
        /// Get or set the IVUS pullback stop frame number.
        /// </summary>
        public int IVUSPullbackStopFrameNumber
        {
            get { return GetInteger(VrDictionary.Tags.IvusPullbackStopFrameNumber); }
            set { SetInteger(VrDictionary.Tags.IvusPullbackStopFrameNumber, value); }
        }
        /// <summary>
        /// Get the IVUS lesion number.
        /// </summary>
        public IntegerList LesionNumber
        {
            get
            {
                // Empty IS element is created when absent so callers can append lesion numbers to
                // the returned list.
                if (!elist.Exists(VrDictionary.Tags.LesionNumber))
                    elist.Add(new Element(VrDictionary.Tags.LesionNumber, VR.IS));
                return new IntegerList(elist.Get(VrDictionary.Tags.LesionNumber));
            }
        }

        /// <summary>
        /// Get the ablation power.
        /// </summary>
        /// <remarks>
        /// missing or contains a 1:1 correspondence with (0063,1015) Ablation Data
        /// index values
        /// </remarks>
        public StringList OutputPower
        {
            get
            {
                // Per the remarks, entries line up one to one with the ablation data index values
                // when present.
                if (!elist.Exists(VrDictionary.Tags.OutputPower))
                    elist.Add(new Element(VrDictionary.Tags.OutputPower, VR.SH));
                return new StringList(elist.Get(VrDictionary.Tags.OutputPower));
            }
        }
        /// <summary>
        /// Get the transducer information.
        /// </summary>
        /// <remarks>
        /// Indices:
        /// 1: transducer length in mm or pixels
        /// 2: transducer diameter in mm or pixels
        /// 3: transducer operating frequency in MHz
        /// 4: transducer application
        /// </remarks>
        public StringList TransducerData
        {
            get
            {
                // Empty LO element is added if missing; the remarks give the meaning of each
                // index, from 1 to 4.
                if (!elist.Exists(VrDictionary.Tags.TransducerData))
                    elist.Add(new Element(VrDictionary.Tags.TransducerData, VR.LO));
                return new StringList(elist.Get( VrDictionary.Tags.TransducerData) );
            }
        }
        /// <summary>
        /// Get or set the transducer type
        /// </summary>
        public string TransducerType
        {
            get { return GetString(VrDictionary.Tags.TransducerType); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TransducerType, VR.CS, value); 
            }
        }
        /// <summary>
        /// Get or set the distance from face of transducer to focal center in mm.
        /// </summary>
        public decimal FocusDepth
        {
            get { return GetDecimal(VrDictionary.Tags.FocusDepth); }
            set { SetDecimal(VrDictionary.Tags.FocusDepth, value); }
        }
        /// <summary>
        /// Get or set the name of the pre-acquisition processing function.
        /// Meaning of the pre-acquisition processing function to be defined by an implementation.
        /// </summary>
        public string PreProcessingFunction
        {
            // Backed by the ProcessingFunction tag, not a tag named for pre-processing.
            get { return GetString(VrDictionary.Tags.ProcessingFunction); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ProcessingFunction, VR.LO, value); 
            }
        }
        /// <summary>
        /// Get or set the mechanical index corresponding to current acoustic model.
        /// </summary>
        public decimal MechanicalIndex
        {
            get { return GetDecimal(VrDictionary.Tags.MechanicalIndex); }
            set { SetDecimal(VrDictionary.Tags.MechanicalIndex, value); }
        }
        /// <summary>
        /// Get or set the estimate of the ratio between the transmitted acoustic power and the power
        /// required to raise tissue temperature by 1 8C, for a bone located at an axial position within
        /// the tissue under examination corresponding to the focal plane of the acoustic beam.
        /// </summary>
        public decimal BoneThermalIndex
        {
            get { return GetDecimal(VrDictionary.Tags.BoneThermalIndex); }
            set { SetDecimal(VrDictionary.Tags.BoneThermalIndex, value); }
        }

        /// <summary>
        /// Get or set the estimate of the ratio between the transmitted acoustic power and the power
        /// required to raise tissue temperature by 1 8C, for a bone located at the surface of the tissue
        /// under examination.
        /// </summary>
        public decimal CranialThermalIndex
        {
            get { return GetDecimal(VrDictionary.Tags.CranialThermalIndex); }
            set { SetDecimal(VrDictionary.Tags.CranialThermalIndex, value); }
        }

        /// <summary>
        /// Get or set the estimate of the ratio between the transmitted acoustic power and the power
        /// required to raise tissue temperature by 1 8C for a nominal beam model which is constant
        /// with depth.
        /// </summary>
        public decimal SoftTissueThermalIndex
        {
            get { return GetDecimal(VrDictionary.Tags.SoftTissueThermalIndex); }
            set { SetDecimal(VrDictionary.Tags.SoftTissueThermalIndex, value); }
        }

        /// <summary>
        /// Get or set the estimate of the ratio between the transmitted acoustic power and the power
        /// required to raise tissue temperature by 1 8C for a soft tissue model, at an axial position of the soft
        /// tissue corresponding to the focal plane of the acoustic beam.
        /// </summary>
        public decimal SoftTissueFocusThermalIndex
        {
            get { return GetDecimal(VrDictionary.Tags.SoftTissueFocusThermalIndex); }
            set { SetDecimal(VrDictionary.Tags.SoftTissueFocusThermalIndex, value); }
        }

        /// <summary>
        /// Get or set the estimate of the ratio between the transmitted acoustic power and the power
        /// required to raise tissue temperature by 1 8C for a soft tissue model, at the surface of the soft
        /// tissue under examination.
        /// </summary>
        public decimal SoftTissueSurfaceThermalIndex
        {
            get { return GetDecimal(VrDictionary.Tags.SoftTissueSurfaceThermalIndex); }
            set { SetDecimal(VrDictionary.Tags.SoftTissueSurfaceThermalIndex, value); }
        }
        /// <summary>
        /// Get or set the maximum depth of the scan from the face of the transducer to the farthest reaches
        /// to the scan volume in mm centimeters at maximum sensitivity.
        /// </summary>
        public int DepthOfScanField
        {
            get { return GetInteger(VrDictionary.Tags.DepthOfScanField); }
            set { SetInteger(VrDictionary.Tags.DepthOfScanField, value); }
        }

        /// <summary>
        /// Get the transformation matrix shall be used to transform coordinates of the
        /// pixels of the image as recorded within the dataset into coordinates of the image as
        /// displayed.
        /// </summary>
        public DecimalList ImageTransformationMatrix
        {
            get
            {
                // Uses the class's own Exists rather than elist.Exists; a missing tag is created
                // empty as DS.
                if (!Exists(VrDictionary.Tags.ImageTransformationMatrix))
                    elist.Add(new Element(VrDictionary.Tags.ImageTransformationMatrix, VR.DS));
                return new DecimalList(elist.Get(VrDictionary.Tags.ImageTransformationMatrix));
            }
        }
        /// <summary>
        /// The translation vector shall be added to the transformed coordinates of the pixels 
        /// of the image as recorded within the dataset into coordinates of the image as displayed
        /// after the rotation matrix has been applied.
        /// </summary>
        public DecimalList ImageTranslationVector
        {
            get
            {
                // Apply after the transformation matrix: displayed point is the matrix times the
                // stored point, plus this vector.
                if (!Exists(VrDictionary.Tags.ImageTranslationVector))
                    elist.Add(new Element(VrDictionary.Tags.ImageTranslationVector, VR.DS));
                return new DecimalList(elist.Get(VrDictionary.Tags.ImageTranslationVector));
            }
        }
        /// <summary>
        /// Get the View Modifier Code Sequence.
        /// It is encouraged, but not required that complete information be defined 
        /// when additional modifiers are instantiated.
        /// </summary>
        public CodeSequenceMacroIOD ViewModifierCodeSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ViewModifierCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.ViewModifierCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ViewModifierCodeSequence));
            }
        }
        /// <summary>
        /// Get or set the subtype of the overlay data.
        /// 
        /// Identifies a functional subdomain of the overlay image.  If no subdomain of the overlay image is
        /// identified, this attribute may be absent.
        /// </summary>
        public string OverlaySubtype
        {
            get { return GetString(VrDictionary.Tags.OverlaySubtype); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.OverlaySubtype, VR.LO, value);
            }
        }
    }
}
