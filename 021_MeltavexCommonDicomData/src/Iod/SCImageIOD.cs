namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SCImageIOD : ImageIOD
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty Modality SC Image
        /// </summary>
        public SCImageIOD()
        {
        }

        /// <summary>
        /// Initializes a Modality SC Image over the given element list
        /// </summary>
        public SCImageIOD(ElementList el)
            : base(el)
        {
        }

        /// <summary>
        /// Simple constructor to be used on the server to create new image
        /// It will need a SOPInstanceUID for lots of usage.
        /// </summary>
        public SCImageIOD(int rows, int cols)
            : this()
        {
            // Rows and columns are set on the image pixel module, which shares this image's
            // element list.
            ImagePixelModule.Rows = rows;
            ImagePixelModule.Columns = cols;
            // Marks the instance with the secondary capture storage class.
            SOPCommonModule.SOPClassUID = WellKnownASNs.SecondaryCaptureImageStorage;
            // A fresh instance UID is made each time this constructor runs, so two images built
            // this way never share one.
            SOPCommonModule.SOPInstanceUID = Uid.Generate(114368);
            // Declares ISO-IR 100 as the character set so that text set later is read under it.
            SOPCommonModule.SpecificCharacterSet.Add(CharacterSet.CharacterSets.IsoIr100);
        }
        #endregion

        #region Modules
        /// <summary>
        /// Every module property makes a new wrapper over the same element list, so writes through
        /// any module land in this image.
        /// </summary>
        public SCEquipmentModuleIOD SCEquipmentModule
        {
            get { return new SCEquipmentModuleIOD(elist); }
        }

        /// <summary>
        /// SC Image Module
        /// </summary>
        public SCImageModuleIOD SCImageModule
        {
            get { return new SCImageModuleIOD(elist); }
        }

        /// <summary>
        /// Overlay Plane Module
        /// </summary>
        public OverlayPlaneModuleIOD OverlayPlaneModule
        {
            get { return new OverlayPlaneModuleIOD(elist); }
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
        #endregion
    
   }
}
