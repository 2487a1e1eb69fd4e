/*
 * Tracks dialogs opened over a parent control, either WinForms Forms or WPF Windows, and keeps at
 * most one per key. Each added dialog is placed at its remembered position for that key or,
 * failing that, by a placement rule, then shifted into the screen's working area. Its position is
 * saved back when it closes. WPF positions are converted between device-independent units and
 * pixels using the parent's DPI. Adding a dialog under an existing key closes the earlier one, and
 * disposing the tracker closes every tracked dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using Meltavex.PACS.Graphics;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class DialogTracker : DisposableBase
    {
        /// <summary>
        /// The parent supplies the reference rectangle for positioning, the DPI and the owner form.
        /// </summary>
        public DialogTracker(Control parent)
        {
            _parent = parent;
        }

        public void AddDialog(System.Windows.Window dialog, DialogPositioning positioning = DialogPositioning.None, string key = null)
        {
            EnsureApplicationResources();
            // Without a key, dialogs are told apart by type plus title (or name), so two dialogs
            // of the same type and title replace each other.
            if (string.IsNullOrEmpty(key))
                key = GetDefaultKey(dialog, dialog.Title, dialog.Name);

            // WPF measures in 1/96-inch units while screen and form coordinates are pixels. At 144
            // DPI, a window Left of 100 is 100 * 144 / 96 = 150 pixels.
            float dpix = 96, dpiy = 96;
            using (System.Drawing.Graphics g = _parent.CreateGraphics())
            {
                dpix = g.DpiX;
                dpiy = g.DpiY;
            }

            // The position is remembered in pixels, matching what ComputeDialogPosition expects on
            // the next open.
            dialog.Closing += (s, e) => DialogPositionMemory.Singleton.SavePosition(key, _parent.RectangleToScreen(_parent.Bounds), new Point((int)(dialog.Left * dpix / 96), (int)(dialog.Top * dpiy / 96)));
            var windowInteropHelper = new WindowInteropHelper(dialog);
            windowInteropHelper.Owner = _parent.FindForm().Handle;
            // Lets keyboard input reach a modeless WPF window opened from a WinForms message loop.
            ElementHost.EnableModelessKeyboardInterop(dialog);
            // The position is computed on Loaded because ActualWidth and ActualHeight are known
            // only after layout; UpdateLayout forces that measurement first.
            dialog.Loaded += (s, e) =>
            {
                dialog.UpdateLayout();
                var dialogPos = ComputeDialogPosition(key, _parent.RectangleToScreen(_parent.Bounds), new Size((int)(dialog.ActualWidth * dpix / 96), (int)(dialog.ActualHeight * dpiy / 96)), positioning);
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                // Pixel coordinates are converted back to WPF units, the inverse of the conversion
                // used when saving.
                dialog.Left = dialogPos.X * 96 / dpix;
                dialog.Top = dialogPos.Y * 96 / dpiy;
            };

            CleanupAndAdd(dialog, key, positioning);
        }

        /// <summary>
        /// Does the WPF setup for a XAML window without giving it an owner, a position or tracking.
        /// </summary>
        public static void PrepareXamlDialog(System.Windows.Window dialog)
        {
            EnsureApplicationResources();
            var windowInteropHelper = new WindowInteropHelper(dialog);
            ElementHost.EnableModelessKeyboardInterop(dialog);
        }

        public static void EnsureApplicationResources()
        {
            // Creating an Application sets Application.Current, so this runs at most once while
            // that instance exists.
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application();
                var window = new System.Windows.Window();
                window.Visibility = Visibility.Hidden;
            }
        }

        public void AddDialog(Form dialog, DialogPositioning positioning = DialogPositioning.None, string key = null)
        {
            if (string.IsNullOrEmpty(key))
                key = GetDefaultKey(dialog, dialog.Text, dialog.Name);
            dialog.FormClosing += (s, e) => DialogPositionMemory.Singleton.SavePosition(key, _parent.RectangleToScreen(_parent.Bounds), dialog.Location);
            // Manual start position makes the form honor the Location set next instead of choosing
            // its own.
            dialog.StartPosition = FormStartPosition.Manual;
            dialog.Location = ComputeDialogPosition(key, _parent.RectangleToScreen(_parent.Bounds), dialog.Size, positioning);
            // An owner already set by the caller is kept.
            if (dialog.Owner == null)
                dialog.Owner = _parent.FindForm();
            CleanupAndAdd(dialog, key, positioning);
        }

        /// <summary>
        /// Looks up the remembered position for this key relative to the parent rectangle, or falls
        /// back to the default rule; either result is then shifted onto the screen with the size
        /// unchanged.
        /// </summary>
        protected Point ComputeDialogPosition(string key, Rectangle parent, Size child, DialogPositioning positioning)
        {
            Point p;
            if (!DialogPositionMemory.Singleton.LookupPosition(key, parent, out p))
                p = ComputeDefaultPosition(parent, child, positioning);
            return ShiftOnScreen(new Rectangle(p, child)).Location;
        }

        /// <summary>
        /// The old dialog under the same key is closed (and a Form disposed) before the new one is
        /// stored, so Add cannot hit a duplicate key.
        /// </summary>
        protected void CleanupAndAdd(object dialog, string key, DialogPositioning positioning)
        {
            if (_openDialogs.ContainsKey(key))
            {
                CleanupDialog(key);
                _openDialogs.Remove(key);
            }
            _openDialogs.Add(key, dialog);
        }

        protected static string GetDefaultKey(object dialog, string title, string name)
        {
            // For example, a dialog of type My.Dlg with an empty title and Name "opts" gets the
            // key "My.Dlg:opts".
            return string.Format("{0}:{1}", dialog.GetType(), string.IsNullOrWhiteSpace(title) ? (name ?? "") : title);
        }

        /// <summary>
        /// Closes but does not remove the entry; callers remove it. Forms are also disposed, WPF
        /// windows are only closed, and any other object is left alone.
        /// </summary>
        protected void CleanupDialog(string key)
        {
            object o;
            if (_openDialogs.TryGetValue(key, out o))
            {
                var form = o as Form;
                if (form != null)
                {
                    form.Close();
                    form.Dispose();
                }
                else
                {
                    var window = o as System.Windows.Window;
                    if (window != null)
                        window.Close();
                }
            }
        }

        public void CloseAllDialogs()
        {
            foreach (var key in _openDialogs.Keys)
                CleanupDialog(key);
            // Entries are removed only after the loop, since the dictionary cannot change while
            // its keys are being enumerated.
            _openDialogs.Clear();
        }

        protected override void DisposeManaged()
        {
            CloseAllDialogs();
            base.DisposeManaged();
        }

        private static Point ComputeDefaultPosition(Rectangle parent, Size child, DialogPositioning dialogPos)
        {
            switch (dialogPos)
            {
                case DialogPositioning.Mouse:
                    return System.Windows.Forms.Cursor.Position;
                case DialogPositioning.CenterControl:
                    // For a parent at (0,0) of size 800x600 and a 200x100 child, this gives
                    // (300,250).
                    return new Point(parent.X + (parent.Width - child.Width)/2,
                        parent.Y + (parent.Height - child.Height)/2);
                case DialogPositioning.DockControl:
                default:
                    // DockControl, None and any other value all use the docking search.
                    return SnapToControl(parent, child);
            }
        }

        /// <summary>
        /// Moves the rectangle into the working area of the screen that Screen.FromRectangle picks.
        /// Right and bottom are fixed first, then left and top, so a dialog larger than the area
        /// ends up aligned to the left and top. Example: area 0..1920 wide, width 300, X 1800 gives
        /// X 1620.
        /// </summary>
        private static Rectangle ShiftOnScreen(Rectangle rect)
        {
            var screen = Screen.FromRectangle(rect);
            var workingArea = screen.WorkingArea;
            var p = rect.Location;
            if (p.X >= workingArea.Right - rect.Width) p = new Point(workingArea.Right - rect.Width, p.Y);
            if (p.Y >= workingArea.Bottom - rect.Height) p = new Point(p.X, workingArea.Bottom - rect.Height);
            if (p.X < workingArea.Left) p = new Point(workingArea.Left, p.Y);
            if (p.Y < workingArea.Top) p = new Point(p.X, workingArea.Top);
            return new Rectangle(p, rect.Size);
        }

        /// <summary>
        /// Tries eight candidates: outside the control on the left or right, aligned to its top
        /// (preferences 10, 9) or bottom (8, 7), then inside its four corners (6 to 3). The
        /// candidate with the highest weight wins. OrderBy is stable, so Last takes the later-added
        /// candidate among equal weights.
        /// </summary>
        private static Point SnapToControl(Rectangle controlRect, Size size)
        {
            var results = new Dictionary<Rectangle, int>();
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X - size.Width,
                    controlRect.Location.Y,
                    size.Width, size.Height), 10);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X + controlRect.Width,
                    controlRect.Location.Y,
                    size.Width, size.Height), 9);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X - size.Width,
                    controlRect.Location.Y + controlRect.Height - size.Height,
                    size.Width, size.Height), 8);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X + controlRect.Width,
                    controlRect.Location.Y + controlRect.Height - size.Height,
                    size.Width, size.Height), 7);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X,
                    controlRect.Location.Y,
                    size.Width, size.Height), 6);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X + controlRect.Width - size.Width,
                    controlRect.Location.Y,
                    size.Width, size.Height), 5);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X,
                    controlRect.Location.Y + controlRect.Height - size.Height,
                    size.Width, size.Height), 4);
            TestRectangle(results, controlRect,
                new Rectangle(controlRect.Location.X + controlRect.Width - size.Width,
                    controlRect.Location.Y + controlRect.Height - size.Height,
                    size.Width, size.Height), 3);
            var result = results.OrderBy(kv => kv.Value).Last().Key;
            return result.Location;
        }

        /// <summary>
        /// The weight is the preference, plus the area visible in the working area, minus the
        /// overlap with the control, plus 100 on the control's screen. A 300x200 dialog fully
        /// visible, not overlapping, on the same screen with preference 10 scores 60000 + 10 + 100
        /// = 60110. The area terms dominate, so the preference only breaks near ties.
        /// </summary>
        private static void TestRectangle(Dictionary<Rectangle, int> results, Rectangle controlRect, Rectangle dialogRect, int preference)
        {
            // Start with preference then add weight from open area
            int weight = preference;
            dialogRect = ShiftOnScreen(dialogRect);
            var controlScreen = Screen.FromRectangle(controlRect);
            var dialogScreen = Screen.FromRectangle(dialogRect);
            var clipped = Rectangle.Intersect(dialogRect, dialogScreen.WorkingArea);
            weight += clipped.Width*clipped.Height;
            var overlaps = Rectangle.Intersect(dialogRect, controlRect);
            weight -= overlaps.Width*overlaps.Height;
            // Give preference to the same screen.
            if (controlScreen.DeviceName == dialogScreen.DeviceName)
                weight += 100;
            // Candidates that coincide after shifting keep the weight of the first one added.
            if (!results.ContainsKey(dialogRect))
                results.Add(dialogRect, weight);
        }

        private Control _parent;
        /// <summary>
        /// Values are Forms or WPF Windows, keyed as described for GetDefaultKey.
        /// </summary>
        private Dictionary<string, object> _openDialogs = new Dictionary<string, object>();
    }
}
