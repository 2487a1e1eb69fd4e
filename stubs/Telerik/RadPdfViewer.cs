// Stand-in for Telerik UI for WPF's RadPdfViewer: holds the document source and raises DocumentChanged
// when it is set. It does not render PDF pages (a renderer: plain stand-in).
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.UI;

namespace Telerik.Windows.Controls
{
    public class RadPdfViewer : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(
            "DocumentSource", typeof(PdfDocumentSource), typeof(RadPdfViewer), new PropertyMetadata(null, OnDocumentSourceChanged));

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public PdfDocumentSource DocumentSource
        {
            get { return (PdfDocumentSource)GetValue(DocumentSourceProperty); }
            set { SetValue(DocumentSourceProperty, value); }
        }

        public FixedDocumentViewerMode Mode { get; set; }

        private static void OnDocumentSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (RadPdfViewer)d;
            if (viewer.DocumentChanged != null)
                viewer.DocumentChanged(viewer, new DocumentChangedEventArgs((PdfDocumentSource)e.OldValue, (PdfDocumentSource)e.NewValue));
        }
    }
}
