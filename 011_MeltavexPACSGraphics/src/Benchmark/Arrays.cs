/*
 * Benchmark stages that measure how fast the graphics provider renders stacked volume slices, 2D
 * images and point sprites, and that check whether combinations of effect flags can be drawn.
 * TestBase holds the shared state. Initialize stores the provider, window handle and progress
 * tracker, then builds small lookup textures, lighting values and clipping planes, which
 * SetupEffect later attaches to a draw according to its flags. Each stage's Run builds its own
 * textures and vertex lists and usually measures through ComputeFillRate, which times repeated
 * Draw calls on an off-screen surface. Results go into the summary, the run's data points and
 * optional graphs. Initialize must run before any Run, because the helpers rely on the provider
 * and textures it sets.
 */
using Meltavex.PACS.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Meltavex.PACS.Graphics.Benchmark
{
    /// <summary>
    /// Base for every stage in this file: owns the lookup textures built by Initialize and supplies
    /// the timing, effect setup and screen-mirroring helpers that the subclasses' Run methods call.
    /// </summary>
    public abstract class TestBase : BenchmarkStage, IDisposable
    {
        /// <summary>
        /// Edge length used by subclasses for square surfaces and for the cubic test volume, for
        /// example 512 x 512 x 512 in Test3DFillrate.
        /// </summary>
        protected int _defaultSize = 512;
        /// <summary>
        /// Number of averaged runs when a caller does not pass a count; the timing loop draws runs
        /// + 1 times, so 4 gives 5 draws.
        /// </summary>
        protected int _defaultRuns = 4;
        /// <summary>
        /// A zero handle turns DrawTextureToScreen into a no-op, so benchmarks can run without a
        /// window.
        /// </summary>
        protected IntPtr _hwndDrawOnScreen = IntPtr.Zero;

        /// <summary>
        /// Plain lighting values that SetupEffect copies field by field into each Texture3DParams
        /// when a lighting flag is set.
        /// </summary>
        protected struct LightingParams
        {
            internal Vector3 TexelOffset, LightDir, HalfDir;
            internal float Ambient, Diffuse, Shininess, Specular, Cutoff;
        }

        protected ITexture2D _colorMap;
        protected ITexture3D _translationMap;
        protected ITexture2D _intensityMap;
        protected LightingParams _lightParams;
        protected List<Plane> _clippingPlanes;

        protected IGraphicsProvider _graphicsProvider;
        protected BenchmarkProgressTracker _progressTracker;

        protected TestBase() { }
        /// <summary>
        /// The provider must be stored first because each Create method calls it. The four textures
        /// and the plane list built here are read by SetupEffect and released by Dispose.
        /// </summary>
        internal void Initialize(IGraphicsProvider graphicsProvider, IntPtr hwndDrawOnScreen, BenchmarkProgressTracker progressTracker) { _graphicsProvider = graphicsProvider; _hwndDrawOnScreen = hwndDrawOnScreen; _progressTracker = progressTracker; CreateSimpleColorMap(); CreateLightingParams(); CreateClippingPlanes(); CreateIntensitySelectionMap(); CreateTranslationMap(); }
        /// <summary>
        /// Releases the three lookup textures and nulls each field, so a second Dispose call skips
        /// the already released ones. The plane list holds no GPU resource and is left alone.
        /// </summary>
        public void Dispose()
        {
            if (_colorMap != null)
            {
                _colorMap.Dispose();
                _colorMap = null;
            }
            if (_translationMap != null)
            {
                _translationMap.Dispose();
                _translationMap = null;
            }
            if (_intensityMap != null)
            {
                _intensityMap.Dispose();
                _intensityMap = null;
            }
        }
        protected void CreateSimpleColorMap()
        {
            // A 2x2 ARGB texture with one level. The stream below supplies 16 bytes, four per
            // pixel, in the same layout.
            _colorMap = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(2, 2, PixelType.ARGB), 1);
            var ps = new PixelStream(new MemoryStream(new byte[] {
                0, 0, 0, 255,
                0, 255, 255, 255,

                0, 0, 0, 255,
                255, 255, 0, 255,
            }), 2, 2, PixelType.ARGB);
            // Lock, fill, unlock is the write pattern every texture in this file follows; the data
            // reaches the texture only through the destination returned by LockForWriting.
            ps.Fill(_colorMap.LockForWriting());
            _colorMap.UnlockAll();
        }
        protected void CreateLightingParams()
        {
            _lightParams.TexelOffset = Vector3.AllOne;
            _lightParams.LightDir = Vector3.AllOne;
            _lightParams.HalfDir = Vector3.AllOne;
            _lightParams.Ambient = 0.5f;
            _lightParams.Diffuse = 0.5f; // All bounded between 0, 1 interval
            _lightParams.Shininess = 0.5f;
            _lightParams.Specular = 0.5f;
            _lightParams.Cutoff = 1f;
        }
        protected void CreateClippingPlanes()
        {
            // Two planes, one with normal along X and one along Y, each with offset -0.5. They are
            // attached only when a flag includes ClippingPlanes.
            _clippingPlanes = new List<Plane>();
            _clippingPlanes.Add(new Plane(Vector3.UnitX, -0.5f));
            _clippingPlanes.Add(new Plane(Vector3.UnitY, -0.5f));
        }
        protected void CreateIntensitySelectionMap()
        {
            // Setup the lookup table for the intensity selection
            _intensityMap = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(8, 1, PixelType.UnsignedByte), 1);
            // Eight single-byte entries for the 8x1 UnsignedByte texture, one per texel.
            var pIntensity = new PixelStream(new MemoryStream(new byte[] {
                0, 0, 1, 0,
                0, 2, 0, 0}), 8, 1, PixelType.UnsignedByte);
            pIntensity.Fill(_intensityMap.LockForWriting());
            _intensityMap.UnlockAll();
        }
        protected void CreateTranslationMap()
        {
            // A 64 x 1 x 1 three-dimensional texture serves as a one-dimensional ramp indexed by
            // n.
            int size = 64;
            PixelRegion tfRegion = new PixelRegion(size, 1, 1, PixelType.ARGB);
            _translationMap = _graphicsProvider.CreateSingleTexture3D(tfRegion, 1);
            IPixelDestination pseq = _translationMap.LockForWriting();
            for (int n = 0; n < size; n++)
            {
                // t runs from 0 at n = 0 to exactly 1 at n = 63, since the divisor is size - 1.
                float t = n / (size - 1.0f);
                // Only the third channel varies: t - t*t + 0.5 gives 0.5 at t = 0, peaks at 0.75
                // at t = 0.5 and returns to 0.5 at t = 1.
                pseq.SetPixelValue(PixelValue.FromFloat(0.5f, 0.5f, t - t * t + 0.5f, 1), n, 0);
            }
            _translationMap.UnlockAll();
        }
        protected List<EffectTechnique3D> GetAllEffectCombinations()
        {
            var res = new List<EffectTechnique3D>();
            // Enum.GetValues lists the values in ascending order of their underlying numbers, so
            // the pairing below follows that order.
            EffectTechnique3D[] types = (from EffectTechnique3D x in Enum.GetValues(typeof(EffectTechnique3D)) select x).ToArray();
            for (int i = 0; i < types.Length; i++)
            {
                // None is added once, before the pairs. The braced block after this if is not
                // governed by it and runs for every i.
                if (i == 0) { res.Add(EffectTechnique3D.None); } // Blank parameter, never forget it!
                {
                    // Adds every unordered pair types[i] | types[j] with i < j. For values A, B, C
                    // the result is None, A|B, A|C, B|C, so n values give 1 + n(n-1)/2 entries.
                    for (int j = i + 1; j < types.Length; j++)
                    {
                        var flags = types[i] | types[j];
                        res.Add(flags);
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// True only when Initialize received a non-zero window handle.
        /// </summary>
        protected bool DrawOnScreen { get { return _hwndDrawOnScreen != IntPtr.Zero; } }
        protected void DrawTextureToScreen(ITexture2D tex, int milliseconds)
        {
            if (DrawOnScreen)
            {
                var r = _graphicsProvider.GetRenderer(_hwndDrawOnScreen);
                r.BeginScene();
                var param = new Texture2DParams();
                // Scaling by 2 and shifting by -1 maps the unit square onto -1..1. With identity
                // view and projection, the unit rectangle fills the whole target: (0,0) lands at
                // (-1,-1) and (1,1) at (1,1).
                param.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
                param.Renderer.ViewTransform = Matrix.Identity;
                param.Renderer.ProjectionTransform = Matrix.Identity;
                // A null texture is shown as a red screen; TestEffect3DFlags passes null to flag a
                // failed draw.
                if (tex == null) r.Clear(PixelValue.Red);
                else
                {
                    param.Image.Texture = tex;
                    param.Image.Slope = 1f;
                    param.Image.Intercept = 0f;
                    param.Blending.BlendingTechnique = BlendingTechnique.None;
                    param.Vertices3D = _graphicsProvider.UnitRectangle;
                    r.Draw(param);
                }
                r.EndScene();
                _graphicsProvider.Present(_hwndDrawOnScreen);
                // The optional pause keeps the frame visible; callers pass 0 to move on at once.
                if (milliseconds > 0) System.Threading.Thread.Sleep(milliseconds);
            }
        }

        /// <summary>
        /// Shortcut that uses _defaultRuns, so 4 averaged runs after one discarded draw.
        /// </summary>
        protected float ComputeFillRate(EffectTechnique3D flags, ITexture3D tex, IVertexList3D v3, IVertexList6D v6, ITexture2D surface, out List<RawDataPoint> details)
        {
            return ComputeFillRate(flags, tex, v3, v6, surface, _defaultRuns, out details);
        }
        /// <summary>
        /// Draws the stacked slices runs + 1 times into surface and returns the mean fill rate in
        /// gigapixels per second over all draws except the first. Each draw's own rate is returned
        /// in details. The volume is sampled with flag-dependent effects, Min blending and linear
        /// magnification.
        /// </summary>
        protected float ComputeFillRate(EffectTechnique3D flags, ITexture3D tex, IVertexList3D v3, IVertexList6D v6, ITexture2D surface, int runs, out List<RawDataPoint> details)
        {
            // Getting the renderer for a texture makes that texture the render target. The finally
            // block below restores the previous target and ends the scene even when a step throws.
            var r = _graphicsProvider.GetRenderer(surface);
            var sw = new System.Diagnostics.Stopwatch();
            // Sized for runs + 1 points, matching the loop below. The first point stays in
            // details, although it is left out of the average.
            details = new List<RawDataPoint>(runs + 1);
            try
            {
                int tw = tex.PixelRegion.Width;
                int th = tex.PixelRegion.Height;
                int td = tex.PixelRegion.Depth;
                int sw2 = surface.PixelRegion.Width;
                int sh2 = surface.PixelRegion.Height;
                r.BeginScene();

                var param = new Texture3DParams();
                param.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
                param.Renderer.ViewTransform = Matrix.Identity;
                param.Renderer.ProjectionTransform = Matrix.Identity;

                // SetupEffect runs before the volume fields are set, and attaches only the lookup
                // textures and lighting the flags ask for.
                this.SetupEffect(flags, param);
                param.Volume.Texture = tex;
                param.Blending.BlendingTechnique = BlendingTechnique.Min;
                param.PlaneCount = 1;
                param.AlphaMultiplier = 1f;
                param.Volume.Slope = 2f;
                param.Volume.Intercept = 0.1f;
                param.Volume.MagFilter = FilteringTechnique.Linear;
                param.OverrideFlags = flags;

                // TextureCoord selects the 6D list, which carries explicit texture coordinates;
                // otherwise the 3D positions are used.
                if ((flags & EffectTechnique3D.TextureCoord) != 0) param.Vertices6D = v6;
                else param.Vertices3D = v3;
                // The fragment count per draw comes from the 3D list, six vertices (two triangles)
                // per slice. Example: 512 slices times 6 vertices gives 3072 vertices and so
                // nFrags = 512.
                int nFrags = v3.GetVertices().Count / 6;

                for (int i = 0; i < runs + 1; ++i)
                {
                    // The slope and the view scale change on every run, so no two draws use
                    // identical parameters.
                    param.Volume.Slope = 1f + Util.Rand0_1;
                    float d = 1 + Util.Rand1_1 / 100f;
                    param.Renderer.ViewTransform = Matrix.Scaling(d, d, 1); // This disables wasted volume clipping.

                    // The flush on each side of Draw bounds the timed span, so the Clear's queued
                    // work is not counted and the draw is pushed through before the stopwatch
                    // stops.
                    r.Clear(PixelValue.Blue);
                    r.Flush(true);
                    sw.Reset(); sw.Start();
                    r.Draw(param);
                    r.Flush(true);
                    sw.Stop();

                    // The rate is surface pixels times slices divided by elapsed seconds
                    // (ElapsedTicks / Frequency), scaled to giga. Example: 512 x 512 pixels x 513
                    // slices in 0.1 s gives about 1.34.
                    var pt = new RawDataPoint(flags, 		tw, th, td,
                        sw2 * sh2 * nFrags * (float)System.Diagnostics.Stopwatch.Frequency / sw.ElapsedTicks / 1e9f);

                    details.Add(pt);
                }
                r.Flush(true);
            }
            catch (Exception) { }
            finally { sw.Stop(); r.EndScene(); r.RestoreRenderTarget(); }

            float avg = 0f;
            // Index 0 is skipped and the sum is divided by Count - 1. With runs = 4, five points
            // are recorded and points 1 to 4 are averaged.
            for (int i = 1; i < details.Count; ++i) avg += details[i].FillRate; // 1st iteration always outlier
            return avg / (details.Count - 1);
        }
        protected float ComputeFillRate2D(EffectTechnique2D flags, IVertexList3D v3, ITexture2D tex, ITexture2D surface, out List<RawDataPoint2D> details)
        {
            return ComputeFillRate2D(flags, v3, tex, surface, _defaultRuns, out details);
        }
        /// <summary>
        /// Same measurement as ComputeFillRate for one textured rectangle, so each draw counts
        /// surface width x height pixels with no slice factor. Unlike the 3D version, an exception
        /// from the loop propagates to the caller after the finally block runs.
        /// </summary>
        protected float ComputeFillRate2D(EffectTechnique2D flags, IVertexList3D v3, ITexture2D tex, ITexture2D surface, int runs, out List<RawDataPoint2D> details)
        {
            var r = _graphicsProvider.GetRenderer(surface);
            var sw = new System.Diagnostics.Stopwatch();
            try
            {
                int sw2 = surface.PixelRegion.Width;
                int sh2 = surface.PixelRegion.Height;
                var param = new Texture2DParams();
                r.BeginScene();

                param.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
                param.Renderer.ProjectionTransform = Matrix.Identity;

                this.SetupEffect2D(flags, param);
                param.Image.Texture = tex;
                param.Blending.BlendingTechnique = BlendingTechnique.Min;
                param.Image.Slope = 2f;
                param.Image.Intercept = 0.1f;
                param.Image.MagFilter = FilteringTechnique.Linear;
                param.Vertices3D = v3;
                param.OverrideFlags = flags;

                // details is assigned inside the try. The catch rethrows, so the method never
                // returns with details unassigned.
                details = new List<RawDataPoint2D>(runs + 1);
                for (int i = 0; i < runs + 1; ++i)
                {
                    param.Image.Slope = 1f + Util.Rand0_1;
                    float d = 1 + Util.Rand1_1 / 100f;
                    param.Renderer.ViewTransform = Matrix.Scaling(d, d, 1); // This disables wasted volume clipping.

                    r.Clear(PixelValue.Blue);
                    r.Flush(true);
                    sw.Reset(); sw.Start();
                    r.Draw(param);
                    r.Flush(true);
                    sw.Stop();

                    // Example: a 512 x 512 surface drawn in 1 ms gives 262144 / 0.001 / 1e9, about
                    // 0.26 gigapixels per second.
                    var pt = new RawDataPoint2D(flags, sw2, sh2,
                        sw2 * sh2 * (float)System.Diagnostics.Stopwatch.Frequency / sw.ElapsedTicks / 1e9f);

                    details.Add(pt);
                }
                r.Flush(true);
            }
            catch (Exception) { throw; }
            finally { sw.Stop(); r.EndScene(); r.RestoreRenderTarget(); }

            float avg = 0f;
            for (int i = 1; i < details.Count; ++i) avg += details[i].FillRate; // 1st iteration always outlier
            return avg / (details.Count - 1);
        }

        /// <summary>
        /// Attaches the shared lookup data for each flag present. With no matching flag, the params
        /// keep whatever the constructor set.
        /// </summary>
        protected void SetupEffect(EffectTechnique3D flags, Texture3DParams effect)
        {
            if ((flags & EffectTechnique3D.Colorize) != 0) effect.ColorMap = _colorMap;
            if ((flags & EffectTechnique3D.GroupLighting) != 0)
            {
                // When several sample flags are present, the later checks win, so Sample24
                // overrides Sample6, which overrides Sample3.
                if (flags.HasFlag(EffectTechnique3D.Sample3Lighting))
                    effect.Lighting.LightingTechnique = LightingTechnique.Sample3;
                if (flags.HasFlag(EffectTechnique3D.Sample6Lighting))
                    effect.Lighting.LightingTechnique = LightingTechnique.Sample6;
                if (flags.HasFlag(EffectTechnique3D.Sample24Lighting))
                    effect.Lighting.LightingTechnique = LightingTechnique.Sample24;
                effect.Lighting.TexelOffset = _lightParams.TexelOffset;
                effect.Lighting.LightDir = _lightParams.LightDir;
                effect.Lighting.HalfDir = _lightParams.HalfDir;
                effect.Lighting.Ambient = _lightParams.Ambient;
                effect.Lighting.Diffuse = _lightParams.Diffuse;
                effect.Lighting.Shininess = _lightParams.Shininess;
                effect.Lighting.Specular = _lightParams.Specular;
                effect.Lighting.Cutoff = _lightParams.Cutoff;
            }
            if ((flags & EffectTechnique3D.TranslationMap) != 0)
                effect.TranslationMap = _translationMap;
            if ((flags & EffectTechnique3D.IntensitySelection) != 0)
                effect.SelectionMap = _intensityMap;
            if ((flags & EffectTechnique3D.ClippingPlanes) != 0)
                effect.ClippingPlanes = _clippingPlanes;
        }
        /// <summary>
        /// Colorize is the only 2D flag that changes the params here.
        /// </summary>
        protected void SetupEffect2D(EffectTechnique2D flags, Texture2DParams effect)
        {
            if ((flags & EffectTechnique2D.Colorize) != 0) effect.ColorMap = _colorMap;
        }
        /// <summary>
        /// Same vertex-list choice as in ComputeFillRate, but the draw goes through an IEffect3D
        /// instead of a renderer.
        /// </summary>
        protected static void Draw(Texture3DParams tex3, EffectTechnique3D flags, IVertexList3D v3, IVertexList6D v6, IEffect3D effect)
        {
            if ((flags & EffectTechnique3D.TextureCoord) != 0)
            {
                tex3.Vertices6D = v6;
                effect.Draw(tex3);
            }
            else
            {
                tex3.Vertices3D = v3;
                effect.Draw(tex3);
            }
        }
    }

    public class Test3DFillrate : TestBase
    {
        /// <summary>
        /// Measures the plain volume path (no effect flags) on a 512-cube over 20 averaged runs and
        /// plots every per-run rate. Any exception is written to the trace output, so the stage
        /// ends without results rather than failing.
        /// </summary>
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            _progressTracker.ReportProgress("Greyscale", 0);
            var g = new BenchmarkGraph();
            summary.Graphs.Add(g);
            g.Title = "3D Fillrate: " + summary.ShortName;
            g.XAxis = "Run #";
            g.YAxis = "Fillrate (GP/s)";
            try
            {
                // A 512^3 volume of unsigned 16-bit texels, filled below from the level-of-detail
                // test sources.
                var tfRegion3 = new PixelRegion(_defaultSize, _defaultSize, _defaultSize, PixelType.UnsignedShort);
                using (IVertexList3D v3 = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
                using (IVertexList6D v6 = _graphicsProvider.CreateVertexList6D(DrawingType.TriangleList))
                using (var s = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(_defaultSize, _defaultSize, PixelType.ARGB), 1))
                using (var t3 = _graphicsProvider.CreateSingleTexture3D(tfRegion3, 1))
                {
                    IPixelDestination pseq = t3.LockForWriting();
                    foreach (var ps2 in TestPatterns.TestPatternFactory.GetLodTest3DSources(8)) ps2.Fill(pseq);
                    t3.UnlockAll();

                    // One quad (two triangles) per slice, spaced 1/512 apart from z = 0 to about
                    // 1. That is roughly 513 slices; the exact count depends on how the float
                    // accumulator rounds near 1. Both lists get the same positions.
                    for (float z = 0; z <= 1f; z += 1f / _defaultSize)
                    {
                        v3.AddVertex(new Vector3(0, 0, z)); v3.AddVertex(new Vector3(0, 1, z)); v3.AddVertex(new Vector3(1, 1, z));
                        v3.AddVertex(new Vector3(0, 0, z)); v3.AddVertex(new Vector3(1, 1, z)); v3.AddVertex(new Vector3(1, 0, z));
                        v6.AddVertex(new Vertex6(0, 0, z)); v6.AddVertex(new Vertex6(0, 1, z)); v6.AddVertex(new Vertex6(1, 1, z));
                        v6.AddVertex(new Vertex6(0, 0, z)); v6.AddVertex(new Vertex6(1, 1, z)); v6.AddVertex(new Vertex6(1, 0, z));
                    }

                    List<RawDataPoint> details;
                    var f = EffectTechnique3D.None;
                    {
                        // 20 runs mean 21 timed draws. The returned average, stored as the
                        // summary's 3D fill rate, leaves out the first.
                        summary.FillRate3D = ComputeFillRate(f, t3, v3, v6, s, 20, out details);
                        DrawTextureToScreen(s, 1000);
                        run.DataPoints3D = details;

                        int i = 0;
                        // The graph plots all 21 points, including the first one that the average
                        // skips; the x value is the run index.
                        foreach (var pt in details) g.AddPoint("None", i++, pt.FillRate);
                    }
                }
            }
            catch (System.Exception ex) { System.Diagnostics.Trace.WriteLine(ex.ToString()); }
        }
    }

    public class TestCustom3DFillrate : TestBase
    {
        /// <summary>
        /// Techniques that InternalCreateFlags combines with Colorize.
        /// </summary>
        EffectTechnique3D[] me = new EffectTechnique3D[]{
            EffectTechnique3D.Sample3Lighting, EffectTechnique3D.BSplineFilter};
        EffectTechnique3D[] InternalCreateFlags()
        {
            var res = new List<EffectTechnique3D>();

            res.Add(EffectTechnique3D.Colorize);
            foreach (var e in me)
            {
                res.Add(EffectTechnique3D.Colorize | e);
            }
            return res.ToArray();
        }
        void Iterate(int startIndex, EffectTechnique3D current, int depth, int maxDepth, List<EffectTechnique3D> r)
        {
            var sub = GetSubsequentIndexesAvailable(startIndex);
            if (depth == maxDepth)
            {
                foreach (var s in sub) r.Add(current | me[s]);
            }
            else
            {
                foreach (var s in sub)
                {
                    int depth2 = depth + 1;
                    var current2 = current | me[s];
                    Iterate(s, current2, depth2, maxDepth, r);
                }
            }
        }
        List<int> GetSubsequentIndexesAvailable(int index)
        {
            var r = new List<int>();
            if (index + 1 < me.Length)
            {
                for (int i = index + 1; i < me.Length; ++i)
                    r.Add(i);
            }
            return r;
        }
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            // Three flag sets: Colorize alone, Colorize | Sample3Lighting and Colorize |
            // BSplineFilter.
            var flags = InternalCreateFlags();
            // The cube size comes from GraphicsRuntime.BenchmarkTextureSize instead of
            // _defaultSize; it sizes both the volume and the square surface.
            int i = 0, total = GraphicsRuntime.BenchmarkTextureSize;
            var tRegion = new PixelRegion(total, total, total, PixelType.UnsignedShort);
            using (var s2 = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(total, total, PixelType.ARGB), 1))
            using (var t3 = _graphicsProvider.CreateSingleTexture3D(tRegion, 1))
            using (IVertexList3D v3 = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
            using (IVertexList6D v6 = _graphicsProvider.CreateVertexList6D(DrawingType.TriangleList))
            {
                IPixelDestination pseq = t3.LockForWriting();
                foreach (var ps2 in TestPatterns.TestPatternFactory.GetLodTest3DSources(8)) ps2.Fill(pseq);
                t3.UnlockAll();
                // Same slice stack as Test3DFillrate, but spaced by 1/total.
                for (float z = 0; z <= 1f; z += 1f / total)
                {
                    v3.AddVertex(new Vector3(0, 0, z)); v3.AddVertex(new Vector3(0, 1, z)); v3.AddVertex(new Vector3(1, 1, z));
                    v3.AddVertex(new Vector3(0, 0, z)); v3.AddVertex(new Vector3(1, 1, z)); v3.AddVertex(new Vector3(1, 0, z));
                    v6.AddVertex(new Vertex6(0, 0, z)); v6.AddVertex(new Vertex6(0, 1, z)); v6.AddVertex(new Vertex6(1, 1, z));
                    v6.AddVertex(new Vertex6(0, 0, z)); v6.AddVertex(new Vertex6(1, 1, z)); v6.AddVertex(new Vertex6(1, 0, z));
                }
                var sw3 = new System.Diagnostics.Stopwatch();
                foreach (var f in flags)
                {
                    // Progress is reported before each set, so with three sets it reads 0, 1/3,
                    // 2/3 and never reaches 1 here.
                    if (_progressTracker != null) _progressTracker.ReportProgressCustom(f.ToString(), (i++ / (float)flags.Length));
                    var dp = new RawDataPoint(f, t3.PixelRegion.Width, t3.PixelRegion.Height, t3.PixelRegion.Depth, 0);
                    try
                    {
                        sw3.Start();
                        List<RawDataPoint> details;
                        // Uses the default run count, so four averaged runs per flag set.
                        dp.FillRate = ComputeFillRate(f, t3, v3, v6, s2, out details);
                    }
                    catch (Exception ex)
                    {
                        // A failure keeps the point with FillRate 0 and its message, and it is
                        // still added to the run below.
                        dp.Errors = ex.Message;
                        run.Errors += 1;
                    }
                    finally { sw3.Stop(); sw3.Reset(); }
                    run.DataPoints3D.Add(dp);
                }
            }
        }
    }

    public class TestDots : TestBase
    {
        /// <summary>
        /// Checks two dot-rendering behaviours, each by probing pixels of a 512 x 512 target, then
        /// times 10000 textured dots. The first check is a plain-colour dot's edge, the second a
        /// textured dot. Results go into the summary's DotColor, DotTexture and FillRateDots.
        /// </summary>
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            const int renderTargetSize = 512;
            const int textureSize = 256;
            // The fourth vertex component carries the dot size: 32 for the single probe dot and
            // pixelCount = 10 for each benchmark dot.
            int dotTextureMagnitude = 32;
            int problemSize = 10000;
            float pixelCount = 10;
            int waitTimeMs = 300;
            using (ITexture2D renderTarget = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(renderTargetSize, renderTargetSize, PixelType.ARGB), 1))
            using (ITexture2D texture = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(textureSize, textureSize, PixelType.ARGB), 0))
            using (var posV = _graphicsProvider.CreateVertexList4D(DrawingType.Dots))
            using (var texV = _graphicsProvider.CreateVertexList4D(DrawingType.Dots))
            {
                var ptSys = new Meltavex.PACS.Graphics.TestPatterns.CirclePattern(new PixelRegion(textureSize, textureSize, PixelType.ARGB));
                var ps = texture.LockForWriting(); ptSys.Fill(ps); texture.UnlockAll();

                // One dot at the origin, which the identity transforms map to the target's centre,
                // pixel 256.
                texV.AddVertex(new Vector4(0, 0, 0, dotTextureMagnitude));

                // Random positions on both axes; the benchmark draws all 10000 dots in one call.
                for (int i = 0; i < problemSize; ++i) posV.AddVertex(new Vector4(Util.Rand1_1, Util.Rand1_1, 0, pixelCount));

                var r = _graphicsProvider.GetRenderer(renderTarget);
                DotParams param = new DotParams();
                param.Renderer.WorldTransform = Matrix.Identity;
                param.Renderer.ViewTransform = Matrix.Identity;
                param.Renderer.ProjectionTransform = Matrix.Identity;
                param.Color = PixelValue.Red;
                param.Vertices4D = texV;
                r.BeginScene();
                r.Clear(PixelValue.Black);
                r.Draw(param);
                r.EndScene();
                r.RestoreRenderTarget();

                DrawTextureToScreen(renderTarget, waitTimeMs);

                var ptest = renderTarget.LockForReading(0);
                // The probes sit 12.8 and 19.2 pixels before the centre: (int)(256 - 12.8) = 243
                // and (int)(256 - 19.2) = 236. With a 32-pixel dot spanning about 240 to 272, 243
                // falls inside and 236 outside.
                int vgtri = (int)(renderTargetSize / 2f - dotTextureMagnitude * 0.4f);
                int vgtri2 = (int)(renderTargetSize / 2f - dotTextureMagnitude * 0.6f);
                PixelValue ret, ret2;
                ptest.GetPixelValue(vgtri, vgtri, out ret);
                ptest.GetPixelValue(vgtri2, vgtri2, out ret2);
                // if fragments are rejected properly, R == 1, G==0
                if (ret2.R < 0.01f && ret.R > 0.99f && ret.G < 0.01f) summary.DotColor = true;
                renderTarget.UnlockAll();

                // RestoreRenderTarget above switched the target back, so renderTarget must be
                // rebound before the next scene.
                r.SetRenderTarget(renderTarget);
                param = new DotParams();
                param.Renderer.WorldTransform = Matrix.Identity;
                param.Renderer.ViewTransform = Matrix.Identity;
                param.Renderer.ProjectionTransform = Matrix.Identity;
                param.Color = PixelValue.Red;
                // Same dot, now textured with the circle pattern in place of the flat colour.
                param.Image = texture;
                param.Vertices4D = texV;
                r.BeginScene();
                r.Clear(PixelValue.Black);
                r.Draw(param);
                r.EndScene();
                r.RestoreRenderTarget();

                DrawTextureToScreen(renderTarget, waitTimeMs);

                var ptest2 = renderTarget.LockForReading(0);
                // On-axis probe at (256, 243) must be red and the diagonal probe at (243, 243),
                // about 18 pixels from the centre, must be dark. So the textured dot must not
                // cover its full square.
                ptest2.GetPixelValue(renderTargetSize / 2, vgtri, out ret);
                ptest2.GetPixelValue(vgtri, vgtri, out ret2);
                if (ret2.R < 0.01f && ret.R > 0.99f) summary.DotTexture = true;
                renderTarget.UnlockAll();

                // The fill-rate pass reuses the textured params from the second check and only
                // swaps in the 10000 dot positions.
                r.SetRenderTarget(renderTarget);

                // Test fillrate
                r.BeginScene();
                r.Clear(PixelValue.Black);
                var sw2 = new System.Diagnostics.Stopwatch();
                r.Flush(true);
                sw2.Start();
                param.Vertices4D = posV;
                r.Draw(param);
                r.Flush(true);
                sw2.Stop();
                // for dots this is not equal to fillrate, since fragments can be culled if off-screen. 
                summary.FillRateDots = (float)(problemSize * pixelCount * pixelCount * (float)System.Diagnostics.Stopwatch.Frequency / sw2.ElapsedTicks / 1e9f);

                r.EndScene();
                r.RestoreRenderTarget();

                DrawTextureToScreen(renderTarget, waitTimeMs);
            }
        }
    }

    public class TestEffect3DFlags : TestBase
    {
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            // A tiny 2 x 2 x 2 volume: this stage tests whether each flag combination draws at
            // all, not its speed.
            var tfRegion3 = new PixelRegion(2, 2, 2, PixelType.ARGB);
            using (var s = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(_defaultSize, _defaultSize, PixelType.ARGB), 1))
            using (var t3 = _graphicsProvider.CreateSingleTexture3D(tfRegion3, 1))
            using (IVertexList3D v3 = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
            using (IVertexList6D v6 = _graphicsProvider.CreateVertexList6D(DrawingType.TriangleList))
            {
                // Gradient from opaque red at (0,0,0) to blue with 0.25 alpha at (1,1,0), so both
                // colour and alpha vary across the volume.
                var pat = new TestPatterns.GradientPattern3D(tfRegion3, new Vector3(0, 0, 0), PixelValue.FromFloat(1, 0, 0, 1), new Vector3(1, 1, 0), PixelValue.FromFloat(0, 0, 1, 0.25f));
                pat.Fill(t3.LockForWriting());
                t3.UnlockAll();

                // A single triangle is enough to exercise each shader path.
                v3.AddVertex(new Vector3(0, 0, 0)); v3.AddVertex(new Vector3(1, 1, 0)); v3.AddVertex(new Vector3(1, 0, 0));
                // Each 6D vertex pairs a position with a texture coordinate: positions
                // (0,0),(0,1),(1,1) map to coordinates (0,0),(1,1),(1,0).
                v6.AddVertex(new Vertex6(new Vector3(0, 0, 0), new Vector3(0, 0, 0)));
                v6.AddVertex(new Vertex6(new Vector3(0, 1, 0), new Vector3(1, 1, 0)));
                v6.AddVertex(new Vertex6(new Vector3(1, 1, 0), new Vector3(1, 0, 0)));

                // None plus every pair of enum values, as built in GetAllEffectCombinations.
                var flags = GetAllEffectCombinations();

                int i = 0;
                foreach (var f in flags)
                {
                    bool exception = false;
                    // A fresh renderer per combination; the finally block ends its scene and
                    // restores the target whichever way the draw went.
                    var r = _graphicsProvider.GetRenderer(s);
                    try
                    {
                        r.BeginScene();
                        var param = new Texture3DParams();
                        param.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
                        param.Renderer.ViewTransform = Matrix.Identity;
                        param.Renderer.ProjectionTransform = Matrix.Identity;
                        param.OverrideFlags = f;
                        this.SetupEffect(f, param);
                        param.Volume.Slope = 1f;
                        param.Volume.Intercept = 0f;
                        param.Volume.Texture = t3;
                        param.Blending.BlendingTechnique = BlendingTechnique.None;
                        param.PlaneCount = 1;
                        param.AlphaMultiplier = 1f;
                        param.Volume.MagFilter = FilteringTechnique.Linear;
                        // Same 6D-versus-3D choice as ComputeFillRate, driven by TextureCoord.
                        if ((f & EffectTechnique3D.TextureCoord) != 0) param.Vertices6D = v6;
                        else param.Vertices3D = v3;
                        r.Draw(param);
                    }
                    catch (Exception ex)
                    {
                        // Only failed combinations produce a data point; successful draws add
                        // nothing to the run.
                        var dp = new RawDataPoint(f, t3.PixelRegion.Width, t3.PixelRegion.Height, t3.PixelRegion.Depth, 0);
                        dp.Errors = ex.ToString();
                        summary.TotalErrors += 1;
                        run.Errors += 1;
                        run.DataPoints3D.Add(dp);
                        exception = true;
                    }
                    finally { r.EndScene(); r.RestoreRenderTarget(); }
                    // A failed combination shows a red screen in place of the surface.
                    DrawTextureToScreen(exception ? null : s, 0);
                    _progressTracker.ReportProgress(f.ToString(), (i++ / (float)flags.Count));
                }
            }
        }
    }

    public class TestPlaneSpacing : TestBase
    {
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            var g = new BenchmarkGraph();
            summary.Graphs.Add(g);
            g.Title = "Plane Spacing Fillrate: " + summary.ShortName;
            g.XAxis = "Spacing";
            g.YAxis = "Fillrate (GP/s)";
            // The surface and the volume are both 256 on a side in this stage.
            int szy = 256;
            // Progress denominator matching the roughly fifteen spacing steps from 0.2 to 3.
            float j = 15;
            int i = 0;
            var f2 = EffectTechnique3D.None;
            // Spacing d scales the slice step d/256. d = 0.2 gives about 1281 slices and d = 3
            // about 86. Float accumulation decides whether the last step near 3 runs.
            for (float d = 0.2f; d <= 3f; d += 0.2f)
            {
                using (var s = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(szy, szy, PixelType.ARGB), 1))
                using (IVertexList3D v3 = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
                {

                    // A new surface and vertex list are built for each spacing, so each
                    // measurement has only its own slices.
                    for (float z = 0; z <= 1f; z += d / szy)
                    {
                        v3.AddVertex(new Vector3(0, 0, z)); v3.AddVertex(new Vector3(0, 1, z)); v3.AddVertex(new Vector3(1, 1, z));
                        v3.AddVertex(new Vector3(0, 0, z)); v3.AddVertex(new Vector3(1, 1, z)); v3.AddVertex(new Vector3(1, 0, z));
                    }
                    _progressTracker.ReportProgress(string.Format("Size Square: {0}, Spacing: {1}", szy, d), i++ / j);
                    var dp = new RawDataPoint(f2, szy, szy, szy, 0);

                    // A 256^3 volume of one uniform value, so the rate depends on slice count and
                    // spacing rather than content.
                    var region = new PixelRegion(szy, szy, szy, PixelType.UnsignedShort);
                    try
                    {
                        using (var tex = _graphicsProvider.CreateSingleTexture3D(region, 1))
                        {
                            new TestPatterns.UniformPattern(region, PixelValue.FromFloat(0.5f)).Fill(tex.LockForWriting());
                            tex.UnlockAll();
                            List<RawDataPoint> details;
                            // No 6D list is passed: with no flags set, ComputeFillRate uses the 3D
                            // list only.
                            dp.FillRate = ComputeFillRate(f2, tex, v3, null, s, 20, out details);
                            DrawTextureToScreen(s, 0);
                            g.AddPoint("None", d, dp.FillRate);
                        }
                    }
                    catch (Exception ex) { dp.FillRate = 0f; dp.Errors = ex.ToString(); run.Errors += 1; }
                    // The point is added whether or not the measurement succeeded; on failure it
                    // carries FillRate 0 and the exception text.
                    run.DataPoints3D.Add(dp);

                }
            }
        }
    }
}
