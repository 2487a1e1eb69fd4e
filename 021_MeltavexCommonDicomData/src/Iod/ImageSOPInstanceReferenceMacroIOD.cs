/*
 * Gives typed access to referenced-image fields: a SOP instance reference view plus frame number
 * and segment number lists. All three properties are created on first access and cached in the
 * fields below, and each is built from BaseElementList. Reading either number list first adds an
 * empty element of the matching VR if the tag is absent, so simply reading the property changes
 * the list.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	public class ImageSOPInstanceReferenceMacroIOD : IODLegacy
	{
		private SOPInstanceReferenceMacroIOD sopInstanceReference;
		private IntegerList referencedFrameNumber;
		private IntegerList referencedSegmentNumber;
		public SOPInstanceReferenceMacroIOD SOPInstanceReference
		{
			get
			{
				bool flag = this.sopInstanceReference == null;
				if (flag)
				{
					// The nested view receives this object's own element list, so its tags sit
					// beside the frame and segment numbers.
					this.sopInstanceReference = new SOPInstanceReferenceMacroIOD(base.BaseElementList);
				}
				return this.sopInstanceReference;
			}
		}
		public IntegerList ReferencedFrameNumber
		{
			get
			{
				bool flag = !base.BaseElementList.Exists(VrDictionary.Tags.ReferencedFrameNumber);
				if (flag)
				{
					base.BaseElementList.Add(new Element(VrDictionary.Tags.ReferencedFrameNumber, VR.IS));
				}
				bool flag2 = this.referencedFrameNumber == null;
				if (flag2)
				{
					this.referencedFrameNumber = new IntegerList(base.BaseElementList.Get(VrDictionary.Tags.ReferencedFrameNumber));
				}
				return this.referencedFrameNumber;
			}
		}
		public IntegerList ReferencedSegmentNumber
		{
			get
			{
				bool flag = !base.BaseElementList.Exists(VrDictionary.Tags.ReferencedSegmentNumber);
				if (flag)
				{
					// Segment numbers get VR US, while frame numbers get VR IS.
					base.BaseElementList.Add(new Element(VrDictionary.Tags.ReferencedSegmentNumber, VR.US));
				}
				bool flag2 = this.referencedSegmentNumber == null;
				if (flag2)
				{
					this.referencedSegmentNumber = new IntegerList(base.BaseElementList.Get(VrDictionary.Tags.ReferencedSegmentNumber));
				}
				return this.referencedSegmentNumber;
			}
		}
		public ImageSOPInstanceReferenceMacroIOD()
		{
		}
		public ImageSOPInstanceReferenceMacroIOD(ElementList elist) : base(elist)
		{
		}
	}
}
