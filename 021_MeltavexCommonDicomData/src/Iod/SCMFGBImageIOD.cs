/*
 * Exposes a multi-frame image's element list as module views: each property builds a new wrapper
 * from the inherited element list on every get, and no wrapper is cached between reads. Eight
 * modules are offered, covering equipment, cine, multi-frame, frame pointers, SC image, SC
 * multi-frame image, vector and VOI LUT data.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCMFGBImageIOD : ImageIOD
    {

        #region Constructors
        /// <summary>
        /// Initializes an empty GB Image
        /// </summary>
        public SCMFGBImageIOD()
        {
        }

        /// <summary>
        /// Initializes a GB Image over the given element list
        /// </summary>
        public SCMFGBImageIOD(ElementList el)
            : base(el)
        {
        }
        #endregion

        #region Modules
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

        /// <summary>
        /// SC image fields such as capture date and pixel spacing are read through this wrapper,
        /// and its list-valued getters add an empty element when the tag is missing.
        /// </summary>
        public SCImageModuleIOD SCImageModule
        {
            get { return new SCImageModuleIOD(elist); }
        }

        public SCMultiFrameImageModuleIOD SCMultiFrameImageModule
        {
            get { return new SCMultiFrameImageModuleIOD(elist); }
        }

        public SCMultiFrameVectorModuleIOD SCMultiFrameVectorModule
        {
            get { return new SCMultiFrameVectorModuleIOD(elist); }
        }

        /// <summary>
        /// Unlike the SB and TC multi-frame classes, this one also exposes VOI LUT data.
        /// </summary>
        public VOILUTModuleIOD VOILUTModule
        {
            get { return new VOILUTModuleIOD(elist); }
        }

        #endregion
    }
}
