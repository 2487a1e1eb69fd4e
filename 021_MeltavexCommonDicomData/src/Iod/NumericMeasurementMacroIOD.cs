/*
 * Exposes the two sequence attributes of a measurement macro over a shared element list, each as a
 * typed wrapper around its SQ element. Reading either property adds an empty SQ element when the
 * tag is absent, so the getter always has an element to wrap, and the list gains that tag as a
 * side effect of the read.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for NumericMeasurementMacroIOD.
    /// </summary>
    public sealed class NumericMeasurementMacroIOD : IODLegacy
    {
        public NumericMeasurementMacroIOD()
        {
        }

        public NumericMeasurementMacroIOD(ElementList elist)
            : base(elist)
        {

        }

        public MeasuredValueSequenceIOD MeasuredValueSequence
        {
            get
            {
                // The Exists check limits the add to the first read; later reads wrap the element
                // that is already present.
                if (!elist.Exists(VrDictionary.Tags.MeasuredValueSequence))
                    elist.Add(new Element(VrDictionary.Tags.MeasuredValueSequence, VR.SQ));
                return new MeasuredValueSequenceIOD(elist.Get(VrDictionary.Tags.MeasuredValueSequence));
            }
        }

        public CodeSequenceMacroIOD NumericValueQualifierCodeSequence
        {
            get
            {
                // Uses the same check, add and get order as MeasuredValueSequence, with
                // CodeSequenceMacroIOD as the wrapper.
                if (!elist.Exists(VrDictionary.Tags.NumericValueQualifierCodeSequence))
                    elist.Add(new Element(VrDictionary.Tags.NumericValueQualifierCodeSequence, VR.SQ));
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.NumericValueQualifierCodeSequence));
            }
        }

    }

}
