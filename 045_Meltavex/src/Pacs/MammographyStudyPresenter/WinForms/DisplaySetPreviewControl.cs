/*
 * Shows a placeholder picture for one display set inside a presentation-group preview. It is a
 * zoom-mode PictureBox whose Image is rebuilt at the control's exact size when a different view
 * model is assigned or the control is resized, and a one-pixel dark gray frame is painted over it.
 * The picture comes from the display set's filter operations. Exactly two filters produce a black
 * caption bitmap. Otherwise the first laterality and view values found pick a right or left
 * cranio-caudal or medio-lateral oblique drawing from ImageGeneration. With no area, or with
 * filters that match no case, Image is null and only the frame shows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.ViewerDicomImaging;

using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    internal sealed class DisplaySetPreviewControl : PictureBox
    {
        public DisplaySetPreviewControl()
        {
            // Zoom keeps the bitmap's aspect ratio while fitting it into the control.
            this.SizeMode = PictureBoxSizeMode.Zoom;
        }

        #region Properties

        public DisplaySetDefinitionViewModel DataContext
        {
            get { return this._dataContext; }
            set
            {
                // Assigning the same instance again is ignored. Assigning null clears the Image.
                if (!ReferenceEquals(value, this._dataContext))
                {
                    if (this._dataContext != null)
                    {
                        this.DeinitializeDataContext(this._dataContext);
                    }

                    this._dataContext = value;

                    if (this._dataContext != null)
                        this.InitializeDataContext(this._dataContext);
                }
            }
        }
        #endregion Properties

        #region Override Methods

        /// <summary>
        /// Render and paint the border.
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            var frameBorder = new Rectangle(0, 0,
                this.Width - 1,
                this.Height - 1);

            Draw3dBorder(frameBorder, pe.Graphics, Color.DarkGray);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // The bitmap is regenerated because it is built at fixed pixel dimensions and would
            // otherwise be scaled.
            if (this.DataContext != null)
                this.Image = GetBitmap(this.DataContext);
        }
        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// One-pixel frame; at this value Draw3dBorder draws only the passed color.
        /// </summary>
        private static readonly int BorderWidth = 1;

        private DisplaySetDefinitionViewModel _dataContext;

        private void InitializeDataContext(DisplaySetDefinitionViewModel dataContext)
        {
            this.Image = GetBitmap(dataContext);
        }

        private void DeinitializeDataContext(DisplaySetDefinitionViewModel dataContext)
        {
            this.Image = null;
        }

        private Bitmap GetBitmap(DisplaySetDefinitionViewModel displaySet)
        {
            Bitmap image = null;

            // The Bitmap constructor rejects non-positive dimensions, so no image is produced
            // until the control has a real area.
            if (this.Size.Width <= 0 || this.Size.Height <= 0)
            {
                return image;
            }

            if (displaySet.Model.FilterOperationsSequence.Count == 2) // 2 :: showing all images
            {
                image = GenerateAllImagesBitmap(this.Size, Strings.AllImages);
            }
            else
            {
                // Determine image laterality
                var ccLateralityFilter = displaySet.Model.FilterOperationsSequence.FirstOrDefault(o => o.SelectorAttribute.Attribute == 0x200062);
                if (ccLateralityFilter == null)
                {
                    ccLateralityFilter = displaySet.Model.FilterOperationsSequence.FirstOrDefault(o => o.SelectorAttribute.Attribute == 0x209072);
                }

                // Determine image view (CC or MLO)
                var ccViewFilter = displaySet.Model.FilterOperationsSequence.FirstOrDefault(o => o.SelectorAttribute.Attribute == 0x185101);
                if (ccViewFilter == null)
                {
                    ccViewFilter = displaySet.Model.FilterOperationsSequence.FirstOrDefault(o => o.SelectorAttribute.Attribute == 0x080100);
                }

                // Both filters must exist and each must carry at least one value; otherwise the
                // image stays null.
                if (ccLateralityFilter != null && ccLateralityFilter.SelectorAttribute.AttributeCSValues().Count() > 0 && ccViewFilter != null && ccViewFilter.SelectorAttribute.AttributeCSValues().Count() > 0)
                {
                    // String == compares ordinally and case-sensitively. Any laterality other than
                    // "R" or "L", or an unrecognized view, leaves the image null.
                    if (ccLateralityFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "R")
                    {
                        if (ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "CC" || ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "R-10242") // (0008,0100) Code Value -- cranio-caudal
                        {
                            // The last argument is true only for an ImageSetNumber above 1: 2
                            // passes true, 1 passes false.
                            image = ImageGeneration.GenerateCCBitmap(this.Size, "R", DataContext.ImageSetNumber > 1);
                        }
                        else if (ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "MLO" || ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "R-10226") // (0008,0100) Code Value -- medio-lateral oblique
                        {
                            image = ImageGeneration.GenerateMLOBitmap(this.Size, "R", DataContext.ImageSetNumber > 1);
                        }
                    }
                    else if (ccLateralityFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "L")
                    {
                        if (ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "CC" || ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "R-10242") // (0008,0100) Code Value -- cranio-caudal
                        {
                            image = ImageGeneration.GenerateCCBitmap(this.Size, "L", DataContext.ImageSetNumber > 1);
                        }
                        else if (ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "MLO" || ccViewFilter.SelectorAttribute.AttributeCSValues().ElementAt(0) == "R-10226") // (0008,0100) Code Value -- medio-lateral oblique
                        {
                            image = ImageGeneration.GenerateMLOBitmap(this.Size, "L", DataContext.ImageSetNumber > 1);
                        }
                    }
                }
            }

            return image;
        }

        private Bitmap GenerateAllImagesBitmap(Size size, string message)
        {
            // The bitmap matches the requested size exactly. The caption is centered both ways
            // within the full rectangle over a black fill.
            var bitmap = new Bitmap(size.Width, size.Height);

            Graphics g = Graphics.FromImage(bitmap);
            g.FillRectangle(new SolidBrush(Color.Black), 0, 0, size.Width, size.Height);

            var stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            g.DrawString(message, new Font("Tahoma", 12), Brushes.White, new RectangleF(0, 0, size.Width, size.Height), stringFormat);

            return bitmap;
        }

        private void Draw3dBorder(Rectangle frameBorder, Graphics g, Color borderColor)
        {
            // BorderWidth is 1, so the loop runs once with j == 0 and draws a single ring in
            // borderColor. The other branches apply only to wider borders.
            for (int j = 0; j < DisplaySetPreviewControl.BorderWidth; ++j)
            {
                Color pensColor = Color.Black;

                // Is this the "selection" border (or not)?
                // "value.Bottom - j" defines the drawing "axes" and the width and height represent the
                //                    end of the box (where the next "pen-width" will re-adjust the axes)
                if (j == 0)
                {
                    if (DisplaySetPreviewControl.BorderWidth == 1)
                    {
                        pensColor = borderColor;
                    }
                    else
                    {
                        pensColor = (Enabled) ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                    }
                }
                else if (j == 1)
                {
                    pensColor = borderColor;
                }
                else
                {
                    pensColor = (Enabled) ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                }

                // Create our pen.
                Pen pen = new Pen(pensColor);

                // Draw our pen.
                Point[] pts = new Point[5];
                // The points trace the rectangle's edges and return to the first corner to close
                // it.
                pts[0] = new Point(frameBorder.X, frameBorder.Y);
                pts[1] = new Point(frameBorder.Right, frameBorder.Y);
                pts[2] = new Point(frameBorder.Right, frameBorder.Bottom);
                pts[3] = new Point(frameBorder.X, frameBorder.Bottom);
                pts[4] = new Point(frameBorder.X, frameBorder.Y);
                g.DrawLines(pen, pts);

                // Adjust "frame" w/h for the next pen draw (if there is one).
                frameBorder.Inflate(-1, -1);
            }
        }
        #endregion Private Methods
    }
}
