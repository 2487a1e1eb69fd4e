/*
 * Measures how many bits of intensity precision the graphics path keeps. A 256x256 16-bit texture
 * filled with AllUShort2D is drawn into a 512x512 ARGB target with its value range magnified 256
 * times. The red channel is then read back and its distinct byte values are counted, and each
 * doubling of that count adds one bit above 8. The result is stored in the summary's
 * PrecisionBits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Benchmark
{
    public class TestPrecision : TestBase
    {
        /// <summary>
        /// Draws the texture with slope 2^i. With i = 8 the slope is 256 and the intercept is (1 -
        /// 256) / 2 = -127.5, so an input of 0.5 maps to 256 × 0.5 - 127.5 = 0.5. Only inputs from
        /// about 0.498 to 0.502 then cover the output range 0..1. Nearest filtering keeps texel
        /// values from being blended.
        /// </summary>
        protected void DrawPattern(IRenderer renderer, ITexture2D tex, int i)
        {
            int scale = 1 << i;
            renderer.BeginScene();
            Texture2DParams param = new Texture2DParams();
            param.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
            param.Renderer.ViewTransform = Matrix.Identity;
            param.Renderer.ProjectionTransform = Matrix.Identity;
            param.Blending.BlendingTechnique = BlendingTechnique.None;
            param.Image.Texture = tex;
            param.Image.Slope = scale;
            param.Image.Intercept = (1 - scale) / 2.0f; // Offset so that y = mx offset to achieve this for x = [0..1]
            param.Image.MagFilter = FilteringTechnique.Nearest;
            param.Vertices3D = renderer.GraphicsProvider.UnitRectangle;
            renderer.Draw(param);
            renderer.EndScene();
        }

        public override void Run(BenchmarkSummary summary, BenchmarkStageRun run)
        {
            PixelRegion imageRegion = new PixelRegion(256, 256, PixelType.UnsignedShort);
            using (ITexture2D tex = _graphicsProvider.CreateSingleTexture2D(imageRegion, 1))
            using (ITexture2D renderTex = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(512, 512, PixelType.ARGB), 1))
            {
                AllUShort2D pattern = new AllUShort2D();
                IPixelDestination dest = tex.LockForWriting();
                pattern.Fill(dest);
                tex.UnlockAll();

                IRenderer renderer = _graphicsProvider.GetRenderer(renderTex);
                renderer.Clear(PixelValue.Black);

                // On screen, each slope from 1 to 256 is shown in turn. The target is set again
                // before every draw except the last, so in both branches the read-back below sees
                // the slope-256 image.
                if (this.DrawOnScreen)
                {
                    for (int i = 0; i <= 8; i++)
                    {
                        DrawPattern(renderer, tex, i);
                        renderer.RestoreRenderTarget();
                        DrawTextureToScreen(renderTex, 100);

                        if (i < 8)
                        {
                            renderer.SetRenderTarget(renderTex);
                        }
                    }
                }
                else
                {
                    DrawPattern(renderer, tex, 8);
                    renderer.RestoreRenderTarget();
                }

                IPixelSource source = renderTex.LockForReading(0);
                List<byte> values = new List<byte>();
                PixelValue value;
                // Red byte values are collected without duplicates. There can be at most 256 of
                // them, so the linear Contains check stays small.
                for (int row = 0; row < 512; row++)
                {
                    for (int col = 0; col < 512; col++)
                    {
                        source.GetPixelValue(col, row, out value);
                        byte flattened = PixelValue.ToByte(value.R);
                        if (!values.Contains(flattened))
                        {
                            values.Add(flattened);
                        }
                    }
                }

                renderTex.UnlockAll();

                if (summary != null)
                {
                    // For example, 256 distinct values give 8 + log2(256) = 16 bits, a single
                    // value gives 8, and 3 values give 8 + 1.58, which rounds to 10.
                    summary.PrecisionBits = (int)Math.Round(8 + Math.Log(values.Count, 2));
                }
            }
        }
    }
}
