/*
 * Edits a colour lookup table as four curves over 0 to 1: hue, saturation, brightness and alpha,
 * kept in that index order. Import turns a BGRA byte table into HSVA samples, simplifies each
 * channel with Douglas-Peucker and loads them into the curves. Generation evaluates the curves and
 * converts back to BGRA bytes. Hue is stored divided by 360 and multiplied back on output. The hue
 * curve can be continued by extra curves in splitChannels, each covering the x span up to its last
 * point, and getHueChannel and GenereateHueFunction stitch those spans together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class LutHSVAPlot : LutPlotBase
    {
        private IContainer components;

        public LutHSVAPlot() : base()
        {
            // Index order is fixed: 0 hue, 1 saturation, 2 brightness, 3 alpha; every method
            // indexes by it.
            channels = new List<Curve2D>(4);
            splitChannels = new List<Curve2D>();

            AddChannel(Strings.Hue, System.Drawing.Color.Red, new PointF[] { new PointF(.0f, .0f), new PointF(1f,.25f) });
            AddChannel(Strings.Saturation, System.Drawing.Color.Yellow, new PointF[] { new PointF(.0f, .0f), new PointF(1f, .75f) });
            AddChannel(Strings.Brightness, System.Drawing.Color.LightGray, new PointF[] { new PointF(.0f, .0f), new PointF(1f, .5f) });
            AddChannel(Strings.Alpha, System.Drawing.Color.White, new PointF[] { new PointF(.0f, .0f), new PointF(1f, 1f) });
            // Hue is the curve being edited at start.
            activeCurve = channels[0];
        }

        public override void ImportLUT(byte[] values)
        {
            SuspendLayout();
            // Four bytes per entry, with integer division before the float conversion, so 1024
            // bytes give 256 entries and trailing bytes past a multiple of four are ignored.
            float TableSize = values.Length / 4;
            List<PointF> H = new List<PointF>();
            List<PointF> S = new List<PointF>();
            List<PointF> V = new List<PointF>();
            List<PointF> A = new List<PointF>();
            for (int i = 0; i < TableSize; i++)
            {
                // Entries are stored B, G, R, A, so offsets 2, 1, 0, 3 are read as red, green,
                // blue and alpha for FromFloat.
                Vector4 newColor = PixelValue.ToHSVA(PixelValue.FromFloat(values[4 * i + 2] / 255f, values[4 * i + 1] / 255f, values[4 * i] / 255f, values[4 * i + 3] / 255f));

                // x runs from 0 to (n-1)/n, e.g. 0 to 255/256 for 256 entries; hue is divided by
                // 360 to fit the 0 to 1 curve range.
                H.Add(new PointF((i / TableSize), newColor.X / 360f));
                S.Add(new PointF((i / TableSize), newColor.Y ));
                V.Add(new PointF((i / TableSize), newColor.Z ));
                A.Add(new PointF((i / TableSize), newColor.W ));
            }

            // The tolerance is in the curves' normalized units, so 0.025 is 2.5% of the full
            // range.
            double epsilon = .025;//satisfactory level of error (smoothness)

            H = DouglasPeuckerReduction(H, epsilon);
            S = DouglasPeuckerReduction(S, epsilon);
            V = DouglasPeuckerReduction(V, epsilon);
            A = DouglasPeuckerReduction(A, epsilon);

            channels[0].RemoveAllPoints();
            channels[1].RemoveAllPoints();
            channels[2].RemoveAllPoints();
            channels[3].RemoveAllPoints();

            // Old hue splits are discarded before loading; CheckChannelsForSplit runs only after
            // all four curves hold the imported points.
            splitChannels.Clear();
            channels[0].AddPoints(H.ToArray());
            channels[1].AddPoints(S.ToArray());
            channels[2].AddPoints(V.ToArray());
            channels[3].AddPoints(A.ToArray());
            CheckChannelsForSplit();

            ResumeLayout();
        }

            public override void ExportLUT(int width, string path)
        {
            // GenerateLut gives interleaved BGRA entries, which are rewritten here as planes: red
            // first, then green, blue and alpha, each width bytes long, e.g. for width 256 red
            // fills 0-255 and alpha 768-1023.
            byte[] value = GenerateLut(width);

            byte[] newvalue = new byte[width * channels.Count];
            for (int i = 0; i < width;i++ )
            {
                newvalue[i] = value[i * channels.Count + 2];
                newvalue[width + i] = value[i * channels.Count + 1];
                newvalue[width * 2 + i] = value[i * channels.Count + 0];
                newvalue[width * 3 + i] = value[i * channels.Count + 3];
            }

            if (Path.HasExtension(path))
                path = Path.GetFileNameWithoutExtension(path);
            File.WriteAllBytes(path, newvalue);

        }

        /// <summary>
        /// Fills the whole buffer with one colour, the curves sampled at valuePosition.X, with hue
        /// taken from whichever hue or split curve covers that x.
        /// </summary>
        public override byte[] GenerateValue(int width)
        {
            byte[] value = new byte[width * channels.Count];

            var hue = getHueChannel().ComputeValue(valuePosition.X);
            var sat = channels[1].ComputeValue(valuePosition.X);
            var bri = channels[2].ComputeValue(valuePosition.X);
            var alp = channels[3].ComputeValue(valuePosition.X);

            for (int i = 0; i < width; i++)
            {
                // Hue goes back to degrees by multiplying by 360; bytes are written in B, G, R, A
                // order.
                PixelValue tempPixelValue = PixelValue.FromHSVA(new Vector4(hue * 360, sat, bri, alp));
                value[i * 4] = (byte)Math.Round(tempPixelValue.B * 255);
                value[i * 4 + 1] = (byte)Math.Round(tempPixelValue.G * 255);
                value[i * 4 + 2] = (byte)Math.Round(tempPixelValue.R * 255);
                value[i * 4 + 3] = (byte)Math.Round(tempPixelValue.A * 255);
            }
            return value;
        }



        /// <summary>
        /// Builds a preview strip in which only the active channel varies across the width; the
        /// other channels are held at their values at valuePosition.X.
        /// </summary>
        public override byte[] GenerateValueRange(int width)
        {
            byte[] value = new byte[width * channels.Count];

            float[] hue = new float[width];
            float[] sat = new float[width];
            float[] bri = new float[width];
            float[] alp = new float[width];

            for (int i = 0; i < width; i++)
            {
                // Default of 1 is what remains for any channel no branch below overwrites.
                hue[i] = 1; 
                sat[i] = 1;
                bri[i] = 1;
                alp[i] = 1;
            }

            // A split curve counts as hue here, but the range is still computed from the main hue
            // curve.
            if (activeCurve == channels[0] || splitChannels.Contains(activeCurve))
            {
                hue = channels[0].ComputeValueRange(width);
                float temp1 = channels[1].ComputeValue(valuePosition.X);
                float temp2 = channels[2].ComputeValue(valuePosition.X);
                for (int i = 0; i < width; i++)
                {
                    sat[i] = temp1;
                    bri[i] = temp2;
                }
            }
            else if (activeCurve == channels[1])
            {
                sat = channels[1].ComputeValueRange(width);
                float temp1 = getHueChannel().ComputeValue(valuePosition.X);
                float temp2 = channels[2].ComputeValue(valuePosition.X);
                for (int i = 0; i < width; i++)
                {
                    hue[i] = temp1;
                    bri[i] = temp2;
                }
            }
            else if (activeCurve == channels[2])
            {
                bri = channels[2].ComputeValueRange(width);
                float temp1 = getHueChannel().ComputeValue(valuePosition.X);
                float temp2 = channels[1].ComputeValue(valuePosition.X);
                for (int i = 0; i < width; i++)
                {
                    hue[i] = temp1;
                    sat[i] = temp2;
                }
            }
            else if (activeCurve == channels[3])
            {
                // With alpha active, hue, saturation and brightness stay at 1, so hue becomes 360
                // at full saturation and brightness.
                alp = channels[3].ComputeValueRange(width);
            }
            for (int i = 0; i < width; i++)
            {
                PixelValue tempPixelValue = PixelValue.FromHSVA(new Vector4(hue[i] * 360, sat[i], bri[i], alp[i]));
                value[i * 4] = (byte)Math.Round(tempPixelValue.B * 255);
                value[i * 4 + 1] = (byte)Math.Round(tempPixelValue.G * 255);
                value[i * 4 + 2] = (byte)Math.Round(tempPixelValue.R * 255);
                value[i * 4 + 3] = (byte)Math.Round(tempPixelValue.A * 255);
            }
            return value;
        }

        /// <summary>
        /// Produces the full interleaved BGRA table, using the stitched hue function so split
        /// curves are included.
        /// </summary>
        public override byte[] GenerateLut(int width)
        {
            byte[] value = new byte[width * channels.Count];

            float[] hue = GenereateHueFunction(width);
            float[] sat = channels[1].ComputeFunction(width);
            float[] bri = channels[2].ComputeFunction(width);
            float[] alp = channels[3].ComputeFunction(width);

            for (int i = 0; i < width; i++)
            {
                PixelValue tempPixelValue = PixelValue.FromHSVA(new Vector4(hue[i] * 360, sat[i], bri[i], alp[i]));
                value[i * 4] = (byte)Math.Round(tempPixelValue.B * 255);
                value[i * 4 + 1] = (byte)Math.Round(tempPixelValue.G * 255);
                value[i * 4 + 2] = (byte)Math.Round(tempPixelValue.R * 255);
                value[i * 4 + 3] = (byte)Math.Round(tempPixelValue.A * 255);
            }
            return value;
        }

        /// <summary>
        /// Picks the hue curve whose span covers valuePosition.X: the main curve if x is at or
        /// before its last point, else the first split curve ending at or after x, else the last
        /// split. E.g. main ending at 0.4 and one split ending at 0.7: x 0.5 gives the split, and x
        /// 0.9 also gives it as the last one.
        /// </summary>
        private Curve2D getHueChannel()
        {
            if (splitChannels.Count == 0)
                return channels[0];

            float currentPosX = valuePosition.X;
            Curve2D currentCurve = channels[0];
            DragablePoint lastPointPosition = currentCurve.points[channels[0].points.Count - 1];

            if (currentPosX <= lastPointPosition.X)
                return currentCurve;

            for (int i = 0; i < splitChannels.Count; i++)
            {
                currentCurve = splitChannels[i];
                lastPointPosition = currentCurve.points[currentCurve.points.Count - 1];

                if (currentPosX <= lastPointPosition.X)
                    return splitChannels[i];
            }

            return splitChannels[splitChannels.Count - 1];
        }

        private float[] GenereateHueFunction(int width)
        {
            if (splitChannels.Count == 0)
                return channels[0].ComputeFunction(width);

            Curve2D currentCurve = channels[0];
            List<float> currentHueHalf = new List<float>();

            int fromVal = 0;
            // Segment ends are width times a curve's last x, truncated; width 256 with the main
            // curve ending at 0.4 gives entries 0 to 102.
            int toVal = (int)(width * currentCurve.points[currentCurve.points.Count - 1].X);
            currentHueHalf.AddRange(currentCurve.ComputeFunction(fromVal, toVal, width));
            fromVal = toVal;

            for (int i = 0; i < splitChannels.Count; i++)
            {
                currentCurve = splitChannels[i];

                // The last split always runs to width, so the table reaches the end wherever that
                // curve's last point lies.
                if (i == splitChannels.Count - 1)
                    toVal = width;
                else
                    toVal = (int)(width * currentCurve.points[currentCurve.points.Count - 1].X);

                currentHueHalf.AddRange(currentCurve.ComputeFunction(fromVal, toVal, width));
                fromVal = toVal;
            }

            return currentHueHalf.ToArray();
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
