namespace Meltavex.Common.DicomCommunications.Ris
{
    using DicomData;
    using static Meltavex.Common.DicomCommunications.DicomService;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This service supports the ability for an Application Entity to perform
    /// the MPPS creation (N-CREATE) operation associated with a series of images.
    /// An Application Entity may acquire multiple image instances with a single
    /// Modality Performed Procedure Step SOP Instance as well.
    /// Requirements Specified in PS 3.4 section K.3.3
    /// </summary>
	public class CreateModalityPerformedProcedureStepService : NormalizedService
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="role">SCU/SVP Role</param>
        /// <param name="tsn">Type of Transfer Syntax</param>
		public CreateModalityPerformedProcedureStepService(Role role, TransferSyntax tsn) : base(CreateModalityPerformedProcedureStepSOP, role, tsn)
		{
		}

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="role">SCU/SVP Role</param>
        /// <param name="tsns">List of Transfer Syntax Types</param>
		public CreateModalityPerformedProcedureStepService(Role role,List<TransferSyntax> tsns) : base(CreateModalityPerformedProcedureStepSOP, role, tsns)
		{
		}

        /// <summary>
        /// Sends N-Create request.
        /// </summary>
        /// <param name="iod">Modality Performed Procedure Step IOD</param>
        /// <param name="instanceUID">Intended SOP Instance UID</param>
        /// <returns>The message id for the request message that was sent.</returns>
        public UInt16 Create(ElementList iod, Uid instanceUID)
		{
            // The request goes out on this service's association. The returned message id is what
            // lets the caller match the later OnCreateConfirmation.
            return NCreateRequest(iod, instanceUID, Asn);
		}

        /// <summary>
        /// Indicates synchronus or asynchronus N-Create confirmation.
        /// Requirments specified in PS 3.4 section K.3.3.2.1
        /// </summary>
		public event EventHandler<MessageEventArgs> OnCreateConfirmation;

        /// <summary>
        /// Indicates synchronus or asynchronus N-Create indication.
        /// Requirments specified in PS 3.4 section K.3.3.3.1
        /// </summary>
        public event EventHandler<MessageEventArgs> OnCreateIndication;

        /// <summary>
        /// Sends the N-Create response.
        /// </summary>
        /// <param name="status">Return SOP Instance</param>
        /// <param name="iod">Return IOD for the SOP Instance</param>
        /// <param name="msgID">Original Message ID</param>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        public void CreateResponse(ElementList status, ElementList iod, UInt16 msgID, Uid instanceUID)
		{
            // msgID must be the id from the N-CREATE indication being answered, so the peer can
            // pair this response with its request.
            NCreateResponse(status, iod, msgID, instanceUID, Asn);
		}

        /// <summary>
        /// Sends the N-Set request.
        /// </summary>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        /// <param name="iod">Modality Performed Procedure Step IOD</param>
        /// <returns>The message id for the request message that was sent.</returns>
        public UInt16 Set(Uid instanceUID,ElementList iod)
		{
            return NSetRequest(instanceUID, iod, Asn);
		}

        /// <summary>
        /// Indicates synchronus or asynchronus N-Set confirmation.
        /// Requirments specified in PS 3.4 section K.3.3.2.2
        /// </summary>
		public event EventHandler<MessageEventArgs> OnSetConfirmation;

        /// <summary>
        /// Indicates synchronus or asynchronus N-Set indication.
        /// Requirments specified in PS 3.4 section K.3.3.3.2
        /// </summary>
        public event EventHandler<MessageEventArgs> OnSetIndication;

        /// <summary>
        /// Sends the N-Set response.
        /// </summary>
        /// <param name="status">Return SOP Instance</param>
        /// <param name="iod">Return IOD for the SOP Instance</param>
        /// <param name="msgID">Original Message ID</param>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        public void SetResponse(ElementList status, ElementList iod, UInt16 msgID, Uid instanceUID)
		{
			// msgID must be the id from the N-SET indication being answered.
			NSetResponse(status, iod, msgID, instanceUID, Asn);
		}

        /// <summary>
        /// Decodes the recieved Protocol Data Value.
        /// </summary>
        /// <param name="pdv">Recieved Protocol Data Value from the peer</param>
        /// <seealso cref="NormalizedService"/>
		public override void Decode(Pdv pdv)
		{
			// A null PDV is rejected before any partial message state is created or changed.
			if (pdv == null)
			{
				throw new ArgumentNullException("pdv");
			}
			
			// A message can arrive split over several PDVs. A new Message is built only for the
			// first fragment, and later fragments are added to the same one.
			if (curMessage == null)
			{
				curMessage = new Message(AcceptedTsn,pci);
                // The private dictionary is attached before the first OnRecieve call, so every
                // fragment of the message is decoded with it.
                curMessage.PrivateDictionary = privateDictionary;
			}
			
			curMessage.OnRecieve(pdv);
			
			// A message is complete only on the last fragment of its data set, or on the last
			// fragment of its command set when the command says no data set follows. Every other
			// fragment only adds to curMessage and raises no event.
			if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) || ((pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) && (curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)))
			{
                switch (curMessage.Command)
                {
						case Message.CommandId.NSetRequest:
						{
							this.OnSetIndication(this, new MessageEventArgs(curMessage));
							break;
						}
						
						case Message.CommandId.NSetResponse:
						{
							this.OnSetConfirmation(this, new MessageEventArgs(curMessage));
							break;
						}
						
						case Message.CommandId.NCreateRequest:
						{
							this.OnCreateIndication(this, new MessageEventArgs(curMessage));
							break;
						}
						
						case Message.CommandId.NCreateResponse:
						{
							this.OnCreateConfirmation(this, new MessageEventArgs(curMessage));
							break;
						}
						
						// This service only accepts N-SET and N-CREATE commands. Any other command
						// ends decoding with an ArgumentException.
						default:
						{
							throw new ArgumentException("Invalid Action");
						}
				}
				
				// The buffer is cleared only after the event handler returns, so the next PDV
				// starts a new message. Handlers that keep the message must hold the reference
				// from MessageEventArgs.
				curMessage = null;
			}
		}

        /// <summary>
        /// Abstract Service Identifier
        /// Requirments specified in PS 3.4 section K.3.3.1.1.1
        /// </summary>
		public static readonly AbstractSyntax CreateModalityPerformedProcedureStepSOP = new AbstractSyntax("1.2.840.10008.3.1.2.3.3","Create Modality Performed Procedure Step SOP");
	}
}
