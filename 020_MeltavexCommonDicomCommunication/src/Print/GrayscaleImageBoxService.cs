using System;
using System.Threading;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// <p>Summary description for BasicGrayscaleImageBoxService.</p>
	/// </summary>
	/// <remarks>See: http://dicom.nema.org/medical/Dicom/current/output/chtml/part04/sect_H.5.html
	/// Page List 2000.</remarks>
	public class GrayscaleImageBoxService : NormalizedService {
		// Internal storage for the NSetResponse.
		private EventHandler<DicomService.MessageEventArgs> setConfirmation;

		// Internal storage for the NSetRequest.
		private EventHandler<DicomService.MessageEventArgs> setIndication;

		// Declaration of Abstract Syntax
		public static readonly AbstractSyntax BasicGrayscaleImageBoxSOPClass = new AbstractSyntax("1.2.840.10008.5.1.1.4", "Basic Grayscale Image Box SOP Class");

		// Constructors
		//
		public GrayscaleImageBoxService(DicomService.Role role,TransferSyntax tsn) : base(BasicGrayscaleImageBoxSOPClass,role,tsn) {
		}

		/// <summary>
		/// Same as the single-syntax constructor but offers a list of transfer syntaxes; the class
		/// is otherwise fixed to the Basic Grayscale Image Box SOP Class.
		/// </summary>
		public GrayscaleImageBoxService(DicomService.Role role,List<TransferSyntax> tsns) : base(BasicGrayscaleImageBoxSOPClass,role,tsns) {
		}

		/// <summary>
		/// Set is a simplified interface to NSetRequest which always uses the Minimum
		/// abstract syntax.
		/// </summary>
		/// <param name="instanceUID">A valid <see cref="Uid"/> <p>Referenced SOP Instance UID.</p></param>
		/// <param name="iod">An ElementList containing the data to be placed in the dataset.  An example
		/// of its construction may be: 
		/// 
		///	<code>
		///	myIOD.SetUShort(VrDictionary.Tags.ImagePosition,Convert.ToUInt16(1));
		///	myIOD.SetString(VrDictionary.Tags.Polarity,VR.CS,"NORMAL");
		///	myIOD.FindSequenceElement(VrDictionary.Tags.BasicGrayscaleImageSequence).AddSequenceItem(myBasicGrayscaleImageBoxSequenceItem);
		///	UInt16 status = mySvcProvider.Set(instanceUID, myIOD);
		///	</code>
		///	</param>
		/// <returns>A System.UInt16 containing the status code for the operation..</returns>
		public UInt16 Set(Uid instanceUID,ElementList iod) {
			// Passes the negotiated abstract syntax from the base class, so callers never pick
			// one; the returned status is whatever NSetRequest reports.
			return NSetRequest(instanceUID, iod, Asn);
		} // Set

		/// <summary>
		/// An event triggered when this service receives a NSetResponse for this service.
		/// </summary>
		public event EventHandler<DicomService.MessageEventArgs> OnSetConfirmation {
			// Lock-free subscribe: combine onto a snapshot and publish only if the field still
			// holds that snapshot, retrying when another thread changed it in between so no
			// handler is lost.
			add {
				EventHandler<DicomService.MessageEventArgs> eventHandler = this.setConfirmation;
				EventHandler<DicomService.MessageEventArgs> eventHandler2;
				do {
					eventHandler2 = eventHandler;
					EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
					// CompareExchange returns the value it found; if that differs from the
					// snapshot the loop repeats with the newer list.
					eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.setConfirmation, eventHandler3, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			// Lock-free unsubscribe using the same compare-and-retry pattern as add; removing a
			// handler that was never added leaves the list unchanged.
			remove {
				EventHandler<DicomService.MessageEventArgs> eventHandler = this.setConfirmation;
				EventHandler<DicomService.MessageEventArgs> eventHandler2;
				do {
					eventHandler2 = eventHandler;
					EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.setConfirmation, eventHandler3, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// An event triggered when a NSetRequest is recieved for this service.
		/// </summary>
		public event EventHandler<DicomService.MessageEventArgs> OnSetIndication {
			// Same compare-and-retry subscription as OnSetConfirmation, applied to the indication
			// field.
			add {
				EventHandler<DicomService.MessageEventArgs> eventHandler = this.setIndication;
				EventHandler<DicomService.MessageEventArgs> eventHandler2;
				do {
					eventHandler2 = eventHandler;
					EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.setIndication, eventHandler3, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			// Same compare-and-retry removal as the add accessor above.
			remove {
				EventHandler<DicomService.MessageEventArgs> eventHandler = this.setIndication;
				EventHandler<DicomService.MessageEventArgs> eventHandler2;
				do {
					eventHandler2 = eventHandler;
					EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.setIndication, eventHandler3, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// A method for acknowledging a NSetRequest.
		/// </summary>
		/// <param name="status">An ElementList containing the DICOM status.</param>
		/// <param name="iod">An element list containing the data returned. This is optional.</param>
		/// <param name="msgID">MessageID of transaction.</param>
		/// <param name="instanceUID">Uid of instance <see cref="Uid"/> containing the UID of the query instance.</param>
		public void SetResponse(ElementList status, ElementList iod, UInt16 msgID, Uid instanceUID) {
			// The reply goes out on the same abstract syntax as the request path, with the
			// caller's message ID so the peer can match it.
			NSetResponse(status, iod, msgID, instanceUID, Asn);
		} // SetResponse

		/// <summary>
		/// This method is overridden to handle the NSet messages.  It is not called directly by the user.
		/// </summary>
		/// <param name="pdv"><see cref="Meltavex.Common.DicomData.Pdv"/> and passes the Pdv to the appropriate message handler.</param>
		public override void Decode(Pdv pdv) {
			// Rejected before a message is started so a null cannot be fed into the partly built
			// message.
			if(null == pdv) {
				throw new ArgumentNullException("pdv");
			}
			// A message can span several PDVs; one is created only at the start of a new message
			// and reused for every fragment until dispatch clears it.
			if (curMessage == null) {
				curMessage = new Message(AcceptedTsn,pci);
				curMessage.PrivateDictionary = privateDictionary;
			}
			// Every fragment is appended before the completion test, so the last fragment is
			// already part of the message when it is dispatched.
			curMessage.OnRecieve(pdv);
			// A message is complete on the last data-set fragment, or on the last command fragment
			// when the command says no data set follows; anything else waits for more PDVs.
			if ((Pdv.ControlHeaderId.DataSetLast == pdv.ControlHeader)
				||
				((Pdv.ControlHeaderId.CommandSetLast == pdv.ControlHeader)
					&& (((int) Message.DataSetId.NotPresent) == curMessage.DataSetType))) {
					// The delegate fields are invoked directly, so a message type with no
					// subscriber throws a NullReferenceException here and curMessage is not
					// cleared.
					switch (curMessage.Command) {
						case Message.CommandId.NSetRequest :
							setIndication(this,new DicomService.MessageEventArgs(curMessage));
							break;

						case Message.CommandId.NSetResponse :
							setConfirmation(this,new DicomService.MessageEventArgs(curMessage));
							break;

						default:
							// Any other DIMSE command is rejected, and the partial message is kept
							// as curMessage because the reset below is skipped.
							throw new ArgumentException("Invalid Action");
					}
					// Cleared only after a successful dispatch so the next PDV starts a new
					// message.
					curMessage = null;
			}
		} // Decode
	} // BasicGrayscaleImageBoxService
}
