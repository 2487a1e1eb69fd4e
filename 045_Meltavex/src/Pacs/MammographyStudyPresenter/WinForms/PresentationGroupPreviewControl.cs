/*
 * Draws a miniature of a presentation group. For each image box of each display set in the model,
 * it places a DisplaySetPreviewControl at the box's fractional spatial position, scaled to this
 * control's size, inside a layered border. Setting DataContext builds these child controls and
 * replacing it disposes them. Every size change rebuilds them from scratch, and the control sizes
 * itself from its parent's height. Clicks on any child are re-raised as this control's MouseClick
 * in client coordinates.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    internal class PresentationGroupPreviewControl : UserControl
    {
        private static int DefaultBorderWidth = 3;
        private static Color DefaultBorderColor = SystemColors.WindowFrame;

        private Control _parent;
        private DisplaySetPresentationGroupDefinitionViewModel _dataContext;
        /// <summary>
        /// Tracks the child previews created here so they can be unhooked and disposed on each
        /// rebuild. InternalDisplaySetPreviewControls creates the list lazily.
        /// </summary>
        private IList<DisplaySetPreviewControl> _displaysetPreviewControls = null;
        private int _borderWidth = DefaultBorderWidth;
        private Color _borderColor = DefaultBorderColor;

        public PresentationGroupPreviewControl()
        {
            BackColor = Color.Black;
        }

        #region Properties

        public DisplaySetPresentationGroupDefinitionViewModel DataContext
        {
            get
            {
                return (_dataContext);
            }
            set
            {
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        DeinitializeDataContext(_dataContext);
                    }

                    if ((_dataContext = value) != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        public int BorderWidth
        {
            get
            {
                return (_borderWidth);
            }
            set
            {
                // Only stores the width. The frame and the child layout read it on the next paint
                // or rebuild.
                if (value != _borderWidth)
                {
                    _borderWidth = value;
                }
            }
        }

        public Color BorderColor
        {
            get
            {
                return (_borderColor);
            }
            set
            {
                if (value != _borderColor)
                {
                    _borderColor = value;
                }
            }
        }

        private IList<DisplaySetPreviewControl> InternalDisplaySetPreviewControls
        {
            get
            {
                if (_displaysetPreviewControls == null)
                {
                    _displaysetPreviewControls = new List<DisplaySetPreviewControl>();
                }

                return (_displaysetPreviewControls);
            }
        }

        #endregion

        #region Methods

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // The frame is one pixel smaller than the control, so the right and bottom lines fall
            // on the last pixel column and row.
            Rectangle frameBorder = new Rectangle(0, 0, Width - 1, Height - 1);
            Draw3dBorder(frameBorder, pe.Graphics);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (_parent != null)
            {
                _parent.SizeChanged -= OnParentSizeChanged;
            }

            if ((_parent = Parent) != null)
            {
                _parent.SizeChanged += OnParentSizeChanged;
                SizeToParent();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Children are laid out in absolute pixels from the current size, so each resize
            // discards and recreates them.
            if (DataContext != null)
            {
                CreatePresentationGroupPreviewControls(DataContext);
            }
        }

        private void OnDisplaySetPreviewControlMouseClick(object sender, MouseEventArgs e)
        {
            Point point = ClientPointFromChildPoint(sender as Control, e.X, e.Y);
            MouseEventArgs mouseEvent = new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
            OnMouseClick(mouseEvent);
        }

        private void OnParentSizeChanged(object sender, EventArgs e)
        {
            SizeToParent();
        }

        private void InitializeDataContext(DisplaySetPresentationGroupDefinitionViewModel dataContext)
        {
            CreatePresentationGroupPreviewControls(dataContext);
        }

        private void DeinitializeDataContext(DisplaySetPresentationGroupDefinitionViewModel dataContext)
        {
            ClearPresentationGroupPreviewControls();
        }

        private void SizeToParent()
        {
            float golden = 4f / 3f;
            // Height is the parent's client height capped at 208. The control is 8 pixels shorter
            // than that and 4:3 wide, with the width doubled when there is no model or the first
            // spatial position width is not above 0.125. For example, a parent height of 112 gives
            // 104 times 4/3, truncated to 138 and doubled to 276, so the control is 276 by 104.
            int height = Parent.ClientSize.Height;

            if (height > 208)
            {
                height = 208;
            }

            bool dataContextEnabled = DataContext == null || !(DataContext.GetFirstSpatialPositionWidth > 0.125);
            int width = (int)((height - 8) * golden);
            if (dataContextEnabled)
            {
                width = width * 2;
            }

            Size = new Size(width, height - 8);
        }

        private void CreatePresentationGroupPreviewControls(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            // Old children are cleared first, so repeated calls, as on every resize, do not stack
            // previews.
            ClearPresentationGroupPreviewControls();

            foreach (DisplaySetDefinitionViewModel displaySet in presentationGroup.DisplaySetsSequence)
            {
                foreach (Control control in CreateDisplaySetPreviewControls(displaySet))
                {
                    Controls.Add(control);
                }
            }
        }

        private void ClearPresentationGroupPreviewControls()
        {
            // Controls.Clear removes every child. The tracked previews are then unhooked and
            // disposed, and the list is emptied.
            Controls.Clear();

            foreach (DisplaySetPreviewControl control in InternalDisplaySetPreviewControls)
            {
                control.MouseClick -= OnDisplaySetPreviewControlMouseClick;
                control.Dispose();
            }

            InternalDisplaySetPreviewControls.Clear();
        }

        private IEnumerable<Control> CreateDisplaySetPreviewControls(DisplaySetDefinitionViewModel displaySet)
        {
            // The inner area is the bounds shrunk by the border width on each side, and positions
            // are fractions of that area offset by the border. With a 276 by 104 control and a
            // border of 3, the area is 270 by 98, and a box at Left 0.5, Top 0, Width 0.5, Height
            // 1 lands at (138, 3) with a size of 135 by 98.
            Rectangle rect = Bounds;
            rect.Inflate(-BorderWidth, -BorderWidth);

            int left = BorderWidth;
            int top = BorderWidth;
            IList<Control> controls = new List<Control>();

            foreach (ImageBoxDefinitionViewModel imageBox in displaySet.ImageBoxesSequence)
            {
                Point location = new Point((int)(rect.Width * imageBox.SpatialPosition.Left + left), (int)(rect.Height * imageBox.SpatialPosition.Top + top));
                Size size = new Size((int)(rect.Width * imageBox.SpatialPosition.Width), (int)(rect.Height * imageBox.SpatialPosition.Height));

                // Creates one preview per image box, each bound to the whole display set. The int
                // casts truncate the scaled products.
                DisplaySetPreviewControl control = new DisplaySetPreviewControl()
                {
                    Location = location,
                    Size = size,
                    DataContext = displaySet
                };

                control.MouseClick += OnDisplaySetPreviewControlMouseClick;

                // Goes into the tracking list for later disposal and into the returned list, which
                // the caller adds to Controls.
                InternalDisplaySetPreviewControls.Add(control);
                controls.Add(control);
            }

            return (controls);
        }

        private Point ClientPointFromChildPoint(Control child, int x, int y)
        {
            Point screenPoint = child.PointToScreen(new Point(x, y));
            Point clientPoint = PointToClient(screenPoint);

            return (clientPoint);
        }

        private void Draw3dBorder(Rectangle frameBorder, Graphics g)
        {
            // Draws one single-pixel rectangle per unit of border width, each inset one pixel from
            // the previous. Ring 0 is BorderColor when the width is 1 and dark otherwise, ring 1
            // is BorderColor, and later rings are dark, where dark means ControlDarkDark when
            // enabled and ControlDark when disabled. A width of 3 gives dark, BorderColor, dark
            // from the outside in, and a width of 0 draws nothing.
            for (int i = 0; i < BorderWidth; i++)
            {

                Color color = Color.Black;

                if (i == 0)
                {
                    if (BorderWidth == 1)
                    {
                        color = BorderColor;
                    }
                    else
                    {
                        color = Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                    }
                }
                else if (i == 1)
                {
                    color = BorderColor;
                }
                else
                {
                    color = Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                }

                Pen pen = new Pen(color);
                Point[] points = new Point[5];

                // Five points close the rectangle by returning to the starting corner.
                points[0] = new Point(frameBorder.X, frameBorder.Y);
                points[1] = new Point(frameBorder.Right, frameBorder.Y);
                points[2] = new Point(frameBorder.Right, frameBorder.Bottom);
                points[3] = new Point(frameBorder.X, frameBorder.Bottom);
                points[4] = new Point(frameBorder.X, frameBorder.Y);
                g.DrawLines(pen, points);

                frameBorder.Inflate(-1, -1);
            }
        }

        #endregion
    }
}
