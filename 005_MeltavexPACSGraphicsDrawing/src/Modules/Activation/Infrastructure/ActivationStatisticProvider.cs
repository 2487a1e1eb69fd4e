/*
 * Computes activation statistics per atlas structure from a stack of volumes. Each voxel's value
 * is added to every structure the atlas places at that voxel. Each structure's sum is divided by
 * its point count to give one mean per volume, and the mean and standard deviation of those means
 * across volumes become a TestActivationStatistic. Three variants do the same walk over the flat
 * history array: per-slice dictionaries merged after a Parallel.For, one shared lock, and a
 * sequential loop. All of them append to the one list held under a fixed key, and Initialize or
 * the Atlas setter must run before generating or transforming, since those calls use the atlas
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
    class ActivationStatisticProvider : IActivationStatisticProvider
    {
        /// <summary>
        /// Every statistic is stored and read under this one key; the testName arguments elsewhere
        /// do not select a list.
        /// </summary>
        private const string kATestName = "aTestName";

        private ActivationAtlas _atlas;
        /// <summary>
        /// Maps a key to its accumulated statistics; the generate methods only append, so repeated
        /// calls keep earlier results in the list.
        /// </summary>
        private IDictionary<string, IList<TestActivationStatistic>> _testStatistics;

        public ActivationStatisticProvider()
        {
            _testStatistics = new Dictionary<string, IList<TestActivationStatistic>>();
            // Seeding the fixed key here lets the generate methods append to
            // _testStatistics[kATestName] without a presence check; assigning TestStatistics a
            // Dictionary that lacks the key makes those appends throw KeyNotFoundException.
            _testStatistics.Add(kATestName, new List<TestActivationStatistic>());
        }

        public ActivationAtlas Atlas { get { return _atlas; } set { _atlas = value; } }
        public IDictionary<string, IList<TestActivationStatistic>> TestStatistics { get { return _testStatistics; } set { _testStatistics = value; } }


        /// <summary>
        /// Creates and initializes an atlas only when none was assigned, so a caller-supplied Atlas
        /// is kept and repeated calls do nothing further.
        /// </summary>
        public void Initialize()
        {
            if (_atlas == null)
            {
                _atlas = new ActivationAtlas();
                _atlas.Initialize();
            }
        }


        /// <summary>
        /// Returns the list under the fixed key whatever testName is given, or a new empty list if
        /// that key was removed; the returned list is the stored list itself, so later generate
        /// calls grow it.
        /// </summary>
        public IEnumerable<TestActivationStatistic> GetActivationStatistics(string testName)
        {
            if (_testStatistics.ContainsKey(kATestName)) return _testStatistics[kATestName];
            return new List<TestActivationStatistic>();
        }


        //toMni does not take into account True Image Space
        public void GenerateStats(string testName, Matrix toMNI, double[] history, PixelRegion region, IProgressTracker progressTracker)
        {
            // history holds histCt volumes back to back, each laid out x fastest, then y, then z;
            // a null array leaves the statistics unchanged, and testName and toMNI are not read.
            if (history == null) return;

            int w = region.Width;
            int h = region.Height;
            int b = region.Depth;

            int zStride = w * h;
            int histStride = w * h * b;
            // Integer division, so trailing elements short of a full volume are ignored. Example:
            // w=4, h=3, b=2 gives zStride 12 and histStride 24, and a 48-element history yields
            // histCt 2. A region with a zero dimension makes histStride 0, and this division
            // throws DivideByZeroException.
            int histCt = history.Length / histStride;

            // One unit per slice, matched by AddDone(1) at the end of each slice's iteration.
            progressTracker.AddWork(b);

            // Collects each slice's per-volume partial sums; the list is shared across
            // Parallel.For threads, so adds to it are locked.
            var sumsParallel = new List<List<Dictionary<VoiMap, double>>>();

            var allStructures = _atlas.GetAllStructures();

            // Each z slice fills only its own hists, so the voxel loop needs no locking; only the
            // add to sumsParallel is synchronized.
            Parallel.For(0, b, z =>
            {
                var hists = new List<Dictionary<VoiMap, double>>();
                for (int j = 0; j < histCt; j++)
                {
                    hists.Add(new Dictionary<VoiMap, double>());
                    foreach (var s in allStructures)
                    {
                        // Every structure starts at zero for every volume, so the += below always
                        // finds its key and every structure reaches the output, even one no voxel
                        // touched.
                        hists[j].Add(s, 0);
                    }
                }
                lock (sumsParallel)
                {
                    sumsParallel.Add(hists);
                }

                unsafe
                {
                    // Pins the array so the parallel body can index it by pointer.
                    fixed (double* hist = history)
                    {
                        for (int y = 0; y < h; y++)
                        {
                            for (int x = 0; x < w; x++)
                            {
                                // Looks up the structures at this voxel once and reuses them for
                                // all volumes.
                                var structures = _atlas.GetStructuresNoOverlap(new Vector3s(x, y, z));
                                for (int histInd = 0; histInd < histCt; histInd++)
                                {
                                    // Offset of voxel (x,y,z) in volume histInd. With the sizes
                                    // above, histInd 1, z 1, y 2, x 3 gives 24+12+8+3 = 47, the
                                    // last element.
                                    int histVolOffs = histInd * histStride + z * zStride + y * w + x;
                                    double val = hist[histVolOffs];
                                    foreach (var s in structures)
                                    {
                                        hists[histInd][s] += val;
                                    }
                                }
                            }
                        }
                    }
                }
                progressTracker.AddDone(1);
            });

            var sums = new List<Dictionary<VoiMap, double>>();
            for (int i = 0; i < histCt; i++)
            {
                sums.Add(new Dictionary<VoiMap, double>());
                foreach (var s in allStructures)
                {
                    sums[i].Add(s, 0);
                }
            }

            // Adds each slice's partial sums into the per-volume totals; every slice list has
            // histCt entries. Slices are listed in the order they reached the lock, so the
            // floating-point totals can differ in the last bits between runs.
            for (int j = 0; j < sumsParallel.Count; j++)
            {
                for (int k = 0; k < sumsParallel.First().Count; k++)
                {
                    foreach (var key in sumsParallel[j][k].Keys)
                    {
                        sums[k][key] += sumsParallel[j][k][key];
                    }
                }
            }

            var allSums = new Dictionary<VoiMap, FMRI_VOI_Stat>();

            // sums[0] needs at least one volume; with histCt 0 this indexing throws
            // ArgumentOutOfRangeException.
            foreach (var roi in sums[0].Keys)
            {
                for (int histInd = 0; histInd < sums.Count; histInd++)
                {
                    // Divides by the structure's full point count, not by the number of voxels
                    // visited. Example: a sum of 50 over a 200-point structure gives 0.25; a
                    // structure with no points gives Infinity or NaN under double division.
                    var averageVal = sums[histInd][roi] / roi.Points.Count();

                    // The first volume creates the structure's accumulator and later volumes add
                    // to it, so here each structure collects histCt means.
                    if (!allSums.ContainsKey(roi))
                    {
                        var empty = FMRI_VOI_Stat.Empty;
                        // With the debug flag on, the accumulator is told to keep the individual
                        // values.
                        if (FmriHelper._WriteDebugInfo)
                        {
                            empty.ShouldStoreValues = true;
                        }
                        empty.Add(averageVal);
                        allSums.Add(roi, empty);
                    }
                    else
                    {
                        allSums[roi].Add(averageVal);
                    }
                }
            }

            // generate statistic values
            foreach (var roi in allSums.Keys)
            {
                // Mean and standard deviation are taken across the per-volume means, and each call
                // appends one statistic per structure to the fixed-key list.
                FMRI_VOI_Stat allStats = allSums[roi];

                double average = allStats.Average;
                double stDev = allStats.StDev;
                var statistic = new TestActivationStatistic(roi, average, stDev);
                _testStatistics[kATestName].Add(statistic);
            }
        }
        /// <summary>
        /// Same result layout as GenerateStats but on float data, with one dictionary per volume
        /// that every slice writes through a single lock. A structure gets an entry only once a
        /// voxel value passes the test below, so structures no voxel reached are left out of the
        /// output.
        /// </summary>
        public void GenerateStats_LockingParallel(string testName, Matrix toMNI, float[] history, PixelRegion region, IProgressTracker progressTracker)
        {
            if (history == null) return;

            int w = region.Width;
            int h = region.Height;
            int b = region.Depth;

            int zStride = w * h;
            int histStride = w * h * b;
            int histCt = history.Length / histStride;

            var allSums = new Dictionary<VoiMap, FMRI_VOI_Stat>();
            var sums = new Dictionary<VoiMap, double>[histCt];
            for (int i = 0; i < histCt; i++)
            {
                sums[i] = new Dictionary<VoiMap, double>();
            }

            progressTracker.AddWork(b);

            object locker = new object();

            Parallel.For(0, b, z =>
            {
                unsafe
                {
                    fixed (float* hist = history)
                    {
                        for (int y = 0; y < h; y++)
                        {
                            for (int x = 0; x < w; x++)
                            {
                                var structures = _atlas.GetStructuresNoOverlap(new Vector3s(x, y, z));
                                for (int histInd = 0; histInd < histCt; histInd++)
                                {
                                    int histVolOffs = histInd * histStride + z * zStride + y * w + x;
                                    double val = hist[histVolOffs];
                                    if (Math.Abs(val - 0.0001) > 0)
                                    {
                                        // One lock covers all volumes' dictionaries, so threads
                                        // take turns on every accepted voxel; Dictionary does not
                                        // allow concurrent writes.
                                        lock (locker)
                                        {
                                            foreach (var s in structures)
                                            {
                                                if (!sums[histInd].ContainsKey(s))
                                                {
                                                    // The first value seeds the entry, so no zero
                                                    // initialization is needed.
                                                    sums[histInd].Add(s, val);
                                                }
                                                else
                                                {
                                                    sums[histInd][s] += val;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                progressTracker.AddDone(1);
            });

            // Volumes are visited in order. A structure missing from some volume's dictionary
            // collects fewer than histCt means, which changes its average and standard deviation.
            foreach (var histSums in sums)
            {
                foreach (var roi in histSums.Keys)
                {
                    var averageVal = histSums[roi] / roi.Points.Count();

                    if (!allSums.ContainsKey(roi))
                    {
                        var empty = FMRI_VOI_Stat.Empty;
                        if (FmriHelper._WriteDebugInfo)
                        {
                            empty.ShouldStoreValues = true;
                        }
                        empty.Add(averageVal);
                        allSums.Add(roi, empty);
                    }
                    else
                    {
                        allSums[roi].Add(averageVal);
                    }
                }
            }

            // generate statistic values
            foreach (var roi in allSums.Keys)
            {
                FMRI_VOI_Stat allStats = allSums[roi];

                double average = allStats.Average;
                double stDev = allStats.StDev;
                var statistic = new TestActivationStatistic(roi, average, stDev);
                _testStatistics[kATestName].Add(statistic);
            }
        }

        /// <summary>
        /// Single-threaded form of GenerateStats_LockingParallel, with the same filtering, lazy
        /// dictionary entries and statistics. Slices run in increasing z, and progress is reported
        /// after each one.
        /// </summary>
        public void GenerateStats_NoParallel(string testName, Matrix toMNI, float[] history, PixelRegion region, IProgressTracker progressTracker)
        {
            if (history == null) return;

            int w = region.Width;
            int h = region.Height;
            int b = region.Depth;

            int zStride = w * h;
            int histStride = w * h * b;
            int histCt = history.Length / histStride;

            var sums = new Dictionary<VoiMap, double>[histCt];
            for (int i = 0; i < histCt; i++)
            {
                sums[i] = new Dictionary<VoiMap, double>();
            }

            progressTracker.AddWork(b);

            unsafe
            {
                fixed (float* hist = history)
                {
                    for (int z = 0; z < b; z++)
                    {
                        for (int y = 0; y < h; y++)
                        {
                            for (int x = 0; x < w; x++)
                            {
                                var structures = _atlas.GetStructuresNoOverlap(new Vector3s(x, y, z));
                                for (int histInd = 0; histInd < histCt; histInd++)
                                {
                                    int histVolOffs = histInd * histStride + z * zStride + y * w + x;
                                    double val = hist[histVolOffs];
                                    if (Math.Abs(val - 0.0001) > 0)
                                    {
                                        foreach (var s in structures)
                                        {
                                            if (!sums[histInd].ContainsKey(s))
                                            {
                                                sums[histInd].Add(s, val);
                                            }
                                            else
                                            {
                                                sums[histInd][s] += val;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        progressTracker.AddDone(1);
                    }
                }
            }

            var allSums = new Dictionary<VoiMap, FMRI_VOI_Stat>();

            foreach (var histSums in sums)
            {
                foreach (var roi in histSums.Keys)
                {
                    var averageVal = histSums[roi] / roi.Points.Count();

                    if (!allSums.ContainsKey(roi))
                    {
                        var empty = FMRI_VOI_Stat.Empty;
                        if (FmriHelper._WriteDebugInfo)
                        {
                            empty.ShouldStoreValues = true;
                        }
                        empty.Add(averageVal);
                        allSums.Add(roi, empty);
                    }
                    else
                    {
                        allSums[roi].Add(averageVal);
                    }
                }
            }

            // generate statistic values
            foreach (var roi in allSums.Keys)
            {
                FMRI_VOI_Stat allStats = allSums[roi];

                double average = allStats.Average;
                double stDev = allStats.StDev;
                var statistic = new TestActivationStatistic(roi, average, stDev);
                _testStatistics[kATestName].Add(statistic);
            }
        }

        /// <summary>
        /// Delegates to the atlas; _atlas must be set first, by Initialize or the Atlas property,
        /// or this throws NullReferenceException.
        /// </summary>
        public void TransformAtlas(ICoordinateTransformer transformer)
        {
            _atlas.Transform(transformer);
        }

        /// <summary>
        /// Builds a sample list of seven statistics, looking each structure up in the atlas by
        /// name; the averages and deviations are literal values, not computed from any volume.
        /// </summary>
        private IList<TestActivationStatistic> GetSomeTestActivationStatistics()
        {
            var result = new List<TestActivationStatistic>();
            var roi = _atlas.GetVoiMap("Superior Frontal Gyrus");
            result.Add(new TestActivationStatistic(roi, 21.4, 2.34));
            roi = _atlas.GetVoiMap("Middle Frontal Gyrus");
            result.Add(new TestActivationStatistic(roi, 18.1, 3.55));
            roi = _atlas.GetVoiMap("Inferior Frontal Gyrus");
            result.Add(new TestActivationStatistic(roi, 13.7, 0.59));
            roi = _atlas.GetVoiMap("Superior Parietal Lobule");
            result.Add(new TestActivationStatistic(roi, 18.9, 1.23));
            roi = _atlas.GetVoiMap("Fusiform Gyrus");
            result.Add(new TestActivationStatistic(roi, 5, 1.22));
            roi = _atlas.GetVoiMap("Middle Occipital Gyrus");
            result.Add(new TestActivationStatistic(roi, 12.8, 2.04));
            roi = _atlas.GetVoiMap("Precentral Gyrus");
            result.Add(new TestActivationStatistic(roi, 69.01, 4.2));
            return result;
        }
    }
}
