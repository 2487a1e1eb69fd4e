using System;
using System.Threading;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print {

    /// <summary>
    /// <p>Summary description for BasicPrintImageOverlayBoxService.</p>
    /// </summary>
    /// <remarks>See: http://dicom.nema.org/medical/Dicom/current/output/chtml/part04/sect_H.5.html
    /// Page List 2000.</remarks>

    public class ImageOverlayBoxService : NormalizedService {
        // Internal storage for the NCreateResponse.
        private EventHandler<DicomService.MessageEventArgs> createConfirmation;

        // Internal storage for the NCreateRequest.
        private EventHandler<DicomService.MessageEventArgs> createIndication;

        // Internal storage for the NSetResponse.
        private EventHandler<DicomService.MessageEventArgs> setConfirmation;

        // Internal storage for the NSetRequest.
        private EventHandler<DicomService.MessageEventArgs> setIndication;

        // Internal storage for the NDeleteResponse.
        private EventHandler<DicomService.MessageEventArgs> deleteConfirmation;

        // Internal storage for the NDeleteRequest.
        private EventHandler<DicomService.MessageEventArgs> deleteIndication;

        // Declaration of Abstract Syntax
        public static readonly AbstractSyntax BasicPrintImageOverlayBoxSOPClass = new AbstractSyntax("1.2.840.10008.5.1.1.24.1", "Basic Print Image Overlay Box SOP Class");

        // Constructors
        //
        public ImageOverlayBoxService(DicomService.Role role,TransferSyntax tsn) : base(BasicPrintImageOverlayBoxSOPClass,role,tsn) {
        }

        /// <summary>
        /// Same as the single-syntax constructor but offers a list of transfer syntaxes; the SOP
        /// class is always the Basic Print Image Overlay Box.
        /// </summary>
        public ImageOverlayBoxService(DicomService.Role role,List<TransferSyntax> tsns) : base(BasicPrintImageOverlayBoxSOPClass,role,tsns) {
        }

        /// <summary>
        /// Create is a simplified interface to the NCreateRequest which always uses the Minimum
        /// abstract syntax.
        /// </summary>
        /// <param name="instanceUID">A valid <see cref="Uid"/></param>
        /// <param name="iod">An ElementList containing the data to be placed in the dataset.  An example
        /// of its construction may be:
        /// 
        ///	<code>
        ///	filmBoxIOD.FindSequenceElement(VrDictionary.Tags.ReferencedImageOverlayBoxSequenceRetired).AddSequenceItem(imgOverlaySeq);
        ///	UInt16 status = myBasicPrintFilmBoxSvcPrv.Create(instanceUID, filmBoxIOD);
        ///	</code>
        ///	</param>
        /// <returns>A System.UInt16 containing the status code for the operation.</returns>
        public UInt16 Create(Uid instanceUID,ElementList iod) {
            // Note the base method takes the dataset before the UID, the reverse of this method's
            // parameters.
            return NCreateRequest(iod, instanceUID, Asn);
        } // Create

        /// <summary>
        /// An event triggered when a NCreateResponse is recieved for this service.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreateConfirmation {
            // Lock-free subscribe: combine onto a snapshot and write it back only if the field is
            // unchanged, retrying on contention so concurrent subscribers are not lost.
            add {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.createConfirmation;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
                    // A return value different from the snapshot means another thread won the
                    // race, so the loop recomputes from the newer list.
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.createConfirmation, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Lock-free unsubscribe with the same compare-and-retry loop; removing an absent
            // handler leaves the list as it was.
            remove {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.createConfirmation;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.createConfirmation, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// An event triggered when a NCreateRequest is recieved for this service.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCreateIndication {
            // Same compare-and-retry subscription, applied to the create indication field.
            add {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.createIndication;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.createIndication, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Same compare-and-retry removal as the add accessor.
            remove {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.createIndication;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.createIndication, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// A method for acknowledging a NCreateRequest.
        /// </summary>
        /// <param name="status">An ElementList containing the DICOM status.</param>
        /// <param name="iod">An element list containing the data that's returned. This is optional.</param>
        /// <param name="msgID">The MessageID of the transaction.</param>
        /// <param name="instanceUID">Uid struct <see cref="Uid"/> containing the created instance UID.</param>
        public void CreateResponse(ElementList status, ElementList iod, UInt16 msgID, Uid instanceUID) {
            // Sent on the negotiated abstract syntax with the request's message ID; instanceUID is
            // the UID of the instance that was created.
            NCreateResponse(status, iod, msgID, instanceUID, Asn);
        } // CreateResponse

        /// <summary>
        /// Set is a simplified interface to NSetRequest which always uses the Minimum
        /// abstract syntax.
        /// </summary>
        /// <param name="instanceUID">A valid <see cref="Uid"/></param>
        /// <param name="iod">An ElementList containing the data to be placed in the dataset.  An example
        /// of its construction may be: 
        /// 
        ///	<code>
        ///	myIOD.SetUShort(VrDictionary.Tags.ImagePosition,Convert.ToUInt16(1));
        ///	imageOverlayBoxSvcPrv.Set(imageOverlayBoxInstUID, myIOD);
        ///	</code>
        ///	</param>
        /// <returns>A System.UInt16 containing the status code for the operation.</returns>
        public UInt16 Set(Uid instanceUID, ElementList iod) {
            // Uses the negotiated abstract syntax; the returned status comes straight from
            // NSetRequest.
            return NSetRequest(instanceUID, iod, Asn);
        } // Set

        /// <summary>
        /// An event triggered when a NSetResponse is recieved for this service.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnSetConfirmation {
            // Same compare-and-retry subscription pattern used for every event in this class.
            add {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.setConfirmation;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.setConfirmation, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Same compare-and-retry removal pattern.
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
            // Same compare-and-retry subscription pattern, for the set indication field.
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
            // Same compare-and-retry removal pattern.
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
        /// <param name="iod">An element list containing the data that's returned. This is optional.</param>
        /// <param name="msgID">The MessageID of the transaction.</param>
        /// <param name="instanceUID">Uid struct <see cref="Uid"/> containing the instance uid.</param>
        public void SetResponse(ElementList status, ElementList iod, UInt16 msgID, Uid instanceUID) {
            // Echoes the caller's message ID so the peer can match the reply to its N-SET.
            NSetResponse(status, iod, msgID, instanceUID, Asn);
        } // SetResponse

        /// <summary>
        /// Delete is a simplified interface to the NDeleteRequest which always uses the Minimum
        /// abstract syntax.
        /// </summary>
        /// <param name="instanceUID">A valid <see cref="Uid"/></param>
        /// <returns>A System.UInt16 containing the status code for the operation.</returns>
        public UInt16 Delete(Uid instanceUID) {
            // N-DELETE carries only the instance UID, no dataset.
            return NDeleteRequest(instanceUID,Asn);
        } // Delete

        /// <summary>
        /// An event triggered when a NDeleteResponse is recieved for this service.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeleteConfirmation {
            // Same compare-and-retry subscription pattern, for the delete confirmation field.
            add {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.deleteConfirmation;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.deleteConfirmation, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Same compare-and-retry removal pattern.
            remove {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.deleteConfirmation;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.deleteConfirmation, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// An event triggered when a NDeleteRequest is recieved for this service.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnDeleteIndication {
            // Same compare-and-retry subscription pattern, for the delete indication field.
            add {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.deleteIndication;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.deleteIndication, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            // Same compare-and-retry removal pattern.
            remove {
                EventHandler<DicomService.MessageEventArgs> eventHandler = this.deleteIndication;
                EventHandler<DicomService.MessageEventArgs> eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler<DicomService.MessageEventArgs> eventHandler3 = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<DicomService.MessageEventArgs>>(ref this.deleteIndication, eventHandler3, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// A method for acknowledging a NDeleteRequest.
        /// </summary>
        /// <param name="status">An ElementList containing the DICOM status.</param>
        /// <param name="msgID">The MessageID of the transaction.</param>
        /// <param name="instanceUID">Uid struct <see cref="Uid"/> containing the deleted instance UID.</param>
        public void DeleteResponse(ElementList status, UInt16 msgID, Uid instanceUID) {
            // No dataset parameter, unlike the create and set responses.
            NDeleteResponse(status, msgID, instanceUID, Asn);
        } // DeleteResponse

        /// <summary>
        /// This method is overridden to handle the NSet, NCreate, and NDelete messages.  All these
        /// messages are able to handle the response, thus the user does not need to check the command
        /// type.  This method is not called directly by the user.
        /// </summary>
        /// <param name="pdv"><see cref="Meltavex.Common.DicomData.Pdv"/> and passes the Pdv to the appropriate message handler.</param>
        public override void Decode(Pdv pdv) {
            // Checked first so a null never reaches the message being assembled.
            if (null == pdv) {
                throw new ArgumentNullException("pdv");
            }
            // Fragments of one message accumulate in curMessage; a new one is created only when no
            // message is in progress.
            if (curMessage == null) {
                curMessage = new Message(AcceptedTsn,pci);
                curMessage.PrivateDictionary = privateDictionary;
            }
            // The fragment is added before the completion test so the final fragment is included
            // in what handlers receive.
            curMessage.OnRecieve(pdv);
            // Complete on the last data-set fragment, or on the last command fragment when no data
            // set follows; otherwise more PDVs are awaited.
            if ((Pdv.ControlHeaderId.DataSetLast == pdv.ControlHeader)
                ||
                ((Pdv.ControlHeaderId.CommandSetLast == pdv.ControlHeader)
                    && (((int) Message.DataSetId.NotPresent) == curMessage.DataSetType))) {
                    // The delegates are called directly, so all six events need a subscriber: a
                    // missing one throws a NullReferenceException and leaves curMessage set.
                    switch (curMessage.Command) {
                        case Message.CommandId.NCreateRequest :
                            createIndication(this,new DicomService.MessageEventArgs(curMessage));
                            break;

                        case Message.CommandId.NCreateResponse :
                            createConfirmation(this,new DicomService.MessageEventArgs(curMessage));
                            break;

                        case Message.CommandId.NSetRequest :
                            setIndication(this,new DicomService.MessageEventArgs(curMessage));
                            break;

                        case Message.CommandId.NSetResponse :
                            setConfirmation(this,new DicomService.MessageEventArgs(curMessage));
                            break;

                        case Message.CommandId.NDeleteRequest :
                            deleteIndication(this,new DicomService.MessageEventArgs(curMessage));
                            break;

                        case Message.CommandId.NDeleteResponse :
                            deleteConfirmation(this,new DicomService.MessageEventArgs(curMessage));
                            break;

                        default:
                            // Commands outside create, set and delete are rejected, and the
                            // partial message stays because the reset is skipped.
                            throw new ArgumentException("Invalid Action");
                    }
                    // Reset only after a handler returns so the next PDV begins a fresh message.
                    curMessage = null;
            }
        } // Decode
    } // BasicPrintImageOverlayBoxService
}
