/*
 * Shows a window that plots a curve over time for every ROI annotation in a display set, and for
 * flow measurements adds derived volume and velocity figures. When the graph loads, LoadGraph
 * walks each image's ROI annotations and adds one series per ROI. Each series is either the plain
 * ROI average per frame at the ROI's slice location, or a flow curve built from image pairs that
 * are one cardiac cycle apart. The flow path integrates the per-frame velocities with Simpson's or
 * the trapezoidal rule, finds negative lobes through quadratic root fitting, and writes the
 * results into the series label. DisplaySet and FlowMeasure are read only when the graph's Load
 * event fires, so they must be set before then.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Graphics.Drawing.Controls;
namespace Meltavex.Applications.PacsViewer
{
    public class RoiOverTime : Form
    {
		private DisplaySetDocumentViewModel _displaySet;

		/// <summary>
		/// Selects AddSeriesFlow instead of AddSeriesAvg for every ROI in LoadGraph.
		/// </summary>
		private bool _flowMeasure;

		private float _fMax = float.MinValue;

		private float _fMin = float.MaxValue;

		private IContainer components;

		private GraphXY graph;

		public DisplaySetDocumentViewModel DisplaySet
		{
			get
			{
				return this._displaySet;
			}
			set
			{
				this._displaySet = value;
			}
		}

		public bool FlowMeasure
		{
			get
			{
				return this._flowMeasure;
			}
			set
			{
				this._flowMeasure = value;
			}
		}

		public RoiOverTime()
        {
			this.InitializeComponent();
		}

		/// <summary>
		/// Each ROI on each annotated image adds its own series. Each Add method rewrites the
		/// shared axis labels and title, so the last ROI processed decides them.
		/// </summary>
		private void LoadGraph(object sender, EventArgs e)
        {
			foreach (ImageDocumentViewModel current in this.DisplaySet)
			{
				if (current.ImageView.HasAnnotations)
				{
					foreach (AnnotationReference current2 in current.ImageView.AnnotationReferences)
					{
						if (current2.Annotation is IAnnotationROI)
						{
							if (this._flowMeasure)
							{
								this.AddSeriesFlow(current2.Annotation, current.ImageView.DicomImage);
							}
							else
							{
								this.AddSeriesAvg(current2.Annotation, current.ImageView.DicomImage);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Plots the ROI average for every image whose slice location exactly equals that of the
		/// annotated image. x is TimeSequence divided by 1000 when present, otherwise a running
		/// count starting at 1, so three untimed matching frames plot at x = 1, 2 and 3.
		/// </summary>
		private void AddSeriesAvg(Annotation annotation, ImageDicomFileDocumentViewModel annotationImage)
		{
			this.graph.XLabel = Strings.ROIOverTimeXLabel;
			this.graph.YLabel = Strings.ROIOverTimeYLabel;
			this.graph.Title = Strings.ROIOverTimeTitle;
			this.graph.XAuto = true;
			this.graph.YAuto = true;
			this.graph.Size = base.ClientSize;
			SeriesXYCurve seriesXYCurve = new SeriesXYCurve();
			seriesXYCurve.Color = Color.FromArgb(annotation.ColorARGB);
			this.graph.Series.Add(seriesXYCurve);
			int num = 0;
			foreach (ImageDocumentViewModel current in this.DisplaySet)
			{
				if (current.ImageView.DicomImage.SliceLocation == annotationImage.SliceLocation)
				{
					num++;
					// The annotation is measured on each matching frame, not only on the image it
					// was drawn on.
					ROICalculation roicalculationForFlow = annotation.GetROICalculationForFlow(current.ImageView.DicomImage, 0);
					float num2 = 0f;
					if (current.ImageView.DicomImage.HasTimeSequence)
					{
						num2 = (float)current.ImageView.DicomImage.TimeSequence / 1000f;
					}
					else
					{
						num2 = (float)num;
					}
					seriesXYCurve.Points.Add(new PointF(num2, roicalculationForFlow.Average));
				}
			}
		}

		/// <summary>
		/// Returns without adding a series when the ROI is not an AnnotationDrawing. A zero
		/// CardiacNumberOfImages adds a series that holds only a no-data note.
		/// </summary>
		private void AddSeriesFlow(Annotation annotation, ImageDicomFileDocumentViewModel annotationImage)
		{
			AnnotationDrawing annotationDrawing = annotation as AnnotationDrawing;
			if (annotationDrawing == null)
			{
				return;
			}
			this.graph.XLabel = "Time (second)";
			this.graph.YLabel = "Avg. Flow (ml/s)";
			this.graph.Title = "Flow Velocity over Time";
			this.graph.XAuto = true;
			this.graph.YAuto = true;
			SeriesXYCurve seriesXYCurve = new SeriesXYCurve();
			seriesXYCurve.Color = Color.Blue;
			this.graph.Series.Add(seriesXYCurve);//绘制图表
			float num = 0f;
			float venc_GE = annotationImage.Venc_GE;
			float num2 = (float)annotationImage.VencScale_GE;
			// Factor that converts an ROI average to velocity: VENC divided by π times the VENC
			// scale. For example, VENC 150 with scale 1 gives about 47.75 per unit of average.
			float num3 = venc_GE / (float)(Math.PI * num2);
			float num4 = 0f;
			float num5 = 3.40282347E+38f;
			float num6 = -3.40282347E+38f;
			float num7 = 0f;
			float num8 = 0f;
			int instanceNumber = annotationImage.Model.DocumentData.InstanceNumber;
			int cardiacNumberOfImages = annotationImage.CardiacNumberOfImages;
			if (cardiacNumberOfImages == 0)
			{
				seriesXYCurve.Label += "\n\n **NOTE: NO APPLICABLE DATA**\n - No Frames for Cardiac Cycle\n";
				return;
			}
			// The loop covers one cycle of indices, starting at the first phase image of the ROI's
			// slice block. With one frame per cycle, start and end coincide, so the range becomes
			// InstanceNumber−1 through InstanceNumber.
			int num9 = RoiOverTime.CalculateFirstPhaseImageNumber(this.DisplaySet, annotationImage);
			int num10 = num9 + cardiacNumberOfImages - 1;
			if (num10 == num9)
			{
				num9 = instanceNumber - 1;
				num10 = instanceNumber;
			}
			int num11 = 0;
			bool flag = false;
			List<float> list = new List<float>();
			float[] array = new float[cardiacNumberOfImages];
			float[] array2 = new float[cardiacNumberOfImages];
			int num12 = 0;
			float num13 = 0f;
			for (int i = num9; i <= num10; i++)
			{
				ImageDicomFileDocumentViewModel imageDicomFileDocumentViewModel = this.DisplaySet[i].ImageView.DicomImage;
				ImageDicomFileDocumentViewModel imageDicomFileDocumentViewModel2 = imageDicomFileDocumentViewModel;
				try
				{
					// Each frame is paired with the image one cycle later. If that index is past
					// the end of the display set, the exception is swallowed and the frame is
					// skipped.
					imageDicomFileDocumentViewModel2 = this.DisplaySet[i + cardiacNumberOfImages].ImageView.DicomImage;
				}
				catch (Exception)
				{
					continue;
				}
				if (imageDicomFileDocumentViewModel.SliceLocation == annotationImage.SliceLocation)
				{
					ROICalculation roicalculationForFlow = (annotation as AnnotationDrawing).GetROICalculationForFlow(imageDicomFileDocumentViewModel, imageDicomFileDocumentViewModel2, 0);
					float num14 = 0f;
					if (imageDicomFileDocumentViewModel.HasTimeSequence)
					{
						num14 = (float)imageDicomFileDocumentViewModel.TimeSequence / 1000f;
					}
					else
					{
						num14 = (float)num12;
					}
					// Times are stored by the count of accepted frames, and values go to list, so
					// the two stay aligned index by index.
					array[num12] = num14;
					// Velocity for this frame. Min and max are kept on raw ROI values and are
					// scaled by num3 only when written to the label.
					num4 = roicalculationForFlow.Average * num3;
					num5 = ((roicalculationForFlow.Min < num5) ? roicalculationForFlow.Min : num5);
					num6 = ((roicalculationForFlow.Max > num6) ? roicalculationForFlow.Max : num6);
					list.Add(num4);
					// Area is read whenever the previous accepted frame's time is zero, which
					// includes the first frame. A time smaller than the previous one sets the
					// possible-frame-shift flag.
					if (num7 == 0f)
					{
						num = roicalculationForFlow.Area;
					}
					else if (num14 < num7)
					{
						flag = true;
					}
					else
					{
						num8 = num14 - num7;
						array2[num11] = num8;
						num11++;
					}
					// The plotted y is velocity times area, i.e. flow, while list keeps the
					// unscaled velocity. Area is applied once, after integration.
					seriesXYCurve.Points.Add(new PointF(num14, num4 * num));
					if (num14 > num13)
					{
						num13 = num14;
					}
					num7 = num14;
					num12++;
				}
			}
			float[] values = list.ToArray();
			// These are the overall and negative integrals of velocity times area. The positive
			// figure is their difference, and every per-minute figure multiplies by the heart
			// rate.
			double num15 = (double)num * RoiOverTime.ComputeOverallAreaUnderCurve(values, array);
			double num16 = (double)num * RoiOverTime.ComputeNegativeAreaUnderCurve(values, array);
			double num17 = num15 - num16;
			seriesXYCurve.Label += string.Format("\nVENC: {0:0.0} cm/sec", venc_GE);
			seriesXYCurve.Label += string.Format("\nHeart Rate: {0:0.0} beats/min", annotationImage.HeartRate);
			seriesXYCurve.Label += string.Format("\nArea: {0:0.0} cm²", num);
			seriesXYCurve.Label += string.Format("\nNet Volume: {0:0.0} ml/min", num15 * (double)annotationImage.HeartRate);
			seriesXYCurve.Label += string.Format("\nNet Positive Flow: {0:0.0} ml/min", num17 * (double)annotationImage.HeartRate);
			seriesXYCurve.Label += string.Format("\nNet Negative Flow: {0:0.0} ml/min", num16 * (double)annotationImage.HeartRate);
			seriesXYCurve.Label += string.Format("\nPeak Positive Velocity: {0:0.0} cm/sec", num6 * num3);
			seriesXYCurve.Label += string.Format("\nPeak Negative Velocity: {0:0.0} cm/sec", num5 * num3);
			if (flag)
			{
				seriesXYCurve.Label += "\n **NOTE: POSSIBLE FRAME SEQUENCE SHIFT**\n - Some data may not represent data from desired frames\n";
			}
			this.graph.Size = base.ClientSize;
		}

		/// <summary>
		/// Returns the larger magnitude of _fMin and _fMax, truncated to an int.
		/// </summary>
		private int CalculatePixelRange()
		{
			if (Math.Abs(this._fMin) > Math.Abs(this._fMax))
			{
				return (int)Math.Abs(this._fMin);
			}
			return (int)Math.Abs(this._fMax);
		}

		/// <summary>
		/// Treats InstanceNumber−1 as the ROI image's index, then widens left and right over
		/// neighbours whose slice location is within 0.01 of it. A block with an odd number of
		/// images drops its first image. For example, a block at indices 3..7 (five images) returns
		/// 4, and a block at 3..6 returns 3.
		/// </summary>
		public static int CalculateFirstPhaseImageNumber(DisplaySetDocumentViewModel displaySet, ImageDicomFileDocumentViewModel roiImage)
		{
			int instanceNumber = roiImage.InstanceNumber;
			float sliceLocation = roiImage.SliceLocation;
			int num2 = instanceNumber - 1;
			int num3 = instanceNumber - 1;
			while (num2 - 1 >= 0 && Math.Abs(displaySet[num2 - 1].ImageView.DicomImage.SliceLocation - sliceLocation) <= 0.01f)
			{
				num2--;
			}
			while (num3 + 1 < displaySet.ImageCount && Math.Abs(displaySet[num3 + 1].ImageView.DicomImage.SliceLocation - sliceLocation) <= 0.01f)
			{
				num3++;
			}
			if ((num3 - num2 + 1) % 2 == 1)
			{
				num2++;
			}
			return num2;
		}

		/// <summary>
		/// Needs arrays of equal length (otherwise ArgumentException) with at least two samples.
		/// With three or more samples whose gaps all stay within 5% of the first gap, Simpson's
		/// rule is used: directly for an odd count, and for an even count over all but the last
		/// point plus a trapezoid for the final interval. Uneven gaps fall back to trapezoids, and
		/// two samples give a single trapezoid. Example: values 0,1,2,3 at times 0..3 give Simpson
		/// 2 plus trapezoid 2.5, which is 4.5.
		/// </summary>
		public static double ComputeOverallAreaUnderCurve(float[] values, float[] times)
		{
			if (values.Length != times.Length)
			{
				throw new ArgumentException("Invalid array of time and array of points.");
			}
			double num = 0.0;
			int num2 = values.Length;
			float num3 = times[1] - times[0];
			if (times.Length >= 3)
			{
				bool flag = true;
				for (int i = 0; i < num2 - 1; i++)
				{
					if (Math.Abs((times[i + 1] - times[i] - num3) / num3) > 0.05f)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					if (num2 % 2 == 1)
					{
						num = RoiOverTime.SimpsonsApproximation(values, num3);
					}
					else
					{
						int num4 = num2 - 1;
						float[] array = new float[num4];
						for (int j = 0; j < num4; j++)
						{
							array[j] = values[j];
						}
						num = (double)((values[num2 - 1] + values[num2 - 2]) * num3 / 2f);
						num += RoiOverTime.SimpsonsApproximation(array, num3);
					}
				}
				else
				{
					num = RoiOverTime.TrapezoidalApproximation(values, times);
				}
			}
			else
			{
				num = (double)((values[num2 - 1] + values[num2 - 2]) * num3 / 2f);
			}
			return num;
		}

		/// <summary>
		/// Area multiplied by Simpson's integral of the velocities.
		/// </summary>
		private double ComputeNetVolumeSimpsons(float area, float[] velocities, float timeDelta)
		{
			double num = RoiOverTime.SimpsonsApproximation(velocities, timeDelta);
			return (double)area * num;
		}

		/// <summary>
		/// Composite Simpson's rule: weights 1,4,2,…,4,1 times timeDelta/3, for the odd sample
		/// counts ComputeOverallAreaUnderCurve passes. For example, 0,1,2 with delta 1 gives
		/// (0+4+2)/3 = 2.
		/// </summary>
		private static double SimpsonsApproximation(float[] velocities, float timeDelta)
		{
			double num = 0.0;
			for (int i = 0; i < velocities.Length; i++)
			{
				float num2 = velocities[i];
				if (i == 0 || i == velocities.Length - 1)
				{
					num += (double)num2;
				}
				else if (i % 2 == 1)
				{
					num += (double)(4f * num2);
				}
				else
				{
					num += (double)(2f * num2);
				}
			}
			return (double)(timeDelta / 3f) * num;
		}

		private double ComputeNetVolumeRightRule(float area, float[] velocities, float[] times)
		{
			double num = this.RightRuleApproximation(velocities, times);
			return (double)area * num;
		}

		/// <summary>
		/// Right-endpoint sum: each interval takes the later sample's value times the absolute time
		/// gap.
		/// </summary>
		private double RightRuleApproximation(float[] velocities, float[] times)
		{
			double num = 0.0;
			for (int i = 1; i < velocities.Length; i++)
			{
				num += (double)(velocities[i] * Math.Abs(times[i] - times[i - 1]));
			}
			return num;
		}

		/// <summary>
		/// Trapezoid sum over absolute time gaps, so times out of order still add positive widths.
		/// </summary>
		private static double TrapezoidalApproximation(float[] velocities, float[] times)
		{
			double num = 0.0;
			for (int i = 0; i < velocities.Length - 1; i++)
			{
				num += (double)((velocities[i] + velocities[i + 1]) * Math.Abs(times[i] - times[i + 1]) / 2f);
			}
			return num;
		}

		/// <summary>
		/// Walks the samples for sign changes, and zero samples count as neither sign. Entering a
		/// negative run from a positive sample resets the run buffers and adds the fitted partial
		/// area around that crossing. Leaving the run adds the crossing piece plus the integral of
		/// the buffered negative samples.
		/// </summary>
		public static double ComputeNegativeAreaUnderCurve(float[] values, float[] times)
		{
			int num = times.Length;
			double result = 0.0;
			List<float> list = new List<float>();
			List<float> list2 = new List<float>();
			for (int i = 0; i < num; i++)
			{
				if (values[i] < 0f)
				{
					if (i >= 1 && values[i - 1] > 0f)
					{
						list = new List<float>();
						list2 = new List<float>();
						result += RoiOverTime.ComputeIntegratedArea(values, times, i);
					}
					list.Add(values[i]);
					list2.Add(times[i]);
				}
				else if (values[i] > 0f && i >= 1 && values[i - 1] < 0f)
				{
					result += RoiOverTime.ComputeIntegratedArea(values, times, i);
					result += RoiOverTime.ComputeOverallAreaUnderCurve(list.ToArray(), list2.ToArray());
				}
			}
			return result;
		}

		/// <summary>
		/// Fits a quadratic through three samples: i−2, i−1 and i when i is last, otherwise i−1, i
		/// and i+1. It integrates from times[i−1] to the first root strictly inside (times[i−1],
		/// times[i]). It returns 0 when no such root exists or the fit reports no real roots.
		/// </summary>
		private static double ComputeIntegratedArea(float[] values, float[] times, int i)
		{
			double result = 0.0;
			List<float> list = new List<float>();
			List<float> list2 = new List<float>();
			int num = 0;
			int num2 = times.Length;
			if (i == num2 - 1 && i - 2 >= 0)
			{
				list.Add(times[i - 2]);
				list.Add(times[i - 1]);
				list.Add(times[i]);
				list2.Add(values[i - 2]);
				list2.Add(values[i - 1]);
				list2.Add(values[i]);
				num = 1;
			}
			else if (i + 1 < num2)
			{
				list.Add(times[i - 1]);
				list.Add(times[i]);
				list.Add(times[i + 1]);
				list2.Add(values[i - 1]);
				list2.Add(values[i]);
				list2.Add(values[i + 1]);
				num = 0;
			}
			List<double> list3;
			Func<double, double, double> func2;
			if (RoiOverTime.FindXInterceptByCurve(list.ToArray(), list2.ToArray(), out list3, out func2))
			{
				foreach (double current in list3)
				{
					if (current > (double)list[num] && current < (double)list[num + 1])
					{
						result = func2((double)list[num], current);
						break;
					}
				}
			}
			return result;
		}

		private static float FindXIntercept(float startX, float startY, float endX, float endY)
		{
			return -startY * (endX - startX) / (endY - startY) + startX;
		}

		/// <summary>
		/// Builds the Lagrange quadratic a·x²+b·x+c through three points with distinct x values,
		/// returns its roots, and returns a definite-integral function. For example, (0,1), (1,0)
		/// and (2,1) give a=1, b=−2, c=1, a zero discriminant and the double root 1. A negative
		/// discriminant returns false, with both roots left at 0.
		/// </summary>
		private static bool FindXInterceptByCurve(float[] xvals, float[] yvals, out List<double> roots, out Func<double, double, double> areaFunc)
		{
			roots = new List<double>();
			bool result = true;
			float num = xvals[0];
			float num2 = xvals[1];
			float num3 = xvals[2];
			float num4 = yvals[0];
			float num5 = yvals[1];
			float num6 = yvals[2];
			double num7 = (double)(num4 / (num - num2) / (num - num3));
			double num8 = (double)(num5 / (num2 - num) / (num2 - num3));
			double num9 = (double)(num6 / (num3 - num) / (num3 - num2));
			double num10 = num7 + num8 + num9;
			double num11 = -((double)num * (num8 + num9) + (double)num3 * (num7 + num8) + (double)num2 * (num7 + num9));
			double num12 = num7 * (double)num2 * (double)num3 + num8 * (double)num * (double)num3 + num9 * (double)num * (double)num2;
			double num13 = num11 * num11 - 4.0 * num10 * num12;
			double num14 = 0.0;
			double num15 = 0.0;
			if (num13 > 0.0)
			{
				num14 = (-num11 + Math.Sqrt(num13)) / 2.0 / num10;
				num15 = (-num11 - Math.Sqrt(num13)) / 2.0 / num10;
			}
			else if (num13 == 0.0)
			{
				num15 = (num14 = -num11 / 2.0 / num10);
			}
			else
			{
				result = false;
			}
			roots.Add(num14);
			roots.Add(num15);
			// Definite integral of the fitted quadratic from lo to up.
			areaFunc = ((double lo, double up) => num10 / 3.0 * (up * up * up - lo * lo * lo) + num11 / 2.0 * (up * up - lo * lo) + num12 * (up - lo));
			return result;
		}

		private float CalculateVolume(float vel, float area, float time)
		{
			return vel * area * time;
		}

		/// <summary>
		/// Mean velocity times area times time. An empty array divides 0 by 0 and yields NaN.
		/// </summary>
		private float EstimateVolume(float[] velocities, float area, float time, int numFrames)
		{
			float num = 0f;
			float[] array = velocities;
			for (int i = 0; i < array.Length; i++)
			{
				float num2 = array[i];
				num += num2;
			}
			num /= (float)velocities.Length;
			return num * area * time;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The title and labels set here are replaced by whichever Add method runs. Subscribing
		/// LoadGraph to the graph's Load event is what starts the plotting.
		/// </summary>
		private void InitializeComponent()
		{
			this.graph = new GraphXY();
			base.SuspendLayout();
			this.graph.Dock = DockStyle.Fill;
			this.graph.Font = new Font("Microsoft Sans Serif", 7f);
			this.graph.Location = new Point(0, 0);
			this.graph.Margin = new Padding(5, 5, 5, 5);
			this.graph.MinimumSize = new Size(233, 231);
			this.graph.Name = "graph";
			this.graph.Padding = new Padding(49, 33, 29, 39);
			this.graph.Size = new Size(680, 658);
			this.graph.TabIndex = 0;
			this.graph.Title = "Graph";
			this.graph.XAuto = true;
			this.graph.XLabel = "X's";
			this.graph.XMax = 100f;
			this.graph.XMin = 0f;
			this.graph.XStep = 20f;
			this.graph.YAuto = true;
			this.graph.YLabel = "Y's";
			this.graph.YMax = 100f;
			this.graph.YMin = 0f;
			this.graph.YStep = 20f;
			this.graph.Load += new EventHandler(this.LoadGraph);
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(680, 658);
			base.Controls.Add(this.graph);
			base.Margin = new Padding(4, 4, 4, 4);
			base.Name = "RoiOverTime";
			base.ShowIcon = false;
			this.Text = "Region of Interest(ROI) Over Time";
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Passes every client-size change on to the graph's own handler, after the base processing
		/// has run.
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			this.graph.graph_OnClientSizeChanged(this, e);
		}
	}
}
