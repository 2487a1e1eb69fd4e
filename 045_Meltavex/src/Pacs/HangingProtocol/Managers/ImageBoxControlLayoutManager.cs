/*
 * Lays out WinForms image box controls inside a client rectangle by turning each control's
 * fractional spatial position, multiplied by its spatial scale, into pixel bounds, and turns user
 * resizes back into fractions. Controls enter through AddImageBoxControl, which hooks their
 * sizing, resize and DataContext events. From then on, handlers either position a control from its
 * DataContext or save its current bounds into DataContext.SpatialPosition. When a control is
 * removed, its neighbours grow over the vacated area: first one neighbour that matches the whole
 * area, otherwise aligned neighbours one at a time. The shared _ignoreEvents flag stops bounds and
 * position changes made here from re-entering the handlers, and SuspendLayout/ResumeLayout put
 * positioning work off until later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Helpers;
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces;
using Meltavex.Common.ComponentModel;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Pacs.HangingProtocol.Managers
{
    #region Class: ImageBoxControlLayoutManager

    internal class ImageBoxControlLayoutManager : Model, IImageBoxControlLayoutManager
    {
        #region Interface: IDisposable

        /// <summary>
        /// Detaches every control before the lists are dropped: their events are unhooked and they
        /// are hidden, so none of them call back into the disposed manager. The Internal properties
        /// recreate empty lists if they are read again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AllControlsRemovedFromCollection();

                if (_maximizedControls != null)
                {
                    _maximizedControls.Clear();
                    _maximizedControls = null;
                }
                _imageBoxControls = null;
                _controlBeingResized = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Interface: IImageBoxControlLayoutManager

        /// <summary>
        /// Pixel area that all spatial fractions are scaled against. Setting an equal rectangle
        /// does nothing. A new rectangle first recomputes the docking compression ratios and then
        /// lays out every control, in that order.
        /// </summary>
        public Rectangle ClientRectangle
        {
            get { return _clientRect; }
            set
            {
                if (value == _clientRect)
                    return;

                _clientRect = value;
                CalculateDockingCompression();
                DoLayout();
            }
        }

        /// <summary>
        /// Returns the internal list itself rather than a snapshot, so callers see adds and removes
        /// as they happen.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ImageBoxControl> ImageBoxControls
        {
            get { return InternalImageBoxControls; }
        }

        public void AddImageBoxControl(ImageBoxControl ibc)
        {
            if (ibc == null)
                throw new ArgumentNullException("ibc");

            ImageBoxControlAdded(ibc);
        }

        /// <summary>
        /// Detaches the control and removes it from the list. Unless layout is suspended,
        /// neighbouring controls then grow over its old bounds, and every remaining control's
        /// spatial position is captured again.
        /// </summary>
        public void RemoveImageBoxControl(ImageBoxControl ibc)
        {
            if (ibc == null)
                throw new ArgumentNullException("ibc");

            ImageBoxControlRemoved(ibc);
        }

        /// <summary>
        /// Detaches and hides every control, then empties the list. Unlike RemoveImageBoxControl,
        /// no neighbour is stretched and no positions are recaptured afterwards.
        /// </summary>
        public void ClearImageBoxControls()
        {
            AllControlsRemovedFromCollection();
        }

        /// <summary>
        /// While both flags are set, the sizing, resize and SpatialPosition handlers return early,
        /// DoLayout does nothing, and DataContext swaps and removals skip positioning and capture.
        /// </summary>
        public void SuspendLayout()
        {
            _ignoreEvents = true;
            _layoutSuspeneded = true;
        }

        /// <summary>
        /// Clears both flags even if layout was never suspended. Passing true runs DoLayout at
        /// once, which places any control whose positioning was skipped while suspended.
        /// </summary>
        public void ResumeLayout(bool recalcLayout)
        {
            _ignoreEvents = false;
            _layoutSuspeneded = false;

            if (recalcLayout)
                DoLayout();
        }

        #endregion

        #region ImageBoxControl event handlers

        /// <summary>
        /// Runs before a control's DataContext is replaced. It unhooks the outgoing context and,
        /// unless layout is suspended, saves the control's current bounds into that outgoing
        /// context's SpatialPosition.
        /// </summary>
        private void OnImageBoxControlPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            var ibc = sender as ImageBoxControl;
            switch (e.PropertyName)
            {
                case "DataContext":
                {
                    if (ibc.DataContext != null)
                        DeinitializeImageBoxControlDataContext(ibc);
                }
                break;
            }
        }

        /// <summary>
        /// Runs after the replacement. It hooks the new context and, unless suspended, positions
        /// the control from it; a null new context is left unhooked.
        /// </summary>
        private void OnImageBoxControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ibc = sender as ImageBoxControl;
            switch (e.PropertyName)
            {
                case "DataContext":
                {
                    if (ibc.DataContext != null)
                        InitializeImageBoxControlDataContext(ibc);
                }
                break;
            }
        }

        /// <summary>
        /// Repositions a control when its DataContext reports a new SpatialPosition. Changes
        /// written by this class itself arrive while _ignoreEvents is set and are dropped, so
        /// capturing a position does not bounce back into a re-layout.
        /// </summary>
        private void OnImageBoxControlDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_ignoreEvents)
                return;

            // Find our ImageBoxControl
            var ibc = InternalImageBoxControls.SingleOrDefault(o => o.DataContext == sender);

            // SingleOrDefault requires at most one tracked control per DataContext. A null result
            // means the context belongs to no tracked control.
            if (ibc == null)
                return;

            switch (e.PropertyName)
            {
                case "SpatialPosition":
                {
                    SizeAndPositionControl(ibc);
                }
                break;
            }
        }

        /// <summary>
        /// Passes a user drag on a control's edge to ImageBoxControlSizing, unless the change comes
        /// from this class.
        /// </summary>
        private void OnImageBoxControlSizing(object sender, SizingEventArgs e)
        {
            if (_ignoreEvents)
                return;

            ImageBoxControlSizing(sender as ImageBoxControl, e);
        }

        /// <summary>
        /// A Resize ends one of three ways. For the control that was just dragged, every control's
        /// bounds are saved as fractions, because the sizing helper is handed the whole control
        /// list. A control leaving the maximized list has been restored, so docking scales are
        /// recomputed and it is placed from its stored fractions. A newly maximized control is only
        /// tracked, so its full-client bounds never overwrite its fractions. Any other resize is
        /// captured as it stands.
        /// </summary>
        private void OnImageBoxControlSized(object sender, EventArgs e)
        {
            if (_ignoreEvents)
                return;

            var ibc = sender as ImageBoxControl;

            if (ibc == _controlBeingResized)
            {
                _controlBeingResized = null;

                // Sometimes, control resize to be "invalid", but we don't want to persist this to the
                // SpatialPosition property, so we take the existing bounds of the ImageBoxControl, 
                // and use that in the spatial position calculation.
                foreach (ImageBoxControl control in InternalImageBoxControls)
                {
                    if (control.DataContext != null)
                        CaptureImageBoxControlSpatialPosition(control);
                }
            }
            else
            {
                if (InternalMaximizedControls.Contains(ibc))
                {
                    InternalMaximizedControls.Remove(ibc);

                    CompensateForDocking();

                    SizeAndPositionControl(ibc);
                }
                else if (ibc.Maximized)
                {
                    InternalMaximizedControls.Add(ibc);
                }
                else
                {
                    if (ibc.DataContext != null)
                        CaptureImageBoxControlSpatialPosition(ibc);
                }
            }
        }

        #endregion

        #region LightBox event handlers

        /// <summary>
        /// Re-lays out only when the series chooser moves to Right from Left or None, or to Left
        /// from Right or None. Other changes, such as Right to Right or any move to Top, just
        /// record the new style.
        /// </summary>
        public void OnDockingChanged(object sender, EventArgs e)
        {
            SeriesChooserDialog sc = sender as SeriesChooserDialog;
            if (sc != null)
            {
                if ((sc.DockingMode == DockStyle.Right && (_lastSeriesChooserDockStyle == DockStyle.Left || _lastSeriesChooserDockStyle == DockStyle.None)) ||
                    (sc.DockingMode == DockStyle.Left && (_lastSeriesChooserDockStyle == DockStyle.Right || _lastSeriesChooserDockStyle == DockStyle.None)))
                {
                    CalculateDockingCompression();
                    DoLayout();
                }
                _lastSeriesChooserDockStyle = sc.DockingMode;
            }
        }

        #endregion

        #region Protected/Private Instance Methods

        /// <summary>
        /// Hands the docking helper the first control's parent and LightBox, together with the
        /// monitors and the client area. With no controls, both the parent and the LightBox are
        /// passed as null.
        /// </summary>
        private void CalculateDockingCompression()
        {
            // Grab anyone to get their parent LightBox.
            var ibc     = InternalImageBoxControls.FirstOrDefault();
            LightBox lb = null;
            Control cp  = null;

            if (ibc != null)
            {
                lb = ibc.ParentLightBox;
                cp = ibc.Parent;
            }

            _imageBoxDockingHelper.CalculateCompressionRatioForScreens(cp, lb, DisplayMonitorList, _clientRect);
        }

        /// <summary>
        /// Has the docking helper compute spatial scales for all tracked controls against the
        /// client area and the monitors. The LightBox passed is null when the list is empty.
        /// </summary>
        private void CompensateForDocking()
        {
            // Grab anyone to get their parent LightBox.
            var ibc = InternalImageBoxControls.FirstOrDefault();
            LightBox lb = null;

            if (ibc != null)
            {
                lb = ibc.ParentLightBox;
            }

            _imageBoxDockingHelper.CalculateSpatialScaleForImageBoxControls(InternalImageBoxControls.Cast<ISpatiallyPositionable>().ToList(), lb, _clientRect, DisplayMonitorList);
        }

        #endregion

        #region ImageBoxControl methods

        /// <summary>
        /// Hooks the control's four events, positions it from its DataContext unless layout is
        /// suspended, records it if maximized, and shows it. DeinitializeImageBoxControl undoes
        /// each of these steps.
        /// </summary>
        private void InitializeImageBoxControl(ImageBoxControl ibc)
        {
            ibc.Sizing += OnImageBoxControlSizing;
            ibc.Resize += OnImageBoxControlSized;
            ibc.PropertyChanging += OnImageBoxControlPropertyChanging;
            ibc.PropertyChanged += OnImageBoxControlPropertyChanged;

            // Subscribe to changes only in the DataContext
            if (ibc.DataContext != null)
                InitializeImageBoxControlDataContext(ibc);

            // Keep track of maximized ImageBoxControls
            if (ibc.Maximized)
                InternalMaximizedControls.Add(ibc);

            ibc.Visible = true;
        }

        private void DeinitializeImageBoxControl(ImageBoxControl ibc)
        {
            ibc.Sizing -= OnImageBoxControlSizing;
            ibc.Resize -= OnImageBoxControlSized;
            ibc.PropertyChanging -= OnImageBoxControlPropertyChanging;
            ibc.PropertyChanged -= OnImageBoxControlPropertyChanged;

            // Unsubscribe from changes in the DataContext
            if (ibc.DataContext != null)
                DeinitializeImageBoxControlDataContext(ibc);

            // Keep track of maximized ImageBoxControls
            InternalMaximizedControls.Remove(ibc);

            // The control is only hidden here; it is not disposed.
            ibc.Visible = false;
        }

        private void InitializeImageBoxControlDataContext(ImageBoxControl ibc)
        {
            if (false == _layoutSuspeneded)
                SizeAndPositionControl(ibc);

            ibc.DataContext.PropertyChanged += OnImageBoxControlDataContextPropertyChanged;
        }

        /// <summary>
        /// Unsubscribes before capturing, and _ignoreEvents also guards the write. Either way,
        /// storing SpatialPosition here cannot trigger a reposition of this same control.
        /// </summary>
        private void DeinitializeImageBoxControlDataContext(ImageBoxControl ibc)
        {
            ibc.DataContext.PropertyChanged -= OnImageBoxControlDataContextPropertyChanged;

            if (false == _layoutSuspeneded)
                CaptureImageBoxControlSpatialPosition(ibc);
        }

        private void ImageBoxControlAdded(ImageBoxControl ibc)
        {
            InternalImageBoxControls.Add(ibc);
            InitializeImageBoxControl(ibc);
        }

        /// <summary>
        /// Order matters. Deinitializing first saves the closing control's own bounds. Removing it
        /// before AdjustRemainingControls means the Count()==1 check sees only the survivors. The
        /// final loop then stores the stretched neighbours' new bounds as fractions.
        /// </summary>
        private void ImageBoxControlRemoved(ImageBoxControl ibc)
        {
            DeinitializeImageBoxControl(ibc);

            InternalImageBoxControls.Remove(ibc);

            if (_layoutSuspeneded)
                return;

            AdjustRemainingControls(ibc);

            foreach (ImageBoxControl control in InternalImageBoxControls)
                if (control.DataContext != null)
                    CaptureImageBoxControlSpatialPosition(control);
        }

        private void AllControlsRemovedFromCollection()
        {
            foreach (ImageBoxControl control in InternalImageBoxControls)
                DeinitializeImageBoxControl(control);
            
            InternalImageBoxControls.Clear();
        }

        private void SizeAndPositionControl(ImageBoxControl ibc)
        {
            SizeAndPositionControl(ibc, ClientRectangle);
        }

        /// <summary>
        /// Multiplies each SpatialPosition component by the matching SpatialScale component and
        /// scales the result to containerSize, rounding halves away from zero. Example: a 1000x800
        /// client with position (0.5, 0, 0.5, 1) and a scale of 1 on every component gives left
        /// 500, top 0, width 500, height 800. ibc.DataContext must be set. Maximized controls are
        /// skipped because DoLayout gives them the whole client.
        /// </summary>
        private void SizeAndPositionControl(ImageBoxControl ibc, Rectangle containerSize)
        {
            if (ibc.Maximized)
                return;

            var spatialRect = new RectangleF
            {
                X = ibc.DataContext.SpatialPosition.X * ibc.DataContext.SpatialScale.X,
                Y = ibc.DataContext.SpatialPosition.Y * ibc.DataContext.SpatialScale.Y,
                Width = ibc.DataContext.SpatialPosition.Width * ibc.DataContext.SpatialScale.Width,
                Height = ibc.DataContext.SpatialPosition.Height * ibc.DataContext.SpatialScale.Height
            };

            var left = Math.Round(containerSize.Width * spatialRect.X, MidpointRounding.AwayFromZero);
            var top = Math.Round(containerSize.Height * spatialRect.Y, MidpointRounding.AwayFromZero);
            var width = Math.Round(containerSize.Width * spatialRect.Width, MidpointRounding.AwayFromZero);
            var height = Math.Round(containerSize.Height * spatialRect.Height, MidpointRounding.AwayFromZero);

            var rect = new Rectangle
            {
                X = (int) left,
                Y = (int) top,
                Width = (int) width,
                Height = (int) height
            };

            // Fix out-of-parent sizing
            int right = rect.X + rect.Width;
            int bottom = rect.Y + rect.Height;

            // Only width and height are trimmed; X and Y are kept. Example: with the client's
            // right edge at 1000, a rect at X 600 with width 401 ends at 1001, so its width
            // becomes 400.
            if (right > ClientRectangle.Right)
            {
                rect.Width -= (right - ClientRectangle.Right);
            }
            if (bottom > ClientRectangle.Bottom)
            {
                rect.Height -= (bottom - ClientRectangle.Bottom);
            }

            // Setting Bounds raises Resize. The flag makes OnImageBoxControlSized skip it, so this
            // pixel placement is not captured back into SpatialPosition.
            _ignoreEvents = true;
            ibc.Bounds = rect;
            _ignoreEvents = false;
        }
        #region Control layout after closure adjustment

        /// <summary>
        /// Receives the removed control, whose Bounds still give the vacated area. With one
        /// survivor, that control takes the whole client area. With none left, no neighbours are
        /// found and nothing moves. Otherwise the sorted adjacent controls are first offered as a
        /// single full replacement, then grown one by one, each shrinking the hole.
        /// </summary>
        private void AdjustRemainingControls(ImageBoxControl closedControl)
        {
            // Special case: no controls left to stretch and fill

            if (InternalImageBoxControls.Count() == 1)
            {
                InternalImageBoxControls.ElementAt(0).Bounds = ClientRectangle;
                return;
            }

            var hole = closedControl.Bounds;

            var adjacentControls = GetAdjacentControls(hole, InternalImageBoxControls);
            adjacentControls = SortControls(adjacentControls);

            // Check if there exists a control for which when we expand it, the area of 
            // the control we've just closed is completely filled with this control.
            if (FillHoleWithSingleControl(adjacentControls, hole) == false)
            {
                // Cycle through each control one by one.  At each controle, spatially expand it 
                // over the 'hole', then reduce the hole to what is left.
                foreach (ImageBoxControl control in adjacentControls)
                {
                    hole = SpanHoleWithControl(control, hole);

                    // Check if the 'hole' has shrunk completely shut.  This means all open spaces 
                    // are filled.
                    if (hole.IsEmpty)
                        return;
                }
            }
        }

        /// <summary>
        /// Picks controls that share an edge with bounds, within the pixel tolerance. A control
        /// qualifies when its left or right edge touches the opposite side of bounds and its top or
        /// bottom lies inside bounds' vertical span. The top/bottom version of this test runs only
        /// when no side edge touched. Contact at a corner alone is excluded. Example: for bounds
        /// (0,0,500,800), a control at (500,0,500,400) has Left 500 equal to bounds.Right and Top 0
        /// within 0..800, so it is picked.
        /// </summary>
        private IEnumerable<ImageBoxControl> GetAdjacentControls(Rectangle bounds, System.Collections.Generic.IEnumerable<ImageBoxControl> controls)
        {
            var selectedControls = new System.Collections.Generic.List<ImageBoxControl>();
            foreach (ImageBoxControl control in controls)
            {
                // We don't want to mess with exactly overlapping rectangles.
                var intersects = false;
                if (ValuesEqualOrWithinTolerance(control.Left, bounds.Right) || ValuesEqualOrWithinTolerance(control.Right, bounds.Left))
                {
                    if (((control.Top >= bounds.Top && control.Top <= bounds.Bottom) ||
                         (control.Bottom <= bounds.Bottom && control.Bottom >= bounds.Top)) && 
                        (control.Top != bounds.Bottom && control.Bottom != bounds.Top))
                    {
                        intersects = true;
                    }
                }
                else if (ValuesEqualOrWithinTolerance(control.Top, bounds.Bottom) || ValuesEqualOrWithinTolerance(control.Bottom, bounds.Top))
                {
                    if (
                        ((control.Left >= bounds.Left && control.Left <= bounds.Right) ||
                         (control.Right <= bounds.Right && control.Right >= bounds.Left)) &&
                        (control.Left != bounds.Right && control.Right != bounds.Left))
                    {
                        intersects = true;
                    }
                }

                if (intersects)
                    selectedControls.Add(control);
            }

            return selectedControls;
        }

        /// <summary>
        /// Each control is inserted before the first already placed control that it is both
        /// at-or-above and at-or-left of, or appended if there is none. Example: A (top 0, left
        /// 500), then B (top 400, left 500) is appended after A, then C (top 0, left 0) goes first,
        /// giving C, A, B.
        /// </summary>
        private IEnumerable<ImageBoxControl> SortControls(IEnumerable<ImageBoxControl> controls)
        {
            var sortedControls = new System.Collections.Generic.List<ImageBoxControl>();

            foreach (ImageBoxControl control in controls)
            {
                if (sortedControls.Count == 0)
                {
                    sortedControls.Add(control);
                }
                else
                {
                    bool isInserted = false;
                    for (int i = 0; i < sortedControls.Count; i++)
                    {
                        if (control.Top <= sortedControls[i].Top && control.Left <= sortedControls[i].Left)
                        {
                            sortedControls.Insert(i, control);

                            isInserted = true;
                            break;
                        }
                    }

                    if (isInserted == false)
                    {
                        sortedControls.Add(control);
                    }
                }
            }

            return sortedControls;
        }

        /// <summary>
        /// Looks for one neighbour whose edge facing the hole spans it exactly: the same left and
        /// right for a neighbour above or below, the same top and bottom for one beside it. Growing
        /// that neighbour covers the whole hole. When the client is taller than wide, a neighbour
        /// beside the hole is preferred; otherwise one above or below. The first in sorted order
        /// wins. Returns true once a control has been resized.
        /// </summary>
        private bool FillHoleWithSingleControl(IEnumerable<ImageBoxControl> adjacentControls, Rectangle holeBounds)
        {
            ImageBoxControl selectedControl = null;

            var adjacentControlsInColumns = new System.Collections.Generic.List<ImageBoxControl>();

            foreach (ImageBoxControl control in adjacentControls)
            {
                switch (GetResizingEdge(control, holeBounds))
                {
                    case SizingEdge.Top:
                    case SizingEdge.Bottom:
                        {
                            if (ValuesEqualOrWithinTolerance(control.Left, holeBounds.Left) && ValuesEqualOrWithinTolerance(control.Right, holeBounds.Right))
                            {
                                adjacentControlsInColumns.Add(control);
                            }
                        }
                        break;

                    case SizingEdge.Left:
                    case SizingEdge.Right:
                        {
                            if (ValuesEqualOrWithinTolerance(control.Top, holeBounds.Top) && ValuesEqualOrWithinTolerance(control.Bottom, holeBounds.Bottom))
                            {
                                adjacentControlsInColumns.Add(control);
                            }
                        }
                        break;
                }
            }

            if (adjacentControlsInColumns.Count > 0)
            {
                var sortedControls = SortControls(adjacentControlsInColumns);

                if (ClientRectangle.Height > ClientRectangle.Width)
                {
                    foreach (ImageBoxControl control in sortedControls)
                    {
                        SizingEdge direction = GetResizingEdge(control, holeBounds);
                        if (direction == SizingEdge.Left || direction == SizingEdge.Right)
                        {
                            selectedControl = control;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (ImageBoxControl control in sortedControls)
                    {
                        SizingEdge direction = GetResizingEdge(control, holeBounds);
                        if (direction == SizingEdge.Top || direction == SizingEdge.Bottom)
                        {
                            selectedControl = control;
                            break;
                        }
                    }
                }

                // In order to cover situations which we miss above, we just use first matching control.
                if (selectedControl == null)
                {
                    selectedControl = sortedControls.ElementAt(0);
                }
            }

            // Move selected control so that it occupies the hole
            if (selectedControl != null)
            {
                // _ignoreEvents stops this Resize from being captured here; RemoveImageBoxControl
                // captures every position afterwards.
                var desiredBounds = GetDesiredRect(selectedControl, GetResizingEdge(selectedControl, holeBounds), holeBounds);

                _ignoreEvents = true;
                selectedControl.Bounds = desiredBounds;
                _ignoreEvents = false;
            }

            return (selectedControl != null);
        }

        /// <summary>
        /// Names the side of the control that faces bounds, within tolerance, checking Left, Right,
        /// Top, Bottom in that order; the first match wins. Example: a control whose Left is 500
        /// beside a hole whose Right is 500 gives Left, so it grows leftwards. None means no edge
        /// touches.
        /// </summary>
        private SizingEdge GetResizingEdge(ImageBoxControl control, Rectangle bounds)
        {
            var resizingEdge = SizingEdge.None;

            if (ValuesEqualOrWithinTolerance(control.Left, bounds.Right))
                resizingEdge = SizingEdge.Left;
            else if (ValuesEqualOrWithinTolerance(control.Right, bounds.Left))
                resizingEdge = SizingEdge.Right;
            else if (ValuesEqualOrWithinTolerance(control.Top, bounds.Bottom))
                resizingEdge = SizingEdge.Top;
            else if (ValuesEqualOrWithinTolerance(control.Bottom, bounds.Top))
                resizingEdge = SizingEdge.Bottom;

            return resizingEdge;
        }

        /// <summary>
        /// Example: control (500,400,500,400), hole (500,0,500,400) and edge Top give
        /// (500,0,500,800), since the origin moves to the hole's Y and the height grows by the
        /// hole's height. Any other edge value leaves an empty Rectangle.
        /// </summary>
        private Rectangle GetDesiredRect(ImageBoxControl control, SizingEdge edge, Rectangle bounds)
        {
            var desiredBounds = new Rectangle();
            switch (edge)
            {
                case SizingEdge.Top:
                    {
                        // Span up to take up the hole's bounds.
                        desiredBounds = new Rectangle(control.Bounds.X, bounds.Y, control.Width, control.Height + bounds.Height);
                        break;
                    }

                case SizingEdge.Bottom:
                    {
                        // Preserve current position, but span down to take up the hole's bounds.
                        desiredBounds = new Rectangle(control.Bounds.X, control.Bounds.Y, control.Width, control.Height + bounds.Height);
                        break;
                    }

                case SizingEdge.Left:
                    {
                        // Span left to take up the hole's bounds.
                        desiredBounds = new Rectangle(bounds.X, control.Bounds.Y, control.Width + bounds.Width, control.Height);
                        break;
                    }

                case SizingEdge.Right:
                    {
                        // Preserve current position, but span right to take up the hole's bounds.
                        desiredBounds = new Rectangle(control.Bounds.X, control.Bounds.Y, control.Width + bounds.Width, control.Height);
                        break;
                    }
            }

            return desiredBounds;
        }

        /// <summary>
        /// Grows the control over part of the hole only when it lines up with one end of the hole
        /// and does not overhang it on that axis, then returns what is still uncovered. Example:
        /// hole (0,0,1000,400) and a control below it at (0,400,500,400). The edge is Top, Left
        /// matches and Right 500 &lt;= 1000, so the control becomes (0,0,500,800) and the hole
        /// shrinks to (500,0,500,400). With no resize, the hole is returned unchanged.
        /// </summary>
        private Rectangle SpanHoleWithControl(ImageBoxControl control, Rectangle holeBounds)
        {
            var updatedBounds = holeBounds;

            var resizeEdge = GetResizingEdge(control, holeBounds);
            var doResize = false;
            switch (resizeEdge)
            {
                case SizingEdge.Top:
                case SizingEdge.Bottom:
                    {
                        // Make sure the control is fully aligned with the bounds hole before
                        // resizing it to fix.
                        if ((ValuesEqualOrWithinTolerance(control.Left, holeBounds.Left) && control.Right <= holeBounds.Right) ||
                            (ValuesEqualOrWithinTolerance(control.Right, holeBounds.Right) && control.Left > holeBounds.Left))
                        {
                            doResize = true;
                        }
                    }
                    break;

                case SizingEdge.Left:
                case SizingEdge.Right:
                    {
                        // Make sure the control is fully aligned with the bounds hole before
                        // resizing it to fix.
                        if ((ValuesEqualOrWithinTolerance(control.Top, holeBounds.Top) && control.Bottom <= holeBounds.Bottom) ||
                            (ValuesEqualOrWithinTolerance(control.Bottom, holeBounds.Bottom) && control.Top > holeBounds.Top))
                        {
                            doResize = true;
                        }
                    }
                    break;
            }

            if (doResize)
            {
                // Calculate new rect
                var desiredRect = GetDesiredRect(control, resizeEdge, holeBounds);

                _ignoreEvents = true;
                control.Bounds = desiredRect;
                _ignoreEvents = false;

                // The hole gets smaller as this control eats part of it.
                switch (resizeEdge)
                {
                    case SizingEdge.Bottom:
                    case SizingEdge.Top:
                        {
                            // control.Width is unchanged by Top/Bottom growth. When the control
                            // sits at the hole's right end, X stays and only the width shrinks.
                            updatedBounds.Width = holeBounds.Width - control.Width;

                            // Control located on the left side of hole
                            if (control.Left == holeBounds.Left)
                                updatedBounds.X = control.Right;
                        }
                        break;

                    case SizingEdge.Left:
                    case SizingEdge.Right:
                        {
                            // Same reduction on the vertical axis; a control at the hole's bottom
                            // end leaves Y as it is.
                            updatedBounds.Height = holeBounds.Height - control.Height;

                            // Control located on the top of hole
                            if (control.Top == holeBounds.Top)
                                updatedBounds.Y = control.Bottom;
                        }
                        break;
                }

                // If the intersection between hole and control is completely equal to the hole area then 
                // we know that the control is equal to the hole and we can therefore zero out the hole.

                Rectangle itx = Rectangle.Intersect(control.Bounds, holeBounds);

                // The all-zero rectangle reports IsEmpty, which ends the loop in
                // AdjustRemainingControls.
                if (itx.X == holeBounds.X &&
                    itx.Y == holeBounds.Y &&
                    itx.Width == holeBounds.Width &&
                    itx.Height == holeBounds.Height)
                {
                    updatedBounds.X = 0;
                    updatedBounds.Y = 0;
                    updatedBounds.Width = 0;
                    updatedBounds.Height = 0;
                }
            }

            return updatedBounds;
        }
        #endregion
        /// <summary>
        /// Handles a live edge drag. The proposed rectangle in e arrives in screen coordinates and
        /// is converted to the parent's client coordinates for the sizing helper. The helper is
        /// also given every control, the client area and this control's minimum height and width.
        /// The bounds actually applied go back into e.Rectangle in screen coordinates. The direct
        /// call to OnImageBoxControlSized, with _controlBeingResized still set, then saves every
        /// control's fractions.
        /// </summary>
        private void ImageBoxControlSizing(ImageBoxControl ibc, SizingEventArgs e)
        {
            uint imageBoxMinimumHeight = ibc.MinimumHeight;
            uint imageBoxMinimumWidth = ibc.MinimumWidth;

            _controlBeingResized = ibc;

            Rectangle sizingRect = new Rectangle(ibc.Parent.PointToClient(e.Rectangle.Location), e.Rectangle.Size);

            _ignoreEvents = true;
            _imageBoxSizingHelper.ResizeControl(_controlBeingResized, InternalImageBoxControls.Cast<Control>().ToList(), sizingRect, e.SizingEdge, ClientRectangle, imageBoxMinimumHeight, imageBoxMinimumWidth);
            _ignoreEvents = false;

            sizingRect = new Rectangle(ibc.Parent.PointToScreen(ibc.Bounds.Location), ibc.Bounds.Size);

            e.Rectangle = sizingRect;

            OnImageBoxControlSized(ibc, e);
        }

        /// <summary>
        /// Stores the control's bounds as fractions of the client size. Example: left 250 and width
        /// 250 in a 1000-wide client give X 0.25 and Width 0.25. When the docking helper allows
        /// compensation, X and Width are multiplied by the helper's inverse scale for this control,
        /// while Y and Height stay plain fractions. A zero-sized client yields infinite or NaN
        /// fractions, because float division does not throw.
        /// </summary>
        private void CaptureImageBoxControlSpatialPosition(ImageBoxControl ibc)
        {
            float containerWidth, containerHeight;

            containerWidth = ClientRectangle.Width;
            containerHeight = ClientRectangle.Height;

            RectangleF spatialRect;

            if (!_imageBoxDockingHelper.CanRunDockCompensationAlgorithm(InternalImageBoxControls.Cast<ISpatiallyPositionable>().ToList(), ClientRectangle, DisplayMonitorList))
            {
                spatialRect = new RectangleF
                {
                    X = ibc.Left/containerWidth,
                    Y = ibc.Top/containerHeight,
                    Width = ibc.Width/containerWidth,
                    Height = ibc.Height/containerHeight

                };
            }
            else
            {
                var spatialScaleRatio = _imageBoxDockingHelper.GetInverseScalingForImageBox(ibc);

                // All rects must use either the actual container's width or compensated container width in its
                // calculation, otherwise we loses the quality of this algorithm.
                spatialRect = new RectangleF
                {
                    X = (ibc.Left/containerWidth)*spatialScaleRatio.X,
                    Y = ibc.Top/containerHeight,
                    Width = (ibc.Width/containerWidth)*spatialScaleRatio.Width,
                    Height = ibc.Height/containerHeight
                };
            }

            // Stops the SpatialPosition change from re-running SizeAndPositionControl through the
            // DataContext handler.
            _ignoreEvents = true;
            ibc.DataContext.SpatialPosition = spatialRect;
            _ignoreEvents = false;
        }

        /// <summary>
        /// Full relayout, skipped while suspended. Redrawing of the first control's parent is
        /// switched off with WM_SETREDRAW while bounds change, so intermediate states are not
        /// painted, and is restored with a Refresh at the end. In between, maximized controls fill
        /// the client, docking scales are recomputed, and every control with a DataContext is
        /// placed from its fractions.
        /// </summary>
        private void DoLayout()
        {
            if (_layoutSuspeneded)
                return;

            _ignoreEvents = true;

            Control parent = null;
            if (InternalImageBoxControls.Count > 0)
            {
                parent = InternalImageBoxControls[0].Parent;
            }

            // Stop redrawing while we resize and position things
            if (parent != null)
            {
                SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
            }

            // Maximized control positions don't depend on other controls.
            foreach (ImageBoxControl ibc in InternalMaximizedControls)
                ibc.Bounds = ClientRectangle;

            // Attempt compensation for docking (ONLY works for left and right dockings)
            CompensateForDocking();

            // Maintain the spatial positions of the controls after resize
            foreach (ImageBoxControl ibc in InternalImageBoxControls)
            {
                if (ibc.DataContext != null)
                    SizeAndPositionControl(ibc);
            }

            if (parent != null)
            {
                // Restore redraw
                SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
                parent.Refresh();
            }

            _ignoreEvents = false;
        }

        /// <summary>
        /// Compares pixel positions within ControlProximityMarginOfError. Example with the 5-pixel
        /// margin: 103 against 100 passes, 106 against 100 does not.
        /// </summary>
        private bool ValuesEqualOrWithinTolerance(int val1, int val2)
        {
            return Math.Abs(val1 - val2) <= ControlProximityMarginOfError;
        }

        #endregion

        #region DLLImport methods for handling the repainting (keep flicker down)

        /// <summary>
        /// Win32 message that turns a window's redrawing off (wParam false) or back on (wParam
        /// true).
        /// </summary>
        private const int WM_SETREDRAW = 0x000B;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        #endregion

        #region Private fields

        /// <summary>
        /// Indicates whether we ignore all events (for resizing controls 
        /// internally)
        /// </summary>
        private bool _ignoreEvents;

        /// <summary>
        /// Performs the drag resizing requested in ImageBoxControlSizing.
        /// </summary>
        private readonly ImageBoxControlSizingHelper _imageBoxSizingHelper = new ImageBoxControlSizingHelper();
        /// <summary>
        /// Supplies compression ratios, spatial scales and inverse scaling. Its
        /// CanRunDockCompensationAlgorithm decides which formula
        /// CaptureImageBoxControlSpatialPosition uses.
        /// </summary>
        private readonly ImageBoxControlDockingCompensationHelper _imageBoxDockingHelper = new ImageBoxControlDockingCompensationHelper();

        /// <summary>
        /// Last DockStyle seen from the series chooser; it starts as DockStyle.None, the enum's
        /// default value.
        /// </summary>
        private DockStyle _lastSeriesChooserDockStyle;

        /// <summary>
        /// Set by SuspendLayout and cleared by ResumeLayout. While true, positioning and capturing
        /// are skipped and DoLayout returns at once.
        /// </summary>
        private bool _layoutSuspeneded;

        /// <summary>
        /// Backing field for ClientRectangle; every pixel-to-fraction conversion in both directions
        /// uses it.
        /// </summary>
        private Rectangle _clientRect;

        /// <summary>
        /// Control under a user drag. It is set in ImageBoxControlSizing and cleared by the next
        /// OnImageBoxControlSized for that control, which then captures every control's fractions.
        /// </summary>
        private ImageBoxControl _controlBeingResized;
        /// <summary>
        /// Both lists are created on first use by the Internal properties below and set to null on
        /// dispose.
        /// </summary>
        private System.Collections.Generic.IList<ImageBoxControl> _imageBoxControls;
        /// <summary>
        /// Tracks maximized controls so DoLayout can give them the whole client, and so a later
        /// Resize can tell a restore apart from an ordinary resize.
        /// </summary>
        private System.Collections.Generic.IList<ImageBoxControl> _maximizedControls;

        #endregion

        #region Private helper methods

        /// <summary>
        /// Read from the main form's DICOM viewer on every access; it feeds all docking helper
        /// calls.
        /// </summary>
        protected System.Collections.Generic.List<DisplayMonitor> DisplayMonitorList
        {
            get { return App.Instance.MainForm.DicomViewer.DisplayMonitors; }
        }

        private System.Collections.Generic.IList<ImageBoxControl> InternalImageBoxControls
        {
            get
            {
                if (_imageBoxControls == null)
                    _imageBoxControls = new System.Collections.Generic.List<ImageBoxControl>();

                return _imageBoxControls;
            }
        }

        private System.Collections.Generic.IList<ImageBoxControl> InternalMaximizedControls
        {
            get
            {
                if (_maximizedControls == null)
                    _maximizedControls = new System.Collections.Generic.List<ImageBoxControl>();

                return _maximizedControls;
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// The margin of error for simiraties in pixel position/size for comparison
        /// </summary>
        private static readonly uint ControlProximityMarginOfError = 5;

        #endregion
    }

    #endregion
}
