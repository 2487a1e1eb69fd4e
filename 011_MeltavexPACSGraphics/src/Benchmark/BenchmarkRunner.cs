/*
 * Runs every enabled benchmark stage for each selected pair of renderer and graphics card, and
 * records the results in the BenchmarkTest it is given. StartBenchmark first stamps the test with
 * machine details. Then, for each pair whose card has an attached display, it may open a window on
 * screen, builds a graphics provider, times each stage, and adds one BenchmarkSummary per pair and
 * one BenchmarkStageRun per stage. A shared progress tracker gives each stage a share of the
 * pair's progress, and the tracker's events are passed on through ProgressChanged. At the end, the
 * renderer with the highest 3D fill rate becomes ChosenRenderer.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Hardware;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Benchmark
{
    public class BenchmarkRunner
    {
        /// <summary>
        /// StartBenchmark replaces this with a sized tracker on every call. Stages receive it
        /// through Initialize and report their progress within their own share.
        /// </summary>
        private BenchmarkProgressTracker _progressTracker = new BenchmarkProgressTracker();

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises ProgressChanged with this runner as sender; if there are no subscribers, the
        /// event is dropped.
        /// </summary>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }
        }

        private static readonly string Version = "1.1";
        /// <summary>
        /// Returns the object it was given, now filled in: one summary for each pair that was
        /// started, plus the name of the fastest renderer.
        /// </summary>
        public BenchmarkTest StartBenchmark(BenchmarkTest bmtest)
        {
            IGraphicsProvider graphicsProvider = null;
            IntPtr handle = IntPtr.Zero;
            
            // Get a list of cards/renderers/screens
            SetComputerInfo(bmtest);
            bmtest.Computer.GetTotalCards();

            RendererLibrary fastestRenderer = null;
            float fastestFillRate = Single.MinValue;
            // The tracker is sized to one run for each listed card and renderer combination.
            _progressTracker = new BenchmarkProgressTracker(bmtest.BenchmarkCards.Count * bmtest.BenchmarkRenderers.Count);
            _progressTracker.ProgressChanged += _benchmarkRunner_ProgressChanged;

            // Renderers form the outer loop and cards the inner one. A null BenchmarkRenderers or
            // BenchmarkCards list selects every renderer or every card.
            foreach (RendererLibrary renderer in bmtest.Computer.Renderers)
            {
                if ((bmtest.BenchmarkRenderers == null) || bmtest.BenchmarkRenderers.Contains(renderer.Name))
                {
                    foreach (GraphicsCard card in bmtest.Computer.GraphicsCards)
                    {
                        if ((bmtest.BenchmarkCards == null) || bmtest.BenchmarkCards.Contains(card.Id))
                        {
                            // A card is tested only if it has an attached display. The provider is
                            // built for the first attached display, and cards without one are
                            // skipped with no record.
                            Display display = card.Displays.Where((display2) => (display2.Attached)).FirstOrDefault();
                            if (display != null)
                            {
                                _progressTracker.StartRun(String.Format("{0} with {1}", renderer.Name, card.Name));
                                // handle is IntPtr.Zero when the test runs off screen. The
                                // returned window must be disposed in the finally block below.
                                SplashControl showHandle = SetShowHandle(bmtest, card, out handle);
                                try
                                {
                                    BenchmarkSummary summary = new BenchmarkSummary();
                                    // The summary is added before any stage runs, so a pair that
                                    // fails partway still leaves its partial summary in the
                                    // results.
                                    bmtest.BenchmarkResults.Add(summary);
                                    summary.RendererName = renderer.Name;
                                    summary.GraphicsCardName = card.Name;

                                    graphicsProvider = RendererLibrary.ConstructGraphicsProvider(renderer.Name, display.Id, bmtest.SoftwareRendering);


                                    // This sum of the enabled stages' durations turns each
                                    // duration into a fraction of the pair's progress. With the
                                    // InitStages defaults the total is 24.1, so "2D Fillrate" gets
                                    // 2.0 / 24.1 ≈ 0.083.
                                    float totalStageDurations = 0;
                                    int totalStages = 0;
                                    foreach (BenchmarkStage stage in bmtest.BenchmarkStages)
                                    {
                                        if (stage.Enabled)
                                        {
                                            totalStageDurations += stage.RelativeDuration;
                                            totalStages++;
                                        }
                                    }
                                    // RelativeDuration is not serialized, so a test read back from
                                    // XML has every duration at zero. In that case each enabled
                                    // stage is given a duration of 1 so that progress still
                                    // advances.
                                    if (totalStageDurations == 0 && totalStages > 0)
                                    {
                                        totalStageDurations = 1;
                                        foreach (BenchmarkStage stage in bmtest.BenchmarkStages)
                                        {
                                            if (stage.Enabled)
                                            {
                                                stage.RelativeDuration = 1;
                                            }
                                        }
                                    }
                                    foreach (BenchmarkStage stage in bmtest.BenchmarkStages)
                                    {
                                        if (stage.Enabled)
                                        {
                                            // Each stage's measured time covers its Initialize and
                                            // Dispose calls as well as Run.
                                            Stopwatch stopwatch = new Stopwatch();
                                            stopwatch.Start();
                                            _progressTracker.StartStage(stage.Name, stage.RelativeDuration / totalStageDurations);
                                            BenchmarkStageRun run = new BenchmarkStageRun();
                                            stage.StageRuns.Add(run);
                                            run.GraphicsCardName = card.Name;
                                            run.RendererName = renderer.Name;
                                            // Only TestBase stages get the provider, the window
                                            // handle and the tracker. Other stages receive just
                                            // the summary and the run record.
                                            if (stage is TestBase)
                                            {
                                                (stage as TestBase).Initialize(graphicsProvider, handle, _progressTracker);
                                            }

                                            stage.Run(summary, run);

                                            if (stage is IDisposable)
                                            {
                                                (stage as IDisposable).Dispose();
                                            }

                                            stopwatch.Stop();
                                            
                                            // ElapsedTicks counts Stopwatch ticks, so dividing by
                                            // Stopwatch.Frequency gives seconds. For example,
                                            // 3,000,000 ticks at a frequency of 10,000,000 is 0.3
                                            // s.
                                            run.Seconds = ((float)stopwatch.ElapsedTicks) / Stopwatch.Frequency;
                                            summary.TotalSeconds += run.Seconds;
                                        }
                                    }

                                    // fastestFillRate starts at Single.MinValue, so the first pair
                                    // to finish always takes the lead. The comparison is strict,
                                    // so a later pair with an equal fill rate does not replace an
                                    // earlier one.
                                    if (summary.FillRate3D > fastestFillRate)
                                    {
                                        fastestFillRate = summary.FillRate3D;
                                        fastestRenderer = renderer;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                finally
                                {
                                    // An exception in any stage is caught and ignored, and the
                                    // loop moves on to the next card. This block still disposes
                                    // the provider and sets it to null, so the next pair starts
                                    // without a stale reference.
                                    if (graphicsProvider != null)
                                    {
                                        graphicsProvider.Dispose();
                                        graphicsProvider = null;
                                    }
                                    if (showHandle != null)
                                    {
                                        showHandle.Dispose();
                                    }
                                }
                            }

                        }
                    }
                }
            }
            // If no pair finished, ChosenRenderer keeps whatever value it had before.
            if (fastestRenderer != null)
            {
                bmtest.ChosenRenderer = fastestRenderer.Name;
            }
            return bmtest;
        }

        /// <summary>
        /// Records the run time, this runner's version, the current user name and a Computer
        /// snapshot taken with the test's SoftwareRendering setting. StartBenchmark relies on this
        /// snapshot for its card and renderer lists.
        /// </summary>
        public static void SetComputerInfo(BenchmarkTest bmtest)
        {
            bmtest.RunAt = DateTime.Now;
            bmtest.Ver = Version;
            bmtest.User = System.Environment.UserName;
            bmtest.Computer = Computer.FromRuntime(true, bmtest.SoftwareRendering);
        }

        /// <summary>
        /// Private helper method displays the work area of the 
        /// card and creates a handle for drawing. This is 
        /// necessary for several of the benchmark tests. As 
        /// a side effect "handle" is set to IntPtr.Zero or
        /// another usable value.
        /// </summary>
        private SplashControl SetShowHandle(BenchmarkTest bmtest, GraphicsCard card, out IntPtr handle)
        {
            SplashControl showHandle = null;
            if (bmtest.OnScreen)
            {
                // Centres a 512x512 window on the working area of the card's first display. For a
                // working area at (0,0) of size 1920x1080, left is 960 - 256 = 704 and top is 540
                // - 256 = 284.
                System.Drawing.Rectangle workAreaToUse = card.Displays[0].GetScreen().WorkingArea;
                int width = 512;
                int height = 512;
                int nLeft = workAreaToUse.Location.X + workAreaToUse.Width / 2 - width / 2;
                int nTop = workAreaToUse.Location.Y + workAreaToUse.Height / 2 - height / 2;

                showHandle = new SplashControl();
                showHandle.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                showHandle.SetBounds(nLeft, nTop, width, height);
                showHandle.Show();
                // Polls in 100 ms steps until the form has a native handle, because that handle is
                // what gets passed to the stages.
                while (!showHandle.IsHandleCreated)
                {
                    System.Threading.Thread.Sleep(100);
                }
                handle = showHandle.Handle;
            }
            else
            {
                handle = IntPtr.Zero;
            }
            return showHandle;
        }

        /// <summary>
        /// Passes tracker events on to this runner's own subscribers, with the runner as sender.
        /// </summary>
        void _benchmarkRunner_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.OnProgressChanged(e);
        }
    }
}
