using System.IO;

namespace Meltavex.Pacs.WPFImageBoxViews.Interfaces
{
    /// <summary>
    /// A WPF view of a document encapsulated in a DICOM file (picture, PDF, text document, video).
    /// </summary>
    public interface IEncapsulatedDocumentViewer
    {
        /// <summary>
        /// The document's bytes; setting it shows the document and throws when they cannot be read.
        /// </summary>
        Stream DocumentStream { set; }

        /// <summary>
        /// Drops the document shown.
        /// </summary>
        void ClearData();
    }
}
