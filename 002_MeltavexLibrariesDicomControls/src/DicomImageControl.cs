using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Libraries.DicomControls
{
    /// <summary>
    /// A WinForms control that shows one IDicomImageView through an IGraphicsRenderer and turns
    /// mouse input into clicks and drag operations. What a click or drag does is looked up in the
    /// static ClickModes and DragModes tables by the mouse buttons and modifier keys that are down
    /// (the slot). Window/level, contrast, zoom and pan drags are applied to the view here; every
    /// drag is also reported through DragOpBeginning, DragOpPerformed and DragOpEnded, and every
    /// click through MouseClicked.
    /// </summary>
    public class DicomImageControl : UserControl
    {
        #region Nested types

        /// <summary>
        /// What a click does. The values line up with the viewer's own click modes, so callers may
        /// cast between them.
        /// </summary>
        public enum ClickMode
        {
            None = 0,
            DrawText = 1,
            ClickAnnotation = 2,
            DrawPointROI = 3,
            CONTEXT_MENU = 8,
            ReverseCrossLocalize = 9,
            CoordinatesLocalize = 10,
            SpineLabeling = 13,
            MeasurePoint = 16,
            PLAY = 19,
            SHUTTER_CIRCLE = 20,
            PAN = 21,
            // The default of the plain left click (ClickSlot.ZOOM, the selected tool's slot, which
            // Workspace gives back with no tool): the viewer reads it as SELECT_ACTIVE_IMAGE.
            ZOOM = 5
        }

        /// <summary>
        /// What a drag does. The values line up with the viewer's own drag modes, so callers may
        /// cast between them.
        /// </summary>
        public enum DragMode
        {
            None = 0,
            WindowLevel = 1,
            Zoom = 2,
            Pan = 3,
            Scroll = 4,
            FreeHand = 7,
            DrawArrow = 8,
            MeasureLinear = 9,
            DrawCircle = 10,
            DrawRectangle = 11,
            DrawEllipse = 12,
            DrawPolygon = 13,
            DrawPolygonROI = 14,
            DrawCircularROI = 15,
            DrawEllipticalROI = 16,
            DrawRectangularROI = 17,
            RectangularROI = 18,
            CobbAngle = 19,
            MeasureAngle = 20,
            SpineLabeling = 21,
            MeasurePath = 22,
            MeasureArea = 23,
            MeasureGraph = 24,
            MeasureVolume = 25,
            DrawEF = 26,
            ContrastDrag = 27,
            Anonymizing = 28
        }

        /// <summary>
        /// Mouse button combinations a click mode is stored for: ZOOM is the plain left click
        /// (the slot the selected tool uses), PAN left and right together, CENTER_CLICK the middle
        /// button, RIGHT_CLICK the right button and NONE every other combination.
        /// </summary>
        public enum ClickSlot
        {
            NONE = 0,
            ZOOM = 1,
            RIGHT_CLICK = 2,
            CENTER_CLICK = 3,
            PAN = 4
        }

        /// <summary>
        /// Mouse button combinations a drag mode is stored for: PAN is the plain left drag (the
        /// slot the selected tool uses), then the right button, left and right (or Ctrl and left)
        /// together, and the middle button; NONE is every other combination.
        /// </summary>
        public enum DragSlot
        {
            NONE = 0,
            PAN = 1,
            RIGHT_DRAG = 2,
            LEFT_RIGHT_DRAG = 3,
            CENTER_DRAG = 4
        }

        public class ClickEventArgs : EventArgs
        {
            public ClickEventArgs(ClickMode mode, Point point)
            {
                Mode = mode;
                Point = point;
            }

            public ClickMode Mode { get; private set; }

            /// <summary> Where the click happened, in client coordinates. </summary>
            public Point Point { get; private set; }
        }

        public class DragOpEventArgs : EventArgs
        {
            public DragOpEventArgs(DragMode mode, Point point, Point deltas)
            {
                Mode = mode;
                Point = point;
                Deltas = deltas;
            }

            public DragMode Mode { get; private set; }

            /// <summary> The mouse position, in client coordinates. </summary>
            public Point Point { get; private set; }

            /// <summary> Movement since the previous drag event. </summary>
            public Point Deltas { get; set; }

            /// <summary> Set by a handler that changed what is shown, so the control repaints. </summary>
            public bool SomethingChanged { get; set; }
        }

        public delegate void DragOpHandler(DicomImageControl sender, DragOpEventArgs e);

        public delegate void ClickHandler(DicomImageControl sender, ClickEventArgs e);

        #endregion

        #region Static mouse mapping

        // Mouse state flags as LookupDragModeFromMouseState receives them.
        const int LeftButton = 1;
        const int RightButton = 2;
        const int MiddleButton = 4;
        const int ShiftKey = 256;
        const int ControlKey = 512;

        /// <summary> Click modes, indexed by ClickSlot. </summary>
        public static ClickMode[] ClickModes = new ClickMode[]
        {
            ClickMode.None, ClickMode.None, ClickMode.CONTEXT_MENU, ClickMode.None, ClickMode.None
        };

        /// <summary>
        /// Drag modes, indexed by DragSlot: left and right window/level (a selected tool takes the
        /// left), left and right together zoom, the middle button pans.
        /// </summary>
        public static DragMode[] DragModes = new DragMode[]
        {
            DragMode.None, DragMode.WindowLevel, DragMode.WindowLevel, DragMode.Zoom, DragMode.Pan
        };

        /// <summary> True once the drag modes were loaded from preferences. </summary>
        public static bool DragModesInitialized;

        /// <summary> Pixels the mouse must move with a button down before a click becomes a drag. </summary>
        public static int DragFudgeFactor = 3;

        /// <summary>
        /// The drag mode for a mouse state: 1 left, 2 right, 4 middle button, 256 Shift, 512 Ctrl.
        /// </summary>
        public static DragMode LookupDragModeFromMouseState(int vkFlags)
        {
            return DragModes[(int)DragSlotFromMouseState(vkFlags)];
        }

        static DragSlot DragSlotFromMouseState(int vkFlags)
        {
            int buttons = vkFlags & (LeftButton | RightButton | MiddleButton);
            bool control = (vkFlags & ControlKey) != 0;
            if (buttons == LeftButton)
            {
                return control ? DragSlot.LEFT_RIGHT_DRAG : DragSlot.PAN;
            }
            if (buttons == RightButton)
            {
                return DragSlot.RIGHT_DRAG;
            }
            if (buttons == (LeftButton | RightButton))
            {
                return DragSlot.LEFT_RIGHT_DRAG;
            }
            if (buttons == MiddleButton)
            {
                return DragSlot.CENTER_DRAG;
            }
            return DragSlot.NONE;
        }

        static ClickSlot ClickSlotFromMouseState(int vkFlags)
        {
            int buttons = vkFlags & (LeftButton | RightButton | MiddleButton);
            if (buttons == LeftButton && (vkFlags & (ShiftKey | ControlKey)) == 0)
            {
                return ClickSlot.ZOOM;
            }
            if (buttons == RightButton)
            {
                return ClickSlot.RIGHT_CLICK;
            }
            if (buttons == MiddleButton)
            {
                return ClickSlot.CENTER_CLICK;
            }
            if (buttons == (LeftButton | RightButton))
            {
                return ClickSlot.PAN;
            }
            return ClickSlot.NONE;
        }

        static int MouseState(MouseButtons buttons)
        {
            int flags = 0;
            if ((buttons & MouseButtons.Left) != 0) flags |= LeftButton;
            if ((buttons & MouseButtons.Right) != 0) flags |= RightButton;
            if ((buttons & MouseButtons.Middle) != 0) flags |= MiddleButton;
            if ((Control.ModifierKeys & Keys.Shift) != 0) flags |= ShiftKey;
            if ((Control.ModifierKeys & Keys.Control) != 0) flags |= ControlKey;
            return flags;
        }

        #endregion

        #region Member data

        protected IGraphicsRenderer _renderer;
        protected bool _sizeChanged = true;

        IDicomImageView _imageView;
        bool _hideOverlays;
        bool _isCinePlaying;

        // Mouse state while a button is down
        int _mouseState;
        Point _mouseDownPoint;
        Point _lastPoint;
        bool _buttonDown;
        bool _isDragging;
        DragMode _dragMode = DragMode.None;

        #endregion

        #region Construction

        /// <summary> Without a renderer the control draws through GDI+. </summary>
        public DicomImageControl(IGraphicsRenderer renderer = null)
        {
            _renderer = renderer ?? new GdiGraphicsRenderer();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Events

        public event DragOpHandler DragOpBeginning;
        public event DragOpHandler DragOpPerformed;
        public event DragOpHandler DragOpEnded;
        public event ClickHandler MouseClicked;
        public event EventHandler ImageViewChanged;

        #endregion

        #region Properties

        /// <summary> The view shown; setting it goes through SetImageView. </summary>
        public IDicomImageView ImageView
        {
            get { return _imageView; }
            set { SetImageView(value); }
        }

        public bool HideOverlays
        {
            get { return _hideOverlays; }
            set
            {
                if (_hideOverlays != value)
                {
                    _hideOverlays = value;
                    Invalidate();
                }
            }
        }

        public bool IsCinePlaying
        {
            get { return _isCinePlaying; }
            set { _isCinePlaying = value; }
        }

        /// <summary> True while a drag operation is under way. </summary>
        public bool IsDragging
        {
            get { return _isDragging; }
        }

        /// <summary>
        /// The part of the client area the view's source rectangle is shown in (the whole client
        /// area without a view); the image is laid out in the whole client area.
        /// </summary>
        public Rectangle ImageRectangle
        {
            get
            {
                Rectangle shown = ClientRectangle;
                if (_imageView != null)
                {
                    _imageView.CalculateDestinationClientRect(ClientRectangle, out shown, new ZoomProperties());
                }
                return shown;
            }
        }

        #endregion

        #region View

        /// <summary>
        /// Shows view (or nothing for null). The control repaints whenever the view asks for it.
        /// </summary>
        public void SetImageView(IDicomImageView view)
        {
            if (_imageView == view)
            {
                return;
            }
            if (_imageView != null)
            {
                _imageView.Redraw -= OnImageViewRedraw;
                _imageView.ZoomChanged -= OnImageViewRedraw;
                _imageView.Reload -= OnImageViewRedraw;
            }
            _imageView = view;
            if (_imageView != null)
            {
                _imageView.Redraw += OnImageViewRedraw;
                _imageView.ZoomChanged += OnImageViewRedraw;
                _imageView.Reload += OnImageViewRedraw;
            }
            _sizeChanged = true;

            EventHandler handler = ImageViewChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            Redraw();
        }

        void OnImageViewRedraw(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary> Repaints the control; may be called from any thread. </summary>
        public void Redraw()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(Invalidate));
                }
            }
            else
            {
                Invalidate();
            }
        }

        /// <summary> What the renderer needs to draw the view into this control. </summary>
        protected virtual RenderImageParameters GetRenderParams()
        {
            if (_imageView == null || !IsHandleCreated)
            {
                return new RenderImageParameters();
            }
            RenderImageParameters renderParams = new RenderImageParameters(Handle, ClientRectangle, _imageView, ClientRectangle);
            renderParams.DataReady = _imageView.DicomImage != null && _imageView.DicomImage.Model != null;
            renderParams.HideOverlays = _hideOverlays || DicomImageView.HideAllAnnotationsInAllViews;
            renderParams.IsCinePlaying = _isCinePlaying;
            renderParams.CursorPosition = PointToClient(Cursor.Position);
            renderParams.ScreenSize = Screen.FromControl(this).Bounds.Size;
            renderParams.RecommendedInterpolationLimit = renderParams.ScreenSize;
            return renderParams;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_imageView == null || _renderer == null)
            {
                e.Graphics.Clear(BackColor);
                base.OnPaint(e);
                return;
            }
            // The renderer draws the image and its overlays only: the rest is cleared to black
            // first, as the Direct3D renderer clears its surface, or what a panned or zoomed image
            // left behind stays around it.
            e.Graphics.Clear(Color.Black);
            _renderer.RenderDocumentImage(e.Graphics, GetRenderParams(), _sizeChanged);
            _sizeChanged = false;
            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            _sizeChanged = true;
            base.OnSizeChanged(e);
            Invalidate();
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Focused)
            {
                Focus();
            }
            // The state keeps every button pressed since the first one went down, so a chord
            // (left and right) is recognized even when the buttons do not go down together.
            _mouseState = _buttonDown ? _mouseState | MouseState(Control.MouseButtons) : MouseState(Control.MouseButtons);
            if (!_buttonDown)
            {
                _buttonDown = true;
                _mouseDownPoint = _lastPoint = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_buttonDown)
            {
                return;
            }

            if (!_isDragging)
            {
                if (Math.Abs(e.X - _mouseDownPoint.X) <= DragFudgeFactor && Math.Abs(e.Y - _mouseDownPoint.Y) <= DragFudgeFactor)
                {
                    return;
                }
                _dragMode = DragModes[(int)DragSlotFromMouseState(_mouseState)];
                if (_dragMode == DragMode.None)
                {
                    return;
                }
                _isDragging = true;
                Capture = true;
                FireDragOp(DragOpBeginning, new DragOpEventArgs(_dragMode, _mouseDownPoint, Point.Empty));
            }

            Point deltas = new Point(e.X - _lastPoint.X, e.Y - _lastPoint.Y);
            _lastPoint = e.Location;
            bool changed = PerformBuiltInDrag(deltas, e.Location);
            DragOpEventArgs args = new DragOpEventArgs(_dragMode, e.Location, deltas);
            FireDragOp(DragOpPerformed, args);
            if (changed || args.SomethingChanged)
            {
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_buttonDown)
            {
                return;
            }
            // The operation ends when the last button comes up.
            if (Control.MouseButtons != MouseButtons.None)
            {
                return;
            }
            _buttonDown = false;

            if (_isDragging)
            {
                _isDragging = false;
                Capture = false;
                DragOpEventArgs args = new DragOpEventArgs(_dragMode, e.Location, new Point(e.X - _lastPoint.X, e.Y - _lastPoint.Y));
                FireDragOp(DragOpEnded, args);
                _dragMode = DragMode.None;
                Invalidate();
                return;
            }

            ClickMode mode = ClickModes[(int)ClickSlotFromMouseState(_mouseState)];
            OnMouseClicked(new ClickEventArgs(mode, e.Location));
        }

        /// <summary> Raises MouseClicked; subclasses can handle a click first. </summary>
        protected virtual void OnMouseClicked(ClickEventArgs e)
        {
            ClickHandler handler = MouseClicked;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        void FireDragOp(DragOpHandler handler, DragOpEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Window/level, contrast, zoom and pan act on the view directly: window/level moves the
        /// center and width with the mouse, contrast only the width, zoom grows 1% per pixel moved
        /// up around the drag start, and pan moves the image with the mouse.
        /// </summary>
        bool PerformBuiltInDrag(Point deltas, Point location)
        {
            if (_imageView == null || (deltas.X == 0 && deltas.Y == 0))
            {
                return false;
            }
            switch (_dragMode)
            {
                case DragMode.WindowLevel:
                    _imageView.AdjustWindowLevel(deltas);
                    return true;
                case DragMode.ContrastDrag:
                    _imageView.AdjustWindowLevel(new Point(deltas.X, 0));
                    return true;
                case DragMode.Zoom:
                    _imageView.AdjustZoom(-deltas.Y / 100f, _mouseDownPoint);
                    return true;
                case DragMode.Pan:
                    _imageView.AdjustPan(deltas);
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && _imageView != null)
            {
                _imageView.Redraw -= OnImageViewRedraw;
                _imageView.ZoomChanged -= OnImageViewRedraw;
                _imageView.Reload -= OnImageViewRedraw;
                _imageView = null;
            }
            base.Dispose(disposing);
        }
    }
}
