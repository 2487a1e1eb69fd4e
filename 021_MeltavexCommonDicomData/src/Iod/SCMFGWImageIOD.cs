/*
 * Presents a multi-frame image as a set of module views, each created anew from the inherited
 * element list whenever its property is read, so no wrapper instance is kept between reads. It
 * offers the same eight modules as the GB class, including VOI LUT.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCMFGWImageIOD : ImageIOD
    {

        #region Constructors
        /// <summary>
        /// Initializes an empty GW Image
        /// </summary>
        public SCMFGWImageIOD()
        {
        }

        /// <summary>
        /// Initializes a GW Image over the given element list
        /// </summary>
        public SCMFGWImageIOD(ElementList el)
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

        public SCImageModuleIOD SCImageModule
        {
            get { return new SCImageModuleIOD(elist); }
        }

        public SCMultiFrameImageModuleIOD SCMultiFrameImageModule
        {
            get { return new SCMultiFrameImageModuleIOD(elist); }
        }

        /// <summary>
        /// Vector getters add an empty element for any missing vector tag, so reading one here can
        /// add elements even when nothing is written.
        /// </summary>
        public SCMultiFrameVectorModuleIOD SCMultiFrameVectorModule
        {
            get { return new SCMultiFrameVectorModuleIOD(elist); }
        }

        public VOILUTModuleIOD VOILUTModule
        {
            get { return new VOILUTModuleIOD(elist); }
        }
        #endregion
    }
}
