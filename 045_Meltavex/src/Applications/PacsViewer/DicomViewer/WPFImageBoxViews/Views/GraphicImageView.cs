/*
 * Decodes the whole stream into a frozen bitmap and puts it in an Image that scales it uniformly;
 * ClearData empties the Image.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Meltavex.Pacs.WPFImageBoxViews.Interfaces;

namespace Meltavex.Pacs.WPFImageBoxViews.Views
{
    /// <summary>
    /// Shows a picture (JPEG, PNG, GIF, TIFF) scaled to fit the pane.
    /// </summary>
    public class GraphicImageView : UserControl, IEncapsulatedDocumentViewer
    {
        /// <summary>
        /// Uniform keeps the picture's aspect ratio and leaves empty bars on the sides that do not
        /// fit the pane.
        /// </summary>
        private readonly Image _image = new Image { Stretch = Stretch.Uniform };

        public GraphicImageView()
        {
            Content = _image;
        }

        public Stream DocumentStream
        {
            set
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes all the bytes during EndInit, so the caller may close the stream
                // afterwards; a decoding error comes out of EndInit and so out of the setter.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = value;
                bitmap.EndInit();
                bitmap.Freeze();
                _image.Source = bitmap;
            }
        }

        public void ClearData()
        {
            _image.Source = null;
        }
    }
}
