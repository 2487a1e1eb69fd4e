using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Holds the key used to assign a machine monitor to viewing.
    /// </summary>
    public class MachineMonitorAssignment
    {
        public const string ViewMonitor = "view";
    }

    /// <summary>
    /// One screen area as a rectangle, with enabled and primary flags. Setting either flag always
    /// raises its change event, even when the value is unchanged.
    /// </summary>
    public sealed class DisplayMonitor : ICloneable
    {
        private bool _primary;
        private Rectangle _bounds;
        private bool _enabled = true;

        /// <summary>
        /// Internal so that only DisplayMonitors and cloning create monitors. Bounds are fixed for
        /// the life of the object.
        /// </summary>
        internal DisplayMonitor(Rectangle bounds)
        {
            _bounds = bounds;
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (EnabledChanged != null)
                {
                    EnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool IsPrimary
        {
            get { return _primary; }
            internal set 
            {
                _primary = value;
                if (PrimaryChanged != null)
                {
                    PrimaryChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A square screen counts as landscape.
        /// </summary>
        public bool Portrait
        {
            get { return _bounds.Height > _bounds.Width; }
        }

        public Rectangle Bounds
        {
            get { return _bounds; }
        }

        public event EventHandler EnabledChanged;
        public event EventHandler PrimaryChanged;

        /// <summary>
        /// Copies bounds and flags but not the event subscriptions, so changes on a clone never
        /// reach the owning list.
        /// </summary>
        public DisplayMonitor Clone()
        {
            return new DisplayMonitor(Bounds)
            {
                Enabled = Enabled,
                IsPrimary = IsPrimary
            };
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }

    /// <summary>
    /// The list of screens, real or simulated, that the viewer may use. It listens to each
    /// monitor's EnabledChanged only when built from the machine's screens.
    /// </summary>
    public sealed class DisplayMonitors : List<DisplayMonitor>, ICloneable, IDisposable
    {
        private bool _ignoreEnabledChangedEvent = false;

        /// <summary>
        /// Analyzes the machine's displays with respect to a display count override where non-primary displays
        /// are split if greater than the actual number of displays in the machine.
        /// </summary>
        /// <param name="displayCountOverride">
        /// A puppeteed number of available displays.  This is used if the configuration is set to override the
        /// actual number of displays.
        /// </param>
        public DisplayMonitors(uint displayCountOverride)
        {
            InitializeMonitors(displayCountOverride);
        }

        /// <summary>
        /// Clones and EnabledMonitors come through here. Their monitors are never wired to
        /// OnDisplayMonitorEnabledChanged, so toggling them raises no DisplayRegionChanged.
        /// </summary>
        private DisplayMonitors()
        {
            // this is private to distinguish this situation where the primary display is determined.
            // this is here to support the Clone method.
        }

        /// <summary>
        /// Gets the overall bounds of the enabled monitors in the list.
        /// </summary>
        public Rectangle Bounds { get { return GetBounds(); } }

        /// <summary>
        /// The area shared by all enabled monitors, unlike Bounds, which is their union.
        /// </summary>
        public Rectangle MaximumViewableBounds { get { return GetDisplayRegion(); } }

        /// <summary>
        /// Gets the number of enalbed monitors.
        /// </summary>
        public uint EnabledCount
        {
            get
            {
                uint count = 0;
                foreach (DisplayMonitor display in this)
                {
                    if (display.Enabled)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Returns copies, so setting Enabled or IsPrimary on the result leaves this list
        /// unchanged.
        /// </summary>
        public DisplayMonitors EnabledMonitors
        {
            get
            {
                DisplayMonitors enabledMonitors = new DisplayMonitors();
                foreach (DisplayMonitor monitor in this)
                {
                    if (monitor.Enabled)
                    {
                        enabledMonitors.Add(monitor.Clone());
                    }
                }
                return enabledMonitors;
            }
        }

        /// <summary>
        /// Returns null when no monitor is primary, for example an empty list.
        /// </summary>
        public DisplayMonitor PrimaryDisplay
        {
            get
            {
                DisplayMonitor primaryDisplay = null;
                foreach (DisplayMonitor monitor in this)
                {
                    if (monitor.IsPrimary)
                    {
                        primaryDisplay = monitor;
                        break;
                    }
                }
                return primaryDisplay;
            }
        }

        /// <summary>
        /// Event fires when one display changes from enabled to disabled, or vice versa
        /// </summary>
        public event EventHandler DisplayRegionChanged;

        public DisplayMonitors Clone()
        {
            DisplayMonitors clonedList = new DisplayMonitors();
            foreach (DisplayMonitor monitor in this)
            {
                clonedList.Add(monitor.Clone());
            }
            return clonedList;
        }

        /// <summary>
        /// This will enable or disable all the displays in the Monitor collection.
        /// </summary>
        /// <param name="enable">enable or disable the displays, pass true to enable</param>
        public void EnableAll(bool enable)
        {
            // Suppresses the per-monitor events so that listeners get one DisplayRegionChanged for
            // the whole batch instead of one per monitor.
            _ignoreEnabledChangedEvent = true;
            foreach (DisplayMonitor monitor in this)
            {
                monitor.Enabled = enable;
            }

            // The flag must be cleared before the final notification, or it too would be
            // swallowed.
            _ignoreEnabledChangedEvent = false;
            OnDisplayMonitorEnabledChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The sender is the monitor for single changes and the list itself after EnableAll.
        /// </summary>
        private void OnDisplayMonitorEnabledChanged(object sender, EventArgs e)
        {
            if (DisplayRegionChanged != null && !_ignoreEnabledChangedEvent)
            {
                DisplayRegionChanged(sender, EventArgs.Empty);
            }
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Unhooks the handlers before clearing, so the monitors no longer call into this list
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            foreach(DisplayMonitor monitor in this)
            {
                monitor.EnabledChanged -= OnDisplayMonitorEnabledChanged;
            }
            this.Clear();
        }

        /// <summary>
        /// The primary monitor is considered to be the display where the PACS Viewer
        /// shows its windows.  This configuration attempts to adjust display regions on the
        /// configured display. 
        /// </summary>
        /// <param name="displayCountOverride"></param>
        private void InitializeMonitors(uint displayCountOverride)
        {
            Rectangle[] screens = null;
            int primaryIndex = -1;

            // if the override is set and it's much higher than the actual number of screens, this method
            // tries to guess how the displays will be separated by expanding the number of bounds in
            // the returned array by splits the widest display in half until the display count override
            // is greater than or equal to the total number of available
            if (displayCountOverride > Screen.AllScreens.Length)
            {
                // create split bound rectangles where the maximum gap is 1
                // find the widest display
                int displayCountDifference = (int)displayCountOverride - Screen.AllScreens.Length;
                // The widest screen is split. On equal widths the first one found wins because of
                // the strict greater-than.
                int biggestWidth = 0;
                int widestIndex = 0;

                for (int i = 0; i < Screen.AllScreens.Length; i++)
                {
                    if (Screen.AllScreens[i].WorkingArea.Width > biggestWidth)
                    {
                        biggestWidth = Screen.AllScreens[i].WorkingArea.Width;
                        widestIndex = i;
                    }
                }
                // Each extra display needs one more slice. Example: 1920 wide, an override of 3 on
                // 1 screen gives a difference of 2, so 3 slices of 640 and a remainder of 0.
                int halfWidth = (biggestWidth / (displayCountDifference + 1));
                // The leftover pixels all go to the last slice, so the slices together span the
                // full width. Example: 1000 across 3 slices gives 333, 333 and 334.
                int remainder = (biggestWidth % (displayCountDifference + 1));
                int index = 0;
                // Sized to the override: the other screens count 1 each and the widest counts
                // difference + 1, which totals exactly the override.
                screens = new Rectangle[(int)displayCountOverride];
                for (int i = 0; i < Screen.AllScreens.Length; i++)
                {
                    if (Screen.AllScreens[i].Primary)
                    {
                        // The primary index is the screen's index in Screen.AllScreens, not its
                        // position in the expanded array. After a split before it, the flag may
                        // land on a different rectangle.
                        primaryIndex = i;
                    }
                    if (i == widestIndex)
                    {
                        for (int j = 0; j < (displayCountDifference + 1); j++)
                        {
                            // Only the last slice takes the remainder width.
                            int fromSide = j < displayCountDifference ? halfWidth : halfWidth + remainder;
                            screens[index++] = new Rectangle(Screen.AllScreens[i].WorkingArea.X + j * halfWidth, Screen.AllScreens[i].WorkingArea.Y, fromSide, Screen.AllScreens[i].WorkingArea.Height);
                        }
                    }
                    else
                    {
                        // Working areas exclude taskbars and docked toolbars, so every rectangle
                        // here is usable space.
                        screens[index++] = Screen.AllScreens[i].WorkingArea;
                    }
                }
            }
            else
            {
                // copy the bounds of all the screens, find the primary screen index
                screens = new Rectangle[Screen.AllScreens.Length];
                for (int i = 0; i < screens.Length; i++)
                {
                    screens[i] = Screen.AllScreens[i].WorkingArea;
                    if (Screen.AllScreens[i].Primary)
                    {
                        primaryIndex = i;
                    }
                }
            }
            // Monitors are created in screen order with the split slices kept together, and each
            // one is wired so that enable toggles raise DisplayRegionChanged.
            for (int i = 0; i < screens.Length; i++)
            {
                DisplayMonitor display = new DisplayMonitor(screens[i])
                {
                    IsPrimary = (i == primaryIndex)
                };
                display.EnabledChanged += OnDisplayMonitorEnabledChanged;
                Add(display);
            }
        }

        /// <summary>
        /// Shrinks the area toward the overlap of the enabled monitors. An empty rectangle means
        /// nothing is enabled.
        /// </summary>
        private Rectangle GetDisplayRegion()
        {
            Rectangle displayBounds = new Rectangle();

            foreach (DisplayMonitor monitor in EnabledMonitors)
            {
                // An all-zero rectangle marks the first pass. A monitor whose bounds are
                // themselves empty would leave the flag reset for the next monitor.
                if (displayBounds == new Rectangle())
                {
                    // set initial bounds equal to first enabled display
                    displayBounds = new Rectangle();
                    displayBounds.X = monitor.Bounds.X;
                    displayBounds.Y = monitor.Bounds.Y;
                    displayBounds.Width = monitor.Bounds.Width;
                    displayBounds.Height = monitor.Bounds.Height;
                }
                else
                {
                    int deltaAdjust = 0;

                    if (monitor.Bounds.Left < displayBounds.Left)
                    {
                        deltaAdjust = displayBounds.Left - monitor.Bounds.Left;
                        displayBounds.X = monitor.Bounds.Left;
                        displayBounds.Width = displayBounds.Width + deltaAdjust;
                    }
                    // Taking the lower top reduces the height by the difference, so the region
                    // narrows to the band that every monitor covers vertically.
                    if (monitor.Bounds.Top > displayBounds.Top)
                    {
                        deltaAdjust = displayBounds.Top - monitor.Bounds.Top;
                        displayBounds.Y = monitor.Bounds.Top;
                        displayBounds.Height = displayBounds.Height + deltaAdjust;
                    }
                    // Left and right widen the region while top and bottom narrow it. The result
                    // spans all the monitors horizontally but only their shared vertical band.
                    if (monitor.Bounds.Right > displayBounds.Right)
                    {
                        displayBounds.Width = monitor.Bounds.Right - displayBounds.Left;
                    }
                    if (monitor.Bounds.Bottom < displayBounds.Bottom)
                    {
                        displayBounds.Height = monitor.Bounds.Bottom - displayBounds.Top;
                    }
                }
            }
            return (displayBounds == new Rectangle()) ? new Rectangle() : displayBounds;
        }

        /// <summary>
        /// The union of the enabled monitors, starting from an empty rectangle at the origin. The
        /// origin is therefore always included, so monitors that all lie at positive coordinates
        /// still extend the result back to 0,0.
        /// </summary>
        private Rectangle GetBounds()
        {
            Rectangle maxBounds = new Rectangle();
            int delta;
            foreach (DisplayMonitor monitor in EnabledMonitors)
            {
                // adjust y and x if necessary
                delta = 0;
                Rectangle aMonitorsBounds = monitor.Bounds;
                if (aMonitorsBounds.X < maxBounds.X)
                {
                    delta = maxBounds.X - aMonitorsBounds.X;
                    maxBounds.Width = maxBounds.Width + delta;
                    maxBounds.X = aMonitorsBounds.X;
                }
                if (aMonitorsBounds.Y < maxBounds.Y)
                {
                    delta = maxBounds.Y - aMonitorsBounds.Y;
                    maxBounds.Height = maxBounds.Height + delta;
                    maxBounds.Y = aMonitorsBounds.Y;
                }
                if (aMonitorsBounds.Bottom > maxBounds.Bottom)
                {
                    maxBounds.Height = aMonitorsBounds.Bottom - maxBounds.Top;
                }
                if (aMonitorsBounds.Right > maxBounds.Right)
                {
                    maxBounds.Width = aMonitorsBounds.Right - maxBounds.Left;
                }
            }
            return maxBounds;
        }
    }

}
