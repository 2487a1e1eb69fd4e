using Meltavex.Common.DicomData;


namespace Meltavex.Common.DicomCommunications
{
    //Fixed length release request pdu
    public sealed class ReleaseRequestPDU : Pdu
    {
        //for inbound
        public ReleaseRequestPDU(uint size) : base(PduType.ReleaseRequest, 4)
        {
            if (size != 4) throw new Acse.ProtocolViolationException("Release Request PDU exceeds defined limit of 4 bytes");
            SetLength(Capacity);
        }

        //for outbound, and it is actually just a nulled buffer.
        public ReleaseRequestPDU() : base(PduType.ReleaseRequest, 4) { 
            this.WriteByte(0);
            this.WriteByte(0);
            this.WriteByte(0);
            this.WriteByte(0);
        }

    }
}
