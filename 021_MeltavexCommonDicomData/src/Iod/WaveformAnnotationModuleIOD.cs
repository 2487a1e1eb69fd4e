/*
 * Exposes the annotation sequence of a waveform annotation module, with each item wrapped as a
 * WaveformAnnotationSequenceItemIOD. The getter adds an empty SQ element under the
 * AnnotationSequence tag when none exists, so reading it on a new list creates the sequence.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class WaveformAnnotationModuleIOD : IODLegacy
    {
        public WaveformAnnotationModuleIOD() { }
        public WaveformAnnotationModuleIOD(ElementList el) : base(el) { }

        public SequenceIOD<WaveformAnnotationSequenceItemIOD> WaveformAnnotationSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.AnnotationSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.AnnotationSequence, VR.SQ));

                return new SequenceIOD<WaveformAnnotationSequenceItemIOD>(BaseElementList.Get(VrDictionary.Tags.AnnotationSequence), 0);
            }
        }
    }
}
