/*
 * Draws a color bar that shows how the current VolumeSettings color map and slope/intercept render
 * a ramp of values from RangeStart to RangeEnd, and can mark the window edges on it. OnDrawSelf
 * builds a one-dimensional 3D texture on demand, filled with a linear gradient between the two
 * range values. It then draws that texture over a unit rectangle through the renderer's volume
 * path, so the color map, alpha multiplier and blending apply as they would to image data.
 * Changing either range end disposes the texture, and the next draw rebuilds it. OnPaintGDI is a
 * simpler path that paints a fixed transparent-to-red gradient.
 */
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    [DefaultProperty("Draw Horizontally")]
	public class Gradient3DPanel : TransparentControl
	{
		/// <summary>
		/// Gradient texture built in OnDrawSelf; Reset sets it back to null, which forces a rebuild
		/// on the next draw.
		/// </summary>
		private ITexture3D _volume;
		/// <summary>
		/// Builds textures from color maps; the panel owns it and disposes it in Dispose.
		/// </summary>
		private ColorMapTextureCache _textureCache = new ColorMapTextureCache();

		public Gradient3DPanel()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// The gradient texture is released before the color-map cache and the base control.
			Reset();
			if (_textureCache != null)
				_textureCache.Dispose();
			base.Dispose(disposing);
		}

		private void Reset()
		{
			if (_volume != null)
			{
				_volume.Dispose();
				_volume = null;
			}
		}

		private float _rangeStart = 0;
		public float RangeStart
		{
			get { return _rangeStart; }
			// Setting a range end drops the texture, because its texel values were filled from the
			// old endpoints.
			set { _rangeStart = value; Reset(); }
		}

		private float _rangeEnd = 1;
		public float RangeEnd
		{
			get { return _rangeEnd; }
			set { _rangeEnd = value; Reset(); }
		}

		private float _alphaMultiplier = 2f;
		public float AlphaMultiplier
		{
			get { return _alphaMultiplier; }
			set { _alphaMultiplier = value; }
		}

		private bool _showWindow = false;
		public bool ShowWindow
		{
			get { return _showWindow; }
			set { _showWindow = value; }
		}

		bool _orientHorizontal = true;
        [DefaultValue(true),
        Category("Appearance"),
        Description("True: Draw from left to right; False: from top to bottom")]
		public bool OrientHorizontal
		{
			get { return _orientHorizontal; }
			set { _orientHorizontal = value; }
		}

		private VolumeSettings _volumeSettings;
		public VolumeSettings VolumeSettings
		{
			get { return _volumeSettings; }
			set { _volumeSettings = value; }
		}

		private IDrawingContainer _container;
		public IDrawingContainer DrawingContainer
		{
			get { return _container; }
			set { _container = value; }
		}

		/// <summary>
		/// The value v at which slope*v + intercept reaches 0, which is the lower window edge; with
		/// slope 2 and intercept -0.5 this is 0.25. VolumeSettings must be non-null.
		/// </summary>
		private float WindowBottom
		{
			get { return -VolumeSettings.GetIntercept(null) / VolumeSettings.GetSlope(null); }
		}

		private float WindowTop
		{
			// The value at which slope*v + intercept reaches 1, which is the upper window edge;
			// with slope 2 and intercept -0.5 this is 0.75.
			get { return (1 - VolumeSettings.GetIntercept(null)) / VolumeSettings.GetSlope(null); }
		}

		protected override void OnPaintGDI(PaintEventArgs e)
		{
			if (_orientHorizontal)
			{
				using (Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, Color.Transparent, Color.Red, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
					e.Graphics.FillRectangle(b, ClientRectangle);
			}
			else
			{
				using (Brush b = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, Color.Transparent, Color.Red, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
					e.Graphics.FillRectangle(b, ClientRectangle);
			}
			if (ShowWindow)
			{
				// In GDI mode the lines sit at fixed thirds of the width, not at the actual window
				// edges.
				int x = Width / 3;
				e.Graphics.DrawLine(Pens.Gray, x, 0, x, Height);
				x = 2 * Width / 3;
				e.Graphics.DrawLine(Pens.Gray, x, 0, x, Height);
			}
		}

		protected override void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
		{
			// Nothing is drawn until VolumeSettings is assigned, because both the color map and
			// the slope/intercept come from it.
			if (VolumeSettings == null)
				return;
			if (_orientHorizontal)
			{
				// Rebuilt when missing or narrower than the control; the horizontal ramp is 512
				// texels wide, with RangeStart at x 0 and RangeEnd at x 512.
				if (_volume == null || _volume.PixelRegion.Width < Width)
				{
					if (_volume != null)
						_volume.Dispose();
					PixelRegion pr = new PixelRegion(512, 1, 1, PixelType.UnsignedByte);
					TestPatterns.GradientPattern3D gp = new TestPatterns.GradientPattern3D(pr, new Vector3(0, 0, 0), PixelValue.FromFloat(_rangeStart), new Vector3(512, 0, 0), PixelValue.FromFloat(_rangeEnd));
					_volume = GraphicsProvider.CreateSingleTexture3D(pr, 1);
					// The texture is locked for writing while the pattern fills it, and unlocked
					// before it is drawn.
					gp.Fill(_volume.LockForWriting());
					_volume.UnlockAll();
				}
			}
			else
			{
				// The vertical ramp is one texel wide and exactly Height texels tall, so it is
				// rebuilt when the control grows taller.
				if (_volume == null || _volume.PixelRegion.Height < Height)
				{
					if (_volume != null)
						_volume.Dispose();
					PixelRegion pr = new PixelRegion(1, Height, 1, PixelType.UnsignedByte);
					TestPatterns.GradientPattern3D gp = new TestPatterns.GradientPattern3D(pr, new Vector3(0, 0, 0), PixelValue.FromFloat(_rangeStart), new Vector3(0, Height, 0), PixelValue.FromFloat(_rangeEnd));
					_volume = GraphicsProvider.CreateSingleTexture3D(pr, 1);
					gp.Fill(_volume.LockForWriting());
					_volume.UnlockAll();
				}
			}
			ITexture3DParams p3d = renderer.NewTexture3DParams();
			p3d.Renderer.WorldTransform = Matrix.Identity;
			p3d.Renderer.ViewTransform = Matrix.Identity;
			// Identity world and view transforms with an orthographic 0..1 projection map the unit
			// rectangle onto the whole control, the same space the window lines use below.
			p3d.Renderer.ProjectionTransform = Matrix.OrthoOffCenterLH(0, 1, 0, 1, 0, 10);
			p3d.Lighting.LightingTechnique = LightingTechnique.None;
			p3d.Blending.BlendingTechnique = BlendingTechnique.Average;
			ColorMap colorMap = this.VolumeSettings.ColorMap;
			// Tissue color maps take slope and intercept from the rescale info of the first
			// Image3DModel in the scene. With no container or no model, slope 1 and intercept 0
			// are used.
			if (colorMap != null && colorMap is ColorMapTissues)
			{
				float slope = 1; float intercept = 0;
				if (DrawingContainer != null)
				{
					Image3DModel img3d = DrawingContainer.Scene.GetFirstDecendantOfType<Image3DModel>();
					if (img3d != null)
						(colorMap as ColorMapTissues).GetSlopeIntercept(img3d.Texture.PixelRegion.PixelInfo.SignShifted, img3d.Texture.PixelRegion.PixelInfo.RescaleSlope, img3d.Texture.PixelRegion.PixelInfo.RescaleIntercept, out slope, out intercept);
				}
				p3d.Volume.Slope = slope;
				p3d.Volume.Intercept = intercept;
			}
			else
			{
				// Other color maps take slope and intercept straight from VolumeSettings.
				p3d.Volume.Intercept = this.VolumeSettings.GetIntercept(null);
				p3d.Volume.Slope = this.VolumeSettings.GetSlope(null);
			}
			p3d.PlaneCount = 1;
			p3d.AlphaMultiplier = _alphaMultiplier;
			if (colorMap != null)
				p3d.ColorMap = _textureCache.GetTexture(GraphicsProvider, colorMap);

			p3d.Volume.Texture = _volume;
			p3d.Vertices3D = GraphicsProvider.UnitRectangle;
			renderer.Draw(p3d);
			if (ShowWindow)
			{
				// Two vertical segments, one per window edge, built as a LineList of four vertices
				// spanning y 0 to 1.
				List<Vector3> verts = new List<Vector3>(4);
				float x = MapToMyRange(WindowBottom);
				verts.Add(new Vector3(x, 0, 0));
				verts.Add(new Vector3(x, 1, 0));
				x = MapToMyRange(WindowTop);
				verts.Add(new Vector3(x, 0, 0));
				verts.Add(new Vector3(x, 1, 0));

				ISimpleParams sim = renderer.NewSimpleParams();
				// Copies the gradient's transforms so the lines share its 0..1 coordinate space.
				sim.Renderer.WorldTransform = p3d.Renderer.WorldTransform;
				sim.Renderer.ViewTransform = p3d.Renderer.ViewTransform;
				sim.Renderer.ProjectionTransform = p3d.Renderer.ProjectionTransform;
				sim.Color = PixelValue.FromArgb(Color.Gray.ToArgb());
				sim.SetVertices3D(verts, DrawingType.LineList);
				renderer.Draw(sim);
			}
		}

		/// <summary>
		/// Maps a value to its position between RangeStart and RangeEnd: with start 0.2 and end
		/// 0.6, the value 0.4 maps to 0.5, and values outside the range land outside 0..1. Equal
		/// ends give a zero divisor, and float division then yields infinity or NaN.
		/// </summary>
		float MapToMyRange(float f)
		{
			float range = RangeEnd - RangeStart;
			return (f - RangeStart) / range;
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // Gradient3DPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "Gradient3DPanel";
            this.Size = new System.Drawing.Size(205, 174);
            this.ResumeLayout(false);

		}
	}
}
