using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    ///     Common CT/MR Image Description Macro
    /// </summary>
    [Serializable]
    public sealed class CommonCTMRImageDescriptionMacroIOD : IODLegacy
    {
        /// <summary>
        ///     Empty constructor for CommonCTMRImageDescriptionMacroIOD
        /// </summary>
        public CommonCTMRImageDescriptionMacroIOD()
        {}

        /// <summary>
        ///     Constructor for CommonCTMRImageDescriptionMacroIOD a given ElementList
        /// </summary>
        /// <param name="el">The ElementList to create it from</param>
        public CommonCTMRImageDescriptionMacroIOD(ElementList el)
            : base(el)
        {}

        /// <summary>
        ///     The PixelPresentation value
        /// </summary>
        public string PixelPresentation
        {
            get
            {
                return GetString(VrDictionary.Tags.PixelPresentation);
            }
            set
            {
                // This setter has no null check; null passes straight to SetString.
                SetString(VrDictionary.Tags.PixelPresentation, VR.CS, value);
            }
        }

        /// <summary>
        ///     The VolumetricProperties value
        /// </summary>
        public string VolumetricProperties
        {
            get
            {
                return GetString(VrDictionary.Tags.VolumetricProperties);
            }
            set
            {
                // Written as CS, a code string, so the value is treated as a defined term, not
                // free text.
                SetString(VrDictionary.Tags.VolumetricProperties, VR.CS, value);
            }
        }

        /// <summary>
        ///     The VolumeBasedCalculationTechnique value
        /// </summary>
        public string VolumeBasedCalculationTechnique
        {
            get
            {
                return GetString(VrDictionary.Tags.VolumeBasedCalculationTechnique);
            }
            set
            {
                // Written as CS with no null check, the same as the other setters in this macro.
                SetString(VrDictionary.Tags.VolumeBasedCalculationTechnique, VR.CS, value);
            }
        }
    }
}
