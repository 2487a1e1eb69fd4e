/*
 * Measures 3D fillrate over a grid of source texture dimensions, where width, height and depth
 * each take every multiple of 256 up to 512, giving 8 combinations. One 400×400 target and one
 * stack of quad slices are shared by all combinations. Each combination gets its own 3D texture,
 * filled uniformly with PixelValue.FromFloat(.5f).
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Benchmark {
	public class TestAsymetricTextureSize3Axis : TestBase {
		public override void Run(BenchmarkSummary summary, BenchmarkStageRun run) {
			// input texture size
			int inW = 400;
			int inH = 400;
			int inT = 400;
			// sample steps
			int sampleStep = 256;
			int sampleMax = 512;
			// outer loops
			float outerCount = ((sampleMax * sampleMax * sampleMax) / (sampleStep * sampleStep * sampleStep));
			int stageCount = 0;

			// destination
			using (var dstTexture = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(inW, inH, PixelType.ARGB), 1))
			using (var vertexList = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList)) {
				// vertex slices
				for (float fa = 0; fa <= 1; fa += 1f / inT) {
					// Each slice is two triangles at depth fa, with fa stepping by 1/400, so about
					// 401 slices span z from 0 to 1.
					vertexList.AddVertex(new Vector3(0, 0, fa));
					vertexList.AddVertex(new Vector3(0, 1, fa));
					vertexList.AddVertex(new Vector3(1, 1, fa));

					vertexList.AddVertex(new Vector3(0, 0, fa));
					vertexList.AddVertex(new Vector3(1, 1, fa));
					vertexList.AddVertex(new Vector3(1, 0, fa));
				}
				for (int w = sampleStep; w <= sampleMax; w += sampleStep) {
					for (int h = sampleStep; h <= sampleMax; h += sampleStep) {
						for (int d = sampleStep; d <= sampleMax; d += sampleStep) {
							_progressTracker.ReportProgress(string.Format("{0}, {1}, {2}", w, h, d), (stageCount++) / outerCount);
							EffectTechnique3D technique = EffectTechnique3D.None;
							var region = new PixelRegion(w, h, d, PixelType.UnsignedShort);
							var dataPoint = new RawDataPoint(technique, w, h, d, 0, null);
							try {
								// source texture
								using (var texture = _graphicsProvider.CreateSingleTexture3D(region, 1)) {
									var pattern = new UniformPattern(region, PixelValue.FromFloat(.5f));
									pattern.Fill(texture.LockForWriting());
									texture.UnlockAll();

									// draw
									List<RawDataPoint> debug;
									dataPoint.FillRate = ComputeFillRate(technique, texture, vertexList, null, dstTexture, out debug);
									DrawTextureToScreen(dstTexture, 0);
								}
							} catch (Exception ex) {
								// On failure the data point keeps fillrate 0 and the exception
								// text, and it is still added below.
								dataPoint.FillRate = 0;
								dataPoint.Errors = ex.ToString() + "";
								run.Errors++;
							}
							run.DataPoints3D.Add(dataPoint);
						}
					}
				}
			}
		}
	}
}
