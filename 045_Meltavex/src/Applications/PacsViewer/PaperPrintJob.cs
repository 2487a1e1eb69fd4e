/*
 * Prints the queued DICOM images on paper through the standard .NET printing pipeline. DoPrint
 * builds a PrintDocument with half-inch margins and starts it, and the document then calls
 * OnPrintPage once per page. Each page gets three things: the non-empty company lines centred at
 * the top, a header line for the current image's patient, study and series, and a grid of slots
 * filled from the queue. The grid size, zoom mode, overlay and label flags, and company fields
 * must all be set before printing. currentImageIdx carries the position in the queue from one page
 * to the next, and lastSeries carries the current series.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Printing;

using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Summary description for PaperPrintJob.
    /// </summary>
    public class PaperPrintJob : PrintJob
    {
        #region Constants & Enumerations

        /// <summary>
        /// Indexes companyInfo. NUM_FIELDS is implicitly 4, one past the last real field, so it
        /// both sizes the array and bounds the drawing loop. Any new field must be placed before
        /// it.
        /// </summary>
        private enum CompanyInfoField
        {
            NAME,
            VOICE_NUMBER,
            FAX_NUMBER,
            WEBSITE,
            NUM_FIELDS,
        }

        #endregion

        #region Properties

        /// <summary>
        /// These four properties read and write a slot of companyInfo rather than a field of their
        /// own. The print loop reads Length on every slot, so all four must be assigned before
        /// printing, even if only to empty strings.
        /// </summary>
        public string CompanyName
        {
            get { return this.companyInfo[(int)CompanyInfoField.NAME]; }
            set { this.companyInfo[(int)CompanyInfoField.NAME] = value; }
        }

        public string CompanyVoiceNumber
        {
            get { return this.companyInfo[(int)CompanyInfoField.VOICE_NUMBER]; }
            set { this.companyInfo[(int)CompanyInfoField.VOICE_NUMBER] = value; }
        }

        public string CompanyFaxNumber
        {
            get { return this.companyInfo[(int)CompanyInfoField.FAX_NUMBER]; }
            set { this.companyInfo[(int)CompanyInfoField.FAX_NUMBER] = value; }
        }

        public string CompanyWebsite
        {
            get { return this.companyInfo[(int)CompanyInfoField.WEBSITE]; }
            set { this.companyInfo[(int)CompanyInfoField.WEBSITE] = value; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Holds the company lines in the order they are printed, top to bottom.
        /// </summary>
        private string[] companyInfo = new string[(int)CompanyInfoField.NUM_FIELDS];
        /// <summary>
        /// Lays out the image grid. Each page sets its dimensions from NumColumns and NumRows and
        /// sets its rectangle to the space below the header.
        /// </summary>
        private ImageSlotManager slotManager = new ImageSlotManager(null);

        /// <summary>
        /// Index of the next queued image to print. DoPrint resets it to zero, and it is advanced
        /// once per image drawn across every page of the job.
        /// </summary>
        private int currentImageIdx;

        private Font companyInfoFont = new Font("Arial", 10, FontStyle.Bold | FontStyle.Italic);
        private Font seriesInfoFont = new Font("Arial", 12);
        private Brush textBrush = new SolidBrush(Color.Black);

        /// <summary>
        /// Series of the image most recently used to size the slots. The slot loop compares against
        /// it to detect a series change.
        /// </summary>
        private Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel lastSeries;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="user">User identity</param>
        public PaperPrintJob( string user )
            : base( user )
        {
        }

        /// <summary>
        /// Calls the base Dispose first, then releases the GDI fonts and brush this class created,
        /// and the label font manager.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.companyInfoFont.Dispose();
            this.seriesInfoFont.Dispose();
            this.textBrush.Dispose();
            this.labelFontManager.Dispose();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Does nothing for an empty queue. The PrintPage handler is wired and the index reset
        /// before Print is called, because Print drives OnPrintPage repeatedly until HasMorePages
        /// is false.
        /// </summary>
        protected override void DoPrint()
        {
            if( ImagePrintQueue.ImageCount == 0 )
            {
                return;
            }

            try
            {
                PageSettings settings = new PageSettings();
                // Margins are in hundredths of an inch, so 50 gives half an inch on each side.
                settings.Margins = new Margins( 50, 50, 50, 50 );
                PrintDocument doc = new PrintDocument();
                doc.DocumentName = this.ImagePrintQueue[0].Parent.Parent.Model.DocumentData.Patient.ToFirstNameLastNameString();
                doc.DefaultPageSettings = settings;
                doc.PrintPage += new PrintPageEventHandler( this.OnPrintPage );
                currentImageIdx = 0;
                doc.Print();
            }
            catch( Exception e )
            {
                // Reports failure under the first queued image's patient name, data source and
                // context, and passes the exception along with them.
                Meltavex.Pacs.PacsViewer.App.Instance.ShowError(
                    this.ImagePrintQueue.DataSource,
                    string.Format(Strings.PaperPrintJob0001, this.ImagePrintQueue[0].Parent.Parent.Model.DocumentData.Patient.ToFirstNameLastNameString()),
                    this.ImagePrintQueue[0].Parent.GetContext(),
                    e );
            }
        }

        /// <summary>
        /// Draws one page and advances currentImageIdx past every image it places, then tells the
        /// print document whether any images remain.
        /// </summary>
        private void OnPrintPage( object sender, PrintPageEventArgs e )
        {
            Graphics graphics = e.Graphics;

            this.slotManager.DesiredDimensions = new Size( (int)this.NumColumns, (int)this.NumRows );

            SizeF size = new SizeF();
            int x = e.MarginBounds.X;
            int y = e.MarginBounds.Y;

            // Draws each non-empty company line centred. y moves down by the measured text height
            // so the lines stack.
            for( int i = 0; i < (int)CompanyInfoField.NUM_FIELDS; i++ )
            {
                if( companyInfo[i].Length != 0 )
                {
                    size = graphics.MeasureString( companyInfo[i], this.companyInfoFont );
                    // x is half the margin width minus half the text width. For a 650-wide margin
                    // area and text 200 wide, x = 325 - 100 = 225.
                    x = e.MarginBounds.Width / 2 - (int)(size.Width / 2);
                    graphics.DrawString( companyInfo[i], this.companyInfoFont, this.textBrush, x, y );
                    y += (int)size.Height;
                }
            }

            Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel image = ImagePrintQueue[this.currentImageIdx];
            // The slot manager is resized to the image's pixel size only when the page starts with
            // a new series, not on every page.
            if( this.lastSeries != image.Parent )
            {
                this.slotManager.ImageSize = new Size( image.ImageView.DicomImage.Width, image.ImageView.DicomImage.Height );
                this.lastSeries = image.Parent;
            }

            // Print the patient prime info and the series information
            string firstLine = string.Format( Strings.PaperPrintJob0002,
                image.Parent.Parent.Model.DocumentData.Patient.ToLastNameFirstNameString(),
                image.Parent.Parent.Model.DocumentData.StudyDate.ToShortDateString(),
                image.Parent.Parent.Model.DocumentData.StudyDate.ToShortTimeString(),
                image.Parent.DocumentData.SeriesNumber );

            size = graphics.MeasureString( firstLine, this.seriesInfoFont );

            x = e.MarginBounds.Width / 2 - (int)(size.Width / 2);

            graphics.DrawString( firstLine, this.seriesInfoFont, this.textBrush, x, y );

            // Leaves a 4-unit gap between the header and the grid. The grid then takes the rest of
            // the margin area down to its bottom.
            y += (int)size.Height + 4;

            slotManager.Rectangle = new Rectangle(
                            e.MarginBounds.X,
                            y,
                            e.MarginBounds.Width,
                            e.MarginBounds.Bottom - y
                            );

            // Initialize the GraphicsRenderer that we will pass around to draw stuff
            Pacs.ViewerDicomImaging.GdiGraphicsRenderer gdiGS = new Pacs.ViewerDicomImaging.GdiGraphicsRenderer();
            gdiGS.SetGraphics( graphics );

            // Label fonts are fitted once per page, using the first slot and the labels of the
            // page's first image.
            this.labelFontManager.AdjustFonts( gdiGS, this.slotManager.Slots[0].Rectangle, image.UpperLeftLabels, image.UpperRightLabels, image.LowerLeftLabels, image.LowerRightLabels );

            foreach( ImageSlotManager.Slot slot in slotManager.Slots )
            {
                // Ends the page early when the queue runs out, leaving later slots empty.
                if( currentImageIdx >= this.ImagePrintQueue.ImageCount )
                {
                    break;
                }
                image = ImagePrintQueue[this.currentImageIdx];

                // With NewPageForEachSeries, a series change ends the page without consuming the
                // image, so the next page starts with it. For example, with 4 slots and series of
                // 3 and 5 images, the pages hold 3, 4 and 1 images.
                if( NewPageForEachSeries && image.Parent != lastSeries )
                {
                    break;
                }

                float zoom = 1.0f;
                // Fill and fit compute a custom zoom from the slot and source rectangle. Any zoom
                // type not listed leaves the image's zoom unchanged.
                switch( this.ZoomType )
                {
                    case Dicom.ZoomType.ToFill:
                        zoom = Pacs.ViewerDicomImaging.DicomImageView.CalculateZoomToFill( slot.Rectangle, image.ImageView.SourceRect );
                        image.ImageView.SetZoom( Dicom.ZoomType.Custom, zoom, image.ImageView.ZoomCenter );
                        break;
                    case Dicom.ZoomType.ToFit:
                        zoom = Pacs.ViewerDicomImaging.DicomImageView.CalculateZoomToFit( slot.Rectangle, image.ImageView.SourceRect );
                        image.ImageView.SetZoom( Dicom.ZoomType.Custom, zoom, image.ImageView.ZoomCenter );
                        break;
                    case Dicom.ZoomType.NoZoom:
                    case Dicom.ZoomType.TrueSize:
                        throw new NotImplementedException( "Paper print does not support no zoom or true size." );
                }

                Rectangle destRect = new Rectangle();
                // Destination rectangle for the image within the slot, given the job's zoom type.
                image.ImageView.CalculateDestinationClientRect( slot.Rectangle, out destRect, new Pacs.ViewerDicomImaging.ZoomProperties() { Type = this.ZoomType } );

                // Holds the image view's lock while changing its GSDF mode and drawing. Overlays
                // and labels are drawn onto the same destination rectangle, after the image.
                lock( image.ImageView )
                {
                    image.ImageView.GSDF = Pacs.ViewerDicomImaging.GSDFType.Reflective;

                    image.ImageView.DrawImage( gdiGS, destRect, null );
                    if( this.PrintOverlays )
                    {
                        image.ImageView.DrawScale( gdiGS, destRect, null );
                        image.ImageView.DrawOverlays( gdiGS, destRect, null, null );
                        image.ImageView.DrawAnnotationReferences( gdiGS, destRect, null );
                    }
                    if( this.PrintLabels )
                    {
                        image.Draw( gdiGS, slot.Rectangle, destRect, this.PrintOverlays, this.PrintLabels, false, this.labelFontManager );
                    }
                }

                this.currentImageIdx++;
            }

            // For example, 10 images on a 2 x 2 grid print as pages of 4, 4 and 2. This flag is
            // true after the first two pages and false after the third.
            e.HasMorePages = currentImageIdx < this.ImagePrintQueue.ImageCount;
        }

        #endregion

    } // PaperPrintJob
} // Meltavex.Applications.PacsViewer
