/*
 * Dialog that shows the scene histogram as a curve above a color bar, which previews the volume's
 * color map and window. Assigning DrawingContainer subscribes to the scene histogram and to the
 * first image layer's volume settings. It then fills the curve through UpdateHistogram and gives
 * the gradient panel its settings and bin range. The check boxes and the alpha spinner push their
 * values into the child controls and refresh them.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class HistogramDialog : Form
	{
		private IContainer components = null;
		private CheckerboardPanel checkerboardPanel1;
		private Gradient3DPanel gradient3DPanel1;
		private GraphCurve graphCurve1;
		private NumericUpDown numericUpDownAlpha;
		private Label label1;
		private CheckBox checkBoxFilled;
		private CheckBox checkBoxLog;
		private CheckBox checkBoxFull;
		private CheckBox checkBoxWindow;

		public HistogramDialog()
		{
			InitializeComponent();
			// The designer sets AlphaMultiplier 2 and ShowWindow false, while the spinner starts
			// at 3 and the window box is checked; these lines bring the controls in line with the
			// UI.
			gradient3DPanel1.AlphaMultiplier = (float)numericUpDownAlpha.Value;
			gradient3DPanel1.ShowWindow = checkBoxWindow.Checked;
			graphCurve1.Filled = checkBoxFilled.Checked;
		}

		private IGraphicsProvider _graphicsProvider;
		public IGraphicsProvider GraphicsProvider
		{
			get { return _graphicsProvider; }
			set 
			{ 				
				if (_graphicsProvider != value)
				{ 
					_graphicsProvider = value;
					// Only direct children of the form are visited; controls nested inside another
					// panel get the provider only if that panel passes it on.
					foreach (Control c in Controls)
						if (c is DrawingControl)
							(c as DrawingControl).GraphicsProvider = _graphicsProvider;
				}
			}
		}

		VolumeSettings _volumeSettings = null;
		IDrawingContainer _container = null;
		public IDrawingContainer DrawingContainer
		{
			get { return _container; }
			set 
			{
				// The new container must be non-null and have at least one image layer, because
				// its histogram and ImageLayers[0] are used at once.
				if (_container != value)
				{
					_container = value;
					_container.Scene._histogram.Changed += new EventHandler(delegate(object a, EventArgs b)
					{
						UpdateHistogram();
					});
					_volumeSettings = _container.GetVolumeSettings(_container.ImageLayers[0]);
					// Settings changes only repaint the checkerboard panel, which holds the color
					// bar, because they do not change the histogram.
					_volumeSettings.ChangeSignal.Fired += new EventHandler<ChangeSignalArgs>(delegate(object a, ChangeSignalArgs b)
					{
						checkerboardPanel1.Refresh();
					});
					UpdateHistogram();
					gradient3DPanel1.DrawingContainer = _container;
					gradient3DPanel1.VolumeSettings = _volumeSettings;
					gradient3DPanel1.RangeStart = _minX;
					gradient3DPanel1.RangeEnd = _maxX;
				}
			}
		}

		float _minX = 0;
		float _maxX = 1;
		private void UpdateHistogram()
		{
			if (_container != null)
			{
				bool logScale = checkBoxLog.Checked;
				bool showFullRange = checkBoxFull.Checked;
				Histogram h = _container.Scene._histogram;
				HistogramStats hs = h.Stats;
				HistogramStats hs2 = h.Stats2;

				// Full range shows every bin; otherwise only the bins between the Stats minimum
				// and maximum.
				uint minBin = showFullRange ? 0 : h.GetBinNumber(hs.Min);
                uint maxBin = showFullRange ? (uint)(h.Bins.Length - 1) : h.GetBinNumber(hs.Max);
				// The peak used for scaling is searched over the Stats range in log mode and over
				// the Stats2 range otherwise, so bins outside that range can exceed 1.
				uint minStatBin = h.GetBinNumber(logScale ? hs.Min : hs2.Min);
				uint maxStatBin = h.GetBinNumber(logScale ? hs.Max : hs2.Max);

				uint maxVal = 0;
				for (uint i = minStatBin; i <= maxStatBin; i++)
					maxVal = Math.Max(maxVal, h.Bins[i]);

				// In log mode both the bins and the peak are taken as base-10 logs, so a bin equal
				// to the peak still maps to 1.
				float maxVald = logScale ? (float)Math.Log10(maxVal) : maxVal;

				uint nVals = maxBin - minBin + 1;
				float[] yValues = new float[nVals];
				for (int i = 0; i < nVals; i++)
				{
					float d = h.Bins[minBin + i];
					if (logScale)
						d = (float)Math.Log10(d);
					yValues[i] = d / maxVald;
				}
				graphCurve1.YValues = yValues;
				// The x range is a fraction of all bins: with 256 bins, minBin 10 and maxBin 200
				// give about 0.039 and 0.781. The gradient panel uses these values to line its
				// ramp up with the curve.
				_minX = ((float)minBin) / h.Bins.Length;
				_maxX = ((float)maxBin) / h.Bins.Length;
				gradient3DPanel1.RangeStart = _minX;
				gradient3DPanel1.RangeEnd = _maxX;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void numericUpDownAlpha_ValueChanged(object sender, EventArgs e)
		{
			gradient3DPanel1.AlphaMultiplier = (float)numericUpDownAlpha.Value;
			checkerboardPanel1.Refresh();
		}

		private void checkBoxFilled_CheckedChanged(object sender, EventArgs e)
		{
			graphCurve1.Filled = checkBoxFilled.Checked;
			graphCurve1.Refresh();
		}

		private void checkBoxLog_CheckedChanged(object sender, EventArgs e)
		{
			UpdateHistogram();
			graphCurve1.Refresh();
		}

		/// <summary>
		/// Full range changes both the y values and the gradient range, so both panels are
		/// refreshed after the rebuild.
		/// </summary>
		private void checkBoxFull_CheckedChanged(object sender, EventArgs e)
		{
			UpdateHistogram();
			graphCurve1.Refresh();
			checkerboardPanel1.Refresh();
		}

		private void checkBoxWindow_CheckedChanged(object sender, EventArgs e)
		{
			gradient3DPanel1.ShowWindow = checkBoxWindow.Checked;
			checkerboardPanel1.Refresh();
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistogramDialog));
			this.checkerboardPanel1 = new CheckerboardPanel();
			this.gradient3DPanel1 = new Gradient3DPanel();
			this.graphCurve1 = new GraphCurve();
			this.checkBoxFilled = new System.Windows.Forms.CheckBox();
			this.numericUpDownAlpha = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxLog = new System.Windows.Forms.CheckBox();
			this.checkBoxFull = new System.Windows.Forms.CheckBox();
			this.checkBoxWindow = new System.Windows.Forms.CheckBox();
			this.checkerboardPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAlpha)).BeginInit();
			this.SuspendLayout();
			// 
			// checkerboardPanel1
			// 
			this.checkerboardPanel1.BackColor = System.Drawing.Color.Black;
			this.checkerboardPanel1.Controls.Add(this.gradient3DPanel1);
			this.checkerboardPanel1.DoSurfaceCaching = false;
			this.checkerboardPanel1.GraphicsProvider = null;
			this.checkerboardPanel1.HiQualitySurface = false;
			resources.ApplyResources(this.checkerboardPanel1, "checkerboardPanel1");
			this.checkerboardPanel1.Name = "checkerboardPanel1";
			this.checkerboardPanel1.SurfaceChanged = true;
			// 
			// gradient3DPanel1
			// 
			this.gradient3DPanel1.AlphaMultiplier = 2F;
			this.gradient3DPanel1.BackColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.gradient3DPanel1, "gradient3DPanel1");
			this.gradient3DPanel1.DrawingContainer = null;
			this.gradient3DPanel1.Name = "gradient3DPanel1";
			this.gradient3DPanel1.RangeEnd = 1F;
			this.gradient3DPanel1.RangeStart = 0F;
			this.gradient3DPanel1.ShowWindow = false;
			this.gradient3DPanel1.VolumeSettings = null;
			// 
			// graphCurve1
			// 
			this.graphCurve1.BackColor = System.Drawing.Color.Black;
			this.graphCurve1.DoSurfaceCaching = false;
			this.graphCurve1.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.graphCurve1.GraphicsProvider = null;
			this.graphCurve1.HiQualitySurface = false;
			resources.ApplyResources(this.graphCurve1, "graphCurve1");
			this.graphCurve1.Name = "graphCurve1";
			this.graphCurve1.RangeEnd = 1F;
			this.graphCurve1.RangeStart = 0F;
			this.graphCurve1.SurfaceChanged = true;
			this.graphCurve1.YValues = null;
			// 
			// checkBoxFilled
			// 
			resources.ApplyResources(this.checkBoxFilled, "checkBoxFilled");
			this.checkBoxFilled.Checked = true;
			this.checkBoxFilled.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFilled.Name = "checkBoxFilled";
			this.checkBoxFilled.UseVisualStyleBackColor = true;
			this.checkBoxFilled.CheckedChanged += new System.EventHandler(this.checkBoxFilled_CheckedChanged);
			// 
			// numericUpDownAlpha
			// 
			this.numericUpDownAlpha.DecimalPlaces = 1;
			this.numericUpDownAlpha.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
			resources.ApplyResources(this.numericUpDownAlpha, "numericUpDownAlpha");
			this.numericUpDownAlpha.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
			this.numericUpDownAlpha.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
			this.numericUpDownAlpha.Name = "numericUpDownAlpha";
			this.numericUpDownAlpha.Value = new decimal(new int[] { 3, 0, 0, 0 });
			this.numericUpDownAlpha.ValueChanged += new System.EventHandler(this.numericUpDownAlpha_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBoxLog
			// 
			resources.ApplyResources(this.checkBoxLog, "checkBoxLog");
			this.checkBoxLog.Name = "checkBoxLog";
			this.checkBoxLog.UseVisualStyleBackColor = true;
			this.checkBoxLog.CheckedChanged += new System.EventHandler(this.checkBoxLog_CheckedChanged);
			// 
			// checkBoxFull
			// 
			resources.ApplyResources(this.checkBoxFull, "checkBoxFull");
			this.checkBoxFull.Name = "checkBoxFull";
			this.checkBoxFull.UseVisualStyleBackColor = true;
			this.checkBoxFull.CheckedChanged += new System.EventHandler(this.checkBoxFull_CheckedChanged);
			// 
			// checkBoxWindow
			// 
			resources.ApplyResources(this.checkBoxWindow, "checkBoxWindow");
			this.checkBoxWindow.Checked = true;
			this.checkBoxWindow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxWindow.Name = "checkBoxWindow";
			this.checkBoxWindow.UseVisualStyleBackColor = true;
			this.checkBoxWindow.CheckedChanged += new System.EventHandler(this.checkBoxWindow_CheckedChanged);
			// 
			// HistogramDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBoxWindow);
			this.Controls.Add(this.checkBoxFull);
			this.Controls.Add(this.checkBoxLog);
			this.Controls.Add(this.checkBoxFilled);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numericUpDownAlpha);
			this.Controls.Add(this.checkerboardPanel1);
			this.Controls.Add(this.graphCurve1);
			this.Name = "HistogramDialog";
			this.checkerboardPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAlpha)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
