using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Enums;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    /// <summary>
    /// Client and server side of the Patient Root C-MOVE service; requests built here may be at any
    /// level, including Patient.
    /// </summary>
    public class MovePatientRootService : MoveServiceBase
    {
        /// <summary>
        /// DICOM abstract syntax for Patient Root Query/Retrieve MOVE, offered during association
        /// negotiation.
        /// </summary>
        public static readonly AbstractSyntax MovePatientRootSOP = new AbstractSyntax("1.2.840.10008.5.1.4.1.2.1.2", "Move Patient Root SOP");

        public MovePatientRootService(DicomService.Role role, TransferSyntax tsn)
            : base(MovePatientRootSOP, role, tsn)
        {
        }

        public MovePatientRootService(DicomService.Role role, List<TransferSyntax> tsns)
            : base(MovePatientRootSOP, role, tsns)
        {
        }

        /// <summary>
        /// Perform a move
        /// </summary>
        /// <param name="criteria">The list of elements to perform the query</param>
        /// <param name="priority">The priority of the move</param>
        /// <param name="level">The dicom level.  Study root must use study, study patient must use patient</param>
        /// <param name="destination">The aetitle to move data to</param>
        /// <returns></returns>
        public override ushort MoveRequest(ElementList criteria, Priority priority, LevelType level, string destination)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }
            // An existing Query/Retrieve Level in the criteria wins over the level argument, so a
            // mismatched caller value is ignored.
            if (criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel) == false)
            {
                criteria.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, level.ToString()));
            }
            // Sorts the caller's own list in place, so the criteria object is changed by this call
            // as well as the level added above.
            criteria.Sort();

            ushort msgID = NextMessageID();
            Message msg = new Message(Message.CommandId.CMoveRequest, msgID, pci, criteria, (ushort)Message.DataSetId.Present, Asn, AcceptedTsn);
            // The command set may already carry Move Destination, so it is overwritten rather than
            // added twice.
            if (msg.CommandSet.Exists(VrDictionary.Tags.MoveDestination) == true)
            {
                msg.CommandSet.Get(VrDictionary.Tags.MoveDestination).SetValue(0, destination);
            }
            else
            {
                msg.CommandSet.Add(new Element(VrDictionary.Tags.MoveDestination, VR.AE, destination));
            }
            if (msg.CommandSet.Exists(VrDictionary.Tags.Priority) == true)
            {
                msg.CommandSet.Get(VrDictionary.Tags.Priority).SetValue(0, priority);
            }
            else
            {
                msg.CommandSet.Add(new Element(VrDictionary.Tags.Priority, VR.US, (ushort)priority));
            }
            // Group length must be added only after every other command element, since it is
            // computed over the whole command set.
            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));

            // Sorting after the group length is added puts it first in the command group, where it
            // belongs by tag order.
            msg.CommandSet.Sort();

            acse.Post(this, msg);
            // The caller needs this ID to match replies or to pass to CancelRequest.
            return msgID;
        }

        /// <summary>
        /// Perform a move
        /// </summary>
        /// <param name="criteria">The list of elements to perform the query</param>
        /// <param name="level">The dicom level.  Study root must use study, study patient must use patient</param>
        /// <param name="destination">The aetitle to move data to</param>
        /// <returns></returns>
        public override ushort MoveRequest(ElementList criteria, LevelType level, string destination)
        {
            // Defaults to medium priority, which is value 0 in Priority.
            return this.MoveRequest(criteria, Priority.Medium, level, destination);
        }
    }
}
