/*
 * Handles both sides of a C-GET exchange. Subclasses supply GetRequest, and the base versions
 * throw NotSupportedException. GetResponse builds a C-GET response from a status list and posts
 * it, either with no data set or with a one-element data set that carries a failed-UID list.
 * Decode gathers received PDVs into the shared curMessage. Once a message is complete, it raises
 * the confirmation, indication or cancel event, closes the message and clears the field.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;


    public class GetServiceBase : QueryRetrieveBaseService
    {
        #region Properties

        /// <summary>
        /// Decode raises this with a complete C-GET response, and raises OnGetIndication likewise
        /// for a complete C-GET request.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnGetConfirmation;
        public event EventHandler<DicomService.MessageEventArgs> OnGetIndication;
        /// <summary>
        /// This one is optional: it is raised only when a handler is attached.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCancelIndication;

        #endregion

        #region Constructors

        public GetServiceBase(AbstractSyntax      asn,
                              DicomService.Role   role,
                              TransferSyntax      tsn)
           : base(asn,role,tsn) 
        {
        }

        public GetServiceBase(AbstractSyntax asn,
                              DicomService.Role role,
                              List<TransferSyntax> tsns)
           : base(asn, role, tsns)
        {
        }
      
        #endregion

        #region public methods

        /// <summary>
        /// The base versions only throw. The patient-root and study-root subclasses override both
        /// overloads.
        /// </summary>
        public virtual ushort GetRequest(ElementList criteria, Priority priority, LevelType level)
        {
            throw new NotSupportedException();
        }

        public virtual ushort GetRequest(ElementList criteria, LevelType level)
        {
            throw new System.NotSupportedException();
        }


        public void GetResponse(ushort messageID, ElementList status)
        {
            // This response carries only a command set: the status elements go into it and no data
            // set is attached.
            Message retrieveMessage = null;

            retrieveMessage = new Message(Message.CommandId.CGetResponse,
                                          messageID,
                                          this.pci,
                                          null,
                                          (UInt16)Message.DataSetId.NotPresent,
                                          this.Asn,
                                          this.AcceptedTsn);

            retrieveMessage.CommandSet.AddRange(status);
            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                        VR.UL,
                                                        StreamWriter.CalculateGroupLength(retrieveMessage.CommandSet, this.AcceptedTsn, false, false)));
            // The group length was computed after the status elements were appended but before its
            // own element was added. Sorting puts everything in tag order.
            retrieveMessage.CommandSet.Sort();

            //  Post the response to the remote AE
            acse.Post(this, retrieveMessage);
        }


        public void GetResponse(ushort messageID, ElementList status, Element failedUidList)
        {
            Message retrieveMessage = null;
            ElementList Match = new ElementList();
            // The failed-UID element becomes the whole data set of the response, and the message
            // is marked as carrying a data set.
            Match.Add(failedUidList);

            retrieveMessage = new Message(Message.CommandId.CGetResponse,
                                          messageID,
                                          this.pci,
                                          Match,
                                          (UInt16)Message.DataSetId.Present,
                                          this.Asn,
                                          this.AcceptedTsn);

            retrieveMessage.CommandSet.AddRange(status);
            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                        VR.UL,
                                                        StreamWriter.CalculateGroupLength(retrieveMessage.CommandSet, this.AcceptedTsn, false, false)));
            retrieveMessage.CommandSet.Sort();

            //  Post the response to the remote AE
            acse.Post(this, retrieveMessage);
        }
        #endregion

        #region Inherited methods

        public override void Decode(Pdv pdv)
        {
            //  Check for a valid pdv
            if (pdv == null)
            {
                throw new System.ArgumentNullException("pdv");
            }

            //  If the message has not been recieved, create a message
            if (this.curMessage == null)
            {
                //  Create a new Message
                this.curMessage = new Message(this.AcceptedTsn, pci);
                this.curMessage.PrivateDictionary = privateDictionary;
            }

            // Each call adds one PDV to curMessage. The message object persists across calls until
            // one of the branches below closes it.
            this.curMessage.OnRecieve(pdv);

            //  Request obtains the full pdv stream before returning
            //  Response obtains just the command fragment before returning
            if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast
                && this.curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)
            {
                // A message that announces no data set is complete at its last command fragment
                // and is dispatched here. A message that announced a data set waits for the
                // DataSetLast fragment.
                if (this.curMessage.Command == Message.CommandId.CGetResponse)
                {
                    // Close runs only after the handler returns, so handlers must read the message
                    // during the call.
                    this.OnGetConfirmation(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
                else if (this.curMessage.Command == Message.CommandId.CGetRequest)
                {       
                    this.OnGetIndication(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
                else if (this.curMessage.Command == Message.CommandId.CCancelRequest)
                {
                    if (this.OnCancelIndication != null)
                    {
                        this.OnCancelIndication(this, new DicomService.MessageEventArgs(this.curMessage));
                    }

                    this.curMessage.Close();
                    this.curMessage = null;
                }
            }

            // The final data set fragment completes a message whose command set announced a data
            // set. Cancel requests are dispatched only in the branch above.
            if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast)
            {
                if (this.curMessage.Command == Message.CommandId.CGetResponse)
                {
                    this.OnGetConfirmation(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
                else if (this.curMessage.Command == Message.CommandId.CGetRequest)
                {
                    this.OnGetIndication(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
            }
        }
        #endregion
    }


}
