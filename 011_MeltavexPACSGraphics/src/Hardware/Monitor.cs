/*
 * Describes a display monitor for XML serialization and lists the monitors attached to a given
 * display adapter. FromId walks the adapter's devices through EnumDisplayDevices and tries to read
 * physical size, gamma, color and digital flags from the EDID stored in the registry. When no size
 * comes from the EDID, it estimates the size from screen pixels and DPI. It keeps only monitors
 * attached to the desktop, and CalibrationMethod records which source gave the size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Meltavex.PACS.Graphics.Win32;
using Meltavex.PACS.Graphics.Drawing.Settings;
using Registry = Microsoft.Win32.Registry;
using RegistryKey = Microsoft.Win32.RegistryKey;
using Screen = System.Windows.Forms.Screen;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;
using XmlAttributeAttribute = System.Xml.Serialization.XmlAttributeAttribute;

namespace Meltavex.PACS.Graphics.Hardware {
	[Serializable]
	public class Monitor {
		/// <summary> Default constructor </summary>
		public Monitor() {}
		/// <summary>
		/// Converts inches to centimetres for the DPI estimate.
		/// </summary>
		static readonly float CM_PER_IN = 2.54F;
		string _id = string.Empty;
		string _pnpId = string.Empty;
		string _name = string.Empty;
		CalibrationMethod _calibrationMethod;
		/// <summary>
		/// Size is kept in centimetres. SizeW and SizeH expose its parts so it serializes as
		/// attributes, while PhysicalSize itself is ignored.
		/// </summary>
		SizeF _size = SizeF.Empty;
		string _edid = string.Empty;
		float _gamma = 1f;
		bool _color = true;
		bool _analog = true;
		[XmlAttribute]
		public string Id { get { return _id; } set { _id = value; } }

		[XmlAttribute]
		public string PnpId { get { return _pnpId; } set { _pnpId = value; } }

		[XmlAttribute]
		public string Name { get { return _name; } set { _name = value; } }

		[XmlAttribute]
		public CalibrationMethod CalibrationMethod { get { return _calibrationMethod; } set { _calibrationMethod = value; } }

		[XmlIgnore]
		public SizeF PhysicalSize { get { return _size; } set { _size = value; } }

		[XmlAttribute]
		public float SizeW { get { return _size.Width; } set { _size.Width = value; } }

		[XmlAttribute]
		public float SizeH { get { return _size.Height; } set { _size.Height = value; } }

		[XmlAttribute]
		public string Edid { get { return _edid; } set { _edid = value; } }

		[XmlAttribute]
		public float Gamma { get { return _gamma; } set { _gamma = value; } }

		[XmlAttribute]
		public bool Color { get { return _color; } set { _color = value; } }

		[XmlAttribute]
		public bool Digital { get { return _analog; } set { _analog = value; } }

		[XmlAttribute]
		public DisplayDeviceStateFlags Flags { get; set; }
		#region Loading
		public static List<Monitor> FromId(string id)
		{
			List<Monitor> result = new List<Monitor>();

			DISPLAY_DEVICE dd = new DISPLAY_DEVICE();
			// EnumDisplayDevices requires cb to hold the structure size. The same dd is reused for
			// each index k until the call returns false.
			dd.cb = Marshal.SizeOf(dd);
			for (uint k = 0; NativeMethods.EnumDisplayDevices(id, k, ref dd, 0); k++)
			{
				var m = new Monitor();
				m.Id = Util.CleanupNullTermString(dd.DeviceName);
				m.PnpId = Util.CleanupNullTermString(dd.DeviceID);
				m.Name = Util.CleanupNullTermString(dd.DeviceString);
				m.CalibrationMethod = CalibrationMethod.None;
				m.Flags = dd.StateFlags;

				// attempt to load EDID info
				if (!string.IsNullOrEmpty(m.PnpId))
				{
					// The PnP id is split on backslashes. parts[1] names the subkey under
					// Enum\DISPLAY, and parts[2]\parts[3] must match a child key's Driver value
					// for that child's EDID to be read.
					var parts = m.PnpId.Split(new [] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
					using (var key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\DISPLAY\" + parts[1]))
					{
						foreach (string subkeyName in key.GetSubKeyNames())
						{
							var subkey = key.OpenSubKey(subkeyName);
							string driver = (string)subkey.GetValue("Driver");
							if (!string.IsNullOrEmpty(driver) && driver.Equals(parts[2] + @"\" + parts[3]))
							{
								var paramsKey = key.OpenSubKey(subkeyName + @"\Device Parameters");
								byte[] edid = (byte[])paramsKey.GetValue("EDID");
								if (edid != null)
								{
									const int EDID_VERSION_OFFSET = 0x12;
									const int EDID_REVISION_OFFSET = 0x13;
									const int EDID_GAMMA_OFFSET = 0x17;
									const int EDID_FEATURES_OFFSET = 0x18;
									const int EDID_DIGITAL_OFFSET = 0x14;
									const int EDID_SIZE_W_OFFSET = 0x15;
									const int EDID_SIZE_H_OFFSET = 0x16;
									const int EDID_EXTENDED_SIZE_W_OFFSET = 0x42;
									const int EDID_EXTENDED_SIZE_H_OFFSET = 0x43;
									const int EDID_EXTENDED_SIZE_OFFSET = 0x44;

									int edidVersion = edid[EDID_VERSION_OFFSET];
									int edidRevision = edid[EDID_REVISION_OFFSET];
									m.Edid = edidVersion + "." + edidRevision;

									// EDID stores gamma as (gamma × 100) − 100, so a byte of 120
									// gives 2.2.
									m.Gamma = (((float)edid[EDID_GAMMA_OFFSET])) / 100f + 1f;
									// bit 3-4 indicate RGB color capabilities
									m.Color = (edid[EDID_FEATURES_OFFSET] & 0x18) != 0;
									// bit 7 indicates digital display (analog if clear)
									m.Digital = (edid[EDID_DIGITAL_OFFSET] & 0x80) != 0;

									// The extended size in mm comes from the first detailed timing
									// descriptor: the low 8 bits are here, and the high 4 bits are
									// the nibbles of the byte at 0x44. E.g. width byte 22, height
									// byte 44 and 0x21 give 22 + 512 = 534 and 44 + 256 = 300 mm.
									int sizeWidthMm = edid[EDID_EXTENDED_SIZE_W_OFFSET];
									int sizeHeightMm = edid[EDID_EXTENDED_SIZE_H_OFFSET];
									int extendedSizeStuff = edid[EDID_EXTENDED_SIZE_OFFSET];
									sizeWidthMm += ((extendedSizeStuff & 0xf0) << 4);
									sizeHeightMm += ((extendedSizeStuff & 0x0f) << 8);

									// The basic size bytes are whole centimetres, scaled to mm so
									// they can be compared with the extended size.
									int coarseWidthMm = edid[EDID_SIZE_W_OFFSET] * 10;
									int coarseHeightMm = edid[EDID_SIZE_H_OFFSET] * 10;

									// Some monitors forget to set extended size attributes
									// Detect this by checking for large differences and then
									// fallback to the coarse size attribute 
									const int EXTENDED_SIZE_TOLERANCE = 10;
									if (Math.Abs(sizeWidthMm - coarseWidthMm) >= EXTENDED_SIZE_TOLERANCE ||
										Math.Abs(sizeHeightMm - coarseHeightMm) >= EXTENDED_SIZE_TOLERANCE)
									{
										sizeWidthMm = coarseWidthMm;
										sizeHeightMm = coarseHeightMm;
									}

									// A zero size means none was reported, so the DPI estimate
									// below is used instead; otherwise the mm values are converted
									// to cm.
									if (sizeWidthMm > 0 && sizeHeightMm > 0)
									{
										m.PhysicalSize = new SizeF((float)sizeWidthMm / 10f, (float)sizeHeightMm / 10f);
										m.CalibrationMethod = CalibrationMethod.ReadFromEdid;
									}
								}
							}
						}
					}
				}

				// estimate from dpi
				if (m.CalibrationMethod == CalibrationMethod.None)
				{
					var screen = Display.ScreenFromId(id);
					if (screen != null)
					{
						// A 1×1 control placed just inside the screen's bounds provides a Graphics
						// object whose DpiX and DpiY are used.
						using (var control = new Control("", screen.Bounds.X + 1, screen.Bounds.Y + 1, 1, 1))
						using (var g = control.CreateGraphics())
						{
							m.CalibrationMethod = CalibrationMethod.EstimatedFromDpi;
							// Pixels divided by DPI gives inches, and times 2.54 gives cm; e.g.
							// 1920 px at 96 DPI is 20 in, or 50.8 cm.
							m.PhysicalSize = new SizeF((screen.Bounds.Width / g.DpiX) * CM_PER_IN, (screen.Bounds.Height / g.DpiY) * CM_PER_IN);
						}
					}
				}

				// Monitors are fully probed first, but those not attached to the desktop are
				// dropped here.
				if ((m.Flags & DisplayDeviceStateFlags.AttachedToDesktop) != 0)
					result.Add(m);
			}
			return result;
		}
		#endregion
	}
}
