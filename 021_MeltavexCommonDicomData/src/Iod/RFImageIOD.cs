namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// X-Ray-Radio-Fluoroscopic Image IOD
    /// </summary>
    public sealed class RFImageIOD : ImageIOD
    {
        /// <summary>
        /// Initializes a new instance of the RFImageIOD class.
        /// </summary>
        public RFImageIOD()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RFImageIOD class.
        /// </summary>
        /// <param name="el">element list</param>
        public RFImageIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Gets the Synchronization Module
        /// </summary>
        public SynchronizationModuleIOD SynchronizationModule
        {
            get
            {
                // Every module getter wraps the same elist, so all modules read and write one
                // shared element list.
                return new SynchronizationModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Contrast Bolus Module
        /// </summary>
        public ContrastBolusModuleIOD ContrastBolusModule
        {
            get
            {
                // A new wrapper each call; no state is kept between calls beyond elist.
                return new ContrastBolusModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Cine Module
        /// </summary>
        public CineModuleIOD CineModule
        {
            get
            {
                // Cine and multi-frame attributes share the list with the other modules, so a tag
                // used by two modules holds one value.
                return (new CineModuleIOD(elist));
            }
        }

        /// <summary>
        /// Gets the Multi-Frame Module
        /// </summary>
        public MultiFrameModuleIOD MultiFrameModule
        {
            get
            {
                // Each module is built on elist directly, not copied.
                return new MultiFrameModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Frame Pointers Module
        /// </summary>
        public FramePointersModuleIOD FramePointersModule
        {
            get
            {
                return new FramePointersModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Mask Module
        /// </summary>
        public MaskModuleIOD MaskModule
        {
            get
            {
                // Changes made through the mask module are visible to every other module wrapper.
                return new MaskModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Display Shutter Module
        /// </summary>
        public DisplayShutterModuleIOD DisplayShutterModule
        {
            get
            {
                return new DisplayShutterModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Device Module
        /// </summary>
        public DeviceModuleIOD DeviceModule
        {
            get
            {
                // Returning a new instance each call is cheap; only elist holds data.
                return (new DeviceModuleIOD(elist));
            }
        }

        /// <summary>
        /// Gets the Intervention Module
        /// </summary>
        public InterventionModuleIOD InterventionModule
        {
            get
            {
                return new InterventionModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray Image Module
        /// </summary>
        public XRayImageModuleIOD XRayImageModule
        {
            get
            {
                return new XRayImageModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray Acquisition Module
        /// </summary>
        public XRayAcquisitionModuleIOD XRayAcquisitionModule
        {
            get
            {
                return new XRayAcquisitionModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray-Collimator Module
        /// </summary>
        public XRayCollimatorModuleIOD XRayCollimatorModule
        {
            get
            {
                return new XRayCollimatorModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray Table Module
        /// </summary>
        public XRayTableModuleIOD XRayTableModule
        {
            get
            {
                return new XRayTableModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray Radio Fluoroscopic Positioner Module
        /// </summary>
        public XRFPositionerModuleIOD XRFPositionerModule
        {
            get
            {
                // The RF and XA positioner modules both wrap the same list.
                return new XRFPositionerModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray-Tomograpy Acqusition Module
        /// </summary>
        public XRayTomographyAcquisitionModuleIOD XRayTomographyAcquisitionModule
        {
            get
            {
                return new XRayTomographyAcquisitionModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray Angiographic Positioner Module
        /// </summary>
        public XAPositionerModuleIOD XAPositionerModule
        {
            get
            {
                return new XAPositionerModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the X-Ray Digital Detector Module
        /// </summary>
        public DXDetectorModuleIOD DXDetectorModule
        {
            get
            {
                // The detector module shares the list with the acquisition and collimator modules.
                return new DXDetectorModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Overlay Plane Module
        /// </summary>
        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            get
            {
                return new OverlayPlaneModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Multi-Frame Overlay Module
        /// </summary>
        public MultiFrameOverlayModuleIOD MultiFrameOverlayModule
        {
            get
            {
                // The single-frame and multi-frame overlay modules read the same elist.
                return new MultiFrameOverlayModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Curve Module
        /// </summary>
        public CurvemoduleIOD Curvemodule
        {
            get
            {
                // The property name keeps the lower-case "module" of the type name.
                return new CurvemoduleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the Modality LUT Module
        /// </summary>
        public ModalityLUTModuleIOD ModalityLUTModule
        {
            get
            {
                return new ModalityLUTModuleIOD(elist);
            }
        }

        /// <summary>
        /// Gets the VOI LUT Module
        /// </summary>
        public VOILUTModuleIOD VOILUTModule
        {
            get
            {
                // The modality LUT and VOI LUT modules both wrap the same list, as every module
                // here does.
                return new VOILUTModuleIOD(elist);
            }
        }
    }
}
