using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    /// <summary>
    /// Referenced Image Overlay Box Sequence IOD allows getting and setting the referenced overlay box instance.
    /// </summary>
    public sealed class ReferencedImageOverlayBoxSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructor creates element list for use in interface.
        /// </summary>
        public ReferencedImageOverlayBoxSequenceIOD() : base(VrDictionary.Tags.ReferencedImageOverlayBoxSequenceRetired) { }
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
        public ReferencedImageOverlayBoxSequenceIOD(Element e) : base(e)
        {
            if (e == null) throw new ArgumentNullException("e");
            // Only an element with this sequence's tag can be wrapped; any other tag throws.
            if (e.Tag != VrDictionary.Tags.ReferencedImageOverlayBoxSequenceRetired) throw new ApplicationException("Invalid Sequence Element for REFERENCED_IMAGE_OVERLAY_BOX_SEQUENCE");
        }

        #region Referenced Image Overlay Box Sequence Properties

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
