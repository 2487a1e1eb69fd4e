/*
 * Provides one-dimensional gradients whose bytes are fixed at creation: channel ramps, 768-byte
 * planar .lut data, planar .lut4 data with an alpha plane, embedded resources, or a contour
 * pattern. LoadValues does nothing, so CreateTexture uploads whatever Values holds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace Meltavex.PACS.Graphics.Drawing {
    public class ColorMapGradient : ColorMap {

        protected override void LoadValues(int maxWidth) {
            // Keep current values
        }

        /// <summary>
        /// Assigning a new array bumps the version so cached textures rebuild; changing bytes
        /// inside the returned array does not.
        /// </summary>
        public byte[] Values {
            get { return _values; }
            set { _values = value; _version++; }
        }

        #region ColorMap Generators
        /// <summary>
        /// Builds 256 entries where each selected color channel ramps from 0 to 255; alpha ramps
        /// too when selected, otherwise stays 255. E.g. Red | Alpha at i = 128 gives blue 0, green
        /// 0, red 128, alpha 128.
        /// </summary>
        public static ColorMapGradient FromChannels(string name, Channel channels) {
            byte[] values = new byte[4 * 256];
            for (int i = 0; i < 256; i++) {
                if ((channels & Channel.Blue) != 0) {
                    values[4 * i] = (byte)i;
                }
                if ((channels & Channel.Green) != 0) {
                    values[4 * i + 1] = (byte)i;
                }
                if ((channels & Channel.Red) != 0) {
                    values[4 * i + 2] = (byte)i;
                }
                if ((channels & Channel.Alpha) != 0) {
                    values[4 * i + 3] = (byte)i;
                } else {
                    values[4 * i + 3] = 255;
                }
            }
            return new ColorMapGradient { Name = name, _values = values };
        }

        /// <summary>
        /// Reads up to 768 bytes laid out as 256 red, then 256 green, then 256 blue values and
        /// interleaves them as blue, green, red, with alpha equal to the index. Values a shorter
        /// stream does not supply stay 0.
        /// </summary>
        public static ColorMapGradient FromStream(string name, Stream stream) {
            byte[] valuesIn = new byte[256 * 3];
            byte[] valuesOut = new byte[256 * 4];
            stream.Read(valuesIn, 0, (int)Math.Min(stream.Length, valuesIn.Length));

            for (int i = 0; i < 256; i++) {
                valuesOut[4 * i] = valuesIn[i + 512];
                valuesOut[4 * i + 1] = valuesIn[i + 256];
                valuesOut[4 * i + 2] = valuesIn[i + 0];
                valuesOut[4 * i + 3] = (byte)i;
            }

            var cm = new ColorMapGradient();
            // The name is the second-to-last dot-separated piece, e.g. a.LUT_X.lut gives LUT_X;
            // that key is looked up in the string resources, and if absent the LUT_ prefix is
            // removed, giving X. A name without a dot is used unchanged.
            var splitname = name.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (splitname.Length > 1) {
                string newName = Strings.ResourceManager.GetString(splitname[splitname.Length - 2]);
                if (String.IsNullOrEmpty(newName)) {
                    newName = splitname[splitname.Length - 2].Replace("LUT_", "");
                }
                cm.Name = newName;
            } else {
                cm.Name = name;
            }
            cm._values = valuesOut;
            return cm;
        }

        public static ColorMapGradient FromStreamLUT4(string name, Stream stream) {
            // Entry count is the stream length divided by 4; red, green, blue and alpha are read
            // at offsets 0, 256, 512 and 768 plus the index, so a 1024-byte file yields 256
            // entries.
            int count = (int)(stream.Length / 4);
            byte[] valuesIn = new byte[count * 4];
            byte[] valuesOut = new byte[count * 4];
            stream.Read(valuesIn, 0, (int)Math.Min(stream.Length, stream.Length));

            for (int i = 0; i < count; i++) {
                valuesOut[4 * i] = valuesIn[i + 512];
                valuesOut[4 * i + 1] = valuesIn[i + 256];
                valuesOut[4 * i + 2] = valuesIn[i + 0];
                valuesOut[4 * i + 3] = valuesIn[i + 768];
            }
            var cm = new ColorMapGradient();
            var splitname = name.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (splitname.Length > 1) {
                string newName = Strings.ResourceManager.GetString(splitname[splitname.Length - 2]);
                if (String.IsNullOrEmpty(newName)) {
                    newName = splitname[splitname.Length - 2].Replace("LUT4_", "");
                }
                cm.Name = newName;
            } else {
                cm.Name = name;
            }
            cm._values = valuesOut;
            return cm;
        }

        /// <summary>
        /// Any name not ending in .lut goes to the .lut4 parser; the resource stream is disposed
        /// after parsing.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Not causing us problems.")]
        public static ColorMapGradient FromResource(string name, string path, Assembly assembly) {
            if (name.EndsWith(".lut", StringComparison.OrdinalIgnoreCase)) {
                using (Stream fs = assembly.GetManifestResourceStream(path)) {
                    return ColorMapGradient.FromStream(name, fs);
                }
            } else {
                using (Stream fs = assembly.GetManifestResourceStream(path)) {
                    return ColorMapGradient.FromStreamLUT4(name, fs);
                }
            }
        }

        /// <summary>
        /// Each access builds a new map: a gray ramp in which every index with i % 10 == 1 (1, 11,
        /// 21, ...) is pure blue, all fully opaque.
        /// </summary>
        public static ColorMapGradient ContourMap {
            get {
                ColorMapGradient contourMap = new ColorMapGradient();

                byte[] values = new byte[256 * 4];

                for (int i = 0; i < 256; i++) {
                    if (i % 10 == 1) {
                        values[4 * i] = 255;
                        values[4 * i + 1] = 0;
                        values[4 * i + 2] = 0;
                    } else {
                        values[4 * i] = (byte)i;
                        values[4 * i + 1] = (byte)i;
                        values[4 * i + 2] = (byte)i;
                    }
                    values[4 * i + 3] = 255;
                }

                contourMap._values = values;
                contourMap.Name = "ContourMap";

                return contourMap;
            }
        }
        #endregion
    }
}
