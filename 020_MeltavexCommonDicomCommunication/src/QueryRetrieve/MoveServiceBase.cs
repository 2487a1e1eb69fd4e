/*
 * Shared C-MOVE service for both ends of an association. On the requesting side, MoveRequest is
 * virtual and throws NotSupportedException here, and the study-root and patient-root services
 * override it. On the serving side, MoveResponse builds a C-MOVE response, with or without a data
 * set of failed UIDs, and posts it through acse. Decode collects incoming PDVs into curMessage
 * until the command set or data set is complete, then raises the move confirmation, move
 * indication or cancel indication event. All three events use the same lock-free add and remove
 * pattern over their private delegate fields.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    public class MoveServiceBase : QueryRetrieveBaseService
    {
        /// <summary>
        /// These are the backing delegates for the three events. They are changed only by the
        /// compare-and-swap loops in the event accessors and are read by Decode.
        /// </summary>
        private EventHandler<DicomService.MessageEventArgs> _onMoveConfirmation;
        private EventHandler<DicomService.MessageEventArgs> _onMoveIndication;
        private EventHandler<DicomService.MessageEventArgs> _onCancelIndication;

        public MoveServiceBase(AbstractSyntax asn, DicomService.Role role, TransferSyntax tsn)
            : base(asn, role, tsn)
        {
        }

        public MoveServiceBase(AbstractSyntax asn, DicomService.Role role, List<TransferSyntax> tsns)
            : base(asn, role, tsns)
        {
        }

        #region Client Calls
        /// <summary>
        /// The base versions throw NotSupportedException. MoveStudyRootService and
        /// MovePatientRootService override both overloads and return the message ID of the request
        /// they post.
        /// </summary>
        public virtual ushort MoveRequest(ElementList criteria, Priority priority, Meltavex.Common.DicomData.Enums.LevelType level, string destination)
        {
            throw new NotSupportedException();
        }

        public virtual ushort MoveRequest(ElementList criteria, Meltavex.Common.DicomData.Enums.LevelType level, string destination)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Server Calls
        /// <summary>
        /// Sends a response with no data set. The caller's status elements, such as Status and the
        /// sub-operation counters, go straight into the command set.
        /// </summary>
        public void MoveResponse(ushort messageID, ElementList status)
        {
            Message msg = null;
            msg = new Message(Message.CommandId.CMoveResponse, messageID, pci, null, (ushort)Message.DataSetId.NotPresent, Asn, AcceptedTsn);

            // The status elements must be added before the group length is worked out below,
            // because that length is computed over the command set as it stands at that moment.
            msg.CommandSet.AddRange(status);

            // The group length covers every command element present at this point. The sort that
            // follows places this (0000,0000) element ahead of all the others in tag order.
            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));
            msg.CommandSet.Sort();

            acse.Post(this, msg);
        }

        /// <summary>
        /// Works like the overload above, except that failedUidList is sent as the response data
        /// set, flagged Present, while the status elements still go into the command set.
        /// </summary>
        public void MoveResponse(ushort messageID, ElementList status, Element failedUidList)
        {
            Message msg = null;
            // A fresh list holds only the failed-UID element, so the data set carries nothing
            // else.
            ElementList optional = new ElementList();
            optional.Add(failedUidList);
            msg = new Message(Message.CommandId.CMoveResponse, messageID, pci, optional, (ushort)Message.DataSetId.Present, Asn, AcceptedTsn);

            msg.CommandSet.AddRange(status);

            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));
            msg.CommandSet.Sort();

            acse.Post(this, msg);
        }
        #endregion

        #region Events
        public event EventHandler<DicomService.MessageEventArgs> OnMoveConfirmation
        {
            add
            {
                EventHandler<DicomService.MessageEventArgs> obMessageRecieved;
                EventHandler<DicomService.MessageEventArgs> original;

                // This is a lock-free add. It reads the current delegate, builds the combined one,
                // and stores it only if the field still equals the value it read. If another
                // thread changed the field in between, CompareExchange returns that newer value
                // and the loop retries.
                do
                {
                    original = this._onMoveConfirmation;
                    EventHandler<DicomService.MessageEventArgs> temp = original;
                    obMessageRecieved = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(temp, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this._onMoveConfirmation, obMessageRecieved, original) != original);
            }
            remove
            {
                EventHandler<DicomService.MessageEventArgs> obMessageRecieved;
                EventHandler<DicomService.MessageEventArgs> original;

                // Removal uses the same retry loop with Delegate.Remove, and removing a handler
                // that is not attached leaves the delegate unchanged.
                do
                {
                    original = this._onMoveConfirmation;
                    EventHandler<DicomService.MessageEventArgs> temp = original;
                    obMessageRecieved = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(temp, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this._onMoveConfirmation, obMessageRecieved, original) != original);
            }
        }

        public event EventHandler<DicomService.MessageEventArgs> OnMoveIndication
        {
            add
            {
                EventHandler<DicomService.MessageEventArgs> obMessageRecieved;
                EventHandler<DicomService.MessageEventArgs> original;

                // This uses the same compare-and-swap retry as OnMoveConfirmation, applied to
                // _onMoveIndication.
                do
                {
                    original = this._onMoveIndication;
                    EventHandler<DicomService.MessageEventArgs> temp = original;
                    obMessageRecieved = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(temp, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this._onMoveIndication, obMessageRecieved, original) != original);
            }
            remove
            {
                EventHandler<DicomService.MessageEventArgs> obMessageRecieved;
                EventHandler<DicomService.MessageEventArgs> original;

                do
                {
                    original = this._onMoveIndication;
                    EventHandler<DicomService.MessageEventArgs> temp = original;
                    obMessageRecieved = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(temp, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this._onMoveIndication, obMessageRecieved, original) != original);
            }
        }

        /// <summary>
        /// Event to use when cancelling
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCancelIndication
        {
            add
            {
                EventHandler<DicomService.MessageEventArgs> obMessageRecieved;
                EventHandler<DicomService.MessageEventArgs> original;

                // This uses the same compare-and-swap retry as the other events, applied to
                // _onCancelIndication.
                do
                {
                    original = this._onCancelIndication;
                    EventHandler<DicomService.MessageEventArgs> temp = original;
                    obMessageRecieved = (EventHandler<DicomService.MessageEventArgs>)Delegate.Combine(temp, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this._onCancelIndication, obMessageRecieved, original) != original);
            }
            remove
            {
                EventHandler<DicomService.MessageEventArgs> obMessageRecieved;
                EventHandler<DicomService.MessageEventArgs> original;

                do
                {
                    original = this._onCancelIndication;
                    EventHandler<DicomService.MessageEventArgs> temp = original;
                    obMessageRecieved = (EventHandler<DicomService.MessageEventArgs>)Delegate.Remove(temp, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this._onCancelIndication, obMessageRecieved, original) != original);
            }
        }
        #endregion

        public override void Decode(Pdv pdv)
        {
            if (pdv == null)
            {
                throw new ArgumentNullException("pdv");
            }

            // A new message starts only when none is in progress, so the fragments of one message
            // keep accumulating in curMessage across Decode calls until it is closed and cleared
            // below.
            if (curMessage == null)
            {
                curMessage = new Message(AcceptedTsn, pci);
                curMessage.PrivateDictionary = privateDictionary;
            }

            curMessage.OnRecieve(pdv);

            // On the last command fragment, a message that declares no data set is complete and is
            // dispatched now. A message with a data set waits for DataSetLast instead.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast)
            {
                if (curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)
                {
                    if (curMessage.Command == Message.CommandId.CMoveResponse)
                    {
                        // The handler is invoked directly, so OnMoveConfirmation needs a
                        // subscriber before any response arrives.
                        _onMoveConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                        // Closing and clearing curMessage after the event lets the next PDV start
                        // a fresh message.
                        curMessage.Close();
                        curMessage = null;
                    }
                    else if (curMessage.Command == Message.CommandId.CMoveRequest)
                    {
                        _onMoveIndication(this, new DicomService.MessageEventArgs(curMessage));
                        curMessage.Close();
                        curMessage = null;
                    }
                    else if (curMessage.Command == Message.CommandId.CCancelRequest)
                    {
                        // The cancel event is checked for null, so it may have no subscriber, and
                        // the message is closed and cleared either way.
                        if (_onCancelIndication != null)
                        {
                            _onCancelIndication(this, new DicomService.MessageEventArgs(curMessage));
                        }
                        curMessage.Close();
                        curMessage = null;
                    }
                }
            }
            // DataSetLast completes a message that carried a data set, such as a request with its
            // identifier or a response with failed UIDs. Only move responses and move requests are
            // dispatched on this path.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast)
            {
                if (curMessage.Command == Message.CommandId.CMoveResponse)
                {
                    _onMoveConfirmation(this, new DicomService.MessageEventArgs(curMessage));
                    curMessage.Close();
                    curMessage = null;
                }
                else if (curMessage.Command == Message.CommandId.CMoveRequest)
                {
                    _onMoveIndication(this, new DicomService.MessageEventArgs(curMessage));
                    curMessage.Close();
                    curMessage = null;
                }
            }
        }
    }

}
