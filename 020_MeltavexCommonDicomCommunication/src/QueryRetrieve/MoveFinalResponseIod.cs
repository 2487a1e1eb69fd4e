/*
 * Wraps an element list holding the fields of a final C-MOVE response: the status word, the counts
 * of remaining, completed, failed and warning sub-operations, the offending element, an error
 * comment and the failed SOP instance UID list. Each property reads or writes one tag through the
 * IODLegacy helpers, so the values live only in the element list and the class keeps no other
 * state. The list-taking constructor wraps the given elements as they are. The Status enum names
 * the ushort codes that StatusCode carries.
 */
using System;
using System.Linq;
using System.Text;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    public class MoveFinalResponseIod : IODLegacy
    {

        #region Constructors
        /// <summary>
        /// Create a blank Move Final Response IOD
        /// </summary>
        public MoveFinalResponseIod()
        {
        }

        /// <summary>
        /// Construct a Move Final Response IOD from the elementlist.  This will do no processing to make sure
        /// that it contains valid data.
        /// </summary>
        /// <param name="el"></param>
        public MoveFinalResponseIod(ElementList el)
            : base(el)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// The status word is a raw ushort, so compare it with the Status enum by casting: for
        /// example, (ushort)Status.RefusedMoveDestinationUnknown is 0xA801, and 0x0000 is
        /// SubOperationsCompleteNoFailures.
        /// </summary>
        public ushort StatusCode
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.Status);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.Status, value);
            }
        }

        public UidArray FailedSOPInstanceUidList
        {
            get
            {
                // Reading this property changes the element list. When the tag is absent, an empty
                // UI element is added first, so the UidArray below is never built over a missing
                // element, and every later read finds that same element.
                if (elist.Exists(VrDictionary.Tags.FailedSopInstanceUidList) == false)
                {
                    elist.Add(new Element(VrDictionary.Tags.FailedSopInstanceUidList, VR.UI));
                }

                return new UidArray(elist.Get(VrDictionary.Tags.FailedSopInstanceUidList),VrDictionary.Tags.FailedSopInstanceUidList);
            }
        }

        public VrDictionary.Tags OffendingElement
        {
            get
            {
                // The element is read as an attribute tag and handed back as a VrDictionary.Tags
                // member rather than as text or a number.
                return this.GetAttributeTag(VrDictionary.Tags.OffendingElement);
            }
            set
            {
                this.SetAttributeTag(VrDictionary.Tags.OffendingElement, value);
            }
        }

        public string ErrorComment
        {
            get
            {
                return this.GetString(VrDictionary.Tags.ErrorComment);
            }
            set
            {
                // Null is refused here, while an empty string is passed on and stored as an LO
                // value.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.SetString(VrDictionary.Tags.ErrorComment,VR.LO, value);
            }
        }

        /// <summary>
        /// Each of the four counters is stored as a US value, so counts run from 0 to 65535, and a
        /// larger count has to be narrowed by the caller before it is set.
        /// </summary>
        public ushort NumberOfRemainingSubOperations
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.NumberOfRemainingSubOperations);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.NumberOfRemainingSubOperations, value);
            }
        }

        public ushort NumberOfCompletedSubOperations
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.NumberOfCompletedSubOperations);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.NumberOfCompletedSubOperations, value);
            }
        }

        public ushort NumberOfFailedSubOperations
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.NumberOfFailedSubOperations);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.NumberOfFailedSubOperations, value);
            }
        }

        public ushort NumberOfWarningSubOperations
        {
            get
            {
                return this.GetUShort(VrDictionary.Tags.NumberOfWarningSubOperations);
            }
            set
            {
                this.SetUShort(VrDictionary.Tags.NumberOfWarningSubOperations, value);
            }
        }
        #endregion

        /// <summary>
        /// Status
        /// </summary>
        public enum Status : ushort
        {
            SubOperationsCompleteNoFailures = 0x0000,
            RefusedOutOfResourcesUnableToCalculateNumberOfMatches = 0xA701,
            RefusedOutOfResourcesUnableToPerformSubOperations = 0xA702,
            RefusedMoveDestinationUnknown = 0xA801,
            IdentifierDoesNotMatchSOPClass = 0xA900,
            UnableToProcess = 0xC000,
            SubOperationsTerminatedDueToCancelIndication = 0xFE00,
            SubOperationsCompleteOneOrMoreFailures = 0xB000
        }
    }

} //Meltavex.Common.DicomCommunications.QueryRetrieve
