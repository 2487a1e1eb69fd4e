/*
 * Signals a DICOM image that lacks a required element; the message carries the element's tag as a
 * decimal number.
 */
using System;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    [Serializable]
    public class MissingRequiredDicomElementException : InvalidDicomImageException
    {
        public MissingRequiredDicomElementException(uint offendingElement)
            : base(offendingElement, string.Format("Required tag not found ({0}).", offendingElement))
        {
        }
    }
}
