/*
 * Public entry point that starts encoding an element list into a PDV and resumes it across PDUs.
 * The overload taking a list creates an ElementListEncoder and throws if one is still held. The
 * other overload continues it and is allowed only while Interrupted is true. Close drops the
 * encoder, which is needed before another list can start, even after a list finished. ClosePDV
 * finalizes a filled PDV and adds it to the PDU.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    public sealed class NetworkEncoderHelper
    {
        private ElementListEncoder m_Encoder = null;
        private CharacterSet m_CharacterSet = null;
        public NetworkEncoderHelper()
        {
            m_CharacterSet = new CharacterSet();
        }
        public bool Interrupted { get; private set; }
        public void Close()
        {
            m_Encoder = null;
        }
        public void ClosePDV(Pdv pdv, PDataPDU pdu, Pdv.ControlHeaderId header)
        {
            if (pdu == null)
            {
                throw new System.ArgumentNullException("pdu");
            }
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }

            pdv.ControlHeader = header;
            // Capacity is trimmed to the bytes actually written and Size is set four less;
            // Position 200 gives Capacity 200 and Size 196.
            pdv.Capacity = (int)pdv.Position;
            pdv.Size = (uint)(pdv.Capacity - 4);
            pdu.Add(pdv);
        }
        public bool Encode(ElementList el, StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            if (el == null)
            {
                throw new System.ArgumentNullException("el");
            }
            if (writer == null)
            {
                throw new System.ArgumentNullException("writer");
            }
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }
            if (pdu == null)
            {
                throw new System.ArgumentNullException("pdu");
            }
            if (m_Encoder != null)
            {
                throw new System.InvalidOperationException("Encoding already started. Must call Encode(...) to continue encoding or Close() to stop encoding.");
            }
            m_Encoder = new ElementListEncoder(el);
            // Interrupted is stored so the resume overload can refuse calls when nothing is
            // pending.
            return Interrupted = m_Encoder.Encode(writer, pdv, pdu);
        }
        public bool Encode(StreamWriter writer, Pdv pdv, PDataPDU pdu)
        {
            if (writer == null)
            {
                throw new System.ArgumentNullException("writer");
            }
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }
            if (pdu == null)
            {
                throw new System.ArgumentNullException("pdu");
            }
            if (!Interrupted)
            {
                throw new System.ApplicationException("Network Encoder Resumed but was not interrupted");
            }
            return Interrupted = m_Encoder.Encode(writer, pdv, pdu);
        }
    }
}
