/*
 * Presents a multi-frame image as seven module views built on demand from the inherited element
 * list, with one new wrapper per property read. Unlike the GB and GW classes it has no VOI LUT
 * module.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCMFSBImageIOD : ImageIOD
    {
        /// <summary>
        /// Initializes an empty SB Image
        /// </summary>
        public SCMFSBImageIOD()
        {
        }

        /// <summary>
        /// Initializes an SB Image over the given element list
        /// </summary>
        public SCMFSBImageIOD(ElementList el)
            : base(el)
        {
        }
    
        #region Modules
        /// <summary>
        /// Setters on the equipment module throw ArgumentNullException for null strings rather than
        /// clearing the value.
        /// </summary>
        public SCEquipmentModuleIOD SCEquipmentModule
        {
            get { return new SCEquipmentModuleIOD(elist); }
        }

        public CineModuleIOD CineModuleIOD
        {
            get { return new CineModuleIOD(elist); }
        }

        public MultiFrameModuleIOD MultiFrameModule
        {
            get { return new MultiFrameModuleIOD(elist); }
        }

        public FramePointersModuleIOD FramePointersModule
        {
            get { return new FramePointersModuleIOD(elist); }
        }

        public SCImageModuleIOD SCImageModule
        {
            get { return new SCImageModuleIOD(elist); }
        }

        /// <summary>
        /// BurnedInAnnotation on this module reads true only when the stored text, trimmed and
        /// upper-cased, equals YES.
        /// </summary>
        public SCMultiFrameImageModuleIOD SCMultiFrameImageModule
        {
            get { return new SCMultiFrameImageModuleIOD(elist); }
        }

        public SCMultiFrameVectorModuleIOD SCMultiFrameVectorModule
        {
            get { return new SCMultiFrameVectorModuleIOD(elist); }
        }
        #endregion
    }
}
