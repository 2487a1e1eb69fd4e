using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
    /// <summary>
    /// A service class that concrete DICOM services derive from.
    /// </summary>
    public class DicomService : IDisposable
    {
        protected IVrDictionary privateDictionary;
        protected object tag;

        #region Static stuff
        static Parser parser = new Parser();
        class Parser
        {
            static ushort messageId;
            public static ushort NextMessageID()
            {
                // When the counter sits at 65535, it is bumped once more so the increment below
                // skips zero and hands out 1. IDs run 1..65535 and then wrap to 1, so zero is
                // never returned.
                if ((ushort)(messageId + 1) == 0)
                    messageId++;
                // The counter stores the new value before returning it, so the value returned
                // always matches the stored state.
                return (ushort)(messageId = (ushort)(messageId + 1));
            }
        }
        protected static ushort NextMessageID()
        {
            // The counter is static and shared by every service, so all callers lock the one
            // static parser instance to keep the read and increment together.
            lock (parser)
            {
                return Parser.NextMessageID();
            }
        }
        #endregion

        public IVrDictionary PrivateDictionary { get => privateDictionary; set => privateDictionary = value; }
        public object Tag { get => tag; set => tag = value; }

        /// <summary>
        /// An Enum Role indicates which role the service plays. 
        /// </summary>
        public enum Role
        {
            // The class implements the Service Class User role.
            Scu,
            // The class implements the Service Class Provider role.
            Scp,
            // The class implements both roles.
            Both
        }

        /// <summary>
        /// Handler for indication messages.
        /// </summary>
        public EventHandler<MessageEventArgs> IndicationEventHandler;
        /// <summary>
        /// Handler for confirmation messages.
        /// </summary>
        public EventHandler<MessageEventArgs> ConfirmationEventHandler;

        #region Constructor
        /// <summary>
        /// Constructor creates a new DicomService with an abstract syntax,
        /// a role and one transfer syntax.
        /// </summary>
        /// <param name="asn"></param>
        /// <param name="role"></param>
        /// <param name="tsn"></param>
        public DicomService(AbstractSyntax asn, Role role, TransferSyntax tsn)
        {
            // Each new service starts with the shared dictionary; a caller can replace it later
            // through PrivateDictionary.
            privateDictionary = Meltavex.Common.DicomData.Dicom.NRDictionary;

            if (asn == null)
                throw new ApplicationException("A DICOM service must have an ASN");

            if (tsn == null)
                throw new ApplicationException("A DICOM service must have at least one TSN");

            this.role = role;
            this.asn = asn;
            tsnEnum.Add(tsn);

        }
        /// <summary>
        /// Constructor creates a new DicomService with an abstract syntax,
        /// a role and a list of transfer syntaxes.
        /// </summary>
        /// <param name="asn"></param>
        /// <param name="role"></param>
        /// <param name="tsnList"></param>
        public DicomService(AbstractSyntax asn, Role role, List<TransferSyntax> tsnList)
        {
            privateDictionary = Meltavex.Common.DicomData.Dicom.NRDictionary;

            if (asn == null)
                throw new ApplicationException("A DICOM service must have an ASN");

            // A null list and an empty list are both rejected, so every service holds at least one
            // transfer syntax to propose.
            if (tsnList == null)
                throw new ApplicationException("A DICOM service must have at least one TSN");
            else if (tsnList.Count == 0)
                throw new ApplicationException("A DICOM service must have at least one TSN");

            this.role = role;
            this.asn = asn;
            // The caller's items are copied into the service's own list, so changing the caller's
            // list later does not change what Supports reports.
            tsnEnum.AddRange(tsnList);
        }

        #endregion

        public byte Pci { get => pci; set => pci = value; }
        public Acse ACSE => acse;

        #region Accepted
        /// <summary>
        /// Accept the proposed DICOM service(class) with the agreed role, TSN
        /// presentation context id and the Association reference.
        /// </summary>
        /// <param name="role"></param>
        /// <param name="tsn"></param>
        /// <param name="pci"></param>
        /// <param name="acse"></param>
        public virtual void Accepted(Role role, TransferSyntax tsn, byte pci, Acse acse)
        {
            // A second acceptance is refused until UnAccepted clears the flag; otherwise the
            // negotiated values would be overwritten silently.
            if (accepted)
                throw new ApplicationException("Service already accepted");

            this.acroleAccepted = role;
            tsnAccepted = tsn;
            this.pci = pci;
            this.acse = acse;

            accepted = true;
        }
        public virtual void UnAccepted()
        {
            // Only the flag is cleared here; the previously accepted role, syntax, context id and
            // association stay until Dispose.
            accepted = false;
        }
        #endregion

        #region Getters and Setters
        public Role NegotiableRole { get => role; set => role = value; }
        public Role AcceptedRole => acroleAccepted;
        public AbstractSyntax Asn => asn;
        public TransferSyntax AcceptedTsn => tsnAccepted;
        /// <summary>
        /// The enumerator walks the live list, and it becomes invalid if the list changes during
        /// enumeration.
        /// </summary>
        public List<TransferSyntax>.Enumerator EnumTSNs()
        {
            return tsnEnum.GetEnumerator();
        }
        public bool Supports(TransferSyntax tsn)
        {
            return tsnEnum.Contains(tsn);
        }
        #endregion
        #region Decoding Utility Methods 

        /// <summary>
        /// Decode the PDV into protocol messages
        /// </summary>
        public virtual void Decode( Pdv pdv )
        {
            throw new NotImplementedException( "Decode" );
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Release resources
        /// </summary>
        public virtual void Dispose()
        {
            // A message still being assembled is closed first, so its resources are freed before
            // the association state is reset.
            if( curMessage != null )
            {
                curMessage.Close();
                curMessage = null;
            }
            acse = null;
            tsnAccepted = null;
            pci = 0x00;
            // The accepted role falls back to the negotiable role instead of being left at an enum
            // default.
            acroleAccepted = role;
        }
        #endregion

        #region MessageEventArgs
        /// <summary>
        /// The EventArgs with Message
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            public Message message;

            /// <summary>
            /// Constructor.  
            /// </summary>
            /// <param name="message">Indication or Confirmation event mapping with indication or confirmation message</param>
            public MessageEventArgs( Message message )
            {
                this.message = message;
            }
        }
        #endregion

        #region Fields
        // derived classes can use these
        protected Acse acse;
        protected bool accepted;
        Role role, acroleAccepted;
        protected byte pci;
        AbstractSyntax asn;
        TransferSyntax tsnAccepted;
        List<TransferSyntax> tsnEnum = new List<TransferSyntax>();

        #endregion
        protected Message curMessage;
    }
}
