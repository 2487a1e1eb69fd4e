// Stand-in for Telerik UI for WPF's DocumentChangedEventArgs: the viewer's old and new document.
using System;

namespace Telerik.Windows.Documents.Fixed
{
    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(PdfDocumentSource oldDocument, PdfDocumentSource newDocument)
        {
            OldDocument = oldDocument;
            NewDocument = newDocument;
        }

        public PdfDocumentSource OldDocument { get; private set; }

        public PdfDocumentSource NewDocument { get; private set; }
    }
}
