/*
 * Wraps the stream in a PdfDocumentSource and hands it to a RadPdfViewer; ClearData sets the
 * source to null, which empties the viewer.
 */
using System.IO;
using System.Windows.Controls;
using Meltavex.Pacs.WPFImageBoxViews.Interfaces;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Fixed;

namespace Meltavex.Pacs.WPFImageBoxViews.Views
{
    /// <summary>
    /// Shows a PDF document in a PDF viewer.
    /// </summary>
    public class PdfImageView : UserControl, IEncapsulatedDocumentViewer
    {
        private readonly RadPdfViewer _viewer = new RadPdfViewer();

        public PdfImageView()
        {
            Content = _viewer;
        }

        public Stream DocumentStream
        {
            // Each set replaces any document already shown.
            set { _viewer.DocumentSource = new PdfDocumentSource(value); }
        }

        public void ClearData()
        {
            _viewer.DocumentSource = null;
        }
    }
}
