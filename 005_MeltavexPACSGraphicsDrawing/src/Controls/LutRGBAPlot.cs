/*
 * Edits a colour lookup table as four independent curves over 0 to 1: blue, green, red and alpha.
 * Their indices 0 to 3 match each entry's byte offset in a BGRA table. Import splits a BGRA byte
 * table into per-channel samples, simplifies them with Douglas-Peucker and loads them into the
 * curves. GenerateLut writes them back interleaved. ExportLUT writes planar red, green, blue and,
 * for .LUT4 paths, alpha. The value and range methods build single-colour and one-channel preview
 * buffers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class LutRGBAPlot : LutPlotBase
    {
        private IContainer components;
        public LutRGBAPlot() : base()
        {
            // Channel index equals byte offset in a BGRA entry, which GenerateLut and
            // GenerateValue rely on.
            channels = new List<Curve2D>(4);
            splitChannels = new List<Curve2D>();
            
            AddChannel(Strings.Blue, System.Drawing.Color.Blue, new PointF[] { new PointF(.0f, .0f), new PointF(1f, .5f) });
            AddChannel(Strings.Green, System.Drawing.Color.Green, new PointF[] { new PointF(.0f, .0f), new PointF(1f, .75f) });
            AddChannel(Strings.Red, System.Drawing.Color.Red, new PointF[] { new PointF(.0f, .0f), new PointF(1f, 1f) });
            AddChannel(Strings.Alpha, System.Drawing.Color.White, new PointF[] { new PointF(.0f, .0f), new PointF(1f, .25f) });
            activeCurve = channels[0];


        }

        public override void ImportLUT(byte[] values)
        {
            SuspendLayout();
            // Integer division by 4 before the float conversion; trailing bytes past a multiple of
            // four are ignored.
            float TableSize = values.Length / 4;
            List<PointF> R = new List<PointF>();
            List<PointF> G = new List<PointF>();
            List<PointF> B = new List<PointF>();
            List<PointF> A = new List<PointF>();
            for (int i = 0; i < TableSize; i++)
            {
                // x runs from 0 to (n-1)/n; bytes 0 to 255 become 0 to 1.
                R.Add(new PointF((i / TableSize), values[4 * i + 2] / 255f));
                G.Add(new PointF((i / TableSize), values[4 * i + 1] / 255f));
                B.Add(new PointF((i / TableSize), values[4 * i] / 255f));
                A.Add(new PointF((i / TableSize), values[4 * i + 3] / 255f));
            }

            double epsilon = .025;//satisfactory level of error (smoothness)

            R = DouglasPeuckerReduction(R, epsilon);
            G = DouglasPeuckerReduction(G, epsilon);
            B = DouglasPeuckerReduction(B, epsilon);
            A = DouglasPeuckerReduction(A, epsilon);

            channels[0].RemoveAllPoints();
            channels[1].RemoveAllPoints();
            channels[2].RemoveAllPoints();
            channels[3].RemoveAllPoints();

            // Blue goes to channel 0 and red to channel 2 to keep the BGRA index order.
            channels[0].AddPoints(B.ToArray());
            channels[1].AddPoints(G.ToArray());
            channels[2].AddPoints(R.ToArray());
            channels[3].AddPoints(A.ToArray());
            ResumeLayout();
        }

        public override void ExportLUT(int width, string path)
        {
            byte[] value;
            // A .LUT4 path, in any letter case, gets four planes including alpha; any other gets
            // three, e.g. 1024 versus 768 bytes for width 256.
            if (path.EndsWith(".LUT4", StringComparison.OrdinalIgnoreCase))
                value = new byte[width * channels.Count];
            else
                value = new byte[width * (channels.Count - 1)];

            // Red (channel 2) is written as the first plane, then green, then blue.
            float[] f = channels[2].ComputeFunction(width);
            for (int i = 0; i < width; i++)
            {
                value[i] = (byte)Math.Round(f[i] * 255);
            }
            f = channels[1].ComputeFunction(width);
            for (int i = 0; i < width; i++)
            {
                value[i + width] = (byte)Math.Round(f[i] * 255);
            }
            f = channels[0].ComputeFunction(width);
            for (int i = 0; i < width; i++)
            {
                value[i + width * 2] = (byte)Math.Round(f[i] * 255);
            }
            if (path.EndsWith(".LUT4", StringComparison.OrdinalIgnoreCase))
            {
                f = channels[3].ComputeFunction(width);
                for (int i = 0; i < width; i++)
                {
                    value[i + width * 3] = (byte)Math.Round(f[i] * 255);
                }
            }
            File.WriteAllBytes(path, value);
        }

        /// <summary>
        /// Fills every entry with one colour; the active channel takes valuePosition.Y directly,
        /// the others are evaluated at valuePosition.X.
        /// </summary>
        public override byte[] GenerateValue(int width)
        {
            byte[] value = new byte[width * channels.Count];

            for (int j = 0; j < channels.Count; j++)
            {
                float value2;
                if (channels[j] == activeCurve)
                    value2 = valuePosition.Y;
                else
                    value2 = channels[j].ComputeValue(valuePosition.X);

                for (int i = 0; i < width; i++)
                {
                    // j is the channel index and so also the byte offset within the entry.
                    value[i * channels.Count + j] = (byte)Math.Round(value2 * 255);
                }
            }

            return value;
        }

        /// <summary>
        /// Builds a preview where only the active channel varies, over black at full opacity;
        /// array1 to array3 are red, green and blue as passed to FromFloat.
        /// </summary>
        public override byte[] GenerateValueRange(int width)
        {
            byte[] value = new byte[width * channels.Count];
            float[] array1 = new float[width];
            float[] array2 = new float[width];
            float[] array3 = new float[width];
            float[] array4 = new float[width];

            for (int i = 0; i < width; i++)
            {
                array1[i] = 0f;
                array2[i] = 0f;
                array3[i] = 0f;
                array4[i] = 1f;
            }

            if (activeCurve == channels[0])
            {
                // Blue (channel 0) fills the third array, the blue argument.
                array3 = channels[0].ComputeValueRange(width);
            }
            else if (activeCurve == channels[1])
            {
                array2 = channels[1].ComputeValueRange(width);
            }
            else if (activeCurve == channels[2])
            {
                array1 = channels[2].ComputeValueRange(width);
            }
            else if (activeCurve == channels[3])
            {
                array4 = channels[3].ComputeValueRange(width);
            }

            for (int i = 0; i < width; i++)
            {
                PixelValue tempPixelValue = PixelValue.FromFloat(array1[i], array2[i], array3[i], array4[i]);
                value[i * 4] = (byte)Math.Round(tempPixelValue.B * 255);
                value[i * 4 + 1] = (byte)Math.Round(tempPixelValue.G * 255);
                value[i * 4 + 2] = (byte)Math.Round(tempPixelValue.R * 255);
                value[i * 4 + 3] = (byte)Math.Round(tempPixelValue.A * 255);
            }

            return value;
        }

        /// <summary>
        /// Evaluates every channel across the width and writes channel i at offset i of each
        /// four-byte entry, giving BGRA.
        /// </summary>
        public override byte[] GenerateLut(int width)
        {
            byte[] value = new byte[width * channels.Count];

            for (int i = 0; i < channels.Count; i++)
            {
                float[] lut = channels[i].ComputeFunction(width);

                for (int j = 0; j < width; j++)
                {
                    value[j * channels.Count + i] = (byte)Math.Round(lut[j] * 255);
                }
            }

            return value;
        }

        /// <summary>
        /// Disposes the designer components container, when one exists, before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion 


    }

}
