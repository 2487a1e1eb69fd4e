/*
 * Builds the pending-status response that goes out while a C-MOVE is still running. Each of the
 * three constructors puts Status 0xFF00 into the element list, and the properties read and write
 * the four sub-operation counters as US values. AutoSort is switched on as the last step of every
 * constructor, so it covers the additions that follow construction.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    public class MoveProgressResponseIod : IODLegacy
    {
        /// <summary>
        /// This is the status word that all three constructors write, and the class has no property
        /// that changes it afterwards.
        /// </summary>
        private const ushort PendingStatus = 0xFF00;

        #region Constructors
        /// <summary>
        /// Create a blank Move Progress Response IOD with a pending status
        /// </summary>
        public MoveProgressResponseIod()
        {
            elist.Add(new Element(VrDictionary.Tags.Status, VR.US, PendingStatus));
            elist.AutoSort = true;
        }

        /// <summary>
        /// The counters are passed in completed, failed, warning, remaining order but added in
        /// remaining-first order, and the Sort call below fixes the final order by tag. For
        /// example, (5, 1, 0, 10) gives 10 remaining, 5 completed, 1 failed and 0 warnings.
        /// </summary>
        public MoveProgressResponseIod(ushort completed, ushort failed, ushort warning, ushort remaining)
        {
            elist.Add(new Element(VrDictionary.Tags.Status, VR.US, PendingStatus));

            elist.Add(new Element(VrDictionary.Tags.NumberOfRemainingSubOperations, VR.US, remaining));
            elist.Add(new Element(VrDictionary.Tags.NumberOfCompletedSubOperations, VR.US, completed));
            elist.Add(new Element(VrDictionary.Tags.NumberOfFailedSubOperations, VR.US, failed));
            elist.Add(new Element(VrDictionary.Tags.NumberOfWarningSubOperations, VR.US, warning));

            // The list is sorted once here, before AutoSort is turned on, which puts the five
            // elements added above into tag order.
            elist.Sort();
            elist.AutoSort = true;
        }

        /// <summary>
        /// Construct a Move Progress Response IOD from the elementlist and add a pending status.
        /// This will do no processing to make sure that it contains valid data.
        /// </summary>
        /// <param name="el"></param>
        public MoveProgressResponseIod(ElementList el)
            : base(el)
        {
            // The pending status is added on top of whatever the supplied list already holds, and
            // the list's other elements are left as they are.
            elist.Add(new Element(VrDictionary.Tags.Status, VR.US, PendingStatus));
            elist.AutoSort = true;
        }
        #endregion

        #region Properties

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
    }

}
