/*
 * Measures how fast triangles are filled. It first draws one small red triangle at the centre of a
 * 512x512 target, checks the centre pixel and stores the outcome in DotColor. It then times one
 * draw of 10,000 random triangles and estimates the pixels covered by adding up their areas. The
 * resulting megapixels-per-second figure goes into the local graph's axis text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Benchmark
{
    public class TestTriangles : TestBase
    {
        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            BenchmarkGraph g = new BenchmarkGraph();
            g.Title = "Triangle 2D Fillrate";
            int totalCount = 10000;
            int step = 1000;

            using (ITexture2D renderTex = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(512, 512, PixelType.ARGB), 1))
            using (IVertexList3D v3dList = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
            using (IVertexList3D v3dList2 = _graphicsProvider.CreateVertexList3D(DrawingType.TriangleList))
            {
                // An equilateral triangle with side 0.2, centred on the origin: apex at y =
                // 0.0866, base from x = -0.1 to 0.1 at y = -0.0866.
                v3dList.AddVertex(new Vector3(0, GetHalfHeight(0.1f), 0));
                v3dList.AddVertex(new Vector3(0.1f, -GetHalfHeight(0.1f), 0));
                v3dList.AddVertex(new Vector3(-0.1f, -GetHalfHeight(0.1f), 0));

                for (int i = 0; i < totalCount; i++)
                {
                    // Each triangle gets three independently drawn vertices, so sizes and windings
                    // vary.
                    v3dList2.AddVertex(new Vector3(Util.Rand1_1, Util.Rand1_1, 0));
                    v3dList2.AddVertex(new Vector3(Util.Rand1_1, Util.Rand1_1, 0));
                    v3dList2.AddVertex(new Vector3(Util.Rand1_1, Util.Rand1_1, 0));
                }

                // Store the vertices
                List<Vector3> fromList = v3dList2.GetVertices();

                // Set up the renderer
                IRenderer renderer = _graphicsProvider.GetRenderer(renderTex);
                SimpleParams param = new SimpleParams();
                // Culling is off so that random triangles of either winding are all drawn,
                // matching the area sum, which counts both.
                param.Renderer.Culling = false;
                param.Renderer.WorldTransform = Matrix.Identity;
                param.Renderer.ViewTransform = Matrix.Identity;
                param.Renderer.ProjectionTransform = Matrix.Identity;
                param.Vertices3D = v3dList;
                param.Color = PixelValue.Red;
                renderer.BeginScene();
                renderer.Clear(PixelValue.Black);
                renderer.Draw(param);
                renderer.EndScene();
                renderer.RestoreRenderTarget();

                DrawTextureToScreen(renderTex, step);

                IPixelSource source = renderTex.LockForReading(0);
                PixelValue value;
                // Test that the pixel in the center of the main dot is red.
                int center = renderTex.PixelRegion.Height / 2;
                source.GetPixelValue(center, center, out value);
                // The centre pixel must be almost pure red in R and G; anything else, such as a
                // black pixel, records false.
                if (value.R > 0.99f && value.G < 0.01f)
                {
                    summary.DotColor = true;
                }
                else
                {
                    summary.DotColor = false;
                }

                renderTex.UnlockAll();
                renderer.SetRenderTarget(renderTex);

                renderer.BeginScene();
                renderer.Clear(PixelValue.Black);

                Stopwatch timer = new Stopwatch();
                timer.Start();
                param.Vertices3D = v3dList2;
                renderer.Draw(param);
                // The flush happens inside the timed span, so the measured time covers the flush
                // as well as the draw call.
                renderer.Flush(true);
                timer.Stop();

                renderer.EndScene();
                renderer.RestoreRenderTarget();

                DrawTextureToScreen(renderTex, step);

                // Overlapping triangles are counted once each, so this is the pixel work
                // requested, not the distinct pixels covered.
                double totalPixels = (GetTotalArea(fromList, totalCount));
                double ticks = timer.ElapsedMilliseconds;
                g.AddPoint("none", (float)ticks, (float)totalPixels);
                // For example, 20,000,000 pixels in 50 ms gives 20 / 0.05 = 400 megapixels per
                // second. ElapsedMilliseconds counts whole milliseconds.
                g.XAxis = "x-Axis = Milliseconds y-Axis = Total pixels rendered\n" + ((totalPixels / 1e6) / (ticks / 1000)) + "Megapixels/second";

            }
        }
        /// <summary>
        /// For half base h, returns sqrt((2h)² - h²) / 2 = h·√3/2, which is half the height of an
        /// equilateral triangle with side 2h. For h = 0.1 this is about 0.0866.
        /// </summary>
        private float GetHalfHeight(float halfBase)
        {
            return (float)Math.Sqrt(Math.Pow(2 * halfBase, 2) - Math.Pow(halfBase, 2)) / 2.0f;
        }

        /// <summary>
        /// Converts each vertex from -1..1 to 0..512 pixels and adds up the shoelace area of each
        /// vertex triple. For example, (-1,-1), (1,-1) and (-1,1) become (0,0), (512,0) and
        /// (0,512), with area 512 × 512 / 2 = 131,072. Expects count × 3 vertices in triangle
        /// order.
        /// </summary>
        private double GetTotalArea(List<Vector3> vertices, int count)
        {
            double total = 0;
            double area;
            double x2;
            double x3;
            double y1;
            double y2;
            double y3;


            Vector3[] vers = new Vector3[count * 3];
            vertices.CopyTo(vers);

            for (int i = 0; i < count * 3; i += 3)
            {
                double x1 = ((vers[i].X + 1) / 2) * 512;
                x2 = ((vers[i + 1].X + 1) / 2) * 512;
                x3 = ((vers[i + 2].X + 1) / 2) * 512;
                y1 = ((vers[i].Y + 1) / 2) * 512;
                y2 = ((vers[i + 1].Y + 1) / 2) * 512;
                y3 = ((vers[i + 2].Y + 1) / 2) * 512;
                area = x1 * (y2 - y3) + x2 * (y3 - y1) + x3 * (y1 - y2);
                area /= 2d;
                // Taking the absolute value makes clockwise and counter-clockwise triangles count
                // the same.
                total += Math.Abs(area);
            }

            return total;
        }

    }
}
