using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    /// <summary>
    /// Base for query/retrieve services: priority values, capability flags and cancel.
    /// </summary>
    public class QueryRetrieveBaseService : DicomService
    {
        /// <summary>
        /// Numeric values are the DICOM priority codes: 0 medium, 1 high, 2 low.
        /// </summary>
        public enum Priority : ushort { Medium = 0, High = 1, Low = 2 }
        public QueryRetrieveBaseService(AbstractSyntax asn, Role role, TransferSyntax tsn)
            : base(asn, role, tsn)
        {
        }

        public QueryRetrieveBaseService(AbstractSyntax asn, Role role, List<TransferSyntax> tsns)
            : base(asn, role, tsns)
        {
        }

        /// <summary>
        /// Determines if the query service supports a particular level.  Defaults to true.
        /// </summary>
        /// <param name="level">Level to test.</param>
        /// <returns>If true, then the level is supported.  If false, the level is not supported.</returns>
        public virtual bool SupportsLevel(Meltavex.Common.DicomData.Enums.LevelType level)
        {
            return true;
        }

        /// <summary>
        /// Tells if the service will support relational queries.
        /// </summary>
        /// <returns>True to indicate that relational queries are supported.  False to indicate that only non-relational queries are supported.</returns>
        public virtual bool SupportsRelationalQuery()
        {
            return true;
        }

        public virtual bool SupportsRelationalRetrieval()
        {
            return true;
        }

        /// <summary>
        /// Cancel a request.
        /// </summary>
        /// <param name="msgID">The message id of the message to cancel.</param>
        /// <returns>The message id of the cancel message</returns>
        public ushort CancelRequest(ushort msgID)
        {
            ushort tempMsgID = NextMessageID();
            Message msg = new Message(Message.CommandId.CCancelRequest, tempMsgID, pci, null, (ushort)Message.DataSetId.NotPresent, Asn, AcceptedTsn);
            msg.CommandSet.Add(new Element(VrDictionary.Tags.MessageIdBeingRespondedTo, VR.US, msgID));

            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));

            msg.CommandSet.Sort();

            acse.Post(this, msg);
            return tempMsgID;
        }
    }
}
