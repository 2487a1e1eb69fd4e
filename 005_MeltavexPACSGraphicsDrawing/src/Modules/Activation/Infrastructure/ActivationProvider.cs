/*
 * Keeps an ActivationAtlas and a per-test list of TestActivation results. Initialize creates the
 * atlas when none has been assigned. GenerateStats and TransformAtlas both use the atlas without a
 * null check, so one must exist before either is called. GenerateStats sums a 3D voxel volume per
 * atlas structure on parallel z slices, merges the slices, divides by each structure's point count
 * and appends the averages under the test name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;
using Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces;
using System.Threading.Tasks;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure
{
    class ActivationProvider : IActivationProvider
    {
        ActivationAtlas _atlas;

        IDictionary<String, IList<TestActivation>> _testActivations;

        public ActivationProvider()
        {
            _testActivations = new Dictionary<String, IList<TestActivation>>();
            _testActivations.Add("aTestName", new List<TestActivation>());

        }
        public ActivationAtlas Atlas
        {
            get
            {
                return _atlas;
            }
            set
            {
                _atlas = value;
            }
        }
        public IDictionary<String, IList<TestActivation>> TestActivations
        {
            get { return _testActivations; }
            set { _testActivations = value; }
        }
        /// <summary>
        /// Leaves an atlas assigned through the Atlas property untouched and only builds and
        /// initializes a default one when the field is null.
        /// </summary>
        public void Initialize()
        {
            if (_atlas == null)
            {
                _atlas = new ActivationAtlas();
                _atlas.Initialize();
            }
        }

        public IEnumerable<TestActivation> GetActivations(string testName)
        {
            if (_testActivations.ContainsKey("aTestName"))
                return _testActivations["aTestName"];

            return new List<TestActivation>();
        }

        /// <summary>
        /// stats is a flat volume with x varying fastest, then y, then z. It must hold at least
        /// width*height*depth values, because the pointer reads below are not bounds-checked. A
        /// null stats returns without recording anything.
        /// </summary>
        public void GenerateStats(string testName, Matrix toMNI, double[] stats, PixelRegion region, IProgressTracker progressTracker)
        {
            if (stats == null) return;
            int width = region.Width;
            int height = region.Height;
            int depth = region.Depth;

            int zStride = width * height;

            // Reports one unit of work per z slice, matched by one AddDone per finished slice.
            progressTracker.AddWork(depth);
            // Each slice gets its own dictionary, so parallel iterations never write to the same
            // map. The slices are combined sequentially afterwards.
            Dictionary<VoiMap, double>[] regionTotalParallel = new Dictionary<VoiMap, double>[depth];
            IEnumerable<VoiMap> allStructures = _atlas.GetAllStructures();
            Parallel.For(0, depth, (z) =>
            {

                regionTotalParallel[z] = new Dictionary<VoiMap, double>();
                foreach (VoiMap structure in allStructures)
                {
                    regionTotalParallel[z].Add(structure, 0);
                }

                unsafe
                {
                    fixed (double* ptr = stats)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                // Linear index z*width*height + y*width + x. For width 4 and
                                // height 3, voxel (1,2,1) gives 12 + 8 + 1 = 21.
                                int arrayPos = (z * zStride) + (y * width) + x;

                                double value = ptr[arrayPos];

                                if (Math.Abs(value - 0.0001) > 0.0)
                                {
                                    // The value is added to every structure the atlas returns for
                                    // this voxel. Each returned structure must be among
                                    // GetAllStructures, or the indexer throws.
                                    foreach (VoiMap structure in _atlas.GetStructuresNoOverlap(new Vector3s(x, y, z)))
                                    {
                                        regionTotalParallel[z][structure] += value;
                                    }
                                }
                            }
                        }
                        progressTracker.AddDone(1);
                    }
                }
            });

            // Results for a test name accumulate, so calling this again for the same name appends
            // a second set of entries rather than replacing the first.
            if (!_testActivations.ContainsKey(testName))
                _testActivations.Add(testName, new List<TestActivation>());

            TestActivation ta;

            Dictionary<VoiMap, double> regionTotal = new Dictionary<VoiMap, double>();
            foreach (VoiMap structure in allStructures)
            {
                regionTotal.Add(structure, 0);
            }
            // Adds every slice's partial total into the structure's overall sum.
            foreach (VoiMap structure in allStructures)
            {
                for (int z = 0; z < regionTotalParallel.Length; z++)
                {
                    regionTotal[structure] += regionTotalParallel[z][structure];
                }
            }

            foreach (VoiMap structure in regionTotal.Keys)
            {
                // The average per structure is its total divided by its number of points. For
                // example, a total of 50 over 25 points gives 2.
                ta = new TestActivation(structure, regionTotal[structure]/structure.Points.Count());
                _testActivations[testName].Add(ta);
            }
        }

        /// <summary>
        /// Forwards to the atlas, which must already exist through Initialize or the Atlas setter.
        /// </summary>
        public void TransformAtlas(ICoordinateTransformer transformer)
        {
            _atlas.Transform(transformer);
        }
    }
}
