using System;
using System.Drawing;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    /// <summary>
    /// One ECG lead: points in milliseconds (X) and scaled sample values (Y), with the channel's
    /// calibration and filter descriptions. Cutoffs are given in milliseconds, and the part of the
    /// lead between them is drawn from the left edge of the panel.
    /// </summary>
    public class SeriesECG : SeriesXYLines
    {
        /// <summary>
        /// Recording length in seconds; the graphs read it directly when they limit scrolling.
        /// </summary>
        public float _durationSeconds;

        private float _lowerCutoffMs;
        private float _calibrationPulse = 1f;

        public SeriesECG(string label, float samplingFrequency, float channelBaseline, float channelSensitivity,
            float channelSensitivityCorrectionFactor, float durationSeconds, string[] filter, string[] notchFilter)
        {
            Label = label;
            SamplingFrequency = samplingFrequency;
            ChannelBaseline = channelBaseline;
            ChannelSensitivity = channelSensitivity;
            ChannelSensitivityCorrectionFactor = channelSensitivityCorrectionFactor;
            _durationSeconds = durationSeconds;
            Filter = filter;
            NotchFilter = notchFilter;
            DoDrawZeroLine = true;
        }

        public float SamplingFrequency { get; private set; }

        public float ChannelBaseline { get; private set; }

        public float ChannelSensitivity { get; private set; }

        public float ChannelSensitivityCorrectionFactor { get; private set; }

        public float DurationSeconds
        {
            get { return _durationSeconds; }
        }

        /// <summary>
        /// Low and high filter frequencies in Hz, as text; null when not recorded.
        /// </summary>
        public string[] Filter { get; private set; }

        /// <summary>
        /// Notch filter frequencies in Hz, as text; null when not recorded.
        /// </summary>
        public string[] NotchFilter { get; private set; }

        /// <summary>
        /// Gain applied to the values when drawing; 1 draws them as recorded.
        /// </summary>
        public float CalibrationPulse
        {
            get { return _calibrationPulse; }
            set { _calibrationPulse = value; }
        }

        /// <summary>
        /// Draws the baseline (value 0) across the panel under the trace.
        /// </summary>
        public bool DoDrawZeroLine { get; set; }

        /// <summary>
        /// lower and upper are times in milliseconds; they select the samples between them.
        /// </summary>
        public override void SetCutoffs(int lower, int upper)
        {
            _lowerCutoffMs = lower;
            base.SetCutoffs((int)(lower * SamplingFrequency / 1000f), (int)(upper * SamplingFrequency / 1000f));
        }

        public override void Draw(System.Drawing.Graphics g, Rectangle rect, RectangleF rectG)
        {
            if (DoDrawZeroLine)
            {
                g.DrawLine(new Pen(Color.FromArgb(80, Color)), Convert(rectG.Left, 0, rect, rectG), Convert(rectG.Right, 0, rect, rectG));
            }

            var subset = UseCutoffs ? Points.Skip(LowerCutoff).Take(UpperCutoff - LowerCutoff) : Points;
            float start = UseCutoffs ? _lowerCutoffMs : 0f;
            // Times are taken relative to the lower cutoff, so the selected part starts at X 0.
            PointF[] pts = subset.Select(p => Convert(p.X - start, p.Y * _calibrationPulse, rect, rectG)).ToArray();
            if (pts.Length > 1)
            {
                g.DrawLines(new Pen(Color), pts);
            }

            if (DoDrawLabel)
                DrawLabel(g, Convert(new PointF(5, rect.Height / 5), rect, rectG));
        }
    }
}
