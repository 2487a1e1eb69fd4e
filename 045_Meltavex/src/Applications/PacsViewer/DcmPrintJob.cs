/*
 * Sends the images queued for printing to a DICOM printer. DoPrint walks the queue with one shared
 * index and builds one print session request at a time. A request fills until the series changes
 * (when a new page per series is asked for) or the queue runs out, and is then sent through a
 * single print client. Each image is copied, rendered through its view into a 24-bit bitmap with
 * the job's zoom and, if asked, overlays and labels, and written back into the copy's DICOM data
 * before it is added. True-size printing calls MakeTrueSize to resize the image to the film area
 * minus borders.
 */
using Meltavex.Dicom;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.Documents;
using Meltavex.PACS.Data;
using Meltavex.Pacs.Plugins;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer
{
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;
    using GdiGraphicsRenderer = Meltavex.Pacs.ViewerDicomImaging.GdiGraphicsRenderer;
    using ZoomProperties = Meltavex.Pacs.ViewerDicomImaging.ZoomProperties;
    using DrawingProperties = Meltavex.Pacs.ViewerDicomImaging.DrawingProperties;
    using DicomPrintJob = Meltavex.Pacs.ViewerDicomImaging.DicomPrintJob;
    using DicomPrintSCU = Meltavex.Pacs.ViewerDicomImaging.DicomPrintSCU;

    /// <summary>
    /// Printer address and film options are set through the properties below before printing.
    /// DoPrint also reads the queue, rows, columns, zoom type, label and overlay switches, label
    /// font manager and user, which are not declared in this class.
    /// </summary>
    public class DcmPrintJob : PrintJob
    {
        private string printerName;
        /// <summary>
        /// AE title, IP and port are passed as they stand to SendRequest for every print session
        /// request built in DoPrint.
        /// </summary>
        private string printerAETitle;
        private string printerIP;
        private int printerPort;

        /// <summary>
        /// DoPrint turns these enum options into printer strings with ToString, replacing
        /// underscores with spaces and trimming; filmDestination is only trimmed.
        /// </summary>
        PrinterOptions.FilmOrientations filmOrientation;
        PrinterOptions.PrintPriorities priority;
        PrinterOptions.BorderDensities borderDensity;
        PrinterOptions.SmoothingTypes smoothingType;
        PrinterOptions.MagnificationTypes magType;
        PrinterOptions.MediumTypes mediumType;
        PrinterOptions.FilmSizes filmSize;
        /// <summary>
        /// DoPrint sets this to true at its start, so a value assigned through Print8Bit beforehand
        /// does not last through a print.
        /// </summary>
        bool print8Bit = false;
        PrinterOptions.FilmDestinations filmDestination;

        /// <summary>
        /// Border widths are in inches: MakeTrueSize multiplies each by 25.4 to get millimetres,
        /// and only the true-size path calls it.
        /// </summary>
        private double topBorderWidth;
        private double bottomBorderWidth;
        private double leftBorderWidth;
        private double rightBorderWidth;

        /// <summary>
        /// Cursor into ImagePrintQueue shared by the outer and inner loops of DoPrint; an image
        /// that ends one session is not skipped, because the cursor is left on it.
        /// </summary>
        private int currentImageIdx;

        /// <summary>
        /// Smallest drawing width in pixels used for fill and fit zooms; narrower images get a
        /// scaled-up drawing rectangle before rendering.
        /// </summary>
        private const int MinimumClientWidth = 256;

        public DcmPrintJob(string user) : base(user)
        {
        }

        #region Public Properties

        public string PrinterName 
        { 
            get { return this.printerName; }
            set { this.printerName = value; }
        }

        public string PrinterAETitle
        {
            get { return this.printerAETitle; }
            set { this.printerAETitle = value; }
        }

        public string PrinterIP
        {
            get { return this.printerIP; }
            set { this.printerIP = value; }
        }

        public int PrinterPort
        {
            get { return this.printerPort; }
            set { this.printerPort = value; }
        }

        public PrinterOptions.FilmOrientations FilmOrientation
        {
            get { return this.filmOrientation; }
            set { this.filmOrientation = value; }
        }

        public PrinterOptions.PrintPriorities Priority
        {
            get { return this.priority; }
            set { this.priority = value; }
        }

        public PrinterOptions.BorderDensities BorderDensity
        {
            get { return this.borderDensity; }
            set { this.borderDensity = value; }
        }

        public PrinterOptions.SmoothingTypes SmoothingType
        {
            get { return this.smoothingType; }
            set { this.smoothingType = value; }
        }

        public PrinterOptions.MagnificationTypes MagType
        {
            get { return this.magType; }
            set { this.magType = value; }
        }

        public PrinterOptions.MediumTypes MediumType
        {
            get { return this.mediumType; }
            set { this.mediumType = value; }
        }

        public PrinterOptions.FilmSizes FilmSize
        {
            get { return this.filmSize; }
            set { this.filmSize = value; }
        }

        public bool Print8Bit
        {
            get { return this.print8Bit; }
            set { this.print8Bit = value; }
        }


        public double TopBorderWidth
        {
            get { return topBorderWidth; }
            set { topBorderWidth = value; }
        }

        public double BottomBorderWidth
        {
            get { return bottomBorderWidth; }
            set { bottomBorderWidth = value; }
        }

        public double LeftBorderWidth
        {
            get { return leftBorderWidth; }
            set { leftBorderWidth = value; }
        }

        public double RightBorderWidth
        {
            get { return rightBorderWidth; }
            set { rightBorderWidth = value; }
        }

        public PrinterOptions.FilmDestinations FilmDestination
        {
            get { return this.filmDestination; }
            set { this.filmDestination = value; }
        }

        #endregion

        #region PrintJob Overriden methods

        protected override void DoPrint()
        {
            this.print8Bit = true;
            // Resetting the cursor makes each call start again from the first queued image.
            this.currentImageIdx = 0;

            DrawingProperties dp = new DrawingProperties();
            dp.WarningTextFont = Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationFont;
            dp.WarningTextBrush = Meltavex.Pacs.PacsViewer.App.Instance.MainForm.ToolManager.AnnotationBrush;

            // One print client, named with this viewer's own AE title, carries every request sent
            // in this call and is disposed after the last one.
            using (DicomPrintSCU printSCU = new DicomPrintSCU(ClientSettings.AETitle))
            {

                // Each pass of the outer loop builds and sends exactly one print session request.
                while (currentImageIdx < this.ImagePrintQueue.ImageCount)
                {
                    // The parent document UID of the session's first image; the inner loop
                    // compares later images against it to find a series change.
                    string brokenSeries = (string)((DicomDocument)this.ImagePrintQueue[currentImageIdx].Parent).InstanceUID;

                    using (DicomPrintJob printJob = new DicomPrintJob())
                    {
                        printJob.OwnerID = User;
                        // For example, MediumTypes.Blue_Film becomes "Blue Film", and
                        // FilmSizes._14inX17in becomes " 14inX17in", which Trim turns into
                        // "14inX17in".
                        printJob.FilmOrientation = filmOrientation.ToString().Replace("_", " ").Trim();
                        printJob.PrintPriority = this.priority.ToString().Replace("_", " ").Trim();
                        printJob.BorderDensity = this.borderDensity.ToString().Replace("_", " ").Trim();
                        printJob.SmoothingType = this.smoothingType.ToString().Replace("_", " ").Trim();
                        printJob.MagnificationType = this.magType.ToString().Replace("_", " ").Trim();
                        printJob.MediumType = this.mediumType.ToString().Replace("_", " ").Trim();
                        printJob.FilmSize = this.filmSize.ToString().Replace("_", " ").Trim();
                        // Rows and columns come from the job's layout and are cast to int for the
                        // request.
                        printJob.NumRows = (int)this.NumRows;
                        printJob.NumColumns = (int)this.NumColumns;
                        printJob.FilmDestination = this.filmDestination.ToString().Trim();
                        printJob.FilmSessionLabel = "Label";
                        printJob.DisplayType = Strings.R_DcmPrintJob0002;

                        // The inner loop ends only when the queue is exhausted or, with a new page
                        // per series, when an image from another parent document is reached.
                        while (this.currentImageIdx < this.ImagePrintQueue.ImageCount)
                        {
                            ImageDocumentViewModel document = this.ImagePrintQueue[this.currentImageIdx];

                            // On a series change the loop breaks without advancing the cursor, so
                            // that image becomes the first image of the next session.
                            if (this.NewPageForEachSeries == true &&
                                (string)((DicomDocument)document.Parent).InstanceUID != brokenSeries)
                            {
                                break;
                            }
                            else
                            {
                                // Rendering, resizing and tag edits below are applied to the copy
                                // rather than to the queued document.
                                ImageDocumentViewModel copy = document.Copy(true);
                                ImageDicomFileDocumentViewModel imageDocumentDicomImage = copy.ImageView.DicomImage;

                                ((DicomFileDocument)copy).DocumentData.SOPInstanceUID = ((DicomFileDocument)document).DocumentData.SOPInstanceUID;

                                // Before rendering, any image whose photometric interpretation
                                // differs from that resource value is relabeled MONOCHROME2.
                                if (imageDocumentDicomImage.PhotometricInterpretation != Strings.R_DcmPrintJob0003)
                                {
                                    imageDocumentDicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.PHOTOMETRIC_INTERPRETATION, "MONOCHROME2");
                                }

                                // When the on-screen display data has changed, the displayed
                                // pixels are copied into the copy's image. The copy's view is then
                                // reset and given the original's window, source rectangle,
                                // stretch, inversion and zoom, so the print matches what is shown.
                                if (document.ImageView.HasDisplayDataChanged)
                                {
                                    document.ImageView.CopyDisplayToDicomImage(imageDocumentDicomImage, 0);
                                    copy.ImageView.Reset();
                                    copy.ImageView.WindowCenter = document.ImageView.WindowCenter;
                                    copy.ImageView.WindowWidth = document.ImageView.WindowWidth;
                                    copy.ImageView.SourceRect = document.ImageView.SourceRect;
                                    copy.ImageView.Stretch = document.ImageView.Stretch;
                                    copy.ImageView.Inverted = document.ImageView.Inverted;
                                    copy.ImageView.SetZoom(
                                        document.ImageView.ZoomType,
                                        document.ImageView.ZoomLevel,
                                        document.ImageView.ZoomCenter);
                                }
                                // The drawing rectangle starts at the image's own pixel size.
                                Rectangle drawingRect = new Rectangle(0, 0, imageDocumentDicomImage.Width, imageDocumentDicomImage.Height);

                                // Only zoom modes other than TrueSize and NoZoom enlarge a narrow
                                // rectangle; true-size output must keep the pixel size.
                                if (ZoomType != Meltavex.Dicom.ZoomType.TrueSize &&
                                    ZoomType != Meltavex.Dicom.ZoomType.NoZoom &&
                                    drawingRect.Width < MinimumClientWidth)
                                {
                                    // Example: a 128x100 image gives multiplier 256/128 = 2, so
                                    // the rectangle becomes 256x200, keeping the aspect ratio.
                                    float multiplier = (float)MinimumClientWidth / drawingRect.Width;
                                    drawingRect.Width = MinimumClientWidth;
                                    drawingRect.Height = (int)(drawingRect.Height * multiplier);
                                }

                                float zoomLevel = 1f;
                                // The switch reads the job's ZoomType, not the image's. Zoom types
                                // not listed here leave the copy's zoom as set above.
                                switch (ZoomType)
                                {
                                    case Meltavex.Dicom.ZoomType.NoZoom:
                                    case Meltavex.Dicom.ZoomType.TrueSize:
                                        zoomLevel = 1f;
                                        // NoZoom and TrueSize both render at level 1 around the
                                        // image centre with the whole image as source.
                                        copy.ImageView.SetZoom(Meltavex.Dicom.ZoomType.TrueSize, zoomLevel, new Point(imageDocumentDicomImage.Width / 2, imageDocumentDicomImage.Height / 2));
                                        copy.ImageView.SourceRect = new Rectangle(0, 0, imageDocumentDicomImage.Width, imageDocumentDicomImage.Height);
                                        break;
                                    case Meltavex.Dicom.ZoomType.ToFill:
                                        // Fill and fit levels are computed against the possibly
                                        // enlarged drawing rectangle and applied as a Custom zoom
                                        // at the current centre, so the level stays fixed while
                                        // drawing.
                                        zoomLevel = DicomImageView.CalculateZoomToFill(drawingRect, copy.ImageView.SourceRect);
                                        copy.ImageView.SetZoom(Meltavex.Dicom.ZoomType.Custom, zoomLevel, copy.ImageView.ZoomCenter);
                                        break;
                                    case Meltavex.Dicom.ZoomType.ToFit:
                                        zoomLevel = DicomImageView.CalculateZoomToFit(drawingRect, copy.ImageView.SourceRect);
                                        copy.ImageView.SetZoom(Meltavex.Dicom.ZoomType.Custom, zoomLevel, copy.ImageView.ZoomCenter);
                                        break;
                                }

                                Rectangle destRect = new Rectangle();
                                // The destination rectangle depends on the drawing rectangle and
                                // the job's zoom type, and sets the bitmap's size.
                                copy.ImageView.CalculateDestinationClientRect(
                                    drawingRect,
                                    out destRect,
                                    new ZoomProperties() { Type = ZoomType });

                                // A 24-bit RGB bitmap receives the rendered image; both the bitmap
                                // and its Graphics are disposed after the pixels are copied back.
                                using (Bitmap bitmap = new Bitmap(destRect.Width, destRect.Height, PixelFormat.Format24bppRgb))
                                using (Graphics graphics = Graphics.FromImage(bitmap))
                                {
                                    // Locking the view keeps other code that locks the same view
                                    // from changing it while it draws.
                                    lock (copy.ImageView)
                                    {
                                        // The transmissive GSDF setting is applied to film output
                                        // before drawing.
                                        copy.ImageView.GSDF = GSDFType.Transmissive;
                                        GdiGraphicsRenderer graphicsRenderer = new GdiGraphicsRenderer();
                                        graphicsRenderer.SetGraphics(graphics);
                                        copy.ImageView.DrawImage(graphicsRenderer, destRect, null);
                                        
                                        // Overlays, the scale and annotation references are drawn
                                        // on top of the image only when asked, with the medium
                                        // label font for scale text.
                                        if (PrintOverlays)
                                        {
                                            copy.ImageView.ScaleDrawingProperties.WarningTextFont = labelFontManager.FontCollection[ImageLabel.LabelFontSize.MEDIUM];
                                            copy.ImageView.ScaleDrawingProperties.TextFont = labelFontManager.FontCollection[ImageLabel.LabelFontSize.MEDIUM];

                                            copy.ImageView.DrawScale(graphicsRenderer, destRect, null);
                                            copy.ImageView.DrawOverlays(graphicsRenderer, destRect, null, null);
                                            copy.ImageView.DrawAnnotationReferences(graphicsRenderer, destRect, null);
                                        }
                                    }

                                    // The rendered bitmap replaces the copy's frame pixels, so the
                                    // steps below work on the rendered image.
                                    imageDocumentDicomImage.SetDicomFromBitmap(copy.FrameNumber, bitmap, true);
                                }

                                // The view is reset and its window level recomputed so it matches
                                // the new pixel data.
                                copy.ImageView.Reset();
                                copy.ImageView.CalculateWindowLevel(true);

                                // True-size output is resized to the printable film area and shown
                                // at level 1 around the centre; other zooms only pad the image to
                                // even width and height.
                                if (ZoomType == Meltavex.Dicom.ZoomType.TrueSize ||
                                   ZoomType == Meltavex.Dicom.ZoomType.NoZoom)
                                {
                                    MakeTrueSize(this.filmSize, this.filmOrientation, copy);
                                    copy.ImageView.SetZoom(Meltavex.Dicom.ZoomType.TrueSize, 1, new Point(imageDocumentDicomImage.Width / 2, imageDocumentDicomImage.Height / 2));
                                }
                                else
                                {
                                    imageDocumentDicomImage.PadToEvenDimensions();
                                }
                                // The source rectangle is reset to cover the whole image after
                                // resizing or padding changed its size.
                                copy.ImageView.SourceRect = new Rectangle(0, 0, imageDocumentDicomImage.Width, imageDocumentDicomImage.Height);

                                // The label pass renders the image again at its current size and
                                // draws the labels onto it.
                                if (this.PrintLabels)
                                {
                                    drawingRect = new Rectangle(0, 0, imageDocumentDicomImage.Width, imageDocumentDicomImage.Height);

                                    using (Bitmap bitmap = new Bitmap(drawingRect.Width, drawingRect.Height, PixelFormat.Format24bppRgb))
                                    using (Graphics graphics = Graphics.FromImage(bitmap))
                                    {
                                        lock (copy.ImageView)
                                        {
                                            copy.ImageView.GSDF = GSDFType.Transmissive;
                                            // Label fonts are scaled to this image's rectangle
                                            // before drawing.
                                            this.labelFontManager.AdjustFonts(drawingRect, 0.024f);

                                            GdiGraphicsRenderer graphicsRenderer = new GdiGraphicsRenderer();
                                            graphicsRenderer.SetGraphics(graphics);

                                            // The zoom is saved, the image is drawn at NoZoom so
                                            // it lands 1:1 in the bitmap, and the zoom is restored
                                            // before the labels are drawn.
                                            Meltavex.Dicom.ZoomType tempZoomType = copy.ImageView.ZoomType;
                                            Point tempZoomCenter = copy.ImageView.ZoomCenter;
                                            float tempZoomLevel = copy.ImageView.ZoomLevel;
                                            copy.ImageView.SetZoom(Meltavex.Dicom.ZoomType.NoZoom, 1, new Point(drawingRect.Width / 2, drawingRect.Height / 2));
                                            copy.ImageView.DrawImage(graphicsRenderer, drawingRect, null);
                                            copy.ImageView.SetZoom(tempZoomType, tempZoomLevel, tempZoomCenter);

                                            copy.Draw(graphicsRenderer, drawingRect, drawingRect, false, PrintLabels, false, this.labelFontManager);
                                        }

                                        // The labelled bitmap replaces the frame pixels again.
                                        imageDocumentDicomImage.SetDicomFromBitmap(copy.FrameNumber, bitmap, true);
                                    }
                                }

                                // After rendering, an image whose interpretation matches that
                                // resource value is relabeled MONOCHROME2.
                                if (imageDocumentDicomImage.PhotometricInterpretation == Strings.R_DcmPrintJob0003)
                                {
                                    imageDocumentDicomImage.SetString(ImageDicomFileDocumentViewModel.Tag.PHOTOMETRIC_INTERPRETATION, "MONOCHROME2");
                                }
                                // The pixels were already rendered through the view's windowing,
                                // so the VOI lookup table is removed from what is sent.
                                imageDocumentDicomImage.Remove(ImageDicomFileDocumentViewModel.Tag.VOI_LUT);

                                // The image is added to the current session and the shared cursor
                                // moves on, so the outer loop also ends once the inner loop has
                                // used up the queue.
                                printJob.AddImage(imageDocumentDicomImage);
                                this.currentImageIdx++;
                            }
                        }

                        // Each session request is sent once all of its images have been added, and
                        // is disposed at the end of its using block.
                        printSCU.SendRequest(this.printerAETitle, this.printerIP, this.printerPort, printJob);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Resizes the image to the film's printable area in millimetres: film size minus the
        /// borders, with width and height swapped for landscape.
        /// </summary>
        private void MakeTrueSize(PrinterOptions.FilmSizes filmSize, PrinterOptions.FilmOrientations filmOrientation, ImageDocumentViewModel image)
        {
            // Borders are kept in inches and converted here to millimetres (25.4 mm per inch).
            double topBorder = topBorderWidth * 25.4;
            double bottomBorder = bottomBorderWidth * 25.4;
            double leftBorder = leftBorderWidth * 25.4;
            double rightBorder = rightBorderWidth * 25.4;
            double width = 0;
            double height = 0;

            // Film sizes are expressed in millimetres; for example, 14inX17in gives 355.6 x 431.8.
            switch (filmSize)
            {
                case PrinterOptions.FilmSizes._8inX10in:
                    width = 203.2;
                    height = 254;
                    break;
                case PrinterOptions.FilmSizes._10inX12in:
                    width = 254;
                    height = 12 * 25.4;
                    break;
                case PrinterOptions.FilmSizes._10inX14in:
                    width = 254;
                    height = 14 * 25.4;
                    break;
                case PrinterOptions.FilmSizes._11inX14in:
                    width = 279.4;
                    height = 14 * 25.4;
                    break;
                case PrinterOptions.FilmSizes._14inX14in:
                    width = 14 * 25.4;
                    height = 14 * 25.4;
                    break;
                case PrinterOptions.FilmSizes._14inX17in:
                    width = 14 * 25.4;
                    height = 17 * 25.4;
                    break;
                case PrinterOptions.FilmSizes._24cmX24cm:
                    width = 240.0;
                    height = 240.0;
                    break;
                case PrinterOptions.FilmSizes._24cmX30cm:
                    width = 240.0;
                    height = 300.0;
                    break;
                default:
                    // A film size not listed here throws, so true-size printing fails for any
                    // other size.
                    throw new Exception(string.Format(Strings.DcmPrintJob0001, filmSize));
            }

            // Landscape swaps the film's width and height, and also swaps top with left and bottom
            // with right borders so each border follows the turned film.
            if (filmOrientation == PrinterOptions.FilmOrientations.Landscape)
            {
                double temp = width;
                width = height;
                height = temp;

                temp = topBorder;
                topBorder = leftBorder;
                leftBorder = temp;

                temp = bottomBorder;
                bottomBorder = rightBorder;
                rightBorder = temp;
            }

            // Example: 14inX17in landscape with 0.5 inch borders gives 431.8 x 355.6 minus 12.7 +
            // 12.7 on each axis, so Resize(406.4, 330.2).
            image.ImageView.DicomImage.Resize(width - (leftBorder + rightBorder), height - (topBorder + bottomBorder));
            // The source rectangle is reset to the resized image's full size.
            image.ImageView.SourceRect = new Rectangle(0, 0, image.ImageView.DicomImage.Width, image.ImageView.DicomImage.Height);
        }

        #endregion
    }
}
