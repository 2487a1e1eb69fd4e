/*
 * Base for the resumable encoders: Encode returns true when it stopped for lack of PDU room, and
 * TooBig tests whether a write would overflow.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    public abstract class NetworkEncoder
    {
        public abstract bool Encode(StreamWriter writer, Pdv pdv, PDataPDU pdu);

        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        protected void CheckPdv(Pdv pdv, PDataPDU pdu)
        {
            if (pdu.Size + pdv.Position > pdu.MaxSize) throw new System.OverflowException("Exceeded Pdv size");
            System.Diagnostics.Trace.Assert(pdv.Position % 2 == 0, "Bad PDV", "PDV Must be even size");
        }

        /// <summary>
        /// Example: MaxSize 1000, pdu.Size 900, pdv.Position 80 and size 30 give 110 &gt; 100, so
        /// true.
        /// </summary>
        protected bool TooBig(uint size, Pdv pdv, PDataPDU pdu)
        {
            return size + pdv.Position > pdu.MaxSize - pdu.Size;
        }
    }
}
