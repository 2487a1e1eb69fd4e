/*
 * Holds a table of color bands that is read and written as XML and, on each upload, turned into a
 * lookup table sized to the bands' value range. GenerateLUT records the size, slope and intercept
 * it used, and GetSlopeIntercept converts a caller's mapping with them, so its result reflects the
 * last upload. Saved tables use the .bands.xml name pattern that ColorMap scans at startup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing {
    [Serializable]
    [XmlType("ColorBandTable")]
    public class ColorMapTissues : ColorMap {
        /// <summary>
        /// Set by GenerateLUT; until then 256, 1 and 0 apply. Being private, they are not written
        /// to XML.
        /// </summary>
        private int _size = 256;
        private double _slope = 1f;
        private double _intercept;
        private List<ColorBand> settings;

        /// <summary>
        /// Assigning a new band list bumps the version so cached textures rebuild.
        /// </summary>
        [XmlArray("Bands")]
        [XmlArrayItem("Band")]
        public List<ColorBand> Settings {
            get { return settings; }
            set { settings = value; _version++; }
        }

        // Deep clone for tissues contains a complicated object
        public override ColorMap Clone(bool deep) {
            ColorMapTissues retval = (ColorMapTissues)base.Clone(deep);
            // Each band is cloned so edits to the copy's bands do not reach the original.
            if (deep && settings != null) {
                retval.settings = settings.Select(s => s.Clone()).ToList();
            }
            return retval;
        }

        /// <summary>
        /// newSlope = 65535 * oldSlope / (size * slope) and newIntercept = (oldIntercept -
        /// intercept) / (size * slope), lowered by half of newSlope for signed input. E.g. size 256
        /// and slope 100 / 254 give size * slope of about 100.79, so oldSlope 1 yields about 650.2.
        /// </summary>
        public void GetSlopeIntercept(bool signedToUnsigned, float oldSlope, float oldIntercept, out float newSlope, out float newIntercept) {
            newSlope = (float)(65535f * oldSlope / (_size * _slope));
            newIntercept = (float)((oldIntercept - _intercept) / (_size * _slope));
            if (signedToUnsigned) {
                newIntercept -= newSlope / 2;
            }
        }

        protected override void LoadValues(int maxWidth) {
            _values = GenerateLUT(maxWidth);
        }

        /// <summary>
        /// Settings must be non-null. The range is the union of all bands' Min and Max, including
        /// bands not marked Include.
        /// </summary>
        private byte[] GenerateLUT(int maxLength) {
            float maxValue = float.MinValue;
            float minValue = float.MaxValue;

            foreach (ColorBand setting in settings) {
                if (setting.Max > maxValue) {
                    maxValue = setting.Max;
                }
                if (setting.Min < minValue) {
                    minValue = setting.Min;
                }
            }

            // Two entries per unit of range, capped so the final size stays within maxLength. E.g.
            // bands spanning 0 to 100 give 2 * 101 = 202, plus 2 is 204, raised to 256.
            int size = Math.Min(2 * (int)(maxValue - minValue + 1), maxLength - 2);

            // plus one for saturating saturated pixels (value should equal size-1), plus another one for interpolation on the high side during the sample
            size += 2;

            // Ensure backwards-compatibility with 8-bit colormaps
            if (size < 256) size = 256;

            _size = size;

            // Entry i starts at min + (i - 1) * slope and spans one slope. With 0 to 100 and size
            // 256 the slope is 100 / 254, about 0.394, so entry 1 starts at 0 and entry 255 at
            // 100.
            _slope = (maxValue - minValue) / (size - 2);
            _intercept = minValue - _slope;

            byte[] retval = new byte[size * 4];
            for (int i = 0; i < size; i++) {
                double cur = _slope * i + _intercept;
                double cumulativeAlpha = 0;
                double cumulativeRedW = 0, cumulativeGreenW = 0, cumulativeBlueW = 0;

                // Bands merge in list order: color is an alpha-weighted average, while combined
                // alpha is the largest band alpha, not a sum. E.g. a red band then a green band,
                // both alpha 0.5, give red 0.5, green 0.5, alpha 0.5.
                foreach (ColorBand setting in settings) {
                    if (!setting.Include) {
                        continue;
                    }
                    PixelValue pv = setting.IntegrateColor(cur, (cur + _slope));
                    // http://en.wikipedia.org/wiki/Alpha_compositing#The_structure_of_a_compositing_operator

                    double newAlpha = pv.A + cumulativeAlpha;
                    // While the total alpha is zero nothing merges, which also avoids dividing by
                    // zero; such entries stay black and transparent.
                    if (newAlpha > double.Epsilon) {
                        cumulativeRedW = (pv.R * pv.A + cumulativeRedW * cumulativeAlpha) / newAlpha;
                        cumulativeGreenW = (pv.G * pv.A + cumulativeGreenW * cumulativeAlpha) / newAlpha;
                        cumulativeBlueW = (pv.B * pv.A + cumulativeBlueW * cumulativeAlpha) / newAlpha;
                        cumulativeAlpha = Math.Max(cumulativeAlpha, pv.A);
                    }
                }
                // ... clamp values to 0.0 to 1.0 range
                if (cumulativeAlpha > 1) cumulativeAlpha = 1;
                if (cumulativeRedW > 1) cumulativeRedW = 1;
                if (cumulativeGreenW > 1) cumulativeGreenW = 1;
                if (cumulativeBlueW > 1) cumulativeBlueW = 1;

                // And clamp to avoid negative lookup
                if (cumulativeAlpha < 0) cumulativeAlpha = 0;
                if (cumulativeRedW < 0) cumulativeRedW = 0;
                if (cumulativeGreenW < 0) cumulativeGreenW = 0;
                if (cumulativeBlueW < 0) cumulativeBlueW = 0;

                retval[i * 4] = (byte)Math.Round(255 * cumulativeBlueW);
                retval[i * 4 + 1] = (byte)Math.Round(255 * cumulativeGreenW);
                retval[i * 4 + 2] = (byte)Math.Round(255 * cumulativeRedW);
                retval[i * 4 + 3] = (byte)Math.Round(255 * cumulativeAlpha);
            }

            return retval;
        }

        /// <summary>
        /// Writes Name.bands.xml next to the executing assembly, where the directory scan finds it
        /// in the next process; any failure is ignored.
        /// </summary>
        public void SaveSettings() {
            try {
                string filename = Name + ".bands.xml";

                using (StreamWriter writer = new StreamWriter(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filename))) {
                    XmlSerializer serializer = new XmlSerializer(typeof(ColorMapTissues));
                    serializer.Serialize(writer, this);
                }
            } catch (Exception) {
            }
        }

        public string SaveAsString() {
            XmlSerializer serializer = new XmlSerializer(typeof(ColorMapTissues));
            using (StringWriter writer = new StringWriter()) {
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Only Name and the band list are taken over; assigning Settings bumps the version so
        /// cached textures rebuild.
        /// </summary>
        public void RestoreFromString(string str) {
            XmlSerializer serializer = new XmlSerializer(typeof(ColorMapTissues));
            using (StringReader reader = new StringReader(str)) {
                var settings = (ColorMapTissues)serializer.Deserialize(reader);
                Name = settings.Name;
                Settings = settings.Settings;
            }
        }

        public static ColorMapTissues FromStream(Stream stream) {
            XmlSerializer serializer = new XmlSerializer(typeof(ColorMapTissues));
            return (ColorMapTissues)serializer.Deserialize(stream);
        }

        public static ColorMapTissues FromResource(string name, string path, Assembly assembly) {
            using (Stream fs = assembly.GetManifestResourceStream(path)) {
                return ColorMapTissues.FromStream(fs);
            }
        }
    }
}
