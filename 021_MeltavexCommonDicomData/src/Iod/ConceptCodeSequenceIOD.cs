/*
 * Wraps a concept code sequence element. The element itself is offered as a code sequence, and its
 * modifier codes sit in a nested sequence that is created on first read.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class ConceptCodeSequenceIOD : SQIOD
    {
        public ConceptCodeSequenceIOD() : base(VrDictionary.Tags.ModifierCodeSequence) { }
        public ConceptCodeSequenceIOD(Element e) : base(e) { }

        public CodeSequenceMacroIOD ConceptCodeSequence { get { return new CodeSequenceMacroIOD(e); } }

        public CodeSequenceMacroIOD ModifierCodeSequence
        {
            get
            {
                // Adds the modifier sequence as an empty SQ element so that GetSequenceElement has
                // an element to return.
                if (!e.Exists(VrDictionary.Tags.ModifierCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ModifierCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ModifierCodeSequence));
            }
        }
    }
}
