/*
 * Encoding parameters: the target transfer syntax and a compression ratio. The shorter
 * constructors leave them at implicit VR little endian and 1.0.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomImaging
{
    public class PixelDataEncoderIOD : DicomDataCodecIOD
    {
        private TransferSyntax transferSyntax = WellKnownTSNs.ImplicitVrLittleEndian;
        private float compressionRatio = 1.0f;

        public PixelDataEncoderIOD() { }

        public PixelDataEncoderIOD(ElementList el) : base(el) { }

        /// <summary>
        /// Only the transfer syntax is checked for null; the compression ratio is stored as given,
        /// and the property setters check neither value.
        /// </summary>
        public PixelDataEncoderIOD(ElementList el, TransferSyntax tsn, float compressionRatio) : base(el) {
            if (tsn == null)
            {
                throw new ArgumentNullException("tsn");
            }

            transferSyntax = tsn;
            this.compressionRatio = compressionRatio;
        }

        public TransferSyntax TransferSyntax
        {
            get
            {
                return transferSyntax;
            }
            set
            {
                transferSyntax = value;
            }
        }

        public float CompressionRatio
        {
            get
            {
                return compressionRatio;
            }
            set
            {
                compressionRatio = value;
            }
        }
    }
}
