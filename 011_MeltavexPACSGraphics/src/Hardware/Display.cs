using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Win32;
using Microsoft.Win32;
using System.Management;

namespace Meltavex.PACS.Graphics.Hardware
{
    /// <summary>
    /// One display device from EnumDisplayDevices, plus screen geometry, mode and attached
    /// monitors.
    /// </summary>
    [Serializable]
    public class Display
    {
        /// <summary>
        /// The rectangles are kept in fields because the flat X/Y/W/H properties change single
        /// members. A struct returned by an auto-property could not be modified in place.
        /// </summary>
        private Rectangle _bounds = Rectangle.Empty;
        private Rectangle _working = Rectangle.Empty;

        /// <summary>
        /// This is the name that EnumDisplayDevices returns as the first parameter.
        /// This is the value that Screen.DeviceName returns.
        /// </summary>
        /// <value>Id string used often in Vista.</value>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// The plug and play hardware id.
        /// </summary>
        /// <value>The plug and play hardware id.</value>
        [XmlAttribute]
        public string PnpId { get; set; }

        /// <summary>
        /// The registry name for this display device.
        /// </summary>
        /// <value>The registry name for this display device.</value>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// True if this is the primary display (for this video card).
        /// </summary>
        /// <value><c>true</c> if primary; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool Primary { get; set; }

        // ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// True if this device is actually attached and in use.
        /// </summary>
        /// <value><c>true</c> if attached; otherwise, <c>false</c>.</value>
        [XmlAttribute]
        public bool Attached { get; set; }

        /// <summary>
        /// The rectangle that is bounded by this display in the full desktop.
        /// </summary>
        /// <value>The bounding rectangle.</value>
        [XmlIgnore]
        public Rectangle Bounds {
            get {
                return _bounds;
            }
            set {
                _bounds = value;
            }
        }

        /// <summary>
        /// Convenience function for serializing bounds.
        /// </summary>
        /// <value>The bounds x.</value>
        [XmlAttribute]
        public int BoundsX {
            get {
                return _bounds.X;
            }
            set {
                _bounds.X = value;
            }
        }

        /// <summary>
        /// Convenience function for serializing bounds.
        /// </summary>
        /// <value>The bounds y.</value>
        [XmlAttribute]
        public int BoundsY {
            get {
                return _bounds.Y;
            }
            set {
                _bounds.Y = value;
            }
        }

        /// <summary>
        /// Convenience function for serializing bounds.
        /// </summary>
        /// <value>The width of the bounds.</value>
        [XmlAttribute]
        public int BoundsW {
            get {
                return _bounds.Width;
            }
            set {
                _bounds.Width = value;
            }
        }

        /// <summary>
        /// Convenience function for serializing bounds.
        /// </summary>
        /// <value>The bounds height.</value>
        [XmlAttribute]
        public int BoundsH {
            get {
                return _bounds.Height;
            }
            set {
                _bounds.Height = value;
            }
        }

        /// <summary>
        /// The work area rectangle in absolute coordinates.
        /// </summary>
        /// <value>The working area.</value>
        [XmlIgnore]
        public Rectangle WorkingArea {
            get {
                return _working;
            }
            set {
                _working = value;
            }
        }

        /// <summary>
        /// The working area x value for serialization.
        /// </summary>
        /// <value>The X rectangles origin.</value>
        [XmlAttribute]
        public int WorkingX {
            get {
                return _working.X;
            }
            set {
                _working.X = value;
            }
        }

        /// <summary>
        /// The working area y value for serialization.
        /// </summary>
        /// <value>The Y rectangle's origin.</value>
        [XmlAttribute]
        public int WorkingY {
            get {
                return _working.Y;
            }
            set {
                _working.Y = value;
            }
        }

        /// <summary>
        /// The working area width for serialization.
        /// </summary>
        /// <value>The width of the working area rectangle.</value>
        [XmlAttribute]
        public int WorkingW {
            get {
                return _working.Width;
            }
            set {
                _working.Width = value;
            }
        }

        /// <summary>
        /// The working area height for serialization.
        /// </summary>
        /// <value>The height of the working area rectangle.</value>
        [XmlAttribute]
        public int WorkingH {
            get {
                return _working.Height;
            }
            set {
                _working.Height = value;
            }
        }

