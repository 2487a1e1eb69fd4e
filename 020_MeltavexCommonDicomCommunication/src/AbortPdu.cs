using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    //A fixed length abort pdu.  
    public sealed class AbortPDU : Pdu
    {
        //extracts source & reason from an incoming abort pdu
        public Acse.AbortSource Source
        {
            get
            {
                return (Acse.AbortSource)GetBuffer()[8];
            }
        }

        public Acse.AbortReason Reason
        {
            get
            {
                return (Acse.AbortReason)GetBuffer()[9];
            }
        }

        //This creates an abort-pdu from an incoming pdu.
        public AbortPDU(uint size) : base(PduType.AssociationAbort, 4)
        {
            if (size != 4) throw new Acse.ProtocolViolationException("Abort PDU exceeds defined limit of 4 bytes");
            SetLength(Capacity);
        }

        //This creates an abort-pdu from source and reason abort items for oubound requests
        public AbortPDU(Acse.AbortSource source, Acse.AbortReason reason) : base(PduType.AssociationAbort, 4)
        {
            WriteByte(0);
            WriteByte(0);
            WriteByte((byte)source);
            WriteByte((byte)reason);
        }
    }
}
