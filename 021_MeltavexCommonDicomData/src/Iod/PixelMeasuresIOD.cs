/*
 * Exposes pixel spacing and slice thickness from an element list. Slice thickness can be set
 * directly. Pixel spacing is returned as a wrapper, and its element is added as an empty DS
 * element when the tag is absent.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class PixelMeasuresIOD : IODLegacy
    {
        public bool HasPixelSpacing { get { return Exists(VrDictionary.Tags.PixelSpacing); } }
        public PixelSpacingIOD PixelSpacing
        {
            get
            {
                if (!Exists(VrDictionary.Tags.PixelSpacing))
                    BaseElementList.Add(new Element(VrDictionary.Tags.PixelSpacing, VR.DS));

                return new PixelSpacingIOD(BaseElementList.Get(VrDictionary.Tags.PixelSpacing));
            }
        }

        public bool HasSliceThickness { get { return Exists(VrDictionary.Tags.SliceThickness); } }
        public decimal SliceThickness
        {
            // Slice thickness goes through GetDecimal and SetDecimal, so callers handle no text.
            get { return GetDecimal(VrDictionary.Tags.SliceThickness); }
            set { SetDecimal(VrDictionary.Tags.SliceThickness, value); }
        }
    }
}
