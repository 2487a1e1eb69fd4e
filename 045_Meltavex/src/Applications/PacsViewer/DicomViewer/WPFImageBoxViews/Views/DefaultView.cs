using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Meltavex.Pacs.WPFImageBoxViews.Interfaces;
using Meltavex.Pacs.WPFImageBoxViews.ViewModels;

namespace Meltavex.Pacs.WPFImageBoxViews.Views
{
    /// <summary>
    /// Placeholder for documents no view can show, and for documents that failed to load: a
    /// centred line of text from its DefaultViewModel.
    /// </summary>
    public class DefaultView : UserControl, IEncapsulatedDocumentViewer
    {
        public DefaultView()
        {
            DataContext = new DefaultViewModel();
            var text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, new Binding("DisplayText"));
            Content = text;
        }

        /// <summary>
        /// The document is not shown; only the message is.
        /// </summary>
        public Stream DocumentStream
        {
            set { }
        }

        public void SetDefaultViewMessage(string message)
        {
            ((DefaultViewModel)DataContext).Message = message;
        }

        public void ClearData()
        {
        }
    }
}
