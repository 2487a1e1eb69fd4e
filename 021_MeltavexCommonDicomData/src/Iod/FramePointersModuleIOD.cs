/*
 * Exposes the frame-pointer attributes of an image's element list as typed properties on top of
 * ImageIOD. Each attribute pairs a Has... check with an accessor, and the Has... check only tests
 * whether the tag is present. The single representative frame number is read and written through
 * the base unsigned-short helpers. The three list accessors first add an empty element with the
 * matching VR when the tag is missing, then wrap the stored element in a list view.
 */
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{

    public sealed class FramePointersModuleIOD : ImageIOD
    {
        public FramePointersModuleIOD() : base() { }
        public FramePointersModuleIOD(ElementList el) : base(el) { }
        #region Frame Pointers Module Attributes

        public bool HasRepresentativeFrameNumber
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.RepresentativeFrameNumber); }
        }
        public int RepresentativeFrameNumber
        {
            get { return GetUShort(VrDictionary.Tags.RepresentativeFrameNumber); }
            set { SetUShort(VrDictionary.Tags.RepresentativeFrameNumber, value); }
        }
        public bool HasFrameNumbersOfInterest
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.FrameNumbersOfInterest); }
        }
        public IntegerList FrameNumbersOfInterest
        {
            get
            {
                // Reading this property can change the list: a missing tag is first added as an
                // empty US element, so Get always finds an element for IntegerList to wrap.
                if (!elist.Exists(VrDictionary.Tags.FrameNumbersOfInterest)) elist.Add(new Element(VrDictionary.Tags.FrameNumbersOfInterest, VR.US));
                return new IntegerList(elist.Get(VrDictionary.Tags.FrameNumbersOfInterest));
            }
        }
        public bool HasFrameOfInterestDescription
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.FrameOfInterestDescription); }
        }
        public StringList FramesOfInterestDescription
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FrameOfInterestDescription)) elist.Add(new Element(VrDictionary.Tags.FrameOfInterestDescription, VR.LO));
                return new StringList(elist.Get(VrDictionary.Tags.FrameOfInterestDescription));
            }
        }
        public bool HasFramesOfInterestType
        {
            get { return BaseElementList.Exists(VrDictionary.Tags.FrameOfInterestType); }
        }
        public StringList FrameOfInterestType
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.FrameOfInterestType)) elist.Add(new Element(VrDictionary.Tags.FrameOfInterestType, VR.CS));
                return new StringList(elist.Get(VrDictionary.Tags.FrameOfInterestType));
            }
        }
        #endregion
    }
}
