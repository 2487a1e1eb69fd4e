/*
 * Builds or reads the fixed 4-byte body of an A-ASSOCIATE-RJ PDU. The three outbound constructors
 * each write a reserved byte, the result, a source code and the reason. They differ only in the
 * source: 1 for the service user, 2 for the ACSE service provider, 3 for the presentation service
 * provider. The inbound constructor accepts only a size of 4, so the properties can read the body
 * at offsets 7 to 9, right after the 6-byte header and the reserved byte.
 */
using Meltavex.Common.DicomData;


namespace Meltavex.Common.DicomCommunications
{
    //A fixed length AssociateReject PDU
    public sealed class AssociateRejectPDU : Pdu
    {
        //Service ServiceUser Reject
        public AssociateRejectPDU(Acse.RejectResult result,
            Acse.ServiceUserRejectReason reason)
            : base(PduType.AssociateReject, 4)
        {
            // Only single bytes are written, so this writer yields the same bytes as WriteByte in
            // the other constructors.
            StreamWriter sw = new StreamWriter(this, WellKnownTSNs.ExplicitVrBigEndian);
            sw.Write((byte)0);
            sw.Write((byte)result);
            sw.Write((byte)1);
            sw.Write((byte)reason);
        }

        //reject from acse
        public AssociateRejectPDU(Acse.RejectResult result,
            Acse.ServiceProviderAcseRejectReason reason)
            : base(PduType.AssociateReject, 4)
        {
            this.WriteByte(0);
            this.WriteByte((byte)result);
            this.WriteByte(2);
            this.WriteByte((byte)reason);
        }

        //reject from presentation service
        public AssociateRejectPDU(Acse.RejectResult result,
            Acse.ServiceProviderPresentationRejectReason reason)
            : base(PduType.AssociateReject, 4)
        {
            this.WriteByte(0);
            this.WriteByte((byte)result);
            this.WriteByte(3);
            this.WriteByte((byte)reason);
        }


        //Length checker for inbound requests
        public AssociateRejectPDU(uint size) : base(PduType.AssociateReject, 4)
        {
            // Any other declared length fails before the body is read.
            if (size != 4) throw new Acse.ProtocolViolationException("Reject PDU exceeds defined limit of 4 bytes");
            SetLength(Capacity);
        }
        
        //Result for inbound requests
        public Acse.RejectResult Result
        {
            get
            {
                // Offset 6 is the reserved byte after the 6-byte header, so the result sits at 7.
                return (Acse.RejectResult)GetBuffer()[7];
            }
        }
        
        //Rejection source for inbound requests
        public Acse.RejectSource Source
        {
            get
            {
                return (Acse.RejectSource)GetBuffer()[8];
            }
        }
        
        //Rejection reason for inbound requests
        public byte Reason
        {
            get
            {
                // Left as a raw byte because which reason enum applies depends on Source.
                return GetBuffer()[9];
            }
        }
    }
}
