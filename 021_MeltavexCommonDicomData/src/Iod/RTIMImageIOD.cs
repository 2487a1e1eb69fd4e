namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// A.39.9.1 RT Image IOD
    /// </summary>
    public sealed class RTIMImageIOD : ImageIOD
    {
        /// <summary>
        /// RTIMImageIOD default constructor
        /// </summary>
        public RTIMImageIOD() : base() { }

        /// <summary>
        /// RTIMImageIOD constructor
        /// </summary>
        /// <param name="el">Element list to use</param>
        public RTIMImageIOD(ElementList el) : base(el) { }

        /// <summary>
        /// RT Series Module
        /// </summary>
        public RTSeriesModuleIOD RTSeriesModule
        {
            // Every module wrapper shares this object's element list, so a change through any
            // module is seen by all the others.
            get { return new RTSeriesModuleIOD(elist); }
        }

        /// <summary>
        /// Frame Of Reference Module
        /// </summary>
        public FrameOfReferenceModuleIOD FrameOfReferenceModule
        {
            get { return new FrameOfReferenceModuleIOD(elist); }
        }

        /// <summary>
        /// Contrast/Bolus Module
        /// </summary>
        public ContrastBolusModuleIOD ContrastBolusModule
        {
            get { return new ContrastBolusModuleIOD(elist); }
        }

        /// <summary>
        /// Cine Module
        /// </summary>
        public CineModuleIOD CineModule
        {
            get { return new CineModuleIOD(elist); }
        }

        /// <summary>
        /// Multi-frame Module
        /// </summary>
        public MultiFrameModuleIOD MultiFrameModule
        {
            get { return new MultiFrameModuleIOD(elist); }
        }

        /// <summary>
        /// RT Image Module
        /// </summary>
        public RTImageModuleIOD RTImageModule
        {
            // A new wrapper is built on each access; it holds no state beyond the shared list.
            get { return new RTImageModuleIOD(elist); }
        }

        /// <summary>
        /// Approval Module
        /// </summary>
        public ApprovalModuleIOD ApprovalModule
        {
            get { return new ApprovalModuleIOD(elist); }
        }

        /// <summary>
        /// Curve Module
        /// </summary>
        public CurvemoduleIOD Curvemodule
        {
            get { return new CurvemoduleIOD(elist); }
        }

        /// <summary>
        /// Modality LUT Module
        /// </summary>
        public ModalityLUTModuleIOD ModalityLUTModule
        {
            get { return new ModalityLUTModuleIOD(elist); }
        }

        /// <summary>
        /// VOI LUT Module
        /// </summary>
        public VOILUTModuleIOD VOILUTModule
        {
            get { return new VOILUTModuleIOD(elist); }
        }
    }

}
