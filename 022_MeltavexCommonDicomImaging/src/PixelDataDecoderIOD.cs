/*
 * Decoding parameters: the base codec data plus the number of the frame to decode.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomImaging
{
    public class PixelDataDecoderIOD : DicomDataCodecIOD
    {
        private uint frameNumber;

        public PixelDataDecoderIOD() { }

        public PixelDataDecoderIOD(ElementList el) : base(el) { }

        /// <summary>
        /// The int is cast to uint, so in an unchecked context -1 becomes 4294967295; the other
        /// constructors leave the frame at 0.
        /// </summary>
        public PixelDataDecoderIOD(ElementList el, int frame) : base(el) {
            frameNumber = (uint)frame;
        }

        public uint FrameNumber
        {
            get
            {
                return frameNumber;
            }
            set
            {
                frameNumber = value;
            }
        }

    }
}
