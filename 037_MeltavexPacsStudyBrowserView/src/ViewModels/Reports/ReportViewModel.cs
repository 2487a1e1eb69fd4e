/*
 * Backs one image report view, keyed by an integer context that scopes its mediator registrations.
 * An open message carries the report as a MemoryStream. The stream is decoded into a GDI image
 * kept for printing, and re-encoded as BMP into a WPF BitmapImage for display. A print message
 * builds a PrintDocument that scales that same image to fit the page, then prints it only if the
 * user confirms the print dialog. UnregisterMessages removes both registrations by the current
 * context.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Drawing.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Meltavex.Pacs.StudyBrowserView.Commands.ReportCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;
using Point = System.Windows.Point;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Reports
{
    /// <summary>
    /// View model for an image report, which displays and prints the report image.
    /// </summary>
    public class ReportViewModel : NotifyPropertyObject
    {
        /// <summary>
        /// The context used to register for report messages.
        /// </summary>
        private int _hashCodeContext;

        /// <summary>
        /// The report image as received.
        /// </summary>
        private Image _image;

        /// <summary>
        /// The displayed report image.
        /// </summary>
        private BitmapImage _imageSource;

        /// <summary>
        /// The print command.
        /// </summary>
        private ICommand _printCommand;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewModel" /> class.
        /// </summary>
        public ReportViewModel(int hashCodeContext)
        {
            // Assigned before the registrations below, which are keyed on this value.
            HashCodeContext = hashCodeContext;

            // An empty placeholder until a report arrives, so the binding never starts as null.
            _imageSource = new BitmapImage();
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();

            PrintCommand = new ImagePrintCommand();

            // Both handlers are registered under HashCodeContext, the same key UnregisterMessages
            // passes when removing them.
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.OnImageReportOpen, HashCodeContext, OnImageReportOpen);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.OnPrintImageReport, HashCodeContext, OnPrintImageClick);
        }

        public int HashCodeContext
        {
            get { return _hashCodeContext;}
            set { _hashCodeContext = value; }
        }

        /// <summary>
        /// Gets the Source Image for the image report
        /// </summary>
        public BitmapImage ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                if (value != _imageSource)
                {
                    _imageSource = value;

                    RaisePropertyChanged(() => ImageSource);
                }
            }
        }

        /// <summary>
        /// Gets the Print Image Command
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                return _printCommand;
            }
            set
            {
                if (value != _printCommand)
                {
                    _printCommand = value;

                    RaisePropertyChanged(() => PrintCommand);
                }
            }
        }

        /// <summary>
        /// Gets the current colors.
        /// </summary>
        public CurrentColors CurrentColors { get; set; }

        /// <summary>
        /// Gets the current sizes.
        /// </summary>
        public CurrentSizes CurrentSizes { get; set; }

        /// <summary>
        /// Uses the current HashCodeContext, so it only matches the registrations if the value has
        /// not been changed since construction.
        /// </summary>
        public void UnregisterMessages()
        {
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.OnImageReportOpen, HashCodeContext);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.OnPrintImageReport, HashCodeContext);
        }

        public void OnImageReportOpen(object obj)
        {
            // Any other payload is ignored, leaving the displayed and printable image as they
            // were.
            if (obj is MemoryStream)
            {
                try
                {
                    MemoryStream ms = obj as MemoryStream;
                    _image = Image.FromStream(ms);

                    BitmapImage biImg = new BitmapImage();
                    biImg.BeginInit();
                    // The image is saved as BMP into a new stream for BitmapImage to decode. The
                    // rewind is needed because Save leaves the position at the end, where there
                    // would be nothing left to read.
                    MemoryStream msOut = new MemoryStream();
                    _image.Save(msOut, ImageFormat.Bmp);
                    msOut.Seek(0, SeekOrigin.Begin);
                    biImg.StreamSource = msOut;
                    biImg.EndInit();
                    // Assigned last, so any exception above leaves ImageSource unchanged when it
                    // is swallowed below.
                    ImageSource = biImg;
                }
                catch (System.Exception)
                {
                }
            }
        }

        public void OnPrintImageClick(object obj)
        {
            // Nothing can be printed until an open message has been decoded successfully.
            if (_image == null)
            {
                return;
            }

            PrintDocument pd = new PrintDocument();

            // Square or tall images keep the default portrait orientation.
            if (_image.Width > _image.Height) { 
                // landscape if the image is wider than it is tall
                pd.DefaultPageSettings.Landscape = true;
            }

            // With the origin at the printable area rather than the margins, the size calculations
            // below take their printable-area branches.
            pd.OriginAtMargins = false;
            pd.PrintPage += (s, args) =>
                {
                    var marginBounds = args.MarginBounds;
                    var printableArea = args.PageSettings.PrintableArea;

                    // Reads as OriginAtMargins ? margins : (Landscape ? swapped : unswapped).
                    // PrintableArea is reported in portrait orientation, so its height is the
                    // usable width in landscape.
                    var width = System.Math.Floor(pd.OriginAtMargins ? marginBounds.Width : (args.PageSettings.Landscape)
                        ? printableArea.Height : printableArea.Width);

                    var height = System.Math.Floor(pd.OriginAtMargins ? marginBounds.Height : (args.PageSettings.Landscape) 
                        ? printableArea.Width : printableArea.Height);

                    // Takes the smaller ratio so the whole image fits with its aspect kept. For
                    // example, a printable area of 1050 by 800 and an image of 1600 by 1000 give
                    // min(0.656, 0.8) = 0.656. Small images get a scale above 1 and are enlarged.
                    var scale = System.Math.Min(width / (double)_image.Width, height / (double)_image.Height);

                    // The casts truncate, so the drawn size is never larger than the scaled size.
                    args.Graphics.DrawImage(this._image, 0, 0, (int)(_image.Width * scale), (int)(_image.Height * scale));
                };

            // This is a Windows Forms dialog, and printing happens only when it returns OK;
            // cancelling discards the document.
            var printDialog = new System.Windows.Forms.PrintDialog();
            printDialog.Document = pd;

            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                pd.Print();
            }
        }   
    }
}
