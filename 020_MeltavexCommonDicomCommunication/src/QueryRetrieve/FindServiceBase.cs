/*
 * Carries both sides of a C-FIND exchange for one presentation context. As a client, subclasses
 * override FindRequest to post queries, and the base versions throw NotSupportedException. As a
 * server, FindResponse packs a status list and an optional match into a C-FIND response and posts
 * it. Decode gathers received PDVs into one pending message held in curMessage across calls. Once
 * that message is complete, it raises the confirmation, indication or cancel event, closes the
 * message and clears the field, so the next PDV starts a new message.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;

    /// <summary>
    /// Service that is used during a C-FIND operation to request and
    /// recieve the responses from the C-FIND SCP.
    /// </summary>
    public class FindServiceBase : QueryRetrieveBaseService
    {
        #region Properties

        /// <summary>
        /// Decode raises this once a complete C-FIND response has arrived. OnFindIndication does
        /// the same for a complete C-FIND request.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnFindConfirmation;
        public event EventHandler<DicomService.MessageEventArgs> OnFindIndication;
        /// <summary>
        /// Raised for a C-CANCEL request, but only when a handler is attached. The pending message
        /// is closed and cleared either way.
        /// </summary>
        public event EventHandler<DicomService.MessageEventArgs> OnCancelIndication;

        #endregion

        #region Constructors

        public FindServiceBase(AbstractSyntax      asn,
                               DicomService.Role   role,
                               TransferSyntax      tsn)
           : base(asn,role,tsn) 
        {
        }

        public FindServiceBase(AbstractSyntax      asn,
                               DicomService.Role   role,
                               List<TransferSyntax> tsns)
           : base(asn, role, tsns)
        {
        }
      
        #endregion

        #region public methods

        /// <summary>
        /// Without an override there is no SOP-specific level handling, so both overloads only
        /// throw. The patient-root and study-root subclasses override both.
        /// </summary>
        public virtual ushort FindRequest(ElementList         criteria,
                                          Priority            priority,
                                          LevelType           level)
        {
            throw new NotSupportedException();
        }

        public virtual ushort FindRequest(ElementList         criteria,
                                          LevelType           level)
        {
            throw new System.NotSupportedException();
        }


        /// <summary>
        /// Same as the four-argument form with post set to false.
        /// </summary>
        public void FindResponse(ElementList status, ElementList match, ushort messageID)
        {
            this.FindResponse(status, match, messageID, false);
        }


        //  We are a Query Retrieve SCP returning information back to the client
        public void FindResponse(ElementList status, ElementList match, ushort messageID, bool post)
        {
            if (status == null)
            {
                throw new System.ArgumentNullException("status");
            }
            // Status must not be null. It is sorted in place and later appended to the command set
            // of the response.
            status.Sort();

            // A non-null match goes out as the data set of the response. A null match produces a
            // response with only a command set.
            if (match != null)
            {
                match.Sort();

                Message recieveMessage = new Message(Message.CommandId.CFindResponse,
                                                     messageID,
                                                     this.pci,
                                                     match,
                                                     (UInt16)1,
                                                     this.Asn,
                                                     this.AcceptedTsn);

                recieveMessage.CommandSet.AddRange(status);
                recieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                            VR.UL,
                                                            StreamWriter.CalculateGroupLength(recieveMessage.CommandSet, this.AcceptedTsn, false, false)));
                recieveMessage.CommandSet.Sort();

                // Only this branch passes the post flag on to acse.Post.
                acse.Post(this, recieveMessage, post);
            }
            else
            {
                Message recieveMessage = new Message(Message.CommandId.CFindResponse,
                                                     messageID,
                                                     this.pci,
                                                     match,
                                                     (UInt16)Message.DataSetId.NotPresent,
                                                     this.Asn,
                                                     this.AcceptedTsn);

                recieveMessage.CommandSet.AddRange(status);
                recieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                            VR.UL,
                                                            StreamWriter.CalculateGroupLength(recieveMessage.CommandSet, this.AcceptedTsn, false, false)));
                recieveMessage.CommandSet.Sort();

                acse.Post(this, recieveMessage);
            }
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
                // The private dictionary is attached before OnRecieve sees any fragment of the new
                // message.
                this.curMessage.PrivateDictionary = privateDictionary;
            }

            this.curMessage.OnRecieve(pdv);

            //  Request obtains the full pdv stream before returning
            //  Response obtains just the command fragment before returning
            if (pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast
                && this.curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent)
            {
                // A message whose command set announces no data set is complete at its last
                // command fragment, so it is dispatched here. One that announces a data set stays
                // in curMessage until its DataSetLast fragment arrives.
                if (this.curMessage.Command == Message.CommandId.CFindResponse)
                {
                    // The handler gets the message before Close runs, so anything it needs must be
                    // read during the call.
                    this.OnFindConfirmation(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
                else if (this.curMessage.Command == Message.CommandId.CFindRequest)
                {       
                    this.OnFindIndication(this, new DicomService.MessageEventArgs(this.curMessage));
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
                if (this.curMessage.Command == Message.CommandId.CFindResponse)
                {
                    this.OnFindConfirmation(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
                else if (this.curMessage.Command == Message.CommandId.CFindRequest)
                {
                    this.OnFindIndication(this, new DicomService.MessageEventArgs(this.curMessage));
                    this.curMessage.Close();
                    this.curMessage = null;
                }
            }
        }
        #endregion
    }
}
