/*
 * Holds color lookup tables as blue, green, red, alpha byte arrays, turns them into textures, and
 * keeps a static registry of the standard maps. The static constructor fills ColorList with
 * built-in channel ramps, every .lut and .lut4 resource in loaded assemblies and the .lut files
 * next to the executing assembly, and fills TissueList with .bands.xml tables from the same
 * places. CreateTexture first calls the subclass's LoadValues, so tissue tables are regenerated on
 * each upload while gradients keep their bytes. Version is the change counter that
 * ColorMapTextureCache compares to decide when a cached texture is stale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing {
    [Serializable]
    [XmlInclude(typeof(ColorMapGradient))]
    [XmlInclude(typeof(ColorMapTissues))]
    [XmlInclude(typeof(ColorMapGradient2D))]
    public abstract class ColorMap : ICloneable<ColorMap> {

        // 4 bytes per color, 256 colors per length pixel, n lengths per colormap
        protected byte[] _values;

        // Serialized
        protected bool _readOnly = true;
        // Not serialized
        protected string _filename = "";

        protected string _name = "";
        /// <summary>
        /// Change counter: code that changes what the texture should show increments it, and
        /// ColorMapTextureCache rebuilds when it differs from the value it saw.
        /// </summary>
        protected int _version = 0;
        /// <summary>
        /// Number of rows in _values. Width divides the byte count by 4 and by this, so the array
        /// length must be a multiple of 4 * _height. Only the 2D gradients set it above 1.
        /// </summary>
        protected int _height = 1;

        protected abstract void LoadValues(int maxWidth);

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        [XmlIgnore]
        public int Version {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// LoadValues runs first because Width and Height are derived from _values afterwards. A
        /// new Width x Height ARGB texture is created on every call and filled from _values through
        /// a PixelStream.
        /// </summary>
        public ITexture2D CreateTexture(IGraphicsProvider graphicsProvider) {

            LoadValues(graphicsProvider.GraphicsCaps.MaxWidth);

            ITexture2D texture2D = graphicsProvider.CreateSingleTexture2D(new PixelRegion(Width, Height, PixelType.ARGB), 1);

            PixelStream colorStream = new PixelStream(new MemoryStream(_values), Width, Height, PixelType.ARGB);
            colorStream.Fill(texture2D.LockForWriting());
            texture2D.UnlockAll();

            return texture2D;
        }

        public bool ReadOnly {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        /// <summary>
        /// Nothing is recomputed here; the bumped version makes caches call CreateTexture again,
        /// which re-runs LoadValues.
        /// </summary>
        public void ReloadValues() {
            ++_version;
        }

        public int Height {
            get { return _height; }
        }

        /// <summary>
        /// Entries per row, e.g. 3072 bytes with height 3 gives 3072 / 4 / 3 = 256. Throws if
        /// _values is still null.
        /// </summary>
        public int Width {
            get { return _values.Length / 4 / _height; }
        }

        /// <summary>
        /// MemberwiseClone shares the byte array, so without deep the clone and the original see
        /// each other's in-place byte edits.
        /// </summary>
        public virtual ColorMap Clone(bool deep) {
            ColorMap retval = (ColorMap)MemberwiseClone();
            if (deep && _values != null) {
                retval._values = (byte[])_values.Clone();
            }
            return retval;
        }

        /// <summary>
        /// Reads only the first row: the input is clamped to [0, 1] and scaled to the nearest
        /// entry, e.g. 0.5 with Width 256 gives Math.Round(127.5) = 128. The stored blue, green,
        /// red, alpha bytes are passed as red, green, blue, alpha. A tissue map sampled before its
        /// first upload has no values and returns transparent.
        /// </summary>
        public PixelValue Sample(float value) {
            if (_values != null) {
                value = Math.Min(value, 1f);
                value = Math.Max(value, 0f);
                int index = (int)Math.Round(value * (Width - 1));

                return PixelValue.FromByte(_values[4 * index + 2], _values[4 * index + 1], _values[4 * index], _values[4 * index + 3]);
            } else {
                return PixelValue.Transparent;
            }
        }

        #region Standard Colormaps
        /// <summary>
        /// Filled once by the static constructor; the lookups below return these instances
        /// themselves, not copies.
        /// </summary>
        public static List<ColorMapGradient> ColorList = new List<ColorMapGradient>();
        public static List<ColorMapTissues> TissueList = new List<ColorMapTissues>();

        /// <summary>
        /// Order sets list position and which entry a name lookup finds first: fixed ramps,
        /// beta-only ramps, resources, files from the program directory, then the beta-only 2D
        /// maps.
        /// </summary>
        static ColorMap() {
            ColorList.Add(ColorMapGradient.FromChannels(Strings.TransparentGray, Channel.Blue | Channel.Green | Channel.Red | Channel.Alpha));
            ColorList.Add(ColorMapGradient.FromChannels(Strings.Red, Channel.Red | Channel.Alpha));
            ColorList.Add(ColorMapGradient.FromChannels(Strings.Green, Channel.Green | Channel.Alpha));
            ColorList.Add(ColorMapGradient.FromChannels(Strings.Blue, Channel.Blue | Channel.Alpha));
            if (Licensing.IsBeta) {
                ColorList.Add(ColorMapGradient.FromChannels(Strings.Cyan, Channel.Blue | Channel.Green | Channel.Alpha));
                ColorList.Add(ColorMapGradient.FromChannels(Strings.Magenta, Channel.Blue | Channel.Red | Channel.Alpha));
                ColorList.Add(ColorMapGradient.FromChannels(Strings.Yellow, Channel.Green | Channel.Red | Channel.Alpha));
            }

            AddFromResources(ColorList, TissueList);
            AddFromDirectory(ColorList, TissueList, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            if (Licensing.IsBeta) {
                ColorList.Add(ColorMapGradient2D.Flow2D);
                ColorList.Add(ColorMapGradient2D.FMRI);
            }
        }
        #endregion

        #region External Colormaps
        /// <summary>
        /// Loads the optional resources assembly when its file sits beside this one, so its
        /// resources are among the loaded assemblies scanned next. Gradients of each assembly are
        /// sorted by name before being appended; an exception for one assembly drops that
        /// assembly's gradients but keeps tissue tables it already added.
        /// </summary>
        private static void AddFromResources(List<ColorMapGradient> gradientList, List<ColorMapTissues> tissueList) {
            if (System.IO.File.Exists(System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CalbeTro.Graphics.Resources.dll"))) {
                Assembly.Load("CalbeTro.Graphics.Resources");
            }

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies) {
                try {
                    if (assembly.IsDynamic) {
                        continue;
                    }
                    List<ColorMapGradient> lutList = new List<ColorMapGradient>();
                    string[] names = assembly.GetManifestResourceNames();
                    foreach (string name in names) {
                        if (name.EndsWith(".lut", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".lut4", StringComparison.OrdinalIgnoreCase)) {
                            lutList.Add(ColorMapGradient.FromResource(name, name, assembly));
                        } else if (name.EndsWith(".bands.xml", StringComparison.OrdinalIgnoreCase)) {
                            var colorMapTissues = ColorMapTissues.FromResource(name, name, assembly);
                            tissueList.Add(colorMapTissues);
                        }
                    }
                    lutList.Sort((item1, item2) => item1.Name.CompareTo(item2.Name));
                    gradientList.AddRange(lutList);
                }
                catch (Exception) { }
            }
        }

        private static void AddFromDirectory(List<ColorMapGradient> gradientList, List<ColorMapTissues> tissueList, string path) {
            foreach (string filename in Directory.GetFiles(path, "*.bands.xml")) {
                ColorMapTissues colorMapTissues;
                using (FileStream stream = File.OpenRead(filename)) {
                    colorMapTissues = ColorMapTissues.FromStream(stream);
                }
                colorMapTissues._filename = filename;
                tissueList.Add(colorMapTissues);
            }
            foreach (string filename in Directory.GetFiles(path, "*.lut")) {
                ColorMapGradient colorMap;
                using (FileStream stream = File.OpenRead(filename)) {
                    // The suffix picks the parser: .lut4 data carries its own alpha plane, plain
                    // .lut data gets an alpha ramp.
                    if (filename.EndsWith(".lut4", StringComparison.OrdinalIgnoreCase)) {
                        colorMap = ColorMapGradient.FromStreamLUT4(Path.GetFileName(filename), stream);
                    } else {
                        colorMap = ColorMapGradient.FromStream(Path.GetFileName(filename), stream);
                    }
                }
                colorMap._filename = filename;
                gradientList.Add(colorMap);
            }
        }
        #endregion

        #region Gradient Selection
        public static ColorMap GetNamedColorMap(string name) {
            foreach (ColorMap colorMap in ColorList) {
                if (colorMap.Name == name) {
                    return colorMap;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetNamedColorMap this throws when no tissue table has the name, with the name
        /// appended to the message.
        /// </summary>
        public static ColorMap GetNamedTissueMap(string name) {
            foreach (ColorMap tissueMap in TissueList) {
                if (tissueMap.Name == name) {
                    return tissueMap;
                }
            }
            throw new Exception(Strings.UnknownTissueMap + name);
        }

        /// <summary>
        /// Tries LUT_BLACKBDY, then Red, and returns the first found, or null when both are absent.
        /// </summary>
        public static ColorMap GetDefaultColorMap() {
            ColorMap retval = null;
            foreach (string defaultKey in new string[] { Strings.LUT_BLACKBDY, Strings.Red }) {
                retval = GetNamedColorMap(defaultKey);
                if (retval != null) break;
            }
            return retval;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no tissue table was loaded.
        /// </summary>
        public static ColorMapTissues GetDefaultTissueMap() {
            return TissueList[0];
        }
        #endregion
    }
}
