/*
 * Segments a 3D image series by flood-filling outward from clicked seed points over voxels whose
 * intensity falls inside a Hounsfield window, and reports the result as a highlighted voxel set
 * and a volume. A click sets the window in one of two ways: by looking up the bracket of a fixed
 * boundary list that holds the clicked value, or, with discovery on, by growing a sphere from the
 * seed until a t-test says its histogram has shifted, then splitting the two histograms
 * statistically. Dragging draws a curve that is projected through the volume into barrier voxels,
 * which the fill cannot cross. Every sampler use goes through ResetSampler first, because
 * RegionGrowing drops the sampler when it finishes. One Settings object is shared by all instances
 * through a static field. A static table of named Hounsfield ranges is also defined.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Properties;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Drawing tool whose children are the seed PointModels and one label. Fills run on a
    /// background worker started through the sampler, and their results are published as scene
    /// highlights.
    /// </summary>
    public class ThresholdRegionGrowing : DrawingModel
    {
        const bool debug = false;

        /// <summary>
        /// Values shown and edited in the settings dialog. The Hounsfield bounds are in standard
        /// units and are converted to raw pixel values only when a fill runs.
        /// </summary>
        public class Settings : SettingsBase
        {
            public float MinHounsfield = -850;
            public float MaxHounsfield = -350;
            /// <summary>
            /// Caps the total number of dequeued voxels in one RegionGrowing run, counted across
            /// all seeds. It is also the first stop size during discovery.
            /// </summary>
            public int MaxPixels = 1000000;
            public bool UseDiscovery;
            /// <summary>
            /// Hidden from the dialog. In GrowStart, each test statistic is divided by its
            /// threshold, and a ratio above 1 marks the growth as no longer homogeneous.
            /// </summary>
            [Visibility(false)]
            public float AndersonDarlingThreshold = 5;
            [Visibility(false)]
            public float StudentsThreshold = 5;
            /// <summary>
            /// When set, applying the dialog clips away every voxel of the region that is outside
            /// the last fill result.
            /// </summary>
            public bool SculptIn3D;
            public HighlightColor HighlightColor = HighlightColor.Green;
            /// <summary>
            /// Click maps to ClickCreate and Draw to DragCreate. None makes DoesIntersect report no
            /// hit, so the tool stops taking mouse input.
            /// </summary>
            public Mode MouseTool = Mode.Click;
		}

        /// <summary>
        /// The first instance stores its own Settings here. Later instances adopt that same object,
        /// so edits made through any instance are seen by all of them.
        /// </summary>
        static Settings _savedSettings;

        string _seriesGuid;
        ImageSampler _sampler;
        PixelRegion _region;
        /// <summary>
        /// Ascending boundaries. Each adjacent pair forms a candidate window for a click without
        /// discovery. For example, a clicked value of 40 lies between 30 and 45, giving the window
        /// 30..45.
        /// </summary>
        List<float> _hounsfieldBoundaries = new List<float>() { -1000f, -500f, -100, 0f, 30f, 45f, 60f, 100f, 300f, 3000f };
        readonly Settings _settings = new Settings();
        SettingsDialog _settingsDialog;
        /// <summary>
        /// Number of included voxels times the world volume of one voxel.
        /// </summary>
        float _volume = 0;
        LabelModel _label;
        /// <summary>
        /// Barrier voxels in grid space, OR-ed together from every finished drag curve.
        /// </summary>
        BitStreamSystem _excludedBits;
        /// <summary>
        /// Voxels reached by the last fill. It is rebuilt from scratch on each run.
        /// </summary>
        BitStreamSystem _includedBits;

        public ThresholdRegionGrowing(string seriesGuid)
        {
            ModelFinished = false;
            _seriesGuid = seriesGuid;
            Cursor = LeftClickCursor;
            Moveable = false;
            DrawStage = DrawStage.Stage3_PostImage;
            DrawType = DrawType.Tool;
            VisibleViews = FixedView.Axial | FixedView.Coronal | FixedView.Sagittal | FixedView.Oblique | FixedView.ThreeD | FixedView.TwoD | FixedView.ThreeDMIP;
            // The readonly field can still be reassigned here because this is the constructor.
            // That reassignment is what makes the instances share one settings object.
            if (_savedSettings == null) _savedSettings = _settings;
            else
            {
                _settings = _savedSettings;
            }
        }
        protected override void DisposeManaged()
        {
            var r = _sampler;
            base.DisposeManaged();
        }
        public override bool ModelValid
        {
            get
            {
                return true;
            }
        }
        public override string Name
        {
            get
            {
                return "Region Growing";
            }
        }
        /// <summary>
        /// Also used by the label's context menu, which clears its own items and calls this method.
        /// Adds a seed-mode toggle, the options dialog and a manual recalculation.
        /// </summary>
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);
            menu.Add(new ToolStripSeparator());
            var item = new ToolStripMenuItem(Strings.AddSeedWithMouseClick);
            menu.Add(item);
            item.Checked = _settings.MouseTool == Mode.Click;
            // Click becomes None, and any other mode, Draw included, becomes Click.
            item.Click += (a, b) => _settings.MouseTool = _settings.MouseTool == Mode.Click ? Mode.None : Mode.Click;

			item = new ToolStripMenuItem(Strings.RegionGrowingOptions);
            menu.Add(item);
            item.Click += (sender, e) => ShowDialog(container);

            item = new ToolStripMenuItem(Strings.RecalculateRegion);
			menu.Add(item);
            item.Click += (sender, e) => RunRegionGrowning(container);
        }

        public enum Mode
        {
            None,
            Click,
            Draw,
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // The tool is visible if the container's view flag is one of the flags in
            // VisibleViews.
            return (container.FixedView & VisibleViews) != 0;
        }
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }
        /// <summary>
        /// Reports a hit anywhere while a mouse mode is active, so the tool takes every click or
        /// drag. As a side effect it sets the cursor to match the mode.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            if (_settings.MouseTool != Mode.None)
            {
                if (_settings.MouseTool == Mode.Click) Cursor = LeftClickCursor;
                if (_settings.MouseTool == Mode.Draw) Cursor = RightDragCursor;
                return true;
            }
            return false;
        }
        public override void Draw(ImageDrawingArgs e)
        {
            // _drawing holds model-local points, so it is drawn through ToWorldTransform. It is
            // non-null only while a drag is in progress.
            if (_drawing != null)
                e.Renderer.DrawSimple(DrawingType.LineStrip, _drawing, PixelValue.Red, ToWorldTransform);
        }
        public override AnnotationMouseMode MouseMode
        {
            get
            {
                if (_settings.MouseTool == Mode.Click)
                {
                    Cursor = LeftClickCursor;
                    return AnnotationMouseMode.ClickCreate;
                }
                if (_settings.MouseTool == Mode.Draw)
                {
                    Cursor = RightDragCursor;
                    return AnnotationMouseMode.DragCreate;
                }
                return AnnotationMouseMode.None;
            }
        }
        /// <summary>
        /// Subtracts up to amount from the histogram. It takes from bins[bucket] first, then walks
        /// outward in pairs: at each step the higher index gives at most half of what is left and
        /// the lower index gives the rest. It stops when nothing is left or when either index
        /// leaves the array, and any remainder is dropped. Example: bins [5,3,4,6,2], bucket 2,
        /// amount 10. The bucket gives 4 (6 left), index 3 gives 3 (3 left), index 1 gives 3,
        /// giving [5,0,0,3,2]. Counts are unsigned and each subtraction is capped by Math.Min, so
        /// no bin goes below zero.
        /// </summary>
        static void RemoveAround(uint[] bins, int bucket, uint amount)
        {
            var f = Math.Min(amount, bins[bucket]);
            amount -= f;
            bins[bucket] -= f;
            int n = bins.Length;
            for (int left = bucket + 1, right = bucket - 1; amount > 0 && left >= 0 && left < n && right >= 0 && right < n; left++, right--)
            {
                f = Math.Min(amount / 2, bins[left]);
                bins[left] -= f;
                amount -= f;

                f = Math.Min(amount, bins[right]);
                bins[right] -= f;
                amount -= f;
            }
        }

        /// <summary>
        /// Complementary error function. Negative inputs use erfc(-x) = 2 - erfc(x), inputs below
        /// 0.5 go through errorfunction, and inputs of 10 or more return 0. In between, the result
        /// is exp(-x²) times a ratio of two polynomials in x, each built by Horner steps from its
        /// highest coefficient.
        /// </summary>
        public static double errorfunctionc(double x)
        {
            double result = 0;
            double t = 0;
            double z = 0;
            if ((double)(x) < (double)(0))
            {
                // Recursing with -x gives a positive argument, so this branch is taken at most
                // once per call.
                return 2 - errorfunctionc(-x);
            }
            if ((double)(x) < (double)(0.5))
            {
                return 1 - errorfunction(x);
            }
            if ((double)(x) >= (double)(10))
            {
                return 0;
            }
            t = 0;
            t = (double)(0.564187782550739800) + x * t;
            t = (double)(9.675807882987266000) + x * t;
            t = (double)(77.08161730368428000) + x * t;
            t = (double)(368.5196154710011000) + x * t;
            t = (double)(1143.262070703886000) + x * t;
            t = (double)(2320.439590251635000) + x * t;
            t = (double)(2898.029329216765700) + x * t;
            t = (double)(1826.334884229511300) + x * t;
            z = 1;
            z = (double)(17.14980943627608000) + x * z;
            z = (double)(137.1255960500622300) + x * z;
            z = (double)(661.7361207107654000) + x * z;
            z = (double)(2094.384367789540000) + x * z;
            z = (double)(4429.612803883682000) + x * z;
            z = (double)(6089.542423272444000) + x * z;
            z = (double)(4958.827564721140000) + x * z;
            z = (double)(1826.334884229511300) + x * z;
            result = Math.Exp(-x * x) * t / z;
            return result;
        }
        /// <summary>
        /// Error function. It is odd, so the sign is stored in tVar and the work is done on |x|.
        /// Math.Sign(0) is 0, so an input of 0 returns 0. For |x| of 0.5 or more it calls
        /// errorfunctionc with a non-negative argument of at least 0.5, which returns without
        /// calling back here.
        /// </summary>
        public static double errorfunction(double x)
        {
            double result = 0;
            double x2 = 0;
            double p = 0;
            double q = 0;
            double tVar = Math.Sign(x);
            x = Math.Abs(x);
            if ((double)(x) < (double)(0.5))
            {
                // For small inputs, a rational function in x² is scaled by x and a constant
                // factor.
                x2 = x * x;
                p = 0.007547728033418632;
                p = -0.2888051372075941 + x2 * p;
                p = 14.33838421917482 + x2 * p;
                p = 38.01403181239030 + x2 * p;
                p = 3017.827885365076 + x2 * p;
                p = 7404.071427101515 + x2 * p;
                p = 80437.36309608402 + x2 * p;
                q = 0;
                q = 1 + x2 * q;
                q = 38.01907139519394 + x2 * q;
                q = 658.0701554592405 + x2 * q;
                q = 6379.600173244283 + x2 * q;
                q = 34216.52579246285 + x2 * q;
                q = 80437.36309608402 + x2 * q;
                return (double)(tVar) * (double)(1.128379167095513 * x) * p / q;
            }
            if ((double)(x) >= (double)(10))
            {
                // Returns ±1 for |x| of 10 or more.
                return (double)(tVar);
            }
            result = (double)(tVar) * (1 - errorfunctionc(x));
            return result;
        }
        // n = 30ish at least.
        public static double TTest(HistogramStats a, HistogramStats b)
        {
            // Data must be normally distributed
            if (a.Samples < 10 || b.Samples < 10) return double.Epsilon;

            // Signed pooled two-sample t statistic: the difference of means, divided by the pooled
            // standard deviation times sqrt(1/na + 1/nb). Example: means 10 and 8, both variances
            // 4, both n = 10. The pooled variance is 4 (sd 2), the root term is about 0.447, so t
            // is about 2.24. With under 10 samples on either side it returns double.Epsilon, so
            // the ratio built from it in GrowStart stays near zero.
            return (a.Average - b.Average) / Math.Sqrt(((a.Samples - 1) * a.Variance + (b.Samples - 1) * b.Variance) / (a.Samples + b.Samples - 2)) / Math.Sqrt(1 / (float)a.Samples + (1 / (float)b.Samples));
        }
        public static double NormalCDF(double x)
        {
            // Standard normal CDF, ½(1 + erf(x/√2)). Example: x = 0 gives 0.5.
            return 0.5 * (1 + errorfunction(x / Math.Sqrt(2)));
        }
        //
        // Anderson-Darling Test
        public static double NormalTest_AndersonDarling(IEnumerable<float> sorted)
        {
            // Anderson–Darling A² for normality. The input must be sorted ascending, because term
            // i is weighted by its rank. The weight (2(n-i)+1) on ln(1-Φ) rearranges the usual
            // mirrored-index sum. Values are standardized with the sample mean and the n-1
            // variance, and larger results mean less normal data. The input is enumerated several
            // times.
            int count = sorted.Count();
            // Fewer than 5 values, or zero variance, returns double.MinValue. Divided by a
            // positive threshold in GrowStart, that gives a ratio that cannot exceed 1.
            if (count < 5) return double.MinValue;
            float mean = sorted.Sum() / count;
            float variance = 1 / (float)(count - 1) * sorted.Sum(v => (mean - v) * (mean - v));
            if (variance <= 0) return double.MinValue;
            double[] terms = sorted.Select(v => (v - mean) / Math.Sqrt(variance)).ToArray();
            double S = 0;
            for (int i = 1; i <= count; i++)
            {
                double p = NormalCDF(terms[i - 1]);
                double q = 1 - p;
                S += (2 * i - 1) * Math.Log(p) + (2 * (count - i) + 1) * Math.Log(q);
            }
            S = -count - S / count;
            // Small-sample correction. Example: for n = 10 the factor is 1 + 0.4 - 0.25 = 1.15.
            S *= 1 + 4 / (double)count - 25 / (double)(count * count);
            return S;
        }

        //
        // Find the threshold between two normal distributions
        static float SeperateNormalDistributions(Histogram good, Histogram mixed)
        {
            // Estimates the cut between a homogeneous histogram (good) and a larger histogram that
            // also contains a second population (mixed). The good counts are subtracted from mixed
            // bin by bin, so both must share the same binning, as they do in GrowStart. Then each
            // bin on one side of the good mean's bin is zeroed, and the same count is removed
            // around its mirror bin on the other side. What remains is the part of mixed that a
            // distribution symmetric about the good mean does not account for. The cut is the
            // midpoint between the mean of that residual and the good mean.
            var a = good.Stats;
            var b = mixed.Stats;
            var highThreshold = a.Average;
            // Example: good mean 10 and mixed mean 30 give polarity -1. The walk then zeroes the
            // lower-index bins and removes their counts around the higher-index mirrors.
            var polarity = b.Average > highThreshold ? -1 : 1;

            var bins = mixed.Bins;
            int startBin = (int)good.GetBinNumber(a.Average);
            for (int i = 0; i < bins.Length; i++) bins[i] -= good.Bins[i];
            // The centre bin is its own mirror, so it is cleared outright.
            bins[startBin] = 0;
            int n = bins.Length;
            for (int right = startBin + polarity, left = startBin - polarity; right >= 0 && right < n && left >= 0 && left < n; right += polarity, left -= polarity)
            {
                uint amount = bins[right];
                bins[right] = 0;
                RemoveAround(bins, left, amount);
            }
            // Stats must be recomputed from the altered bins before the residual mean is read.
            mixed.InvalidateStats();
            return (mixed.Stats.Average + good.Stats.Average) / 2;
        }
        /// <summary>
        /// Runs on the worker thread. It grows a sphere around the seed, and the callback receives
        /// the histogram of the voxels grown so far and returns true to stop. lastGood keeps the
        /// last histogram whose test ratio was still at most 1, and final keeps the last histogram
        /// seen after that. The window returned is in raw pixel values; the caller converts it to
        /// standard units.
        /// </summary>
        void GrowStart(Vector3s start, BackgroundWorker worker, out float min, out float max, out int startSize)
        {
            var pt = new ProgressTracker("Discovery", worker);
            _sampler.MedianFilter = 0;

            Histogram lastGood = new Histogram(_sampler.PixelRegion.PixelType, _sampler.PixelRegion.PresentationID);
            Histogram final = new Histogram(_sampler.PixelRegion.PixelType, _sampler.PixelRegion.PresentationID);
            bool stillGood = true;
            // Starts at the pixel budget. It is replaced by a larger stop size once the tests
            // first trip.
            int stopSize = _settings.MaxPixels;
            float k = 2;        // overshoot
            bool overshoot = true;
            bool StudentTest = true;
            bool AndersonDarling = false;
            int discoveryExtendRadius = 3;

            Grow.GrowSphericalUntil(_sampler, start,
                new Func<Histogram, bool>(histo =>     // function to control growth. true means stop growing.
                {
                    var statsA = lastGood.Stats;
                    var statsB = histo.Stats;
                    double andersonDarling = NormalTest_AndersonDarling(histo.GetSortedValues());
                    double andersonDarlingThreshold = _settings.AndersonDarlingThreshold;
                    double studentsT = TTest(statsA, statsB);
                    // Above 1000 samples the t threshold is fixed at 10 in place of the setting.
                    double studentsThreshold = histo.Stats.Samples > 1000 ? 10 : _settings.StudentsThreshold;
                    Trace.WriteLine(string.Format("AndersonDarling: {0,4:N1} < {1,4:N1}   StudentsT: {2,4:N1} < {3,4:N1}", andersonDarling, andersonDarlingThreshold, studentsT, studentsThreshold));

                    // Fraction of the size budget used. The test ratios raise it, and the same
                    // number drives both the progress bar and the trip check.
                    var ret = (float)histo.Stats.Samples / stopSize;

                    if (AndersonDarling) ret = Math.Max(ret, (float)andersonDarling / (float)andersonDarlingThreshold);
                    if (StudentTest) ret = Math.Max(ret, (float)studentsT / (float)studentsThreshold);
                    pt.SetProgress(ret);

                    // The first time the ratio exceeds 1, lastGood is frozen. Growth then
                    // continues to a sphere 3 voxels wider in radius, so that final samples enough
                    // of the neighbouring material.
                    if (stillGood && ret > 1)
                    {
                        stillGood = false;
                        double sphereRadius = Util.RadiusFromVolume(histo.Stats.Samples * _sampler.ZLen);
                        stopSize = (int)(Util.VolumeFromRadius(sphereRadius + discoveryExtendRadius) / _sampler.ZLen);
                    }

                    if (stillGood)
                    {
                        lastGood.CopyFrom(histo);
                        return false;
                    }

                    final.CopyFrom(histo);
                    // After the trip, growth stops only once the extended size is exceeded.
                    return histo.Stats.Samples > stopSize;
                }),
                new Action<Vector3s>(v =>
                    {
                        // Voxels added while still homogeneous are shown in blue, and those added
                        // after the trip in red.
                        _sampler.HighlightPixel(v, stillGood ? HighlightColor.Blue : HighlightColor.Red);
                    }));

            startSize = (int)lastGood.Stats.Samples;

            float threshold = 0;
            threshold = SeperateNormalDistributions(lastGood, final);

            // A cut above the good mean means the seeded material is the lower population. The
            // window is then extended k times as far on the side away from the cut. Example: mean
            // 100 and cut 150 give min = 100 - 2·50 = 0 and max = 150.
            if (threshold > lastGood.Stats.Average)
            {
                if (overshoot)
                    min = lastGood.Stats.Average - k * (threshold - lastGood.Stats.Average);
                else
                    min = float.MinValue;
                max = threshold;
            }
            else
            {
                min = threshold;
                if (overshoot)
                    max = lastGood.Stats.Average + k * (lastGood.Stats.Average - threshold);
                else
                    max = float.MaxValue;
            }
        }
        /// <summary>
        /// Clears the seed points and the label, so every click starts over with a single seed.
        /// Barrier voxels are kept. UpdateSettingValues is called on _settingsDialog, which is
        /// assigned only in ShowDialog, so this path expects the dialog to have been opened.
        /// </summary>
        public override void OnClickCreate(MouseDrawingArgs args)
        {
            Children.Clear();
            _label = null;
            ResetSampler();

            if (_settings.UseDiscovery)
            {
                _sampler.RunImageProcessAsync("Discovery",
                    /*Before*/ delegate(object s, DoWorkEventArgs e)
                    {
                        // Converts the world click to the nearest voxel of the sampler grid.
                        Vector3s start = Vector3s.Round(Vector3.TransformCoordinate(args.WorldCurrent, _sampler.FromWorldTransform));
                        float min, max;
                        int startSize;
                        GrowStart(start, s as BackgroundWorker, out min, out max, out startSize);
                        // Converts the discovered window from pixel values to standard units
                        // before it is stored in the settings.
                        _settings.MinHounsfield = _region.PixelInfo.PixelValueToStandardValue(min);
                        _settings.MaxHounsfield = _region.PixelInfo.PixelValueToStandardValue(max);
                    },
                    /*after*/ delegate(object s, RunWorkerCompletedEventArgs e)
                    {
                        // The completion handler updates the dialog, places the seed and starts
                        // the fill, in that order.
                        _settingsDialog.UpdateSettingValues(_settings);
                        AddSeedPoint(args.WorldCurrent);
                        RunRegionGrowning(args.DrawingContainer);
                        _settings.MouseTool = Mode.None;
                    },
                    null, args.DrawingContainer.Handle);
            }
            else
            {
                PixelValue pv;
                _sampler.GetPixelIntensity(args.WorldCurrent, SampleAlgorithm.Nearest, out pv);
                var hfValue = _region.PixelInfo.PixelValueToStandardValue(pv);
                // Strict comparisons: a value equal to a boundary matches no pair, and the current
                // window is then kept.
                for (int i = 0; i < _hounsfieldBoundaries.Count - 1; i++)
                {
                    if ((hfValue > _hounsfieldBoundaries[i]) && (hfValue < _hounsfieldBoundaries[i + 1]))
                    {
                        _settings.MinHounsfield = _hounsfieldBoundaries[i];
                        _settings.MaxHounsfield = _hounsfieldBoundaries[i + 1];
                        _settingsDialog.UpdateSettingValues(_settings);
                        break;
                    }
                }
                AddSeedPoint(args.WorldCurrent);
                RunRegionGrowning(args.DrawingContainer);
                // RegionGrowing sets the mode back to Click when its worker finishes.
                _settings.MouseTool = Mode.None;
            }
        }
        List<Vector3> _drawing = null;
        /// <summary>
        /// The first point comes from WorldLast when the drag starts. Each event then appends the
        /// current point in model-local space. At the end, the curve goes to AddExclusionCurve
        /// together with the camera's forward direction in local space.
        /// </summary>
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (_sampler == null) ResetSampler();
            if (args.DragOp == DragOp.Start || _drawing == null)
            {
                _drawing = new List<Vector3>();
                _drawing.Add(Vector3.TransformCoordinate(args.WorldLast, FromWorldTransform));
            }
            _drawing.Add(Vector3.TransformCoordinate(args.WorldCurrent, FromWorldTransform));
            if (args.DragOp == DragOp.End)
            {
                // AddExclusionCurve reads _drawing itself, so the field must be cleared only after
                // this call returns.
                AddExclusionCurve(_drawing, Vector3.TransformNormalOrtho(args.DrawingContainer.Camera.CameraForward, FromWorldTransform));
                _drawing = null;
            }
            ChangeSignal.Fire(args.DrawingContainer, true, DrawStage.Stage3_PostImage, DrawType.Tool);
        }

        /// <summary>
        /// Seeds are stored as child PointModels in local coordinates, and RegionGrowing collects
        /// them from there. The label is created once per click cycle, placed at the first seed,
        /// and given this tool's menu.
        /// </summary>
        public void AddSeedPoint(Vector3 worldPt)
        {
            var point = new PointModel(5);
            point.Color = PixelValue.Yellow;
            var p = Vector3.TransformCoordinate(worldPt, FromWorldTransform);
            point.InParentPosition = p;
            Children.Add(point);
            if (_label == null)
            {
                _label = new LabelModelClickable();
                _label.ToParentTransform = Matrix.Translation(p);
                _label.Font.Size = 16;
                _label.MenuOpening += (sender, e) =>
                {
                    e.ToolStripItems.Clear();
                    AddToolStripItems(e.ToolStripItems, e.DrawingContainer);
                };
                Children.Add(_label);
            }
        }

        /// <summary>
        /// Builds the sampler only when none exists, from every 3D image in the scene that carries
        /// this series id. If there is none, _sampler stays null. _region keeps the sampler's pixel
        /// region even after _sampler is set to null.
        /// </summary>
        private void ResetSampler()
        {
            if (_sampler == null)
            {
                var images = TopModel.GetAllDecendantsOfType<Image3DModel>().Where(image3d => image3d != null && image3d.PresentationId == _seriesGuid).ToList();
                if (images.Count == 0)
                    return;
                _sampler = new ImageSampler(images);
                _region = _sampler.PixelRegion;
            }
        }
        /// <summary>
        /// Suspends change events before starting. The completion handler fires one change and
        /// resumes events.
        /// </summary>
        public void RunRegionGrowning(IDrawingContainer container)
        {
            ResetSampler();
            ChangeSignal.SuspendEvents();
            _sampler.RunImageProcessAsync("Region Growing",
                    /*Before*/ delegate(object sender, DoWorkEventArgs e)
                    {
                        RegionGrowing(sender);
                    },
                    /*after*/ delegate(object sender, RunWorkerCompletedEventArgs e)
                    {
                        ChangeSignal.Fire(null, false);
                        ChangeSignal.ResumeEvents();
                    }, 
                null, container.Handle);
        }
        /// <summary>
        /// 26-connected breadth-first fill from each seed. bounds marks both barrier voxels and
        /// visited voxels. A voxel is marked before it is tested, so it is queued at most once, and
        /// an out-of-range voxel is never tested again. Seeds are queued whatever their intensity.
        /// Clipped voxels are dequeued but neither included nor expanded.
        /// </summary>
        protected void RegionGrowing(object sender)
        {
            var pt = new ProgressTracker("Region Growing", sender as BackgroundWorker);
            pt.AddWork(_settings.MaxPixels);

            // Thresholds are turned into raw pixel values so they can be compared with
            // pixelValue.R.
            float max = _region.PixelInfo.StandardValueToPixelValue(_settings.MaxHounsfield);
            float min = _region.PixelInfo.StandardValueToPixelValue(_settings.MinHounsfield);

            BitStreamSystem bounds = new BitStreamSystem();
            if (_excludedBits != null)
            {
                BitStream asBitStream = _excludedBits.ConvertToBitStream(_sampler.PixelRegion.Bounds);
                // Thickens the barrier by 2 voxels. A surface one voxel thick could otherwise be
                // crossed by a diagonal 26-neighbour step.
                asBitStream.Dilate(2);
                (TopModel as SceneModel).AddHighlight(_sampler.PixelRegion.PresentationID, _excludedBits, HighlightColor.Red, "Barrier", true);
                bounds.OrBits(BitStreamSystem.ConvertFromBitStream(asBitStream));
            }
            int count = 0;
            _includedBits = new BitStreamSystem();
            var queue = new Queue<Vector3s>();
            PixelValue pixelValue;
            unsafe
            {
                // One 26-entry buffer on the stack is reused for every voxel's neighbours.
                Vector3s* neighbors = stackalloc Vector3s[26];
                foreach (var point in GetAllDecendantsOfType<PointModel>())
                {
                    // Converts the seed from local space to world space, then to the voxel grid.
                    Vector3s v = Vector3s.Round(Vector3.TransformCoordinate(point.InParentPosition, ToWorldTransform * _sampler.FromWorldTransform));
                    // Skips a seed that already lies inside an earlier seed's fill, inside the
                    // barrier, or on a voxel tested and rejected earlier.
                    if (bounds[v]) continue;
                    bounds[v] = true;
                    queue.Enqueue(v);
                    // The post-increment counts every dequeue against the shared MaxPixels budget.
                    while (queue.Count > 0 && count++ < _settings.MaxPixels)
                    {
                        pt.AddDone(1);
                        Vector3s ve = queue.Dequeue();
                        if (_sampler.IsPixelClipped(ve)) continue;
                        _includedBits[ve] = true;
                        ve.GetNeighbors26(neighbors);
                        var fbi = bounds.GetFastNeighborIndexer(ve);
                        for (int i = 0; i < 26; i++)
                        {
                            var n = neighbors[i];
                            // Neighbours outside the pixel region are ignored.
                            if (!_region.Contains(n)) continue;
                            if (fbi[n]) continue;
                            fbi[n] = true;
                            if (_sampler.GetPixelIntensity(n, out pixelValue) && pixelValue.R >= min && pixelValue.R <= max)
                                queue.Enqueue(n);
                        }
                    }
                }
            }
            (TopModel as SceneModel).AddHighlight(_sampler.PixelRegion.PresentationID, _includedBits, _settings.HighlightColor, "Included", true);
            // Example: a voxel spacing of 0.5 × 0.5 × 2 gives 0.5 cubic world units per voxel.
            _volume = (float)_includedBits.Count() * TransformedVolume(_sampler.ToWorldTransform);
            if (_label != null)
            {
                _label.Text = "";
            }

            // Dropping the sampler makes the next operation rebuild it through ResetSampler.
            _sampler = null;
            _settings.MouseTool = Mode.Click;
        }
        /// <summary>
        /// Multiplies the world lengths of the three unit axes. For an axis-aligned transform this
        /// gives one voxel's world volume; shear is not accounted for.
        /// </summary>
        public static float TransformedVolume(Matrix toWorldTransform)
        {
            return Vector3.TransformedLength(Vector3.UnitX, toWorldTransform) * Vector3.TransformedLength(Vector3.UnitY, toWorldTransform) * Vector3.TransformedLength(Vector3.UnitZ, toWorldTransform);
        }

        /// <summary>
        /// Creates a new dialog on each call. Applying clears the barrier highlight. Closing clears
        /// it too and turns off the mouse tool.
        /// </summary>
        public void ShowDialog(IDrawingContainer container)
        {
            var settings = new Dictionary<SettingsBase, string>() { { _settings, "Region Growing Parameters" } };
            _settingsDialog = new SettingsDialog(settings);

            _settingsDialog.DialogApply += (a, b) => 
            {
                if (_sampler == null)
                    ResetSampler();
                _sampler.ClearHighlight("Barrier");
                if (_settings.SculptIn3D && _includedBits != null)
                {
                    _sampler.ClearHighlight("Region");
                    // Inverts a copy, so _includedBits keeps the fill result.
                    var bits = _includedBits.Copy();
                    bits.InvertBits(_sampler.PixelRegion);
                    _sampler.ClipPixel(bits, "Region");
                }
            };
            _settingsDialog.FormClosed += (a, b) =>
            {
                if (_sampler == null)
                    ResetSampler();
                _sampler.ClearHighlight("Barrier");
                _settings.MouseTool = Mode.None;
            };
            container.TrackDialog(_settingsDialog, DialogPositioning.DockControl);
            _settingsDialog.Show();
        }
        /// <summary>
        /// Maps the curve from local space to the voxel grid and projects it through the volume
        /// along the view direction. The result is highlighted in red as the barrier and OR-ed into
        /// _excludedBits.
        /// </summary>
        void AddExclusionCurve(List<Vector3> curve, Vector3 curveNormal)
        {
            if (_sampler == null)
                ResetSampler();

            var toGrid = ToWorldTransform * _sampler.FromWorldTransform;
            var pixelLinePath = ComputePathProjection(_drawing.Select(d => Vector3.TransformCoordinate(d, toGrid)), Vector3.TransformNormalOrtho(curveNormal, toGrid), _sampler.PixelRegion.Bounds);
            _sampler.HighlightPixel(pixelLinePath, HighlightColor.Red, "Barrier");
            _sampler.FinishHighlight();
            if (_excludedBits == null)
                _excludedBits = new BitStreamSystem();
            _excludedBits.OrBits(pixelLinePath);
        }
        /// <summary>
        /// Picks the grid axis with the largest normal component (Z unless X or Y is strictly
        /// larger) and swaps that axis into Z. For every slice index i, it intersects a line
        /// through each path point, along the normal, with the plane z = i. The rounded hits are
        /// joined into a continuous voxel path and set in the result. Finally the result is
        /// transposed back. Example: the normal (0.2, 0.9, 0.3) selects Y, and the slice count
        /// becomes bounds.Height.
        /// </summary>
        public static BitStreamSystem ComputePathProjection(IEnumerable<Vector3> gridPath, Vector3 pathNormal, Region3i bounds)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            var maxComponentOfNormal = Math.Abs(Vector3.Dot(pathNormal, Vector3.UnitZ));
            var axis = Vector3.UnitZ;
            Matrix toAxisTransform = Matrix.Identity;
            int depthOfVolume = bounds.Depth;
            float f = Math.Abs(Vector3.Dot(pathNormal, Vector3.UnitX));
            if (f > maxComponentOfNormal)
            {
                maxComponentOfNormal = f;
                axis = Vector3.UnitX;
                toAxisTransform = Matrix.SwapXZ;
                depthOfVolume = bounds.Width;
            }
            f = Math.Abs(Vector3.Dot(pathNormal, Vector3.UnitY));
            if (f > maxComponentOfNormal)
            {
                maxComponentOfNormal = f;
                axis = Vector3.UnitY;
                toAxisTransform = Matrix.SwapYZ;
                depthOfVolume = bounds.Height;
            }
            Matrix.Invert(toAxisTransform);
            Vector3 pathProjection = Vector3.TransformNormalOrtho(pathNormal, toAxisTransform);
            BitStreamSystem ret = new BitStreamSystem();
            for (int i = 0; i < depthOfVolume; i++)
            {
                Plane p = new Plane(Vector3.UnitZ, -i);
                // gridPath is enumerated again for each slice.
                foreach (var pathPoint in Vector3s.MakeContinuousPath(gridPath.Select(gp =>
                {
                    Line.Intersects(Line.NewLine(Vector3.TransformCoordinate(gp, toAxisTransform), pathProjection), p, out gp);
                    return Vector3s.Round(gp);
                })))
                {
                    ret[pathPoint] = true;
                }
            }
            if (axis == Vector3.UnitX)
            {
                ret.TransposeXZ();
            }
            if (axis == Vector3.UnitY)
            {
                ret.TransposeYZ();
            }
            Trace.WriteLine(string.Format("Projected Path on {0}-Axis in {1} sec.", axis == Vector3.UnitX ? "X" : axis == Vector3.UnitY ? "Y" : "Z", sw.Elapsed.TotalSeconds));
            return ret;
        }
    }

    public class HFRange
    {
        public HFType HFType { get; set; }
        public string Name { get; set; }
        public float Min { get; set; }
        public float Max { get; set; }
        /// <summary>
        /// A named standard-value interval for one material type.
        /// </summary>
        public HFRange(HFType type, string name, float min, float max)
        {
            this.HFType = type;
            Name = name;
            Min = min;
            Max = max;
        }
    }

    public static class Hounsfield
    {
        /// <summary>
        /// Filled once by the static constructor. The ranges overlap; for example, Body covers
        /// everything from -900 up, including Bone.
        /// </summary>
        public static HFRange[] Ranges;
        static Hounsfield()
        {
            Ranges = new[] { 
                new HFRange(HFType.Bone, Strings.Bone, 220, 3000 ),
                new HFRange(HFType.Calculus, Strings.Calculus, 100, 400 ),
                new HFRange(HFType.Contrast, Strings.Contrast, 129, 131 ),
                new HFRange(HFType.Liver, Strings.Liver, 40, 60 ),
                new HFRange(HFType.WhiteMatter, Strings.WhiteMatter, 20, 30 ),
                new HFRange(HFType.GreyMatter, Strings.GreyMatter, 37, 45 ),
                new HFRange(HFType.Blood, Strings.Blood, 39, 41 ),
                new HFRange(HFType.Muscle, Strings.Muscle, 10, 40 ),
                new HFRange(HFType.Kidney, Strings.Kidney, 29, 31 ),
                new HFRange(HFType.SpinalFluid, Strings.Spinalfluid, 14, 16 ),
                new HFRange(HFType.Lung, Strings.Lung, -899, -350 ),
                new HFRange(HFType.Water, Strings.Water, -1, 1 ),
                new HFRange(HFType.Fat, Strings.Fat, -190, -30 ),
                new HFRange(HFType.Air, Strings.Air, -1000, -901 ),
                new HFRange(HFType.Padding, Strings.Padding, -2000, -1000 ),
                new HFRange(HFType.Body, Strings.Body, -900, 3000 )
            };
        }

        /// <summary>
        /// Returns the first entry with the given type. First throws InvalidOperationException if
        /// no entry matches.
        /// </summary>
        public static HFRange GetRange(HFType type)
        {
            return Ranges.First(x => x.HFType == type);
        }

        public static void GetRange(HFType type, out float min, out float max)
        {
            // Same lookup, returning only the bounds.
            HFRange r = GetRange(type);
            min = r.Min;
            max = r.Max;
        }
    }
}
