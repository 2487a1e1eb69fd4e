/*
 * Looks up which atlas structures contain a voxel and projects every structure onto an image grid.
 * Initialize must run first because it fills _gyri, which every other member reads. It loads an
 * atlas.xml file from a fixed folder under the common application data directory when one exists,
 * marking the atlas as custom. Otherwise it loads a gzip-compressed, binary-serialized resource
 * embedded in the assembly. Transform and TranslateToMNISpace rebuild each map's TransformedPoints
 * from its Points, and GetStructuresTransformed tests against those rebuilt sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    class ActivationAtlas
    {
        /// <summary>
        /// The flag is set before loading, so any later call returns at once, even if the first
        /// load threw.
        /// </summary>
        private bool _initialized = false;
        protected bool _customAtlas = false;
        protected VoiMapResource _gyri;
        public void Initialize()
        {
            if (!_initialized)
            {
                _initialized = true;

                // A user atlas replaces the embedded one entirely, and the embedded resource is
                // then never read.
                if (LoadCustomAtlas() == true)
                {
                    _customAtlas = true;
                    return;
                }

                var prefix = "Meltavex.PACS.Graphics.Drawing.Modules.Atlas.Maps";
                GZipStream gzStream = null;
                Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                IFormatter formatter = new BinaryFormatter();
                // The resource name is the fixed namespace prefix followed by gyrus.map.gz, and it
                // is decompressed as it is read.
                gzStream = new GZipStream(a.GetManifestResourceStream(string.Format("{0}.gyrus.map.gz", prefix)), CompressionMode.Decompress);
                _gyri = (VoiMapResource)formatter.Deserialize(gzStream);
                _gyri.Color = HighlightColor.Blue;

            }
        }
        #region User-Defined Atlases
        /// <summary>
        /// Returns true only when atlas.xml exists and was read into _gyri. The atlas creator model
        /// saves its output to this same folder and file name.
        /// </summary>
        private bool LoadCustomAtlas()
        {
            bool customAtlas = false;

            // Set the path to the workspace
            string workspacePath = System.IO.Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData), "Meltavex", "FMRI", "Atlas");

            // If the file is absent, false is returned and _gyri is left untouched.
            workspacePath = Path.Combine(workspacePath, string.Format("{0}.xml", "atlas"));
            if (File.Exists(workspacePath))
            {
                // Create the serialization attribute
                XmlSerializer serializationMapDefinition = new XmlSerializer(typeof(VoiMapResource));
                FileStream structureStream = new FileStream(workspacePath, FileMode.Open);
                _gyri = (VoiMapResource)serializationMapDefinition.Deserialize(structureStream);
                _gyri.Color = HighlightColor.Blue;
                structureStream.Close();
                structureStream.Dispose();
                structureStream = null;
                customAtlas = true;
            }

            return customAtlas;

        }
        #endregion

        /// <summary>
        /// Collects every map whose Points contain the voxel, in Maps order. An empty list means no
        /// structure covers the voxel, and overlapping structures all appear.
        /// </summary>
        public IEnumerable<VoiMap> GetStructures(Vector3s pt)
        {
            List<VoiMap> maps = new List<VoiMap>();
            foreach (var map in _gyri.Maps)
            {
                if (map.ContainsPoint(pt) == true)
                {
                    maps.Add(map);
                }
            }
            return maps;
        }
        /// <summary>
        /// Uses the same test as GetStructures but stops at the first hit. The list therefore holds
        /// zero or one map, and where structures overlap the earlier map in Maps wins.
        /// </summary>
        public IEnumerable<VoiMap> GetStructuresNoOverlap(Vector3s pt)
        {
            List<VoiMap> maps = new List<VoiMap>();
            foreach (var map in _gyri.Maps)
            {
                if (map.ContainsPoint(pt) == true)
                {
                    maps.Add(map);
                    break;
                }
            }
            return maps;
        }
        /// <summary>
        /// Tests TransformedPoints rather than Points, so the result reflects only the most recent
        /// Transform or TranslateToMNISpace run.
        /// </summary>
        public IEnumerable<VoiMap> GetStructuresTransformed(Vector3s pt)
        {
            List<VoiMap> maps = new List<VoiMap>();
            foreach (var map in _gyri.Maps)
            {
                if (map.ContainsPointTransformed(pt) == true)
                {
                    maps.Add(map);
                }
            }
            return maps;
        }
        /// <summary>
        /// Matches names exactly. The first match wins, and null is returned when none is found.
        /// </summary>
        public VoiMap GetVoiMap(string structureName)
        {
            return _gyri.Maps.FirstOrDefault(o => o.Name == structureName);
        }

        /// <summary>
        /// Clears each map's TransformedPoints, then maps every set point in Points and rounds it
        /// to a voxel. Several points may round to the same voxel, which is simply set again.
        /// </summary>
        public virtual void Transform(ICoordinateTransformer transformer)
        {
            if (_customAtlas == true)
            {
                foreach (var voi in _gyri.Maps)
                {
                    voi.TransformedPoints.ClearBits();
                    foreach (var pt in voi.Points.GetBits())
                    {
                        var transformedPoint = Vector3s.Round(transformer.TransformCoordinate(pt));
                        voi.TransformedPoints[transformedPoint] = true;
                    }
                }
            }
            else
            {
                // For the embedded atlas, points first pass through the inverse of
                // Matrix.MNI2Talairach combined with RotationZ(π), then through the caller's
                // transformer. Custom atlas points go straight to the transformer.
                var mni2talairach = Matrix.Invert(Matrix.MNI2Talairach) * Matrix.RotationZ((float)Math.PI);
                foreach (var map in _gyri.Maps)
                {
                    map.TransformedPoints.ClearBits();
                    foreach (var pt in map.Points.GetBits())
                    {
                        var ptTransformed = Vector3.TransformCoordinate(pt, mni2talairach);
                        var transformedPoint = Vector3s.Round(transformer.TransformCoordinate(ptTransformed));
                        map.TransformedPoints[transformedPoint] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Works backwards from each grid voxel rather than forwards from atlas points. Every grid
        /// voxel is tested once and marked according to where it lands in the atlas.
        /// </summary>
        public void TranslateToMNISpace(Image3DGrid i3dGrid, Action<ProgressStatus, float> callback)
        {
            if (callback != null)
                callback(ProgressStatus.Starting, 0);
            BitStreamSystem bss = new BitStreamSystem();
            foreach (var map in _gyri.Maps)
            {
                map.TransformedPoints.ClearBits();
                // bss gathers every map's Points, so one lookup per voxel can skip the per-map
                // tests for voxels outside all structures.
                bss.OrBits(map.Points);
            }

            // Runs in the reverse direction to Transform: grid voxel to world coordinates, then
            // through MNI2Talairach and RotationZ(π) into atlas coordinates.
            Matrix toTalairach = Matrix.MNI2Talairach * Matrix.RotationZ((float)Math.PI);
            Matrix toWorld = i3dGrid.ToWorldTransform;
            Region3i bounds = i3dGrid.PixelRegion.Bounds;

            // Slices run in parallel on worker threads, so the callback is invoked from those
            // threads and progress values can arrive out of order. For example, slice z = 10 of 40
            // reports 25.
            System.Threading.Tasks.Parallel.For(0, bounds.Depth, z =>
            {
                for (int y = 0; y < bounds.Height; ++y)
                {

                    for (int x = 0; x < bounds.Width; ++x)
                    {
                        Vector3s p = new Vector3s(x, y, z);
                        Vector3 wp = Vector3.TransformCoordinate((Vector3)p, toWorld);
                        wp = Vector3.TransformCoordinate(wp, toTalairach);
                        Vector3s mnisp = Vector3s.Round(wp);
                        if (bss[mnisp] == true)
                        {
                            foreach (var map in _gyri.Maps)
                            {
                                if (map.ContainsPoint(mnisp) == true)
                                {
                                    // Stores the grid voxel p, not the atlas voxel, so
                                    // TransformedPoints ends up in grid coordinates.
                                    map.TransformedPoints[p] = true;
                                }
                            }
                        }
                    }
                    System.Windows.Forms.Application.DoEvents();
                }
                if (callback != null)
                    callback(ProgressStatus.Update, (float)z / (float)bounds.Depth * 100.0f);
            });

            if (callback != null)
                callback(ProgressStatus.Complete, 100);

        }

        /// <summary>
        /// Passes the grid to every map's CloseTransformedPoints, in Maps order.
        /// </summary>
        public void CloseTransformedMaps(Image3DGrid i3dGrid)
        {
            foreach (var map in _gyri.Maps)
            {
                map.CloseTransformedPoints(i3dGrid);
            }
        }

        /// <summary>
        /// Returns what _gyri.Maps returns, with no copy made here.
        /// </summary>
        public IEnumerable<VoiMap> GetAllStructures()
        {
            return _gyri.Maps;
        }

    }
    /// <summary>
    /// Differs from the base class only for a custom atlas, whose points are taken as already being
    /// in the target space.
    /// </summary>
    class ActivationAtlasMNI : ActivationAtlas
    {
        public override void Transform(ICoordinateTransformer transformer)
        {
            if (_customAtlas == true)
            {
                foreach (var map in _gyri.Maps)
                {
                    // Copies the custom atlas points unchanged, with no transformer applied.
                    map.TransformedPoints = map.Points.Copy();

                }
            }
            else
            {
                // Follows the same path as the base class for the embedded atlas.
                var mni2talairach = Matrix.Invert(Matrix.MNI2Talairach) * Matrix.RotationZ((float)Math.PI);
                foreach (var map in _gyri.Maps)
                {
                    map.TransformedPoints.ClearBits();
                    foreach (var pt in map.Points.GetBits())
                    {
                        var ptTransformed = Vector3.TransformCoordinate(pt, mni2talairach);
                        var transformedPoint = Vector3s.Round(transformer.TransformCoordinate(ptTransformed));
                        map.TransformedPoints[transformedPoint] = true;
                    }
                }
            }
        }
    }
}
