using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// The US image IOD.
    /// </summary>
    /// <remarks>
    /// US Image IOD Modules pg 698
    /// </remarks>
    public sealed class USImageIOD : ImageIOD
    {
        /// <summary>
        /// Initialize a new instance of the USImageIOD Class
        /// </summary>
        public USImageIOD()
            : base()
        {
        }

        /// <summary>
        /// Initialize a new instance of the USImageIOD Class, using the specified element list
        /// as the image data.
        /// </summary>
        public USImageIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Initialize a new instance of the USImageIOD with the given size,
        /// the US image storage SOP class and a new SOP Instance UID.
        /// </summary>
        public USImageIOD(int rows, int cols)
        {
            // Size is written before the SOP identity, and a fresh instance UID is generated each
            // time, so two images built this way never share an instance UID.
            ImagePixelModule.Rows = rows;
            ImagePixelModule.Columns = cols;
            SOPCommonModule.SOPClassUID = WellKnownASNs.UltrasoundImageStorage;
            SOPCommonModule.SOPInstanceUID = Uid.Generate(114368ul);
            // Adds the ISO-IR 100 character set, so text written later is read under that set.
            SOPCommonModule.SpecificCharacterSet.Add(CharacterSet.CharacterSets.IsoIr100);
        }
        /// <summary>
        /// Get the frame of reference module.  This also initializes the module.
        /// </summary>
        public FrameOfReferenceModuleIOD FrameOfReferenceModule
        {
            // Each access builds a new wrapper over the same element list, so values set through
            // one wrapper are seen through any other.
            get { return new FrameOfReferenceModuleIOD(elist); }
        }
        /// <summary>
        /// Get the US frame of reference module.  This also initializes the module.
        /// </summary>
        /// <remarks>
        /// Physical Delta X - specifies the horizontal size of a pixel in physical units
        /// Physical Delta Y - specifies the vertical size of a pixel in physical units       
        /// </remarks>
        public USFrameOfReferenceModuleIOD USFrameOfReferenceModule
        {
            // A new wrapper is built on every read; hold the returned object if several fields are
            // set, though all writes reach the shared list either way.
            get { return new USFrameOfReferenceModuleIOD(elist); }
        }
        /// <summary>
        /// Get the synchronization module.  This also initializes the module.
        /// </summary>
        public SynchronizationModuleIOD SynchronizationModule
        {
            get { return new SynchronizationModuleIOD(elist);  }
        }
        /// <summary>
        /// Get the Contrast/Bolus module.  This also initializes the module.
        /// </summary>
        public ContrastBolusModuleIOD ContrastBolusModule
        {
            get { return new ContrastBolusModuleIOD(elist); }
        }

        /// <summary>
        /// Get the palette color lookup table module.  This also initializes the module.
        /// </summary>
        public PaletteColorLookupTableModuleIOD PaletteColorLookupTableModule
        {
            get { return new PaletteColorLookupTableModuleIOD(elist); }
        }
        /// <summary>
        /// Get the region calibration module.  This also initializes the module.
        /// </summary>
        public USRegionCalibrationModuleIOD USRegionCalibrationModule
        {
            get { return new USRegionCalibrationModuleIOD(elist); }
        }
        /// <summary>
        /// Get the US image module.  This also initializes the module.
        /// </summary>
        public USImageModuleIOD USImageModule
        {
            get { return new USImageModuleIOD(elist); }
        }

        /// <summary>
        /// Get the overlay module.  This also initializes the module.
        /// </summary>
        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            // Wraps the shared element list like the other module getters; no data is copied.
            get { return new Iod.OverlayPlaneModuleIOD(elist); }
        }
        /// <summary>
        /// Get the VOI LUT module.  This also initializes the module.
        /// </summary>
        public VOILUTModuleIOD VOILUTModule
        {
            get { return new VOILUTModuleIOD(elist); }
        }
        /// <summary>
        /// Get the Deprecated Curve Module
        /// </summary>
        public CurvemoduleIOD Curvemodule
        {
            // Same pattern for the curve module, which the summary marks as deprecated.
            get { return new Iod.CurvemoduleIOD(elist); }
        }


    }
}
