using Meltavex.Common.DicomData;


namespace Meltavex.Common.DicomCommunications
{
    //fixed length release response pdu
    public sealed class ReleaseResponsePDU : Pdu
    {
        //for inbound
        public ReleaseResponsePDU(uint size) : base(PduType.ReleaseResponse, 4)
        {
            if (size != 4) throw new Acse.ProtocolViolationException("Release Response PDU exceeds defined limit of 4 bytes");
            SetLength(Capacity);
        }

        //for outbound purposes which probably don't exist for SCU, but just the fixed size buffer if they are also
        //ment to be SCP.  As you would need to include negotiated conformance items in their accept pdu.
        public ReleaseResponsePDU() : base(PduType.ReleaseResponse, 4) { 
            this.WriteByte(0);
            this.WriteByte(0);
            this.WriteByte(0);
            this.WriteByte(0);
        }


    }
}
