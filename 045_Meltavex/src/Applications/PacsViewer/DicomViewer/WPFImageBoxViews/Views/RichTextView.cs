/*
 * Opens the stream as an Open XML package and reads its main document part. It builds a
 * FlowDocument with one paragraph per w:p element, holding the joined text of that paragraph's w:t
 * elements, and then puts it in the read-only box.
 */
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Meltavex.Pacs.WPFImageBoxViews.Interfaces;

namespace Meltavex.Pacs.WPFImageBoxViews.Views
{
    /// <summary>
    /// Shows the text of a word-processing document (Office Open XML), one paragraph per
    /// paragraph of the document, read-only. Formatting and pictures are not shown.
    /// </summary>
    public class RichTextView : UserControl, IEncapsulatedDocumentViewer
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private readonly RichTextBox _text = new RichTextBox { IsReadOnly = true };

        public RichTextView()
        {
            Content = _text;
        }

        public Stream DocumentStream
        {
            set
            {
                var document = new FlowDocument();
                using (Package package = Package.Open(value, FileMode.Open, FileAccess.Read))
                {
                    // GetPart throws when the package has no part at this path, so a package that
                    // is not a word-processing document fails here.
                    PackagePart part = package.GetPart(new System.Uri("/word/document.xml", System.UriKind.Relative));
                    XDocument xml;
                    using (Stream partStream = part.GetStream())
                        xml = XDocument.Load(partStream);
                    // Descendants also reaches paragraphs inside tables, so each table-cell
                    // paragraph becomes its own line; runs "Hel" and "lo" give "Hello", and tabs
                    // or breaks add nothing.
                    foreach (XElement paragraph in xml.Descendants(W + "p"))
                        document.Blocks.Add(new Paragraph(new Run(string.Concat(paragraph.Descendants(W + "t").Select(t => t.Value)))));
                }
                // The document is assigned only after it is fully read, so a read that throws
                // leaves the previous text shown.
                _text.Document = document;
            }
        }

        public void ClearData()
        {
            _text.Document = new FlowDocument();
        }
    }
}
