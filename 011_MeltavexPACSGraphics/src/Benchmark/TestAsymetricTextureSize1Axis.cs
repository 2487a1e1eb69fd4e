/*
 * Measures 3D texture fillrate while growing one axis at a time. For each of X, Y and Z, that axis
 * steps from 128 to 1024 in steps of 128 while the other two stay at the default size. Each step
 * builds a new 3D texture, a stack of quads at evenly spaced depths in two vertex formats, and a
 * default-size 2D target. It then records a RawDataPoint and plots fillrate under that axis's
 * series.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Benchmark {
	public class TestAsymetricTextureSize1Axis : TestBase {
		public override void Run(BenchmarkSummary summary, BenchmarkStageRun run) {
			int progressCount = 0;
			var techs = Enum.GetValues(typeof(EffectTechnique3D));
			int textureSize = _defaultSize;
			// chart
			var graph = new BenchmarkGraph();
			summary.Graphs.Add(graph);
			graph.Title = "Texture Size by Axis: " + summary.ShortName;
			graph.XAxis = "Size (pixels)";
			graph.YAxis = "Fillrate (MP/s)";
			graph.XInterval = 512;
			graph.XMax = 1024;

			char axis = ' ';
			for (int ta = 0; ta < 3; ta++) {
				if (ta == 0) {
					axis = 'X';
				} else if (ta == 1) {
					axis = 'Y';
				} else {
					axis = 'Z';
				}
				// step through texture sizes
				for (int size = 128; size <= 1024; size += 128) {
					// Exactly one of w, h and d takes the stepped size; e.g. axis Y at size 384
					// gives w = default, h = 384, d = default.
					int w = axis.Equals('X') ? size : textureSize;
					int h = axis.Equals('Y') ? size : textureSize;
					int d = axis.Equals('Z') ? size : textureSize;
					// Failures while creating the texture, target or vertex lists fall to the
					// outer catch, so that size gets no data point, no graph point and no error
					// count.
					try {
						var region = new PixelRegion(w, h, d, PixelType.UnsignedShort);
						using (var dstTex = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(textureSize, textureSize, PixelType.ARGB), 1))
						using (var texture = _graphicsProvider.CreateSingleTexture3D(region, 1))
						using (var vertexList = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
						using (var vertexList6D = _graphicsProvider.CreateVertexList6D(DrawingType.TriangleList)) {
							// Each slice is one quad of two triangles at depth fa, with fa
							// stepping by 1/textureSize from 0 to 1, giving about textureSize + 1
							// slices.
							for (float fa = 0; fa <= 1; fa += 1f / textureSize) {
								vertexList.AddVertex(new Vector3(0, 0, fa));
								vertexList.AddVertex(new Vector3(0, 1, fa));
								vertexList.AddVertex(new Vector3(1, 1, fa));

								vertexList.AddVertex(new Vector3(0, 0, fa));
								vertexList.AddVertex(new Vector3(1, 1, fa));
								vertexList.AddVertex(new Vector3(1, 0, fa));

								vertexList6D.AddVertex(new Vertex6(0, 0, fa));
								vertexList6D.AddVertex(new Vertex6(0, 1, fa));
								vertexList6D.AddVertex(new Vertex6(1, 1, fa));

								vertexList6D.AddVertex(new Vertex6(0, 0, fa));
								vertexList6D.AddVertex(new Vertex6(1, 1, fa));
								vertexList6D.AddVertex(new Vertex6(1, 0, fa));
							}

							var technique = EffectTechnique3D.None;
							_progressTracker.ReportProgress(technique.ToString(), (progressCount++) / (15f * techs.Length));

							var dataPoint = new RawDataPoint(technique, texture.PixelRegion.Width, texture.PixelRegion.Height, texture.PixelRegion.Depth, 0, null);
							// render
							try {
								List<RawDataPoint> debug;
								dataPoint.FillRate = ComputeFillRate(technique, texture, vertexList, vertexList6D, dstTex, out debug);
								// wait for work to finish, and verify output
								DrawTextureToScreen(dstTex, 100);
							} catch (Exception ex) {
								dataPoint.Errors = ex.ToString() + "";
								run.Errors++;
							}

							// This point is recorded and plotted even when measuring failed, with
							// the exception text kept in Errors.
							run.DataPoints3D.Add(dataPoint);
							graph.AddPoint(string.Format("{0}-Axis", axis), size, dataPoint.FillRate);
						}
					} catch { }
				}
			}
		}
	}
}
