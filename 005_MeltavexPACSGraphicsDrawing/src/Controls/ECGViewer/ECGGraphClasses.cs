using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    /// <summary>
    /// Derived viewer type where the possible layouts of the ecg is a grid. Represents all leads on screen
    /// </summary>
    public class ECGGraphTiledView : ECGGraphBase
    {
        #region controlDesignerNonsense
        private System.ComponentModel.IContainer components;

        #endregion

        #region constructorsandoverriddenproperties
        /// <summary>
        /// Tiled layouts never overlay leads, so this always reports false and assignments are
        /// ignored.
        /// </summary>
        public override bool Superimposed
        {
            get
            {
                return false;
            }
            set
            {
                return;
            }
        }

        public ECGGraphTiledView()
            : base()
        {
            InitializeComponent();

            _superimposed = false;
            _displayRhythm = false;
        }

        #endregion

        #region onpaint

        /// <summary>
        /// No base.OnPaint call here; the grid is drawn from DrawComplexLayoutsStatic only when
        /// DisplayGrid is set, after the zoom for the layout has been applied.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            DrawLayout(e);

            FinishPaint(e);
        }
        /// <summary>
        /// Each layout passes columns (x), rows per column (y) and rhythm strip count (R). For
        /// example, threebyfour1r is 4 columns of 3 rows plus 1 strip. _leadsInView records the
        /// strip count, and unknown layouts draw nothing.
        /// </summary>
        protected void DrawLayout(System.Windows.Forms.PaintEventArgs e)
        {
            //if there isnothing in the series, don't do anything
            if (_series.Count == 0 && _derivedSeries.Count == 0)
            {
                return;
            }
            switch (_ECGlayout)
            {
                case layoutECG.threebyfour:
                    _leadsInView = 0;
                    DrawComplexLayouts(e, 4, 3, 0);
                    break;
                case layoutECG.threebyfour1r:
                    _leadsInView = 1;
                    DrawComplexLayouts(e, 4, 3, 1);
                    break;
                case layoutECG.threebyfour3r:
                    _leadsInView = 3;
                    DrawComplexLayouts(e, 4, 3, 3);
                    break;
                case layoutECG.threebyfive:
                    _leadsInView = 0;
                    DrawComplexLayouts(e, 5, 3, 0);
                    break;
                case layoutECG.threebyfive1r:
                    _leadsInView = 1;
                    DrawComplexLayouts(e, 5, 3, 1);
                    break;
                case layoutECG.threebyfive3r:
                    _leadsInView = 3;
                    DrawComplexLayouts(e, 5, 3, 3);
                    break;
                case layoutECG.fourbyfour:
                    _leadsInView = 0;
                    DrawComplexLayouts(e, 4, 4, 0);
                    break;
                case layoutECG.fourbyfour1r:
                    _leadsInView = 1;
                    DrawComplexLayouts(e, 4, 4, 1);
                    break;
                case layoutECG.sixbytwo:
                    _leadsInView = 0;
                    DrawComplexLayouts(e, 2, 6, 0);
                    break;
                case layoutECG.sixbytwo1r:
                    _leadsInView = 1;
                    DrawComplexLayouts(e, 2, 6, 1);
                    break;
                case layoutECG.onebytwelve3r:
                    _leadsInView = 3;
                    DrawComplexLayouts(e, 12, 1, 3);
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// draws the layout for when we all leads are show, in a grid that varies from 3x4 to 6,2 x+r
        /// </summary>
        /// <param name="e"></param>
        protected void DrawComplexLayouts(System.Windows.Forms.PaintEventArgs e, int x, int y, int R)
        {
            DrawComplexLayoutsStatic(e, x, y, R);
        }
        /// <summary>
        /// Leads fill the grid column by column, in FocusedSeries order. Once the leads run out,
        /// the remaining cells stay empty. With no focused series, nothing is drawn, not even the
        /// grid.
        /// </summary>
        protected void DrawComplexLayoutsStatic(System.Windows.Forms.PaintEventArgs e, int x, int y, int R)
        {
            //if there are no series to display right now
            if (FocusedSeries.Count == 0)
            {
                return;
            }
            //sets the width of the focused series appropriately for the amount of leads and the layout
            PointF timeRange = new PointF(FocusedSeries[0].FirstX, FocusedSeries[0].LastX);
            //Datas being drawn as an ecg according to the neccessary dimensions and as a width that agrees with the allocated area
            float goalWidth = (timeRange.Y - timeRange.X) / 1000 >= 10 ? 10 : (timeRange.Y - timeRange.X) / 1000;
            //the amount of time to display through cuttoffs per colum of data
            int shortenedmSeconds = (int)(goalWidth / x * 1000f);
            //indiscriminate rhythm based calculations:
            if (!_displayRhythm)
            {
                shortenedmSeconds = (int)(goalWidth * 1000f);
                goalWidth *= x + .1f;
                R = 1;
            }
            // The zoom must be set before the rectangles below are sized, because recWidth and
            // recLength divide by _zoom.
            UpdateLocalZoom(SecondsToZoom(goalWidth));

            //Draw the grid:
            if (DisplayGrid)
            {
                //draws the grid as usual:
                base.OnPaint(e);
            }

            int rowHeight, curY;
            int xpos = 0;
            int cutoff = 0,
                nextCut = shortenedmSeconds;
            //have to position and translate the points so that they appear in one quandrant at a time
            //miscalculations may cause major problems

            //recm is a rectangle of 8.5x11 in in uV and ms, respectively
            int recWidth = (int)(this.Height * uVBox / (_zoom * 100f));
            int recLength = (int)(this.Width * mSecBox / (_zoom * 100f));
            //Are measured in mS starting with the end of the rhythm cutoff, and in uV starting with the average baseline accordingly
            int spaceWidth = recLength / x;
            //the height of a row, sized so that the rows and the rhythm panels share the available height
            rowHeight = (int)((1.0f / (y + 1 + R)) * recWidth);
            //adjusted to fit on the screen starting at above the middle:
            curY = (-rowHeight) * (y + R);

            //stores the labels added on to the list so that they can be drawn on top of the series, or not at all
            List<ecgLabel> labelList = new List<ecgLabel>();
            ecgLabel tempLabel;
            tempLabel = default(ecgLabel);

            Rectangle bigRect = new Rectangle(Point.Empty, new Size(this.Width, this.Height));
            //Positive y is down on the screen, so moving up the screen involves a negative adjustment, and the curY is put in negative space
            Rectangle miniRect = new Rectangle(new Point(xpos, curY), new Size(recLength, recWidth));
            Font smallerfont = new Font(_labelFont.FontFamily, 6f, _labelFont.Style);
            //a way to keep track of the height of a panel for adjusting later
            int curYHalf = curY;
            //positions the panels correctly:
            int countSeries = 0;
            for (int i = 0; i < x; i++)
            {
                for (int j = 0; j < y; j++)
                {
                    //if there's nothing here, break out
                    if (countSeries >= FocusedSeries.Count)
                    {
                        break;
                    }

                    SeriesECG tempSeries = FocusedSeries[countSeries];
                    //set layout position
                    Point pos = new Point(xpos, curY);

                    miniRect.Location = pos;
                    // Each cell shows only its column's time slice. The first column covers 0 to
                    // shortenedmSeconds.
                    tempSeries.SetCutoffs(cutoff, nextCut);
                    tempSeries.Draw(e.Graphics, bigRect, miniRect);
                    //adjusting the size of the vertical line for the quadrants
                    Size tempSize = new Size(2, (int)Util.Limit(this.Height / y * .5, 10, 100));
                    DrawVertLine(e, bigRect, miniRect, pos, tempSize, this.SeparatorColor);
                    labelList.Add(tempLabel.set(ConvertWithZoom(_zoom, new Point(50, 100), bigRect, miniRect), tempSeries.Label, _labelFont, tempSeries.Color));
                    // The last row of each column gets a start-time label rounded to seconds. For
                    // example, cutoff 2500 gives "2.5s".
                    if (j + 1 == y && _displayRhythm)
                    {
                        double roundedTime = Math.Round((float)cutoff / 1000f, 2);
                        PointF labelPoint = Convert(PointF.Empty, bigRect, miniRect);
                        labelPoint.Y += tempSize.Height / 2;
                        labelList.Add(tempLabel.set(labelPoint, string.Format("{0:0.0}s", roundedTime), smallerfont, tempSeries.Color));
                    }
                    curY += rowHeight;
                    countSeries++;
                }
                // The time slice advances only when rhythm strips are shown. Otherwise every
                // column keeps the same full-span cutoffs.
                if (_displayRhythm)
                {
                    cutoff = nextCut;
                    nextCut += shortenedmSeconds;
                }
                curY = curYHalf;
                // Column origins step by a negative spaceWidth, in the same coordinate convention
                // that curY uses for rows.
                xpos -= spaceWidth;
            }
            //draws the rhythm panels:
            if (_displayRhythm)
            {
                // The rhythm strips take the last R rows, just below the grid cells.
                curY = -R * rowHeight;
                xpos = 0;
                // The strips start at BeginDrawIndex rather than 0. They span full width, covering
                // FrontCutoff to FrontCutoff + CurrentSeconds.
                countSeries = BeginDrawIndex;
                for (int j = 0; j < R; j++)
                {
                    SeriesECG tempSeries = FocusedSeries[countSeries];
                    //set layout position
                    Point pos = new Point(xpos, curY);
                    miniRect.Location = pos;
                    tempSeries.SetCutoffs(FrontCutoff, (int)(FrontCutoff + CurrentSeconds * 1000));
                    tempSeries.Draw(e.Graphics, bigRect, miniRect);
                    labelList.Add(tempLabel.set(ConvertWithZoom(_zoom, new Point(50, 100), bigRect, miniRect), tempSeries.Label, _labelFont, tempSeries.Color));
                    countSeries++;
                    curY += rowHeight;
                }
            }
            else
            {
                // Without rhythm, one full-width row overlays every focused lead, centred on the
                // first lead's XMax, under a single combined label.
                curY = -rowHeight;
                float xMaxValue = FocusedSeries[0].XMax;
                miniRect.Location = new Point((int)(-recLength * .5f + xMaxValue * .5f), curY);
                foreach (SeriesECG SE in FocusedSeries)
                {
                    SE.SetCutoffs(FrontCutoff, (int)(FrontCutoff + CurrentSeconds * 1000));
                    SE.Draw(e.Graphics, bigRect, miniRect);
                }
                labelList.Add(tempLabel.set(ConvertWithZoom(_zoom, new Point(50, 100), bigRect, miniRect), Strings.All, _labelFont, FocusedSeries[0].Color));
            }
            if (DisplayLabel)
            {
                foreach (ecgLabel tmp in labelList)
                {
                    DrawLabel(e, new PointF(tmp.location.X, tmp.location.Y), tmp.label, tmp.font);
                }
            }
        }

        /// <summary>
        /// This draws a vertical tick centred on the panel origin. Half of size.Height goes above
        /// and half below. Its width is size.Width.
        /// </summary>
        private void DrawVertLine(PaintEventArgs e, Rectangle rect, Rectangle rectG, Point pos, Size size, Color color)
        {
            Pen pen = new Pen(color, size.Width);
            PointF start = Convert(new PointF(0, 0), rect, rectG);
            start.Y -= size.Height / 2;
            PointF stop = Convert(new PointF(0, 0), rect, rectG);
            stop.Y += size.Height / 2;
            e.Graphics.DrawLine(pen, start, stop);
        }

        #endregion

        #region keyboardstuff
        /// <summary>
        /// Panning back (negative dist) is always accepted. Panning forward is accepted only while
        /// the front edge stays short of the duration minus the visible seconds. For example, with
        /// 30 s recorded and 10 s shown, the front edge is accepted only while it stays below 20000
        /// ms.
        /// </summary>
        protected override void UpdateFrontCutoff(double dist)
        {
            if (FocusedSeries.Count < 1)
            {
                return;
            }
            //at least for now, just do it only if the focused is good
            //presuming from a zero point at the end, a width of whatever they set can be displayed in any position up to the end total minus rhythm displayed
            if (FrontCutoff + dist < (FocusedSeries[0]._durationSeconds - CurrentSeconds) * 1000 || Math.Sign(dist) < 0)
            {
                FrontCutoff += (int)dist;
                this.Invalidate();
            }
        }
        #endregion

        #region mouse
        /// <summary>
        /// While dragging, only the first measure tool moves, by the offset since the last event.
        /// _dragPoint is then reset so the next move is relative.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_isMeasureDragging)
            {
                _measureTools[0].DoMove(new Point(e.Location.X - _dragPoint.X, e.Location.Y - _dragPoint.Y));
                _dragPoint = e.Location;
                this.Invalidate();
            }
            else
            {
                bool override_value = false;
                foreach (MeasureToolData mtd in _measureTools)
                {
                    // This is an assignment, not a comparison. The first tool under the cursor
                    // sets the cursor and stops the search. If none matches, the cursor reverts to
                    // the default.
                    if (override_value = mtd.DoesIntersect(e.Location))
                    {
                        this.Cursor = mtd.GetCursor();
                        break;
                    }

                }

                if (!override_value)
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        #endregion

        /// <summary>
        /// Replay is not supported in the tiled view, so these members do nothing.
        /// </summary>
        public override void ToggleReplay()
        {
        }
        public override void ToggleReplay(bool doReplay)
        { }
        protected override void RunReplay()
        { }
        public override float GetmVoltsForDisplay()
        {
            return CurrentmVolt;
        }
        public override float GetSecondsForDisplay()
        {
            return CurrentSeconds;
        }
        #region controlstubs
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "ECGGraphControl";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion

    }
    /// <summary>
    /// A class derived from ECGGraphBase that draws the datas as stripview. represents basic and standard leads
    /// </summary>
    public class ECGGraphStripView : ECGGraphBase
    {
        #region controldesignerfunctions
        private System.ComponentModel.IContainer components;
        #endregion

        #region onpaint

        public ECGGraphStripView()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The grid is painted here and again in DrawBasicLayouts when DisplayGrid is set.
            base.OnPaint(e);
            DrawLayout(e);
            FinishPaint(e);
        }
        /// <summary>
        /// Each layout fixes how many leads are stacked. allLeads uses every focused series.
        /// Unknown layouts draw nothing.
        /// </summary>
        protected void DrawLayout(System.Windows.Forms.PaintEventArgs e)
        {
            //if there is nothing in the series, don't do anything
            if (_series.Count == 0 && _derivedSeries.Count == 0)
            {
                return;
            }
            switch (_ECGlayout)
            {
                case layoutECG.onelead:
                    _leadsInView = 1;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.twoleads:
                    _leadsInView = 2;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.threeleads:
                    _leadsInView = 3;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.fourleads:
                    _leadsInView = 4;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.fiveleads:
                    _leadsInView = 5;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.sixleads:
                    _leadsInView = 6;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.twelveleads:
                    _leadsInView = 12;
                    DrawBasicLayouts(e);
                    break;
                case layoutECG.allLeads:
                    _leadsInView = FocusedSeries.Count();
                    DrawBasicLayouts(e);
                    break;
                default:
                    return;
            }
        }
        protected void DrawBasicLayouts(System.Windows.Forms.PaintEventArgs e)
        {

            if (DisplayGrid)
            {
                base.OnPaint(e);
            }

            float recWidth = (this.Height * uVBox) / (100f * _zoom);
            float recLength = (this.Width * mSecBox) / (100f * _zoom);
            //Are measured in mS starting with the end of the rhythm cutoff, and in uV starting with the average baseline accordingly 
            float spaceWidth = 0; // 1 vertical cm is (1000/25)uV=40uV
            // Superimposed traces share one row, centred half a panel above the origin, with
            // spacing 0.
            float y = -.5f * recWidth;
            if (!_superimposed)
            {
                // Stacked leads split the height into LeadsInView + 1 rows. For 3 leads, each row
                // is a quarter of recWidth, and the first starts at -3/4 of recWidth.
                spaceWidth = (1.0f / (LeadsInView + 1)) * recWidth;
                y = (-spaceWidth) * LeadsInView;
            }

            Rectangle bigRect = new Rectangle(Point.Empty, new Size(this.Width, this.Height));
            Rectangle miniRect = new Rectangle(new Point(0, (int)y), new Size((int)recLength, (int)recWidth));
            // This is the right edge of the visible window, in ms. For example, FrontCutoff 2000
            // with 5 s shown gives 7000.
            int maxCutoff = (int)(FrontCutoff + CurrentSeconds * 1000);

            List<ecgLabel> labelList;
            if (_runningReplay)
            {
                labelList = DrawBasiclayoutReplay(e, BeginDrawIndex, y, spaceWidth, maxCutoff, bigRect, miniRect);
            }
            else
            {
                labelList = DrawBasiclayoutStatic(e, BeginDrawIndex, y, spaceWidth, maxCutoff, bigRect, miniRect);
            }

            // Stacked leads each get a label at x = 50, level with their own row. Superimposed
            // leads share one stacked label list in the first lead's colour.
            if (DisplayLabel && !_superimposed)
            {
                foreach (ecgLabel label in labelList)
                {
                    DrawLabel(e, new PointF(50, label.location.Y), label.label, label.font);
                }
            }
            else if (_superimposed)
            {
                DrawLabelStack(e, ConvertWithZoom(_zoom, new PointF(50, 100), bigRect, miniRect), (from l in labelList
                                                                                                   select l.label).ToArray(), FocusedSeries[0].Color, _labelFont);
            }
        }
        /// <summary>
        /// Each lead is drawn twice: first faded (alpha 30) up to half the window past _backCutoff,
        /// then in full colour only up to _backCutoff. The replayed part stands out against the
        /// faded rest.
        /// </summary>
        private List<ecgLabel> DrawBasiclayoutReplay(PaintEventArgs e, int index, float ypos, float yinc, int maxCutoff, Rectangle rect, Rectangle rectG)
        {
            int xpos = 0;
            ecgLabel tempLabel;
            tempLabel = default(ecgLabel);
            //moved the user view 50 points from the left edge of the display
            Point llabPos = new Point(50, 100);

            PointF pos = new PointF(xpos, ypos);
            SeriesXYBase serties;
            List<ecgLabel> labelList = new List<ecgLabel>();
            for (int i = index; i < index + LeadsInView; i++)
            {
                //if there is nothing to display, break out
                if (i >= FocusedSeries.Count)
                {
                    break;
                }
                serties = FocusedSeries[i];
                Color tempColor = serties.Color;
                // This uses integer division. With maxCutoff 10000 and _backCutoff 3000, the panel
                // is shifted to x = -2000 and moves with the replay position.
                pos.X = -maxCutoff / 2 + _backCutoff;
                pos.Y = ypos;
                serties.SetCutoffs(FrontCutoff, _backCutoff + maxCutoff / 2);
                //hacky thing:set the location directly without converting
                rectG.Location = new Point((int)pos.X, (int)pos.Y);
                serties.Color = Color.FromArgb(30, tempColor);
                serties.Draw(e.Graphics, rect, rectG);
                // The series' own colour is restored after the faded pass, so later paints are not
                // left translucent.
                serties.SetCutoffs(FrontCutoff, _backCutoff);
                serties.Color = tempColor;
                serties.Draw(e.Graphics, rect, rectG);
                // The label follows the panel's horizontal shift, staying 50 units into it.
                llabPos.X = (int)(50 + pos.X);
                labelList.Add(tempLabel.set(ConvertWithZoom(_zoom, llabPos, rect, rectG), serties.Label, _labelFont, serties.Color));
                ypos += yinc;
            }
            return labelList;
        }
        #endregion

        #region keyboardstuff
        protected override void UpdateFrontCutoff(double dist)
        {
            if (FocusedSeries.Count < 1)
            {
                return;
            }
            //at least for now, just do it only if the focused is good
            //presuming from a zero point at the end, a width of whatever they set can be displayed in any position up to the end total minus rhythm displayed
            if (FrontCutoff + dist < (FocusedSeries[0]._durationSeconds - CurrentSeconds) * 1000 || Math.Sign(dist) < 0)
            {
                FrontCutoff += (int)dist;
                this.Invalidate();
            }
        }
        #endregion

        #region replay methods:
        /// <summary>
        /// Replay can only start when rhythm display is on. Otherwise this always stops it.
        /// </summary>
        public override void ToggleReplay()
        {
            if (!_displayRhythm)
            {
                ToggleReplay(false);
            }
            else
            {
                ToggleReplay(!_runningReplay);
            }

        }
        /// <summary>
        /// starts or stops the replay of the focused series
        /// </summary>
        /// <param name="doReplay"></param>
        public override void ToggleReplay(bool doReplay)
        {
            // The flag is stored before the empty check, so stopping still takes effect with no
            // focused series.
            _runningReplay = doReplay;
            if (FocusedSeries == null || FocusedSeries.Count < 1)
            {
                return;
            }
            if (_runningReplay && _displayRhythm)
            {
                SetThreadRunData(FocusedSeries[0]);
                // Panning is disabled during replay so that FrontCutoff stays at the start while
                // _backCutoff advances. The +2 keeps the replay edge just past the start.
                _panEnabled = false;
                _backCutoff = (int)_threadRunData.start + 2;
                FrontCutoff = (int)_threadRunData.start;
                SetThread();
            }
            else
            {
                // On stop, panning returns and the window is reset to the full start-to-end range
                // of the last replay data.
                _panEnabled = true;
                _backCutoff = (int)_threadRunData.end;
                FrontCutoff = (int)_threadRunData.start;
            }

        }

        /// <summary>
        /// This loop runs off the UI thread until _runningReplay is cleared. Each pass repaints
        /// synchronously through Invoke and then advances _backCutoff by the averaged pass time.
        /// Slower repaints therefore produce larger steps.
        /// </summary>
        protected override void RunReplay()
        {
            AveragingTimer at = new AveragingTimer(.15f * 6);
            DateTime now = DateTime.Now;
            while (_runningReplay)
            {
                at.Start();
                now = DateTime.Now;
                // When the edge leaves the data range, it wraps to just past the start, so the
                // replay loops.
                if (_backCutoff < _threadRunData.start || _backCutoff > _threadRunData.end)
                {
                    _backCutoff = (int)_threadRunData.start + 2;
                }
                if (this.InvokeRequired)
                {
                    this.Invoke(new System.Windows.Forms.MethodInvoker(() => this.Refresh()));
                }
                at.Stop();
                //rounding the time add by 2 around 0(ish) will increment and decrement it
                _backCutoff += (int)Math.Round(at.Average);
            }
        }
        public override float GetmVoltsForDisplay()
        {
            return CurrentmVolt;
        }
        public override float GetSecondsForDisplay()
        {
            return CurrentSeconds;
        }


        #endregion

        #region controldesignerstub
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "ECGGraphControl";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
