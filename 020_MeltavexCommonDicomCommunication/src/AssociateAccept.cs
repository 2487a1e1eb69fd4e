/*
 * Parses the body of an associate-accept PDU into public fields: the fixed header, the negotiated
 * application context, the result for each presentation context and the user information
 * sub-items. The reader uses big-endian order. Each item is read as a type byte, a reserved byte
 * and a 2-byte length, and item types the outer switch does not handle are skipped by that length.
 * The parameterless constructor leaves every field empty for callers that fill them in themselves.
 */
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using System.IO;

namespace Meltavex.Common.DicomCommunications
{
    public sealed class AssociateAccept
    {
        private ushort protocolVersion;
        public ushort ProtocolVersion { get { return protocolVersion; } set { protocolVersion = value; } }
		/// <summary>
		/// Fixed-size header fields, copied as read without interpretation: 16 chars, 16 chars and
		/// 32 bytes.
		/// </summary>
		public char[] reserved1;
		public char[] reserved2;
        public byte[] reserved3;
        /// <summary>
        /// Values of the presentation context result byte; a transfer syntax sub-item is read only
        /// after Acceptance (0).
        /// </summary>
        public enum ResultReason : byte { Acceptance = 0, UserRejection = 1, NoReason = 2, AbstractSyntaxNotSupported = 3, TransferSyntaxNotSupported = 4 };
        private Uid applicationContextUID;
        public Uid NegotiatedApplicationContextName { get { return applicationContextUID; } set { applicationContextUID = value; } }
        public class NegotiatedPresentationContextItem
        {
            byte id;
            ResultReason result;
            TransferSyntax tsn;

            public NegotiatedPresentationContextItem() { }
            public NegotiatedPresentationContextItem(byte pci, ResultReason result, TransferSyntax tsn) { this.id = pci; this.result = result; this.tsn = tsn; }

            public byte Pci { get { return id; } set { id = value; } }
            public ResultReason Result { get { return result; } set { result = value; } }
            public TransferSyntax Tsn { get { return tsn; } set { tsn = value; } }
        }
        /// <summary>
        /// One entry per presentation context item in PDU order, including rejected items, whose
        /// Tsn is left unset.
        /// </summary>
        public List<NegotiatedPresentationContextItem> acceptedItems = new List<NegotiatedPresentationContextItem>();
        public uint maxpdusize;
        public Uid implmentationUID;
        public string implmentationVersionName;
        public ushort invoke;
        public ushort perform;

        public class AcceptedRole
        {
            public Uid asn;
            public byte scu;
            public byte scp;

            public AcceptedRole() { }
            public AcceptedRole(Uid asn, byte scu, byte scp) { this.asn = asn; this.scu = scu; this.scp = scp; }
        }
        /// <summary>
        /// Keyed by abstract syntax UID; when several role items name the same UID, the first one
        /// is kept.
        /// </summary>
        public Dictionary<Uid, AcceptedRole> acceptedRoles = new Dictionary<Uid, AcceptedRole>();
        /// <summary>
        /// Returns null rather than throwing when no role item was received for asn.
        /// </summary>
        public AcceptedRole GetRole(Uid asn)
        {
            if (acceptedRoles.ContainsKey(asn)) return acceptedRoles[asn];
            return null;
        }

        /// <summary>
        /// Construct a new Associate Accept item
        /// </summary>
        public AssociateAccept() { }

