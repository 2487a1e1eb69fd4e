/*
 * Measures 2D fillrate against source texture size. For each square size it fills a checkerboard
 * source, draws it onto a fixed default-size destination, records a RawDataPoint2D and plots
 * fillrate against size.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Benchmark {
	public class Test2DTextureSize : TestBase {
		public override void Run(BenchmarkSummary summary, BenchmarkStageRun run) {
			var graph = new BenchmarkGraph();
			summary.Graphs.Add(graph);
			graph.Title = "2D Texture Size: " + summary.ShortName;
			graph.XAxis = "Texture Size";
			graph.YAxis = "Fillrate (GP/s)";
			// run test
			const int totalStages = 7;
			// Seven stages double the size from 32, so the sizes are 32, 64, 128, 256, 512, 1024
			// and 2048.
			float stageCount = totalStages;
			int stageComplete = 0;
			var technique = EffectTechnique2D.None;

			// list of rendering textures to use
			for (int size = 32, stage = 0; stage < stageCount; size *= 2, stage++) {
				// setup rendering
				using (var destTexture = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(_defaultSize, _defaultSize, PixelType.ARGB), 1))
				using (var srcTexture = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(size, size, PixelType.ARGB), 1)) {
					// Progress uses the count before it is incremented, so it reports 0/7 through
					// 6/7 of the current stage.
					_progressTracker.ReportProgress(string.Format("Texture: {0}, Texture Size: {1}", technique, size), (stageComplete++) / stageCount);

					var dataPoint = new RawDataPoint2D(technique, size, size, 0, null);

					var region = new PixelRegion(size, size, PixelType.UnsignedShort);
					try {
						var pattern = new Meltavex.PACS.Graphics.TestPatterns.CheckerboardPattern(region, PixelValue.Blue, PixelValue.Green);
						pattern.Fill(srcTexture.LockForWriting());
						srcTexture.UnlockAll();

						List<RawDataPoint2D> debug;
						dataPoint.FillRate = ComputeFillRate2D(technique, _graphicsProvider.UnitRectangle, srcTexture, destTexture, out debug);

						// wait for work to finish, and verify output
						DrawTextureToScreen(destTexture, 1000);

						graph.AddPoint("None", size, dataPoint.FillRate);
					} catch (Exception ex) {
						dataPoint.FillRate = 0;
						dataPoint.Errors = ex.ToString() + "";
						run.Errors++;
					}
					// The point is added whether or not measuring succeeded, so each size yields
					// exactly one data point, with fillrate 0 and the exception text on failure.
					run.DataPoints2D.Add(dataPoint);
				}
			}
		}
	}
}
