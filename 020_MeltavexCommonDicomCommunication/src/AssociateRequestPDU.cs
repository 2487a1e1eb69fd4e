/*
 * Encodes an outgoing A-ASSOCIATE-RQ from Negotiables, or sizes a buffer to receive one. Encoding
 * writes the fixed fields, then the application context, then one presentation-context item per
 * service carrying its abstract syntax and every transfer syntax, then a user-information item.
 * Variable-length items get a zero placeholder that is back-patched once their end is known.
 * Writing the presentation contexts also assigns each service's Pci, so those same service objects
 * are what the accept must later be matched against by that id.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    //building and characterizing an associate request PDU
    public sealed class AssociateRequestPDU : Pdu
    {
        //for outgoing requests
        public AssociateRequestPDU(Negotiables negotiables, string destinationAETtile, bool sendOptionalItems)
            : base(PduType.AssociateRequest, 0)
        {
            // Context ids start at 1 and step by 2, so they stay odd: 1, 3, 5 and so on.
            byte pci = 0x01;
            StreamWriter sw = new StreamWriter(this, WellKnownTSNs.ExplicitVrBigEndian);
            sw.Write(negotiables.ProtocolVersion);
            sw.Write((ushort)0);
            // The called AE title is padded with spaces to the 16-byte field.
            string s = destinationAETtile.PadRight(16, ' ');
            sw.Write(s);

            s = negotiables.AETitle;
            sw.Write(s);

            // Thirty-two reserved zero bytes complete the fixed part.
            for (int i = 0; i < 32; i++)
            {
                sw.Write((byte)0);
            }

            sw.Write((byte)AssociationItems.ItemType.ApplicationContext);
            sw.Write((byte)0);
            sw.Write((ushort)(AssociationItems.ApplicationContextName.Length));
            sw.Write(AssociationItems.ApplicationContextName.ToString());

            foreach (DicomService svc in negotiables.EnumerateServices())
            {
                sw.Write((byte)AssociationItems.ItemType.PresentationContextRequest);
                sw.Write((byte)0);
                long start = this.Position;
                sw.Write((ushort)0);
                sw.Write(pci);
                // The id is stored on the service; ConformantOnAcceptHandler uses it to map
                // accepted items back to services.
                svc.Pci = pci;
                pci += 2;
                sw.Write((byte)0);
                sw.Write((byte)0);
                sw.Write((byte)0);

                sw.Write((byte)AssociationItems.ItemType.AbstractSyntax);
                sw.Write((byte)0);
                Uid uid = svc.Asn;
                sw.Write((ushort)(uid.Length));
                sw.Write(uid.ToString());

                // Each offered transfer syntax becomes its own sub-item inside the same
                // presentation context.
                List<TransferSyntax>.Enumerator tsns = svc.EnumTSNs();
                while (tsns.MoveNext())
                {
                    sw.Write((byte)AssociationItems.ItemType.TransferSyntax);
                    sw.Write((byte)0);
                    uid = tsns.Current;
                    sw.Write((ushort)(uid.Length));
                    sw.Write(uid.ToString());
                }

                long end = this.Position;
                this.Position = start;
                // Back-patch: the length counts only the bytes after the 2-byte placeholder.
                sw.Write((ushort)(end - start - 2));
                this.Position = end;

            }

            sw.Write((byte)AssociationItems.ItemType.UserInfo);
            sw.Write((byte)0);

            long l_user = this.Position;
            sw.Write((ushort)0);

            sw.Write((byte)AssociationItems.ItemType.MaxPduSize);
            sw.Write((byte)0);
            // The maximum length value is always 4 bytes.
            sw.Write((ushort)4);
            sw.Write(negotiables.MaxPDUSize);

            sw.Write((byte)AssociationItems.ItemType.ImplementationUid);
            sw.Write((byte)0);
            sw.Write((ushort)(negotiables.ImplementationUID.Length));
            sw.Write(negotiables.ImplementationUID.ToString());

            if (sendOptionalItems)
            {
                sw.Write((byte)AssociationItems.ItemType.AsyncronousOperations);
                sw.Write((byte)0);
                // Invoke is written first, then perform.
                sw.Write((ushort)4);
                sw.Write((ushort)negotiables.Invoke);
                sw.Write((ushort)negotiables.Perform);
            }

            if (sendOptionalItems)
            {
                // done keeps a single role item per abstract syntax when several services share
                // one, so the first such service decides the scu and scp bytes.
                List<Uid> done = new List<Uid>();
                foreach (DicomService svc in negotiables.EnumerateServices())
                {
                    Uid asn = svc.Asn;
                    if (!done.Contains(asn))
                    {
                        done.Add(asn);
                        sw.Write((byte)AssociationItems.ItemType.ScuScpRole);
                        sw.Write((byte)0);
                        long l_role = this.Position;
                        sw.Write((ushort)0);
                        sw.Write(asn.Length);
                        sw.Write(asn.ToString());
                        byte scu=0;
                        // Role.Both sets both scu and scp to 1.
                        if (svc.NegotiableRole == DicomService.Role.Scu || svc.NegotiableRole == DicomService.Role.Both)
                        {
                            scu = 1;
                        }
                        byte scp = 0;
                        if (svc.NegotiableRole == DicomService.Role.Scp || svc.NegotiableRole == DicomService.Role.Both)
                        {
                            scp = 1;
                        }
                        sw.Write(scu);
                        sw.Write(scp);
                        long end_role = this.Position;
                        this.Position = l_role;
                        sw.Write((ushort)(end_role - l_role - 2));
                        this.Position = end_role;
                    }
                }
            }

            // The version name is written last, after any optional items.
            sw.Write((byte)AssociationItems.ItemType.ImplementationVersionName);
            sw.Write((byte)0);
            sw.Write((ushort)negotiables.ImplementationVersionName.Length);
            sw.Write(negotiables.ImplementationVersionName);

            long end_user = this.Position;

            ushort length_user = (ushort)(end_user - l_user - 2);
            this.Position = l_user;
            sw.Write(length_user);

            // Size excludes the 6-byte header; SetLength then trims the stream to header plus
            // body.
            this.Size = (uint)(this.Length - 6);
            this.SetLength((long)(this.Size + 6));
        }

//from the incoming pdu
        public AssociateRequestPDU(uint size)
            : base(PduType.AssociateRequest, size)
        {
            // Inbound: expose the full size + 6 buffer so it can be filled from the network.
            SetLength((long)Capacity);
        }
    }

}
