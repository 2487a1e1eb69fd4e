/*
 * Sends patient-root C-GET requests. GetRequest fills in a missing query level, sorts the
 * criteria, wraps them as the data set of a C-GET request under a fresh message ID, adds priority
 * and group length to the command set, and posts the message. Decoding of replies and the response
 * side are in GetServiceBase.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;

    public class GetPatientRootService : GetServiceBase
    {
        #region Constructors

        public GetPatientRootService(DicomService.Role role, TransferSyntax tsn)
           : base(GetPatientRootSOP, role, tsn)
        {
        }


        public GetPatientRootService(DicomService.Role role, List<TransferSyntax> tsns)
           : base(GetPatientRootSOP, role, tsns)
        {
        }

        #endregion

        #region public methods

        public override ushort GetRequest(ElementList criteria, Priority priority, LevelType level)
        {
            if (criteria == null)
            {
                throw new System.ArgumentNullException("criteria");
            }

            // There is no level screening here, so a missing level element is filled from
            // level.ToString() whatever the level is, LevelType.UNKNOWN included. A level already
            // in the criteria is kept.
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
            // The length is computed after Priority is added but before its own element exists.
            // The sort then puts it in tag order with the rest of the command set.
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
            // The short form defaults to Priority.Medium and otherwise behaves like the full
            // overload.
            return this.GetRequest(criteria, Priority.Medium, level);
        }

        #endregion

        //  Abstract syntax
        public static readonly AbstractSyntax GetPatientRootSOP
           = new AbstractSyntax("1.2.840.10008.5.1.4.1.2.1.3",
                                "Get Patient Root SOP");
    }
}
