/*
 * Reads how an image was derived from an element list: a text description, coded derivation
 * reasons and references to the source images. Both sequence getters add an empty SQ element when
 * their tag is absent. To check for the derivation codes without changing the list, use
 * HasDerivationCodeSequence.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class DerivationImageIOD : IODLegacy
    {
        public string DerivationDescription { get { return GetString(VrDictionary.Tags.DerivationDescription); } }

        public bool HasDerivationCodeSequence { get { return Exists(VrDictionary.Tags.DerivationCodeSequence); } }
        public SequenceIOD<CodeMacroIod> DerivationCodeSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.DerivationCodeSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.DerivationCodeSequence, VR.SQ));
                return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.DerivationCodeSequence), 0);
            }
        }

        private bool HasSourceImageSequence { get { return Exists(VrDictionary.Tags.SourceImageSequence); } }
        /// <summary>
        /// Each source image item is wrapped as a ReferencedImageIOD, which gives access to its SOP
        /// instance reference and its purpose codes.
        /// </summary>
        public SequenceIOD<ReferencedImageIOD> SourceImageSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.SourceImageSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.SourceImageSequence, VR.SQ));
                return new SequenceIOD<ReferencedImageIOD>(BaseElementList.Get(VrDictionary.Tags.SourceImageSequence), 0);
            }
        }
    }
}
