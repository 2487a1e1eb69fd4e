namespace Meltavex.Common.DicomCommunications.Ris
{
    using DicomData;
    using static Meltavex.Common.DicomCommunications.DicomService;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This service supports the ability for an application entity to perform
    /// the Performed Procedure Step Creation (N-CREATE) and Set operations
    /// associated with a series of images.
    /// Requirements Specified in PS 3.4 section K.3.4
    /// </summary>
	public class GeneralPurposePerformedProcedureStepService : NormalizedService
    {
        /// <summary>
        /// Abstract Service Identifier
        /// Requirments specified in PS 3.4 section K.3.4.1.1.1
        /// </summary>
        public static readonly AbstractSyntax GeneralPurposePerformedProcedureStepSOP = new AbstractSyntax("1.2.840.10008.5.1.4.32.3","General Purpose Performed Procedure Step SOP");

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="role">SCU/SVP Role</param>
        /// <param name="tsn">Type of Transfer Syntax</param>
		public GeneralPurposePerformedProcedureStepService(Role role, TransferSyntax tsn) : base(GeneralPurposePerformedProcedureStepSOP, role, tsn)
		{
		}

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="role">SCU/SVP Role</param>
        /// <param name="tsns">List of Transfer Syntax Types</param>
		public GeneralPurposePerformedProcedureStepService(Role role, List<TransferSyntax> tsns) : base(GeneralPurposePerformedProcedureStepSOP, role, tsns)
		{
		}

        /// <summary>
        /// Sends N-Create request.
        /// </summary>
        /// <param name="iod">General Performed Procedure Step IOD</param>
        /// <param name="instanceUID">Intended SOP Instance UID</param>
        /// <returns>The message id for the request message that was sent.</returns>
        public UInt16 Create(ElementList iod, Uid instanceUID)
		{
            // The request goes out on this service's association. Keep the returned id to match
            // the OnCreateConfirmation that answers it.
            return NCreateRequest(iod, instanceUID, Asn);
		}

        /// <summary>
        /// Indicates synchronus or asynchronus N-Create confirmation.
        /// Requirments specified in PS 3.4 section K.3.4.2.1
        /// </summary>
		public event EventHandler<MessageEventArgs> OnCreateConfirmation;

        /// <summary>
        /// Indicates synchronus or asynchronus N-Create indication.
        /// Requirments specified in PS 3.4 section K.3.5.3.1
        /// </summary>
        public event EventHandler<MessageEventArgs> OnCreateIndication;

        /// <summary>
        /// Sends the N-Create response.
        /// </summary>
        /// <param name="status">Return SOP Instance</param>
        /// <param name="iod">Return IOD for the SOP Instance</param>
        /// <param name="msgID">Original Message ID</param>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        public void CreateResponse(ElementList status, ElementList iod,UInt16 msgID,Uid instanceUID)
		{
            // msgID must echo the id of the N-CREATE indication being answered.
            NCreateResponse(status, iod, msgID, instanceUID, Asn);
		}

        /// <summary>
        /// Sends the N-Get request.
        /// </summary>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        /// <param name="iod">General Performed Procedure Step IOD</param>
        /// <returns>The message id for the request message that was sent.</returns>
        public UInt16 Get(Uid instanceUID, ElementList iod)
		{
            // The iod here names the attributes to fetch from the instance. The returned id pairs
            // with the later OnGetConfirmation.
            return NGetRequest(instanceUID, iod, Asn);
		}

        /// <summary>
        /// Indicates synchronus or asynchronus N-Get confirmation.
        /// Requirments specified in PS 3.4 section K.3.4.2.3
        /// </summary>
		public event EventHandler<MessageEventArgs> OnGetConfirmation;

        /// <summary>
        /// Indicates synchronus or asynchronus N-Get indication.
        /// Requirments specified in PS 3.4 section K.3.4.3.3
        /// </summary>
        public event EventHandler<MessageEventArgs> OnGetIndication;

        /// <summary>
        /// Sends the N-Get response.
        /// </summary>
        /// <param name="status">Return SOP Instance</param>
        /// <param name="iod">Return IOD for the SOP Instance</param>
        /// <param name="msgID">Original Message ID</param>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        public void GetResponse(ElementList status,ElementList iod,UInt16 msgID,Uid instanceUID)
		{
            // msgID must echo the id of the N-GET indication being answered. The iod carries the
            // attribute values sent back to the peer.
            NGetResponse(status, iod, msgID, instanceUID, Asn);
		}

        /// <summary>
        /// Sends the N-Set request.
        /// </summary>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        /// <param name="iod">General Performed Procedure Step IOD</param>
        /// <returns>The message id for the request message that was sent.</returns>
        public UInt16 Set(Uid instanceUID, ElementList iod)
        {
            // The returned id pairs this request with the OnSetConfirmation that answers it.
            return NSetRequest(instanceUID, iod, Asn);
		}

        /// <summary>
        /// Indicates synchronus or asynchronus N-Set confirmation.
        /// Requirments specified in PS 3.4 section K.3.4.2.2
        /// </summary>
		public event EventHandler<MessageEventArgs> OnSetConfirmation;

        /// <summary>
        /// Indicates synchronus or asynchronus N-Set indication.
        /// Requirments specified in PS 3.4 section K.3.4.3.2
        /// </summary>
        public event EventHandler<MessageEventArgs> OnSetIndication;

        /// <summary>
        /// Sends the N-Set response.
        /// </summary>
        /// <param name="status">Return SOP Instance</param>
        /// <param name="iod">Return IOD for the SOP Instance</param>
        /// <param name="msgID">Original Message ID</param>
        /// <param name="instanceUID">Affected SOP Instance UID</param>
        public void SetResponse(ElementList status,ElementList iod,UInt16 msgID,Uid instanceUID)
		{
            // msgID must echo the id of the N-SET indication being answered, or the peer cannot
            // pair the response with its request.
            NSetResponse(status, iod, msgID, instanceUID, Asn);
		}

        /// <summary>
        /// Decodes the recieved Protocol Data Value.
        /// </summary>
        /// <param name="pdv">Recieved Protocol Data Value from the peer</param>
        /// <seealso cref="NormalizedService"/>
		public override void Decode(Pdv pdv)
		{
			// A null PDV is rejected before the partial message buffer is created or changed.
			if (pdv == null)
			{
				throw new ArgumentNullException("pdv");
			}
			
			// Fragments of one message arrive as separate PDVs. curMessage stays non-null between
			// them and collects each one until the message is complete.
			if (curMessage == null)
			{
				curMessage = new Message(AcceptedTsn,pci);
                // The private dictionary is set before any fragment is decoded, so private
                // elements in every fragment use it.
                curMessage.PrivateDictionary = privateDictionary;
			}
			
			curMessage.OnRecieve(pdv);
			
			// A message is complete only on the last data set fragment, or on the last command
			// fragment when no data set follows. Only then is an event raised and the buffer
			// released.
			if ((pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast) || ((pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast) && (curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)))
			{
                switch (curMessage.Command)
                {
						case Message.CommandId.NGetRequest:
						{
							this.OnGetIndication(this, new MessageEventArgs(curMessage));
							break;
						}
						
						case Message.CommandId.NGetResponse:
						{
							this.OnGetConfirmation(this, new MessageEventArgs(curMessage));
							break;
						}
						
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
						
						// This service dispatches N-GET, N-SET and N-CREATE requests and
						// responses. Any other command, including other normalized commands, ends
						// decoding with an ArgumentException.
						default:
						{
							throw new ArgumentException("Invalid Action");
						}
				}
				
				// The buffer is reset only after the handler returns, so the next PDV begins a
				// fresh message. A handler that needs the message later must keep the reference
				// from MessageEventArgs.
				curMessage = null;
			}
		}
	}
}
