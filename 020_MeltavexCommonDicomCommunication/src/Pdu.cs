using System;
using Meltavex.Common.DicomData;
using System.IO;

namespace Meltavex.Common.DicomCommunications
{
    //A common means for working with DICOM PDUs.
    public class Pdu : MemoryStream
    {
        public enum PduType : byte
        {
            Null = 0x00,
            AssociateRequest = 0x01,
            AssociateAccept = 0x02,
            AssociateReject = 0x03,
            PDataTransfer = 0x04,
            ReleaseRequest = 0x05,
            ReleaseResponse = 0x06,
            AssociationAbort = 0x07,
        };

        private PduType type;

        private uint size;

        public PduType Type
        {
            get { return type; }
        }

        public uint Size
        {
            get { return size; }
            set
            {
                size = value;
                long pos = this.Position;
                this.Position = 2;
                DicomData.StreamWriter sw = new DicomData.StreamWriter(this,
                    WellKnownTSNs.ExplicitVrBigEndian);
                sw.Write(size);
                this.Position = pos;
            }
        }

        //creates a memorystream with a block of bytes equal to size+6 bytes. Writes the pdu
        //type, size, and you can write the rest.
        public Pdu(PduType type, uint size)
            : base((int)size + 6)
        {
            this.type = type;
            this.size = size;
            DicomData.StreamWriter sw = new DicomData.StreamWriter(this, WellKnownTSNs.ExplicitVrBigEndian);
            sw.Write((byte)type);
            sw.Write((byte)0);
            sw.Write(size);
        }
    }
}
