using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    ///<summary>Provides access to information from a received association request.</summary>
    public sealed class AssociateRequest
    {
        public class RequestedPresentationContextItem
        {
            public byte pci;
            public Uid asn;
            public List<Uid> tsns;

            public RequestedPresentationContextItem() { this.tsns = new List<Uid>(); }
        }

        public class RequestedRole
        {
            public Uid asn;
            public byte scu;
            public byte scp;
        }

        ushort protocolVersion = 1;
        uint maxPduSize = 0;
        Uid applicationContextName = AssociationItems.ApplicationContextName;
        ushort perform = 1;
        ushort invoke = 1;
        string requestedImplementationVersionName = "";
        public List<RequestedPresentationContextItem> presentationContextItems;
        public Dictionary<Uid, RequestedRole> roleItems;
        string callingAETitle = "";
        string calledAETitle = "";
        public byte[] reserved_bytes;
        Uid requestedImplementationUID;

        ///<summary>Constructs an AssociateRequest from a pdu stream.  Used in SCP mode.</summary>
        public AssociateRequest(AssociateRequestPDU pdu)
        {
            roleItems = new Dictionary<Uid, RequestedRole>();
            presentationContextItems = new List<RequestedPresentationContextItem>();
            StreamReader sr = new StreamReader(pdu, WellKnownTSNs.ExplicitVrBigEndian);
            this.protocolVersion = sr.ReadUInt16();
            sr.ReadUInt16();
            this.calledAETitle = new string(sr.ReadChars(16));
            this.callingAETitle = new string(sr.ReadChars(16));
            this.reserved_bytes = sr.ReadBytes(32);

            while (pdu.Position < pdu.Length)
            {
                AssociationItems.ItemType type = (AssociationItems.ItemType)sr.ReadByte();
                sr.ReadByte();
                ushort length = sr.ReadUInt16();

                switch (type)
                {
                    case AssociationItems.ItemType.ApplicationContext:
                        this.applicationContextName = new Uid(new string(
                            sr.ReadChars(length)));
                        break;
                    case AssociationItems.ItemType.PresentationContextRequest:
                        long pos = pdu.Position;
                        RequestedPresentationContextItem rpci =
                            new RequestedPresentationContextItem();
                        rpci.pci=sr.ReadByte();
                        sr.ReadByte();
                        sr.ReadByte();
                        sr.ReadByte();
                        while (pdu.Position < pos + length)
                        {
                            type = (AssociationItems.ItemType)sr.ReadByte();
                            sr.ReadByte();
                            ushort s_length = sr.ReadUInt16();
                            switch (type)
                            {
                                case AssociationItems.ItemType.AbstractSyntax:
                                    rpci.asn = new Uid(new string(sr.ReadChars(s_length)));
                                    break;
                                case AssociationItems.ItemType.TransferSyntax:
                                    rpci.tsns.Add(new Uid(new string(sr.ReadChars(s_length))));
                                    break;
                                default:
                                    pdu.Position += s_length;
                                    break;
                            }
                        }
                        this.presentationContextItems.Add(rpci);
                        break;
                    case AssociationItems.ItemType.UserInfo:
                        ushort end = (ushort)(pdu.Position + length);
                        while (pdu.Position < end)
                        {
                            type = (AssociationItems.ItemType)sr.ReadByte();
                            sr.ReadByte();
                            ushort l_length = sr.ReadUInt16();

                            switch (type)
                            {
                                case AssociationItems.ItemType.MaxPduSize:
                                    this.maxPduSize = sr.ReadUInt32();
                                    break;

                                case AssociationItems.ItemType.ImplementationUid:
                                    this.requestedImplementationUID = new Uid(new string(
                                        sr.ReadChars(l_length)));
                                    break;

                                case AssociationItems.ItemType.ImplementationVersionName:
                                    this.requestedImplementationVersionName = new string(
                                        sr.ReadChars(l_length));
                                    break;

                                case AssociationItems.ItemType.AsyncronousOperations:
                                    this.invoke = sr.ReadUInt16();
                                    this.perform = sr.ReadUInt16();
                                    break;

                                case AssociationItems.ItemType.ScuScpRole:
                                    ushort ul_length = sr.ReadUInt16();
                                    RequestedRole rr = new RequestedRole();
                                    rr.asn = new Uid(new string(sr.ReadChars(ul_length)));
                                    rr.scu = sr.ReadByte();
                                    rr.scp = sr.ReadByte();
                                    if (!roleItems.ContainsKey(rr.asn))
                                    {
                                        roleItems.Add(rr.asn, rr);
                                    }
                                    break;

                                default:
                                    sr.ReadBytes(l_length);
                                    break;
                            }
                        }
                        break;
                    default:
                        pdu.Position += length;
                        break;
                }
            }
        }


        ///<summary>Gets the variable item indicating the executed PDU within an AssociateRequestPDU.  This should be
        /// set to 1 under this version of the standard.</summary>
        public ushort ProtocolVersion
        {
            get { return protocolVersion; }
            set { protocolVersion = value; }
        }


        ///<summary>Gets the variable item indicating the application context executed under this Association.  This should be
        /// set to the DICOM application context.</summary>
        public Uid ApplicationContextName
        {
            get { return applicationContextName; }
            set { applicationContextName = value; }
        }


        ///<summary>Gets the variable item indicating the maximum size of a single PDU. Pass zero for no limit.</summary>
        public uint MaxPDUSize
        {
            get { return maxPduSize; }
            set { maxPduSize = value; }
        }


        ///<summary>Gets the variable item indicating the maximum number of outstanding operations to be performed during the calling-AEs role as invoker.  Pass zero for no limit.</summary>
        public ushort Perform
        {
            get { return perform; }
            set { perform = value; }
        }


        ///<summary>Gets the variable item indicating the maximum number of outstanding operations to be invoked during the calling-AEs role as performer.  Pass zero for no limit.</summary>
        public ushort Invoke
        {
            get { return invoke; }
            set { invoke = value; }
        }



        ///<summary>Gets or sets the variable item indicating a version identifier for the implementation model of the product.  For example "DICOM Editor 1.0".</summary>
        public string ImplementationVersionName
        {
            get { return requestedImplementationVersionName; }
            set { requestedImplementationVersionName = value; }
        }

        ///<summary>Gets or sets the variable item indicating an identifier for the implementation model of the product.</summary>
        public Uid ImplementationUID
        {
            get { return requestedImplementationUID; }
            set
            {
                requestedImplementationUID = value;
            }
        }

        ///<summary>Gets the AETitle of the calling Application Entity. For example "Anonymous " with trailing whitespace trimmed away.</summary>
        public string CallingAETitle
        {
            get
            {
                return callingAETitle.Trim();
            }
            set
            {
                string s = value;

                if (s.Length > 16)
                {
                    throw new ApplicationException();
                }
                if (s.Length < 16)
                {
                    s = s.PadRight(16);
                }
                this.callingAETitle = s;
            }
        }

        ///<summary>Gets the AETitle of the called Application Entity. For example "ArchiveSCP " with trailing whitespace trimmed away.</summary>
        public string CalledAETitle
        {
            get
            {
                return calledAETitle.Trim();
            }
            set
            {
                string s = value;

                if (s.Length > 16)
                {
                    throw new ApplicationException("Invalid Called AE Title");
                }
                if (s.Length < 16)
                {
                    s = s.PadRight(16);
                }
                this.calledAETitle = s;
            }
        }

        public RequestedRole GetRole(Uid asn)
        {
            if (roleItems.ContainsKey(asn))
            {
                return roleItems[asn];
            }
            return null;
        }

    }
}
