/*
 * Measures 3D fill rate against cubic texture size. For each edge length of 32, 64, 128, 256 and
 * 512, it builds a 16-bit 3D texture filled with level-of-detail test patterns, plus a stack of
 * square slices through it. It then calls ComputeFillRate once for each EffectTechnique3D value.
 * Every result is logged as a RawDataPoint on the run and plotted in the summary's graph against
 * texture size in megabytes, with one series per effect flag.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Benchmark
{
    public class TestSymetricTextureSize : TestBase
    {
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {

            Array flagList = Enum.GetValues(typeof(EffectTechnique3D));

            BenchmarkGraph g = new BenchmarkGraph();
            // The graph is attached before any measuring, so it stays in the summary even if later
            // sizes fail.
            summary.Graphs.Add(g);
            g.Title = "Texture Size: " + summary.ShortName;
            g.XAxis = "Size (MB)";
            g.YAxis = "Fillrate (GP/s)";
            g.XInterval = 32;

            int stageProgress = 0;

            for (int size = 32; size <= 512; size *= 2)
            {
                // Size in MB at 2 bytes per voxel: 32 gives 32768 × 2 / 1048576 = 0.0625 MB, and
                // 512 gives 256 MB.
                float RGBACombineSize = (((float)size * size * size) * 2) / 1024 / 1024;

                PixelRegion imageRegion = new PixelRegion(size, size, size, PixelType.UnsignedShort);
                using (ITexture2D renderTex = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(size, size, PixelType.ARGB), 1))
                using (ITexture3D tex = _graphicsProvider.CreateSingleTexture3D(imageRegion, 1))
                using (IVertexList3D v3dList = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
                using (IVertexList6D v6dList = _graphicsProvider.CreateVertexList6D(DrawingType.TriangleList))
                {
                    IPixelDestination dest = tex.LockForWriting();
                    foreach (IPixelSource pattern in TestPatternFactory.GetLodTest3DSources(8))
                    {
                        pattern.Fill(dest);
                    }

                    tex.UnlockAll();

                    // Adds one square of two triangles at each z = 0, 1/size, ..., 1. Because
                    // 1/size is a power of two, the sums are exact, so size 32 gives 33 slices and
                    // 198 vertices in each list.
                    for (float dist = 0; dist <= 1.0f; dist += 1.0f / size)
                    {
                        v3dList.AddVertex(new Vector3(0, 0, dist));
                        v3dList.AddVertex(new Vector3(0, 1, dist));
                        v3dList.AddVertex(new Vector3(1, 1, dist));
                        v3dList.AddVertex(new Vector3(0, 0, dist));
                        v3dList.AddVertex(new Vector3(1, 1, dist));
                        v3dList.AddVertex(new Vector3(1, 0, dist));

                        v6dList.AddVertex(new Vertex6(0, 0, dist));
                        v6dList.AddVertex(new Vertex6(0, 1, dist));
                        v6dList.AddVertex(new Vertex6(1, 1, dist));
                        v6dList.AddVertex(new Vertex6(0, 0, dist));
                        v6dList.AddVertex(new Vertex6(1, 1, dist));
                        v6dList.AddVertex(new Vertex6(1, 0, dist));
                    }

                    foreach (EffectTechnique3D flags in flagList)
                    {
                        // The 5 in the divisor is the number of sizes in the outer loop, so
                        // progress goes from 0 towards 1 across all sizes and flags.
                        _progressTracker.ReportProgress(flags.ToString(), (stageProgress++) / ((float)5 * flagList.Length));
                        RawDataPoint point = new RawDataPoint(flags, tex.PixelRegion.Width, tex.PixelRegion.Height, tex.PixelRegion.Depth, 0, null);

                        try
                        {
                            List<RawDataPoint> debugPoints;
                            point.FillRate = ComputeFillRate(flags, tex, v3dList, v6dList, renderTex, out debugPoints);
                            g.AddPoint(flags.ToString(), RGBACombineSize, point.FillRate);
                            DrawTextureToScreen(renderTex, 0);
                        }
                        catch (Exception ex)
                        {
                            // A failing flag keeps a fill rate of 0 and stores the exception text.
                            // Its point is still added to the run, where it shows as not passed,
                            // but the graph gets no point for it.
                            point.Errors = ex.ToString();
                            run.Errors++;
                        }

                        run.DataPoints3D.Add(point);
                    }
                }

            }
        }

    }
}
