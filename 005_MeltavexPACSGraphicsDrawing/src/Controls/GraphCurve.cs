/*
 * Plots an array of y values as a bar-like curve in a 0..1 coordinate space, either filled down to
 * the baseline or as a line. OnRenderScene turns YValues into a vertex list once and reuses it
 * until Filled or YValues change; both setters dispose the list through Reset. OnPaintGDI draws a
 * fixed sample series with GDI+ instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class GraphCurve : DrawingControl
	{
        private IContainer components;

		public GraphCurve()
		{
			InitializeComponent();
		}

        private bool _filled = true;
        [DefaultValue(true),
        Category("Appearance"),
        Description("Fill under the curve.")]
        public bool Filled
        {
            get { return _filled; }
            set { _filled = value; Reset(); }
        }

		private float _rangeStart = 0;
		public float RangeStart
		{
			get { return _rangeStart; }
			set { _rangeStart = value; }
		}

		private float _rangeEnd = 1;
		public float RangeEnd
		{
			get { return _rangeEnd; }
			set { _rangeEnd = value; }
		}

		/// <summary>
		/// Read in plot-height units, where 1 is the top edge; larger values go beyond it.
		/// </summary>
		private float[] _yValues;
		public float[] YValues
		{
			get { return _yValues; }
			set { _yValues = value; Reset(); }
		}
		/// <summary>
		/// Built in OnRenderScene; its drawing type follows Filled at the time it is built.
		/// </summary>
		private IVertexList3D _vertices;

		private void Reset()
		{
			if (_vertices != null)
			{
				_vertices.Dispose();
				_vertices = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			Reset();
			base.Dispose(disposing);
		}

		protected override void OnPaintGDI(PaintEventArgs e)
		{
			float[] test = new float[]{0,1,.1f, .1f,.3f,0,0};
			List<Point> points = new List<Point>();
			for (int i = 0; i < test.Length; i++)
			{
				// GDI y grows downward, so each value is flipped before it is scaled to Height.
				float y = 1 - test[i];
				points.Add(new Point((i * Width) / (test.Length-1), (int)(y * Height)));
			}
			if (!_filled)
				e.Graphics.DrawCurve(new Pen(ForeColor), points.ToArray());
			else
			{
				// Two corner points close the shape along the bottom edge, so the fill reaches the
				// baseline.
				points.Add(new Point(Width, Height));
				points.Add(new Point(0, Height));
				e.Graphics.FillClosedCurve(new SolidBrush(ForeColor), points.ToArray());
			}
			base.OnPaintGDI(e);
		}

		protected override void OnRenderScene(IRenderer renderer)
		{
			base.OnRenderScene(renderer);
			if (_vertices == null && _yValues != null && _yValues.Length > 0)
			{
				_vertices = GraphicsProvider.CreateVertexList3D(_filled ? DrawingType.TriangleStrip : DrawingType.LineStrip);
				int count = _yValues.Length;
                // Samples are grouped so there is about one bar per pixel column or fewer: 1000
                // values across 300 pixels give a step of 4.
                int stepSize = (int)Math.Ceiling((float)count / Width);
				float eps = 1 / (float)Width;
				float eps2 = 2 * eps;
				float y = 0;
				for (int i = 0; i < count; i++)
				{
					float yCurrent = _yValues[i];
					// Small positive values are raised to two pixel-widths of height so that
					// nonzero samples stay visible.
					if (yCurrent > 0 && yCurrent < eps2)
						yCurrent = eps2;
					if (yCurrent > y)
						y = yCurrent;
					// At the end of each group, a bar as tall as the group's largest value is
					// emitted at x = i/count and again eps to the right. In filled mode each top
					// vertex comes after a baseline vertex, so the triangle strip fills down to
					// zero.
					if ((i+1) % stepSize == 0)
					{
						float x = ((float)i) / count;
						if (_filled)
							_vertices.AddVertex(new Vector3(x, 0, 0));
						_vertices.AddVertex(new Vector3(x, y, 0));
						x += eps;
						if (_filled)
							_vertices.AddVertex(new Vector3(x, 0, 0));
						_vertices.AddVertex(new Vector3(x, y, 0));
						// The next group starts its maximum from zero.
						y = 0;
					}
				}
			}
			if (_vertices == null)
				return;

			SimpleParams p = new SimpleParams();
			p.Renderer.WorldTransform = Matrix.Identity;
			p.Renderer.ViewTransform = Matrix.Identity;
			// The same 0..1 orthographic space as the vertex x and y values.
			p.Renderer.ProjectionTransform = Matrix.OrthoOffCenterLH(0, 1, 0, 1, 0, 10);
			p.Color = PixelValue.FromArgb(ForeColor.ToArgb());
			p.Vertices3D = _vertices;
			renderer.Draw(p);
		}

		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
