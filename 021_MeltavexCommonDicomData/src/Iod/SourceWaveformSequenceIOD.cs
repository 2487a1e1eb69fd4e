/*
 * Wraps a source waveform sequence element. Its first item is read as a SOP instance reference,
 * and the referenced waveform channels are returned as an integer list after an empty US element
 * is added when that tag is missing.
 */
namespace Meltavex.Common.DicomData.Iod
{
    public sealed class SourceWaveformSequenceIOD : SQIOD
    {
        public SourceWaveformSequenceIOD() : base(VrDictionary.Tags.SourceWaveformSequence) { }
        public SourceWaveformSequenceIOD(Element e)
            : base(e)
        {
        }

        public SOPInstanceReferenceMacroIOD SourceWaveformSequence { get { return new SOPInstanceReferenceMacroIOD(e.GetSequenceItem(0)); } }

        public IntegerList ReferencedWaveformChannels
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.ReferencedWaveformChannels))
                {
                    e.Add(new Element(VrDictionary.Tags.ReferencedWaveformChannels, VR.US));
                }

                return new IntegerList(e);
            }
        }
    }
}
