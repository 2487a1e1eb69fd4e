/*
 * Draws an XY line chart in a WinForms control: axes, light grid, tick values, title, axis labels,
 * a legend with marker symbols, and one curve per series. On each paint, OnPaint takes the axis
 * ranges from the properties or, with auto mode on, from the union of the series bounds via
 * AutoMinMax. It then draws the grid and labels and lays out the legend. CreateSeriesLabels writes
 * the enlarged Padding back to the control, so the plot rectangle used on the next paint depends
 * on it. Each SeriesXYBase receives both the pixel rectangle and the data rectangle and maps its
 * points with Convert, which flips Y so larger values sit higher.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    using Graphics = System.Drawing.Graphics;

    /// <summary>
    /// User control that holds the chart settings and the series list. It computes the layout from
    /// Padding and draws everything in OnPaint, which reads the series bounds and assigns legend
    /// symbols to the series.
    /// </summary>
    public class GraphXY : UserControl
    {
        private string _title = "Graph";
        private string _xLabel = "X's";
        /// <summary>
        /// When true and at least one series exists, OnPaint ignores XMin, XMax and XStep and
        /// derives them from the series; YAuto does the same for the Y axis.
        /// </summary>
        private bool _xAuto = true;
        private float _xMax = 100;
        private float _xStep = 20;
        private string _yLabel = "Y's";
        private bool _yAuto = true;
        private float _yMax = 100;
        private float _yStep = 20;

        /// <summary>
        /// Smallest client width and height in pixels; the constructor sets them as MinimumSize and
        /// the size-change handler clamps to them.
        /// </summary>
        private int minSizeX = 200;
        private int minSizeY = 200;

        /// <summary>
        /// Set on the first paint so EstimateInitialPadding runs only once; later paints reuse the
        /// Padding that CreateSeriesLabels stored.
        /// </summary>
        private bool _initPadSet;
        /// <summary>
        /// Exposed directly through Series, so callers add or remove series by editing this list.
        /// </summary>
        private List<SeriesXYBase> _series = new List<SeriesXYBase>();

        private IContainer components;

        [Category("Graph Properties"), Description("Text for Title of Graph.")]
        public string Title { get { return _title; } set { _title = value; } }

        [Category("Graph Properties"), Description("Label Title for X Axis")]
        public string XLabel { get { return _xLabel; } set { _xLabel = value; } }

        [Category("Graph Properties"), Description("Auto Adjust Graphs Min and Max on X axis")]
        public bool XAuto { get { return _xAuto; } set { _xAuto = value; } }

        private float _xMin;
        [Category("Graph Properties")]
        public float XMin { get { return _xMin; } set { _xMin = value; } }

        [Category("Graph Properties")]
        public float XMax { get { return _xMax; } set { _xMax = value; } }

        [Category("Graph Properties")]
        public float XStep { get { return _xStep; } set { _xStep = value; } }

        [Category("Graph Properties"), Description("Label Title for Y Axis")]
        public string YLabel { get { return _yLabel; } set { _yLabel = value; } }

        [Category("Graph Properties"), Description("Auto Adjust Graphs Min and Max on Y axis")]
        public bool YAuto { get { return _yAuto; } set { _yAuto = value; } }

        private float _yMin;
        [Category("Graph Properties")]
        public float YMin { get { return _yMin; } set { _yMin = value; } }

        [Category("Graph Properties")]
        public float YMax { get { return _yMax; } set { _yMax = value; } }

        [Category("Graph Properties")]
        public float YStep { get { return _yStep; } set { _yStep = value; } }

        /// <summary>
        /// Each series is asked for its bounds in auto mode and drawn in list order, so later
        /// series paint over earlier ones.
        /// </summary>
        public List<SeriesXYBase> Series { get { return _series; } }

        public GraphXY()
        {
            InitializeComponent();
            MinimumSize = new Size(minSizeX, minSizeY);
            Font = new Font("Courier", 7);

        }

        /*Checks to make sure the graph stays 200x200
         * */
        public void graph_OnClientSizeChanged(object sender, EventArgs e)
        {
            // Acts only when at least one dimension exceeds 200; the smaller one is then raised to
            // 200 before the base event runs and the control repaints.
            if (ClientSize.Width > minSizeX || ClientSize.Height > minSizeY)
            {
                if (ClientSize.Height < minSizeY)
                    ClientSize = new Size(ClientSize.Width, minSizeY);
                if (ClientSize.Width < minSizeX)
                    ClientSize = new Size(minSizeX, ClientSize.Height);
                base.OnClientSizeChanged(e);
                Refresh();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;

            float xmin = _xMin;
            float xmax = _xMax;
            float xstep = _xStep;

            float ymin = _yMin;
            float ymax = _yMax;
            float ystep = _yStep;


            // Auto step example: a range of 0 to 200 on a control 400 wide gives (200 + 0) / 400 *
            // 50 = 25, about one grid line per 50 pixels. The step uses the sum of absolute
            // values, not the span, so 10 to 30 gives a step from 40.
            if (_xAuto && Series.Count > 0)
            {
                PointF range = AutoMinMax("X");
                xmin = range.X;
                xmax = range.Y;
                xstep = ((Math.Abs(xmax) + Math.Abs(xmin)) / Size.Width)*50;
            }
            if (_yAuto && Series.Count > 0)
            {
                PointF range = AutoMinMax("Y");
                ymin = range.X;
                ymax = range.Y;
                ystep = ((Math.Abs(ymax) + Math.Abs(ymin)) / Size.Height) * 50;
            }

            // The first paint has no measured layout yet, so padding is estimated from the current
            // title, labels and maximum values.
            if (!_initPadSet)
            {
                _initPadSet = true;
                Padding = EstimateInitialPadding(g, xmax, ymax);
            }

            Padding pad = Padding;
            // Plot area in pixels: the control bounds minus the Padding stored by the previous
            // paint, or by the estimate on the first paint.
            Rectangle rect = new Rectangle(pad.Left, pad.Top,
                    Width - pad.Left - pad.Right, Height - pad.Top - pad.Bottom);

            // Data-space rectangle; its Top is ymin, and Convert and the pixel formulas below
            // treat it as the bottom of the plot.
            RectangleF rectG = RectangleF.FromLTRB(xmin, ymin, xmax, ymax);

            int ticklen = 3;
            DrawGrid(g, xmin, xmax, xstep, ymin, ymax, ystep, rect, rectG, ticklen);
            // The zero line is drawn only when zero lies strictly inside the Y range. Example:
            // ymin -50, ymax 50 and a plot from 20 to 220 give by = 220 - 50 / 100 * 200 = 120,
            // the middle.
            if(ymin < 0 && ymax > 0)
            {
                int by = (int)Math.Round(rect.Bottom - (0 - rectG.Top) / rectG.Height * rect.Height);
                g.DrawLine(new Pen(Color.FromArgb(80, Color.Black), 1),
                        rect.Left, by, rect.Right, by);
                g.DrawLine(Pens.Black, rect.Left - ticklen, by, rect.Left + ticklen, by);
                string sy = String.Format("{0:0.0}", 0);
                // The text is measured with an 8 pt bold font but drawn with the control Font, so
                // the measured size only sets the offset.
                SizeF szy = g.MeasureString(sy, new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold));
                g.DrawString(sy, Font, Brushes.Black,
                                rect.Left - szy.Width - 2, by - szy.Height / 2);
            }


            Font fon = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
            SizeF sz = g.MeasureString(_title, fon);
            // pad is a copy of the Padding struct, so these edits change the control only when
            // CreateSeriesLabels assigns it back.
            pad.Top = (int)sz.Height;
            // pad.Left and pad.Right still hold the old values here, so rect.Left - pad.Left is 0
            // and rect.Right + pad.Right is the control width, and the title is centred across the
            // whole control.
            g.DrawString(_title, fon, Brushes.Black,
                new PointF((rect.Left - pad.Left + rect.Right + pad.Right) / 2 - sz.Width / 2,
                            rect.Top - pad.Top));

            sz = g.MeasureString(_xLabel, Font);
            fon = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
            // Twice the label height plus 5 leaves room for the tick values under the axis and for
            // the label below them.
            pad.Bottom = (int)(sz.Height) * 2 + 5;
            g.DrawString(_xLabel, fon, Brushes.Black,
                new PointF((rect.Left - pad.Left + rect.Right + pad.Right) / 2 - sz.Width / 2,
                            rect.Bottom + pad.Bottom - sz.Height));

            sz = g.MeasureString(_yLabel, fon);
            // The left margin becomes the Y label width plus the width of ymax as text plus 5,
            // leaving room for the widest expected tick value.
            pad.Left = (int)(sz.Width);
            sz = g.MeasureString(ymax.ToString(), fon);
            pad.Left += (int)sz.Width + 5;
            // pad.Left was just recomputed, so the Y label starts at rect.Left minus the new
            // margin; it is placed vertically between the title area and the bottom band.
            g.DrawString(_yLabel, fon, Brushes.Black,
                new PointF(rect.Left - pad.Left,
                            (rect.Bottom + pad.Bottom + rect.Top - pad.Top) / 2));

            sz = g.MeasureString(xmax.ToString(), fon);
            pad.Right = (int)(sz.Width) + 5;

            // Draws the legend and stores the finished padding, so this must run after every pad
            // field above is set.
            CreateSeriesLabels(g, rect, pad);

            foreach (SeriesXYBase series in _series)
            {
                // A failure in one series shows a message box, and the remaining series are still
                // drawn.
                try
                {
                   series.Draw(g, rect, rectG);
                }
                catch
                {
                    MessageBox.Show("Error drawing the curve.");
                }
            }
        }


        #region New Drawing Process

        /// <summary>
        /// Draws vertical and horizontal grid lines with ticks and one-decimal values, then the
        /// left and bottom axis lines. Each axis is skipped when its span is under 0.001. Because x
        /// and y grow by repeated float addition, the maximum gets a tick only if the running sum
        /// lands at or below it.
        /// </summary>
        private void DrawGrid(Graphics g, float xmin, float xmax, float xstep, float ymin, float ymax, float ystep, Rectangle rect, RectangleF rectG, int ticklen)
        {
            if (Math.Abs(xmax - xmin) >= 0.001)
                for (float x = xmin; x <= xmax; x += xstep)
                {
                    // Linear data-to-pixel mapping: x at rectG.Left falls on rect.Left and x at
                    // rectG.Right on rect.Right.
                    int px = (int)Math.Round(rect.Left + (x - rectG.Left) / rectG.Width * rect.Width);
                    g.DrawLine(Pens.LightGray, px, rect.Top, px, rect.Bottom);
                    g.DrawLine(Pens.Black, px, rect.Bottom - ticklen, px, rect.Bottom + ticklen);
                    string s = String.Format("{0:0.0}", x);
                    SizeF sz = g.MeasureString(s, Font);
                    g.DrawString(s, Font, Brushes.Black, px - sz.Width / 2, rect.Bottom + ticklen + 2);
                }


            if (Math.Abs(ymax - ymin) >= 0.001)
                for (float y = ymin; y <= ymax; y += ystep)
                {
                    // The Y mapping is inverted: ymin lands on rect.Bottom and ymax on rect.Top.
                    int py = (int)Math.Round(rect.Bottom - (y - rectG.Top) / rectG.Height * rect.Height);
                    g.DrawLine(Pens.LightGray, rect.Left, py, rect.Right, py);
                    g.DrawLine(Pens.Black, rect.Left - ticklen, py, rect.Left + ticklen, py);
                    string s = String.Format("{0:0.0}", y);
                    SizeF sz = g.MeasureString(s, Font);
                    g.DrawString(s, Font, Brushes.Black,
                                    rect.Left - sz.Width - 2, py - sz.Height / 2);
                }


            g.DrawLine(Pens.Black, rect.Left, rect.Top, rect.Left, rect.Bottom);
            g.DrawLine(Pens.Black, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Draws the same grid, ticks and axes as DrawGrid without the span check, adds the zero
        /// line whenever ymin is below zero, and returns the data rectangle it built from the
        /// ranges.
        /// </summary>
        private RectangleF CreateGraphLines(Graphics g, Rectangle rect, float xstep, float xmin, float xmax, float ystep, float ymin, float ymax)
        {
            RectangleF rectG = RectangleF.FromLTRB(xmin, ymin, xmax, ymax);

            int ticklen = 3;
            for (float x = xmin; x <= xmax; x += xstep)
            {
                int px = (int)Math.Round(rect.Left + (x - rectG.Left) / rectG.Width * rect.Width);
                g.DrawLine(Pens.LightGray, px, rect.Top, px, rect.Bottom);
                g.DrawLine(Pens.Black, px, rect.Bottom - ticklen, px, rect.Bottom + ticklen);
                string s = String.Format("{0:0.0}", x);
                SizeF sz = g.MeasureString(s, Font);
                g.DrawString(s, Font, Brushes.Black, px - sz.Width / 2, rect.Bottom + ticklen + 2);
            }
            for (float y = ymin; y <= ymax; y += ystep)
            {
                int py = (int)Math.Round(rect.Bottom - (y - rectG.Top) / rectG.Height * rect.Height);
                g.DrawLine(Pens.LightGray, rect.Left, py, rect.Right, py);
                g.DrawLine(Pens.Black, rect.Left - ticklen, py, rect.Left + ticklen, py);
                string s = String.Format("{0:0.0}", y);
                SizeF sz = g.MeasureString(s, Font);
                g.DrawString(s, Font, Brushes.Black,
                                rect.Left - sz.Width - 2, py - sz.Height / 2);
            }
            g.DrawLine(Pens.Black, rect.Left, rect.Top, rect.Left, rect.Bottom);
            g.DrawLine(Pens.Black, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
            if (ymin < 0)
            {
                int by = (int)Math.Round(rect.Bottom - (0 - rectG.Top) / rectG.Height * rect.Height);
                g.DrawLine(new Pen(Color.FromArgb(80, Color.Black), 1),
                        rect.Left, by, rect.Right, by);
                g.DrawLine(Pens.Black, rect.Left - ticklen, by, rect.Left + ticklen, by);
                string sy = String.Format("{0:0.0}", 0);
                SizeF szy = g.MeasureString(sy, new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold));
                g.DrawString(sy, Font, Brushes.Black,
                                rect.Left - szy.Width - 2, by - szy.Height / 2);
            }
            return rectG;

        }

        /// <summary>
        /// Draws the title (at 20 pt), the X label and the Y label using the same placement rules
        /// as OnPaint. pad is received by value, so its new margins stay local to this method.
        /// </summary>
        private void CreateGraphLabels(Graphics g, Rectangle rect, Padding pad, float xmax, float ymax)
        {
            Font fon = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            SizeF sz = g.MeasureString(_title, fon);
            pad.Top = (int)sz.Height;
            g.DrawString(_title, fon, Brushes.Black,
                new PointF((rect.Left - pad.Left + rect.Right + pad.Right) / 2 - sz.Width / 2,
                            rect.Top - pad.Top));

            sz = g.MeasureString(_xLabel, Font);
            fon = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
            pad.Bottom = (int)(sz.Height) * 2 + 5;
            g.DrawString(_xLabel, fon, Brushes.Black,
                new PointF((rect.Left - pad.Left + rect.Right + pad.Right) / 2 - sz.Width / 2,
                            rect.Bottom + pad.Bottom - sz.Height));

            sz = g.MeasureString(_yLabel, fon);
            pad.Left = (int)(sz.Width);
            sz = g.MeasureString(ymax.ToString(), fon);
            pad.Left += (int)sz.Width + 5;
            g.DrawString(_yLabel, fon, Brushes.Black,
                new PointF(rect.Left - pad.Left,
                            (rect.Bottom + pad.Bottom + rect.Top - pad.Top) / 2));

            sz = g.MeasureString(xmax.ToString(), fon);
            pad.Right = (int)(sz.Width) + 5;
        }

        /// <summary>
        /// Lays out the legend below the plot: one symbol and label per series, in equal cells
        /// filling each line left to right before starting the next. Afterwards it grows the bottom
        /// padding by the lines used and assigns Padding. The loops cast every entry of Series to
        /// SeriesXYLines.
        /// </summary>
        private void CreateSeriesLabels(Graphics g, Rectangle rect, Padding pad)
        {
            float maxw = 0;
            float maxh = 0;
            foreach (SeriesXYLines ss in Series)
            {
                SizeF sz = g.MeasureString(ss.Label, Font);
                maxw = sz.Width > maxw ? sz.Width : maxw;
                maxh = sz.Height > maxh ? sz.Height : maxh;
            }
            float space = 6;        // Pixels extra either side for the label and width
            // Cell size example: a label 40 by 12 gives a cell 58 wide and 18 high.
            maxw += space * 3;
            maxh += space ;
            Symbols lastsymbol = Symbols.Random;

            float ytop = rect.Bottom + pad.Bottom + 5;
            float xleft = rect.Left - space;
            // rows counts cells that fit across the client width and cols counts lines that fit
            // down its height. With 58 by 18 cells in a 400 by 300 client, that is 6 and 16.
            int rows = (int)(ClientSize.Width / maxw);
            int cols = (int)(ClientSize.Height / maxh);
            // When not even one cell fits across, the method returns before assigning Padding, so
            // this paint's margin changes are dropped.
            if (rows == 0) return;

            int currentrow = 0;
            int currentcol = 0;

            foreach (SeriesXYLines ss in Series)
            {
                // A Random symbol is replaced, and stored on the series, by a concrete shape
                // different from the previous entry's, so neighbours in the legend differ.
                if (ss.Symbol == Symbols.Random)
                    ss.Symbol = RandSymbol(lastsymbol);
                lastsymbol = ss.Symbol;
                // When the current line is full and more lines remain, move down one line and
                // restart at the first cell. If that was the last line, currentrow stays full so
                // nothing more is drawn.
                if (currentcol < cols && currentrow == rows)
                {
                    currentcol++;
                    currentrow = currentcol == cols ? currentrow : 0;
                }
                if (currentrow < rows)
                {
                    float x = xleft + maxw * currentrow;
                    float y = ytop + maxh * currentcol;
                    ss.DrawSymbol(g, new PointF(x, y + maxh / 2), ss.Symbol, 10);
                    x += space;
                    g.DrawString(ss.Label, Font, Brushes.Black, new PointF(x + space, y));

                    currentrow++;
                }

                // Stops once every cell of every line has been used; any further series get no
                // legend entry.
                if (currentcol == cols && currentrow == rows) break;
            }
            // Adds one cell height per legend line used. The cap then keeps at least 200 pixels of
            // client height, or zero padding on smaller controls; for example, height 300 and a
            // computed 130 give 100.
            pad.Bottom += (int)(maxh * (currentcol + 1));
            if (pad.Bottom > ClientSize.Height - 200)
                pad.Bottom = ClientSize.Height - 200 > 0 ? ClientSize.Height - 200 : 0;
            Padding = pad;
        }

        /// <summary>
        /// Returns the combined range over all series, packed with min in X and max in Y. "Y"
        /// selects the series Y bounds and any other string the X bounds. With no series the result
        /// is MaxValue and MinValue, so OnPaint calls it only when Series is not empty.
        /// </summary>
        private PointF AutoMinMax(string orientation)
        {
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (SeriesXYBase series in Series)
            {
                float a = 0;
                float b = 0;
                if (orientation == "Y")
                {
                    a = series.YMin;
                    b = series.YMax;
                }
                else
                {
                    a = series.XMin;
                    b = series.XMax;
                }
                min = Math.Min(a, min);
                max = Math.Max(b, max);
            }
            return new PointF(min, max);
        }

        #endregion //end of new drawing

        private void GraphXY_Load(object sender, EventArgs e)
        {

        }

        private Symbols RandSymbol()
        {
            return RandSymbol(Symbols.Random);
        }

        /// <summary>
        /// Picks one of the four drawable shapes at random, repeating until it differs from s.
        /// Passing Random always succeeds on the first pick, since Random is not among the choices.
        /// </summary>
        private Symbols RandSymbol(Symbols s)
        {
            Symbols r = s;
            while( r == s )
            {
                Symbols[] syms = {Symbols.Circle, Symbols.Square, Symbols.TriangleDown, Symbols.TriangleUp};
                Random random = new Random();
                r = syms[random.Next(syms.Length)];
            }
            return r;
        }

        /// <summary>
        /// First-paint padding guess using the same measurements as OnPaint: title height at 20 pt
        /// on top, two X label heights plus 5 at the bottom, Y label plus ymax text plus 5 on the
        /// left, and xmax text plus 5 on the right.
        /// </summary>
        private Padding EstimateInitialPadding(Graphics g, float xmax, float ymax)
        {
            Padding pad = default(Padding);

            var fon = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            pad.Top = (int)g.MeasureString(_title, fon).Height;
            fon = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
            pad.Bottom = 2*(int)g.MeasureString(_xLabel, Font).Height + 5;
            pad.Left = (int)g.MeasureString(_yLabel, fon).Width
                     + (int)g.MeasureString(ymax.ToString(), fon).Width + 5;
            pad.Right = (int)g.MeasureString(xmax.ToString(), fon).Width + 5;

            float space = 10;        // Pixels extra either side for the label and width
            float ncols = 1;
            // Reserves space * (ncols + 1) = 20 pixels for one legend line, then applies the same
            // 200-pixel cap as CreateSeriesLabels.
            pad.Bottom += (int)(space * (ncols + 1));
            if (pad.Bottom > ClientSize.Height - 200)
                pad.Bottom = ClientSize.Height - 200 > 0 ? ClientSize.Height - 200 : 0;

            return pad;
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing is true; base disposal always runs.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets scaling, name and starting size, and attaches the Load handler, with layout
        /// suspended while these are applied.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "GraphXY";
            Size = new Size(208, 150);
            Load += new EventHandler(GraphXY_Load);
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// Base for anything the graph can plot. A subclass supplies its data bounds, used for auto
    /// ranging, and a Draw that maps data to pixels with Convert. The base holds the display
    /// settings shared by all series: colour, label, label font, legend symbol and the point
    /// cutoffs.
    /// </summary>
    public abstract class SeriesXYBase
    {

        protected SeriesXYBase() {}

        private bool _doDrawLabel;
        private bool _doDrawSymbols;

        /// <summary>
        /// Index range of points drawn when UseCutoffs is true; SetCutoffs sets both together.
        /// </summary>
        protected int LowerCutoff;
        protected int UpperCutoff;

        private string _label = "Default";
        private Font _labelFont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        private Color _color = Color.Blue;
        private Symbols _symbol = Symbols.Random;

        public bool UseCutoffs = true;
        /// <summary>
        /// Called by the graph with the plot area in pixels and the data range it represents.
        /// </summary>
        public abstract void Draw(Graphics g, Rectangle rect, RectangleF rectG);

        public virtual void SetCutoffs(int lower, int upper)
        {
            LowerCutoff = lower;
            UpperCutoff = upper;
        }

        public Font LabelFont
        {
            get { return _labelFont; }
            set { _labelFont = value; }
        }

        public bool DoDrawSymbols
        {
            get { return _doDrawSymbols; }
            set { _doDrawSymbols = value; }
        }

        public bool DoDrawLabel
        {
            get { return _doDrawLabel; }
            set { _doDrawLabel = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public Symbols Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }

        public abstract float XMin { get; }
        public abstract float XMax { get; }
        public abstract float YMin { get; }
        public abstract float YMax { get; }

        /// <summary>
        /// Maps a data point to pixels, inverting Y. Example: rect left 50, bottom 220, size 300 by
        /// 200, with data 0 to 100 on both axes, turns (25, 75) into (125, 70).
        /// </summary>
        protected PointF Convert(float x, float y, Rectangle rect, RectangleF rectG)
        {
            return Convert(new PointF(x, y), rect, rectG);
        }

        protected PointF Convert(PointF point, Rectangle rect, RectangleF rectG)
        {
            float x = rect.Left + (point.X - rectG.Left) / rectG.Width * rect.Width;
            float y = rect.Bottom - (point.Y - rectG.Top) / rectG.Height * rect.Height;
            return new PointF(x, y);
        }

        /// <summary>
        /// Draws the label text in the series colour over a translucent red box with a darker
        /// outline. b / 2 is integer division and evaluates to 0, so the box is the text size plus
        /// a one-pixel margin with some corners on the text bounds.
        /// </summary>
        public void DrawLabel(Graphics g, PointF p)
        {
            int b = 1;
            SizeF sz = g.MeasureString(Label, LabelFont);
            var sb = new SolidBrush(Color.FromArgb(30, 255, 0, 0));
            var pfs = new[]{new PointF(p.X - b / 2,             p.Y - b)             ,
                            new PointF(p.X + b / 2 + sz.Width,  p.Y - b)             ,
                            new PointF(p.X + b     + sz.Width,  p.Y - b / 2)         ,
                            new PointF(p.X + b     + sz.Width,  p.Y + b / 2 + sz.Height),
                            new PointF(p.X + b / 2 + sz.Width,  p.Y + b     + sz.Height),
                            new PointF(p.X - b / 2,             p.Y + b     + sz.Height),
                            new PointF(p.X - b,                 p.Y + b / 2 + sz.Height),
                            new PointF(p.X - b,                 p.Y - b / 2)             };
            g.FillPolygon(sb, pfs);
            g.DrawPolygon(new Pen(Color.FromArgb(100, 255, 0, 0)), pfs);
            g.DrawString(Label, LabelFont, new SolidBrush(Color), p);
        }
    }

    /// <summary>
    /// Plots a fixed diagonal from (0, 0) to (100, 100) and reports matching fixed bounds, whatever
    /// the settings.
    /// </summary>
    public class SeriesXYSimple : SeriesXYBase
    {
        public override void Draw(Graphics g, Rectangle rect, RectangleF rectG)
        {
            g.DrawLine(new Pen(Color),
                        Convert(new PointF(0.0f, 0.0f), rect, rectG),
                        Convert(new PointF(100, 100), rect, rectG));
        }

        public override float XMin { get { return 0; } }
        public override float XMax { get { return 100; } }
        public override float YMin { get { return 0; } }
        public override float YMax { get { return 100; } }
    }

    /// <summary>
    /// Series drawn as a polyline through Points in list order. The bounds scan the whole list even
    /// when cutoffs limit what is drawn.
    /// </summary>
    public class SeriesXYLines : SeriesXYBase
    {
        protected List<PointF> _points = new List<PointF>();

        public List<PointF> Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public override void Draw(Graphics g, Rectangle rect, RectangleF rectG)
        {
            if(UseCutoffs)
            {
                // Skips LowerCutoff points and takes UpperCutoff - LowerCutoff of them, so lower
                // 10 and upper 50 draw the points at indexes 10 to 49.
                var subset = Points.Skip(LowerCutoff).Take(UpperCutoff - LowerCutoff);
                g.DrawLines(new Pen(Color), subset.Select(p => Convert(p, rect, rectG)).ToArray());
            }else
            {
                // Draw the curve
                g.DrawLines(new Pen(Color), Points.Select(p => Convert(p, rect, rectG)).ToArray());
            }

            // Draw the box indicator
            if (DoDrawLabel)
                DrawLabel(g, Convert(new PointF(5, rect.Height / 5), rect, rectG));
        }
        /// <summary>
        /// Draws a 6-pixel marker at each point; the points must already be in pixel coordinates.
        /// </summary>
        protected void DrawSymbols(Graphics g, PointF[] pts, Symbols symbol)
        {
            foreach (var p in pts)
                DrawSymbol(g, p, symbol, 6);
        }

        /// <summary>
        /// Draws a marker centred on p, filled with the series colour at alpha 50 and outlined in
        /// full colour. Values other than the four shapes, such as Random, draw nothing.
        /// </summary>
        public void DrawSymbol(Graphics g, PointF p, Symbols symbol, int size)
        {
            // Integer halving: a size of 10 gives b = 5 and b / 2 = 2, so the circle is an octagon
            // reaching 5 pixels from the centre with flat edges 4 pixels long.
            int b = size / 2;
            var sb = new SolidBrush(Color.FromArgb(50, Color));
            if (symbol == Symbols.Circle)
            {
                var pfs = new[]{new PointF(p.X - b / 2, p.Y - b),
                                new PointF(p.X + b / 2, p.Y - b),
                                new PointF(p.X + b    , p.Y - b / 2),
                                new PointF(p.X + b    , p.Y + b / 2),
                                new PointF(p.X + b / 2, p.Y + b),
                                new PointF(p.X - b / 2, p.Y + b),
                                new PointF(p.X - b    , p.Y + b / 2),
                                new PointF(p.X - b    , p.Y - b / 2)};
                g.FillPolygon(sb, pfs);
                g.DrawPolygon(new Pen(Color), pfs);
            }
            else if (symbol == Symbols.Square)
            {
                g.FillRectangle(sb, p.X - b, p.Y - b, size, size);
                g.DrawRectangle(new Pen(Color), p.X - b, p.Y - b, size, size);
            }
            else if (symbol == Symbols.TriangleUp)
            {
                var pfs = new[]{new PointF(p.X    , p.Y - b),
                                new PointF(p.X - b, p.Y + b),
                                new PointF(p.X + b, p.Y + b)};
                g.FillPolygon(sb, pfs);
                g.DrawPolygon(new Pen(Color), pfs);
            }
            else if (symbol == Symbols.TriangleDown)
            {
                var pfs = new[]{new PointF(p.X    , p.Y + b),
                                new PointF(p.X - b, p.Y - b),
                                new PointF(p.X + b, p.Y - b)};
                g.FillPolygon(sb, pfs);
                g.DrawPolygon(new Pen(Color), pfs);
            }
        }

        /// <summary>
        /// Reads the first point, so an empty list throws; LastX likewise reads the last point.
        /// </summary>
        public float FirstX
        {
            get { return Points[0].X; }
        }

        public float LastX
        {
            get { return Points[Points.Count - 1].X; }
        }

        /// <summary>
        /// Scans every point; an empty list returns float.MaxValue here, and XMax returns
        /// float.MinValue, which then dominates AutoMinMax.
        /// </summary>
        public override float XMin
        {
            get
            {
                float min = float.MaxValue;
                foreach (var p in Points)
                    min = Math.Min(p.X, min);
                return min;
            }
        }

        public override float XMax
        {
            get
            {
                float max = float.MinValue;
                foreach (var p in Points)
                    max = Math.Max(p.X, max);
                return max;
            }
        }

        public override float YMin
        {
            get
            {
                float min = float.MaxValue;
                foreach (var p in Points)
                    min = Math.Min(p.Y, min);
                return min;
            }
        }

        public override float YMax
        {
            get
            {
                float max = float.MinValue;
                foreach (var p in Points)
                    max = Math.Max(p.Y, max);
                return max;
            }
        }
    }
}
