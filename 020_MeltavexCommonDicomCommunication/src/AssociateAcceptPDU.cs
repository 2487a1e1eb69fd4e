/*
 * Builds the body of an outgoing A-ASSOCIATE-AC from an AssociateAccept, or sizes a buffer to
 * receive an incoming one. The build path writes the fixed fields, then the application context
 * item, one presentation-context item per accepted entry, and finally a user-information item.
 * Everything goes big-endian through a StreamWriter over the PDU's own memory stream. Each
 * variable-length item gets a zero length placeholder that is back-patched once its contents are
 * written, and the PDU Size header is set last from the final stream length.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    //an abstraction for working with the AssociationAccept PDU
    public sealed class AssociateAcceptPDU : Pdu
    {
        //I think this just sets up the memory stream.
        void setup_write(AssociateAccept assoc, bool sendOptionals)
        {
            // Explicit VR big endian puts every multi-byte length and field in network byte order,
            // as the PDU wire format requires.
            StreamWriter sw = new StreamWriter(this, WellKnownTSNs.ExplicitVrBigEndian);

            sw.Write(assoc.ProtocolVersion);
            // Two reserved bytes follow the protocol version.
            sw.Write((ushort)0);
            sw.Write(assoc.reserved1);
            sw.Write(assoc.reserved2);
            sw.Write(assoc.reserved3);
            // Each item starts with its type byte, a reserved zero byte and a 16-bit length.
            sw.Write((byte)AssociationItems.ItemType.ApplicationContext);
            sw.Write((byte)0);
            sw.Write((ushort)assoc.NegotiatedApplicationContextName.Length);
            sw.Write(assoc.NegotiatedApplicationContextName.ToString());

            foreach (AssociateAccept.NegotiatedPresentationContextItem i in assoc.acceptedItems)
            {
                sw.Write((byte)AssociationItems.ItemType.PresentationContextAccept);
                sw.Write((byte)0);
                // start is the offset of the length placeholder; the item length counts everything
                // after those two bytes.
                long start = this.Position;
                sw.Write((ushort)0);
                sw.Write(i.Pci);
                // The byte after the context id is reserved, then comes the result code, then
                // another reserved byte.
                sw.Write((byte)0);
                sw.Write((byte)i.Result);
                sw.Write((byte)0);

                // transfer syntax encoding
                sw.Write((byte)AssociationItems.ItemType.TransferSyntax);
                sw.Write((byte)0);

                Uid tsn = i.Tsn;
                sw.Write((ushort)tsn.Length);
                sw.Write(tsn.ToString());


                // update the length item
                long end = this.Position;
                // Example: four bytes for id, reserved, result and reserved, four for the transfer
                // syntax item header, plus a UID whose text takes 17 bytes gives end - (start + 2)
                // = 25.
                ushort length = (ushort)(end - (start + 2));
                // Seek back to patch the placeholder, then return to the end so the next item is
                // appended after this one.
                this.Position = start;
                sw.Write(length);
                this.Position = end;
            }


            sw.Write((byte)AssociationItems.ItemType.UserInfo);
            sw.Write((byte)0);

            // l_user marks the user-information length placeholder, patched only after every
            // sub-item has been written.
            long l_user = this.Position;
            sw.Write((ushort)0);

            //Max PDU
            sw.Write((byte)AssociationItems.ItemType.MaxPduSize);
            sw.Write((byte)0);
            // The maximum length sub-item always carries a 4-byte value.
            sw.Write((ushort)4);
            sw.Write(assoc.maxpdusize);

            //Impl UID
            sw.Write((byte)AssociationItems.ItemType.ImplementationUid);
            sw.Write((byte)0);
            sw.Write((ushort)assoc.implmentationUID.Length);
            sw.Write(assoc.implmentationUID.ToString());

            //Version
            sw.Write((byte)AssociationItems.ItemType.ImplementationVersionName);
            sw.Write((byte)0);
            sw.Write((ushort)assoc.implmentationVersionName.Length);
            sw.Write(assoc.implmentationVersionName);

            // Optional Beginning here:
            // Async ops window
            if (sendOptionals)
            {
                // Asynchronous operations window is invoke then perform, two 16-bit counts, hence
                // the length of 4; written only when sendOptionals is true.
                sw.Write((byte)AssociationItems.ItemType.AsyncronousOperations);
                sw.Write((byte)0);
                sw.Write((ushort)4);
                sw.Write(assoc.invoke);
                sw.Write(assoc.perform);
            }


            // Role Selection 
            // <Optional>
            if (sendOptionals)
            {
                // One role-selection sub-item per accepted role, each with its own back-patched
                // length covering the abstract syntax length field, its text and the scu and scp
                // bytes.
                foreach (AssociateAccept.AcceptedRole ar in assoc.acceptedRoles.Values)
                {
                    sw.Write((byte)AssociationItems.ItemType.ScuScpRole);
                    sw.Write((byte)0);
                    long l_scuscp = this.Position;
                    sw.Write((ushort)0);
                    sw.Write((ushort)ar.asn.Length);
                    sw.Write(ar.asn.ToString());
                    sw.Write(ar.scu);
                    sw.Write(ar.scp);
                    long end_scuscp = this.Position;
		    this.Position = l_scuscp;
                    // Same back-patch as the presentation contexts; the 2 leaves out the
                    // placeholder itself.
                    sw.Write((ushort)(end_scuscp - l_scuscp - 2));
		    this.Position = end_scuscp;
                }
            }
            // </Optional>

            long end_user = this.Position;
            // Covers every user-information sub-item written after the placeholder at l_user.
            ushort length_user = (ushort)(end_user - l_user - 2);
            this.Position = l_user;
            sw.Write(length_user);

            // The 6 header bytes (type, reserved, 32-bit length) are excluded from the PDU length;
            // the Size setter rewrites them at offset 2.
            this.Size = (uint)(this.Length - 6);
        }

        public AssociateAcceptPDU(AssociateAccept accepted, bool sendOptionals)
            : base(PduType.AssociateAccept, 0)
        {
            setup_write(accepted, sendOptionals);
        }

        public AssociateAcceptPDU(AssociateAccept accepted)
            : base(PduType.AssociateAccept, 0)
        {
            // This overload always sends the optional items.
            setup_write(accepted, true);
        }

        public AssociateAcceptPDU(uint size)
            : base(PduType.AssociateAccept, size)
        {
            // Inbound: the base allocates size + 6 bytes, and setting the length to Capacity
            // exposes the whole buffer so it can be filled from the network.
            SetLength((long)Capacity);
        }
    }
}