        /// <summary>
        /// Gets or sets the bits per pixel of this display.
        /// </summary>
        /// <value>The number of bits per pixel.</value>
        [XmlAttribute]
        public int BitsPerPixel { get; set; }

        /// <summary>
        /// Gets or sets the display orientation in degress 0, 90, 180, or 270.
        /// </summary>
        /// <value>The orientation in degrees.</value>
        [XmlAttribute]
        public int OrientationDegrees { get; set; }

        /// <summary>
        /// Gets or sets the display refresh rate in Hertz.
        /// </summary>
        /// <value>The display refresh rate in Hertz.</value>
        [XmlAttribute]
        public int RefreshRate { get; set; }

        private List<Monitor> _monitors = new List<Monitor>();
        /// <summary>
        /// List of monitors attached to this display.
        /// </summary>
        /// <value>List of monitors attached to this display.</value>
        [XmlElement("Monitor")]
        public List<Monitor> Monitors {
            get {
                return _monitors;
            }
        }

        /// <summary>
        /// Gets the screen from the ID.
        /// </summary>
        /// <returns>The screen.</returns>
        /// <param name="id">Identifier.</param>
        public static Screen ScreenFromId(string id) {
            foreach (Screen s in Screen.AllScreens) {
                // Device names are cleaned of null padding on both sides before comparing, so the
                // ids match exactly.
                if (id == Util.CleanupNullTermString(s.DeviceName)) {
                    return s;
                }
            }
            // Returns null when no current screen has this id, as with a device not attached to
            // the desktop.
            return null;
        }

        public bool IsScreen(Screen screen) {
            return this.Id == Util.CleanupNullTermString(screen.DeviceName);
        }

        /// <summary>
        /// Gets the screen from the intances ID.
        /// </summary>
        /// <returns>The screen.</returns>
        public Screen GetScreen() {
          return ScreenFromId(this.Id);
        }

        /// <summary>
        /// Create all displays from the computer runtime.
        /// </summary>
        /// <returns>The runtime.</returns>
        public static List<Display> FromRuntime() {
            List<Display> result = new List<Display>();

            DISPLAY_DEVICE dd = new DISPLAY_DEVICE();
            // EnumDisplayDevices needs cb set to the struct size. It is set again on every pass
            // before the next call.
            dd.cb = Marshal.SizeOf(dd);
            for (uint i = 0; NativeMethods.EnumDisplayDevices(null, i, ref dd, 0); i++) {
                dd.cb = Marshal.SizeOf(dd);

                Display item = new Display();
                item.Name = Util.CleanupNullTermString(dd.DeviceString);
                // This is the ID that is used in the Vista version of EnumDisplayDevices.
                item.Id = Util.CleanupNullTermString(dd.DeviceName);

                item.PnpId = Util.CleanupNullTermString(dd.DeviceID);
                item.Primary = (dd.StateFlags & DisplayDeviceStateFlags.PrimaryDevice) != 0;
                item.Attached = (dd.StateFlags & DisplayDeviceStateFlags.AttachedToDesktop) != 0;

                // Fill in other info from the Screen wrapper.
                Screen screen = ScreenFromId(item.Id);
                // Devices with no matching Screen keep empty bounds and a BitsPerPixel of 0.
                if (screen != null) {
                    item.Bounds = screen.Bounds;
                    item.WorkingArea = screen.WorkingArea;
                    item.BitsPerPixel = screen.BitsPerPixel;
                }

                // Get refresh rate and orientation...
                NativeMethods.DEVMODE dm = new NativeMethods.DEVMODE();
                dm.dmSize = (ushort)Marshal.SizeOf(dm);
                // -1 is ENUM_CURRENT_SETTINGS, which reads the active mode. On failure,
                // RefreshRate and OrientationDegrees stay 0.
                if (NativeMethods.EnumDisplaySettings(item.Id, -1, ref dm)) {
                    item.RefreshRate = (int)dm.dmDisplayFrequency;
                    // dmDisplayOrientation runs from 0 to 3, one step per quarter turn, so 3 gives
                    // 270.
                    item.OrientationDegrees = (int)dm.dmDisplayOrientation * 90;
                }

                item.Monitors.AddRange(Monitor.FromId(item.Id));

                // Add it to the list
                result.Add(item);
            }

            return result;
        }
    }
}
