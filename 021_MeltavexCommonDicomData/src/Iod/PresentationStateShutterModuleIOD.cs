namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Contains the Description of the Shutter annotation.
    /// </summary>
    /// 
    public sealed class PresentationStateShutterModuleIOD : IODLegacy
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref='PresentationStateShutterModuleIOD' />.
        /// </summary>
        ///
        public PresentationStateShutterModuleIOD() : base()
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref='PresentationStateShutterModuleIOD' />.
        /// </summary>
        /// <param name="el">An <see cref='ElementList'/> which represents the Dicom Attributes for the instance.</param>
        public PresentationStateShutterModuleIOD(ElementList el) : base(el)
        {
        }


        /// <summary>
        /// Shutter Presentation Value.
        /// VR: US
        /// VM: 1
        /// Type:  1C
        /// Luminance of the shutter envelope display in P-Values.
        /// Required if the Shutter Presentation Color CIELab Value (0008,1623) is not present. May only be present if Shutter Shape (0018,1600) specifies a Rectangular shutter or multiple shutters of type  Rectangular. May be present otherwise.
        /// </summary>
        public int ShutterPresentationValue
        {
            get
            {
                return GetUShort(VrDictionary.Tags.ShutterPresentationValue);
            }
            set
            {
                // The cast to short wraps values above 32767 to negative numbers; for example,
                // 40000 becomes -25536 before it is stored as US.
                SetUShort(VrDictionary.Tags.ShutterPresentationValue, (short)value);
            }
        }


        /// <summary>
        /// Shutter Presentation Color CIELab Value.
        /// VR: US
        /// VM: 3
        /// Type:  1C
        /// Color of shutter envelope display.
        /// Required if the Shutter Presentation Value (0018,1622) is not  present. May only be present if Shutter Shape  (0018,1600) specifies a Rectangular shutter or multiple shutters of  type Rectangular. May be present otherwise.
        /// </summary>
        public int ShutterPresentationColorCIELabValue
        {
            get
            {
                // Only a single US value is read, even though this attribute holds three CIELab
                // components.
                return GetUShort(VrDictionary.Tags.ShutterPresentationColorCIELabValue);
            }
            set
            {
                // The same short cast applies here, and only one of the three components is
                // written.
                SetUShort(VrDictionary.Tags.ShutterPresentationColorCIELabValue, (short)value);
            }
        }
    }
}
