namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// This class aids in accessing and manipulating elements within a CT Image IOD Instance.
    /// </summary>
    public sealed class CTImageIOD : ImageIOD
    {
        #region constructors

        /// <summary>
        /// CTImageIOD Constructor
        /// </summary>
        public CTImageIOD()
        {
        }
        /// <summary>
        /// Constructor for CT Image IOD
        /// </summary>
        /// <param name="el">Element list for CT Image IOD.</param>
        public CTImageIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// CTImageIOD Constructor
        /// </summary>
        /// <param name="rows">Rows.</param>
        /// <param name="cols">Columns.</param>
        public CTImageIOD(int rows, int cols)
        {
            // Only this constructor sets rows, columns, SOP class and UID. The parameterless
            // constructor leaves all of these unset.
            ImagePixelModule.Rows = rows;
            ImagePixelModule.Columns = cols;
            // The SOP class marks the object as a CT image, and the instance UID comes from
            // Uid.Generate at build time.
            SOPCommonModule.SOPClassUID = WellKnownASNs.CTImageStorage;
            SOPCommonModule.SOPInstanceUID = Uid.Generate(114368ul);
            // The character set is appended to the list, not assigned.
            SOPCommonModule.SpecificCharacterSet.Add(CharacterSet.CharacterSets.IsoIr100);
        }
        #endregion // constructors

        #region Properties
        /// <summary>
        /// Get the Frame Of Reference Module from the CTImageIOD.
        /// </summary>
        public FrameOfReferenceModuleIOD FrameOfReferenceModule
        {
            get
            {
                // Each read returns a new module wrapper over the shared element list.
                return new FrameOfReferenceModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Image Plane Module from the CTImageIOD.
        /// </summary>
        public ImagePlaneModuleIOD ImagePlaneModule
        {
            get
            {
                return new ImagePlaneModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Contrast Bolus Module from the CTImageIOD.
        /// </summary>
        public ContrastBolusModuleIOD ContrastBolusModule
        {
            get
            {
                return new ContrastBolusModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the CT Image Module from the CTImageIOD.
        /// </summary>
        public CTImageModuleIOD CTImageModule
        {
            get
            {
                // The CT Image Module works on the same elist as every other module wrapper.
                return new CTImageModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the Overlay Plane Module from the CTImageIOD.
        /// </summary>
        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            get
            {
                return new OverlayPlaneModuleIOD(elist);
            }
        }

        /// <summary>
        /// Get the VOILUTModuleIOD from the CTImageIOD.
        /// </summary>
        public VOILUTModuleIOD VOILUTModule
        {
            get
            {
                return new VOILUTModuleIOD(elist);
            }
        }
        #endregion
    }
}
