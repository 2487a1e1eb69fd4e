using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    /// <summary>
    /// Referenced Presentation LUT Sequence IOD allows getting and setting the referenced presentation LUT instance.
    /// </summary>
    public sealed class ReferencedPresentationLUTSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructor creates element list for use in interface.
        /// </summary>
        public ReferencedPresentationLUTSequenceIOD() : base(VrDictionary.Tags.ReferencedPresentationLutSequence) { }
        /// <summary>
        /// Constructor to wrap an element.
        /// </summary>
        /// <param name="e">
        /// Element to wrap.
        /// </param>
        /// <exception cref="System.ApplicationException">
        /// Element tag is incorrect for this sequence.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// Element is null.
        /// </exception>
        public ReferencedPresentationLUTSequenceIOD(Element e) : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Only an element with this sequence's tag can be wrapped; any other tag throws.
            if (e.Tag != VrDictionary.Tags.ReferencedPresentationLutSequence) throw new ApplicationException("Invalid element for REFERENCED_PRESENTATION_LUT_SEQUENCE");
        }

        #region ReferencedPresentationLUT Sequence Properties
 
        /// <summary>
        /// Reads and writes the instance UID in the first item of the sequence, index 0.
        /// </summary>
        public Uid ReferencedSOPInstanceUID
        {
            // Always item 0; further items in the sequence are not reached through this property.
            get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0); }
            set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0); }
        }
        #endregion
    }
}
