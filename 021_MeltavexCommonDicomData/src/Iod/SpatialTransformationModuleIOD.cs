/*
 * Maps the image rotation and horizontal flip attributes to typed properties.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// C.11.12.1.x Spatial Transformation Macro
    /// </summary>
    public class SpatialTransformationModuleIOD : IODLegacy
    {
        public SpatialTransformationModuleIOD()
            : base()
        {
        }

        public SpatialTransformationModuleIOD(ElementList elist)
            : base(elist)
        {
        }

        
        public ImageRotationEnum ImageRotation
        {
            get { return (ImageRotationEnum)(GetUShort(VrDictionary.Tags.ImageRotation)); }
            // The enum is stored through its int value narrowed to ushort, and read back by the
            // reverse cast.
            set { SetUShort(VrDictionary.Tags.ImageRotation, (ushort)((int)value)); }
        }

        public bool FlipHorizontal
        {
            get
            {
                // Only a stored Y, in any case, reads as true; N, any other text or an absent
                // value reads as false. The setter writes only Y or N.
                if (String.Compare(GetString(VrDictionary.Tags.ImageHorizontalFlip), "Y", true) == 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                    SetString(VrDictionary.Tags.ImageHorizontalFlip, VR.CS, "Y");
                else
                    SetString(VrDictionary.Tags.ImageHorizontalFlip, VR.CS, "N");
            }
        }
    }
}
