/*
 * Draws a red measurement grid that scales with a zoom factor, and lets the user change that zoom
 * by dragging vertically with both mouse buttons held. OnPaint lays faint minor lines every fifth
 * of a step and stronger major lines every step, where one step is 100 × zoom pixels. The mouse
 * handlers share the button flags and drag point: OnMouseDown records them, OnMouseMove turns
 * vertical movement into a new Zoom and raises the update handler, and OnMouseUp clears the flags.
 * ZoomEnabled and PanEnabled save and restore the zoom and front cutoff when they are switched off
 * and back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class GraphGrid : UserControl
    {
        #region member_variables
        /// <summary>
        /// Kept non-negative by FrontCutoff; its previous value goes to _oldFrontCutoff so
        /// PanEnabled can restore it.
        /// </summary>
        private int _frontCutoff;
        protected int _oldFrontCutoff;
        protected int _backCutoff;

        protected bool _zoomEnabled = true;
        protected bool _panEnabled = true;

        /// <summary>
        /// Scale factor for the grid: one step is drawn 100 × _zoom pixels wide, so 1.5 gives
        /// 150-pixel steps.
        /// </summary>
        protected float _zoom = 1f;
        /// <summary>
        /// Zoom saved by the Zoom setter and by ZoomEnabled, and copied back into _zoom when
        /// zooming is switched back on.
        /// </summary>
        protected float _oldZoom = 1f;

        /// <summary>
        /// Set in OnMouseDown and cleared together in OnMouseUp; drag-zoom runs only while both are
        /// set.
        /// </summary>
        protected bool _m_right = false;
        protected bool _m_left = false;

        /// <summary>
        /// Reference point for vertical drag distance; reset after every applied zoom step so each
        /// move counts only the new movement.
        /// </summary>
        protected Point _dragPoint = Point.Empty;
        #endregion

        

        protected Color _mainGridColor;
        protected Color _secondaryGridColor;

        /// <summary>
        /// Exposed through SecBox and mVBox, and × 1000 through mSecBox and uVBox (0.2 gives 200,
        /// 0.5 gives 500).
        /// </summary>
        protected float _secBox = .2f;

        protected float _miliVBox = .5f;

        /// <summary>
        /// Raised through DoUpdate after each drag-zoom step.
        /// </summary>
        public EventHandler update;

        #region properties
        public virtual float Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                // Values outside 0.1–10, or any value while zooming is disabled, are ignored with
                // no repaint.
                if (value >= .1 && value <= 10 && ZoomEnabled)
                {
                    _oldZoom = _zoom;
                    _zoom = value;

                    Refresh();
                }
            }
        }
        protected int FrontCutoff
        {
            get
            {
                return _frontCutoff;
            }
            set
            {
                // Negative values are ignored and leave both the current and saved cutoff
                // unchanged.
                if (value >= 0)
                {
                    _oldFrontCutoff = _frontCutoff;
                    _frontCutoff = value;
                }
            }
        }

        public bool ZoomEnabled
        {
            get
            {
                return _zoomEnabled;
            }
            set
            {
                // Saves the zoom on every set while enabled; on the off-to-on switch the saved
                // zoom is put back, so changes made while disabled are undone.
                if (_zoomEnabled)
                {
                    _oldZoom = _zoom;
                }
                else if (value)
                {
                    _zoom = _oldZoom;
                }

                _zoomEnabled = value;
            }
        }

        public bool PanEnabled
        {
            get
            {
                return _panEnabled;
            }
            set
            {
                // if trying to turn on the panning, 
                // then restore the previous front cutoff
                if (value && !_panEnabled)
                {
                    _frontCutoff = _oldFrontCutoff;
                }

                _panEnabled = value;
            }
        }

        /// <summary>
        /// Also used as the alpha of the main grid colour and as the multiplier that rounds the
        /// drawn extent up to whole hundreds of pixels.
        /// </summary>
        protected const int _step = 100;

        public int Step
        {
            get
            {
                return _step;
            }
        }

        public float SecBox
        {
            get
            {
                return _secBox;
            }
        }

        public float mVBox
        {
            get
            {
                return _miliVBox;
            }
        }

        public float mSecBox
        {
            get
            {
                return _secBox * 1000;
            }
        }

        public float uVBox
        {
            get
            {
                return _miliVBox * 1000;
            }
        }
        #endregion

        public GraphGrid()
        {
            InitializeComponent();

            // Alpha 100 for major lines against 20 for minor lines, so the major grid is the more
            // visible.
            _mainGridColor = Color.FromArgb(_step, 255, 0, 0);
            _secondaryGridColor = Color.FromArgb(20, 255, 0, 0);

            DoubleBuffered = true;
        }

        public float stepsWide()
        {
            return stepsWide(_zoom);
        }

        /// <summary>
        /// Number of steps that fit across; e.g. Width 450 at zoom 1.5 gives 450 / 150 = 3.
        /// </summary>
        public float stepsWide(float zoom)
        {
            return this.Width / (zoom * 100);
        }

        public float stepsTall()
        {
            return stepsTall(_zoom);
        }

        public float stepsTall(float zoom)
        {
            return this.Height / (zoom * 100);
        }


        protected void DoUpdate(object sender, EventArgs e)
        {
            if (update != null)
            {
                update(sender, e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;

            // how far should we draw across and down?
            int numX = (int)Math.Ceiling(Width / 100.0) * _step;
            int numY = (int)Math.Ceiling(Height / 100.0) * _step;

            // calculate size of a step
            int size = (int)Math.Round(100 * _zoom);

            Pen miniPen = new Pen(_secondaryGridColor);

            int numMax = Math.Max(numY, numX);

            int i;
            float j;

            // steps less than 5 pixels wide won't be drawn, since they're too small
            if (size >= 5)
            {
                // draw the secondary grid
                for (i = 0; i <= numMax; i += size)
                {
                    // Five minor lines per step: at size 100 they fall at i, i+20, … i+100; a line
                    // goes vertical, horizontal or both depending on whether j is still within
                    // numX and numY.
                    for (j = i; j <= i + size; j += size / 5f)
                    {
                        if (j <= numX)
                        {
                            g.DrawLine(miniPen, j, 0, j, numY);
                        }
                        if (j <= numY)
                        {
                            g.DrawLine(miniPen, 0, j, numX, j);
                        }
                    }
                }
            }


            Pen pen = new Pen(_mainGridColor);

            // Draw the main grid
            for (j = 0; j <= numMax; j += size)
            {
                if (j <= numX)
                {
                    g.DrawLine(pen, j, 0, j, numY);
                }
                if (j <= numY)
                {
                    g.DrawLine(pen, 0, j, numX, j);
                }
            }

        }

       

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Right)
            {
                _m_right = true;
            }
            if (e.Button == MouseButtons.Left)
            {
                _m_left = true;

                _dragPoint = e.Location;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Both flags are cleared whichever button is released, so releasing either one ends
            // drag-zoom.
            _m_left = false;
            _m_right = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Positive when the pointer moves up, so dragging up zooms in; each pixel changes zoom
            // by 0.01.
            double dy = _dragPoint.Y - e.Location.Y;

            if (_m_left && _m_right && _zoomEnabled)
            {
                // Goes through the Zoom setter, so results outside 0.1–10 are dropped, though the
                // update event still fires and the drag point still moves.
                Zoom = (float)(_zoom + dy * .01f);

                DoUpdate(this, new EventArgs());

                _dragPoint = e.Location;
            }
        }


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
            // 
            // GraphGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "GraphGrid";
            this.ResumeLayout(false);

        }
        private IContainer components;
        #endregion
    }
}
