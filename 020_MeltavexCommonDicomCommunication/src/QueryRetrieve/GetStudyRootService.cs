/*
 * Sends study-root C-GET requests through GetServiceBase, using the study-root abstract syntax and
 * a check on the requested level. Each call validates its inputs, completes and sorts the criteria
 * in place, and draws a new message ID. It then builds the C-GET request with priority and group
 * length in its command set, posts it and returns the ID.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;

    /// <summary>
    /// Study-root C-GET service; rejects LevelType.UNKNOWN before touching the criteria.
    /// </summary>
    public class GetStudyRootService : GetServiceBase
    {
        #region Constructors

        public GetStudyRootService(DicomService.Role role, TransferSyntax tsn)
           : base(GetStudyRootSOP, role, tsn)
        {
        }


        public GetStudyRootService(DicomService.Role role, List<TransferSyntax> tsns)
           : base(GetStudyRootSOP, role, tsns)
        {
        }

        #endregion

        #region public methods

        public override ushort GetRequest(ElementList criteria, Priority priority, LevelType level)
        {
            // Order matters here: null criteria throw ArgumentNullException before the level is
            // looked at.
            if (criteria == null)
            {
                throw new System.ArgumentNullException("criteria");
            }

            // This check ignores the criteria, so UNKNOWN is rejected even when the criteria
            // already name a level. When it throws, the criteria are left untouched.
            if (level == LevelType.UNKNOWN)
            {
                throw new System.ApplicationException("Invalid Level for Study Root:" + level.ToString());
            }

            // A level element already present is kept as given. Otherwise level.ToString()
            // supplies its value.
            if (!criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel))
            {
                criteria.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, level.ToString()));
            }

            criteria.Sort();

            ushort messageID = DicomService.NextMessageID();
            Message retrieveMessage = new Message(Message.CommandId.CGetRequest,
                                                  messageID,
                                                  this.pci,
                                                  criteria,
                                                  (UInt16)Message.DataSetId.Present,
                                                  this.Asn,
                                                  this.AcceptedTsn);

            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.Priority,
                                                        VR.US,
                                                        (UInt16)priority));
            // The length is taken over the command set with Priority already in it but without
            // this element. The sort then places this element by tag.
            retrieveMessage.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength,
                                                        VR.UL,
                                                        StreamWriter.CalculateGroupLength(retrieveMessage.CommandSet, this.AcceptedTsn, false, false)));
            retrieveMessage.CommandSet.Sort();

            //  Post the request to the remote AE
            acse.Post(this, retrieveMessage);

            return messageID;
        }


        public override ushort GetRequest(ElementList criteria, LevelType level)
        {
            return this.GetRequest(criteria, Priority.Medium, level);
        }

        #endregion

        //  Abstract syntax
        public static readonly AbstractSyntax GetStudyRootSOP
           = new AbstractSyntax("1.2.840.10008.5.1.4.1.2.2.3",
                                "Get Study Root SOP");
    }
}
