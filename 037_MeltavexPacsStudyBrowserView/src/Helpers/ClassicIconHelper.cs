/*
 * Builds a WPF ImageSource for a named icon at a given size. It asks the study browser's outgoing
 * mediator for a bitmap, then re-encodes that bitmap as BMP into an in-memory BitmapImage. The
 * name "test" short-circuits to a packaged image.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes;

namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    public class ClassicIconHelper
    {
        public ImageSource FindIconResource(string iconName, int imageSize)
        {
            if (iconName == "test")
            {
                return new BitmapImage(new System.Uri(string.Format("pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/gear.jpg")));
            }

            // The message is read back after NotifyColleagues returns, so this relies on a handler
            // filling in IconBitmap during that call. If no handler does, the method returns null.
            var message = new ClassIconMessage {Disabled = false, Name = iconName, Size = imageSize};
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.RetrieveClassicIcon, message);
            if ((message.IconBitmap == null) || (message.IconBitmap == null))
            {
                return null;
            }

            var ms = new MemoryStream();
            message.IconBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            var src = new BitmapImage();
            src.BeginInit();
            // Save leaves the stream positioned at its end, so it must be rewound before the image
            // reads from it.
            ms.Seek(0, SeekOrigin.Begin);
            src.StreamSource = ms;
            src.EndInit();
            return src;
        }
    }
}
