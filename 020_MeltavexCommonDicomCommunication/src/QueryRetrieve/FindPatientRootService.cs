/*
 * Builds and sends patient-root C-FIND requests. Each FindRequest call fills in the query level if
 * the caller left it out, wraps the sorted criteria as the data set of a new request message under
 * a fresh message ID, adds priority and group length to the command set, and posts the message
 * through the association. FindServiceBase's Decode and events handle the replies.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;

    public class FindPatientRootService : FindServiceBase
    {
        #region Constructors

        public FindPatientRootService(DicomService.Role role, TransferSyntax tsn)
           : base(FindPatientRootSOP, role, tsn)
        {
        }


        public FindPatientRootService(DicomService.Role role, List<TransferSyntax> tsns)
           : base(FindPatientRootSOP, role, tsns)
        {
        }

        #endregion

        #region public methods

        public override ushort FindRequest(ElementList criteria, Priority priority, LevelType level)
        {
            if (criteria == null)
            {
                throw new System.ArgumentNullException("criteria");
            }

            // A level element already in the criteria wins over the level argument. Otherwise
            // level.ToString() becomes its value, so LevelType.UNKNOWN would go out as the text
            // UNKNOWN, because patient root does not screen it out.
            if (!criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel))
            {
                criteria.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, level.ToString()));
            }

            // The added level and this sort both change the criteria in place, so the caller's
            // list leaves the call altered.
            criteria.Sort();

            ushort messageID = DicomService.NextMessageID();
            Message retrieveMessage = new Message(Message.CommandId.CFindRequest,
                                                  messageID,
                                                  this.pci,
                                                  criteria,
                                                  (UInt16)Message.DataSetId.Present,
                                                  this.Asn,
                                                  this.AcceptedTsn);

            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.Priority,
                                                        VR.US,
                                                        (UInt16)priority));
            // The group length is computed over the command set after Priority is added and before
            // this element exists. The sort then moves it into tag order.
            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                        VR.UL,
                                                        StreamWriter.CalculateGroupLength(retrieveMessage.CommandSet, this.AcceptedTsn, false, false)));
            retrieveMessage.CommandSet.Sort();

            //  Post the request to the remote AE
            acse.Post(this, retrieveMessage);

            // The ID returned is the one placed in the request, taken from
            // DicomService.NextMessageID.
            return messageID;
        }


        public override ushort FindRequest(ElementList criteria, LevelType level)
        {
            // The short form uses Priority.Medium and otherwise behaves the same.
            return this.FindRequest(criteria, Priority.Medium, level);
        }

        #endregion

        //  Abstract syntax
        public static readonly AbstractSyntax FindPatientRootSOP
           = new AbstractSyntax("1.2.840.10008.5.1.4.1.2.1.1",
                                "Find Patient Root SOP");
    }

}
