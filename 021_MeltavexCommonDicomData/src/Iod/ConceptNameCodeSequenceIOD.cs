/*
 * Wraps a concept name code sequence element. The element itself is read as a code sequence, and
 * the modifier codes live in a nested sequence that is added on first access.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class ConceptNameCodeSequenceIOD : SQIOD
    {
        public ConceptNameCodeSequenceIOD() : base(VrDictionary.Tags.ModifierCodeSequence) { }
        public ConceptNameCodeSequenceIOD(Element e) : base(e) { }

        public CodeSequenceMacroIOD ConceptNameCodeSequence { get { return new CodeSequenceMacroIOD(e); } }

        public CodeSequenceMacroIOD ModifierCodeSequence
        {
            get
            {
                // Creating the empty SQ element before calling GetSequenceElement means that
                // reading the modifiers changes e.
                if (!e.Exists(VrDictionary.Tags.ModifierCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.ModifierCodeSequence, VR.SQ));
                }

                return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.ModifierCodeSequence));
            }
        }
    }
}
