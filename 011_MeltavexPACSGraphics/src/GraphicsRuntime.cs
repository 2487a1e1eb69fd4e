/*
 * Holds process-wide graphics state in static members. It keeps a running count of allocated
 * bytes, adjusted under a lock and clamped at zero, next to a caller-set video memory figure in
 * megabytes. StartBenchmark runs one fill-rate benchmark synchronously and stores its results.
 * GetTotalPixelsEstimation then turns those results into a pixel budget and scales it down when
 * free video memory is low; it returns 0 until a benchmark has been stored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Benchmark;

namespace Meltavex.PACS.Graphics
{
	public static class GraphicsRuntime
	{
		static object synchro = new object();
		static long usedBytes = 0;
		static uint initialVideoMemory = 0;
		static Action<int> _progressUpdate;
		static BenchmarkTest benchmark = null;

		public static long UsedBytes {
			get {
				return usedBytes;
			}
		}

		/// <summary>
		/// Integer division truncates, e.g. 3,000,000 bytes gives 3,000,000 / 1024 = 2929, then
		/// 2929 / 1024 = 2 MB.
		/// </summary>
		public static uint UsedMBytes {
			get {
				return (uint)(usedBytes / 1024 / 1024);
			}
		}

		public static uint InitialVideoMemory {
			get {
				return initialVideoMemory;
			}
			set {
				initialVideoMemory = value;
			}
		}

		/// <summary>
		/// InitialVideoMemory is compared in the same megabyte units that UsedMBytes returns.
		/// </summary>
		public static uint FreeVideoMemory {
			get {
				return InitialVideoMemory - UsedMBytes;
			}
		}

		public static BenchmarkTest Benchmark {
			get {
				return benchmark;
			}
			set {
				benchmark = value;
			}
		}

		/// <summary>
		/// Only benchmark data points whose X equals this value are used in
		/// GetTotalPixelsEstimation.
		/// </summary>
		public static int BenchmarkTextureSize = 256;
		public static int BenchmarkExpiration = 30;

		public static bool RunningMono {
			get {
				if (!_runningMono.HasValue)
					_runningMono = Type.GetType("Mono.Runtime") != null;
				return _runningMono.Value;
			}
		}
		static bool? _runningMono = true;

		/// <summary>
		/// A negative delta releases bytes. The result is clamped at zero, e.g. 100 used plus a
		/// delta of -150 leaves 0, not -50.
		/// </summary>
		public static void AdjustUsedBytes(long delta) {
			lock (synchro) {
				usedBytes += delta;
				usedBytes = Math.Max(0, usedBytes);
			}
		}

		/// <summary>
		/// Returns at once if a benchmark is already stored, so it runs at most once unless
		/// Benchmark is set back to null. It builds one test with one stage and one run, which is
		/// why GetTotalPixelsEstimation reads index 0 of each, and it blocks the calling thread
		/// until the stage finishes.
		/// </summary>
		public static void StartBenchmark(IGraphicsProvider gfxProvider, Action<int> progressUpdate) {
			if (Benchmark != null)
				return;
			
			_progressUpdate = progressUpdate;
			Stopwatch sw = new Stopwatch();
			BenchmarkTest test = new BenchmarkTest();
			TestCustom3DFillrate stage = new TestCustom3DFillrate();
			BenchmarkStageRun run = new BenchmarkStageRun();
			BenchmarkRunner.SetComputerInfo(test);
			test.BenchmarkStages.Add(stage);

			run.GraphicsCardName = gfxProvider.WrapperName;
			run.RendererName = gfxProvider.GetType().AssemblyQualifiedName;
			stage.StageRuns.Add(run);
			
			var tracker = new BenchmarkProgressTracker();
			tracker.ProgressChanged += tracker_ProgressChanged;
			stage.Initialize(gfxProvider, IntPtr.Zero, tracker);
			
			sw.Start();
			stage.Run(null, run);
			sw.Stop();
			// Converts Stopwatch ticks to seconds by dividing by the tick frequency.
			run.Seconds = (float)sw.ElapsedTicks / (float)System.Diagnostics.Stopwatch.Frequency;

			if (stage != null)
				stage.Dispose();

			// The test is published only after the run has finished, so other code never sees a
			// partly filled benchmark.
			Benchmark = test;
			tracker.ProgressChanged -= tracker_ProgressChanged;
		}

		/// <summary>
		/// Forwards the percentage, then pumps the Windows message queue so the UI keeps responding
		/// while the benchmark runs on the same thread.
		/// </summary>
		static void tracker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
			_progressUpdate(e.ProgressPercentage);
			Application.DoEvents();
		}

		/// <summary>
		/// The Colorize point's fill rate sets the base time per pixel; each accepted texture point
		/// adds how much slower it is than that base. Example: colorize rate 2 and one texture rate
		/// 1 gives 0.5 + (1 - 0.5) = 1.0, so 1 / 1.0 * 1e9 * 0.25 = 250,000,000 pixels. That is cut
		/// to 60% below 128 MB of free memory and to 80% below 256 MB. Without a positive Colorize
		/// rate the result is 0.
		/// </summary>
		public static ulong GetTotalPixelsEstimation(EffectTechnique3D tech) {
			ulong totalPixels = 0uL;
			if (Benchmark != null) {
				float colorizeFillRate = 0;
				List<float> textureFillRates = new List<float>();
				foreach (RawDataPoint point in Benchmark.BenchmarkStages[0].StageRuns[0].DataPoints3D) {
					if (point.X == BenchmarkTextureSize && String.IsNullOrEmpty(point.Errors)) {
						if (point.Flags == EffectTechnique3D.Colorize)
							colorizeFillRate = point.FillRate;
						else if (!(((tech | EffectTechnique3D.Blend) & point.Flags) != point.Flags)) // Force Blend because it seems to perform somewhat better
							textureFillRates.Add(point.FillRate);
					}
				}
				if (colorizeFillRate > 0) {
					double totalFillrateInSeconds = 1f / colorizeFillRate;
					double timePerPointInSeconds = totalFillrateInSeconds;
					foreach (float fillRate in textureFillRates) {
						if (fillRate > 0)
							timePerPointInSeconds += (1f / fillRate) - totalFillrateInSeconds;
					}
					float percentageMultiplier = 0.25f;
					totalPixels = (ulong)(1.0 / timePerPointInSeconds * 1e9 * percentageMultiplier);
					if (FreeVideoMemory < 128)
						totalPixels = (ulong)(totalPixels * 0.6);
					else if (FreeVideoMemory < 256)
						totalPixels = (ulong)(totalPixels * 0.8);
				}
			}

			return totalPixels;
		}

		/// <summary>
		/// True only when all the bits in flagsToCheck are set in flags.
		/// </summary>
		static bool BitsSet(EffectTechnique3D flags, EffectTechnique3D flagsToCheck) {
			return (flags & flagsToCheck) == flagsToCheck;
		}
	}
}
