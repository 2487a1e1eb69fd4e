/*
 * Registers a CT-only command that marks bone in the active 3D layer as a red highlight. The
 * command starts a background job through ImageSampler. DoFindBone first obtains a table mask,
 * computing it and caching it as the scene's "Table" highlight when absent, and then
 * DoWorkRemoveBone segments the bone. Segmentation seeds voxels in the bone HU range, grows each
 * seed through its 26 neighbours down to a lower threshold with GrowOneRegion, subtracts the
 * table, and closes the mask by dilating, filling enclosed cavities and eroding. FindBone runs the
 * same pipeline but only uses a table highlight that already exists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class RemoveBone
    {
        public static IEnumerable<IMeltavexCommand> GetAllCommands()
        {
            var commands = new List<IMeltavexCommand>();

            var removeBone = new DrawingContainerCommand("RemoveBone", Strings.MenuItemRemoveBone)
            {
                LicenseRestrictions = LicensedFeature.ThreeD,
                Fusion = false,
                Quality = CodeQuality.Release,
                GetAppearance = (drawingContainer) =>
                {
                    // The command is hidden for non-CT scenes; Execute repeats the check and shows
                    // a message instead of running.
                    return drawingContainer.Scene.ModalityIsCT ? CommandAppearance.None : CommandAppearance.Hidden;
                },
                Execute = (drawingContainer) =>
                {
                    if (!drawingContainer.Scene.ModalityIsCT)
                    {
                        MessageBox.Show(Strings.Functionality_For_CT_Only);
                    }
                    else
                    {
                        DoRemoveBone(drawingContainer);
                    }
                },
            };

            commands.Add(removeBone);

            return commands;
        }

        private static void DoRemoveBone(DrawingContainer3D drawingContainer)
        {
            // Only image models whose PresentationId matches the active layer are processed; if
            // there are none, nothing runs.
            var viewable = drawingContainer.Scene.GetAllDecendantsOfType<Image3DModel>()
                .Where((image3d) => 
                {
                    return image3d != null && image3d.PresentationId == drawingContainer.ActiveLayer;
                }).ToList();
            if (viewable == null || viewable.Count == 0)
                return;

            var sampler = new ImageSampler(viewable);

            // The first delegate runs on a background worker and adds the result as a red
            // highlight named Strings.Bone. The second runs on completion and fires the scene's
            // ChangeSignal for the image stage so the view redraws.
            sampler.RunImageProcessAsync(Strings.RemoveBone,
                (obj, args) =>
                {
                    var worker = obj as BackgroundWorker;
                    var tracker = new ProgressTracker(Strings.FindingBone, worker);
                    var newBones = DoFindBone(sampler, tracker);
                    sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, newBones, HighlightColor.Red, Strings.Bone);
                },
                (obj, args) =>
                {
                    drawingContainer.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, null);
                }, sampler, drawingContainer.Handle);
        }


        public static BitStreamSystem DoFindBone(ImageSampler sampler, IProgressTracker tracker)
        {
            // A table highlight from an earlier run is reused. Otherwise the table is found over
            // -300..3000 and stored under "Table", so later runs skip that work.
            var noTable = sampler.Scene.GetHighlight("Table");
            if (noTable == null)
            {
                var tableRemover = new RemoveTable();
                noTable = RemoveTable.FindTable(sampler, -300, 3000, false, tableRemover, tracker.NewChild(Strings.FindingTable, .4));
                sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, noTable, HighlightColor.Red, "Table");
            }
            else
            {
                // The table step still takes its 0.4 share of progress and is marked complete, so
                // overall progress stays consistent.
                tracker.NewChild(Strings.FindingTable, .4).SetProgress(1);
            }
            return DoWorkRemoveBone(sampler, noTable, tracker.NewChild(Strings.FindingBone, .6));
        }

        private static BitStreamSystem DoWorkRemoveBone(ImageSampler _sampler, BitStreamSystem table, IProgressTracker tracker)
        {
            short threshold = 2;
            short step = 1;
            var region = _sampler.PixelRegion;

            tracker.SetProgress(0);
            var startVoxels = new List<Vector3s>();

            // The HU bounds are converted to raw pixel values so that comparisons run directly on
            // sample values. A seed needs at least BONE_MIN (220 HU), while growth accepts values
            // down to 140 HU, so a region can extend from a dense seed into less dense
            // neighbouring voxels.
            var imin = region.PixelInfo.StandardValueToPixelValue(HounsfieldUnits.BONE_MIN);
            var imax = region.PixelInfo.StandardValueToPixelValue(HounsfieldUnits.MAX);
            var calcMin = region.PixelInfo.StandardValueToPixelValue(140);
            // Candidate seeds are the voxels yielded by GetNeighborScan with threshold 2 whose
            // value lies in [imin, imax].
            foreach (var v in Vector3s.GetNeighborScan(new Region3i(region.Width, region.Height, region.Depth), threshold))
            {
                PixelValue val;
                if (_sampler.GetPixelIntensity(v, out val) && val.R >= imin && val.R <= imax)
                {
                    startVoxels.Add(v);
                }
            }
            tracker.SetProgress(.2);

            var growRegions = new List<GrownRegion>();
            // Each remaining seed starts a region, and seeds already inside that region are then
            // dropped. One connected structure therefore yields one region rather than one region
            // per seed.
            while (startVoxels.Count > 0)
            {
                var v = startVoxels[0];
                startVoxels.RemoveAt(0);
                var reg = new GrownRegion();
                growRegions.Add(reg);
                GrowOneRegion(reg, v, imin, imax, step, _sampler, region, calcMin);
                startVoxels = startVoxels.Where(s => reg.Interior.Included[s] == false).ToList();
            }
            tracker.SetProgress(.5);

            var onlyCalcification = new BitStreamSystem();
            // All grown regions are merged into a single mask.
            foreach (var reg in growRegions)
            {
                foreach (var bitStream in reg.Interior.Included.GetBitStreams())
                {
                    if (step > 1) bitStream.FillFromStep(step);
                    onlyCalcification.OrBits(bitStream);
                }
            }

            if (table != null)
            {
                // Table voxels are removed before the closing step so that the dilation cannot
                // join the table to bone.
                onlyCalcification.AndNotBits(table);
            }

            // fill the interior of the bones
            onlyCalcification = onlyCalcification.Dilate(1, _sampler.PixelRegion.Bounds);

            var inner = onlyCalcification.Copy();
            // Inverting the dilated mask within the volume bounds gives every voxel outside it,
            // which is then split into connected segments.
            inner.InvertBits(_sampler.PixelRegion.Bounds);
            var bs = inner.ConvertToBitStream(_sampler.PixelRegion.Bounds);
            var segments = new List<BitStreamSystem>();
            tracker.SetProgress(.7);
            foreach (var s in bs.Segment(tracker.NewChild(Strings.Segmenting_ProgressBar, .2)))
            {
                var newB = BitStreamSystem.ConvertFromBitStream(s);
                segments.Add(newB);
            }

            // The largest segment is treated as the space outside the bones and dropped. All
            // smaller segments are cavities enclosed by the mask and are OR-ed back in, which
            // fills the bone interiors.
            segments = segments.OrderByDescending(i => i.Count()).ToList();

            segments.RemoveAt(0);
            var emptyBs = new BitStreamSystem();
            segments.ForEach(seg => emptyBs.OrBits(seg));
            onlyCalcification.OrBits(emptyBs);

            // Eroding by 1 reverses the earlier dilation and leaves a closed mask. The table is
            // subtracted again after the cavity fill.
            onlyCalcification = onlyCalcification.Erode(1, _sampler.PixelRegion.Bounds);
            onlyCalcification.AndNotBits(table);


            tracker.SetProgress(1);
            return onlyCalcification;
        }


        /// <summary>
        /// The same pipeline as DoWorkRemoveBone, with different progress weights (0.1 for seeding,
        /// 0.7 for growth, 0.1 for segmenting). The table is taken only from an existing "Table"
        /// highlight, and no table subtraction follows the erosion.
        /// </summary>
        public static BitStreamSystem FindBone(ImageSampler sampler, IProgressTracker tracker)
        {
            short threshold = 2;
            short step = 1;
            var region = sampler.PixelRegion;

            tracker.SetProgress(0);
            var startVoxels = new List<Vector3s>();

            var imin = region.PixelInfo.StandardValueToPixelValue(HounsfieldUnits.BONE_MIN);
            var imax = region.PixelInfo.StandardValueToPixelValue(HounsfieldUnits.MAX);
            var calcMin = region.PixelInfo.StandardValueToPixelValue(140);
            foreach (var v in Vector3s.GetNeighborScan(new Region3i(region.Width, region.Height, region.Depth), threshold))
            {
                PixelValue val;
                if (sampler.GetPixelIntensity(v, out val) && val.R >= imin && val.R <= imax)
                {
                    startVoxels.Add(v);
                }
            }
            tracker.SetProgress(.1);

            var growRegions = new List<GrownRegion>();
            while (startVoxels.Count > 0)
            {
                var v = startVoxels[0];
                startVoxels.RemoveAt(0);
                var reg = new GrownRegion();
                growRegions.Add(reg);
                GrowOneRegion(reg, v, imin, imax, step, sampler, region, calcMin);
                startVoxels = startVoxels.Where(s => reg.Interior.Included[s] == false).ToList();
            }
            tracker.SetProgress(.8);

            var onlyCalcification = new BitStreamSystem();
            foreach (var reg in growRegions)
            {
                foreach (var bitStream in reg.Interior.Included.GetBitStreams())
                {
                    if (step > 1) bitStream.FillFromStep(step);
                    onlyCalcification.OrBits(bitStream);
                }
            }
            var table = sampler.Scene.GetHighlight("Table");
            if (table != null)
            {
                onlyCalcification.AndNotBits(table);
            }

            // fill the interior of the bones
            onlyCalcification = onlyCalcification.Dilate(1, sampler.PixelRegion.Bounds);

            var inner = onlyCalcification.Copy();
            inner.InvertBits(sampler.PixelRegion.Bounds);
            var bs = inner.ConvertToBitStream(sampler.PixelRegion.Bounds);
            var segments = new List<BitStreamSystem>();
            foreach (var s in bs.Segment(tracker.NewChild(Strings.Segmenting_ProgressBar, .1)))
            {
                var newB = BitStreamSystem.ConvertFromBitStream(s);
                segments.Add(newB);
            }

            segments = segments.OrderByDescending(i => i.Count()).ToList();

            segments.RemoveAt(0);
            var emptyBs = new BitStreamSystem();
            segments.ForEach(seg => emptyBs.OrBits(seg));
            onlyCalcification.OrBits(emptyBs);

            onlyCalcification = onlyCalcification.Erode(1, sampler.PixelRegion.Bounds);

            tracker.SetProgress(1);
            return onlyCalcification;
        }

        /// <summary>
        /// Breadth-first flood fill from start over the 26 neighbours at distance step, accepting
        /// voxels whose raw value is in [calcMin, imax].
        /// </summary>
        unsafe private static void GrowOneRegion(GrownRegion reg, Vector3s start, float imin, float imax, int step, ImageSampler _sampler, PixelRegion region, float calcMin)
        {
            var interior = new RegionInterior();
            interior.Included = new BitStreamSystem();

            var queue = new Queue<Vector3s>();

            interior.Included[start] = true;
            queue.Enqueue(start);

            // Scratch space for exactly the 26 neighbours of the current voxel. It is reused on
            // every iteration, so the loop allocates nothing per voxel.
            Vector3s* pscratch = stackalloc Vector3s[26];

            while (queue.Count > 0)
            {
                Vector3s vert = queue.Dequeue();
                // Size counts dequeued voxels: the start plus every accepted neighbour.
                interior.Size++;
                var fastis = interior.Included.GetFastNeighborIndexer(vert, step);
                vert.GetNeighbors26(pscratch, step);

                for (int i = 0; i < 26; i++)
                {
                    Vector3s n = pscratch[i];
                    // Neighbours outside the volume are skipped before any lookup.
                    if (region.Contains(n))
                    {
                        if (fastis[n] == false)
                        {
                            // A voxel is marked before its intensity test, so each voxel is
                            // sampled at most once per region. Voxels that fail the test stay
                            // marked but are never enqueued.
                            fastis[n] = true;
                            PixelValue val;
                            if (_sampler.GetPixelIntensity(n, out val) &&
                                val.R >= calcMin && val.R <= imax)
                            {
                                queue.Enqueue(n);
                            }
                        }
                    }
                }
            }
            
            // The finished interior is attached to reg, which the caller has already added to its
            // list.
            reg.Interior = interior;
        }
    }
}
