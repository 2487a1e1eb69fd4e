/*
 * Wraps a MaskSubtractionSequence element through SQIOD. It exposes MaskOperation as CS text and
 * ContrastFrameAveraging as an unsigned 16-bit value.
 */
using System;
using System.Text;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MaskSubtractionSequenceIOD : SQIOD
    {
        public MaskSubtractionSequenceIOD()
            : base(VrDictionary.Tags.MaskSubtractionSequence)
        {
        }

        public MaskSubtractionSequenceIOD(Element e)
            : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // These checks run after base(e) has already received the element; any element tagged
            // other than MaskSubtractionSequence is refused with ApplicationException.
            if (e.Tag != VrDictionary.Tags.MaskSubtractionSequence)
            {
                throw new ApplicationException("Invalid Element for Mask_Subtraction_Sequence");
            }
        }

        public string MaskOperation
        {
            get
            {
                return this.GetString(VrDictionary.Tags.MaskOperation);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Stored as CS; null throws before the write.
                this.SetString(VrDictionary.Tags.MaskOperation, VR.CS, value);
            }
        }

        public int ContrastFrameAveraging
        {
            get
            {
                return GetUShort(VrDictionary.Tags.ContrastFrameAveraging);
            }
            set
            {
                // The int is cast to UInt16 before it is stored.
                this.SetUShort(VrDictionary.Tags.ContrastFrameAveraging, (UInt16)value);
            }
        }
    }
}
