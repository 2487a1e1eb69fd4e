/*
 * Measures how much of a CT volume in the scene falls in a chosen Hounsfield tissue range, by
 * volume and by estimated mass, and paints the voxel masks back into the scene as highlights. The
 * numeric boxes hold the body, tissue and ignore ranges in Hounsfield units. Calculate locks the
 * sampler and starts the BackgroundWorker, whose DoWork copies the option controls into fields and
 * runs Calculate. Calculate builds bit masks from thresholds, clips them to the clipping planes
 * and red highlights, histograms voxel intensities, turns the bins into mass, and adjusts the
 * masks with the Table, Bone and Muscle highlights. The completion handler unlocks the sampler,
 * adds the highlights and fills the read-only result boxes.
 */
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public partial class PercentBodyFat : Form
    {
        /// <summary>
        /// Everything one run produces, handed from the worker thread to the completion handler
        /// through e.Result. Volumes are in litres and percentages run from 0 to 100. Visceral,
        /// Subcutaneous and Mask stay null unless SeparateVisceralSubcutaneous gets past its bone
        /// and muscle check.
        /// </summary>
        private class RunResult
        {
            public BitStreamSystem Body;
            public BitStreamSystem Tissue;
            public BitStreamSystem Muscle;
            /// <summary>
            /// Holds the -1000 to -350 Hounsfield band mask, which PerformCleanUp trims around the
            /// table.
            /// </summary>
            public BitStreamSystem Air;
            public BitStreamSystem Bone;
            public BitStreamSystem Mask;
            public BitStreamSystem Visceral;
            public BitStreamSystem Subcutaneous;
            public double TissueVol;
            public double TissueMass;
            public double BodyVol;
            public double BodyMass;
            public double PercentVol;
            public double PercentMass;
        }
        /// <summary>
        /// Name of the selected range entry. It labels the tissue highlight and is the name
        /// ClearHighlights removes, so it must still match the name used when that highlight was
        /// added.
        /// </summary>
        private string _tissueName;
        private string _presentationid;
        /// <summary>
        /// Default ignore range in Hounsfield units. OnLoad seeds the boxes with it, and the ignore
        /// handlers compare against it to detect a user edit.
        /// </summary>
        float _ignoreRangeMin = -15f;
        float _ignoreRangeMax = -5f;
        /// <summary>
        /// Filled in the constructor from the predefined Body range. The body box handlers compare
        /// against these to tell whether the user changed the body range.
        /// </summary>
        float _bodyMax;
        float _bodyMin;
        /// <summary>
        /// These two and _conversionMethod are copied from the controls at the start of each
        /// DoWork, so they describe the last run. ClearHighlights relies on
        /// _separateVisceralSubcutaneous still matching the highlights that run added.
        /// </summary>
        private bool _medianFilter = false;
        private bool _separateVisceralSubcutaneous = false;
        /// <summary>
        /// Radius for the dilation around the grown table and for the median filter in the visceral
        /// split.
        /// </summary>
        const int MEDIAN_RADIUS = 5;
        /// <summary>
        /// Radius of the spherical dilate and erode that build the visceral mask.
        /// </summary>
        const int DILATE_RADIUS = 20;
        private IDrawingContainer _container;
        private PixelInfo _pixelInfo;
        PixelOrientation _pixelOrientation;
        ImageSampler _sampler;
        
        
        /// <summary>
        /// Scene highlights named Table, Bone and Muscle, read once at construction. The code
        /// treats each one as optional and checks it for null before use.
        /// </summary>
        BitStreamSystem _table;
        BitStreamSystem _bone;
        BitStreamSystem _muscle;
        HU2DensityConversionMethod _conversionMethod;

        public PercentBodyFat(IDrawingContainer container)
        {
            InitializeComponent();
            Hounsfield.GetRange(HFType.Body, out _bodyMin, out _bodyMax);
            _container = container;
            _presentationid = container.Scene._histogram.PresentationId;
            // HF2Float, Float2HF and the per-voxel litre volume all use this rescale data and the
            // spacing below, so they apply to every model the sampler covers.
            _pixelInfo = container.Scene.GetAllDecendantsOfType<Image3DModel>()[0].PixelRegion.PixelInfo;
            _pixelOrientation = container.Scene.ImageLoaders[0].Stacks[0].PixelOrientation;
            // The sampler covers every Image3DModel that shares the histogram's presentation id.
            var stacks = container.Scene.GetAllDecendantsOfType<Image3DModel>().Where(i => i.PresentationId == _presentationid).ToList();

            _sampler = new ImageSampler(stacks);
            _conversionMethod = HU2DensityConversionMethod.Beam;
            _table = container.Scene.GetHighlight("Table");
            _bone = _container.Scene.GetHighlight("Bone");
            _muscle = _container.Scene.GetHighlight("Muscle");
        }

        /// <summary>
        /// Runs on the worker thread. It returns null when the sampler region and the
        /// clipping-plane box do not overlap. Otherwise it returns the masks and the figures held
        /// in RunResult, and reports progress in steps against the 100 units added at the start.
        /// </summary>
        private RunResult Calculate(IProgressTracker tracker)
        {
            PixelRegion intersection = GetIntersection(_container, _sampler);
            if (intersection.IsEmpty)
            {
                return null;
            }
            
            BitStreamSystem clippingPlanes = FromClippingPlanes(intersection);
            BitStreamSystem clippedRegions = GetClipMaps(_container);

            // The boxes hold Hounsfield units, but the sampler thresholds work on the stored
            // intensity scale. Each bound is therefore converted, after HF2Float truncates it to
            // an integer.
            float bodyThresholdMin = HF2Float(BodyMin),
                  bodyThresholdMax = HF2Float(BodyMax),
                  tissueThresholdMin = HF2Float(Min),
                  tissueThresholdMax = HF2Float(Max); // in floats

            RunResult result = null;
            tracker.AddWork(100);
            // Body mask: the lower-threshold mask with the upper-threshold mask removed, each
            // median filtered when the option is set.
            BitStream body = FromThresholds(_sampler, bodyThresholdMin, bodyThresholdMax, 1, _medianFilter);

            // Voxels in this ignore band are taken out of both body and tissue further down.
            BitStream tissueUpper = FromThresholds(_sampler, IgnoreMin, IgnoreMax, 1, _medianFilter);
            // Tissue is built from two single-threshold masks kept apart, because the same two
            // masks are reused below to trim the tissue edges.
            BitStream visceralUpper = _sampler.GetThreshold(tissueThresholdMin);

            if (_medianFilter)
            {
                visceralUpper.MedianFilter(1);
            }

            BitStream subcutaneousUpper = _sampler.GetThreshold(tissueThresholdMax);
            if (_medianFilter)
            {
                subcutaneousUpper.MedianFilter(1);
            }
            tracker.AddDone(30);

            // Tissue is the min-threshold mask without the max-threshold mask, the same
            // construction FromThresholds uses.
            BitStream tissue = visceralUpper.Copy();
            tissue.AndNotBits(subcutaneousUpper);

            // A fixed -1000 to -350 Hounsfield band, converted like the others. It becomes the Air
            // result.
            float errorMin = HF2Float(-1000.0f);
            float errorMax = HF2Float(-350.0f);
            BitStreamSystem error = BitStreamSystem.ConvertFromBitStream(FromThresholds(_sampler, errorMin, errorMax, 1, _medianFilter));

            body.AndNotBits(tissueUpper);
            tissue.AndNotBits(tissueUpper);
            tissueUpper = null;
            tracker.AddDone(10);

            // Inverting the min mask gives the voxels below the tissue range. After one dilation
            // of each side, their overlap marks voxels touching both the lower and the upper side.
            // Those are cut from tissue, so voxels sitting between darker and brighter material
            // are not counted.
            visceralUpper.InvertAll();
            visceralUpper.DilateOnce();

            subcutaneousUpper.DilateOnce();

            visceralUpper.AndBits(subcutaneousUpper);
            tissue.AndNotBits(visceralUpper);

            visceralUpper = null;
            subcutaneousUpper = null;

            BitStreamSystem bodySystem = BitStreamSystem.ConvertFromBitStream(body);
            BitStreamSystem tissueSystem = BitStreamSystem.ConvertFromBitStream(tissue);

            // Both masks are limited in the same way, so the percentage compares like regions.
            LimitToDesiredRegion(bodySystem, tissueSystem, clippingPlanes, clippedRegions);

            // One bin per 16-bit step of the normalized intensity, matching the index scaling in
            // CreateHistograms.
            uint[] histogramBody = new uint[0x10000];
            uint[] histogramTissue = new uint[0x10000];
            tracker.AddDone(10);

            CreateHistograms(histogramBody, histogramTissue, bodySystem, tissueSystem, _sampler);
            tracker.AddDone(10);

            Int64 tissueCount = tissueSystem.Count();
            Int64 bodyCount = bodySystem.Count();

            // The spacing is taken as millimetres, so the product is in mm³ and dividing by 1e6
            // gives litres. For example, 0.8 × 0.8 × 2.5 mm is 1.6 mm³, or 1.6e-6 L per voxel.
            float pixelVolumeL = _pixelOrientation.RowSpacing * _pixelOrientation.ColSpacing * _pixelOrientation.SliceSpacing / 1e6f;
            // Percent by volume comes from voxel counts: 250,000 tissue voxels in 1,000,000 body
            // voxels give 25 %. An empty body gives 0 instead of a division by zero.
            float percentTissue = bodyCount == 0 ? 0f : ((float)tissueCount / (float)bodyCount * 100.0f);
            Double bodyMass;
            Double tissueMass;
            CalculateMasses(histogramBody, histogramTissue, pixelVolumeL, out bodyMass, out tissueMass);

            // Cleanup runs after the counts and masses are taken. Its table, bone and muscle
            // changes therefore alter only the returned masks, not the reported figures.
            PerformCleanUp(bodySystem, tissueSystem, _table, _bone, _muscle, error, _sampler);
            tracker.AddDone(DILATE_RADIUS);

            // PercentMass guards a zero body mass in the same way the volume percentage guards an
            // empty body.
            result = new RunResult()
            {
                Body = bodySystem,
                Muscle = _muscle,
                Bone = _bone,
                Air = error,
                Tissue = tissueSystem,
                TissueVol = tissueCount * pixelVolumeL,
                TissueMass = tissueMass,
                BodyVol = bodyCount * pixelVolumeL,
                BodyMass = bodyMass,
                PercentVol = percentTissue,
                PercentMass = (bodyMass != 0 ? 100.0 * tissueMass / bodyMass : 0.0),
            };

            
            if (_separateVisceralSubcutaneous)
            {
                SeparateVisceralSubcutaneous(result, _sampler, _container);
            }
            return result;
        }

        /// <summary>
        /// Returns the lower-threshold mask with the upper-threshold bits removed. The radius is
        /// used only when medianFilter is set.
        /// </summary>
        private BitStream FromThresholds(ImageSampler sampler, float lowerThreshold, float upperThreshold, int radius, bool medianFilter = false)
        {
            BitStream result = sampler.GetThreshold(lowerThreshold);
            if (medianFilter)
                result.MedianFilter(radius);
            BitStream upper = sampler.GetThreshold(upperThreshold);
            if (medianFilter)
                upper.MedianFilter(radius);
            result.AndNotBits(upper);
            return result;
        }

        /// <summary>
        /// Removes the voxels of the red-highlight union from both masks, then keeps only voxels
        /// inside the clipping-plane box. A null or empty clipped set, or a null plane mask, is
        /// skipped.
        /// </summary>
        private void LimitToDesiredRegion(BitStreamSystem body, BitStreamSystem tissue, BitStreamSystem clippingPlanes, BitStreamSystem clippedRegions)
        {
            // Restrict it to only the region in question!
            if (clippedRegions != null && clippedRegions.Count() > 0)
            {
                // Remove tagged regions
                body.AndNotBits(clippedRegions);
                tissue.AndNotBits(clippedRegions);

                clippedRegions = null;
            }
            if (clippingPlanes != null)
            {
                body.AndBits(clippingPlanes);
                tissue.AndBits(clippingPlanes);

                clippingPlanes = null;
            }
        }

        /// <summary>
        /// Sets every voxel of the intersection box. LimitToDesiredRegion ANDs this mask in to keep
        /// only voxels inside the clipped box.
        /// </summary>
        private BitStreamSystem FromClippingPlanes(PixelRegion intersection)
        {
            BitStream planes = new BitStream(intersection);
            planes.SetAll(true);
            planes.ClearPadding();

            BitStreamSystem bssPlanes = BitStreamSystem.ConvertFromBitStream(planes);
            return bssPlanes;
        }

        /// <summary>
        /// Unions the regions of red scene highlights. It returns null when there are none, which
        /// LimitToDesiredRegion accepts.
        /// </summary>
        private BitStreamSystem GetClipMaps(IDrawingContainer container)
        {
            var calc = container.Scene.Highlights.Where(h => h.Enabled = h.Color == HighlightColor.Red).Select(h => h.Region);
            
            BitStreamSystem clippedRegions = null;
            if (calc.Count() > 0)
            {
                clippedRegions = new BitStreamSystem();
                foreach (BitStreamSystem rhbss in calc)
                {
                    clippedRegions.OrBits(rhbss);
                }
            }
            return clippedRegions;
        }


        /// <summary>
        /// Fills two intensity histograms, adding one count per voxel of each mask, and scans the
        /// sampler region row by row. Rows where neither mask has a bit are skipped without
        /// sampling.
        /// </summary>
        private unsafe void CreateHistograms(uint[] histBody, uint[] histTissue, BitStreamSystem body, BitStreamSystem tissue, ImageSampler sampler)
        {
            var r = sampler.PixelRegion;
            int scanLineWidth = r.X2 - r.X1;
            short xStart = (short)r.X1;
            // One scan line of intensities, allocated on the stack and reused for every row.
            float* intensities = stackalloc float[scanLineWidth];
            short zEnd = (short)r.Z2;
            short yEnd = (short)r.Y2;
            for (short z = (short)r.Z1; z < zEnd; z++)
            {
                for (short y = (short)r.Y1; y < yEnd; y++)
                {
                    if (!body.AnyInRow(y, z) && !tissue.AnyInRow(y, z))
                    {
                        continue;
                    }

                    sampler.GetPixelIntensities(r.X1, y, z, scanLineWidth, intensities);
                    for (short x = 0; x < scanLineWidth; x++)
                    {
                        short realX = (short)(xStart + x);
                        // Intensity is scaled from 0..1 to 0..65535; for example, 0.5 gives 32767
                        // after truncation. The same index feeds both histograms, so a voxel in
                        // both masks counts in each.
                        int index = (int)(intensities[x] * 65535.0);
                        if (body[realX, y, z])
                            ++histBody[index];

                        if (tissue[realX, y, z])
                            ++histTissue[index];
                    }
                }
            }
        }

        /// <summary>
        /// Transforms every ClippingPlane in the scene from its own space into the voxel space of
        /// the first Image3DGrid. It clips the sampler's voxel box by those planes and intersects
        /// the result with the sampler region.
        /// </summary>
        PixelRegion GetIntersection(IDrawingContainer container, ImageSampler sampler)
        {
            var samplerRegion = sampler.PixelRegion;
            var bounds = new Region3i(samplerRegion.X1, samplerRegion.Y1, samplerRegion.Z1, samplerRegion.X2, samplerRegion.Y2, samplerRegion.Z2);
            Image3DGrid grid = container.Scene.GetAllDecendantsOfType<Image3DGrid>().First();
            var clippingPlanes = container.Scene.GetAllDecendantsOfType<ClippingPlane>().Select(p => Plane.Transform(p.CrossPlane, p.ToWorldTransform * grid.FromWorldTransform));
            bounds = Region3i.FromClipping(bounds, clippingPlanes);


            PixelRegion clippingRegion = new PixelRegion(bounds.X1, bounds.Y1, bounds.Z1, bounds.Width, bounds.Height, bounds.Depth, _pixelInfo);

            PixelRegion intersection = PixelRegion.FromIntersection(samplerRegion, clippingRegion);
            return intersection;
        }

        /// <summary>
        /// Maps each non-empty bin back to intensity i/65535, then to Hounsfield units, then to
        /// density by the chosen method. Each bin adds density × voxel litres × count. For example,
        /// 1,000 voxels at density 0.9 and 1.6e-6 L add 0.00144. The results are shown with a Kg
        /// label.
        /// </summary>
        private void CalculateMasses(uint[] histogramBody, uint[] histogramTissue, float pixelVolumeL, out double bodyMass, out double tissueMass)
        {
            bodyMass = 0.0f;
            tissueMass = 0.0f;
            
            for (int i = 0; i < histogramBody.Length; i++)
            {
                uint count = histogramBody[i];
                if (count > 0u)
                {
                    float f = (float)(i / 65535.0);
                    float hounsfieldUnits = Float2HF(f);
                    float density = (float)HounsfieldUnits.HounsfieldToDensity(hounsfieldUnits, _conversionMethod);
                    // actual body mass is computed here.
                    bodyMass += density * pixelVolumeL * count;
                }
            }
            
            for (int i = 0; i < histogramTissue.Length; i++)
            {
                uint count = histogramTissue[i];
                if (count > 0u)
                {
                    float f = (float)(i / 65535.0);
                    float hounsfieldUnits = Float2HF(f);
                    float density = (float)HounsfieldUnits.HounsfieldToDensity(hounsfieldUnits, _conversionMethod);
                    // and finally the tissue mass is computed here...
                    tissueMass += density * pixelVolumeL * count;
                }
            }
        }

        /// <summary>
        /// Adjusts the masks using the optional scene highlights. The table highlight is removed
        /// from body and tissue, and a grown, dilated copy of it limits Air. Bone and muscle are
        /// removed from tissue and added to body.
        /// </summary>
        private void PerformCleanUp(
            BitStreamSystem body, BitStreamSystem tissue, 
            BitStreamSystem table, BitStreamSystem bone, BitStreamSystem muscle, BitStreamSystem air, ImageSampler sampler)
        {
            
            if (table != null)
            {
                BitStreamSystem tableBit;
                
                BitStream bitTable = table.ConvertToBitStream(sampler.PixelRegion.Bounds);
                {
                    tableBit = GrowBoundary(bitTable, sampler, _pixelInfo);
                }
                // The grown table is dilated by MEDIAN_RADIUS within the sampler bounds before it
                // is inverted.
                tableBit = tableBit.Dilate(MEDIAN_RADIUS, sampler.PixelRegion.Bounds);

                body.AndNotBits(table);
                tissue.AndNotBits(table);

                // After inversion, tableBit marks the part of the bounds outside the grown table,
                // so the AND keeps only air away from it.
                tableBit.InvertBits(sampler.PixelRegion.Bounds);
                air.AndBits(tableBit);
                body.OrBits(tableBit);
            }
            
            if (bone != null)
            {
                tissue.AndNotBits(bone);
                body.OrBits(bone);
            }
            if (muscle != null)
            {
                tissue.AndNotBits(muscle);
                body.OrBits(muscle);
            }
        }

        /// <summary>
        /// Region growing from the table's surface: a breadth-first walk over 26-neighbours inside
        /// the sampler region, seeded with the boundary voxels. Every in-region neighbour reached
        /// is added to the result. Only neighbours whose intensity lies between errorMin and
        /// bodyThresholdMin are queued to grow further.
        /// </summary>
        private BitStreamSystem GrowBoundary(BitStream table, ImageSampler sampler, PixelInfo pi, float bodyThresholdMin = 0.512474f)
        {
            float errorMin = HounsfieldUnits.FloatToHounsfield(-1000.0f, pi.SignShifted, pi.RescaleSlope, pi.RescaleIntercept);
            BitStream boundary = table.Copy();
            boundary.ExtractBoundary(1);
            BitStream bitResult = new BitStream(sampler.PixelRegion);
            bitResult.OrBits(table);
            Queue<Tuple<Vector3s, int>> queue = new Queue<Tuple<Vector3s, int>>();
            foreach (Vector3s v in boundary.GetBits())
            {
                queue.Enqueue(Tuple.Create(v, 0));
            }
            PixelRegion sampleRegion = sampler.PixelRegion;
            // Caps the number of dequeues at eight times the boundary voxel count. For example,
            // 5,000 boundary voxels allow 40,000 dequeues.
            int volumeEst = boundary.Count() * 2 * 2 * 2;

            int iterationCount = 0;
            int maxIterations = 10;
            while (queue.Count > 0 && iterationCount < volumeEst)
            {
                iterationCount++;
                Tuple<Vector3s, int> cur = queue.Dequeue();
                // Item2 is the step distance from the boundary. Because the walk is breadth-first,
                // the first entry deeper than 10 steps ends the whole search.
                if (cur.Item2 > maxIterations)
                    break;

                Vector3s center = cur.Item1;
                foreach (Vector3s nb in center.GetNeighbors26(1))
                {
                    if(!sampleRegion.Contains(nb))
                        continue;

                    // Marking a voxel before its intensity test means each voxel is examined once,
                    // including those that fail the test.
                    if (!bitResult[nb])
                    {
                        bitResult[nb] = true;
                        PixelValue nbiv;
                        if (sampler.GetPixelIntensity(nb, out nbiv))
                        {
                            if (nbiv.R >= errorMin && nbiv.R <= bodyThresholdMin)
                            {
                                queue.Enqueue(Tuple.Create(nb, cur.Item2 + 1));
                            }
                        }

                    }
                }
            }
            return BitStreamSystem.ConvertFromBitStream(bitResult);
        }

        /// <summary>
        /// These getters read the numeric boxes directly, in Hounsfield units. Calculate reads them
        /// while the worker runs.
        /// </summary>
        public float IgnoreMin
        {
            get
            {
                return (float)errorFromTbx.Value;
            }
        }
        public float IgnoreMax
        {
            get
            {
                return (float)errorToTbx.Value;
            }            
        }
        public float BodyMin
        {
            get
            {
                return (float)bodyFromTbx.Value;
            }            
        }
        public float BodyMax
        {
            get
            {
                return (float)bodyToTbx.Value;
            }            
        }
        public float Min
        {
            get
            {
                return (float)RangeFromTbx.Value;
            }            
        }
        public float Max
        {
            get
            {
                return (float)RangeToTbx.Value;
            }            
        }

        /// <summary>
        /// Maps a Hounsfield value to the stored intensity scale using the volume's sign and
        /// rescale settings. The cast drops the fraction, so -5.9 becomes -5.
        /// </summary>
        float HF2Float(float hf)
        {
            return HounsfieldUnits.HounsfieldToFloat((int) hf, _pixelInfo.SignShifted, _pixelInfo.RescaleSlope, _pixelInfo.RescaleIntercept);
        }

        /// <summary>
        /// The inverse mapping, used when histogram bins are turned back into Hounsfield units.
        /// </summary>
        float Float2HF(float f)
        {
            return HounsfieldUnits.FloatToHounsfield(f, _pixelInfo.SignShifted, _pixelInfo.RescaleSlope, _pixelInfo.RescaleIntercept);
        }

        /// <summary>
        /// Fills the tissue list with the predefined ranges plus a Custom entry, selects Fat, and
        /// seeds the body and ignore boxes; each value set fires its ValueChanged handler. The
        /// final RangeChanged copies the Fat range into the tissue boxes.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            TissueTypeCbx.Items.Clear();


            List<HFRange> hfranges = new List<HFRange>(Hounsfield.Ranges);
            // Custom has type None, and selecting it leaves the tissue boxes unchanged.
            hfranges.Add(new HFRange(HFType.None, "Custom", 0f, 0f));
            TissueTypeCbx.DisplayMember = "Name";
            TissueTypeCbx.ValueMember = "HFType";
            TissueTypeCbx.DataSource = hfranges;

            TissueTypeCbx.SelectedValue = HFType.Fat;

            bodyFromTbx.Value = (decimal)hfranges.First(type => type.HFType == HFType.Body).Min;
            bodyToTbx.Value = (decimal)hfranges.First(type => type.HFType == HFType.Body).Max;
            
            errorFromTbx.Value = (decimal)_ignoreRangeMin;
            errorToTbx.Value = (decimal)_ignoreRangeMax;


            RangeChanged();
        }

        /// <summary>
        /// Every input change calls this, so old results cannot be read against new ranges.
        /// </summary>
        private void ClearTextBoxes()
        {
            TissueVolumeTxt.Clear();
            TotalVolumeTxt.Clear();
            PercentBodyFatTxt.Clear();
            tbxPercentMass.Clear();
            tbxTotalMass.Clear();
            tbxTissueMass.Clear();

            progressBarCalculator.Value = 0;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            RangeChanged();
        }

        /// <summary>
        /// Copies the selected range into the tissue boxes unless it is Custom. It stores the
        /// entry's name for the highlight and enables the visceral split only for Fat.
        /// </summary>
        private void RangeChanged()
        {
            HFRange selected = (HFRange)TissueTypeCbx.SelectedItem;
            if (null != selected)
            {
                if (selected.HFType != HFType.None)
                {
                    RangeFromTbx.Value = (decimal)selected.Min;
                    RangeToTbx.Value = (decimal)selected.Max;

                }
                _tissueName = selected.Name;
                cbxVisceralSub.Enabled = selected.HFType == HFType.Fat;
            }
            ClearTextBoxes();
        }

        /// <summary>
        /// Moving From more than 0.01 away from the selected entry switches the list to Custom.
        /// Equal bounds are pushed apart by lowering From by one, and that change fires this
        /// handler again.
        /// </summary>
        private void RangeFromTbx_ValueChanged(object sender, EventArgs e)
        {
            HFRange selected = (HFRange)TissueTypeCbx.SelectedItem;
            if (null == selected || Math.Abs(selected.Min - (float)RangeFromTbx.Value) > 0.01f)
            {
                TissueTypeCbx.SelectedValue = HFType.None;
            }

            if (Min == Max)
                RangeFromTbx.Value -= decimal.One;

            ClearTextBoxes();
        }

        /// <summary>
        /// Applies the same Custom switch to To. To is clamped to the body maximum, so the tissue
        /// range cannot extend past it, and equal bounds are separated by raising To by one.
        /// </summary>
        private void RangeToTbx_ValueChanged(object sender, EventArgs e)
        {
            HFRange selected = (HFRange)TissueTypeCbx.SelectedItem;
            if (null == selected || Math.Abs(selected.Max - (float)RangeToTbx.Value) > 0.01f)
            {
                TissueTypeCbx.SelectedValue = HFType.None;
            }

            if (Max - BodyMax > 0)
                RangeToTbx.Value = bodyToTbx.Value;

            if (Max == Min)
                RangeToTbx.Value += decimal.One;

            ClearTextBoxes();
        }

        /// <summary>
        /// Compares against the predefined Body bounds from the constructor rather than the
        /// selected entry. Equal body bounds get From lowered by one.
        /// </summary>
        private void bodyFromTbx_ValueChanged(object sender, EventArgs e)
        {
            var selected = (HFRange)TissueTypeCbx.SelectedItem;
            if (null == selected || Math.Abs(_bodyMin - BodyMin) > 0.01f)
            {
                TissueTypeCbx.SelectedValue = HFType.None;
            }

            if (BodyMin == BodyMax)
                bodyFromTbx.Value -= decimal.One;

            ClearTextBoxes();
        }

        private void bodyToTbx_ValueChanged(object sender, EventArgs e)
        {
            var selected = (HFRange)TissueTypeCbx.SelectedItem;
            if (null == selected || Math.Abs(_bodyMax - BodyMax) > 0.01f)
            {
                TissueTypeCbx.SelectedValue = HFType.None;
            }

            if (BodyMax == BodyMin)
                bodyToTbx.Value += decimal.One;

            ClearTextBoxes();
        }

        /// <summary>
        /// Switches the list to Custom only when From leaves its default. From is set to To
        /// whenever it exceeds it, so IgnoreMin never ends above IgnoreMax.
        /// </summary>
        private void errorFromTbx_ValueChanged(object sender, EventArgs e)
        {
            if (Math.Abs(_ignoreRangeMin - (float)IgnoreMin) > 0.01f)
            {
                TissueTypeCbx.SelectedValue = HFType.None;
            }

            if (IgnoreMin > IgnoreMax)
                errorFromTbx.Value = errorToTbx.Value;

            ClearTextBoxes();
        }

        /// <summary>
        /// Mirrors the From handler: To is raised to From whenever it falls below it.
        /// </summary>
        private void errorToTbx_ValueChanged(object sender, EventArgs e)
        {
            if (Math.Abs(_ignoreRangeMax - (float)IgnoreMax) > 0.01f)
            {
                TissueTypeCbx.SelectedValue = HFType.None;
            }

            if (IgnoreMax < IgnoreMin)
                errorToTbx.Value = errorFromTbx.Value;

            ClearTextBoxes();
        }

        /// <summary>
        /// Removes this tool's highlights, redraws the scene and asks a running worker to cancel.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            ClearHighlights();
            _container.Scene.ChangeSignal.Fire(_container, true);

            if (_worker != null)
            {
                _worker.CancelAsync();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Which names are cleared depends on the mode of the last run. It therefore has to run
        /// before DoWork overwrites _separateVisceralSubcutaneous.
        /// </summary>
        private void ClearHighlights()
        {
            if (_separateVisceralSubcutaneous)
            {
                _container.Scene.ClearHighlight(Strings.Visceral);
                _container.Scene.ClearHighlight(Strings.Subcutaneous);    
                _container.Scene.ClearHighlight(Strings.Mask);
                _container.Scene.ClearHighlight("Inside Air");
                _container.Scene.ClearHighlight(Strings.Body);
            }
            else
                _container.Scene.ClearHighlight(_tissueName);
            _container.Scene.ChangeSignal.Fire(_container, true);
        }
         
        /// <summary>
        /// Disables Calculate until the completion handler re-enables it, and clears the previous
        /// results and highlights. It then locks the sampler; the matching UnlockAll is in the
        /// completion handler.
        /// </summary>
        private void btnRecalculate_Click(object sender, EventArgs e)
        {
            btnCalculate.Enabled = false;
            ClearTextBoxes();
            progressBarCalculator.Visible = true;
            
			cbxVisceralSub.Enabled = false;
            ClearHighlights();
            // Repaints the form before the work starts.
            Refresh();

            _sampler.LockAll();
            _worker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The radio buttons pick the density conversion, with Schneider as the fallback when
            // Beam is not checked.
            _conversionMethod = rdbSchneider.Checked ? HU2DensityConversionMethod.Schneider :
                rdbBeam.Checked ? HU2DensityConversionMethod.Beam :
                HU2DensityConversionMethod.Schneider;
            _separateVisceralSubcutaneous = cbxVisceralSub.Checked;
            _medianFilter = cbxMedianFilter.Checked;
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;

            // An OperationCanceledException raised during Calculate marks the run as cancelled, so
            // the completion handler only clears the boxes.
            ProgressTracker tracker = new ProgressTracker("Calculating", backgroundWorker);
            try
            {
                e.Result = Calculate(tracker);
            }
            catch (OperationCanceledException)
            {
                e.Cancel = true;
            }
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBarCalculator.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread and unlocks the sampler first in every outcome. A non-null result
        /// is added as highlights, and its figures are written with two decimals. A null result,
        /// which means no overlap with the clipping box, leaves the boxes empty.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _sampler.UnlockAll();
            if (e.Cancelled)
            {
                ClearTextBoxes();
            }
            else
            {
                RunResult result = e.Result as RunResult;
                if (result != null)
                {
                    _container.Scene.AddHighlight(_presentationid, result.Air, HighlightColor.Blue, "Inside Air");
                    _container.Scene.AddHighlight(_presentationid, result.Tissue, HighlightColor.Yellow, _tissueName, true);
                    _container.Scene.AddHighlight(_presentationid, result.Body, HighlightColor.Blue, Strings.Body);

                    if (result.Bone != null)
                    {
                        _container.Scene.AddHighlight(_presentationid, result.Bone, HighlightColor.Blue, Strings.Bone);
                    }
                    if (result.Muscle != null)
                    {
                        _container.Scene.AddHighlight(_presentationid, result.Muscle, HighlightColor.Blue, Strings.Muscle);
                    }
                    // In split mode, the combined tissue highlight is replaced by Visceral,
                    // Subcutaneous and Mask.
                    if (_separateVisceralSubcutaneous)
                    {
                        _container.Scene.AddHighlight(_presentationid, result.Visceral, HighlightColor.Green, Strings.Visceral, true);
                        _container.Scene.AddHighlight(_presentationid, result.Subcutaneous, HighlightColor.Magenta, Strings.Subcutaneous, true);
                        _container.Scene.AddHighlight(_presentationid, result.Mask, HighlightColor.Yellow, "Mask");
                        _container.Scene.ClearHighlight(_tissueName);
                    }

                    PercentBodyFatTxt.Text = string.Format("{0:f2} %", result.PercentVol);
                    TissueVolumeTxt.Text = string.Format("{0:f2} L", result.TissueVol);
                    TotalVolumeTxt.Text = string.Format("{0:f2} L", result.BodyVol);
                    tbxTotalMass.Text = string.Format("{0:f2} Kg", result.BodyMass);
                    tbxTissueMass.Text = string.Format("{0:f2} Kg", result.TissueMass);
                    tbxPercentMass.Text = string.Format("{0:f2} %", result.PercentMass);
                }
            }

            // Calculate is re-enabled in every outcome, including cancellation and a null result.
            btnCalculate.Enabled = true;
            cbxVisceralSub.Enabled = true;
            progressBarCalculator.Visible = false;
            _container.Scene.ChangeSignal.Fire(_container, true);
        }

        /// <summary>
        /// Splits tissue around a shell built from bone, muscle and air, and does nothing unless
        /// both Bone and Muscle exist. The union is median filtered, dilated by DILATE_RADIUS, ORed
        /// with the inverted SegmentOnlyOnce result of its complement, then eroded by the same
        /// radius to give the Mask. Visceral is tissue inside the Mask, and Subcutaneous is the
        /// rest of the tissue.
        /// </summary>
        private void SeparateVisceralSubcutaneous(RunResult result, ImageSampler sampler, IDrawingContainer container)
        {
            if (result.Bone == null || result.Muscle == null)
                return;

            BitStreamSystem bones = result.Bone.Copy();
            bones.OrBits(result.Muscle);
            bones.OrBits(result.Air);

            BitStreamSystem boneDiff = bones.MedianFilter(MEDIAN_RADIUS, sampler.PixelRegion.Bounds);

            // This worker is never started here; it only backs the tracker that the morphology
            // steps report to.
            BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            BitStream boneBit = boneDiff.ConvertToBitStream(sampler.PixelRegion.Bounds);
            ProgressTracker tracker = new ProgressTracker("Visceral-Subcutaneous", worker);

            boneBit.DilateSpherical(DILATE_RADIUS, tracker, sampler.ZLen);

            BitStream boneInv = boneBit.Copy();
            boneInv.InvertAll();
            BitStream inner = boneInv.SegmentOnlyOnce(tracker);
            inner.InvertAll();

            boneBit.OrBits(inner);

            boneBit.ErodeSpherical(DILATE_RADIUS, tracker, sampler.ZLen);

            BitStreamSystem boundary = BitStreamSystem.ConvertFromBitStream(boneBit);

            BitStreamSystem visceral = boundary.Copy();
            visceral.AndBits(result.Tissue);
            BitStreamSystem subc = result.Tissue.Copy();
            subc.AndNotBits(boundary);
            
            result.Mask = boundary;
            result.Visceral = visceral;
            result.Subcutaneous = subc;            
        }
    }
}
