using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    //represents an arbitrary number of pdvs and makes it easy to iterate over them.  If you give it a big enough pdu
    //size it can bear the load of any number of pdvs.
    public sealed class PDataPDU : Pdu, IEnumerable<Pdv>
    {
        //thrown when attempting to add pdv over the max.
        public class OverflowException : ApplicationException
        {
            public OverflowException() : base("Max P-DATA-PDU Size exceeded") { }
        }

        private uint maxsize;
        private List<Pdv> pdvs;

        //useful to avoid sending pdv's bigger than peer requested max in advance of P-DATA send operation
        public uint MaxSize
        {
            get { return maxsize; }
            set { maxsize = value; }
        }

        //MaxSize left at zero to prevent exceding limit on an unchecked add.
        public PDataPDU() : base(PduType.PDataTransfer, 0) { }

        public PDataPDU(uint size) : base(PduType.PDataTransfer, size)
        {
            this.SetLength((long)Capacity);
        }

        IEnumerator<Pdv> IEnumerable<Pdv>.GetEnumerator()
        {
            if (pdvs == null)
            {
                pdvs = new List<Pdv>();
                long foo = this.Position;
                this.Position = 6;
                DicomData.StreamReader sr = new DicomData.StreamReader(this, WellKnownTSNs.ExplicitVrBigEndian);
                int pos = 6;
                while (pos < this.Capacity)
                {
                    UInt32 len = ReadPdvLength(sr, pos);
                    Pdv pdv = new Pdv(this.GetBuffer(), pos, (int)len + 4);
                    this.pdvs.Add(pdv);
                    pos += ((int)len + 4);
                    this.Position = pos;
                }
                this.Position = foo;
            }
            return this.pdvs.GetEnumerator();
        }

        public IEnumerator GetEnumerator()
        {
            if (pdvs == null)
            {
                pdvs = new List<Pdv>();
                long foo = this.Position;
                this.Position = 6;
                DicomData.StreamReader sr = new DicomData.StreamReader(this, WellKnownTSNs.ExplicitVrBigEndian);
                int pos = 6;
                while (pos < this.Capacity)
                {
                    UInt32 len = ReadPdvLength(sr, pos);
                    Pdv pdv = new Pdv(this.GetBuffer(), pos, (int)len + 4);
                    this.pdvs.Add(pdv);
                    pos += ((int)len + 4);
                    this.Position = pos;
                }
                this.Position = foo;
            }
            return this.pdvs.GetEnumerator();
        }

        //reads a pdv length item at pos and makes sure the pdv fits within the pdu buffer
        private UInt32 ReadPdvLength(DicomData.StreamReader sr, int pos)
        {
            if (this.Capacity - pos < 4)
                throw new Acse.ProtocolViolationException("PDV length item exceeds P-DATA-PDU length");
            UInt32 len = sr.ReadUInt32();
            if (len > (uint)(this.Capacity - pos - 4))
                throw new Acse.ProtocolViolationException("PDV length exceeds P-DATA-PDU length");
            return len;
        }

        public void Add(Pdv pdv)
        {
            if ((this.Size + pdv.Capacity) > this.maxsize) throw new OverflowException();
            if (pdvs == null) pdvs = new List<Pdv>();
            pdvs.Add(pdv);
            this.Size += (uint)pdv.Capacity;
        }

        public override void WriteTo(Stream stream)
        {
            base.WriteTo(stream);
            foreach (Pdv pdv in this)
            {
                pdv.WriteTo(stream);
            }
        }
    }
}
