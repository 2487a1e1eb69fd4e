/*
 * Looks up which anatomical atlas structures contain a point, and projects those structures into
 * image space so they can be drawn as colored highlights. TalairachAtlas holds five region sets
 * (hemispheres, lobes, gyri, tissue type and cell type) read from embedded resources, and five
 * flags choose which sets a lookup includes. Initialize must run before GetStructures or
 * TranslateToImageSpace, because both read the loaded sets. TranslateToImageSpace fills each
 * region's TransformedPoints, and GetStructures hands that same mask out in each AtlasItem it
 * returns. AtlasItem and StructureViewModel are small name-plus-color records that compare equal
 * by reference or by name and color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Media = System.Windows.Media;
namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
    /// <summary>
    /// One hit from a structure lookup: the region's name, its highlight color and its mask in
    /// image space.
    /// </summary>
    class AtlasItem
    {
        public AtlasItem(string name, HighlightColor color, BitStreamSystem points)
        {
            Name = name;
            Color = color;
            Points = points;
        }

        public string Name { get; private set; }
        public HighlightColor Color { get; private set; }
        public BitStreamSystem Points { get; private set; }

        // Override the Object.Equals(object o) method:
        public override bool Equals(object obj)
        {
            // The `as` cast turns a non-AtlasItem argument into null, so the typed overload
            // returns false for it.
            return Equals(obj as AtlasItem);
        }

        public bool Equals(AtlasItem obj)
        {
            // base.Equals here is Object's reference equality, so the same instance matches at
            // once. Otherwise two distinct items match when Name and Color are equal; Points is
            // not compared.
            bool result = base.Equals(obj);
            if (!result && obj != null)
                result = Name == obj.Name && Color == obj.Color;

            return result;
        }

        // Define the != and == operators
        public static bool operator ==(AtlasItem lhs, AtlasItem rhs)
        {
            bool result = false;
            // The casts to object stop this check from calling the overloaded operator again,
            // which would recurse without end. Two nulls are equal, and null never equals an
            // instance.
            if ((object)lhs == null)
                result = (object)rhs == null;
            else
                result = lhs.Equals(rhs);

            return result;
        }

        public static bool operator !=(AtlasItem lhs, AtlasItem rhs)
        {
            bool result = false;
            if ((object)lhs == null)
                result = (object)rhs != null;
            else
                result = !lhs.Equals(rhs);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Display form of a structure: the name plus a WPF brush built from the given color.
    /// </summary>
    public class StructureViewModel
    {
        public StructureViewModel(string name, Media.Color color)
        {
            Name = name;
            // Each instance gets its own new brush, so Color holds a different brush object for
            // every view model.
            Color = new Media.SolidColorBrush(color);
        }

        public string Name { get; private set; }
        public Media.Brush Color { get; private set; }

        // Override the Object.Equals(object o) method:
        public override bool Equals(object obj)
        {
            return Equals(obj as StructureViewModel);
        }

        public bool Equals(StructureViewModel obj)
        {
            // Same rule as AtlasItem: reference identity first, then Name and Color.
            bool result = base.Equals(obj);
            if (!result && obj != null)
                result = Name == obj.Name && Color == obj.Color;

            return result;
        }

        // Define the != and == operators
        public static bool operator ==(StructureViewModel lhs, StructureViewModel rhs)
        {
            bool result = false;
            if ((object)lhs == null)
                result = (object)rhs == null;
            else
                result = lhs.Equals(rhs);

            return result;
        }

        public static bool operator !=(StructureViewModel lhs, StructureViewModel rhs)
        {
            bool result = false;
            if ((object)lhs == null)
                result = (object)rhs != null;
            else
                result = !lhs.Equals(rhs);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    class TalairachAtlas
    {
        /// <summary>
        /// Set at the start of Initialize, so later calls return without reloading anything.
        /// </summary>
        bool _initialized = false;
        VoiMapResource _hemispheres;
        VoiMapResource _lobes;
        VoiMapResource _gyrus;
        VoiMapResource _tissueType;
        VoiMapResource _cellType;

        public TalairachAtlas()
        {
            // All five region sets are included by default. Callers can turn any of them off
            // before calling GetStructures.
            IncludeHemispheres = true;
            IncludeLobes = true;
            IncludeGyri = true;
            IncludeTissueType = true;
            IncludeCellType = true;
        }

        public bool IncludeHemispheres { get; set; }
        public bool IncludeLobes { get; set; }
        public bool IncludeGyri { get; set; }
        public bool IncludeTissueType { get; set; }
        public bool IncludeCellType { get; set; }

        /// <summary>
        /// Each set is a gzip-compressed, binary-serialized VoiMapResource embedded in this
        /// assembly under the Maps namespace. It is decompressed, deserialized and given a fixed
        /// color per set: green, blue, cyan, magenta and yellow in load order.
        /// </summary>
        public void Initialize()
        {
            if (!_initialized)
            {
                _initialized = true;

                // Deserialize maps
                string nsmaps = "Meltavex.PACS.Graphics.Drawing.Modules.Atlas.Maps";
                System.IO.Compression.GZipStream zmap = null;

                var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Runtime.Serialization.IFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                zmap = new System.IO.Compression.GZipStream(executingAssembly.GetManifestResourceStream(string.Format("{0}.hemispheres.map.gz", nsmaps)), System.IO.Compression.CompressionMode.Decompress);
                _hemispheres = (VoiMapResource)bf.Deserialize(zmap);
                _hemispheres.Color = HighlightColor.Green;

                zmap = new System.IO.Compression.GZipStream(executingAssembly.GetManifestResourceStream(string.Format("{0}.lobes.map.gz", nsmaps)), System.IO.Compression.CompressionMode.Decompress);
                _lobes = (VoiMapResource)bf.Deserialize(zmap);
                _lobes.Color = HighlightColor.Blue;

                zmap = new System.IO.Compression.GZipStream(executingAssembly.GetManifestResourceStream(string.Format("{0}.gyrus.map.gz", nsmaps)), System.IO.Compression.CompressionMode.Decompress);
                _gyrus = (VoiMapResource)bf.Deserialize(zmap);
                _gyrus.Color = HighlightColor.Cyan;

                zmap = new System.IO.Compression.GZipStream(executingAssembly.GetManifestResourceStream(string.Format("{0}.tissuetype.map.gz", nsmaps)), System.IO.Compression.CompressionMode.Decompress);
                _tissueType = (VoiMapResource)bf.Deserialize(zmap);
                _tissueType.Color = HighlightColor.Magenta;

                zmap = new System.IO.Compression.GZipStream(executingAssembly.GetManifestResourceStream(string.Format("{0}.celltype.map.gz", nsmaps)), System.IO.Compression.CompressionMode.Decompress);
                _cellType = (VoiMapResource)bf.Deserialize(zmap);
                _cellType.Color = HighlightColor.Yellow;
            }
        }

        /// <summary>
        /// For a voxel, lookup atlas structures it is in
        /// </summary>
        /// <param name="pt">A point in the atlas space</param>
        /// <returns>The name and color highlight of structure</returns>
        public IEnumerable<AtlasItem> GetStructures(Vector3s pt)
        {
            // Results come back grouped in a fixed order: hemispheres, lobes, gyri, tissue type,
            // then cell type. A point inside no region, or with every flag off, gives an empty
            // list.
            List<AtlasItem> selected = new List<AtlasItem>();
            if (IncludeHemispheres)
            {
                foreach (VoiMap m in _hemispheres.Maps)
                {
                    if (m.ContainsPoint(pt))
                        selected.Add(new AtlasItem(m.Name, m.Color, m.TransformedPoints));
                }
            }
            if (IncludeLobes)
            {
                foreach (VoiMap m in _lobes.Maps)
                {
                    if (m.ContainsPoint(pt))
                        selected.Add(new AtlasItem(m.Name, m.Color, m.TransformedPoints));
                }
            }
            if (IncludeGyri)
            {
                foreach (VoiMap m in _gyrus.Maps)
                {
                    if (m.ContainsPoint(pt))
                        selected.Add(new AtlasItem(m.Name, m.Color, m.TransformedPoints));
                }
            }
            if (IncludeTissueType)
            {
                foreach (VoiMap m in _tissueType.Maps)
                {
                    if (m.ContainsPoint(pt))
                        selected.Add(new AtlasItem(m.Name, m.Color, m.TransformedPoints));
                }
            }
            if (IncludeCellType)
            {
                foreach (VoiMap m in _cellType.Maps)
                {
                    if (m.ContainsPoint(pt))
                        selected.Add(new AtlasItem(m.Name, m.Color, m.TransformedPoints));
                }
            }
            return selected;
        }

        /// <summary>
        /// Creates a set of highlights in screen space with the color corresponding to the 
        /// atlas structures.
        /// </summary>
        /// <param name="apt">The transformer to invert data between atlas/screen space</param>
        public void TranslateToImageSpace(IAtlasPointTransformer apt, Action<ProgressStatus, float> callback)
        {
            // Progress is reported as Starting at 0, then one Update per processed slice as a
            // percentage, then Complete at 100.
            if (callback != null)
                callback(ProgressStatus.Starting, 0f);

            // bss becomes the union of every region in all five sets. It is used below as a quick
            // test that skips image voxels landing outside all anatomy before the per-region
            // checks.
            BitStreamSystem bss = new BitStreamSystem();
            // Create an overall mask of valid anatomy (to deal with offsets)
            foreach (VoiMap m in _hemispheres.Maps)
            {
                // Old results are cleared for every region whatever the Include flags say, so each
                // call rebuilds the masks from scratch.
                m.TransformedPoints.ClearBits();
                bss.OrBits(m.Points);
            }
            foreach (VoiMap m in _lobes.Maps)
            {
                m.TransformedPoints.ClearBits();
                bss.OrBits(m.Points);
            }
            foreach (VoiMap m in _gyrus.Maps)
            {
                m.TransformedPoints.ClearBits();
                bss.OrBits(m.Points);
            }
            foreach (VoiMap m in _tissueType.Maps)
            {
                m.TransformedPoints.ClearBits();
                bss.OrBits(m.Points);
            }
            foreach (VoiMap m in _cellType.Maps)
            {
                m.TransformedPoints.ClearBits();
                bss.OrBits(m.Points);
            }

            // The loop walks every voxel of the transformer's image-space bounds and maps it into
            // atlas space. It does not start from atlas voxels, so every image voxel is tested
            // exactly once.
            Region3i bounds = apt.Bounds;

            // Slices along z run in parallel. For example, with Depth 50, finishing z = 10 reports
            // 20, but parallel slices can report their percentages out of order.
            System.Threading.Tasks.Parallel.For(0, bounds.Depth, (int z) =>
            {
                for (int y = 0; y < bounds.Height; y++)
                {
                    for (int x = 0; x < bounds.Width; x++)
                    {
                        Vector3s slicept = new Vector3s(x, y, z);
                        // Translate from screen space to atlas space
                        Vector3 vec = apt.GetTransformedPoint((Vector3)slicept);
                        // Rounding snaps the transformed point to the nearest atlas voxel. Regions
                        // are tested on integer coordinates only.
                        Vector3s atlaspt = Vector3s.Round(vec);

                        if (bss[atlaspt])
                        {
                            foreach (VoiMap m in _hemispheres.Maps)
                            {
                                if (m.ContainsPoint(atlaspt))
                                    m.TransformedPoints[slicept] = true;
                            }
                            foreach (VoiMap m in _lobes.Maps)
                            {
                                if (m.ContainsPoint(atlaspt))
                                    m.TransformedPoints[slicept] = true;
                            }
                            foreach (VoiMap m in _gyrus.Maps)
                            {
                                if (m.ContainsPoint(atlaspt))
                                    m.TransformedPoints[slicept] = true;
                            }
                            foreach (VoiMap m in _tissueType.Maps)
                            {
                                if (m.ContainsPoint(atlaspt))
                                    m.TransformedPoints[slicept] = true;
                            }
                            foreach (VoiMap m in _cellType.Maps)
                            {
                                if (m.ContainsPoint(atlaspt))
                                    m.TransformedPoints[slicept] = true;
                            }
                        }
                    }
                    // Hack: since this is a UI thread...
                    Application.DoEvents();
                }

                if (callback != null)
                    callback(ProgressStatus.Update, (float)z / bounds.Depth * 100f);
            });

            if (callback != null)
                callback(ProgressStatus.Complete, 100f);
        }
    }
}
