/*
 * Wraps a MeasuredValueSequence element through SQIOD. It exposes NumericValue as a decimal and
 * the measurement units as a code sequence.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MeasuredValueSequenceIOD : SQIOD
    {
        public MeasuredValueSequenceIOD()
            : base(VrDictionary.Tags.MeasuredValueSequence)
        {
        }

        public MeasuredValueSequenceIOD(Element e)
            : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Only an element tagged MeasuredValueSequence is accepted; anything else throws
            // ApplicationException.
            if (e.Tag != VrDictionary.Tags.MeasuredValueSequence)
            {
                throw new ApplicationException("Invalid Element for Measured Value Sequence");
            }
        }

        public decimal NumericValue
        {
            get { return this.GetDecimal(VrDictionary.Tags.NumericValue); }
            set { this.SetDecimal(VrDictionary.Tags.NumericValue, value); }
        }

        public CodeSequenceMacroIOD MeasurementUnitsCodeSequence
         {
            get
            {
                // A missing units sequence is added as an empty SQ element before it is wrapped,
                // so the first read changes the data.
                if (!this.e.Exists(VrDictionary.Tags.MeasurementUnitsCodeSequence))
                {
                    this.e.Add(new Element(VrDictionary.Tags.MeasurementUnitsCodeSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(this.e.GetSequenceElement(VrDictionary.Tags.MeasurementUnitsCodeSequence));
            }
        }

    }
}
