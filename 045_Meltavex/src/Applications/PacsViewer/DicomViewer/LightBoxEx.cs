using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;
using System.Diagnostics.Contracts;
using Meltavex.Pacs.HangingProtocolStudyPresenter;
using System.ComponentModel;
using System.Collections;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    sealed class MouseWheelMessageFilter : IMessageFilter
    {
        private DicomViewer _dicomViewer;

        public MouseWheelMessageFilter(DicomViewer dicomViewer)
        {
            _dicomViewer = dicomViewer;
        }

        [Pure]
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int WM_MOUSEWHEEL = 0x20a;

            if (m.Msg == WM_MOUSEWHEEL)
            {
                // The wheel delta is the signed high word of WParam. Casting to short keeps the
                // sign, so scrolling down gives a negative value.
                short wheelDelta = (short)(m.WParam.ToInt64() >> 16);
                if (_dicomViewer != null && Globals.IsStudyFormActive)
                {
                    var point = Cursor.Position;
                    LightBox lightBox = _dicomViewer.GetLightBoxAtPoint(point);
                    if (lightBox != null)
                    {
                        // The cursor position is in screen coordinates, so it has to be converted
                        // to the lightbox's client space before hit-testing its child controls.
                        Meltavex.Pacs.HangingProtocol.ImageBoxControl imageBoxControl = lightBox.GetChildAtPoint(lightBox.PointToClient(point));
                        if (imageBoxControl != null)
                        {
                            imageBoxControl.ProcessMouseWheel(wheelDelta);
                        }
                    }
                }
            }

            // Returning false lets the message go on to its normal target, so the image under the
            // cursor scrolls in addition to the focused control getting the message.
            return false; // allow the message to get routed to the destination
        }
    }

    public sealed class LightBoxLayoutManager : CollectionEx<LightBox>, IDisposable
    {
        /// <summary>
        /// Compares studies within lightboxes to find the lightbox containing the most recent study.
        /// </summary>
        public class LightBoxDocumentDateDescComparer : IComparer
        {
            public LightBoxDocumentDateDescComparer()
            {
            }

            public int Compare(object x, object y)
            {
                DateTime dateX = DateTime.MinValue;
                DateTime dateY = DateTime.MinValue;
                StudyDocumentViewModel[] studiesX = ((LightBox)x).Studies;
                StudyDocumentViewModel[] studiesY = ((LightBox)y).Studies;

                foreach (StudyDocumentViewModel document in studiesX)
                {
                    if (document != null)
                    {
                        if (document.Model.DocumentData.StudyDate.CompareTo(dateX) > 0)
                        {
                            dateX = document.Model.DocumentData.StudyDate;
                        }
                    }
                }

                foreach (StudyDocumentViewModel document in studiesY)
                {
                    if (document != null)
                    {
                        if (document.Model.DocumentData.StudyDate.CompareTo(dateY) > 0)
                        {
                            dateY = document.Model.DocumentData.StudyDate;
                        }
                    }
                }

                // The arguments are swapped here, which sorts in descending order: the lightbox
                // whose newest study is most recent comes first. A lightbox with no non-null
                // studies keeps DateTime.MinValue and sorts last.
                return dateY.CompareTo(dateX);
            }
        }

        private LightBox _activeLightBox;
        private DisplayMonitors _enabledMonitors;
        private bool _suspendLayout;

        // The _formHistory contains the last form first and the first form last
        // It is synchronized with other activities
        private List<LightBox> _formHistory = new List<LightBox>();
        private bool _keepSorted = true; // Typically only false in EP. This is because an RF Image may be first in the windows list but a fluoro image is really more important than an RF image.
        private object _collectionLock = new object();

        private LightBox _sizingLightBox;
        private LightBox _sizingAdjacentLightBox;

        public LightBoxLayoutManager()
        {
        }

        // Return first in the history if the ActiveLightbox is null: getter
        public LightBox ActiveLightBox
        {
            get
            {
                // A null active lightbox is replaced lazily by the first item in the collection.
                // Setting it this way also runs ActivateMe on that item.
                if (_activeLightBox == null)
                {
                    if (MostRecentLightBoxAdded != null)
                    {
                        ActiveLightBox = MostRecentLightBoxAdded;
                    }
                }

                return _activeLightBox;
            }
            set
            {
                // Deactivate and activate run only when the value actually changes, so assigning
                // the same lightbox again has no side effects.
                if (value != _activeLightBox)
                {
                    // Deactivate the old form
                    // (Note: it might be null)
                    if (_activeLightBox != null)
                    {
                        _activeLightBox.DeactivateMe();
                    }

                    _activeLightBox = value;

                    // Activate the new form
                    // some forms (from recall study) are null
                    if (_activeLightBox != null)
                    {
                        _activeLightBox.ActivateMe();
                    }
                }
            }
        }

        public DisplayMonitors EnabledMonitors
        {
            get
            {
                return _enabledMonitors;
            }
            set
            {
                _enabledMonitors = value;
                PositionLightBoxes();
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether lightboxes are kept sorted based upon the most
        /// recent study date of its contained studies.
        /// </summary>
        /// <remarks>
        /// A study's date is calculated by the StudyDate specified in the DICOM header.
        /// </remarks>
        public bool KeepSorted
        {
            get
            {
                return _keepSorted;
            }
            set
            {
                _keepSorted = value;

                if (_keepSorted)
                {
                    SortLightBoxCollection();
                    PositionLightBoxes();
                }
            }
        }

        // Return the FormWindowState of the group
        // This is the state of the first form UNLESS we are currently dealing with an autohide
        // if all forms are minimized, the state of the first form might not represent the sensible state for a setter
        // so set will knock the other forms out of the minimized state also
        public FormWindowState WindowState
        {
            get
            {
                FormWindowState windowState = FormWindowState.Normal;

                if (Count > 0)
                {
                    windowState = this[0].WindowState;
                }

                return windowState;
            }
            set
            {
                // The comparison reads the first item's state. If that item already matches, the
                // other items are left unchanged even if their states differ.
                if (WindowState != value)
                {
                    // ToList takes a snapshot under the lock, so changing a window's state cannot
                    // alter the collection while it is being enumerated.
                    foreach (LightBox form in ToList())
                    {
                        form.WindowState = value;
                    }
                }
            }
        }

        // given that we always put at the end of the list, this should be the earliest (last) added form
        private Form EarliestLightBoxAdded
        {
            get
            {
                if (Count <= 0)
                {
                    return null;
                }

                return this[Count - 1];
            }
        }

        // Return the last form to debug the history
        private LightBox MostRecentLightBoxAdded
        {
            get
            {
                if (Count <= 0)
                {
                    return null;
                }

                return this[0];
            }
        }

        /// <summary>
        /// Clears the suspend flag even when layout is false. The next add, remove or sort will
        /// then lay the windows out again.
        /// </summary>
        public void ResumeLayout(bool layout)
        {
            _suspendLayout = false;

            if (layout)
            {
                PositionLightBoxes();
                foreach (LightBox form in this)
                {
                    form.ResumeDisplayPanelLayout();
                }
            }
        }

        /// <summary>
        /// Specifies whether to show or hide all of the lightboxes
        /// </summary>
        /// <param name="show"></param>
        public void ShowAll(bool show)
        {
            if (show)
            {
                PositionLightBoxes();
            }

            // Disposed or disposing forms are skipped because Show or Hide would throw on them.
            foreach (Form form in this.Where(lb => !lb.IsDisposed && !lb.Disposing))
            {
                if (show && !form.Visible)
                {
                    form.Show();
                }
                else if (!show && form.Visible)
                {
                    form.Hide();
                }
            }
        }

        public void SuspendLayout()
        {
            _suspendLayout = true;
            foreach (LightBox form in this)
            {
                form.SuspendDisplayPanelLayout();
            }
        }

        public LightBox FindLeftAdjacentLightBox(LightBox lightbox)
        {
            LightBox leftAdjacentLightBox = null;
            int index = this.IndexOf(lightbox);
            if (index != -1)
            {
                if (App.Instance.Preferences.General.NewStudiesOnLeft)
                {
                    if (index > 0)
                    {
                        leftAdjacentLightBox = this[index - 1];
                    }
                }
                else // new studies on right
                {
                    if (index < Count - 1)
                    {
                        leftAdjacentLightBox = this[index + 1];
                    }
                }
            }

            return leftAdjacentLightBox;
        }

        public LightBox FindRightAdjacentLightBox(LightBox lightbox)
        {
            LightBox rightAdjacentLightBox = null;
            int index = this.IndexOf(lightbox);
            if (index != -1)
            {
                if (!App.Instance.Preferences.General.NewStudiesOnLeft)
                {
                    if (index > 0)
                    {
                        rightAdjacentLightBox = this[index - 1];
                    }
                }
                else // new studies on left
                {
                    if (index < Count - 1)
                    {
                        rightAdjacentLightBox = this[index + 1];
                    }
                }
            }

            return rightAdjacentLightBox;
        }

        #region ICollection<LightBox> Members

        public void Add(LightBox lightbox)
        {
            lock (_collectionLock)
            {
                base.Add(lightbox);
            }
        }

        public void Insert(int index, LightBox lightbox)
        {
            lock (_collectionLock)
            {
                base.Insert(index, lightbox);
            }
        }

        public bool Remove(LightBox lightbox)
        {
            lock (_collectionLock)
            {
                return base.Remove(lightbox);
            }
        }

        public void RemoveAt(int index)
        {
            lock (_collectionLock)
            {
                base.RemoveAt(index);
            }
        }

        public void Clear()
        {
            lock (_collectionLock)
            {
                base.Clear();
            }
        }

        public List<LightBox> ToList()
        {
            lock (_collectionLock)
            {
                return Enumerable.ToList<LightBox>(this);
            }
        }

        #endregion

        /// <summary>
        /// closes all studies
        /// </summary>
        /// <returns>true on success</returns>
        public bool CloseAllStudies()
        {
            bool lastLightBoxFound = false;
            bool retval = true;
            int index = Count;

            // The loop walks backward from the last item because closing a lightbox can remove it
            // from this collection. It stops at the first failed close, or after closing when only
            // one lightbox was left.
            while ((Count > 0) && (index-- > 0) && (!lastLightBoxFound) && (retval == true))
            {
                if (Count == 1)
                {
                    lastLightBoxFound = true;
                }
                retval = (this[index].CloseAllStudies());

                // Reset the ActiveLightBox instance number after a lightbox is closed
                if (Count == 1 && ActiveLightBox.InstanceNumber != 0)
                {
                    ActiveLightBox.ResetInstanceNumber();
                }
            }

            return retval;
        }

        public event EventHandler LightBoxActivated;
        public event EventHandler LightBoxClosed;
        public event EventHandler LightBoxRemoved;
        public event EventHandler LightBoxClosing;

        #region Protected Methods

        protected override void OnItemAdded(LightBox item, uint index)
        {
            PrepareLightBoxForInsertion(item);
            base.OnItemAdded(item, index);

            // add the new LightBox to the history
            _formHistory.Insert(0, item);

            // Sort to new order, if needed
            if (KeepSorted)
            {
                SortLightBoxCollection();
            }

            if (!_suspendLayout)
            {
                PositionLightBoxes();
            }
        }

        protected override void OnItemRemoved(LightBox item, uint index)
        {
            // The handlers are removed first so that the removed lightbox's later close, resize or
            // dispose events no longer reach this manager.
            PrepareLightBoxForRemoval(item);
            base.OnItemRemoved(item, index);

            // remove the LightBox from the history
            _formHistory.Remove(item);

            // Remember to clear ActiveLightBox if we happen to be removing it!
            if (ActiveLightBox == item)
            {
                // When the active lightbox is removed, activation passes to the item that is now
                // first in the collection, or is cleared when the collection is empty.
                if (MostRecentLightBoxAdded == null)
                {
                    ActiveLightBox = null;
                }
                else
                {
                    // By design, this will never be null.  Therefore, ActiveLightBox will never be null.
                    ActiveLightBox = MostRecentLightBoxAdded;
                }
            }

            if (!_suspendLayout)
            {
                PositionLightBoxes();
            }

            if (LightBoxRemoved != null)
            {
                LightBoxRemoved(item, EventArgs.Empty);
            }
        }

        protected override void OnCollectionClear()
        {
            // Every item has its handlers removed before the base clear, because no per-item
            // removal hook runs during a clear.
            foreach (LightBox item in this)
            {
                PrepareLightBoxForRemoval(item);
            }
            base.OnCollectionClear();

            _formHistory.Clear();

            // Remember to clear ActiveLightBox if we happen to be clearing it!
            ActiveLightBox = null;
        }

        #endregion

        #region Private Methods

        private void OnLightBoxActivated(object sender, EventArgs e)
        {
            LightBox lightbox = sender as LightBox;
            ActiveLightBox = lightbox;

            if (LightBoxActivated != null)
            {
                LightBoxActivated(lightbox, EventArgs.Empty);
            }
        }

        private void OnLightBoxDisposed(object sender, EventArgs e)
        {
            var lightBox = sender as LightBox;
            if (lightBox != null)
            {
                // Removing the lightbox here goes through OnItemRemoved, so its handlers are
                // detached and the layout is recomputed.
                Remove(lightBox);

                // Only one lightbox left, set the instance of which serie(s) is being display to 1
                if (Count == 1 && ActiveLightBox != null && ActiveLightBox.InstanceNumber != 0)
                {
                    ActiveLightBox.ResetInstanceNumber();
                }
            }
        }

        private void OnLightBoxClosed(object sender, FormClosedEventArgs e)
        {
            LightBox lightbox = sender as LightBox;
            this.Remove(lightbox);

            if (LightBoxClosed != null)
            {
                LightBoxClosed(lightbox, EventArgs.Empty);
            }

            // Reset the ActiveLightBox instance number after a lightbox is closed
            if (Count == 1 && ActiveLightBox.InstanceNumber != 0)
            {
                ActiveLightBox.ResetInstanceNumber();
            }
        }

        private void OnLightBoxClosing(object sender, FormClosingEventArgs e)
        {
            if (LightBoxClosing != null)
            {
                LightBoxClosing(sender, e);
            }
        }

        private void OnLightboxStudyGroupCollectionModified(object sender, object obj)
        {
            if (KeepSorted)
            {
                SortLightBoxCollection();
                if (!_suspendLayout)
                {
                    PositionLightBoxes();
                }
            }
        }

        private void OnLightBoxStudyDocumentRemoved(object sender, StudyDocumentViewModel document)
        {
            if (KeepSorted)
            {
                SortLightBoxCollection();
                if (!_suspendLayout)
                {
                    PositionLightBoxes();
                }
            }
        }

        private void OnLightBoxResizeBegin(object sender, EventArgs e)
        {
            _sizingLightBox = (LightBox)sender;
            if (_sizingLightBox.SizingLeftEdge)
            {
                // Which window counts as the left or right neighbour depends on the
                // NewStudiesOnLeft preference, because the collection order is mapped onto the
                // screens from one side or the other.
                _sizingAdjacentLightBox = FindLeftAdjacentLightBox(_sizingLightBox);
            }
            else if (_sizingLightBox.SizingRightEdge)
            {
                _sizingAdjacentLightBox = FindRightAdjacentLightBox(_sizingLightBox);
            }
        }

        private void OnLightBoxResizeEnd(object sender, EventArgs e)
        {
            _sizingLightBox = null;
            _sizingAdjacentLightBox = null;
        }

        private void OnLightBoxResize(object sender, EventArgs e)
        {
            const int minimumSize = 20;

            // The neighbour is moved only when the resize comes from the window the user began
            // dragging. Setting the neighbour's bounds raises its own Resize event, and this check
            // keeps that event from being handled as a drag.
            if (((LightBox)sender) == _sizingLightBox && _sizingAdjacentLightBox != null)
            {
                Rectangle sizingLightBoxBounds = _sizingLightBox.Bounds;
                Rectangle sizingAdjacentLightBoxBounds = _sizingAdjacentLightBox.Bounds;
                int newWidth;

                if (_sizingLightBox.SizingRightEdge)
                {
                    // The new width is clamped between 20 pixels and the point that still leaves
                    // the neighbour 20 pixels wide. For example, with this box at X=0, the
                    // neighbour's right edge at 1000 and a dragged width of 995, the width becomes
                    // min(995, 1000-20-0) = 980 and the neighbour ends up 20 wide.
                    newWidth = Math.Min(
                        Math.Max(minimumSize, sizingLightBoxBounds.Width),
                        sizingAdjacentLightBoxBounds.Right - minimumSize - sizingLightBoxBounds.X);
                    sizingLightBoxBounds.Width = newWidth;
                    // The neighbour's right edge stays fixed and its left edge moves to follow
                    // this box's new right edge, so no gap or overlap opens up between the two.
                    sizingAdjacentLightBoxBounds.Width = sizingAdjacentLightBoxBounds.Right - sizingLightBoxBounds.Right;
                    sizingAdjacentLightBoxBounds.X = sizingLightBoxBounds.Right;
                    _sizingLightBox.Bounds = sizingLightBoxBounds;
                    _sizingAdjacentLightBox.Bounds = sizingAdjacentLightBoxBounds;
                }
                else if (_sizingLightBox.SizingLeftEdge)
                {
                    // For a left-edge drag this box's right edge stays fixed. The width is capped
                    // so the neighbour on the left keeps at least 20 pixels: with the neighbour at
                    // X=0 and this box's right edge at 800, the width is at most 780.
                    newWidth = Math.Min(
                        Math.Max(minimumSize, sizingLightBoxBounds.Width),
                        sizingLightBoxBounds.Right - sizingAdjacentLightBoxBounds.X - minimumSize);
                    sizingLightBoxBounds.X = sizingLightBoxBounds.Right - newWidth;
                    sizingLightBoxBounds.Width = newWidth;
                    // The neighbour keeps its left edge and shrinks or grows so that it ends
                    // exactly where this box now starts.
                    sizingAdjacentLightBoxBounds.Width = sizingLightBoxBounds.X - sizingAdjacentLightBoxBounds.X;
                    _sizingLightBox.Bounds = sizingLightBoxBounds;
                    _sizingAdjacentLightBox.Bounds = sizingAdjacentLightBoxBounds;
                }
            }
        }

        /// <summary>
        /// Dispose of my components
        /// </summary>
        /// <remarks>
        /// Calling shutdown on process will cause crashes as your displayed
        /// monitor wants to have a handler because there is mouse or cursor movement.
        /// When the app goes down, it removes the monitor display but it often tries to
        /// call the handler first.  The moral is to dispose of things as you terminate so
        /// that handlers are not after you asking for things!
        /// </remarks>
        public new void Dispose()
        {
            // Explicitly dispose of each Light Box and clear our collection
            for (int lcv = Count - 1; lcv >= 0; lcv--)
            {
                LightBox lightBox = this[lcv];
                lightBox.Close();
                lightBox.Dispose();
            }

            // This clears anything left after each item removed itself while being disposed.
            base.Clear();

            if (_enabledMonitors != null)
            {
                _enabledMonitors.Dispose();
                _enabledMonitors = null;
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Sort the order of LightBox form collection
        /// </summary>
        private void SortLightBoxCollection()
        {
            if (Workspace.ClosingAllStudies) // Top Level flag set and cleared in Workspace
            {
                return;
            }

            // Holds the same lock as the mutating collection methods so that items cannot be added
            // or removed while the order is rewritten.
            lock (_collectionLock)
            {
                var comparer = new LightBoxDocumentDateDescComparer();
                var sortedList = new ArrayList(this);
                sortedList.Sort(comparer);

                var outputList = new List<LightBox>();

                // Check if the current study exists.
                foreach (LightBox lightBox in sortedList)
                {
                    // Only the first lightbox in date order that contains the current study is
                    // moved to the front, whatever its date.
                    if (lightBox.ContainsCurrentStudy())
                    {
                        outputList.Add(lightBox);
                        break;
                    }
                }

                // Add any other LightBoxes after the Current LightBox.  There can only be one.
                foreach (LightBox lightBox in sortedList)
                {
                    // Stays empty when no lightbox holds the current study. In that case the
                    // fallback below copies the date order unchanged.
                    if ((outputList.Count >= 1) && (lightBox != outputList[0]))
                    {
                        outputList.Add(lightBox);
                    }
                }

                // None of the LightBoxes match the Current study
                if (outputList.Count == 0)
                {
                    foreach (LightBox lightBox in sortedList)
                    {
                        outputList.Add(lightBox);
                    }
                }

                // Last, let's combine our outputList into our collection
                for (int i = 0; i < sortedList.Count; i++)
                {
                    base[i] = outputList[i];
                }
            }
        }

        private List<Rectangle> OrderDisplayMonitors()
        {
            List<Rectangle> rects = new List<Rectangle>();
            foreach (DisplayMonitor monitor in EnabledMonitors)
            {
                bool appended = true;
                Rectangle rect = monitor.Bounds;
                for (int i = 0; i < rects.Count; i++)
                {
                    // Insertion sort by left edge, which orders the monitors left to right.
                    // Monitors with equal left edges keep their enumeration order.
                    if (rect.Left < rects[i].Left)
                    {
                        rects.Insert(i, rect);
                        appended = false;
                        break;
                    }
                }
                if (appended)
                {
                    rects.Add(rect);
                }
            }
            return rects;
        }

        // Handle layout of the windows within their monitors
        private void PositionLightBoxes()
        {
            if (_enabledMonitors == null)
            {
                return;
            }

            if (_enabledMonitors.MaximumViewableBounds.IsEmpty)
            {
                return;
            }

            lock (_collectionLock)
            {
                // A single lightbox takes the whole viewable area instead of a per-monitor layout.
                if (Count == 1)
                {
                    LightBox form = null;
                    try
                    {
                        form = this[0];
                    }
                    catch
                    {
                        // Ignore the exception
                    }

                    if (form != null && !form.IsDisposed)
                    {
                        // The bounds are set again after Show because showing the form can change
                        // its bounds.
                        form.Bounds = _enabledMonitors.MaximumViewableBounds;
                        if (!form.Visible)
                        {
                            form.Show();
                        }
                        // HACK: For some reason, sometimes form.Show() messes up the form bounds.  Reseting the bounds here again.
                        form.Bounds = _enabledMonitors.MaximumViewableBounds;
                    }
                }
                else if (Count > 0)
                {
                    PositionMultipleControls();
                }
            }
        }

        //<remarks>The controls can be positioned in several ways.  If less than (Count) number of
        // viewports exist, half of the viewports are the same width and half the height.
        // If more than (Count) number of viewports exist, then the viewports will be stacked
        // horizontally, yet with the same width.
        // 
        // We can not handle moving the window programatically because an infinite layout loop occurs.
        // </remarks>
        private void PositionMultipleControls()
        {
            List<Rectangle> viewports = OrderDisplayMonitors();
            List<Rectangle> controlBounds = new List<Rectangle>(Count);
            /* There are two-cases:  More viewports area available than controls.
                if (Count < viewports.Count)
                --Inner loop counter - j needs to know why viewports are left
                --Outer loop counter - i is controls
                if (Viewports > LightBox)
                --Inner loop counter
                --outer loop counter
             */
            if (Count < viewports.Count)
            {
                int monitorsLeft = viewports.Count;
                int monitorCounter;
                int displayIndex = 0;
                int controlIndex = 0;

                // can divide monitors evenly between the light boxes...
                // Note that controlsLeft is measured backwards, thus the subtraction
                for (int i = Count; i > 0; i--)
                {
                    // NewStudiesOnLeft fills the monitors from the left; otherwise they are filled
                    // from the rightmost monitor inward, so item 0 lands at the chosen side.
                    displayIndex = App.Instance.Preferences.General.NewStudiesOnLeft ? viewports.Count - monitorsLeft : monitorsLeft - 1;

                    // This is ceiling division of the remaining monitors among the remaining
                    // lightboxes. For example, 5 monitors and 2 lightboxes gives 3 monitors to the
                    // first lightbox and 2 to the second.
                    monitorCounter = monitorsLeft / i;
                    int remainder = monitorsLeft % i;
                    monitorCounter += (remainder > 0) ? 1 : 0;

                    // if-clause is an optimization for the first entry but it is not required
                    if (i == Count)
                    {
                        //NOTE:  We want viewports within a control to be the same height.

                        // if any of the viewports to the right are taller than this one, stop placing lightboxes in this one
                        int monitorIndex = displayIndex;
                        int monitorIncrement = App.Instance.Preferences.General.NewStudiesOnLeft ? 1 : -1;
                        for (int j = 0; j < monitorCounter - 1; j++)
                        {
                            if (viewports[monitorIndex].Height > viewports[monitorIndex + monitorIncrement].Height)
                            {
                                monitorCounter = j + 1;
                                break;
                            }
                            monitorIndex += monitorIncrement;
                        }
                    }

                    // need to translate the index so that the current monitor is always #0
                    if (App.Instance.Preferences.General.NewStudiesOnLeft == false)
                    {
                        // When filling from the right, displayIndex points at the span's rightmost
                        // monitor, so it is moved back to the span's leftmost monitor because
                        // GetRange counts forward.
                        displayIndex -= monitorCounter - 1;
                    }
                    Rectangle region = CalculateDisplayRegion(viewports.GetRange(displayIndex, monitorCounter));
                    this[controlIndex].Bounds = region;

                    if (!this[controlIndex].Visible)
                    {
                        this[controlIndex].Show();
                    }

                    controlBounds.Add(region);

                    monitorsLeft -= monitorCounter;
                }
            }
            else
            {
                // more controls than monitors - need to split a a monitor between several controls
                int controlIndex = 0; // pointer to item being positioned
                int monitorIndex = App.Instance.Preferences.General.NewStudiesOnLeft ? 0 : viewports.Count - 1;
                for (int monitorsLeft = viewports.Count; monitorsLeft > 0; monitorsLeft--)
                {
                    // This is floor division of the remaining lightboxes among the remaining
                    // monitors, so monitors filled later get any extra lightboxes. For example, 5
                    // lightboxes on 2 monitors gives 2 on the first monitor and 3 on the second.
                    int controlCounter = (Count - controlIndex) / monitorsLeft;

                    // always even one control per monitor - there are more monitors than controls!
                    if (controlCounter <= 0)
                    {
                        controlCounter = 1;
                    }

                    // Each leftover pixel of the width goes to one of the first lightboxes on the
                    // monitor. For example, a width of 1001 split 3 ways gives 334, 334 and 333,
                    // so together they cover the full monitor width.
                    int widthPerControl = viewports[monitorIndex].Width / controlCounter;
                    int remainder = viewports[monitorIndex].Width % controlCounter;

                    // distribute any leftover screens to the light boxes
                    int monitorWidth = widthPerControl + ((remainder-- > 0) ? 1 : 0);
                    // When laying out right to left, the first lightbox is placed against the
                    // monitor's right edge.
                    int monitorLeft = (App.Instance.Preferences.General.NewStudiesOnLeft) ? viewports[monitorIndex].Left : viewports[monitorIndex].Right - monitorWidth;

                    while (controlCounter-- > 0)
                    {
                        if (controlIndex >= Count)
                        {
                            break;
                        }
                        LightBox form = this[controlIndex++];

                        Rectangle bounds = new Rectangle();
                        bounds.X = monitorLeft;
                        bounds.Y = viewports[monitorIndex].Top;
                        bounds.Width = monitorWidth;
                        bounds.Height = viewports[monitorIndex].Height;

                        // recalculate the width to minimize rounding errors and leftover pixels
                        monitorWidth = widthPerControl + ((remainder-- > 0) ? 1 : 0);
                        if (App.Instance.Preferences.General.NewStudiesOnLeft)
                        {
                            monitorLeft += monitorWidth;
                        }
                        else
                        {
                            monitorLeft -= monitorWidth;
                        }

                        controlBounds.Add(bounds);
                    }
                    if (App.Instance.Preferences.General.NewStudiesOnLeft)
                    {
                        monitorIndex++;
                    }
                    else
                    {
                        monitorIndex--;
                    }
                }
            }

            Dictionary<int, Form> formMap = new Dictionary<int, Form>();
            for (int i = 0; i < Count; i++)
            {
                // Disposed forms are skipped, but controlBounds is still indexed by the same
                // position, so the index i has to stay aligned with the collection.
                if (this[i].IsDisposed)
                {
                    continue;
                }
                if (!this[i].Visible)
                {
                    // Show is called before setting Bounds on hidden forms, because showing a form
                    // can change its bounds. Visible forms are collected and moved afterwards as a
                    // group.
                    this[i].Show();
                    this[i].Bounds = controlBounds[i];
                }
                else
                {
                    formMap.Add(i, this[i]);
                }
            }

            foreach (int key in formMap.Keys)
            {
                formMap[key].Bounds = controlBounds[key];
            }
            viewports.Clear();

            viewports = null;
        }

        /// <summary>
        /// Determines the size of the viewport, ordered by largest to smalled monitor.
        /// </summary>
        /// <remarks>
        /// The reason this is placed in a list is because the viewport takes the form of:
        /// ****
        /// *___
        /// *___
        /// *___
        /// *___
        /// Where the list starts at the width of the widest monitor and ends at the smallest
        /// monitor.  The total viewport will never extend to width unless dual monitors
        /// is used.
        /// </remarks>
        /// <param name="monitorList"></param>
        /// <returns></returns>
        private Rectangle CalculateDisplayRegion(List<Rectangle> monitorList)
        {
            Rectangle displayRect = new Rectangle();
            foreach (Rectangle rect in monitorList)
            {
                // An empty Rectangle is treated as meaning that no monitor has been added yet, so
                // a monitor whose bounds were all zero would be treated the same way.
                if (displayRect == new Rectangle())
                {
                    displayRect = new Rectangle();
                    displayRect.X = rect.X;
                    displayRect.Y = rect.Y;
                    displayRect.Width = rect.Width;
                    displayRect.Height = rect.Height;
                }
                else
                {
                    // figure out where each side is and if the rectangles overlap
                    int shiftValue = 0;

                    // check to see if edge is outlying
                    // left
                    if (rect.Left < displayRect.Left)
                    {
                        shiftValue = displayRect.Left - rect.Left;
                        displayRect.X = rect.Left;
                        displayRect.Width += shiftValue;
                    }
                    // top
                    if (rect.Top > displayRect.Top)
                    {
                        // When the top edge moves down, shiftValue is negative, so the height
                        // shrinks. The combined region is reduced to the vertical span that all
                        // the monitors share.
                        shiftValue = displayRect.Top - rect.Top;
                        displayRect.Y = rect.Top;
                        displayRect.Height += shiftValue;
                    }
                    // right
                    if (rect.Right > displayRect.Right)
                    {
                        displayRect.Width = rect.Right - displayRect.Left;
                    }
                    // bottom
                    if (rect.Bottom < displayRect.Bottom)
                    {
                        displayRect.Height = rect.Bottom - displayRect.Top;
                    }
                }
            }

            if (displayRect != new Rectangle())
            {
                return displayRect;
            }
            else
            {
                return new Rectangle();
            }
        }

        private void PrepareLightBoxForInsertion(LightBox lightBox)
        {
            lightBox.MouseActivate += OnLightBoxActivated;
            lightBox.FormClosing += OnLightBoxClosing;
            lightBox.FormClosed += OnLightBoxClosed;
            lightBox.StudyGroupOpened += OnLightboxStudyGroupCollectionModified;
            lightBox.StudyDocumentRemoved += OnLightBoxStudyDocumentRemoved;
            lightBox.StudyGroupClosed += OnLightboxStudyGroupCollectionModified;
            lightBox.ResizeBegin += OnLightBoxResizeBegin;
            lightBox.ResizeEnd += OnLightBoxResizeEnd;
            lightBox.Resize += OnLightBoxResize;
            lightBox.Disposed += OnLightBoxDisposed;
        }

        private void PrepareLightBoxForRemoval(LightBox lightBox)
        {
            lightBox.MouseActivate -= OnLightBoxActivated;
            lightBox.FormClosing -= OnLightBoxClosing;
            lightBox.FormClosed -= OnLightBoxClosed;
            lightBox.StudyGroupOpened -= OnLightboxStudyGroupCollectionModified;
            lightBox.StudyDocumentRemoved -= OnLightBoxStudyDocumentRemoved;
            lightBox.StudyGroupClosed -= OnLightboxStudyGroupCollectionModified;
            lightBox.ResizeBegin -= OnLightBoxResizeBegin;
            lightBox.ResizeEnd -= OnLightBoxResizeEnd;
            lightBox.Resize -= OnLightBoxResize;
            lightBox.Disposed -= OnLightBoxDisposed;
        }
        #endregion
    }

    class FavoriteViewsForm : HideOnMouseLeaveDialog
    {
        private UserControl fuControl;
        private System.ComponentModel.Container components = null;

        public FavoriteViewsForm()
        {
            InitializeComponent();

            // Bug #756 - This fixes layout bugs with FormBorderStyle = Sizable
            this.AutoScaleMode = AutoScaleMode.None;
            // Scales the form by the ratio of AutoScaleDimensions to AutoScaleBaseSize, with
            // automatic scaling turned off, and then stores the new base size so the same scaling
            // is not applied a second time.
            SizeF dims = this.AutoScaleDimensions;
            var scale = new SizeF(dims.Width / AutoScaleBaseSize.Width, dims.Height / AutoScaleBaseSize.Height);
            this.Scale(scale);
            this.AutoScaleBaseSize = dims.ToSize();
        }

        public UserControl FVControl { get { return fuControl; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (fuControl != null)
                {
                    fuControl.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FavoriteViewsForm));
            this.SuspendLayout();
            // 
            // fuControl
            // 
            resources.ApplyResources(this.fuControl, "fuControl");
            this.fuControl.Name = "fuControl";
            // 
            // FavoriteViewsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.fuControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FavoriteViewsForm";
            this.ResumeLayout(false);

        }
        #endregion

        private void OnFavoriteLayoutSelected(UserControl sender, HangingProtocolDisplay favorieLayout)
        {
            // Picking a favourite only hides the popup. It is not closed, so it can be shown again
            // later.
            this.Hide();
        }
    }
}
