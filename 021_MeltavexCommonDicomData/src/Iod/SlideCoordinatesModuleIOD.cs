/*
 * Slide Coordinates Module view over an element list, exposing two sequences. Each getter adds an
 * empty SQ element when its tag is missing and then wraps the element found in the list, so
 * reading either property changes the dataset.
 */
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
//PS 3.3_2007 A.55.  Table A.55-1
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SlideCoordinatesModuleIOD : IODLegacy
    {
        public SlideCoordinatesModuleIOD()
        {
        }
        /// <summary>
        /// Binds the module to the given list through the base constructor.
        /// </summary>
        public SlideCoordinatesModuleIOD(ElementList el)
                            : base(el)
        {
        }
        public ImageCenterPointCoordinatesSequenceIOD ImageCenterPointCoordinatesSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ImageCenterPointCoordinatesSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.ImageCenterPointCoordinatesSequence, VR.SQ));
                }
                return new ImageCenterPointCoordinatesSequenceIOD(elist.Get(VrDictionary.Tags.ImageCenterPointCoordinatesSequence));
            }
        }
        /// <summary>
        /// Same create-on-read behaviour as ImageCenterPointCoordinatesSequence.
        /// </summary>
        public PixelSpacingSequenceIOD PixelSpacingSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PixelSpacingSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PixelSpacingSequence, VR.SQ));
                }
                return new PixelSpacingSequenceIOD(elist.Get(VrDictionary.Tags.PixelSpacingSequence));
            }
        }
    }
}
