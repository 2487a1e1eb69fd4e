/*
 * Computes and stores results of region-growing passes over a voxel volume, with timing and pixel
 * counts. RegionCenterline runs a stepped Dijkstra pass over a region's interior, weighted by a
 * boundary-distance map, and keeps the resulting per-voxel parent map. From that map it finds the
 * voxel furthest from the seed, the path length and the radius statistics along that path.
 * RegionBranches takes the centerline's parent map and builds a branch tree, then counts nodes and
 * leaves and sums their lengths. Both derive from RegionGrowingBase, which times each Run with a
 * stopwatch and serializes seconds, pixels and throughput as XML attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Meltavex.PACS.Graphics;


namespace Meltavex.PACS.Graphics.Drawing
{
    #region public class RegionCenterline : RegionGrowingBase
    /// <summary>
    /// Centerline result: Run fills PathMap first, then derives every other field from it, so
    /// PathMap must be set before the getters are called.
    /// </summary>
    [Serializable, DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class RegionCenterline : RegionGrowingBase
    {
        [XmlAttribute]
        public float Length;

        [XmlElement]
        public Vector3s Start;

        [XmlElement("End")]
        public Vector3s FurthestFromStart;

        [XmlAttribute]
        public float RadiusAvg;

        [XmlAttribute]
        public float RadiusStDev;

        /// <summary>
        /// Per-voxel Dijkstra result: Distance from the seed plus a ParentOffset pointing one step
        /// back toward it, where a zero offset marks the root. It is not serialized, so a
        /// deserialized instance has only the scalar summaries.
        /// </summary>
        [XmlIgnore]
        public SparceArray<PathInfo> PathMap;

        #region public long MemoryUsage
        [XmlIgnore]
        public long MemoryUsage
        {
            get { return PathMap == null ? 0 : PathMap.MemoryUsage; }
        }
        #endregion

        #region private string DebuggerDisplay
        private string DebuggerDisplay
        {
            get
            {
                return string.Format("Centerline length: {0} memory: {1}", Length, Util.FormatMemory(MemoryUsage));
            }
        }
        #endregion

        #region public static RegionCenterline Run(...)
        /// <summary>
        /// Returns null if either input map is missing. The order of steps matters:
        /// FurthestFromStart must be set before GetLength and the parameterless GetRegionPath,
        /// which read it, and Start must be set before that path is walked.
        /// </summary>
        public static RegionCenterline Run(RegionDistance distance, RegionInterior interior, Vector3s start, int step, float zlen, IProgressTracker progressTracker)
        {
            if (distance == null || interior == null)
                return null;

            var distmap = distance.DistMap;

            var centerline = new RegionCenterline();
            centerline._processedSeconds.Start();
                centerline.PathMap = Grow.ComputeDijkstrasMapStepped(interior.Included, distmap, start, (short)step, zlen, progressTracker,
                    (v, d) => { centerline.ProcessedPixels++; return 0xffff - distmap[v].DistanceSq; }, null);
                centerline.Start = start;
                centerline.FurthestFromStart = centerline.GetFurthestFromStart();
                centerline.Length = (float)centerline.GetLength();
                var path = centerline.GetRegionPath();
                // Radius at a path voxel is the square root of its squared boundary distance.
                // RadiusStDev below is the population standard deviation of those radii around
                // RadiusAvg.
                centerline.RadiusAvg = (float)path.Average(v => Math.Sqrt(distmap[v].DistanceSq));
                centerline.RadiusStDev = (float)Math.Sqrt(path.Average(v => Math.Pow(centerline.RadiusAvg - Math.Sqrt(distmap[v].DistanceSq), 2)));
            centerline._processedSeconds.Stop();
            return centerline;
        }
        #endregion

        #region public double GetLength()
        public double GetLength()
        {
            // Length is the accumulated Dijkstra distance at the furthest voxel, in whatever units
            // the cost function and step produced.
            return PathMap[FurthestFromStart].Distance;
        }
        #endregion

        #region public IEnumerable<Vector3s> GetRegionPath(Vector3s start, Vector3s end)
        /// <summary>
        /// Shortest path from end to start.
        /// </summary>
        /// <param name="start">The location where the path should end.</param>
        /// <param name="end">The location where the path should start.</param>
        /// <returns></returns>
        public IEnumerable<Vector3s> GetRegionPath(Vector3s start, Vector3s end)
        {
            // The iterator is lazy, so PathMap is read only while enumerating. It yields end
            // first, then each parent in turn. It stops after yielding start or on reaching a
            // voxel with a zero parent offset, so if start is not an ancestor of end, the last
            // voxel yielded is the root instead.
            var v = end;
            yield return v;
            var m = this.PathMap;
            var p = m[v];
            while (v != start && !p.ParentOffset.Equals(Vector3b.Zero))
            {
                v = p.GetParent(v);
                yield return v;
                p = m[v];
            }
        }
        #endregion

        #region public IEnumerable<Vector3s> GetRegionPath(Vector3s end)
        public IEnumerable<Vector3s> GetRegionPath(Vector3s end)
        {
            return GetRegionPath(Start, end);
        }
        #endregion

        #region public IEnumerable<Vector3s> GetRegionPath()
        public IEnumerable<Vector3s> GetRegionPath()
        {
            return GetRegionPath(Start, FurthestFromStart);
        }
        #endregion

        #region public Vector3s GetFurthestFromStart()
        public Vector3s GetFurthestFromStart()
        {
            // The voxel with the largest accumulated Distance in the map becomes the far end of
            // the centerline.
            return PathMap.MaxVector(p => p.Distance);
        }
        #endregion
    }
    #endregion

    #region public class RegionBranches : RegionGrowingBase
    /// <summary>
    /// Branch-tree result built on top of a finished RegionCenterline's PathMap.
    /// </summary>
    [Serializable, DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class RegionBranches : RegionGrowingBase
    {
        [XmlAttribute]
        public int TreeNodes;

        [XmlAttribute]
        public int TreeLeaves;

        [XmlAttribute]
        public float TotalLength;

        [XmlIgnore]
        public TreeNode<Vector3s> Tree;

        [XmlIgnore]
        public long MemoryUsage
        {
            // Estimated as node count times the marshaled size of the tree's type.
            get { return Tree == null ? 0 : Tree.Count() * Marshal.SizeOf(Tree.GetType()); }
        }

        #region private string DebuggerDisplay
        private string DebuggerDisplay
        {
            get
            {
                return string.Format("Branches leaves: {0} memory: {1}", TreeLeaves, Util.FormatMemory(MemoryUsage));
            }
        }
        #endregion

        #region public static RegionBranches Run(...)
        public static RegionBranches Run(RegionCenterline centerline, RegionDistance distance, Vector3s start, Vector3s end,
            int step, int branchLevels, float minBranchToRadiusRatio, float zlen, IProgressTracker progressTracker)
        {
            if (centerline == null || distance == null)
                return null;

            var branches = new RegionBranches();
            branches._processedSeconds.Start();
                branches.Tree = Grow.FindBranchesStepped(centerline.PathMap, distance.DistMap, start, end, 
                    step, branchLevels, minBranchToRadiusRatio, progressTracker);
                branches.TreeNodes = branches.Tree.GetAllDescendants().Count();
                branches.TreeLeaves = branches.Tree.FindAllLeaves().Count();
                // Each descendant contributes the length of its own one-step parent offset, with Z
                // scaled by zlen for anisotropic slices. For example, offset (1,0,1) with zlen 2
                // gives sqrt(1+0+4) ≈ 2.24.
                branches.TotalLength = branches.Tree.GetAllDescendants().Sum(n => { var v = centerline.PathMap[n.Data].ParentOffset; return (float)Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z * zlen * zlen); });
                branches._processedPixels = 0; // we use centerline's count.
            branches._processedSeconds.Stop();
            return branches;
        }
        #endregion

        #region private static TreeNode<Vector3s> MakeTreePath(RegionCenterline centerline, Vector3s start, Vector3s end)
        private static TreeNode<Vector3s> MakeTreePath(RegionCenterline centerline, Vector3s start, Vector3s end)
        {
            // The path list runs from end to start. The Aggregate below wraps each voxel around
            // the previous node, so end becomes the leaf and start becomes the root of a single
            // chain.
            var p = centerline.GetRegionPath(start, end).ToList();
            // sometimes the tree path isn't complete, we can detect this if the path doesn't run from end to start.
            if( p.First() != end || p.Last() != start)
                return new TreeNode<Vector3s>(start, new TreeNode<Vector3s>(end));
            else
            return p.Aggregate((TreeNode<Vector3s>)null, (tail, v) => new TreeNode<Vector3s>(v, tail));
        }
        #endregion
    }
    #endregion

    #region [Serializable, DebuggerDisplay("{DebuggerDisplay,nq}")] public class RegionGrowingBase
    /// <summary>
    /// Timing and pixel-count bookkeeping shared by region results. Run methods start and stop
    /// _processedSeconds around their work.
    /// </summary>
    [Serializable, DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class RegionGrowingBase
    {
        /// <summary>
        /// The time in seconds the processing took, when set by serialization.
        /// </summary>
        protected double? _secs;
        /// <summary>
        /// Incremented by RegionCenterline's cost callback through ProcessedPixels.
        /// </summary>
        protected ulong _processedPixels;

        #region private string DebuggerDisplay
        private string DebuggerDisplay
        {
            get
            {
                return string.Format("RegionGrowningBase pixels: {0} sec: {1:0.00} ", ProcessedPixels, ProcessedSeconds);
            }
        }
        #endregion

        #region public double ProcessedSeconds
        /// <summary>
        /// The time in seconds the processing took.
        /// </summary>
        [XmlAttribute("Seconds")]
        public double ProcessedSeconds
        {
            // A value set by deserialization takes precedence over the live stopwatch.
            get { return _secs.HasValue ? _secs.Value : _processedSeconds.Elapsed.TotalSeconds; } 
            set { _secs = value; } // used at serialization requires a setter.
        }
        #endregion

        protected Stopwatch _processedSeconds = new Stopwatch();

        #region public ulong ProcessedPixels
        [XmlAttribute("Pixels")]
        public ulong ProcessedPixels
        {
            get { return _processedPixels; }
            set { _processedPixels = value; } // serialization requires a setter.
        }
        #endregion

        #region public ulong ProcessedThroughput
        [XmlAttribute("PixPerSec")]
        public ulong ProcessedThroughput
        {
            // Always recomputed as pixels per second and truncated to an integer. The setter
            // discards its value, so a deserialized throughput comes from the stored Pixels and
            // Seconds.
            get { return (ulong)(ProcessedPixels / ProcessedSeconds); }
            set { } // used at serialization requires a setter.
        }
        #endregion
    }
    #endregion
}
