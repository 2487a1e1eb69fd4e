/*
 * Binds to one DisplaySetDocumentViewModel, draws a border with the series text, and repaints
 * whenever the model raises PropertyChanged, moving that repaint onto the UI thread when the event
 * comes from another thread. A left press records where it happened; the first move outside the
 * system drag rectangle around that point starts a blocking DoDragDrop, and IsDragging stays true
 * until it returns. Assigning or clearing DataContext moves the PropertyChanged subscription, and
 * disposing clears it so the model no longer reaches the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// One series of the series chooser: shows the series description and its DisplayString, and
    /// repaints when the series changes. Dragging it with the left button carries the series (with
    /// its patient as the hint) to an image box, as DisplaySetDragDropValueProvider; double-clicks
    /// reach the owner through DoubleClick.
    /// </summary>
    public class SeriesThumbnailControl : UserControl
    {
        private DisplaySetDocumentViewModel _dataContext;
        private Point _mouseDownLocation;
        private bool _mouseDown;
        private bool _isDragging;

        public SeriesThumbnailControl()
        {
            // Double buffering with user painting keeps the redraw flicker-free, and ResizeRedraw
            // repaints the whole control on resize because the text is centred on the full bounds.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.StandardDoubleClick, true);
            this.BackColor = Color.Black;
            this.ForeColor = Color.White;
            this.Size = new Size(128, 128);
            this.Margin = new Padding(2);
        }

        /// <summary>
        /// The series shown.
        /// </summary>
        public DisplaySetDocumentViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                // Reassigning the same model returns early, so the handler is never subscribed
                // twice.
                if (_dataContext == value) return;
                if (_dataContext != null)
                {
                    // Unhooking the old model stops its changes from repainting this control once
                    // it shows another series.
                    _dataContext.PropertyChanged -= OnDataContextPropertyChanged;
                }
                _dataContext = value;
                if (_dataContext != null)
                {
                    _dataContext.PropertyChanged += OnDataContextPropertyChanged;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// True while the series is being dragged out of the control.
        /// </summary>
        public bool IsDragging
        {
            get { return _isDragging; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle bounds = this.ClientRectangle;
            // Shrinking by one pixel keeps the border inside the client area: a 128x128 control
            // gives bounds (1,1,126,126), and DrawRectangle paints from 1 to 127.
            bounds.Inflate(-1, -1);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
            // With no model only the border is drawn.
            if (_dataContext == null) return;

            // The description and DisplayString go on two lines; WordBreak wraps long text and
            // EndEllipsis cuts what does not fit.
            string text = _dataContext.DocumentData.SeriesDescription + Environment.NewLine + _dataContext.DisplayString;
            TextRenderer.DrawText(e.Graphics, text, this.Font, bounds, this.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // Only the left button arms a drag; the press point is the centre of the drag
                // rectangle.
                _mouseDown = true;
                _mouseDownLocation = e.Location;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing any button disarms it, so a later move without a press starts nothing.
            _mouseDown = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A model without a Parent cannot be dragged, because the drop value needs the
            // parent's patient.
            if (!_mouseDown || _isDragging || _dataContext == null || _dataContext.Parent == null) return;

            Size dragSize = SystemInformation.DragSize;
            // For a 4x4 drag size and a press at (50,50) the box is (48,48,4,4); a move to (51,50)
            // stays inside and is ignored, a move to (52,50) starts the drag.
            Rectangle dragBox = new Rectangle(_mouseDownLocation.X - dragSize.Width / 2, _mouseDownLocation.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
            if (dragBox.Contains(e.Location)) return;

            // Disarming before the drag means one press starts at most one drag.
            _mouseDown = false;
            _isDragging = true;
            try
            {
                // DoDragDrop blocks until the drop ends.
                DoDragDrop(new DisplaySetDragDropValueProvider(_dataContext, _dataContext.Parent.Model.DocumentData.Patient), DragDropEffects.Copy);
            }
            finally
            {
                // Cleared in finally so IsDragging does not stay true when the drag operation
                // throws.
                _isDragging = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting null goes through the setter, which unsubscribes from the model.
                this.DataContext = null;
            }
            base.Dispose(disposing);
        }

        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change arriving after disposal is dropped, since invalidating a disposed control
            // would fail.
            if (this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                // BeginInvoke posts the repaint to the UI thread and does not block the thread
                // that raised the change.
                this.BeginInvoke(new MethodInvoker(this.Invalidate));
            }
            else
            {
                this.Invalidate();
            }
        }
    }
}
