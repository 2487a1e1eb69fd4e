/*
 * Exposes the image overlay box content sequence of a shared element list, adding an empty SQ
 * element on first access so that the returned wrapper, which checks the tag, receives a matching
 * element.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
	public sealed class ImageOverlayBoxListModuleIOD : IODLegacy
	{
		public ImageOverlayBoxListModuleIOD(ElementList el) : base(el){}
		public ImageOverlayBoxContentSequenceIOD ImageOverlayBoxContentSequence
		{
		    get {
				if (!elist.Exists(VrDictionary.Tags.ImageOverlayBoxContentSequenceRetired))
				{
					elist.Add(new Element(VrDictionary.Tags.ImageOverlayBoxContentSequenceRetired,VR.SQ));
				}
				return new ImageOverlayBoxContentSequenceIOD(elist.Get(VrDictionary.Tags.ImageOverlayBoxContentSequenceRetired));
		    }
		}
	}
}
