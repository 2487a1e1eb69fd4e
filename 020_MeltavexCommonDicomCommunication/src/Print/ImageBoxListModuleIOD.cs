/*
 * Exposes the image box content sequence of a shared element list, adding an empty SQ element for
 * it on first access so that the returned wrapper, whose constructor checks the tag, gets a
 * matching element.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
	public sealed class ImageBoxListModuleIOD : IODLegacy
	{
		public ImageBoxListModuleIOD(ElementList el) : base(el){}
		public ImageBoxContentSequenceIOD ImageBoxContentSequence
		{
		    get {
				if (!elist.Exists(VrDictionary.Tags.ImageBoxContentSequenceRetired))
				{
					elist.Add(new Element(VrDictionary.Tags.ImageBoxContentSequenceRetired,VR.SQ));
				}
				return new ImageBoxContentSequenceIOD(elist.Get(VrDictionary.Tags.ImageBoxContentSequenceRetired));
		    }
		}
	}
}
