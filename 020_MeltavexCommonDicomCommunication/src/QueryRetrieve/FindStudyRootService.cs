/*
 * Builds and sends study-root C-FIND requests the same way the patient-root service does. The
 * difference is its own abstract syntax, passed to FindServiceBase, and a check on the level
 * before the message is built. Each call changes the criteria in place, draws a new message ID,
 * assembles the request with priority and group length in its command set, and posts it. Responses
 * come back through the base class's Decode and events.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;

    /// <summary>
    /// Study-root C-FIND service; unlike patient root it rejects LevelType.UNKNOWN.
    /// </summary>
    public class FindStudyRootService : FindServiceBase
    {
        #region Constructors

        public FindStudyRootService(DicomService.Role role, TransferSyntax tsn)
           : base(FindStudyRootSOP, role, tsn)
        {
        }


        public FindStudyRootService(DicomService.Role role, List<TransferSyntax> tsns)
           : base(FindStudyRootSOP, role, tsns)
        {
        }

        #endregion

        #region public methods

        public override ushort FindRequest(ElementList criteria, Priority priority, LevelType level)
        {
            // Null criteria are checked before the level, so a null list with LevelType.UNKNOWN
            // throws ArgumentNullException rather than ApplicationException.
            if (criteria == null)
            {
                throw new System.ArgumentNullException("criteria");
            }

            // This check runs even when the criteria already hold a level element, so
            // LevelType.UNKNOWN is rejected in that case too.
            if (level == LevelType.UNKNOWN)
            {
                throw new System.ApplicationException("Invalid Level for Study Root:" + level.ToString());
            }

            // For a valid level, a missing level element is added with level.ToString() as its
            // value. An element already present is kept, even when it differs from the level
            // argument.
            if (!criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel))
            {
                criteria.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, level.ToString()));
            }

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
            // The group length covers the command set after Priority is added, and the sort then
            // places this element by tag.
            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                        VR.UL,
                                                        StreamWriter.CalculateGroupLength(retrieveMessage.CommandSet, this.AcceptedTsn, false, false)));
            retrieveMessage.CommandSet.Sort();

            //  Post the request to the remote AE
            acse.Post(this, retrieveMessage);

            // The ID returned is the one placed in the request, so the caller can pair it with
            // later responses.
            return messageID;
        }


        public override ushort FindRequest(ElementList criteria, LevelType level)
        {
            return this.FindRequest(criteria, Priority.Medium, level);
        }

        #endregion

        //  Abstract syntax
        public static readonly AbstractSyntax FindStudyRootSOP
           = new AbstractSyntax("1.2.840.10008.5.1.4.1.2.2.1",
                                "Find Study Root SOP");
    }
}