        /// <summary>
        /// Reads from the PDU's current position, which must be at the start of the body after the
        /// 6-byte header, and consumes items until Position reaches Length.
        /// </summary>
        public AssociateAccept(AssociateAcceptPDU pdu)
        {
            DicomData.StreamReader reader = new DicomData.StreamReader((Stream)pdu, WellKnownTSNs.ExplicitVrBigEndian);

            ProtocolVersion = reader.ReadUInt16();
            // The 16-bit field after the protocol version is reserved and discarded.
            reader.ReadUInt16();

            reserved1 = reader.ReadChars(16);
			reserved2 = reader.ReadChars(16);
            reserved3 = reader.ReadBytes(32);
            while (pdu.Position < pdu.Length)
            {
                AssociationItems.ItemType type = (AssociationItems.ItemType)reader.ReadByte();
                reader.ReadByte(); //reserved
                ushort itemlength = reader.ReadUInt16();
                switch (type)
                {
                    case AssociationItems.ItemType.ApplicationContext:
                        NegotiatedApplicationContextName = new Uid(new string(reader.ReadChars(itemlength)));
                        break;
                    case AssociationItems.ItemType.PresentationContextAccept:
                        NegotiatedPresentationContextItem presContextItem = new NegotiatedPresentationContextItem();
                        presContextItem.Pci = reader.ReadByte();
                        reader.ReadByte();
                        presContextItem.Result = (ResultReason)reader.ReadByte();
                        reader.ReadByte();
                        if (presContextItem.Result == AssociateAccept.ResultReason.Acceptance)
                        {
                            // Only one sub-item is read after an accepted result; any sub-item
                            // that is not a transfer syntax is skipped by its length, leaving Tsn
                            // unset.
                            byte presItemType = reader.ReadByte();
                            reader.ReadByte();
                            ushort presItemLength = reader.ReadUInt16();
                            type = (AssociationItems.ItemType)presItemType;
                            switch (type)
                            {
                                case AssociationItems.ItemType.TransferSyntax:
                                    presContextItem.Tsn = WellKnownTSNs.Get(new string(reader.ReadChars(presItemLength)));
                                    break;
                                default:
                                    pdu.Position += presItemLength;
                                    break;
                            }
                        }
                        acceptedItems.Add(presContextItem);
                        break;
                    case AssociationItems.ItemType.UserInfo:
                        // Marks where the user information item ends, so the sub-item loop reads
                        // only its own bytes before the outer loop resumes.
                        ushort endPos = (ushort)(pdu.Position + itemlength);
                        while (pdu.Position < endPos)
                        {
                            byte userItemType = reader.ReadByte();
                            reader.ReadByte();
                            ushort userItemLength = reader.ReadUInt16();
                            type = (AssociationItems.ItemType)userItemType;
                            switch (type)
                            {
                                case AssociationItems.ItemType.MaxPduSize:
                                    // Example: bytes 00 00 40 00 give a maximum PDU size of 16384.
                                    maxpdusize = reader.ReadUInt32();
                                    break;
                                case AssociationItems.ItemType.ImplementationUid:
                                    implmentationUID = new Uid(new string(reader.ReadChars(userItemLength)));
                                    break;
                                case AssociationItems.ItemType.ImplementationVersionName:
                                    implmentationVersionName = new string(reader.ReadChars(userItemLength));
                                    break;
                                case AssociationItems.ItemType.AsyncronousOperations:
                                    invoke = reader.ReadUInt16();
                                    perform = reader.ReadUInt16();
                                    break;
                                case AssociationItems.ItemType.ScuScpRole:
                                    // A role item holds a 2-byte UID length, the UID characters,
                                    // then one byte each for the SCU and SCP role flags.
                                    ushort uidLength = reader.ReadUInt16();
                                    AcceptedRole role = new AcceptedRole();
                                    role.asn = new Uid(new string(reader.ReadChars(uidLength)));
                                    role.scu = reader.ReadByte();
                                    role.scp = reader.ReadByte();
                                    if (!acceptedRoles.ContainsKey(role.asn)) acceptedRoles.Add(role.asn, role);
                                    break;
                            }
                        }
                        break;
                    default:
                        // Unrecognized top-level items are skipped by their declared length,
                        // keeping the reader aligned on the next item header.
                        pdu.Position += itemlength;
                        break;
                }
            }
        }
    }
}
