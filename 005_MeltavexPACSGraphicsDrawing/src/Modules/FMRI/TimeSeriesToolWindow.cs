using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    /// <summary>
    /// Plots the time series of the voxel last clicked in fMRI mode (as FmriHelper reports it)
    /// with the series the GLM fit estimates for it. One window is shared.
    /// </summary>
    public class TimeSeriesToolWindow : Form
    {
        private static TimeSeriesToolWindow _defaultInstance;
        private readonly GraphXY _graph = new GraphXY { Dock = DockStyle.Fill };
        private FmriHelper _helper;

        private TimeSeriesToolWindow()
        {
            Text = "Time Series";
            Width = 600;
            Height = 320;
            _graph.XLabel = "Scan";
            Controls.Add(_graph);
        }

        /// <summary>
        /// The shared window, made again after it has been closed; it follows
        /// FmriHelper.DefaultInstance.
        /// </summary>
        public static TimeSeriesToolWindow DefaultInstance
        {
            get
            {
                if (_defaultInstance == null || _defaultInstance.IsDisposed)
                {
                    _defaultInstance = new TimeSeriesToolWindow();
                }
                _defaultInstance.Attach(FmriHelper.DefaultInstance);
                return _defaultInstance;
            }
        }

        private void Attach(FmriHelper helper)
        {
            if (_helper == helper)
                return;
            if (_helper != null)
                _helper.TimeSeriesDataAvailable -= OnTimeSeriesDataAvailable;
            _helper = helper;
            if (_helper != null)
                _helper.TimeSeriesDataAvailable += OnTimeSeriesDataAvailable;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Attach(null);
            base.OnFormClosed(e);
        }

        private void OnTimeSeriesDataAvailable(object sender, FmriHelper.TimeSeriesDataEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnTimeSeriesDataAvailable(sender, e)));
                return;
            }
            _graph.Series.Clear();
            _graph.Title = string.Format("({0:0}, {1:0}, {2:0})", e.Location.X, e.Location.Y, e.Location.Z);
            _graph.Series.Add(ToSeries(e.Data, "Measured", Color.Blue));
            double[] estimated = _helper.ComputeEstimatedValues(e.Location, e.Data);
            if (estimated != null)
            {
                _graph.Series.Add(ToSeries(estimated, "Estimated", Color.Red));
            }
            _graph.Invalidate();
        }

        private static SeriesXYLines ToSeries(double[] values, string label, Color color)
        {
            var series = new SeriesXYLines { Label = label, Color = color, UseCutoffs = false, DoDrawLabel = true };
            series.Points.AddRange(values.Select((v, i) => new PointF(i, (float)v)));
            return series;
        }
    }
}
