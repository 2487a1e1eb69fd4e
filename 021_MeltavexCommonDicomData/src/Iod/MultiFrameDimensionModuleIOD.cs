/*
 * Exposes the two dimension sequences of a multi-frame module over an element list. Each getter
 * first adds an empty SQ element for its tag when the list lacks one, then wraps the stored
 * element in its sequence class. Merely reading either property can therefore add a tag to the
 * data set.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MultiFrameDimensionModuleIOD : IODLegacy
    {
        public MultiFrameDimensionModuleIOD()
            : base()
        {
        }
        public MultiFrameDimensionModuleIOD(ElementList el)
            : base(el)
        {
        }

        public DimensionOrganizationSequenceIOD DimensionOrganizationSequence
        {
            get
            {
                // Creating the element first means the elist.Get call that follows always finds
                // the tag.
                if (!elist.Exists(VrDictionary.Tags.DimensionOrganizationSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.DimensionOrganizationSequence, VR.SQ));

                }
                return new DimensionOrganizationSequenceIOD(elist.Get(VrDictionary.Tags.DimensionOrganizationSequence));

            }
        }

        public DimensionIndexSequenceIOD DimensionIndexSequence
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.DimensionIndexSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.DimensionIndexSequence, VR.SQ));

                }
                return new DimensionIndexSequenceIOD(elist.Get(VrDictionary.Tags.DimensionIndexSequence));

            }
        }
    }
}
