/*
 * Measures 2D fillrate by copying a checkerboard source texture onto a destination texture of the
 * same size with no effect technique. It stores the fillrate in the summary and plots each raw
 * sample against its sample index.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Benchmark {
	public class Test2DFillrate : TestBase {
		public override void Run(BenchmarkSummary summary, BenchmarkStageRun run) {
			var graph = new BenchmarkGraph();
			summary.Graphs.Add(graph);
			graph.Title = "2D Fillrate: " + summary.ShortName;
			graph.XAxis = "Run #";
			graph.YAxis = "Fillrate (GP/s)";
			// run test
			var technique = EffectTechnique2D.None;
			using (var destTexture = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(_defaultSize, _defaultSize, PixelType.ARGB), 1))
			using (var srcTexture = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(_defaultSize, _defaultSize, PixelType.ARGB), 1)) {
				try {
					var pattern = new Meltavex.PACS.Graphics.TestPatterns.CheckerboardPattern(srcTexture.PixelRegion, PixelValue.Blue, PixelValue.Green, 4);
					pattern.Fill(srcTexture.LockForWriting());
					srcTexture.UnlockAll();

					List<RawDataPoint2D> debug;
					// The overall result goes to summary.FillRate2D, and the raw samples returned
					// in debug become the graph series.
					summary.FillRate2D = ComputeFillRate2D(technique, _graphicsProvider.UnitRectangle, srcTexture, destTexture, 20, out debug);

					// wait for work to finish, and verify output
					DrawTextureToScreen(destTexture, 1000);

					DrawTextureToScreen(destTexture, 1000);

					run.DataPoints2D = debug;
					int n = 0;
					foreach (var dataPoint in debug) {
						graph.AddPoint("None", n++, dataPoint.FillRate);
					}
				} catch (Exception) {
					// Any exception from filling, measuring or drawing is only counted in
					// run.Errors and is otherwise discarded.
					run.Errors++;
				}
			}
		}
	}
}
