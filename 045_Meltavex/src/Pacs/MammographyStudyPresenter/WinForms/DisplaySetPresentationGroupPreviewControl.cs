/*
 * Draws a black, bordered preview of one presentation group and fills it with one child preview
 * control for each image box of each display set in the bound view model. Setting DataContext
 * subscribes to the group's property and display-set collection changes and to each display set's
 * image-box collection, and replacing it detaches those handlers in the reverse order. A size
 * change or a collection change tears down all child controls and rebuilds them from the image
 * boxes' fractional spatial positions. Mouse events on children are converted into this control's
 * coordinates and replayed through its own handlers, so a click on a child selects the group and a
 * drag started on a child drags this control. The control sizes itself to its parent and follows
 * the parent's size changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    internal class DisplaySetPresentationGroupPreviewControl : Control
    {
        public DisplaySetPresentationGroupPreviewControl()
        {
            InitializeComponent();

            // Black shows through wherever the image-box children don't cover the client area.
            BackColor = Color.Black;
        }

        #region Properties

        public DisplaySetPresentationGroupDefinitionViewModel DataContext
        {
            get { return this._dataContext; }
            set
            {
                // Assigning the same instance again does nothing, so handlers are never attached
                // twice. A different instance, or null, first detaches everything from the old
                // model and disposes its children, then attaches to the new model and rebuilds.
                if (!ReferenceEquals(value, this._dataContext))
                {
                    if (this._dataContext != null)
                    {
                        this.DeinitializeDataContext(this._dataContext);
                    }

                    this._dataContext = value;

                    if (this._dataContext != null)
                    {
                        this.InitializeDataContext(this._dataContext);
                    }
                }
            }
        }

        private IList<DisplaySetPreviewControl> InternalDisplaySetPreviewControls
        {
            get
            {
                // Created on first access, so ClearPresentationGroupPreviewControls can walk it
                // even before any child exists. It tracks the children this control created so
                // their forwarded handlers can be removed and the children disposed.
                if (this._displaysetPreviewControls == null)
                {
                    this._displaysetPreviewControls = new List<DisplaySetPreviewControl>();
                }

                return this._displaysetPreviewControls;
            }
        }
        #endregion Properties

        #region Overrides

        /// <summary>
        /// Render and paint the border.
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // Red marks the selected group. An unbound or unselected group gets light gray.
            var borderColor = DataContext == null ? Color.LightGray : (DataContext.IsSelected) ? Color.Red : Color.LightGray;

            // Width - 1 and Height - 1 keep the right and bottom edges inside the client area,
            // because DrawLines also draws the pixel at each end coordinate.
            var frameBorder = new Rectangle(0, 0,
                this.Width - 1,
                this.Height - 1);

            Draw3dBorder(frameBorder, pe.Graphics, borderColor);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (this.DataContext != null)
            {
                // Clicking only ever sets IsSelected to true and never clears it. The repaint
                // follows through OnDataContextPropertyChanged when the view model reports the
                // IsSelected change.
                this.DataContext.IsSelected = true;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Stored as the drag origin. Child mouse-downs are forwarded here in this control's
            // coordinates, so a drag can start on any child.
            _mouseClickPoint = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Only a left-button move that has travelled at least the system drag distance on
            // either axis starts a drag. For example, with a 4x4 DragSize a move from (10,10) to
            // (14,11) qualifies, but a move to (12,12) does not.
            if (!_isDragging && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                Size dragSize = SystemInformation.DragSize;

                if ((Math.Abs(e.X - _mouseClickPoint.X) >= dragSize.Width) ||
                    (Math.Abs(e.Y - _mouseClickPoint.Y) >= dragSize.Height))
                {
                    // DoDragDrop runs a modal loop and returns only after the drop or cancel. The
                    // flag blocks a second drag from moves delivered meanwhile, and afterwards
                    // both the flag and the origin are reset.
                    _isDragging = true;
                    DoDragDrop(this, DragDropEffects.Move);
                    _isDragging = false;
                    _mouseClickPoint = new Point();
                }
            }

            _lastMouseLocation = e.Location;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // The handler is taken off the previous parent first, so a re-parented control stops
            // resizing with its old container.
            if (_parent != null)
            {
                _parent.SizeChanged -= OnParentSizeChanged;
            }

            Control newParent = Parent;
            _parent = newParent;

            if (_parent != null)
            {
                _parent.SizeChanged += OnParentSizeChanged;

                // Sizing runs at once, so the control fits its new parent without waiting for that
                // parent's next resize.
                SizeToParent();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (this.DataContext != null)
            {
                // Each resize rebuilds all children, because their locations and sizes are fixed
                // pixel values computed from the current bounds.
                this.CreatePresentationGroupPreviewControls(this.DataContext);
            }
        }

        private void OnDisplaySetPreviewControlMouseClick(object sender, MouseEventArgs e)
        {
            // The child reports coordinates relative to itself. Converting them into this
            // control's space before re-raising keeps the drag-distance arithmetic in OnMouseMove
            // consistent with the origin stored by OnMouseDown.
            Point pt = ClientPointFromChildPoint(sender as Control, e.X, e.Y);
            MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);

            this.OnMouseClick(new_e);
        }

        private void OnDisplaySetPreviewControlMouseDown(object sender, MouseEventArgs e)
        {
            Point pt = ClientPointFromChildPoint(sender as Control, e.X, e.Y);
            MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);

            this.OnMouseDown(new_e);
        }

        private void OnDisplaySetPreviewControlMouseMove(object sender, MouseEventArgs e)
        {
            Point pt = ClientPointFromChildPoint(sender as Control, e.X, e.Y);
            MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);

            this.OnMouseMove(new_e);
        }
        #endregion Overrides

        #region Private Methods

        private void OnParentSizeChanged(object sender, EventArgs e)
        {
            SizeToParent();
        }

        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only IsSelected affects this control's painting, through the border color, so
                // other property names are ignored. Refresh repaints synchronously.
                case "IsSelected":
                    this.Refresh();
                    break;
            }
        }

        /// <summary>
        /// A display set has been added or removed, so recreate the preview controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataContextDisplaySetsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The whole set of children is rebuilt rather than adding or removing single controls.
            this.CreatePresentationGroupPreviewControls(this.DataContext);
            this.Refresh();
        }

        /// <summary>
        /// An image box has been added or removed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDisplaySetImageBoxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // One handler is shared by all display sets, so a change in any of them rebuilds every
            // child.
            this.CreatePresentationGroupPreviewControls(this.DataContext);
            this.Refresh();
        }

        private void InitializeDataContext(DisplaySetPresentationGroupDefinitionViewModel dataContext)
        {
            // Subscribing to each display set's image-box collection means a later image-box
            // change rebuilds the preview.
            foreach (DisplaySetDefinitionViewModel dsvm in dataContext.DisplaySetsSequence)
            {
                this.DisplaySetAddedToPresentationGroup(dsvm);
            }

            dataContext.PropertyChanged += OnDataContextPropertyChanged;
            ((INotifyCollectionChanged)dataContext.DisplaySetsSequence).CollectionChanged += OnDataContextDisplaySetsCollectionChanged;

            this.CreatePresentationGroupPreviewControls(dataContext);
            this.Refresh();
        }

        private void DeinitializeDataContext(DisplaySetPresentationGroupDefinitionViewModel dataContext)
        {
            // Handlers are detached before the children are cleared, so no notification from the
            // old model can rebuild children under it.
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;
            ((INotifyCollectionChanged)dataContext.DisplaySetsSequence).CollectionChanged -= OnDataContextDisplaySetsCollectionChanged;

            foreach (DisplaySetDefinitionViewModel dsvm in dataContext.DisplaySetsSequence)
            {
                this.DisplaySetRemovedFromPresentationGroup(dsvm);
            }

            // The old children are disposed here; none are reused for the next model.
            this.ClearPresentationGroupPreviewControls();
            this.Refresh();
        }

        private void DisplaySetAddedToPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            ((INotifyCollectionChanged)dsvm.ImageBoxesSequence).CollectionChanged += OnDisplaySetImageBoxesCollectionChanged;
        }

        private void DisplaySetRemovedFromPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            ((INotifyCollectionChanged)dsvm.ImageBoxesSequence).CollectionChanged -= OnDisplaySetImageBoxesCollectionChanged;
        }

        private void SizeToParent()
        {
            // This assumes we will have images with aspect ratios of 4/3 (which will rotate to 3/4)
            // This also assumes a max height for the list view (where the previews will appear) of 208
            // So we will size the control just about there.  If the list box grows or shrinks, this
            // control will grow or shrink as well (see OnParentSizeChanged).
            float aspectratioWidthOverHeight = 4.0f / 3.0f;

            // Parent is non-null here, because both callers run only once a parent is attached.
            // For example, a 300 px tall parent is capped at 208, giving a control 200 high and
            // 266 wide ((208 - 8) * 4/3 = 266.67, truncated). A 100 px parent gives 92 high and
            // 122 wide.
            var height = Parent.ClientSize.Height;
            if (height > 208) height = 208;

            Size = new Size((int)((height - 8) * aspectratioWidthOverHeight), height - 8);
        }

        private void Draw3dBorder(Rectangle frameBorder, Graphics g, Color borderColor)
        {
            // With BorderWidth 3 the loop draws three nested one-pixel rings. Ring 0 and ring 2
            // use the dark system color (darker when Enabled), and ring 1 uses borderColor, the
            // selection color. Inflate(-1, -1) shrinks each ring by one pixel per side.
            for (int j = 0; j < DisplaySetPresentationGroupPreviewControl.BorderWidth; ++j)
            {
                Color pensColor = Color.Black;

                // Is this the "selection" border (or not)?
                // "value.Bottom - j" defines the drawing "axes" and the width and height represent the
                //                    end of the box (where the next "pen-width" will re-adjust the axes)
                if (j == 0)
                {
                    if (DisplaySetPresentationGroupPreviewControl.BorderWidth == 1)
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
                // Five points close the outline by returning to the starting corner.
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

        private void CreatePresentationGroupPreviewControls(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            // Clearing first disposes the previous layout's children before the new ones are
            // added, in display-set order and then image-box order.
            this.ClearPresentationGroupPreviewControls();

            foreach (DisplaySetDefinitionViewModel dsvm in presentationGroup.DisplaySetsSequence)
            {
                foreach (Control control in this.CreateDisplaySetPreviewControls(dsvm))
                {
                    this.Controls.Add(control);
                }
            }
        }

        private void ClearPresentationGroupPreviewControls()
        {
            // Controls.Clear removes the children without disposing them, so they are disposed
            // explicitly below once their forwarded mouse handlers are removed.
            this.Controls.Clear();

            foreach (DisplaySetPreviewControl control in this.InternalDisplaySetPreviewControls)
            {
                control.MouseClick -= OnDisplaySetPreviewControlMouseClick;
                control.MouseDown -= OnDisplaySetPreviewControlMouseDown;
                control.MouseMove -= OnDisplaySetPreviewControlMouseMove;

                control.Dispose();
            }

            // Emptying the tracking list stops a later clear from disposing the same controls
            // again.
            this.InternalDisplaySetPreviewControls.Clear();
        }

        [ExcludeFromCodeCoverage]
        private IEnumerable<Control> CreateDisplaySetPreviewControls(DisplaySetDefinitionViewModel displaySet)
        {
            Rectangle presentationGroupBounds = this.Bounds;
            // Only the width and height of the shrunken bounds are used; x and y supply the border
            // offset. For example, a 266x200 control gives a 260x194 area, and an image box at
            // Left 0.5, Top 0, Width 0.5, Height 1 lands at (133, 3) with size 130x194.
            presentationGroupBounds.Inflate(-BorderWidth, -BorderWidth);

            int x = BorderWidth;
            int y = BorderWidth;
            IList<Control> controls = new List<Control>();

            foreach (ImageBoxDefinitionViewModel imageBox in displaySet.ImageBoxesSequence)
            {
                Point location = new Point(
                    (int)(presentationGroupBounds.Width * imageBox.SpatialPosition.Left + x),
                    (int)(presentationGroupBounds.Height * imageBox.SpatialPosition.Top + y));
                Size size = new Size(
                    (int)(presentationGroupBounds.Width * imageBox.SpatialPosition.Width),
                    (int)(presentationGroupBounds.Height * imageBox.SpatialPosition.Height));

                // Each image box of a display set gets its own control, bound to the same
                // display-set view model, so they all show the same generated picture.
                var control = new DisplaySetPreviewControl
                {
                    Location = location,
                    Size = size,
                    DataContext = displaySet
                };

                control.MouseClick += OnDisplaySetPreviewControlMouseClick;
                control.MouseDown += OnDisplaySetPreviewControlMouseDown;
                control.MouseMove += OnDisplaySetPreviewControlMouseMove;

                this.InternalDisplaySetPreviewControls.Add(control);
                controls.Add(control);
            }

            return controls;
        }

        private Point ClientPointFromChildPoint(Control child, int x, int y)
        {
            // Translate to screen.
            Point screen_pt = child.PointToScreen(new Point(x, y));

            // Back to this control...
            Point client_pt = PointToClient(screen_pt);

            return client_pt;
        }
        #endregion Private Methods

        #region IDisposable
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here before the base class does its own
            // cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion IDisposable

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region Internal data members
        /// <summary>
        /// Three one-pixel rings. Draw3dBorder and the inset used in the child layout both depend
        /// on this value.
        /// </summary>
        private static readonly int BorderWidth = 3;

        private bool _isDragging = false;
        private System.Windows.Forms.Control _parent;
        private Point _lastMouseLocation = new Point();
        private Point _mouseClickPoint = new Point();
        private DisplaySetPresentationGroupDefinitionViewModel _dataContext;
        private IList<DisplaySetPreviewControl> _displaysetPreviewControls;
        private System.ComponentModel.IContainer components = null;
        #endregion Internal data members
    }
}
