/*
 * Represents a nuclear medicine image as a set of module views over its element list. Each
 * property builds a new module wrapper from elist on every access instead of caching it, so two
 * reads of the same property return different wrapper objects. Construct with the ElementList
 * overload to view an existing data set.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class NMImageIOD : ImageIOD
    {

        public NMImageIOD()
            : base()
        {
        }

        public NMImageIOD(ElementList el)
            : base(el)
        {

        }

        /// <summary>
        /// A new wrapper is built on every read; hold the returned object if several attributes are
        /// needed.
        /// </summary>
        public NMPETPatientOrientationModuleIOD NMPETPatientOrientationModule
        {
            get
            {
                return (new NMPETPatientOrientationModuleIOD(elist));
            }
        }

        public FrameOfReferenceModuleIOD FrameOfReferenceModule
        {
            get
            {
                return (new FrameOfReferenceModuleIOD(elist));
            }
        }

        /// <summary>
        /// The property name ends in IOD, matching its type name, while its siblings end in Module.
        /// </summary>
        public NMImagePixelModuleIOD NMImagePixelModuleIOD
        {
            get
            {
                return (new NMImagePixelModuleIOD(elist));
            }
        }

        /// <summary>
        /// Covers the generic multi-frame attributes; the NM-specific ones come from
        /// NMMultiFrameModule below.
        /// </summary>
        public MultiFrameModuleIOD MultiFrameModule
        {
            get
            {
                return (new MultiFrameModuleIOD(elist));
            }
        }

        public NMMultiFrameModuleIOD NMMultiFrameModule
        {
            get
            {
                return (new NMMultiFrameModuleIOD(elist));
            }
        }

        public NMImageModuleIOD NMImageModule
        {
            get
            {
                return (new NMImageModuleIOD(elist));
            }
        }

        public NMIsotopeModuleIOD NMIsotopeModule
        {
            get
            {
                return (new NMIsotopeModuleIOD(elist));
            }
        }

        /// <summary>
        /// Returns the detector module, whose list and view code sequence properties add empty
        /// elements when read.
        /// </summary>
        public NMDetectorModuleIOD NMDetectorModule
        {
            get
            {
                return (new NMDetectorModuleIOD(elist));
            }
        }

        public NMTOMOAcquisitionModuleIOD NMTOMOAcquisitionModule
        {
            get
            {
                return (new NMTOMOAcquisitionModuleIOD(elist));
            }
        }

        public NMMultiGatedAcquisitionModuleIOD NMMultiGatedAcquisitionModule
        {
            get
            {
                return (new NMMultiGatedAcquisitionModuleIOD(elist));
            }
        }

        public NMPhaseModuleIOD NMPhaseModule
        {
            get
            {
                return (new NMPhaseModuleIOD(elist));
            }
        }

        public NMReconstructionModuleIOD NMReconstructionModule
        {
            get
            {
                return (new NMReconstructionModuleIOD(elist));
            }
        }

        /// <summary>
        /// OverlayPlaneModule and MultiFrameOverlayModule are both built from elist; the latter
        /// adds the overlay frame count and frame origin.
        /// </summary>
        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            get
            {
                return (new OverlayPlaneModuleIOD(elist));
            }
        }

        public MultiFrameOverlayModuleIOD MultiFrameOverlayModule
        {
            get
            {
                return (new MultiFrameOverlayModuleIOD(elist));
            }
        }

        public CurvemoduleIOD Curvemodule
        {
            get
            {
                return (new CurvemoduleIOD(elist));
            }
        }

        public VOILUTModuleIOD VOILUTModule
        {
            get
            {
                return (new VOILUTModuleIOD(elist));
            }
        }

        public AcquisitionContextModuleIOD AcquisitionContextModule
        {
            get
            {
                return (new AcquisitionContextModuleIOD(elist));
            }
        }

    }
}
