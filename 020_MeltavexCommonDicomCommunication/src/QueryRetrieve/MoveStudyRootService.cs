using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Enums;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    /// <summary>
    /// Study Root C-MOVE service; the Patient level is refused because this root has no
    /// patient-only level.
    /// </summary>
    public class MoveStudyRootService : MoveServiceBase
    {
        /// <summary>
        /// DICOM abstract syntax for Study Root Query/Retrieve MOVE.
        /// </summary>
        public static readonly AbstractSyntax MoveStudyRootSOP = new AbstractSyntax("1.2.840.10008.5.1.4.1.2.2.2", "Move Study Root SOP");

        public MoveStudyRootService(DicomService.Role role, TransferSyntax tsn)
            : base(MoveStudyRootSOP, role, tsn)
        {
        }

        public MoveStudyRootService(DicomService.Role role, List<TransferSyntax> tsns)
            : base(MoveStudyRootSOP, role, tsns)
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
            // Checked before the criteria are touched, so a refused call leaves the caller's list
            // as it was.
            if (level == LevelType.PATIENT)
            {
                throw new ApplicationException("Invalid Level for Study Root:" + level.ToString());
            }

            // An existing level in the criteria is kept, even Patient, because only the argument
            // is checked above.
            if (criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel) == false)
            {
                criteria.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, level.ToString()));
            }
            // Sorts the caller's list in place.
            criteria.Sort();

            ushort msgID = NextMessageID();
            Message msg = new Message(Message.CommandId.CMoveRequest, msgID, pci, criteria, (ushort)Message.DataSetId.Present, Asn, AcceptedTsn);
            // Overwrite when present so the command set holds a single Move Destination.
            if (msg.CommandSet.Exists(VrDictionary.Tags.MoveDestination) == true)
            {
                msg.CommandSet.Get(VrDictionary.Tags.MoveDestination).SetValue(0,destination);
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


            // Added last so the length covers destination and priority.
            msg.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(msg.CommandSet, AcceptedTsn, false, false)));

            msg.CommandSet.Sort();

            acse.Post(this, msg);
            // Returned so replies and CancelRequest can refer to this move.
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
            // Medium is the default priority, value 0.
            return this.MoveRequest(criteria, Priority.Medium, level, destination);
        }

    }
}
