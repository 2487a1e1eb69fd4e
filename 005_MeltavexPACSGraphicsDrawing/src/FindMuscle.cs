/*
 * Registers a CT-only Find Muscle command and computes a muscle highlight mask for the active
 * image layer. The command runs the work on a background worker through ImageSampler, then fires a
 * scene change so the new Magenta "Muscle" highlight is drawn. The computation reuses the scene's
 * cached "Table" and "Bone" highlights, or builds and stores them first. It then seeds voxels
 * whose intensity lies in a fixed window, flood-fills a region from each seed and unions the
 * regions. Finally it subtracts the table, the bone and a grown, dilated band around the table,
 * reporting progress through one tracker split into weighted children.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Meltavex.PACS.Graphics.Drawing.Controls;


    // =========================================================================
    public class FindMuscle
    {
        /// <summary>
        /// The single command is hidden unless the scene modality is CT, and Execute repeats that
        /// check, showing a message instead of running on non-CT data.
        /// </summary>
        static public IEnumerable<IMeltavexCommand> GetAllCommands()
        {
            List<IMeltavexCommand> list = new List<IMeltavexCommand>();

            DrawingContainerCommand lightPos;
            list.Add(lightPos = new DrawingContainerCommand("FindMuscle", new string[] { Strings.FindMuscle }));
            lightPos.Quality = CodeQuality.Beta;
            lightPos.Fusion = false;
            lightPos.GetAppearance = (drawingContainer) => (drawingContainer.Scene.ModalityIsCT) ? CommandAppearance.None : CommandAppearance.Hidden;
            lightPos.Execute = (drawingContainer) => { if (!drawingContainer.Scene.ModalityIsCT) { MessageBox.Show(Strings.Functionality_For_CT_Only); return; } DoFindMuscle(drawingContainer); };

            return list;
        }

        /// <summary>
        /// Collects the Image3DModel descendants on the drawing container's active layer and
        /// returns silently if there are none. The first callback gets the BackgroundWorker as
        /// sender, computes the mask and stores it as the "Muscle" highlight. The second callback
        /// fires the image-stage change signal so the views redraw with that highlight.
        /// </summary>
        static void DoFindMuscle(DrawingContainer3D drawingContainer)
        {
            List<Image3DModel> models = drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>().Where(image3d => image3d != null && image3d.PresentationId == drawingContainer.ActiveLayer).ToList();
            if (models.Count == 0)
                return;
            ImageSampler sampler = new ImageSampler(models);

            sampler.RunImageProcessAsync(Strings.FindMuscle,
                (sender, e) =>
                {
                    var worker = sender as BackgroundWorker;
                    ProgressTracker tracker = new ProgressTracker(Strings.FindingMuscle, worker);
                    BitStreamSystem muscle = FindMuscle.DoFindMuscle(sampler, tracker);
                    sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, muscle, HighlightColor.Magenta, "Muscle");
                },
                (sender2, e2) =>
                {
                    drawingContainer.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, null);
                },
                sampler, drawingContainer.Handle);
        }

        /// <summary>
        /// The child trackers are weighted 0.3, 0.5 and 0.2, which sum to 1.0, so the parent
        /// completes after all three stages. A missing table or bone mask is computed and added to
        /// the scene so later runs can reuse it, while a reused stage just marks its child tracker
        /// done.
        /// </summary>
        static public BitStreamSystem DoFindMuscle(ImageSampler sampler, IProgressTracker tracker)
        {
            BitStreamSystem table = sampler.Scene.GetHighlight("Table");
            BitStreamSystem bone = sampler.Scene.GetHighlight("Bone");
            IProgressTracker trackerTable = tracker.NewChild(Strings.FindingTable, 0.3);
            IProgressTracker trackerBone = tracker.NewChild(Strings.FindingBone, 0.5);
            IProgressTracker trackerMuscle = tracker.NewChild(Strings.FindingMuscle, 0.2);

            if (null == table)
            {
                RemoveTable removeTable = new RemoveTable();
                table = RemoveTable.FindTable(sampler, -300f, 3000f, false, removeTable, trackerTable);
                sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, table, HighlightColor.Red, "Table");
            }
            else
            {
                trackerTable.SetProgress(1.0);
            }
            if (null == bone)
            {
                bone = RemoveBone.FindBone(sampler, trackerBone);
                sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, bone, HighlightColor.Red, "Bone");
            }
            else
            {
                trackerBone.SetProgress(1.0);
            }

            BitStreamSystem muscle = DoWorkFindMuscle(sampler, bone, table, trackerMuscle);
            return muscle;
        }

        /// <summary>
        /// Throws if bone or table is null, since both are subtracted from the result at the end.
        /// neighborStep spaces the seed scan, and bitFillStep is the neighbour distance used while
        /// growing; with bitFillStep at 1 the FillFromStep pass below is skipped.
        /// </summary>
        static BitStreamSystem DoWorkFindMuscle(ImageSampler sampler, BitStreamSystem bone, BitStreamSystem table, IProgressTracker tracker)
        {
            if (bone == null) throw new ArgumentNullException(Strings.Bone);
            if (table == null) throw new ArgumentNullException(Strings.Table);

            short neighborStep = 2;
            short bitFillStep = 1;

            PixelRegion region = sampler.PixelRegion;
            PixelInfo info = sampler.PixelRegion.PixelInfo;

            tracker.SetProgress(0.0);

            List<Vector3s> list = new List<Vector3s>();

            // Only voxels whose sampled R value lies inside [imin, imax] become seeds or may join
            // a grown region.
            float imin = 0.515335f;
            float imax = 0.517435f;
            HounsfieldUnits.FloatToHounsfield(imin, info.SignShifted, info.RescaleSlope, info.RescaleIntercept);
            HounsfieldUnits.FloatToHounsfield(imax, info.SignShifted, info.RescaleSlope, info.RescaleIntercept);

            // Seeds come from a scan of the whole region at neighborStep; voxels the sampler
            // cannot read are skipped.
            foreach (Vector3s nbr in Vector3s.GetNeighborScan(new Region3i(region.Width, region.Height, region.Depth), neighborStep))
            {
                PixelValue pv;
                if (!sampler.GetPixelIntensity(nbr, out pv)) { continue; }
                if (pv.R >= imin && pv.R <= imax)
                {
                    list.Add(nbr);
                }
            }
            tracker.SetProgress(0.1);

            List<GrownRegion> grownRegions = new List<GrownRegion>();

            // Each pass takes the first remaining seed, grows a full region from it, then drops
            // every seed that region already covers, so a connected group of seeds yields one
            // region rather than one per seed. Example: with seeds A, B and C, where B falls
            // inside A's region, two regions result, one from A and one from C.
            while (list.Count > 0)
            {
                Vector3s nbr = list[0];
                list.RemoveAt(0);
                GrownRegion reg = new GrownRegion();
                grownRegions.Add(reg);
                GrowOneRegion(reg, nbr, imin, imax, bitFillStep, sampler, region);
                // remove everything in the new list which is now included in this new reg
                list = list.Where(s => !reg.Interior.Included[s]).ToList();
            }
            tracker.SetProgress(0.9);

            // Unions every region's Included bits into one mask; FillFromStep is applied to each
            // stream first only when the growing step exceeds 1.
            var grownRegionAll = new BitStreamSystem();
            foreach (GrownRegion gr in grownRegions)
            {
                foreach (BitStream stream in gr.Interior.Included.GetBitStreams())
                {
                    if (bitFillStep > 1)
                    {
                        stream.FillFromStep(bitFillStep);
                    }
                    grownRegionAll.OrBits(stream);
                }
            }

            // =========================
            // The remove the boundaries
            // =========================
            float imaxTable = 0.512474f;
            var tableStream = table.ConvertToBitStream(region.Bounds);
            // The boundary growth accepts neighbours between the value converted from -1000 and
            // imaxTable. Its result is then widened by 3 in Dilate, bounded to the region, before
            // it is subtracted.
            float hu = HounsfieldUnits.FloatToHounsfield(-1000f, info.SignShifted, info.RescaleSlope, info.RescaleIntercept);
            BitStreamSystem bounds = GrowBoundary(tableStream, sampler, hu, imaxTable);

            bounds.Copy();
            bounds = bounds.Dilate(3, region.Bounds);

            // The order of the three subtractions does not matter: only grown voxels outside the
            // dilated band, the bone and the table remain.
            grownRegionAll.AndNotBits(bounds);
            grownRegionAll.AndNotBits(bone);
            grownRegionAll.AndNotBits(table);

            tracker.SetProgress(1.0);

            return grownRegionAll;
        }

        /// <summary>
        /// Breadth-first growth outward from the table's one-voxel boundary through 26-connected
        /// neighbours inside the region. Covered starts as the whole table, so the fill never
        /// re-enters it, and the returned mask holds the table plus every visited neighbour.
        /// footstepStop caps dequeues at eight times the outline voxel count, for example 4,000 for
        /// a 500-voxel outline. The loop also stops at the first node more than depthStop (10)
        /// steps out, and because the FIFO queue never yields a smaller depth after a larger one,
        /// that break ends the search.
        /// </summary>
        static BitStreamSystem GrowBoundary(BitStream table, ImageSampler sampler, float imin, float imax)
        {
            var outline = table.Copy();
            outline.ExtractBoundary(1);
            BitStreamSystem.ConvertFromBitStream(outline);

            var Covered = table.Copy(); // start with everything
            Queue<Tuple<Vector3s, int>> queue = new Queue<Tuple<Vector3s, int>>();
            foreach (Vector3s m in outline.GetBits())
            {
                queue.Enqueue(Tuple.Create(m, 0));
            }

            PixelRegion region = sampler.PixelRegion;

            int footstepStop = outline.Count() * 2 * 2 * 2;
            int footsteps = 0;
            int depthStop = 10;
            while (queue.Count > 0 && footsteps < footstepStop)
            {
                footsteps++;

                Tuple<Vector3s, int> node = queue.Dequeue();
                if (node.Item2 > depthStop) { break; }

                Vector3s pos = node.Item1;
                foreach (Vector3s nbr in pos.GetNeighbors26(1))
                {
                    if (!region.Contains(nbr)) continue;
                    // Marking before the intensity test means each neighbour is read at most once.
                    // Voxels outside the window are still recorded in Covered, even though they
                    // are not expanded.
                    if (Covered[nbr]) continue;
                    Covered[nbr] = true;

                    PixelValue pv;
                    if (!sampler.GetPixelIntensity(nbr, out pv)) { continue; }

                    if (pv.R >= imin && pv.R <= imax)
                    {
                        queue.Enqueue(Tuple.Create(nbr, node.Item2 + 1));
                    }
                }
            }

            return BitStreamSystem.ConvertFromBitStream(Covered);
        }

        /// <summary>
        /// Threshold-based variant that takes two masks from the sampler at the HU values of the
        /// window bounds and keeps voxels in fat0 but not in fatctr. It then clears the area
        /// derived from the inverted, dilated fat0 masked by the dilated fatctr. After subtracting
        /// any cached "Table" and "Bone" highlights, it stores the result as "Muscle". Locking
        /// brackets only the two GetThreshold calls.
        /// </summary>
        static void DoWorkFindMuscleFast(ImageSampler sampler, BackgroundWorker worker)
        {
            // ---------------
            //  Calculate Fat
            // ---------------
            float windowMinFat = 0.515335f;
            float windowMaxFat = 0.517435f;
            var info = sampler.PixelRegion.PixelInfo;
            float huFatMin = HounsfieldUnits.FloatToHounsfield(windowMinFat, info.SignShifted, info.RescaleSlope, info.RescaleIntercept);
            float huFatMax = HounsfieldUnits.FloatToHounsfield(windowMaxFat, info.SignShifted, info.RescaleSlope, info.RescaleIntercept);
            System.Diagnostics.Trace.WriteLine($"Min HU: {huFatMin:0.000}, Max HU: {huFatMax:0.000}");

            sampler.LockAll();
            // Get region of fat
            IProgressTracker tracker = new ProgressTracker("Processing..", worker);
            var fat0 = sampler.GetThreshold(huFatMin);
            tracker.AddDone(10);
            var fatctr = sampler.GetThreshold(huFatMax);
            tracker.AddDone(10);
            sampler.UnlockAll();

            // Get region of muscle (not under)
            var muscle = fat0.Copy();
            muscle.AndNotBits(fatctr);

            // Assigning what is interior of ring
            fat0.InvertAll();
            fat0.DilateOnce(); // get rid of silly holes (yeah, we need these, noisy images we get)

            // Grow interior past bad boundaries
            fatctr.DilateOnce();
            // Then restore boundary areas (otherwise boundary gets keyholes)
            fat0.AndBits(fatctr);

            // Remove outside and including of the fat(0/ctr) boundary
            muscle.AndNotBits(fat0);

            var allMuscle = BitStreamSystem.ConvertFromBitStream(muscle);

            // ------------------
            //  Remove bed table
            // ------------------
            var bedTable = sampler.Scene.GetHighlight("Table");
            var bonesCalc = sampler.Scene.GetHighlight("Bone");

            if (null != bedTable)
            {
                allMuscle.AndNotBits(bedTable);
            }
            if (null != bonesCalc)
            {
                allMuscle.AndNotBits(bonesCalc);
            }

            // ------------------
            //  Update the Scene
            // ------------------
            sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, allMuscle, HighlightColor.Magenta, "Muscle");
        }

        /// <summary>
        /// Flood-fills one region from start, visiting the 26 neighbours at distance step through a
        /// stackalloc buffer reused for every voxel. Neighbours are marked before the range test,
        /// so each is read once and the Included mask also holds the rejected voxels bordering the
        /// region. Size counts only dequeued voxels: the start plus those inside [imin, imax]. The
        /// start itself is not range-tested here; the caller passes seeds that already passed the
        /// test.
        /// </summary>
        unsafe static void GrowOneRegion(GrownRegion reg, Vector3s start, float imin, float imax, int step, ImageSampler _sampler,PixelRegion region)
        {
            // ==============
            //  Grow Regions
            // ==============
            RegionInterior interior = new RegionInterior();
            interior.Included = new BitStreamSystem();

            Queue<Vector3s> queue = new Queue<Vector3s>();

            interior.Included[start] = true;
            queue.Enqueue(start);

            Vector3s* nbrs = stackalloc Vector3s[26];

            while (queue.Count > 0)
            {
                Vector3s src = queue.Dequeue();
                interior.Size++;

                IIndexer<Vector3s, bool> nbrIndexer = interior.Included.GetFastNeighborIndexer(src, step);
                src.GetNeighbors26(nbrs, step);
                for (int idx = 0; idx < 26; idx++)
                {
                    Vector3s nbr = nbrs[idx];
                    if (!region.Contains(nbr)) continue;
                    if (nbrIndexer[nbr]) continue;
                    nbrIndexer[nbr] = true;

                    PixelValue pv;
                    if (!_sampler.GetPixelIntensity(nbr, out pv)) { continue; }
                    if (pv.R < imin || pv.R > imax) continue;

                    queue.Enqueue(nbr);
                }
            }

            reg.Interior = interior;
        }
    }
}
