/*
 * Abstract Windows Forms base for ECG graph controls, built on GraphGrid. It keeps two lists of
 * lead series, rhythm and derived, and DisplayRhythm picks which one every paint, zoom, pan and
 * paging step works on. OnPaint draws the shared scale bar and the bottom-right info line.
 * FinishPaint adds calipers and banners, but OnPaint does not call it, so a derived paint path
 * must. Mouse input drags calipers, zooms with both buttons held, pans through FrontCutoff, and
 * pages leads with the wheel. Calipers sit in _measureTools, where OnMouseDown moves the tool
 * under the pointer to index 0 for OnMouseMove and OnMouseUp to act on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    /// <summary>
    /// Derived classes must supply the replay toggles, the replay loop run on the playback thread,
    /// and the display values for millivolts and seconds.
    /// </summary>
    public abstract class ECGGraphBase : GraphGrid, IECGraph
    {
        /// <summary>
        /// Leads for ECG
        /// </summary>
        protected List<SeriesECG> _series;
        /// <summary>
        /// Alternative lead list, used when _displayRhythm is false; HasBeatInfo reports whether it
        /// holds anything.
        /// </summary>
        protected List<SeriesECG> _derivedSeries;
        /// <summary>
        /// Caliper tools. Index 0 is the tool being dragged or last grabbed, and DrawMeasurers
        /// paints the list backwards so index 0 ends up on top.
        /// </summary>
        protected List<MeasureToolData> _measureTools;

        /// <summary>
        /// Cap on caliper count; both Add methods show a message box and add nothing once the list
        /// holds this many.
        /// </summary>
        private int _maxCalipers = 30;

        protected bool _displayRhythm = true;
        protected bool _superimposed;
        protected float _calibrationPulse = 1f;

        /// <summary>
        /// Set when a mouse press lands on a caliper and cleared on mouse up; while set, mouse
        /// moves drag _measureTools[0] instead of panning or zooming.
        /// </summary>
        protected bool _isMeasureDragging;

        /// <summary>
        /// Number of leads drawn per page, and also the step the mouse wheel pages by.
        /// </summary>
        protected int _leadsInView = 1;

        protected bool _runningReplay;
        protected Thread _thread;
        /// <summary>
        /// Sampling values copied from the first rhythm series by SetThreadRunData, for the replay
        /// code to read.
        /// </summary>
        protected ThreadRunData _threadRunData;

        protected Font _labelFont = new Font(FontFamily.GenericMonospace, 10, FontStyle.Bold);
        protected layoutECG _ECGlayout = layoutECG.onelead;

        /// <summary>
        /// Visible time span in seconds, refreshed by UpdateSecVolt whenever size or zoom changes.
        /// </summary>
        protected float _currentSeconds;
        protected float _currentmVolt;

        public bool DisplayGrid = true;
        public bool DisplayLabel = true;

        public Color SeparatorColor = Color.FromArgb(150, Color.Red);

        /// <summary>
        /// Raw index of the first lead to draw; read it through BeginDrawIndex, which adjusts it so
        /// a full page fits.
        /// </summary>
        protected int _beginDrawIndex;

        /// <summary>
        /// DisplayRhythm is set while Series is still empty, so its setter skips SetThreadRunData
        /// and only refreshes.
        /// </summary>
        public ECGGraphBase() 
            : base()
        {
            this._series = new List<SeriesECG>();
            this._derivedSeries = new List<SeriesECG>();
            this._measureTools = new List<MeasureToolData>();

            this.Dock = DockStyle.Fill;

            DisplayRhythm = true;
            Superimposed = false;
            PanEnabled = true;
            // ZoomEnabled must be set before Zoom, because the Zoom setter ignores any value while
            // zooming is disabled and would leave _zoom untouched.
            ZoomEnabled = true;
            this.AutoScroll = true;
            this.IsComparison = false;
            Zoom = 1f;
            _beginDrawIndex = 0;
            this.LeadsInView = 1;
            this.ECGlayout = layoutECG.onelead;
            this.Name = "ECGgraph";
            this.TabStop = false;
        }

        public abstract void ToggleReplay();
        
        public abstract void ToggleReplay(bool doReplay);
        protected abstract void RunReplay();

        #region Data Logic
        /// <summary>
        /// The getter pulls the start back so a whole page of leads fits. Example: 12 leads,
        /// LeadsInView 4 and a stored index of 10 give 10 + 4 &gt; 12, so it returns 8. With fewer
        /// leads than LeadsInView, the result is Count - LeadsInView, below zero.
        /// </summary>
        protected virtual int BeginDrawIndex
        {
            get
            {
                if (_beginDrawIndex + LeadsInView > FocusedSeries.Count)
                {
                    return FocusedSeries.Count - LeadsInView;

                }
                else
                    return _beginDrawIndex;
            }
            // Asking to move below 0 while already at 0, or past the end while at the last index,
            // returns at once with no refresh. Any other value is passed to Util.Limit with bounds
            // 0 and Count - 1 and then repainted.
            set
            {
                //If we already at edge, and value exists beyond edge, return
                if ((_beginDrawIndex == 0 && value < 0) || (_beginDrawIndex == FocusedSeries.Count - 1 && value >= FocusedSeries.Count))
                    return;

                _beginDrawIndex = Util.Limit(value, 0, (FocusedSeries.Count - 1));

                this.Refresh();
            }
        }

        public List<SeriesECG> Series { get { return this._series; } }
        public List<SeriesECG> DerivedSeries { get { return this._derivedSeries; } }
        /// <summary>
        /// Single switch between the rhythm and derived lists; painting, paging, full zoom and pan
        /// limits all read through here.
        /// </summary>
        protected List<SeriesECG> FocusedSeries
        {
            get
            {
                if (_displayRhythm)
                    return _series;
                else
                    return _derivedSeries;
            }
        }

        /// <summary>
        /// Unlike ECGlayout, changing this does not repaint.
        /// </summary>
        protected int LeadsInView { get { return _leadsInView; } set { _leadsInView = value; } }
        protected Font LabelFont { get { return _labelFont; } set { _labelFont = value; } }
        public layoutECG ECGlayout { get { return _ECGlayout; } set { _ECGlayout = value; this.Refresh(); } }
        
        
        #endregion

        #region Visual Properties
        public Color GraphBackgroundColor
        {
            get { return this.BackColor; }
            set { this.BackColor = value; this.Refresh(); }
        }

        /// <summary>
        /// Turning rhythm on copies the first series' sampling data into _threadRunData when one
        /// exists. Turning it off calls the parameterless ToggleReplay of the derived class. Either
        /// way the control repaints.
        /// </summary>
        public bool DisplayRhythm
        {
            get { return _displayRhythm; }
            set
            {
                _displayRhythm = value;
                if (value && Series.Count > 0)
                    SetThreadRunData(Series[0]);
                else if (!value)
                    ToggleReplay();

                this.Refresh();
            }
        }

        public virtual bool Superimposed
        {
            get { return _superimposed; }
            set { _superimposed = value; this.Refresh(); }
        }

        /// <summary>
        /// Zoom at which the first focused series' whole duration fills the control width, found by
        /// SecondsToZoom; 1 when no series is loaded.
        /// </summary>
        public float FullZoom
        {
            get
            {
                if (this.FocusedSeries.Count > 0)
                {
                    return SecondsToZoom(this.FocusedSeries[0].DurationSeconds);
                }
                else
                    return 1;
            }
        }

        /// <summary>
        /// Values outside 0.1 to 10 are silently ignored, so a both-button drag stops at the limits
        /// instead of clamping. Accepted values set _oldZoom and _zoom, recompute the spans and
        /// repaint.
        /// </summary>
        public override float Zoom
        {
            get { return _zoom; }
            set
            {
                //If new zoom is greater than one tick, if zooming is enabled
                if (value >= 0.1f && value <= 10f && this.ZoomEnabled)
                {
                    _oldZoom = value;
                    UpdateLocalZoom(value);
                    this.Refresh();
                }
                // While zooming is disabled, _oldZoom is kept equal to the current zoom.
                if (!this.ZoomEnabled) _oldZoom = this._zoom;
            }
        }

        /// <summary>
        /// Stored rounded to two decimals, so 1.23456 is kept as 1.23; the millivolt value below is
        /// rounded the same way.
        /// </summary>
        public float CurrentSeconds { get { return _currentSeconds; } set { this._currentSeconds = (float)Math.Round(value, 2); } }
        public float CurrentmVolt { get { return _currentmVolt; } set { this._currentmVolt = (float)Math.Round(value, 2); } }

        /// <summary>
        /// Any value other than 1 makes FinishPaint draw a calibration banner in the top-left
        /// corner.
        /// </summary>
        public float CalibrationPulse { get { return _calibrationPulse; } set { _calibrationPulse = value; this.Refresh(); } }
        #endregion

        public bool IsComparison { get; set; }

        #region Drawing
        /// <summary>
        /// The base grid paints first. Each focused series then gets the current calibration pulse
        /// before any derived drawing. The scale bar goes at the bottom left and the speed, gain
        /// and filter text at the bottom right.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            foreach (SeriesECG series in this.FocusedSeries)
            {
                series.CalibrationPulse = _calibrationPulse;
            }

            //Draw bottom left info
            DrawTimeMeasurementIndicator(e, new Point(0, this.Height - 10), (mSecBox + Strings.MilliSecondAbbrev), Color.Green, new Font(FontFamily.GenericMonospace, 6, FontStyle.Regular));
            if (this.FocusedSeries.Count != 0)
            {
                string bottomInfo = "";
                // Paper speed and gain are shown as 5 divided by the seconds-per-box and
                // millivolts-per-box values.
                bottomInfo += string.Format("{0}mm/s    ", (5/_secBox));
                bottomInfo += string.Format("{0}mm/mV    ", (5 / _miliVBox));
                // The filter pair is printed as a low - high range. Each notch entry is appended
                // only when it is non-empty, so zero, one or two notch frequencies can appear.
                if (this.FocusedSeries[0].Filter != null)
                {
                    bottomInfo += string.Format("{0}:{1} - {2}{3}", Strings.Filter, this.FocusedSeries[0].Filter[0], this.FocusedSeries[0].Filter[1], Strings.Hertz);
                }
                if (this.FocusedSeries[0].NotchFilter != null)
                {
                    if (!String.IsNullOrEmpty(this.FocusedSeries[0].NotchFilter[0]))
                        bottomInfo += string.Format("    {0} {1}:{2}{3}", Strings.Notch, Strings.Frequency, this.FocusedSeries[0].NotchFilter[0], Strings.Hertz);
                    if (!String.IsNullOrEmpty(this.FocusedSeries[0].NotchFilter[1]))
                        bottomInfo += string.Format("    {0} {1}:{2}{3}", Strings.Notch, Strings.Frequency, this.FocusedSeries[0].NotchFilter[1], Strings.Hertz);
                }
                




                // Passing the control's width and height as the anchor makes DrawBottomInfo
                // right-align the text in the bottom-right corner.
                DrawBottomInfo(e, new Point(this.Width, this.Height), bottomInfo, Color.Gray, this._labelFont);
            }
        }

        /// <summary>
        /// Overlay pass that draws the calipers, then the calibration banner when the pulse differs
        /// from 1, then a centred banner when IsComparison is set.
        /// </summary>
        protected void FinishPaint(PaintEventArgs e)
        {
            //Draw measurers
            DrawMeasurers(e);

            if (_calibrationPulse != 1)
            {
                e.Graphics.DrawString(string.Format("{0} {1}: {2}x {3}",Strings.Calibration,Strings.Pulse, _calibrationPulse, Strings.MicroVoltAbbrev), new Font(_labelFont.FontFamily, 14, FontStyle.Bold), Brushes.Black, 5, 5);
            }
            if (IsComparison)
            {
                string comp = Strings.Comparison;
                Font font = new Font(_labelFont.FontFamily, 10, FontStyle.Bold);
                SolidBrush brush = new SolidBrush(Color.FromArgb(200, 100, 100, 100));

                // Centres the text: with a width of 800 and text 120 pixels wide, x is 400 - 60 =
                // 340.
                int x = Width / 2 - TextRenderer.MeasureText(comp, font).Width / 2;

                DrawLabel(e, new Point(x, 5), comp, font, Color.Black, Color.FromArgb(235, 255, 255, 255));
            }
        }

        /// <summary>
        /// Because this is a struct, set returns a copy of the filled value, so one local can be
        /// reused for every lead and each list entry stays independent.
        /// </summary>
        protected struct ecgLabel
        {
            public PointF location;
            public string label;
            public Color color;
            public Font font;

            public ecgLabel set(PointF location, string label, Font font, Color color)
            {
                this.location = location;
                this.label = label;
                this.color = color;
                this.font = font;
                return this;
            }
            
        }

        /// <summary>
        /// Draws up to LeadsInView leads starting at index, stacking each one yinc below the
        /// previous one. It stops early at the end of the list: index 8 with LeadsInView 4 and 10
        /// leads draws leads 8 and 9. Every lead is clipped to FrontCutoff..maxCutoff, and the
        /// label positions are returned for the caller to draw.
        /// </summary>
        protected List<ecgLabel> DrawBasiclayoutStatic(PaintEventArgs e, int index, float ypos, float yinc, int maxCutoff, Rectangle rect, Rectangle rectG)
        {
            int xpos = 0;
            ecgLabel label; label = new ecgLabel();
            Point labelPos = new Point(50,100);

            Point drawRectLocation = new Point(xpos, (int)ypos);
            SeriesXYBase s;

            //DRAW
            List<ecgLabel> labelPosistions = new List<ecgLabel>();
            for (int i = index; i < index + LeadsInView; i++)
            {
                if (i < FocusedSeries.Count)
                {
                    s = FocusedSeries[i];
                    s.SetCutoffs(this.FrontCutoff, maxCutoff);
                    drawRectLocation.Y = (int)ypos;
                    // rectG is a copy of the caller's Rectangle, so moving it to the current row
                    // leaves the caller's value unchanged.
                    rectG.Location = drawRectLocation; 
                    s.Draw(e.Graphics, rect, rectG);
                    // The fixed point (50,100) is divided by the zoom and mapped through Convert
                    // with this row's rectG, so each label follows its own lead's vertical
                    // position.
                    labelPosistions.Add(label.set(ConvertWithZoom(_zoom, labelPos, rect, rectG), s.Label, _labelFont, s.Color));
                    ypos += yinc;

                }
                else
                    break;
            }

            return labelPosistions;
        }

        #region Drawing Utils
        /// <summary>
        /// Uses a translucent red border and translucent white fill, and black text through the
        /// fuller overload.
        /// </summary>
        protected void DrawLabel(PaintEventArgs e, PointF pos, string label, Font font)
        {
            DrawLabel(e, pos, label, font, Color.FromArgb(100, 255, 0, 0), Color.FromArgb(200, 255, 255, 255));
        }

        protected void DrawLabel(PaintEventArgs e, PointF pos, string label, Font font, Color borderColor, Color fillColor)
        {
            DrawLabel(e, pos, label, font, borderColor, fillColor, Color.Black);
        }

        protected void DrawLabel(PaintEventArgs e, PointF pos, string label, Font font, Color borderColor, Color fillColor, Color fontColor)
        {
            // With dist 1, the integer dist/2 is 0, so the polygon is a box one pixel wider than
            // the text on each side with its four corners cut off diagonally.
            int dist = 1;
            SizeF textSize = e.Graphics.MeasureString(label, font);

            SolidBrush sbFill = new SolidBrush(fillColor);
            PointF[] border = new PointF[]{
                                              new PointF(pos.X - dist/2, pos.Y - dist),
                                              new PointF(pos.X + dist/2 + textSize.Width, pos.Y - dist),
                                              new PointF(pos.X + dist + textSize.Width, pos.Y - dist/2),
                                              new PointF(pos.X + dist + textSize.Width, pos.Y + dist/2 + textSize.Height),
                                              new PointF(pos.X + dist/2 + textSize.Width, pos.Y + dist + textSize.Height),
                                              new PointF(pos.X - dist/2, pos.Y + dist + textSize.Height),
                                              new PointF(pos.X - dist, pos.Y + dist/2 + textSize.Height),
                                              new PointF(pos.X - dist, pos.Y - dist/2)
                                          };
            e.Graphics.FillPolygon(sbFill, border);
            e.Graphics.DrawPolygon(new Pen(borderColor), border);

            e.Graphics.DrawString(label, font, new SolidBrush(fontColor), pos);
        }

        /// <summary>
        /// Draws several lines of text in one shared box, as wide as the widest line. An empty
        /// array draws nothing.
        /// </summary>
        protected void DrawLabelStack(PaintEventArgs e, PointF pt, string[] labels, Color color, Font font)
        {
            if (labels.Length == 0)
                return;

            float textHeightSingle, textHeight, textWidth;
            int dist;
            SolidBrush sbFill;
            PointF[] border;

            textHeightSingle = (e.Graphics.MeasureString(labels[0], font)).Height;
            textWidth = 0;
            // Operator precedence subtracts one pixel rather than one line: three 15-pixel lines
            // give 44.
            textHeight = textHeightSingle*labels.Length-1;

            foreach (string l in labels)
            {
                SizeF ws = e.Graphics.MeasureString(l, font);
                textWidth = textWidth < ws.Width ? ws.Width : textWidth;
            }
            
            dist = 1;
            
            sbFill = new SolidBrush(Color.FromArgb(200, 255, 255, 255));
            border = new PointF[]{
                                              new PointF(pt.X - dist/2, pt.Y - dist),
                                              new PointF(pt.X + dist/2 + textWidth, pt.Y - dist),
                                              new PointF(pt.X + dist + textWidth, pt.Y - dist/2),
                                              new PointF(pt.X + dist + textWidth, pt.Y + dist/2 + textHeight),
                                              new PointF(pt.X + dist/2 + textWidth, pt.Y + dist + textHeight),
                                              new PointF(pt.X - dist/2, pt.Y + dist + textHeight),
                                              new PointF(pt.X - dist, pt.Y + dist/2 + textHeight),
                                              new PointF(pt.X - dist, pt.Y - dist/2)
                                          };
            e.Graphics.FillPolygon(sbFill, border);
            e.Graphics.DrawPolygon(new Pen(Color.FromArgb(100, 255, 0, 0)), border);

            foreach (string l in labels)
            {
                e.Graphics.DrawString(l, font, new SolidBrush(color), pt);
                // Each line advances by the single-line height truncated to an integer.
                pt.Y += (int)textHeightSingle;
            }
        }

        /// <summary>
        /// Draws a bar 100 * _zoom pixels long with end ticks as tall as the label, then the label
        /// to the right. At zoom 2 the bar is 200 pixels. It matches DrawMeasurers, where 100
        /// pixels at zoom 1 equal mSecBox milliseconds.
        /// </summary>
        protected void DrawTimeMeasurementIndicator(PaintEventArgs e, Point pos, string label, Color color, Font font)
        {
            Pen pen = new Pen(color, 2);

            float seconds_stepsWide = pos.X + (100 * _zoom);

            SizeF measure = e.Graphics.MeasureString(label, font);
            float ypos = pos.Y - measure.Height / 2;
            float ypos2 = pos.Y + measure.Height / 2;

            //vertical lines
            e.Graphics.DrawLine(pen, new Point(pos.X, (int)ypos), new Point(pos.X, (int)ypos2));
            e.Graphics.DrawLine(pen, new Point((int)seconds_stepsWide, (int)ypos), new Point((int)seconds_stepsWide, (int)ypos2));

            //connector
            e.Graphics.DrawLine(pen, pos, new Point((int)seconds_stepsWide, pos.Y));

            //text itself
            e.Graphics.DrawString(label, font, new SolidBrush(color), new Point((int)(seconds_stepsWide + 4), (int)(pos.Y - measure.Height/2)));
            // When the view has been panned by more than 4 ms, the current FrontCutoff is written
            // above the bar.
            if (FrontCutoff > 4)
                e.Graphics.DrawString(string.Format("{0} {1}", FrontCutoff, Strings.MilliSecondAbbrev), font, new SolidBrush(color), new Point(pos.X + 4, (int)(ypos - measure.Height)));
        }

        /// <summary>
        /// pos marks the bottom-right corner of the text: the measured size is subtracted from both
        /// coordinates.
        /// </summary>
        protected void DrawBottomInfo(PaintEventArgs e, Point pos, string label, Color color, Font font)
        {
            SizeF measure = e.Graphics.MeasureString(label, font);
            e.Graphics.DrawString(label, font, new SolidBrush(color), new Point((int)(pos.X - measure.Width), (int)(pos.Y - measure.Height)));
        }

        /// <summary>
        /// Converts each tool's pixel gap into units: pixels / 100 * value per box / zoom. Example:
        /// 150 pixels with mSecBox 200 at zoom 1 reads 300 ms, and at zoom 2 reads 150 ms. The
        /// value is shown with no decimals.
        /// </summary>
        protected void DrawMeasurers(PaintEventArgs e)
        {
            for (int i = _measureTools.Count - 1; i > -1; i--)
            {
                MeasureToolData tool = _measureTools[i];
                float measurement;
                if (tool.measureVertical)
                {
                    measurement = tool.GetDistance() / 100 * uVBox / _zoom;
                    tool.DrawTools(e, string.Format("{0:0}{1}", measurement, Strings.MicroVoltAbbrev));
                }
                else
                {
                    measurement = tool.GetDistance() / 100 * mSecBox / _zoom;
                    tool.DrawTools(e, string.Format("{0:0}{1}",measurement, Strings.MilliSecondAbbrev));
                }
            }
        }

        protected PointF ConvertWithZoom(float zoom, PointF point, Rectangle rect, RectangleF rectG)
        {
            point = new PointF(point.X / zoom, point.Y / zoom);
            return Convert(point, rect, rectG);
        }

        /// <summary>
        /// Maps a point from graph space rectG into screen rect, flipping Y so larger graph values
        /// appear higher. Example: rect 1000x500 at the origin and rectG 10x5 at the origin turn
        /// (2,1) into (200,400).
        /// </summary>
        protected PointF Convert(PointF point, Rectangle rect, RectangleF rectG)
        {
            float x = rect.Left + (point.X - rectG.Left) / rectG.Width * rect.Width;
            float y = rect.Bottom - (point.Y - rectG.Top) / rectG.Height * rect.Height;

            return new PointF(x, y);
        }

        /// <summary>
        /// Scales a millisecond value by its share of the visible span: with CurrentSeconds 10 and
        /// width 1000, 200 ms gives 20 pixels.
        /// </summary>
        protected float milisecondsToScreen(float ms)
        {
            return ((ms / 1000) / CurrentSeconds) * this.Width;
        }

        /// <summary>
        /// Same scaling for microvolts against CurrentmVolt, also multiplied by the control width.
        /// </summary>
        protected float mircroVToScreen(float uV)
        {
            return ((uV / 1000) / CurrentmVolt) * this.Width;
        }

        protected float zoomToSeconds()
        {
            return _secBox * stepsWide();
        }

        protected float zoomToMvolts()
        {
            return _miliVBox * stepsTall();
        }

        /// <summary>
        /// Zoom that makes sec seconds span the full width, computed as secBox * Width / (sec *
        /// Step); FullZoom relies on this.
        /// </summary>
        public float SecondsToZoom(float sec)
        {
           return (_secBox * this.Width) / (sec * Step);
        }

        public float MiliVoltsToZoom(float volt)
        {
            return (_miliVBox * this.Height) / (volt * Step);
        }
        #endregion
        #endregion

        #region Input Logic
        /// <summary>
        /// A resize repaints, recomputes the visible seconds and millivolts, and notifies listeners
        /// through DoUpdate.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.Invalidate();
            this.UpdateSecVolt();
            this.DoUpdate(this, e);
        }

        protected void UpdateSecVolt()
        {
            this.CurrentmVolt = this.zoomToMvolts();
            this.CurrentSeconds = this.zoomToSeconds();
        }

        /// <summary>
        /// A forward pan is applied only while the new cutoff stays below (duration - visible
        /// seconds) * 1000. Example: a 10 s lead with 4 s visible allows up to 6000 ms, so 5900 +
        /// 200 is rejected. A negative dist is always applied here. The cast truncates, so moves
        /// under 1 ms change nothing. FocusedSeries must hold at least one series.
        /// </summary>
        protected virtual void UpdateFrontCutoff(double dist)
        {
            //if front < (board time)
            if ((FrontCutoff + dist < (FocusedSeries[0]._durationSeconds - CurrentSeconds) * 1000) ||
                Math.Sign(dist) < 0)
            {
                FrontCutoff += (int)dist;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Stores the zoom, recomputes the visible spans and raises DoUpdate, without repainting;
        /// the Zoom setter repaints afterwards.
        /// </summary>
        protected void UpdateLocalZoom(float zoom)
        {
            _zoom = zoom;
            this.UpdateSecVolt();
            this.DoUpdate(this, new EventArgs());
        }

        /// <summary>
        /// Adds a 100-pixel time caliper shifted 3 pixels per existing tool so new tools don't sit
        /// exactly on older ones. The third tool gets offset 6 and spans 6 to 106.
        /// </summary>
        public void AddMiliSecondsCaliper()
        {
            if (_measureTools.Count >= _maxCalipers)
            {
                MessageBox.Show(string.Format("{0} {1} {2}", Strings.MaxOf, _maxCalipers, Strings.Calipers));
                return;
            }
            this._measureTools.Add(new MeasureToolData(100, _measureTools.Count * 3, Color.Green));
            this.Refresh();
        }

        /// <summary>
        /// Same as the time caliper but flagged vertical, so it measures microvolts and is drawn
        /// blue.
        /// </summary>
        public void AddMicroVoltCaliper()
        {
            if (_measureTools.Count >= _maxCalipers)
            {
                MessageBox.Show(string.Format("{0} {1} {2}", Strings.MaxOf, _maxCalipers, Strings.Calipers));
                return;
            }
            _measureTools.Add(new MeasureToolData(100, _measureTools.Count * 3, Color.Blue, true));
            this.Refresh();
        }

        /// <summary>
        /// Wheel up pages back and wheel down pages forward by one page. The clamped getter value
        /// is used as the base, and the setter handles the edges.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.Delta > 0)
                this.BeginDrawIndex = this.BeginDrawIndex - LeadsInView;
            else if (e.Delta < 0)
                this.BeginDrawIndex = this.BeginDrawIndex + LeadsInView;
        }

        /// <summary>
        /// The first tool under the pointer moves to index 0, so the move and release handlers act
        /// on it. Its hit part is also recorded by DoesIntersect. The break is required because
        /// changing the list would make the foreach fail on its next step. Only presses that miss
        /// every tool reach the base handler.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            foreach (MeasureToolData m in _measureTools)
            {
                if (m.DoesIntersect(e.Location))
                {
                    _measureTools.Remove(m);
                    _measureTools.Insert(0, m);
                    _dragPoint = e.Location;
                    _isMeasureDragging = true;
                    break;
                }
            }
            if (!_isMeasureDragging)
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Four modes in priority order: drag the grabbed caliper by the change since the last
        /// event; zoom with both buttons; pan with the left button; otherwise hover feedback.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_isMeasureDragging)
            {
                _measureTools[0].DoMove(new Point(e.Location.X - _dragPoint.X, e.Location.Y - _dragPoint.Y));

                _dragPoint = e.Location;
                this.Invalidate();
            }
            else if (_m_left && _m_right && _zoomEnabled)
            {
                double yDist = (_dragPoint.Y - e.Location.Y);

                // Vertical drag changes zoom by 0.01 per pixel: moving up 20 pixels adds 0.2,
                // subject to the setter's limits.
                this.Zoom = (float)(Zoom + yDist * 0.01f);

                this.DoUpdate(this, new EventArgs());

                _dragPoint = e.Location;
            }
            else if (_m_left && _panEnabled)
            {
                double dist = _dragPoint.X - e.Location.X;
                // Horizontal pixels become milliseconds with the caliper formula. Dragging left 50
                // pixels with mSecBox 200 at zoom 1 pans forward 100 ms.
                dist = (dist / 100) * mSecBox / _zoom;
                this.UpdateFrontCutoff(dist);
                _dragPoint = e.Location;
            }
            else
            {
                bool foundIt = false;
                foreach (MeasureToolData m in _measureTools)
                {
                    // Assigning inside the test is deliberate: it records whether a tool was hit.
                    // GetIntersection also stores the hit part on every tool checked, which
                    // GetCursor and later DoMove read.
                    if (foundIt = m.DoesIntersect(e.Location))
                    {
                        this.Cursor = m.GetCursor();
                        break;
                    }
                }
                if (!foundIt)
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _isMeasureDragging = false;

            // DoRemove reads the part stored by the last hit test on the front tool, so releasing
            // after pressing its close box deletes it.
            if (_measureTools.Count > 0 && _measureTools[0].DoRemove())
            {
                _measureTools.RemoveAt(0);
                this.Cursor = Cursors.Default;
                this.Refresh();
            }

        }
        #endregion

        /// <summary>
        /// Caliper made of two measuring lines. For a time caliper, line i runs from (Ends[i],
        /// endsInvariant) to (Anchors[i], anchorsInvariant). A vertical caliper swaps x and y. The
        /// measured value is the gap between the two Ends.
        /// </summary>
        protected class MeasureToolData
        {
            public Color _color;

            public bool measureVertical;

            public int endsInvariant;
            public int[] Ends = new int[2];

            public int anchorsInvariant;
            public int[] Anchors = new int[2];

            private rectPos intersection;

            private string _label;
            private SizeF _labelSize;
            private PointF[] _closePoints;
            private PointF[] _labelPoints;

            private Font _labelFont = new Font(FontFamily.GenericMonospace, 10, FontStyle.Bold);

            /// <summary>
            /// Example with length 100 and offset 6: Ends and Anchors both become {6,106},
            /// endsInvariant 6 and anchorsInvariant 106. A time caliper is then two lines at x 6
            /// and x 106 running from y 6 to y 106.
            /// </summary>
            public MeasureToolData(int length, int offset, Color color, bool isVertical = false)
            {
                measureVertical = isVertical;

                _color = color;
                this.anchorsInvariant = length + offset;
                this.Anchors[0] = offset;
                this.Anchors[1] = length + offset;

                this.endsInvariant = offset;
                this.Ends[0] = offset;
                this.Ends[1] = length + offset;
            }

            /// <summary>
            /// Besides drawing, this rebuilds _labelPoints and _closePoints, the shapes hit-testing
            /// uses. Before the first draw they are null.
            /// </summary>
            public void DrawTools(PaintEventArgs e, string label)
            {
                this._label = label;
                this._labelSize = e.Graphics.MeasureString(label, _labelFont);

                Point[] points = GetPoints();

                Pen pen = new Pen(_color);
                e.Graphics.DrawLine(pen, points[0], points[1]);
                e.Graphics.DrawLine(pen, points[2], points[3]);

                if (measureVertical)
                    DrawVerticalTool(e, this._label, this._labelSize);
                else
                    DrawHorizontalTool(e, this._label, this._labelSize);
            }

            /// <summary>
            /// The label sits below the anchor row when endsInvariant is less than anchorsInvariant
            /// and above it otherwise, with a triangle pointing from the anchor segment to it and
            /// the close box to its right.
            /// </summary>
            private void DrawHorizontalTool(PaintEventArgs e, string label, SizeF lsize)
            {
                int margin = 4;
                int boxMaxSize = 8;

                PointF p;

                // midY is averaged in integer arithmetic before becoming a float, so Ends 6 and
                // 107 give 56; it is used as an x position here.
                float midY = (Ends[0] + Ends[1]) / 2;
                if (endpointsOnOpposite())
                {
                    p = new PointF(midY, anchorsInvariant + lsize.Height + margin);
                    DrawTriangle(e, lsize, p, Color.Green);
                    p.X -= lsize.Width / 2;
                    p.Y -= lsize.Height;
                    DrawLabel(e, lsize, p, label, Color.Green);
                    p.X += lsize.Width + margin;

                    DrawCloseBox(e, p, boxMaxSize);
                }
                else
                {
                    p = new PointF(midY, anchorsInvariant - lsize.Height - margin);
                    DrawTriangle(e, lsize, p, Color.Green);

                    p.X -= lsize.Width / 2;
                    DrawLabel(e, lsize, p, label, Color.Green);
                    p.X += lsize.Width + margin;
                    p.Y += lsize.Height - boxMaxSize;

                    DrawCloseBox(e, p, boxMaxSize);
                }
            }

            /// <summary>
            /// Vertical version: the label goes right of the anchor column when endsInvariant is
            /// less than anchorsInvariant and left of it otherwise, with the close box above the
            /// label.
            /// </summary>
            private void DrawVerticalTool(PaintEventArgs e, string label, SizeF lsize)
            {
                int margin = 4;
                int boxMaxSize = 8;

                PointF p;

                float midY = (Ends[0] + Ends[1]) / 2;
                if (endpointsOnOpposite())
                {
                    p = new PointF(anchorsInvariant + lsize.Width + margin, midY);
                    DrawTriangle(e, lsize, p, Color.Blue);
                    p.X -= lsize.Width;
                    p.Y -= lsize.Height / 2;
                    DrawLabel(e, lsize, p, label, Color.Blue);
                    p.Y -= margin + boxMaxSize;
                    DrawCloseBox(e, p, boxMaxSize);
                }
                else
                {
                    p = new PointF(anchorsInvariant - lsize.Width - margin, midY);
                    DrawTriangle(e, lsize, p, Color.Blue);

                    p.Y -= lsize.Height / 2;
                    DrawLabel(e, lsize, p, label, Color.Blue);
                    p.Y -= margin + boxMaxSize;
                    p.X += lsize.Width - boxMaxSize;

                    DrawCloseBox(e, p, boxMaxSize);
                }
            }

            /// <summary>
            /// Keeps the outline in _labelPoints so GetIntersection can treat a press inside its
            /// bounding box as a grab of the whole tool.
            /// </summary>
            private void DrawLabel(PaintEventArgs e, SizeF textSize, PointF p, string label, Color color)
            {
                int dist = 1;
                PointF pos = p;

                SolidBrush sbFill = new SolidBrush(Color.FromArgb(200, 255, 255, 255));
                _labelPoints = new PointF[] {
                                            new PointF(pos.X - dist/2, pos.Y - dist),
                                            new PointF(pos.X + dist/2 + textSize.Width, pos.Y - dist),
                                            new PointF(pos.X + dist + textSize.Width, pos.Y - dist/2),
                                            new PointF(pos.X + dist + textSize.Width, pos.Y + dist/2 + textSize.Height),
                                            new PointF(pos.X + dist/2 + textSize.Width, pos.Y + dist + textSize.Height),
                                            new PointF(pos.X - dist/2, pos.Y + dist + textSize.Height),
                                            new PointF(pos.X - dist, pos.Y + dist/2 + textSize.Height),
                                            new PointF(pos.X - dist, pos.Y - dist/2)
                                        };
                e.Graphics.FillPolygon(sbFill, _labelPoints);
                e.Graphics.DrawPolygon(new Pen(color), _labelPoints);

                e.Graphics.DrawString(label, _labelFont, new SolidBrush(Color.Black), p);
            }

            /// <summary>
            /// Square with a red X; its corners stay in _closePoints, and a press inside them marks
            /// the tool for removal on mouse up.
            /// </summary>
            private void DrawCloseBox(PaintEventArgs e, PointF p, int size)
            {
                SolidBrush sbFill = new SolidBrush(Color.FromArgb(200, 255, 255, 255));
                _closePoints = new PointF[]{
                                          new PointF(p.X, p.Y),
                                          new PointF(p.X + size, p.Y),
                                          new PointF(p.X + size, p.Y + size),
                                          new PointF(p.X, p.Y + size),
                                      };
                e.Graphics.FillPolygon(sbFill, _closePoints);
                Pen rPen = new Pen(Color.Red);
                e.Graphics.DrawPolygon(rPen, _closePoints);
                e.Graphics.DrawLine(rPen, _closePoints[0], _closePoints[2]);
                e.Graphics.DrawLine(rPen, _closePoints[1], _closePoints[3]);
            }

            /// <summary>
            /// Fills a translucent triangle from the two anchor end points to p, linking the anchor
            /// segment to its label.
            /// </summary>
            private void DrawTriangle(PaintEventArgs e, SizeF textSize, PointF p, Color color)
            {
                if (measureVertical)
                {
                    textSize.Width = textSize.Width > 20 ? textSize.Width : 20;
                    PointF[] closePoints = new PointF[]{
                                          new PointF(anchorsInvariant, Anchors[0]),
                                          new PointF(anchorsInvariant, Anchors[1]),
                                          p
                                      };

                    e.Graphics.FillPolygon(new SolidBrush(Color.FromArgb(50, color)),closePoints);
                    Pen rPen = new Pen(color);
                    e.Graphics.DrawPolygon(rPen, closePoints);
                }
                else
                {
                    textSize.Height = textSize.Height > 20 ? textSize.Height : 20;
                    PointF[] closePoints = new PointF[]{
                                          new PointF(Anchors[0], anchorsInvariant),
                                          new PointF(Anchors[1], anchorsInvariant),
                                          p
                                      };

                    e.Graphics.FillPolygon(new SolidBrush(Color.FromArgb(50, color)), closePoints);
                    Pen rPen = new Pen(color);
                    e.Graphics.DrawPolygon(rPen, closePoints);
                }
            }

            public bool DoRemove()
            {
                if (this.intersection == rectPos.X)
                {
                    return true;
                }
                else
                    return false;
            }

            /// <summary>
            /// Applies a mouse delta to the part last hit. Label moves the whole tool. For a time
            /// caliper, T and B move the end row and the anchor row vertically, and L and R move
            /// one measuring line sideways. A vertical caliper swaps the axes: L and R move
            /// columns, T and B move lines. None does nothing.
            /// </summary>
            public void DoMove(Point amount)
            {
                if (intersection == rectPos.None)
                    return;

                if (measureVertical)
                {
                    if (intersection == rectPos.Label)
                    {
                        endsInvariant += amount.X; 
                        anchorsInvariant += amount.X;
                        Ends[0] += amount.Y;
                        Anchors[0] += amount.Y;
                        Ends[1] += amount.Y;
                        Anchors[1] += amount.Y;
                        return;
                    }
                    if (intersection == rectPos.L)
                    {
                        endsInvariant += amount.X;
                        return;
                    }
                    if (intersection == rectPos.R)
                    {
                        anchorsInvariant += amount.X;
                        return;
                    }
                    if (intersection == rectPos.T)
                    {
                        Ends[0] += amount.Y;
                        Anchors[0] += amount.Y;
                        return;
                    }
                    if (intersection == rectPos.B)
                    {
                        Ends[1] += amount.Y;
                        Anchors[1] += amount.Y;
                        return;
                    }
                }
                else
                {
                    if (intersection == rectPos.Label)
                    {
                        endsInvariant += amount.Y;
                        anchorsInvariant += amount.Y;
                        Ends[0] += amount.X;
                        Anchors[0] += amount.X;
                        Ends[1] += amount.X;
                        Anchors[1] += amount.X;
                        return;
                    }
                    if (intersection == rectPos.T)
                    {
                        endsInvariant += amount.Y;
                        return;
                    }
                    if (intersection == rectPos.B)
                    {
                        anchorsInvariant += amount.Y;
                        return;
                    }
                    if (intersection == rectPos.L)
                    {
                        Ends[0] += amount.X;
                        Anchors[0] += amount.X;
                        return;
                    }
                    if (intersection == rectPos.R)
                    {
                        Ends[1] += amount.X;
                        Anchors[1] += amount.X;
                        return;
                    }
                }
                
            }

            /// <summary>
            /// Also records the hit part on the tool as a side effect of GetIntersection.
            /// </summary>
            public bool DoesIntersect(Point p)
            {
                if (GetIntersection(p) != rectPos.None)
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Checks in order: close box, label box, end points, anchor points, then each
            /// measuring line. Points count within 5 pixels inclusive, lines only under 5. The
            /// first match wins and is stored for DoMove, DoRemove and GetCursor.
            /// </summary>
            public rectPos GetIntersection(Point p)
            {
                int triggerDistance = 5;

                rectPos found = rectPos.None;

                if (PointLiesWithinExtremes(p, GetExtremes(_closePoints)))
                {
                    found = rectPos.X;
                }
                else if (PointLiesWithinExtremes(p, GetExtremes(_labelPoints)))
                {
                    found = rectPos.Label;
                }
                else if (measureVertical)
                {
                    if (CalcDistToPoint(p, new Point(endsInvariant, Ends[0])) <= triggerDistance ||
                       CalcDistToPoint(p, new Point(endsInvariant, Ends[1])) <= triggerDistance)
                    {
                        found = rectPos.L;
                    }
                    else if (CalcDistToPoint(p, new Point(anchorsInvariant, Anchors[0])) <= triggerDistance ||
                       CalcDistToPoint(p, new Point(anchorsInvariant, Anchors[1])) <= triggerDistance)
                    {
                        found = rectPos.R;
                    }
                    else if (CalcDistToLine(p, new Point(endsInvariant, Ends[0]), new Point(anchorsInvariant, Anchors[0])) < triggerDistance)
                    {
                        found = rectPos.T;
                    }
                    else if (CalcDistToLine(p, new Point(endsInvariant, Ends[1]), new Point(anchorsInvariant, Anchors[1])) < triggerDistance)
                    {
                        found = rectPos.B;
                    }
                }
                else
                {
                    if (CalcDistToPoint(p, new Point(Ends[0], endsInvariant)) <= triggerDistance ||
                       CalcDistToPoint(p, new Point(Ends[1], endsInvariant)) <= triggerDistance)
                    {
                        found = rectPos.T;
                    }
                    else if (CalcDistToPoint(p, new Point(Anchors[0], anchorsInvariant)) <= triggerDistance ||
                       CalcDistToPoint(p, new Point(Anchors[1], anchorsInvariant)) <= triggerDistance)
                    {
                        found = rectPos.B;
                    }
                    else if (CalcDistToLine(p, new Point(Ends[0], endsInvariant), new Point(Anchors[0], anchorsInvariant)) < triggerDistance)
                    {
                        found = rectPos.L;
                    }
                    else if (CalcDistToLine(p, new Point(Ends[1], endsInvariant), new Point(Anchors[1], anchorsInvariant)) < triggerDistance)
                    {
                        found = rectPos.R;
                    }
                }
                
                this.intersection = found;
                return found;
            }

            /// <summary>
            /// Projects the point onto segment AB and clamps the factor to 0..1, giving the
            /// distance to the segment rather than the infinite line. Example: A(0,0), B(10,0),
            /// point (15,3) gives 1.5, clamped to 1, so distance √34 ≈ 5.83, truncated to 5.
            /// </summary>
            public int CalcDistToLine(Point point, Point A, Point B)
            { 
                Point v = new Point(B.X - A.X, B.Y - A.Y); 
                double len = Math.Pow(v.X, 2) + Math.Pow(v.Y, 2);  
                double som = ((point.X - A.X) * v.X + (point.Y - A.Y) * v.Y) / len; 
                
                som = som > 1 ? 1 : som;
                som = som < 0 ? 0 : som;  

                double pX = A.X + som * v.X;
                double pY = A.Y + som * v.Y; 
                double distX = pX - point.X;
                double distY = pY - point.Y; 
                
                return (int)Math.Sqrt(Math.Pow(distX, 2) + Math.Pow(distY, 2));
            }

            /// <summary>
            /// Euclidean distance truncated to a whole number, so 5.9 counts as 5 against the
            /// trigger distance.
            /// </summary>
            public int CalcDistToPoint(Point point, Point A)
            {
                return (int)Math.Sqrt(Math.Pow(point.X - A.X, 2) + Math.Pow(point.Y - A.Y, 2));
            }

            /// <summary>
            /// Inclusive bounding-box test against the min and max corners from GetExtremes.
            /// </summary>
            public bool PointLiesWithinExtremes(Point point, PointF[] E)
            {
                PointF _min = E[0];
                PointF _max = E[1];

                if (point.X >= _min.X && point.X <= _max.X && point.Y >= _min.Y && point.Y <= _max.Y)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Unsigned pixel gap between the two measuring lines at the Ends row; DrawMeasurers
            /// turns it into ms or µV.
            /// </summary>
            public float GetDistance()
            {
                return Math.Abs(Ends[0] - Ends[1]);
            }

            /// <summary>
            /// Points 0-1 form the first measuring line and 2-3 the second; DrawTools depends on
            /// this pairing.
            /// </summary>
            public Point[] GetPoints()
            {
                Point[] points = new Point[4];
                if (measureVertical)
                {
                    points[0] = new Point(endsInvariant, Ends[0]);
                    points[1] = new Point(anchorsInvariant, Anchors[0]);
                    points[2] = new Point(endsInvariant, Ends[1]);
                    points[3] = new Point(anchorsInvariant, Anchors[1]); 
                }
                else
                {
                    points[0] = new Point(Ends[0], endsInvariant);
                    points[1] = new Point(Anchors[0], anchorsInvariant);
                    points[2] = new Point(Ends[1], endsInvariant);
                    points[3] = new Point(Anchors[1], anchorsInvariant);
                }
                
                return points;
            }

            /// <summary>
            /// Label gets a move cursor and the close box a hand. T or B gets a vertical resize
            /// cursor, and any other part a horizontal one.
            /// </summary>
            public Cursor GetCursor()
            {
                if (this.intersection == rectPos.Label)
                    return Cursors.SizeAll;
                else if ((this.intersection == ECGGraphBase.rectPos.X))
                    return Cursors.Hand;
                else if (((this.intersection & rectPos.T) != 0 || (this.intersection & rectPos.B) != 0))
                    return Cursors.SizeNS;
                else
                    return Cursors.SizeWE;
            }

            /// <summary>
            /// Returns the min and max corners of the points' bounding box. A null array gives two
            /// empty points.
            /// </summary>
            public PointF[] GetExtremes(PointF[] points)
            {
                if (points == null)
                    return new PointF[] { PointF.Empty, PointF.Empty };

                float min_x = int.MaxValue;
                float max_x = int.MinValue;
                float min_y = int.MaxValue;
                float max_y = int.MinValue;
                foreach (PointF point in points)
                {
                    min_x = min_x < point.X ? min_x : point.X;
                    max_x = max_x > point.X ? max_x : point.X;
                    min_y = min_y < point.Y ? min_y : point.Y;
                    max_y = max_y > point.Y ? max_y : point.Y;
                }
                return new PointF[] { new PointF(min_x, min_y), new PointF(max_x, max_y) };
            }

            /// <summary>
            /// True when the end row or column lies before the anchor row or column, which decides
            /// which side the label and close box go on.
            /// </summary>
            private bool endpointsOnOpposite()
            {
                if (endsInvariant - anchorsInvariant < 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Parts of a caliper that can be hit, as bit values; GetIntersection assigns one at a
        /// time, and GetCursor tests them with bitwise and.
        /// </summary>
        public enum rectPos
        {
            None = 0x00,
            T = 0x01,
            B = 0x02,
            L = 0x04,
            R = 0x08,
            Label = 0x10,
            X = 0x20
        }

        /// <summary>
        /// start is baseline × sensitivity × correction, truncated to an integer. end adds the
        /// duration in milliseconds: start 0 with 10 s gives 10000.
        /// </summary>
        protected struct ThreadRunData
        {
            public float start, samplingFrequency, durationSeconds;
            float channelBaseline, channelSensitivity, channelSensitivityCorrectionFactor;

            public void SetData(float samplingFrequency, float channelBaseline, float channelSensitivity, float channelSensitivityCorrectionFactor, float durationSeconds)
            {
                this.samplingFrequency = samplingFrequency;
                this.durationSeconds = durationSeconds;
                this.channelBaseline = channelBaseline;
                this.channelSensitivity = channelSensitivity;
                this.channelSensitivityCorrectionFactor = channelSensitivityCorrectionFactor;
                start = (int)((0 + channelBaseline) * channelSensitivity * channelSensitivityCorrectionFactor);
            }

            public float end { get { return start + durationSeconds*1000; } }

        }

        /// <summary>
        /// Starts RunReplay on a new background thread, which does not keep the process alive on
        /// exit. Each call replaces the reference in _thread.
        /// </summary>
        protected void SetThread()
        {
            _thread = new Thread(this.RunReplay);
            _thread.Name = "ECGPlaybackThread";
            _thread.IsBackground = true;
            _thread.Start();
        }

        protected void SetThreadRunData(SeriesECG series)
        {
            _threadRunData.SetData(series.SamplingFrequency, series.ChannelBaseline, series.ChannelSensitivity, series.ChannelSensitivityCorrectionFactor, series.DurationSeconds);
        }

        /// <summary>
        /// True for any layout whose enum value is at or below allLeads.
        /// </summary>
        public bool IsStripView(layoutECG ECGlayout)
        {
            if ((int)ECGlayout > (int)layoutECG.allLeads)
                return false;
            return true;
        }

        /// <summary>
        /// Beat information counts as present when at least one derived series exists.
        /// </summary>
        public bool HasBeatInfo() {
            if (this._derivedSeries.Count < 1)
                return false;

            return true;
        }

        #region MyRegion
        public abstract float GetmVoltsForDisplay();

        public abstract float GetSecondsForDisplay();
        #endregion
    }
}
