// Stand-in for Telerik UI for WPF's PdfDocumentSource: reads the PDF bytes from the stream and raises
// Loaded on the dispatcher, as the real source does when it has finished loading. It parses no PDF.
using System;
using System.IO;
using System.Windows.Threading;

namespace Telerik.Windows.Documents.Fixed
{
    public class PdfDocumentSource
    {
        public PdfDocumentSource(Stream stream)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                Data = copy.ToArray();
                if (Loaded != null)
                    Loaded(this, EventArgs.Empty);
            }));
        }

        public event EventHandler Loaded;

        /// <summary> The document's bytes, once loaded. </summary>
        public byte[] Data { get; private set; }
    }
}
