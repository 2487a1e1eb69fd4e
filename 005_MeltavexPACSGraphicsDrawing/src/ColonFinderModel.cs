/*
 * Finds colon regions in the loaded CT volume and turns each into a centerline spline. RunFinder
 * picks seed points, either on a grid scan or near a click. It grows each seed's surface one at a
 * time, because later seeds are filtered by earlier surfaces. It then runs interior, distance map,
 * two centerline passes and branch finding per seed on background tasks, with IsRegionGood gating
 * each stage. Accepted regions either go to a TrainingModel or are added as Regions inside an undo
 * transaction, and AddNewRegion also creates their spline data. Other overrides re-run the same
 * pipeline for one region, extend an existing centerline tree to a click, or recompute a tree from
 * edited inside bits. The state-change handlers redraw the colon highlight and keep child spline
 * models in step with the spline list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Region path finder for the colon. Its finder state, the Sampler, and the region and spline
    /// values come from RegionPathFinder, and it overrides that class's run, region and spline
    /// hooks.
    /// </summary>
    public class ColonFinderModel : RegionPathFinder
    {
        /// <summary>
        /// Tuning values shared by every stage. The Hounsfield limits are converted to pixel values
        /// at the start of each run. SeedStep is the spacing for seed scanning and surface growth,
        /// and SearchStep is the spacing for the distance, centerline and branch stages.
        /// </summary>
        public class Settings : SettingsBase
        {
            public bool TraverseTagging = false;
            public bool ClipTagging = false;
            /// <summary>
            /// MinHounsfield and MaxHounsfield become minpixel and maxpixel, which are passed to
            /// seed search and surface growth and stored on each Region as Min and Max.
            /// </summary>
            public float MinHounsfield = -860;
            public float MaxHounsfield = 140;

            /// <summary>
            /// RunOutThreshold and SurfaceSizeRatioMaximum are read only by the surface-based check
            /// in IsRegionGood. NeuralNetMinimum is read only once a distance map exists.
            /// </summary>
            public int RunOutThreshold = 10;
            public float SurfaceSizeRatioMaximum = 0.6f;
            public float NeuralNetMinimum = 0.4f;

            public short SeedStep = 8;
            public short SearchStep = 2;

            /// <summary>
            /// Passed unchanged to RegionBranches.Run to limit branch nesting and to drop branches
            /// that are short relative to the radius.
            /// </summary>
            public int MaxSubBranchLevel = 2;
            public float MinBranchToRadiusRatio = 6;

            /// <summary>
            /// Squared in CreateSplineDataForRegion and compared with DistMap's DistanceSq. A value
            /// of 10 gives a cutoff of 100.
            /// </summary>
            public float MaxFillingTubeRadius = 10;
        }

        /// <summary>
        /// Read from the scene's annotation settings at the start of each RunFinder. It decides
        /// whether results feed a TrainingModel or become regions.
        /// </summary>
        bool _trainingMode;
        /// <summary>
        /// Loaded once in the constructor and shared by all per-seed tasks, so IsRegionGood locks
        /// it around each evaluation.
        /// </summary>
        NNetwork _nnetwork;
        /// <summary>
        /// Incremented by every RunExperimental call and used as the median filter argument, so the
        /// first call filters with 0, the next with 1, and so on.
        /// </summary>
        int _experimentalRuns = 0;

        Settings _settings = new Settings();

        public ColonFinderModel()
        {
            // The "Colon" network is loaded before anything else so that IsRegionGood can evaluate
            // regions on any later run.
            _nnetwork = NNetwork.LoadFromResource("Colon");
            FinderMode = FinderMode.None;
            this.ModelFinished = true;
        }


        /// <summary>
        /// Valid only when at least one spline exists; regions without splines do not count.
        /// </summary>
        public override bool ModelValid
        {
            get { return _splines.Value != null && _splines.Value.Count > 0; }
        }
        public override string Name
        {
            get { return "Colon"; }
        }





        #region FinderRegion

        /// <summary>
        /// Builds the network's ten inputs from a grown region, normalized through the batch's
        /// Uniform* helpers. They are volumes of size, edges and surface run-outs, then length, the
        /// three center coordinates, and average, spread and maximum radius. Reordering or adding
        /// entries changes what the loaded network receives.
        /// </summary>
        public static double[] CalculateInput(RegionBatch batch, GrownRegion region)
        {
            return new double[]{
                batch.UniformPixelVolume(region.Size),
                batch.UniformPixelVolume(region.Edges),
                batch.UniformPixelVolume(region.Surface.RunsOutside),
                batch.UniformPixelLength(region.Length),
                batch.UniformPixelPosition(region.Center).X,
                batch.UniformPixelPosition(region.Center).Y,
                batch.UniformPixelPosition(region.Center).Z,
                batch.UniformPixelLength(region.RadiusAvg),
                batch.UniformPixelLength(region.RadiusStdev),
                batch.UniformPixelLength(region.RadiusMax),
            };
        }

        /// <summary>
        /// Decides whether a region is still worth processing. It is called after each pipeline
        /// stage, so the rule depends on how far the region got. A forced region passes without
        /// evaluation. Otherwise the network is always run and its score appended to Evaluations,
        /// giving one score per check. Once Distance is set, the score must exceed
        /// NeuralNetMinimum. Before that, while only Surface exists (which includes the check right
        /// after Interior), the surface rule applies. For example, RunsOutside 5, Edges 300 and
        /// Size 1000 passes, because 5 &lt; 10 and 0.3 &lt; 0.6.
        /// </summary>
        protected bool IsRegionGood(RegionBatch batch, GrownRegion reg)
        {


            if (reg.ForceGood)
            {
                reg.Good = true;
                return true;
            }
            var input = CalculateInput(batch, reg);
            double eval;
            // Per-seed tasks call this concurrently, and the network object is shared.
            lock (_nnetwork)
                eval = _nnetwork.Calculate(input)[0];

            // Created on first evaluation so that the scores from every stage of one region
            // collect in one list.
            if (reg.Evaluations == null)
                reg.Evaluations = new List<double>();

            reg.Evaluations.Add(eval);
            bool good = true;

            if (reg.Distance != null)
            {
                good = eval > _settings.NeuralNetMinimum;
            }
            else if (reg.Surface != null)
            {
                good = reg.Surface.RunsOutside < (ulong)_settings.RunOutThreshold && (float)reg.Edges / (float)reg.Size < _settings.SurfaceSizeRatioMaximum;
            }

            reg.Good = good;

            return good;
        }
        #endregion


        #region Experimental

        /// <summary>
        /// Debug comparison of two bit sets. When they differ, it highlights the voxels only in a
        /// (red), only in b (cyan) and in both (blue), and traces the three counts. Equal sets
        /// produce no output.
        /// </summary>
        void HighlightDifference(BitStreamSystem a, BitStreamSystem b, string description)
        {
            if (!a.EqualBits(b))
            {
                var diffa = a.Copy();
                diffa.AndNotBits(b);
                var diffb = b.Copy();
                diffb.AndNotBits(a);
                var same = a.Copy();
                same.AndBits(b);

                Sampler.HighlightPixel(diffa, HighlightColor.Red, "A NOT B");
                Sampler.HighlightPixel(diffb, HighlightColor.Cyan, "B NOT A");
                Sampler.HighlightPixel(same, HighlightColor.Blue, "A AND B");

                Trace.WriteLine(string.Format("Regions are not equal: {0}, old-only: {1}  new-only: {2}  both: {3}", description, diffa.Count(), diffb.Count(), same.Count()));
            }
        }

        /// <summary>
        /// Experimental view that takes Sampler's threshold at MinHounsfield, inverts it, and
        /// median-filters it with a radius that grows by one on each call. It highlights the result
        /// as "Colon" and traces the elapsed time.
        /// </summary>
        protected void RunExperimental(BackgroundWorker worker)
        {
            Stopwatch ws = new Stopwatch();
            ws.Start();

            var b = Sampler.PixelRegion.PixelInfo.StandardValueToPixelValue(_settings.MinHounsfield);
            
            var bits = Sampler.GetThreshold(b, null);

            bits.InvertAll();
            bits.MedianFilter(_experimentalRuns);

            _experimentalRuns++;

            Sampler.HighlightPixel(bits, HighlightColor.Cyan, "Colon");

            Trace.WriteLine(string.Format("Expermental elapsed time: {0: 0.00}sec radius: {1}", ws.Elapsed.TotalSeconds, _experimentalRuns));

            // Fires the scene change signal at the pre-image stage so the new highlight is
            // redrawn.
            _changeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
        }
        #endregion
        #region FinderRunner

        /// <summary>
        /// Main search. Seeds are found and their surfaces grown on this thread. Each seed's
        /// remaining stages run as a task, and the method waits for all tasks before adding
        /// results. An optional click limits the search to the single seed nearest that point.
        /// </summary>
        protected override void RunFinder(BackgroundWorker worker, Vector3? click = null)
        {
            // The child weights add up to 1.0 (0.02+0.30+0.06+0.20+0.30+0.10+0+0.02). Stage1 and
            // stage4 dominate the reported progress.
            ProgressTracker t = new ProgressTracker("Finding Colon", worker);

            var seedTracker = t.NewChild("Find Seeds", 0.02);

            var stage1Tracker = t.NewChild("Stage1", 0.30);
            var stage2Tracker = t.NewChild("Stage2", 0.06);
            var stage3Tracker = t.NewChild("stage3", 0.20);
            var stage4Tracker = t.NewChild("stage4", 0.30);
            var stage5Tracker = t.NewChild("stage5", 0.10);

            // Has zero weight and gains work only once the task count is known after the seed
            // loop.
            var taskTracker = t.NewChild("Tasks", 0); //filled out later, start empty
            var splieTracker = t.NewChild("Splines", 0.02);

            _trainingMode = (TopModel as SceneModel).AnnotationSettings.TrainingMode;



            var regprog = Sampler.PixelRegion;


            var bounds = new Region3i(regprog.X1, regprog.Y1, regprog.Z1, regprog.Width, regprog.Height, regprog.Depth);
            Matrix to = Sampler.ToWorldTransform;
            Matrix from = Sampler.FromWorldTransform;



            var porient = (TopModel as SceneModel).ImageLoaders[0].Stacks[0].PixelOrientation;
            // zlen is the world length of one z voxel step divided by that of one x step. For
            // example, 0.7 in x and 1.4 in z gives 2.0. The distance, centerline and branch stages
            // use it to account for slice spacing.
            Vector3 len = new Vector3(Vector3.TransformedLength(Vector3.UnitX, to), Vector3.TransformedLength(Vector3.UnitY, to), Vector3.TransformedLength(Vector3.UnitZ, to));
            float zlen = len.Z / len.X;


            // Converted once here and reused for every seed and stored on every resulting Region.
            var maxpixel = regprog.PixelInfo.StandardValueToPixelValue(_settings.MaxHounsfield);
            var minpixel = regprog.PixelInfo.StandardValueToPixelValue(_settings.MinHounsfield);


            // Each clipping plane is moved into pixel space through its own world transform
            // followed by from. The query is lazy and is consumed by FromClipping, which narrows
            // the search bounds.
            var all_clippingplanes = Sampler.Scene.GetAllDecendantsOfType<ClippingPlane>().Select(p => Plane.Transform(p.CrossPlane, p.ToWorldTransform * from));


            bounds = Region3i.FromClipping(bounds, all_clippingplanes);

            // find starting seed pos





            var seeds = new List<GrownRegion>();



            


            List<Vector3s> firstSeedsList;

            // Without a click, the bounds are scanned on a SeedStep grid. With a click, the world
            // point is moved to pixel space, rounded, and snapped to the nearest qualifying point
            // within the pixel limits, giving one seed.
            if (!click.HasValue)
            {
                firstSeedsList = Grow.ScanForSeeds(Sampler, minpixel, _settings.SeedStep, bounds, seedTracker);
            }
            else
            {
                Vector3s firstSeed = Vector3s.Round(Vector3.TransformCoordinate(click.Value, from));

                firstSeedsList = new List<Vector3s>();
                firstSeedsList.Add(Grow.FindClosest(firstSeed, _settings.SeedStep, Sampler, bounds, minpixel, maxpixel, seedTracker));
            }


            var seedscount = firstSeedsList.Count;

            var seedStep = _settings.SeedStep;

            // Stage1 progress is measured in seeds, one unit per seed.
            stage1Tracker.AddWork(seedscount);

            var tasks = new List<Task>();


            // Shared by all tasks as input to IsRegionGood. Regions stays null unless training
            // mode later assigns the seed list.
            var batch = new RegionBatch
            {
                Bounds = bounds,
                Time = DateTime.Now,
                Orientation = to,
                SeriesUID = regprog.PixelInfo.SeriesUID,
                Position = porient.PatientPosition,
                Settings = _settings,
                User = Environment.UserName,
                SeedStep = seedStep,
                Seeds = seedscount,
                Regions = null,
            };




            // The patient's gravity direction in pixel space, normalized and rounded to a short
            // vector for surface growth.
            Vector3s gravity = Vector3s.Round(Vector3.Normalize(Vector3.TransformNormal(porient.GetGravityDirection(), from)));

            // Union of the inside bits of every surface grown so far. Each new surface receives it
            // so that its growth takes earlier regions into account.
            var prior_inside = new BitStreamSystem();
            

            // examine each found seed pos as the center of a possable filling
            while (firstSeedsList.Count > 0)
            {
                var firstSeed = firstSeedsList[0];
                firstSeedsList.RemoveAt(0);



                // Clicked seeds are forced good, so IsRegionGood never rejects them.
                var seed = new GrownRegion { ForceGood = click.HasValue };

                // Added before growth so that, if growth throws, the collision handler can still
                // search this and earlier seeds.
                seeds.Add(seed);



                try
                {
                    

                    // Runs sequentially, not inside the task, because the seed filtering and
                    // prior_inside update below must see each surface before the next seed starts.
                    seed.Surface = RegionSurface.Run(firstSeed, Sampler, minpixel, maxpixel, seedStep, gravity, bounds, _settings.TraverseTagging, _settings.ClipTagging, prior_inside, stage1Tracker);
                    
    
                    // Drops pending seeds whose grid cell is already covered by this surface, so
                    // one cavity is not grown twice. With seedStep 8, seed (16,24,40) checks grid
                    // cell (2,3,5).
                    firstSeedsList = firstSeedsList.Where(s => !seed.Surface.GridPoints[s / seedStep]).ToList();
                    prior_inside.OrBits(seed.Surface.Inside);
                }
                catch (Exception ex)
                {
                    

                    // A growth failure may carry a "Collision" step in its Data. In that case the
                    // grown region containing the collision voxel is highlighted, and the
                    // collision path is drawn as a yellow line before the exception is rethrown.
                    var bitcollision = ex.Data["Collision"] as Vector3sStep?;

                    if (bitcollision != null)
                    {
                        var bcol = bitcollision.Value;

                        foreach (var s in seeds)
                        {
                            // Only the first seed whose surface or interior contains the collision
                            // voxel is drawn. Surface samples are blue where inside and red
                            // otherwise.
                            if (s.Surface != null && s.Surface.Inside != null && s.Surface.Inside[bcol.V])
                            {
                                foreach (var loc in s.Surface.Sampled.GetBits())
                                {
                                   Sampler.HighlightPixel(loc, s.Surface.Inside[loc] ? HighlightColor.Blue : HighlightColor.Red);

                                }
                                break;
                            }
                            else if (s.Interior != null && s.Interior.Included[bcol.V])
                            {
                                foreach (var loc in s.Interior.Included.GetBits())
                                {
                                    Sampler.HighlightPixel(loc, HighlightColor.Blue);
                                }
                                foreach (var loc in s.Interior.OutsideEdges)
                                {
                                    Sampler.HighlightPixel(loc, HighlightColor.Red);
                                }
                                break;
                            }
                        }

                        // The line starts at the collision voxel and follows the path the step
                        // records.
                        var points = new List<Vector3>();

                        points.Add(bcol.V);

                        foreach (var item in bcol.GetPath())
                        {
                            points.Add(item);
                        }

                        var line = new LineList();
                        line.AddLineStrip(points, false);
                        line.Color = PixelValue.Yellow;
                        // The points are in pixel coordinates, so the line is placed with the
                        // pixel-to-world transform.
                        line.ToParentTransform = to;
                        TopModel.Children.Add(line);
                    }
                    // The exception still leaves RunFinder after the overlay is added, so no
                    // regions from this run are committed.
                    throw ex;
                }


                // The remaining stages run per seed on the thread pool. An early return leaves
                // Good as the last IsRegionGood call set it, which is false.
                var task = Task.Factory.StartNew(() =>
                    {

                        try
                        {
                            #region prep region

                        // Examine Surface, determine if its a valid filling
                        if (!IsRegionGood(batch, seed))
                            {
                                // A region rejected at the surface stage frees its surface memory
                                // here, because the later ClearInternalMemory call is never
                                // reached.
                                seed.Surface.ClearInternalMemory();
                                return;
                            }

                            // Fill out Interior, includes processing for tagging/cross cavity masking
                            stage2Tracker.AddWork((int)seed.Surface.GridSize);
                            seed.Interior = RegionInterior.Run(seed.Surface, Sampler, bounds, stage2Tracker);
                            // Cleared only after the interior has been built from it. The code
                            // below still reads the surface's EdgeSize and Sampled.
                            seed.Surface.ClearInternalMemory();

                            // Examine interior, determine if its a valid filling                                
                            if (!IsRegionGood(batch, seed))
                                return;

                            // Compute Distance Map over interior
                            stage3Tracker.AddWork(
                                (int)seed.Interior.Size / _settings.SearchStep / _settings.SearchStep / _settings.SearchStep +
                                (int)seed.Surface.EdgeSize * _settings.SearchStep);

                            seed.Distance = RegionDistance.Run(seed.Interior, _settings.SearchStep, zlen, Sampler, stage3Tracker);

                            // Examine distance map, determine if its a valid filling                  
                            if (!IsRegionGood(batch, seed))
                                return;

                            #endregion

                            #region find branches

                            

                            // Doubled because the centerline is run twice.
                            stage4Tracker.AddWork((int)(seed.Distance.ProcessedPixels - seed.Surface.EdgeSize) * 2);
                            // First pass starts at the point furthest from the boundary. The point
                            // furthest along it becomes the second pass's start, so the second
                            // path runs between the region's far ends.
                            var tempCenterline = RegionCenterline.Run(seed.Distance, seed.Interior, seed.Distance.FurthestFromBoundry, _settings.SearchStep, zlen, stage4Tracker);
                            var s1 = tempCenterline.FurthestFromStart;
                            var s1p = tempCenterline.ProcessedPixels;
                            var s1s = tempCenterline.ProcessedSeconds;

                            seed.Centerline = RegionCenterline.Run(seed.Distance, seed.Interior, s1, _settings.SearchStep, zlen, stage4Tracker);
                            // Adds the first pass's counters so the kept centerline reports the
                            // cost of both passes.
                            seed.Centerline.ProcessedPixels += s1p;
                            seed.Centerline.ProcessedSeconds += s1s;
                            // Examine centerline, determine if its a valid filling                  
                            if (!IsRegionGood(batch, seed))
                                return;


                            // Branches are searched along the full start-to-end centerline,
                            // limited by MaxSubBranchLevel and MinBranchToRadiusRatio.
                            seed.Branches = RegionBranches.Run(seed.Centerline, seed.Distance,
                                seed.Centerline.Start, seed.Centerline.FurthestFromStart,
                                _settings.SearchStep, _settings.MaxSubBranchLevel, _settings.MinBranchToRadiusRatio, zlen, stage5Tracker);
                            #endregion
                            
                            
                            // Final check after branching. The result only sets Good and adds a
                            // last evaluation.
                            IsRegionGood(batch, seed);
                        }
                        catch(Exception)
                        {
                            // Any failure in a stage marks only this seed bad, so the other tasks
                            // and the run continue.
                            seed.Good = false;
                        }

                    });
                tasks.Add(task);
            }







            var tcount = tasks.Count;
            taskTracker.AddWork(tcount);
            // Waits for tasks one at a time so each completion advances the tracker. The index
            // from WaitAny refers to the array built from tasks, so the same index is removed from
            // the list.
            while (tasks.Count > 0)
            {
                var ti = Task.WaitAny(tasks.ToArray());
                tasks.RemoveAt(ti);
                taskTracker.AddDone(1);
            }








            // In training mode every seed, good or bad, is handed to a TrainingModel for labeling,
            // and no regions or splines are created.
            if (_trainingMode)
            {
                batch.Regions = seeds;
                var trainingmodel = new TrainingModel(batch, "Colon");

                trainingmodel.ToParentTransform = Sampler.ToWorldTransform;


                TopModel.Children.Add(trainingmodel);
            }
            else
            {
                // All accepted regions are added in one undo transaction. Any failure rolls back
                // every region added in this run.
                UndoRedo.BeginTransaction();
                try
                {
                    var goodseeds = seeds.Where(r => r.Good);

                    splieTracker.AddWork(goodseeds.Count());

                    foreach (var seed in goodseeds)
                    {
                        // Region data comes from the seed's stages. The recorded click is the
                        // point furthest from the boundary, and MinRadius is the centerline's
                        // average radius.
                        var newreg = new Region()
                        {
                            CenterlineTree = seed.Branches.Tree,
                            DistMap = seed.Distance.DistMap,
                            Inside = seed.Interior.Included,
                            Max = maxpixel,
                            Min = minpixel,
                            MinRadius = seed.Centerline.RadiusAvg,
                            PathMap = seed.Centerline.PathMap,
                            Sampled = seed.Surface.Sampled,
                            Clicks = new List<Vector3s> { seed.Distance.FurthestFromBoundry }
                        };

                        // The override below opens its own transaction, nested in this one, and
                        // also creates the spline data.
                        AddNewRegion(newreg, splieTracker);
                    }

                    UndoRedo.CommitTransaction();
                }
                catch (Exception)
                {
                    UndoRedo.RollbackTransaction();
                    throw;
                }
            }
        }


        #region debug helpers

        /// <summary>
        /// Debug writer that draws points into a grid downsampled by step and writes it as a
        /// texture stack. The dimensions round up. For example, a 100x100x50 bounds with step 4
        /// gives 25x25x13. Only points inside bounds that lie on the step lattice are written,
        /// indexed z-major from their coordinates as they stand.
        /// </summary>
        static void WritePoints(string path, Region3i bounds, Matrix toWorldTransform, IEnumerable<Vector3i> points, byte color, int step)
        {
            var bsize = bounds.Size;
            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new byte[dimx * dimy * dimz];
            
            foreach (var p in points)
            {
                if (bounds.Contains(p))
                {
                    if (p.X % step == 0 && p.Y % step == 0 && p.Z % step == 0)
                        vals[p.Z / step * dimx * dimy + p.Y / step * dimx + p.X / step] = color;
                }
            }


            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
        }

        /// <summary>
        /// Writes every region's bits into one downsampled grid, giving each region its own value.
        /// The value rises by 13 per region, so the first is 14 and the second 27, and later
        /// regions overwrite earlier ones where they overlap.
        /// </summary>
        static void WriteRegionMap(IEnumerable<IBitStream> regions, string path, Region3i bounds, Matrix toWorldTransform, int step)
        {
            var bsize = bounds.Size;
            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new byte[dimx * dimy * dimz];

            byte rcolor = 1;

            foreach (var bits in regions)
            {
                rcolor = (byte)((rcolor + 13) % 256);

                foreach (var p in bits.GetBits())
                {
                    if (p.X % step == 0 && p.Y % step == 0 && p.Z % step == 0)
                        vals[p.Z / step * dimx * dimy + p.Y / step * dimx + p.X / step] = rcolor;
                }
            }
            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
        }

        /// <summary>
        /// Writes the union of all regions as value 1 in a downsampled grid.
        /// </summary>
        static void WriteOutcomeMap(IEnumerable<IBitStream> regions, string path, Region3i bounds, Matrix toWorldTransform, int step)
        {
            var bsize = bounds.Size;
            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new byte[dimx * dimy * dimz];

            foreach (var bits in regions)
            {
                byte rcolor = 1;
                foreach (var p in bits.GetBits())
                {
                    
                    if (p.X % step == 0 && p.Y % step == 0 && p.Z % step == 0)
                        vals[p.Z / step * dimx * dimy + p.Y / step * dimx + p.X / step] = rcolor;
                }
            }

            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
        }

        /// <summary>
        /// Writes rounded distances (square roots of DistanceSq) for every map entry inside bounds.
        /// </summary>
        static void WriteDistanceMap(IEnumerable<SparceArray<DistanceInfo>> distmaps, string path, Region3i bounds, Matrix toWorldTransform, int step)
        {
            var bsize = bounds.Size;

            // The step argument is replaced by 1, so this map is always written at full
            // resolution.
            step = 1;

            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new byte[dimx * dimy * dimz];

            // for each region found
            foreach (var n in distmaps)
            {
                // colorize non-zero points with readable colors
                foreach (var kvp in n)
                {    
                    var p = kvp.Key;
                    var d = kvp.Value;

                    if (bounds.Contains(p))
                    {
                        if (p.X % step == 0 && p.Y % step == 0 && p.Z % step == 0)
                            vals[p.Z / step * dimx * dimy + p.Y / step * dimx + p.X / step] = (byte)Math.Round(Math.Sqrt(d.DistanceSq));
                    }
                }
            }


            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
            
        }

        /// <summary>
        /// Writes path step counts as 16-bit values, stored as ushort.MaxValue minus the step, so
        /// larger steps give smaller values. Empty entries are skipped.
        /// </summary>
        static void WriteStepMap(IEnumerable<SparceArray<PathInfo>> pathmaps, string path, Region3i bounds, Matrix toWorldTransform, int step)
        {
            var bsize = bounds.Size;
            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new ushort[dimx * dimy * dimz];

            // for each region found
            foreach (var n in pathmaps)
            {
                // colorize non-zero points with readable colors
                foreach (var kvp in n)
                {
                    var p = kvp.Key;
                    var v = kvp.Value;

                    if (bounds.Contains(p))
                    {
                        if(!v.IsEmpty)
                            if (p.X % step == 0 && p.Y % step == 0 && p.Z % step == 0)
                                vals[p.Z / step * dimx * dimy + p.Y / step * dimx + p.X / step] = (ushort)(ushort.MaxValue - (ushort)v.Step);
                    }
                }
            }

            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
        }


        /// <summary>
        /// For each path map, follows parent links from start, marking each visited lattice voxel
        /// 255. It stops at an empty entry, at distance 0, or on leaving bounds.
        /// </summary>
        static void WritePathMap(IEnumerable<SparceArray<PathInfo>> pathmaps, Vector3s start, string path, Region3i bounds, Matrix toWorldTransform, int step)
        {
            var bsize = bounds.Size;
            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new byte[dimx * dimy * dimz];

            foreach (var n in pathmaps)
			{
                Vector3s pos;
                var info = n[pos = start];

                while (bounds.Contains(pos) && !info.IsEmpty && info.Distance != 0)
			    {
			       if (pos.X % step == 0 && pos.Y % step == 0 && pos.Z % step == 0)
                        vals[pos.Z / step * dimx * dimy + pos.Y / step * dimx + pos.X / step] = 255;
                   info = n[pos = n[pos].GetParent(pos)];
			    }
                
            }

            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
        }

        /// <summary>
        /// Samples start points every len voxels and follows at most three parent links from each.
        /// Each link is rasterized by taking max+1 points between the position and its parent,
        /// where max is the largest component of the offset.
        /// </summary>
        static void WriteManyPathsMap(IEnumerable<SparceArray<PathInfo>> pathmaps, string path, Region3i bounds, Matrix toWorldTransform, int step, int len)
        {
            var bsize = bounds.Size;
            var dimx = (int)Math.Ceiling((double)bsize.X / (double)step);
            var dimy = (int)Math.Ceiling((double)bsize.Y / (double)step);
            var dimz = (int)Math.Ceiling((double)bsize.Z / (double)step);

            var vals = new byte[dimx * dimy * dimz];

            foreach (var n in pathmaps)
            {
                for (var gz = 0; gz < bsize.Z; gz += len)
                    for (var gy = 0; gy < bsize.Y; gy += len)
                        for (var gx = 0; gx < bsize.X; gx += len)
                        {
                            var pos = new Vector3s(gx, gy, gz);
                            var info = n[pos];

                            int count = 0;
                            while (bounds.Contains(pos) && !info.IsEmpty && info.Distance != 0 && count++ < 3)
                            {
                              var step2 = new Vector3s((short)info.ParentOffset.X, (short)info.ParentOffset.Y, (short)info.ParentOffset.Z);

                              var max = Vector3s.Abs(step2).LargestDim;

                              for (var i = 0; i <= max; i++)
                              {
                                  var ppos = pos + step2 * i / max;
                                  if (ppos.X % step == 0 && ppos.Y % step == 0 && ppos.Z % step == 0)
                                      vals[ppos.Z / step * dimx * dimy + ppos.Y / step * dimx + ppos.X / step] = 255;
                              }

                                

                              info = n[pos = n[pos].GetParent(pos)];
                            }

                        }

            }

            ImageLoader.TexFileStack.Write(path, dimx, dimy, dimz, Matrix.Scaling(step, step, step) * toWorldTransform, vals);
        }

        #endregion

        #endregion


        #region ScncManager

        /// <summary>
        /// Builds one region from a start point without any IsRegionGood gating or tasks. The
        /// stages are the same as RunFinder's: snap, surface, interior, distance, two centerline
        /// passes, then branches. otherInside is passed to surface growth in place of prior_inside,
        /// and exceptions reach the caller.
        /// </summary>
        protected override Region RunFinderNewRegion(BitStreamSystem otherInside, Vector3s start, ProgressTracker progressTracker)
        {
            var regprog = Sampler.PixelRegion;

            var bounds = new Region3i(regprog.X1, regprog.Y1, regprog.Z1, regprog.Width, regprog.Height, regprog.Depth);

            Matrix to = Sampler.ToWorldTransform;
            Matrix from = Sampler.FromWorldTransform;
            var porient = (TopModel as SceneModel).ImageLoaders[0].Stacks[0].PixelOrientation;

            var gravity = Vector3s.Round(Vector3.Normalize(Vector3.TransformNormal(porient.GetGravityDirection(), from)));
            Vector3 len = new Vector3(Vector3.TransformedLength(Vector3.UnitX, to), Vector3.TransformedLength(Vector3.UnitY, to), Vector3.TransformedLength(Vector3.UnitZ, to));
            float zlen = len.Z / len.X;

            var maxpixel = regprog.PixelInfo.StandardValueToPixelValue(_settings.MaxHounsfield);
            var minpixel = regprog.PixelInfo.StandardValueToPixelValue(_settings.MinHounsfield);

            var all_clippingplanes = Sampler.Scene.GetAllDecendantsOfType<ClippingPlane>().Select(p => Plane.Transform(p.CrossPlane, p.ToWorldTransform * from));


            bounds = Region3i.FromClipping(bounds, all_clippingplanes);

            // Snaps the start to the nearest qualifying point on the SeedStep grid within the
            // pixel limits, and that snapped point becomes the region's click.
            start = Grow.FindClosest(start, _settings.SeedStep, Sampler, bounds, minpixel, maxpixel, progressTracker);

            var surface = RegionSurface.Run(start, Sampler, minpixel, maxpixel, _settings.SeedStep, gravity, bounds, _settings.TraverseTagging, _settings.ClipTagging, otherInside, progressTracker);

            var interior = RegionInterior.Run(surface, Sampler, bounds, progressTracker);

            var distance = RegionDistance.Run(interior, _settings.SearchStep, zlen, Sampler, progressTracker);

            var center1 = RegionCenterline.Run(distance, interior, distance.FurthestFromBoundry, _settings.SearchStep, zlen, progressTracker);
            var center2 = RegionCenterline.Run(distance, interior, center1.FurthestFromStart, _settings.SearchStep, zlen, progressTracker);

            var branches = RegionBranches.Run(center2, distance,
                center2.Start, center2.FurthestFromStart,
                _settings.SearchStep, _settings.MaxSubBranchLevel, _settings.MinBranchToRadiusRatio, zlen, progressTracker);

            return new Region
            {
                CenterlineTree = branches.Tree,
                Clicks = new List<Vector3s> { start },
                DistMap = distance.DistMap,
                Inside = interior.Included,
                Max = maxpixel,
                Min = minpixel,
                MinRadius = distance.RadiusAvg,
                PathMap = center2.PathMap,
                Sampled = surface.Sampled,
            };
        }

        /// <summary>
        /// Extends an existing region's centerline tree to a clicked point using its stored
        /// PathMap, without recomputing its distance map or inside bits.
        /// </summary>
        protected override void RunFinderExistingRegion(Region region, Vector3s start, ProgressTracker progressTracker)
        {
            // Check to see if the closest point is already covered
            if (region.CenterlineTree.Contains(n => n.Data == start))
                return;


            var from = Sampler.FromWorldTransform;


            var regprog = Sampler.PixelRegion;

            var bounds = new Region3i(regprog.X1, regprog.Y1, regprog.Z1, regprog.Width, regprog.Height, regprog.Depth);
            var all_clippingplanes = Sampler.Scene.GetAllDecendantsOfType<ClippingPlane>().Select(p => Plane.Transform(p.CrossPlane, p.ToWorldTransform * from));

            bounds = Region3i.FromClipping(bounds, all_clippingplanes);


            // Snaps start to the nearest point with all coordinates divisible by SearchStep, the
            // lattice the centerline stages use.
            start = Grow.FindClosest(start, _settings.SearchStep, bounds, v => (v % _settings.SearchStep).IsZero());

            start = Grow.FindBranchTipStepped(region.PathMap, start, _settings.SearchStep, progressTracker);


            // The tree is copied so that the region's tree is replaced in one assignment at the
            // end.
            TreeNode<Vector3s> newTree = region.CenterlineTree.Copy();

            // In the order the path is returned, parentPos is the first entry already in the tree
            // and tipPos is the entry just before it. For the list [p0, p1, p2, p3] with only p3
            // in the tree, parentPos is p3 and tipPos is p2.
            var newToStartList = Grow.GetPathEndToStart(region.PathMap, newTree.Data, start);

            Vector3s parentPos = newToStartList.First(n => newTree.Contains(m => m.Data == n));

            Vector3s tipPos = newToStartList.TakeWhile(n => n != parentPos).Last();

            TreeNode<Vector3s> newNodes = Grow.MakeTreePath(region.PathMap, tipPos, start);


            // The new chain from tipPos to start is attached under the existing tree node at
            // parentPos.
            newTree.FindNode(parentPos).AddChild(newNodes);


            
            region.Clicks = new List<Vector3s> { start };
            region.CenterlineTree = newTree;

        }


        /// <summary>
        /// Recomputes the distance map, centerline and branches for a region whose Inside bits are
        /// already set, skipping surface growth entirely.
        /// </summary>
        protected override void ComputeCenterlineTree(Region newreg, IProgressTracker progressTracker)
        {


            var regprog = Sampler.PixelRegion;


            var bounds = new Region3i(regprog.X1, regprog.Y1, regprog.Z1, regprog.Width, regprog.Height, regprog.Depth);


            Matrix to = Sampler.ToWorldTransform;
            Matrix from = Sampler.FromWorldTransform;
            var porient = (TopModel as SceneModel).ImageLoaders[0].Stacks[0].PixelOrientation;

            var gravity = Vector3s.Round(Vector3.Normalize(Vector3.TransformNormal(porient.GetGravityDirection(), from)));
            Vector3 len = new Vector3(Vector3.TransformedLength(Vector3.UnitX, to), Vector3.TransformedLength(Vector3.UnitY, to), Vector3.TransformedLength(Vector3.UnitZ, to));
            float zlen = len.Z / len.X;

            var maxpixel = regprog.PixelInfo.StandardValueToPixelValue(_settings.MaxHounsfield);
            var minpixel = regprog.PixelInfo.StandardValueToPixelValue(_settings.MinHounsfield);

            var all_clippingplanes = Sampler.Scene.GetAllDecendantsOfType<ClippingPlane>().Select(p => Plane.Transform(p.CrossPlane, p.ToWorldTransform * from));


            bounds = Region3i.FromClipping(bounds, all_clippingplanes);



            var prior_inside = new BitStreamSystem();



            //pad the space add the border from inside as a surface for the other region
            var padbits = newreg.Inside.Copy();
            // The inside bits are dilated by one step and the original inside removed. This leaves
            // a one-voxel ring that acts as the outside edge for the distance map.
            var padstream = padbits.ConvertToBitStream(Sampler.PixelRegion);

            padstream.Dilate(1);

            padbits = BitStreamSystem.ConvertFromBitStream(padstream);

            padbits.AndNotBits(newreg.Inside);



            var interior = new RegionInterior
            {
                OutsideEdges = padbits.GetBits().ToList(),
                Included = newreg.Inside,
            };


            var distance = RegionDistance.Run(interior, _settings.SearchStep, zlen, Sampler, progressTracker);

            var center1 = RegionCenterline.Run(distance, interior, distance.FurthestFromBoundry, _settings.SearchStep, zlen, progressTracker);
            var center2 = RegionCenterline.Run(distance, interior, center1.FurthestFromStart, _settings.SearchStep, zlen, progressTracker);

            var branches = RegionBranches.Run(center2, distance,
                center2.Start, center2.FurthestFromStart,
                _settings.SearchStep, _settings.MaxSubBranchLevel, _settings.MinBranchToRadiusRatio, zlen, progressTracker);



            // Only the three derived maps are replaced. Inside, Sampled, Clicks and the pixel
            // limits stay as they were.
            newreg.DistMap = distance.DistMap;
            newreg.PathMap = center2.PathMap;
            newreg.CenterlineTree = branches.Tree;
        }



        /// <summary>
        /// Turns a region's tree into spline points. It takes the tree's longest path, weighting
        /// each edge by the distance between node positions. It orients the path so it starts at
        /// the lower world Z end. It then drops the leading nodes whose squared boundary distance
        /// is below the tube cutoff, but only when enough remains.
        /// </summary>
        protected SplineData CreateSplineDataForRegion(Region reg)
        {

            double maxDistFromStart;
            IEnumerable<TreeNode<Vector3s>> path1 = reg.CenterlineTree.TreeMaxDoublePath(out maxDistFromStart, n => n.HasParent ? (n.Data - n.Parent.Data).Length : 0).ToList();

            var wpos = Sampler.ToWorldTransform;

            var isReversed = Vector3.TransformCoordinate(path1.First().Data, wpos).Z > Vector3.TransformCoordinate(path1.Last().Data, wpos).Z;

            if (isReversed)
                path1 = path1.Reverse();


            

            float cutoff = _settings.MaxFillingTubeRadius * _settings.MaxFillingTubeRadius;
            var path2 = path1.SkipWhile(n => reg.DistMap[n.Data].DistanceSq < cutoff);

            // Trimming is kept only if more than five nodes and more than half remain. For
            // example, dropping 12 of 40 leaves 28 and is kept, while dropping 25 leaves 15 and
            // the full path is used.
            if (path2.Count() > 5 && path2.Count() > path1.Count() * 0.5f)
                path1 = path2;


            

            // The first splines are labeled just Name, while _nextNumber 0 or 1 yields no suffix.
            // When _nextNumber is 3 the label is "Colon 3". The counter increases on every call.
            var label = Name + (_nextNumber < 2 ? "" : " " + _nextNumber);

            _nextNumber++;

            return new SplineData
            {
                Label = label,
                Points = path1.Select(n => n.Data).ToList(),
            };

        }


        protected override FreehandPath CreateSplineModel(SplineData spline)
        {
            // No colon-specific model; the base spline model is used as is.
            return base.CreateSplineModel(spline);
        }

        protected override void AddNewRegion(Region newreg, IProgressTracker progressTracker)
        {
            // The region and its spline data are added in one transaction, so a single undo
            // removes both.
            _undoRedo.BeginTransaction();

            base.AddNewRegion(newreg, progressTracker);

            AddNewSplineData(CreateSplineDataForRegion(newreg));
          
            _undoRedo.CommitTransaction();

        }

        /// <summary>
        /// Redraws the colon highlight whenever regions change. It unions every region's inside
        /// bits and inverts them, then erodes the complement by ColonSculptPixels, which grows the
        /// union by that amount. The green highlight covers what lies outside.
        /// </summary>
        protected override void OnRegionStateChanged()
        {
            base.OnRegionStateChanged();

            if (Sampler != null)
            {
                var shared = (TopModel as SceneModel).AnnotationSettings;
                if (_regions.Value == null)
                {
                    // With no regions, both the colon and centerline highlights are cleared.
                    Sampler.ClearHighlight("Colon");
                    Sampler.ClearHighlight("Centerline");
                }
                else
                {
                    var all_inside = new BitStreamSystem();

                    foreach (var r in _regions.Value)
                        all_inside.OrBits(r.Inside);

                    var inside_bits = all_inside.ConvertToBitStream(Sampler.PixelRegion);


                    inside_bits.InvertAll();
                    inside_bits.Erode(shared.ColonSculptPixels);


                    Sampler.HighlightPixel(inside_bits, HighlightColor.Green, "Colon");
                }
                // Redraws at the pre-image stage in both branches so the highlight change appears.
                TopModel.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
            }
        }

        /// <summary>
        /// Keeps child spline models in step with the spline list. It adds a model for each spline
        /// not yet among the children and removes SplineModel descendants whose id is no longer
        /// listed. The base handler runs last.
        /// </summary>
        protected override void OnSplineStateChanged()
        {
            if (_splines.Value != null)
            {
                var childids = this.Children.Select(c => c.Id).ToArray();

                // A spline counts as new when its SplineId matches no direct child's id.
                var newsplines = _splines.Value.Where(s => !childids.Contains(s.SplineId));

                foreach (var spline in newsplines)
                {
                    //hack if-undo attempted to re-add the old spline model
                    if (spline.SplineModel != null)
                    {
                        // A spline that already has a model, such as one restored by undo, gets
                        // that same model back rather than a new one.
                        Children.Add(spline.SplineModel);
                    }
                    else
                    {
                        var splineModel = CreateSplineModel(spline);
                        // Stores the model's id on the spline so the id comparisons above and
                        // below match it on later changes.
                        spline.SplineId = splineModel.Id;
                        spline.SplineModel = splineModel;
                        this.Children.Add(splineModel);
                    }
                }



                var goodsplines = _splines.Value.Select(s => s.SplineId).ToArray();
                var removedids = this.GetAllDecendantsOfType<SplineModel>().Where(c => !goodsplines.Contains(c.Id)).ToArray();

                foreach (var id in removedids)
                {
                    id.RemoveFromParent();
                }

            }
            else
            {
                // When the spline list is null, every SplineModel found among the descendants is
                // removed.
                foreach (var id in this.GetAllDecendantsOfType<SplineModel>().ToArray())
                {
                    Children.Remove(id);
                }
            }

            base.OnSplineStateChanged();
        }
        #endregion



    }
}
