/*
 * Segments a blood vessel from a clicked voxel in a 3D image and then derives its centerline and
 * cross-section measurements. For a new region, GrowStart grows a sphere from the click and checks
 * the intensity histogram statistically to pick a min/max intensity window. GrowStep then grows
 * the vessel breadth-first as a tree of sphere-limited steps. The `sampled` and `inside` masks are
 * shared by every step of one search. RunFinderNewRegion returns a Region holding those masks, the
 * window and a minimum radius. ComputeCenterlineTree turns that Region into a distance map, a path
 * map and a centerline tree, which RunFinderExistingRegion later needs to graft branches on.
 * CreateVesselMetrics marches rays around each spline to measure the vessel, and all behaviour
 * reads the one static Settings object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;

using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.RegionGrowing;
using System.Windows;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Region finder that turns a click into a vessel region, centerline tree and optional
    /// per-spline perimeter metrics.
    /// </summary>
    public class VesselFinder : RegionPathFinder
    {
        /// <summary>
        /// Static, so every VesselFinder instance and every tools window reads and writes the same
        /// settings, and FinderSettings hands out this same object.
        /// </summary>
        static Settings _settings = new Settings();
        /// <summary>
        /// Plain public fields read directly by the finder at each run, so a change takes effect on
        /// the next click or metrics pass.
        /// </summary>
        public class Settings : SettingsBase
        {
            const bool debug = false;

            // Dev/Debug
            public bool AndersonDarlingTest = false;
            [Visibility(false)]
            public bool UseOtsuThresholding = false;
            [Visibility(false)]
            public bool RestartOnBranching = false;
            [Visibility(false)]
            public bool OutputHistogramsToFile = false;
            [Visibility(false)]
            public bool UseRootRadius = false;

            // Debug Highlights
            public bool HighlightInside = false;
            [Visibility(false)]
            public bool HighlightDiscovery = false;
            [Visibility(false)]
            public bool HighlightEdges = false;
            [Visibility(false)]
            public bool HighlightGrowPts = false;
            [Visibility(false)]
            public bool HighlightDeadEnds = false;
            [Visibility(false)]
            public bool CreateRegionDots = false;

            // Predefined for sensitivity slider
            public void SetSensitivity(int s)
            {
                // Maps a slider value onto four growth and branching fields; for example s = 5
                // gives IgnorePathsSmallerThanFrac .275, IgnoreRadiusJump 3, BranchLevels 6 and
                // MinBranchToRadiusRatio 6, since 6.5 rounds to even. Values outside 0..10 are not
                // clamped and extrapolate past the end points.
                IgnorePathsSmallerThanFrac = Lerp(s, .4f, .15f);
                // The integer literals select the int overload, so IgnoreRadiusJump only ever
                // receives whole numbers here even though the field is a float.
                IgnoreRadiusJump = Lerp(s, 1, 5);
                BranchLevels = Lerp(s, 2, 10);
                MinBranchToRadiusRatio = Lerp(s, 10, 3);

            }
            /// <summary>
            /// Math.Round uses its default to-even mode, so an exact half such as 6.5 becomes 6,
            /// not 7.
            /// </summary>
            int Lerp(int s, int min, int max)
            {
                return (int)Math.Round(min + (s / 10.0) * (max - min));
            }
            float Lerp(int s, float min, float max)
            {
                return (float)(min + (s / 10.0) * (max - min));
            }

            // Discovery
            [Visibility(false)]
            public int DiscoveryMaxPixels = 1000000;
            [Visibility(false)]
            public int DiscoveryExtendRadius = 5;
            /// <summary>
            /// Only consulted in GrowStart when AndersonDarlingTest is switched on.
            /// </summary>
            public float AndersonDarlingThreshold = 5;
            public bool StudentsTTest = true;
            /// <summary>
            /// Used as the t limit only while the growing histogram holds 1000 samples or fewer;
            /// above that GrowStart uses a fixed 10.
            /// </summary>
            public float StudentsThreshold = 5;

            [Visibility(false)]
            public bool DualThreshold = true;

            [Visibility(false)]
            public int MaxChildBranches = 2;

            // Sampling
            [IntegerRange(0, 3)]
            public int MedianFilter = 1;

            // Growing
            [Visibility(false)]
            public int MaxTreeNodes = 100;
            [LinearRange(0, 1, .01)]
            public float IgnorePathsSmallerThanFrac = .2f;
            [LinearRange(1, 1000, .1)]
            public float IgnoreRadiusJump = 3;
            [Visibility(false)]
            public float MaxSizeVolumeMultiplier = 2;
            [Visibility(false)]
            public int VolumeMinimum = 200;

            // Centerline Calculation
            [IntegerRange(0, 10)]
            public int BranchLevels = 1;
            [LinearRange(1, 1000, .1)]
            public float MinBranchToRadiusRatio = 5;

            // Vessel Output
            public bool SculptVessel = true;
            [Visibility(false)]
            public bool CreateCenterline = true;
            [Visibility(false)]
            public bool ShowVesselMetrics = true;
            [Visibility(false)]
            public float VesselMetricsInterval = 1;
            public PixelValue SelectedColor = PixelValue.White;
            public PixelValue LabeledColor = PixelValue.FromByte(0, 200, 0, 255);
            public PixelValue UnlabeledColor = PixelValue.FromByte(255, 128, 64, 255);

        }

        /// <summary>
        /// At most one tools window is kept, and ShowTools replaces any previous one.
        /// </summary>
        VesselTools _toolsWindow;
        public VesselFinder.Settings FinderSettings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Puts the finder in click-to-find mode and adds the 3D view to the views it is visible
        /// in, keeping any already set.
        /// </summary>
        public VesselFinder()
        {
            FinderMode = FinderMode.ClickToFind;
            VisibleViews |= Graphics.FixedView.ThreeD;
        }

        public void SetSensitivity(int s)
        {
            _settings.SetSensitivity(s);
        }
        /// <summary>
        /// Closes and disposes any earlier tools window first, then sets its owner and registers it
        /// for docking before showing it.
        /// </summary>
        public void ShowTools(System.Windows.Forms.Form mainForm, IDrawingContainer container, System.Windows.Forms.Control docking)
        {
            if (_toolsWindow != null)
            {
                _toolsWindow.Close();
                _toolsWindow.Dispose();
            }
            _toolsWindow = new VesselTools();
            _toolsWindow.VesselFinder = this;

            _toolsWindow.Owner = mainForm;
            container.TrackDialog(_toolsWindow, DialogPositioning.DockControl);
            _toolsWindow.Show();
        }

        public override string Name
        {
            get { return "Vessel"; }
        }

        /// <summary>
        /// Debug histogram snapshots, recreated by each GrowStart and appended to only when
        /// OutputHistogramsToFile is set; the CSV writers read from it.
        /// </summary>
        List<Histogram> _histograms;

        /// <summary>
        /// Adds one branch to an existing centerline tree. It depends on PathMap and CenterlineTree
        /// having been filled by ComputeCenterlineTree.
        /// </summary>
        protected override void RunFinderExistingRegion(Region region, Vector3s start, ProgressTracker progressTracker)
        {
            // If clicking on existing centerline, do nothing
            if (region.CenterlineTree.Contains(n => n.Data == start))
                return;

            // Moves the click to the tip of the branch it lies on, so the new branch reaches the
            // end of the vessel and not just the clicked point.
            start = Grow.FindBranchTip(region.PathMap, start, progressTracker);

            // This avoids rebinding to the tree
            TreeNode<Vector3s> newTree = region.CenterlineTree.Copy();
            // Path through the path map from the tip back toward the tree root; the first point on
            // it already in the tree becomes the attachment point, and the points before it form
            // the new branch.
            var path = Grow.GetPathEndToStart(region.PathMap, newTree.Data, start);

            // Returns end to start
            Vector3s parentPos = path.First(n => newTree.Contains(m => m.Data == n));

            // Brute force since we return the path and have this lambda (Last point) to work with...
            Vector3s newStart = path.TakeWhile(n => n != parentPos).Last();

            // Make new branch
            var branch = Grow.MakeTreePath(region.PathMap, newStart, start);

            // Add branch to tree
            newTree.FindNode(parentPos).AddChild(branch);

            // The click list is replaced with the branch tip alone, dropping earlier clicks.
            region.Clicks = new List<Vector3s>() { start };

            // The copy is only assigned after the branch is attached, so readers of the region
            // never see a half-built tree.
            region.CenterlineTree = newTree;
        }
        /// <summary>
        /// Builds a new vessel region. It runs discovery to get the intensity window, grows a root
        /// step, and then expands a breadth-first tree of steps until the queue empties or
        /// MaxTreeNodes is reached.
        /// </summary>
        protected override Region RunFinderNewRegion(BitStreamSystem otherInside, Vector3s start, ProgressTracker progressTracker)
        {
            Histogram histo = null;

            // Grow and Discover
            // Start Finding (Volume determined by min/max blobbing)
            float min, max;
            int startSize;
            // Yields the intensity window and the pixel count of the last sphere whose histogram
            // still looked like one population.
            GrowStart(start, out min, out max, out startSize, progressTracker.NewChild("Discovery", .1f));
            // Raises small discovery volumes to VolumeMinimum so later budgets and radii never get
            // too small.
            startSize = Math.Max(startSize, _settings.VolumeMinimum);


            // Shared by every GrowStep call of this search and later stored in the Region, so
            // pixels visited by one step are known to all later steps.
            BitStreamSystem sampled = new BitStreamSystem();
            BitStreamSystem inside = new BitStreamSystem();

            // Reference radius derived from the discovery volume with the slice spacing applied,
            // via Util.RadiusFromVolume.
            float mileNexius = (float)Util.RadiusFromVolume(startSize * Sampler.ZLen);

            Queue<TreeNode<VesselRegion>> queue = new Queue<TreeNode<VesselRegion>>();

            // The root step may grow to three times the discovery volume and only needs reachable
            // points at IgnorePathsSmallerThanFrac times the reference radius.
            VesselRegion data = GrowStep(sampled, inside, start, min, max, startSize * 3, _settings.IgnorePathsSmallerThanFrac * mileNexius, progressTracker.NewChild("First", .1f));

            if (_settings.OutputHistogramsToFile)
            {
                _histograms.Clear();
                histo = new Histogram(Sampler.PixelRegion.PixelType, Sampler.PixelRegion.PresentationID);
                AddVesselRegionToHistogram(ref histo, data);
                var copy = new Histogram(Sampler.PixelRegion.PixelType, Sampler.PixelRegion.PresentationID);
                copy.CopyFrom(histo);
                _histograms.Add(copy);
            }


            var root = new TreeNode<VesselRegion>(data);
            queue.Enqueue(root);

            // Minimum radius used for every later step and stored as MinRadius; for example a
            // reference radius of 8, a root radius of 10 and a fraction of .2 give 2.
            float minSizeForDeadEndBlowUp = Math.Max(mileNexius, root.Data.Radius) * _settings.IgnorePathsSmallerThanFrac;

            var subProgress = progressTracker.NewChild("Growing", .4f);
            subProgress.AddWork(_settings.MaxTreeNodes);

            // Breadth-first expansion, where each dequeued node grows once from its own grow
            // points.
            for (int i = 0; i < _settings.MaxTreeNodes && queue.Count > 0; ++i)
            {
                var node = queue.Dequeue();

                // Sphere volume of the node's radius, floored at VolumeMinimum.
                double sphereVolume = Math.Max(_settings.VolumeMinimum, node.Data.GetSphereVolume());

                // Pixel budget for this step; for example a sphere volume of 5000, a multiplier of
                // 2 and a startSize of 1500 give min(10000, 3000) = 3000.
                int size = (int)Math.Min(_settings.MaxSizeVolumeMultiplier * sphereVolume, _settings.MaxSizeVolumeMultiplier * startSize);


                // Grows from every grow point the parent left behind, centred on its rounded
                // average position; several results mean the vessel branched.
                var nextGrowSet = GrowStep(sampled, inside, node.Data.GrowPoints, Vector3s.Round(node.Data.Position), min, max, size, minSizeForDeadEndBlowUp, subProgress);


                // Check to see if overlap, if so, don't grow this branch
                foreach (var p in nextGrowSet)
                {
                    // Each child is attached before it is tested, so a rejected child stays in the
                    // tree as a leaf that is never grown.
                    var branchOff = new TreeNode<VesselRegion>(p);

                    node.AddChild(branchOff);

                    // The reference is either the root radius or the mean radius along the chain
                    // from the root to this node.
                    var radiusBase = _settings.UseRootRadius
                        ? data.Radius
                        : node.GetSelfAndAllAncestors().Average(n => n.Data.Radius);
                    // A child is queued only if its radius stays under the jump limit, the split
                    // has no more than MaxChildBranches parts, and it shares no pixel with the
                    // regions passed in as otherInside.
                    if (
                        branchOff.Data.Radius < radiusBase * _settings.IgnoreRadiusJump
                        && nextGrowSet.Count() <= _settings.MaxChildBranches
                        && branchOff.Data.Inside.CountIntersection(otherInside) == 0
                        )
                    {
                        if (_settings.OutputHistogramsToFile)
                        {
                            AddVesselRegionToHistogram(ref histo, p);
                            var copy = new Histogram(Sampler.PixelRegion.PixelType, Sampler.PixelRegion.PresentationID);
                            copy.CopyFrom(histo);
                            _histograms.Add(copy);
                        }
                        queue.Enqueue(branchOff);
                    }
                    else
                    {
                        // Rejected children can be highlighted in blue at their grow points to
                        // show where growth stopped.
                        if (_settings.HighlightDeadEnds)
                        {
                            foreach (var v in branchOff.Data.GrowPoints)
                                Sampler.HighlightPixel(v, HighlightColor.Blue);
                        }
                    }
                }
            }

            if (_settings.CreateRegionDots)
                CreateRegionDots(root);

            if (_settings.OutputHistogramsToFile)
            {
                var histoOutput = "C:\\Temp\\FinalVesselHistogram.csv";
                HistogramToFile(histoOutput, histo, 0, 0);
                HistogramCollectionToFile("C:\\Temp\\GrowingVesselHistogram.csv");
            }

            // Keeps the window for later metric marching and the minimum radius for centerline
            // computation.
            var o = new Region()
            {
                Clicks = new List<Vector3s>() { start },
                Min = min,
                Max = max,
                MinRadius = minSizeForDeadEndBlowUp,
                Sampled = sampled,
                Inside = inside
            };
            return o;
        }
        /// <summary>
        /// Derives the centerline from the region's masks, seeded at the first click, and stores
        /// the tree with both maps for RunFinderExistingRegion.
        /// </summary>
        protected override void ComputeCenterlineTree(Region region, IProgressTracker tracker)
        {
            SparceArray<PathInfo> pathMap;
            SparceArray<DistanceInfo> distMap;
            var tree = FindCenterlineTree(region.Sampled, region.Inside, region.Clicks.First(), region.MinRadius, tracker, out distMap, out pathMap);
            region.CenterlineTree = tree;
            region.PathMap = pathMap;
            region.DistMap = distMap;
        }

        /// <summary>
        /// Discovery stage. The sphere grows while each new histogram is scored, and the callback
        /// returns true to stop. While the score p stays at or below 1 the histogram is copied into
        /// lastGood. On the first score above 1, growth is allowed to continue for
        /// DiscoveryExtendRadius more radius and is captured into final. Then a threshold
        /// separating the two populations gives the window.
        /// </summary>
        void GrowStart(Vector3s start, out float min, out float max, out int startSize, IProgressTracker progressTracker)
        {

            Sampler.MedianFilter = 0; // Median filter used to create a noise anomaly in MR near outer skull

            var lastGood = new Histogram(Sampler.PixelRegion.PixelType, Sampler.PixelRegion.PresentationID);
            var final = new Histogram(Sampler.PixelRegion.PixelType, Sampler.PixelRegion.PresentationID);
            bool good = true;
            // Cap used if the histogram never turns bad, and replaced once it does.
            int stopSize = _settings.DiscoveryMaxPixels;

            _histograms = new List<Histogram>();


            Grow.GrowSphericalUntil(Sampler, start,
                histo =>
                {
                    var goodStats = lastGood.Stats;
                    var stats = histo.Stats;
                    double andersonDarlingTest = NormalTest_AndersonDarling(histo.GetSortedValues());
                    double andersonDarlingThreshold = _settings.AndersonDarlingThreshold;
                    double TTestValue = TTest(goodStats, stats);
                    // Above 1000 samples a fixed limit of 10 replaces StudentsThreshold.
                    double TTestThreshold = histo.Stats.Samples > 1000 ? 10.0 : _settings.StudentsThreshold;

                    if (_settings.OutputHistogramsToFile)
                    {
                        var copy = new Histogram(Sampler.PixelRegion.PixelType, Sampler.PixelRegion.PresentationID);
                        copy.CopyFrom(histo);
                        copy.AndersonDarlingResults = andersonDarlingTest;
                        copy.StudentTTestResults = TTestValue;
                        _histograms.Add(copy);
                    }

                    Trace.WriteLine($"AndersonDarling: {andersonDarlingTest,4:N1} < {andersonDarlingThreshold,4:N1}   StudentsT: {TTestValue,4:N1} < {TTestThreshold,4:N1}");
                    // Combined score: the fraction of DiscoveryMaxPixels used, raised by whichever
                    // enabled test ratio is larger. For example 200000 of 1000000 pixels gives .2,
                    // but t = 6 against a limit of 5 gives 1.2 and ends the good phase.
                    float p = (float)histo.Stats.Samples / _settings.DiscoveryMaxPixels;
                    if (_settings.AndersonDarlingTest)
                        p = Math.Max(p, (float)andersonDarlingTest / (float)andersonDarlingThreshold);
                    if (_settings.StudentsTTest)
                        p = Math.Max(p, (float)TTestValue / (float)TTestThreshold);

                    if (progressTracker != null)
                        progressTracker.SetProgress(p);

                    if (good && p > 1.0)
                    {
                        good = false;

                        // Converts the current sample count to a radius, adds
                        // DiscoveryExtendRadius, and converts back to a pixel count, so sampling
                        // goes slightly past the point where the histogram turned bad.
                        double radius = Util.RadiusFromVolume(histo.Stats.Samples * Sampler.ZLen);
                        stopSize = (int)(Util.VolumeFromRadius(radius + _settings.DiscoveryExtendRadius) / Sampler.ZLen);

                    }

                    // Only good histograms update lastGood, so it always holds the last
                    // one-population state.
                    if (good)
                    {
                        lastGood.CopyFrom(histo);
                        return false; // Keep going
                    }

                    final.CopyFrom(histo);
                    if (_settings.OutputHistogramsToFile)
                    {
                        // Each call after the good phase flags the previous snapshot;
                        // HistogramCollectionToFile reports the first flagged one, which is the
                        // snapshot from the last good call.
                        if (_histograms.Count - 2 >= 0)
                            _histograms[_histograms.Count - 2].isLastGood = true;
                    }

                    // Stops only once the extended volume is exceeded.
                    return histo.Stats.Samples > stopSize;
                },
                v =>
                {
                    if (_settings.HighlightDiscovery)
                        Sampler.HighlightPixel(v, good ? HighlightColor.Blue : HighlightColor.Red); // Total region so far, only during discovery
                });

            // The discovery volume counts only pixels from the good phase, not the extension.
            startSize = (int)lastGood.Stats.Samples;

            if (_settings.OutputHistogramsToFile)
                HistogramCollectionToFile("C:\\Temp\\DiscoveryHistgrams.csv");

            float otsuThreshold = 0;

            if (_settings.UseOtsuThresholding)
                otsuThreshold = OtsuThresholdingMethod(final);
            else
                otsuThreshold = SeperateNormalDistributions(lastGood, final);

            // When the threshold lies above the good mean the vessel is darker than its
            // surroundings on that side. For example, mean 300 and threshold 400 give a window of
            // 200..400 with DualThreshold, while threshold 250 gives 250..350.
            if (otsuThreshold > lastGood.Stats.Average)
            {
                min = _settings.DualThreshold
                    ? lastGood.Stats.Average - (otsuThreshold - lastGood.Stats.Average)
                    : float.MinValue; // Must reset to sampler value on subsequent clicks
                max = otsuThreshold;
            }
            else
            {
                min = otsuThreshold;
                max = _settings.DualThreshold
                    ? lastGood.Stats.Average + (lastGood.Stats.Average - otsuThreshold)
                    : float.MaxValue; // Must reset to sampler value on subsequent clicks
            }

            Trace.WriteLine($"Vessel Finding using thresholds {min} {max}");
        }

        /// <summary>
        /// Single-seed convenience wrapper; Single throws unless the multi-seed version returns
        /// exactly one region.
        /// </summary>
        VesselRegion GrowStep(BitStreamSystem sampled, BitStreamSystem inside, Vector3s seed, float min, float max, int maxSize, float minRadius, IProgressTracker progressTracker)
        {
            var list = new List<Vector3s>() { seed };
            // The first is center (seed when count is one)
            return GrowStep(sampled, inside, list, seed, min, max, maxSize, minRadius, progressTracker).Single();
        }
        /// <summary>
        /// Grows regions from a set of seeds. Each pass takes the first remaining seed, grows
        /// within [min, max] up to maxSize, and measures distance from the region's edges. It keeps
        /// grown pixels reachable through points at least minRadius from an edge and sorted deepest
        /// first as grow points. Those points are cleared from the shared masks so the next step
        /// can grow from them again. Seeds now marked sampled are dropped, so each pass yields one
        /// VesselRegion and more than one means the vessel split.
        /// </summary>
        IEnumerable<VesselRegion> GrowStep(BitStreamSystem sampled, BitStreamSystem inside, IEnumerable<Vector3s> seeds, Vector3s center, float min, float max, int maxSize, float minRadius, IProgressTracker progressTracker)
        {
            var ret = new List<VesselRegion>();
            // Restores the configured median filter, which GrowStart and FindVesselMetrics set to
            // 0.
            Sampler.MedianFilter = _settings.MedianFilter;
            while (seeds.Count() > 0)
            {
                var edges = new List<Vector3s>();
                var seed = seeds.First(); // Loop variable
                BitStreamSystem region = new BitStreamSystem();
                // The first callback marks pixels belonging to this region and the second collects
                // edge pixels for the distance map.
                var grownRegion = Grow.GrowSpherical(Sampler, seed, center, min, max, maxSize, sampled, inside, progressTracker,
                    v => region[v] = true,
                    v =>  {edges.Add(v); if (_settings.HighlightEdges) Sampler.HighlightPixel(v, HighlightColor.Red); }
                    );

                List<Vector3s> growPoints = new List<Vector3s>();
                List<Vector3s> reachableSeeds = new List<Vector3s>();
                float maxRadiusSq = 0;
                if (grownRegion != null && grownRegion.Count() > 0)
                {
                    foreach (var c in grownRegion)
                    region[c] = true;

                    if (edges != null && edges.Count > 0)
                    {
                        Vector3s maxVector;
                        var distmap = Grow.CalculateDistanceFromEdge(Sampler.ZLen, edges, region, progressTracker, out maxVector);

                        maxRadiusSq = distmap[maxVector].DistanceSq;

                        // Squared distances are compared, so the radius is squared and rounded to
                        // fit the ushort map; for example minRadius 2.4 gives 6.
                        ushort reachabalityThreshold = (ushort)Math.Round(minRadius * minRadius);

                        reachableSeeds = Grow.FindReachablePoints(seed, seeds, progressTracker).ToList();
                        var reachability = Grow.FindReachablilityMap(reachableSeeds, region, progressTracker, v => distmap[v].DistanceSq >= reachabalityThreshold);

                        // Deepest points come first, which puts the most central points at the
                        // front of GrowPoints.
                        growPoints = grownRegion
                        .Where(g => reachability[g])
                        .OrderByDescending(v => distmap[v].DistanceSq)
                        .ToList();
                    }
                    else
                        growPoints = grownRegion.ToList();

                    // Clearing these points from both masks is what lets the child step grow from
                    // them again instead of treating them as already visited.
                    foreach (var gp in growPoints)
                    {
                        sampled[gp] = false;
                        inside[gp] = false;
                        if (_settings.HighlightGrowPts)
                            Sampler.HighlightPixel(gp, HighlightColor.Green);

                    }
                }
                // Seeds swallowed by this region are removed so they do not start a separate
                // region.
                seeds = seeds.Where(s => !sampled[s]).ToList();
                // Radius is the square root of the deepest squared edge distance, and unreachable
                // points are those grown but not kept as grow points.
                ret.Add(new VesselRegion()
                {
                    Position = ComputeAverage(region),
                    Radius = (float)Math.Sqrt(maxRadiusSq),
                    GrowPoints = growPoints.ToList(),
                    Seeds = reachableSeeds.Count(),
                    Start = seed,
                    Size = region.Count(),
                    Edges = edges.Count,
                    UnreachalbeGrowPoints = grownRegion.Count() - growPoints.Count(),
                    Inside = region,
                });
            }
            return ret;
        }

        /// <summary>
        /// Edge pixels are those sampled but outside the window. The distance transform from them
        /// over the inside pixels steers a Dijkstra map whose step cost falls as depth rises. Paths
        /// therefore hug the vessel middle, and branches are traced from the farthest point back
        /// toward the start.
        /// </summary>
        TreeNode<Vector3s> FindCenterlineTree(BitStreamSystem sampled, BitStreamSystem inside, Vector3s start, float minRadius, IProgressTracker tracker, out SparceArray<DistanceInfo> distMap, out SparceArray<PathInfo> pathMap)
        {
            // DistanceMap
            BitStreamSystem edges = sampled.Copy();
            edges.AndNotBits(inside);

            var edgeStream = edges;

            Vector3s maxVector;
            var distmap = Grow.CalculateDistanceFromEdge(Sampler.ZLen, edgeStream.GetBits(), inside, tracker.NewChild("", 1.0 / 3), out maxVector);
            // Choose maxima near start as new start
            start = Grow.GetClosestLocalMaxima(distmap, start);

            // Shortest path from furthest point in edge DT from start
            pathMap = Grow.ComputeDijkstrasMap(inside, start, Sampler.ZLen, tracker.NewChild("", 1.0 / 3), (v, d) => ushort.MaxValue - distmap[v].DistanceSq);
            // End point with the largest accumulated path cost from start, used as the far end of
            // the main centerline.
            var radialExtremaPathFromStart = pathMap.MaxVector(p => p.Distance);

            distMap = distmap;
            return Grow.FindBranches(pathMap, distmap, start, radialExtremaPathFromStart, _settings.BranchLevels, _settings.MinBranchToRadiusRatio, tracker.NewChild("", 1.0 / 3));
        }

        #region Vessel Metrics

        /// <summary>
        /// Optionally clips the image to the union of all region insides, then measures each spline
        /// in the background. Change events stay suspended from here until the completion callback
        /// resumes them.
        /// </summary>
        public void CreateVesselMetrics(IDrawingContainer container = null)
        {
            ChangeSignal.SuspendEvents();

            if (_regions.Value != null && _settings.SculptVessel)
            {
                BitStreamSystem erase = new BitStreamSystem();
                foreach (var region in _regions.Value)
                    foreach (BitStream b in region.Inside.GetBitStreams())
                        erase.OrBits(b);

                // Inverting within the image bounds turns the vessel union into everything outside
                // the vessels, which is what gets clipped.
                erase.InvertBits(Sampler.PixelRegion.Bounds);
                Sampler.ClipPixel(erase, "Vessel");

                ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Tool);
            }


            RunImageProcessAsync("Calculating",
                (s, e) =>
                {
                    var worker = s as BackgroundWorker;
                    var tracker = new ProgressTracker("Calculating", worker);


                    if (_splines.Value != null && _regions.Value != null)
                    {
                        tracker.AddWork(_splines.Value.Count);
                        foreach (var spline in _splines.Value)
                        {
                            // A spline is measured against the region containing its first point,
                            // and splines outside every region are skipped.
                            var region = _regions.Value.FirstOrDefault(r => r.Inside[spline.Points.First()] == true);
                            if (region == null)
                                continue;

                            var splineModel = CreateSplineModel(spline);
                            var label = CreateSplineLabelModel(spline);

                            Children.Add(splineModel);
                            Children.Add(label);

                            var vesselMetrics = FindVesselMetrics(splineModel, region.Min, region.Max, tracker);
                            tracker.AddDone(1);
                            splineModel.VesselPerimeter = vesselMetrics;
                            vesselMetrics.ToParentTransform = Matrix.Identity;
                            Children.Add(vesselMetrics);
                        }
                    }
                },
                (s, e) =>
                {

                    // ResumeEvents must stay in the completion callback to pair with the
                    // SuspendEvents call at the start.
                    ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Annotation);
                    ChangeSignal.ResumeEvents();
                },
                null, container);
        }


        /// <summary>
        /// Walks the spline in VesselMetricsInterval steps and records one cross-section metric per
        /// step. It returns null when metrics are disabled, the spline is missing or the spline has
        /// no length.
        /// </summary>
        protected VesselPerimeter FindVesselMetrics(SplineModel splineModel, float min, float max, ProgressTracker tracker = null)
        {
            if (!_settings.ShowVesselMetrics || splineModel == null || splineModel.Spline == null)
                return null;

            var spline = splineModel.Spline;
            float totalLength = (float)spline.TotalLength;
            if (totalLength == 0 || spline.SegmentCount == 0)
                return null;

            // Capacity estimate with slack; for example a length of 50 and an interval of 1
            // reserve 60 entries.
            var metrics = new List<VesselMetric>((int)(totalLength / _settings.VesselMetricsInterval + 10));

            Sampler.MedianFilter = 0;

            // Rays march in quarter steps with tricubic sampling inside the region's window, for
            // at most 1000 steps.
            var s = new MarchSettings()
            {
                SampleAlgorithm = SampleAlgorithm.Tricubic,
                Step = .25f,
                Min = min,
                Max = max,
                MaxSteps = 1000
            };

            SplineLocation location = new SplineLocation(0, 0);
            for (; ; )
            {
                // A metric is taken before each move, so the first sample is always at the spline
                // start; rays are spaced 5 apart.
                var metric = FindVesselMetric(spline.GetPosition(location), spline.GetTangent(location), 5, s);
                metric.Location = location;
                metrics.Add(metric);

                location = spline.MoveAlong(location, _settings.VesselMetricsInterval);
                if (tracker != null)
                    tracker.SetProgress((float)spline.GetLengthAtLocation(location) / totalLength);
                // Ends once the last segment is reached at T of 1 or more.
                if (location.Segment >= spline.SegmentCount - 1 && location.T >= 1)
                    break;
            }

            VesselPerimeter ret = new VesselPerimeter()
            {
                SplineModel = splineModel,
                Metrics = metrics
            };

            return ret;
        }

        /// <summary>
        /// Casts rays in the plane around the tangent, marching each angle in both directions.
        /// Entry i and entry count + i are opposite rays, and Calculate works from that layout.
        /// </summary>
        public VesselMetric FindVesselMetric(Vector3 position, Vector3 tangent, float angleSpacing, MarchSettings settings)
        {
            var vesselMetric = new VesselMetric();
            var rayAngles = Util.DivideSpaceIntoAngles(tangent, angleSpacing, 90, 91);

            var rayAngleList = rayAngles.ToList();
            int count = rayAngleList.Count;
            var rays = new Vector3[count * 2];
            int i = 0;
            foreach (var angle in rayAngleList)
            {
                var v0 = Sampler.March(angle, position, settings);
                var v1 = Sampler.March(-angle, position, settings);
                rays[i] = v0;
                rays[count + i] = v1;
                i++;
            }
            vesselMetric.Perimeter = rays;

            vesselMetric.Calculate();

            return vesselMetric;
        }


        #endregion

        #region Thresholding/Stats

        /// <summary>
        /// Writes every captured histogram as one CSV column. It starts with the index of the first
        /// flagged last-good snapshot, rows of Anderson-Darling, t and sample values, and a label
        /// row. Then comes one row per bin, trimmed to the span where any histogram is non-zero,
        /// with all histograms assumed to share the first one's bin count.
        /// </summary>
        void HistogramCollectionToFile(string filename)
        {
            if (_histograms.Count == 0)
                return;

            StringBuilder b = new StringBuilder();
            int min = 0;
            int max = _histograms.First().Bins.Length - 1;
            for (int i = max; i >= min; --i)
            {
                if (_histograms.Any(histogram => histogram.Bins[i] != 0))
                {
                    max = i;
                    break;
                }
            }
            for (int i = 0; i < _histograms.First().Bins.Length - 1; ++i)
            {
                if (_histograms.Any(histogram => histogram.Bins[i] != 0))
                {
                    min = i;
                    break;
                }
            }

            int lastGoodIndex = 0;
            foreach (var histogram in _histograms)
            {
                if (histogram.isLastGood)
                {
                    b.AppendLine("LastGood = " + lastGoodIndex);
                    break;
                }
                lastGoodIndex++;
            }

            b.Append(",");
            foreach (var histogram in _histograms)
            {
                b.Append(histogram.AndersonDarlingResults.ToString("F2") + ",");
            }
            b.AppendLine();
            b.Append(",");

            foreach (var histogram in _histograms)
            {
                b.Append(histogram.StudentTTestResults.ToString("F2") + ",");
            }
            b.AppendLine();
            b.Append(",");

            foreach (var histogram in _histograms)
            {
                b.Append(histogram.Stats.Samples + ",");
            }
            b.AppendLine();
            b.Append(",");

            foreach (var histogram in _histograms)
            {
                b.Append($"AD = {histogram.AndersonDarlingResults.ToString("F2")};Student = {histogram.StudentTTestResults.ToString("F2")}; NumPixels = {histogram.Stats.Samples},");
            }

            b.AppendLine();



            for (int i = min; i < max; ++i)
            {
                b.Append(i + ",");
                foreach (var histogram in _histograms)
                    b.Append(histogram.Bins[i] + ",");
                b.AppendLine();
            }

            System.IO.File.WriteAllText(filename, b.ToString());
        }


        /// <summary>
        /// Writes bin,count rows for one histogram, trimmed to its non-zero span.
        /// </summary>
        void HistogramToFile(string filename, Histogram histogram, float otsuThreshold, float normalsThreshold)
        {
            StringBuilder b = new StringBuilder();
            int min = 0;
            int max = histogram.Bins.Length - 1;
            for (int i = max; i >= min; --i)
            {
                if (histogram.Bins[i] != 0)
                {
                    max = i;
                    break;
                }
            }
            for (int i = 0; i < histogram.Bins.Length - 1; ++i)
            {
                if (histogram.Bins[i] != 0)
                {
                    min = i;
                    break;
                }
            }

            for (int i = min; i < max; ++i)
            {
                b.Append(i + ",");
                b.Append(histogram.Bins[i] + ",");
                b.AppendLine();
            }

            System.IO.File.WriteAllText(filename, b.ToString());
        }

        /// <summary>
        /// Adds the sampled intensity of every inside pixel of the region to the histogram.
        /// </summary>
        void AddVesselRegionToHistogram(ref Histogram histogram, VesselRegion region)
        {
            foreach (var t in region.Inside.GetBits())
            {
                Meltavex.PACS.Graphics.PixelValue p;
                Sampler.GetPixelIntensity(t, out p);
                histogram.AddPixelValue(p);
            }
        }
        /// <summary>
        /// Mean pixel position of a bit stream, rounded to whole pixels. Within a row Y and Z are
        /// constant and X is the base plus each offset; for example base X 10 with offsets 0, 1 and
        /// 2 gives sumX 33 and a mean of 11.
        /// </summary>
        public static Vector3 ComputeAverage(IBitStream region)
        {
            long sumX = 0, sumY = 0, sumZ = 0;
            int countInt = 0;
            foreach (var b in region.GetBitStreams())
            {
                foreach (var row in b.GetRows())
                {
                    var c = row.Xs.Count();
                    countInt += c;
                    sumX += c * b.PixelRegion.X1 + row.Xs.Sum(s => s);
                    sumY += c * (b.PixelRegion.Y1 + row.Y);
                    sumZ += c * (b.PixelRegion.Z1 + row.Z);
                }
            }

            return new Vector3((float)Math.Round(sumX / (double)countInt), (float)Math.Round(sumY / (double)countInt), (float)Math.Round(sumZ / (double)countInt));
        }


        /// <summary>
        /// Two-sample t statistic with pooled variance, positive when a's mean exceeds b's. For
        /// example means 100 and 98, variance 25 and 100 samples each give 2 / 5 / 0.1414 ≈ 2.83. A
        /// negative value never raises the GrowStart score.
        /// </summary>
        public static double TTest(HistogramStats a, HistogramStats b)
        {
            // 2 sample Student's t-test
            // https://stattrek.com/hypothesis-test/difference-in-means.aspx
            // Variance is sigma^2

            // Not fully populated, not valid test
            if (a.Samples < 10 || b.Samples < 10)
                return Double.Epsilon;

            double upper = (double)(a.Average - b.Average);
            double lowerTemp = (double)((a.Samples - 1) * a.Variance + (b.Samples - 1) * b.Variance) / (double)(a.Samples + b.Samples - 2);
            double lower = Math.Sqrt(lowerTemp);
            double lower2Temp = (double)(1 / (double)a.Samples + 1 / (double)b.Samples);
            double lower2 = Math.Sqrt(lower2Temp);

            return upper / lower / lower2;
        }

        /// <summary>
        /// Anderson-Darling normality statistic with a small-sample correction, and the input must
        /// be sorted ascending. It returns double.MinValue for fewer than 5 values or zero
        /// variance, which keeps the GrowStart ratio from signalling a stop.
        /// </summary>
        public static double NormalTest_AndersonDarling(IEnumerable<float> sorted)
        {
            // Anderson-Darling
            // Wikipedia:   1 / (n - 1) * summation(...)
            // Computational:  1 / n * summation(...)

            int n = sorted.Count();

            if (n < 5)
                return double.MinValue;

            // Calculate mean and standard deviation
            var mean = (float)sorted.Sum() / n;
            // Sample variance uses n - 1.
            var variance = (1f / (n - 1)) * sorted.Sum(v => (mean - v) * (mean - v));
            if (variance <= 0)
                return double.MinValue;

            // Calculate the analytic phi_0(x) values for the normalized sorted samples as
            //N(0, 1). (note Phi_0(x) has inverse f(y)=Phi_0(x))
            var phi_0 = sorted.Select(v => (v - mean) / Math.Sqrt(variance)).ToArray();

            double summation = 0;
            for (int i = 1; i <= n; ++i)
            {
                var e = NormalCDF(phi_0[i - 1]);
                summation += (2 * i - 1) * Math.Log(e) + (2 * (n - i) + 1) * Math.Log(1.0 - e);
            }
            // Uses the -n - (1/n)·sum form over the standardized values.
            var result = -n - 1.0 * summation / n;

            // Single sample, normalize
            result *= 1 + 4.0 / n - 25.0 / (n * n);

            return result;
        }

        /// <summary>
        /// Standard normal CDF built from the error function.
        /// </summary>
        public static double NormalCDF(double x)
        {
            return 0.5 * (1.0 + errorfunction(x / Math.Sqrt(2.0)));
        }


        /// <summary>
        /// Odd function, so it works on |x| and restores the sign. Below 0.5 it evaluates a
        /// rational polynomial in x² by Horner's rule. From 0.5 to 10 it defers to the complement,
        /// and at 10 or more it returns ±1.
        /// </summary>
        public static double errorfunction(double x)
        {
            double a = 0;
            double c = 0;
            double d = 0;
            double sign = Math.Sign(x);
            x = Math.Abs(x);
            if (x < 0.5)
            {
                a = x * x;
                c = 0.7547728033418632E-02;
                c = -0.2888051372075941E+00 + a * c;
                c = 0.1433838421917482E+02 + a * c;
                c = 0.3801403181239030E+02 + a * c;
                c = 0.3017827885365076E+04 + a * c;
                c = 0.7404071427101515E+04 + a * c;
                c = 0.8043736309608402E+05 + a * c;

                d = 0;
                d = 0.1000000000000000E+01 + a * d;
                d = 0.3801907139519394E+02 + a * d;
                d = 0.6580701554592405E+03 + a * d;
                d = 0.6379600173244283E+04 + a * d;
                d = 0.3421652579246285E+05 + a * d;
                d = 0.8043736309608402E+05 + a * d;

                return (sign
                    * 1.1283791670955126
                     * x
                    * c
                    / d);
            }
            else if (x < 10)
            {
                return sign * (1 - errorfunctionc(x));
            }
            else
            {
                return sign;
            }
        }

        // http://www.alglib.net/specialfunctions/error-integral/erfc.php
        public static double errorfunctionc( double x )
            {
                double a =  0;
                double b =  0;
                // Negative input uses erfc(-x) = 2 - erfc(x). The hand-off to errorfunction below
                // 0.5 cannot loop, because errorfunction computes directly there, and it only
                // hands back here for x ≥ 0.5.
                if( x < 0 )
                {
                    return 2 - errorfunctionc(-x);
                }
                if( x < 0.5 )
                {
                    return 1-errorfunction(x);
                }
                if( x >= 10 )
                {
                    return 0;
                }
                
                //c
                //c  [1.00, 10.00]
                //c
                //c  (a(i), i = 0, 7) are coefficients of polynomial in numerator.
                //c  (b(i), i = 0, 9) are coefficients of polynomial in denominator.
                //c
                a = 0;
                a = 0.5641877825507398E+00 + x * a;
                a = 0.9675807882987265E+01 + x * a;
                a = 0.7708161730368428E+02 + x * a;
                a = 0.3685196154710010E+03 + x * a;
                a = 0.1143262070703886E+04 + x * a;
                a = 0.2320439590251635E+04 + x * a;
                a = 0.2898029329216765E+04 + x * a;
                a = 0.1826334884229511E+04 + x * a;

                b = 0.1000000000000000E+01;
                b = 0.1714980943627608E+02 + x * b;
                b = 0.1371255960500622E+03 + x * b;
                b = 0.6617361207107654E+03 + x * b;
                b = 0.2094384367789540E+04 + x * b;
                b = 0.4429612803883682E+04 + x * b;
                b = 0.6089542423272444E+04 + x * b;
                b = 0.4958827564721140E+04 + x * b;
                b = 0.1826334884229511E+04 + x * b;

                // Rational polynomial in x scaled by exp(-x²), evaluated by Horner's rule.
                return Math.Exp(-x*x)*a/b;
            }
        #endregion

        #region Auto Thresholding

        /// <summary>
        /// Otsu thresholding: for each split bin it weighs the fraction of samples at or below the
        /// bin against the rest, and scores the squared difference of their means. The bin with the
        /// largest between-class variance wins and is converted back to an intensity. The loops
        /// start at 1, so bin 0 never counts toward the lower class.
        /// </summary>
        static float OtsuThresholdingMethod(Histogram mixed)
        {
            float[] w0 = new float[mixed.Bins.Length];
            float[] w1 = new float[mixed.Bins.Length];
            float[] a0 = new float[mixed.Bins.Length];
            float[] a1 = new float[mixed.Bins.Length];
            float[] sigma = new float[mixed.Bins.Length];
            float N= (float)mixed.Stats.Samples;

            w0[0] = 0;
            w1[0] = 1;
            uint totalWeighted = 0;
            for (int u = 1; u < mixed.Bins.Length;++u)
            {
                totalWeighted += mixed.Bins[u];
                w0[u] = totalWeighted / N;
                w1[u] = 1 - w0[u];
            }

            a0[0] = 0; a1[0] = 0;
            for (int u = 0; u < mixed.Bins.Length; ++u)
                a1[0] += u * mixed.Bins[u];
            float totalWeight = 0;
            float counted = 0;
            float remaining = N;
            float remainingWeighed = a1[0];
            a1[0] = remainingWeighed / remaining;
            sigma[0] = 0;
            uint thresholdUsed = 0;
            float largestSigma = float.MinValue;
            for (int x = 1; x < mixed.Bins.Length; ++x)
            {
                totalWeight += x * mixed.Bins[x];
                remainingWeighed -= x * mixed.Bins[x];
                counted += mixed.Bins[x];
                remaining -= mixed.Bins[x];
                if (counted == 0)
                    a0[x] = 0;
                else
                    a0[x] = totalWeight / counted;
                if (remaining == 0)
                    a1[x] = 0;
                else
                    a1[x] = remainingWeighed / remaining;
                sigma[x] = (float)(w0[x] * w1[x] * Math.Pow((a0[x] - a1[x]), 2));
                if (sigma[x] > largestSigma)
                {
                    largestSigma = sigma[x];
                    thresholdUsed = (uint)x;
                }

            }

            return mixed.GetBinColor(thresholdUsed);
        }

        /// <summary>
        /// Splits the mixed histogram into two populations. It subtracts the good histogram so only
        /// pixels added after the good phase remain. Assuming the good population is symmetric
        /// about its mean, it cancels each count on one side of that mean against the mirrored
        /// side. The threshold is the midpoint between the remaining mean and the good mean. The
        /// mixed histogram's bins are changed in place.
        /// </summary>
        static float SeperateNormalDistributions(Histogram good, Histogram mixed)
        {
            var goodStats = good.Stats;
            var stats = mixed.Stats;


            // Determine threshold

            // Can indictate tails is left or right of center
            float threshold = good.Stats.Average;
            int tails = stats.Average > threshold ? -1 : 1;

            var bins = mixed.Bins;

            int initialBucket = (int)good.GetBinNumber(goodStats.Average);

            int max = bins.Length;

            // Leaves only pixels sampled after the last good histogram.
            for (int i = 0; i < bins.Length; ++i)
                bins[i] -= (uint)good.Bins[i];

            bins[initialBucket] = 0;

            // For example, with the good mean in bin 50 and the mixed mean above it, tails is -1:
            // bin 49 is zeroed and its count is taken from around bin 51, then 48 against 52, and
            // so on.
            int left = initialBucket + tails;
            int right = initialBucket - tails;
            // Stops as soon as either walking index leaves the bin array.
            while (left >= 0 && left < max && right >= 0 && right < max)
            {
                uint toSegment = bins[left];
                bins[left] = 0;

                RemoveAround(bins, right, toSegment);

                left += tails;
                right -= tails;
            }

            // The bins were edited directly, so the cached stats must be invalidated before the
            // new average is read.
            mixed.InvalidateStats();

            return (mixed.Stats.Average + good.Stats.Average) / 2;
        }

        /// <summary>
        /// Removes an amount centred on a bin: first from the bin itself, then in outward pairs,
        /// with half the remainder from the right and then as much as possible from the left. For
        /// example, amount 10 with 4 in the bin leaves 6; a right neighbour of 5 loses 3 and a left
        /// neighbour of 1 loses 1, so 2 carries on to the next pair.
        /// </summary>
        static void RemoveAround(uint[] bins, int bucket, uint amount)
        {
            var remove = Math.Min(amount, bins[bucket]);
            amount -= remove;
            bins[bucket] -= remove;
            int max = bins.Length;
            for (int xInc = bucket + 1, xDec = bucket - 1; amount > 0 && xInc >= 0 && xInc < max && xDec >= 0 && xDec < max; ++xInc, --xDec)
            {
                remove = Math.Min(amount / 2, bins[xInc]);
                bins[xInc] -= remove;
                amount -= remove;

                remove = Math.Min(amount, bins[xDec]);
                bins[xDec] -= remove;
                amount -= remove;
            }
        }

        /// <summary>
        /// Adds a magenta marker at the world position of each tree node. Its context menu is
        /// replaced with that node's growth statistics, and each marker captures its own node
        /// through the per-iteration copy.
        /// </summary>
        void CreateRegionDots(TreeNode<VesselRegion> root)
        {
            foreach (TreeNode<VesselRegion> t in root.GetAllDescendants())
            {
                TreeNode<VesselRegion> v = t;
                PointModel m = new PointModel(10);
                m.InParentPosition = Vector3.TransformCoordinate(v.Data.Position, Sampler.ToWorldTransform);
                m.Color = PixelValue.Magenta;
                m.ShowOnAllSlices = true;
                m.MenuOpening += (sender, e) =>
                {
                    e.ToolStripItems.Clear();
                    e.ToolStripItems.Add($"Seeds {v.Data.Seeds}");
                    e.ToolStripItems.Add($"Size {v.Data.Size}");
                    e.ToolStripItems.Add($"Radius {v.Data.Radius}");
                    e.ToolStripItems.Add($"Edges {v.Data.Edges}");
                    e.ToolStripItems.Add($"Grow Points {v.Data.GrowPoints.Count()}");
                    e.ToolStripItems.Add($"Unreachable {v.Data.UnreachalbeGrowPoints}");
                    e.ToolStripItems.Add($"Children {v.Children.Count()}");
                };
                Children.Add(m);
            }
        }
        #endregion
    }
}
