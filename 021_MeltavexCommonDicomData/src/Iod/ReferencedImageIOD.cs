/*
 * Describes a referenced image: its SOP instance reference, read from the same element list, and
 * an optional coded purpose sequence. The purpose getter adds an empty SQ element if none exists,
 * so use HasPurposeOfReferenceCodeSequence to test for it without changing the list.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class ReferencedImageIOD : IODLegacy
    {
        public ImageSOPInstanceReferenceMacroIOD ImageSOPInstanceReference { get { return new ImageSOPInstanceReferenceMacroIOD(BaseElementList); } }

        public bool HasPurposeOfReferenceCodeSequence { get { return Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence); } }
        public SequenceIOD<CodeMacroIod> PurposeOfReferenceCodeSequence
        {
            get
            {
                if(!Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.PurposeOfReferenceCodeSequence, VR.SQ));

                return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.PurposeOfReferenceCodeSequence), 0);
            }
        }
    }
}
