/*
 * Draws a gradient strip with optional tick marks and value labels: LoadResources, run once the
 * control loads at run time, fills a 2D texture with a gradient and creates one label per tick
 * value. On each draw OnDrawSelf stretches that texture over the control, colouring it through
 * ColorMap when one is set, then draws ticks in the bar's unit space and moves the labels beside
 * it. Five fixed values, 1 to 5, supply the labels. The horizontal gradient runs red to blue,
 * while the vertical one runs from RangeStart at the top to RangeEnd at the bottom.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.TestPatterns;

using Pen = System.Drawing.Pen;
using System.ComponentModel;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class Gradient2DControl : TransparentControl {
		#region private member variables, constants
		private float _rangeStart = 0.0f;
		private float _rangeEnd = 1.0f;
		/// <summary>
		/// Picks which axis the gradient, ticks and labels follow.
		/// </summary>
		private bool _orientHorizontal = false;
		private IDrawingContainer _container = null;
		private ITexture2D _texture = null;
		private Matrix _worldTx;
		private List<Label2D> _valueTexts = null;
		#endregion

		#region public properties
		public float RangeStart
		{
			get { return _rangeStart; }
			set { _rangeStart = value; Reset(); }
		}

		public float RangeEnd
		{
			get { return _rangeEnd; }
			set { _rangeEnd = value; Reset(); }
		}

		[DefaultValue(false), Category("Appearance"),
		Description("True: Draw from left to right. False: Draw from top to bottom.")]
		public bool OrientHorizontal
		{
			get { return _orientHorizontal; }
			set { _orientHorizontal = value; }
		}

		public IDrawingContainer DrawingContainer
		{
			get { return _container; }
			set { _container = value; }
		}

		public DrawType DrawType
		{
			get { return DrawType.Tool; }
		}
		#endregion

		#region public methods
		public Gradient2DControl()
		{
			InitializeComponent();
			// Five fixed ticks labelled 1 to 5; the drawing code needs at least two ticks because
			// it divides by TicksNum - 1.
			TicksNum = 5;
			TickValues = new float[] { 1, 2, 3, 4, 5 };

			// An empty region keeps the window's own surface hidden; content appears only through
			// OnDrawSelf.
			this.Region = new Region(new Rectangle(0, 0, 0, 0));
		}

		public Gradient2DControl(int posX, int posY)
			: this()
		{
			Width = 32;
			Height = 128;
			Location = new Point(posX, posY);
		}

		public Gradient2DControl(int width, int height, int posX, int posY)
			: this()
		{
			Width = width;
			Height = height;
			Location = new Point(posX, posY);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Resources need the graphics provider, so in the designer or without one the texture
			// and labels are never created.
			if (!this.DesignMode && GraphicsProvider != null)
			{
				LoadResources();
			}
		}

		private void LoadResources()
		{
			IPixelSource textureSource = null;
			var textureRegion = new PixelRegion(Width, Height, PixelType.UnsignedByte);

			if (_orientHorizontal)
			{
				// The texture is rebuilt only when missing or shorter than the control along the
				// gradient axis.
				if (_texture == null || _texture.PixelRegion.Width < Width)
				{
					if (_texture != null)
						_texture.Dispose();

					// Horizontal: fixed red at the left edge to blue at the right, sampled along
					// the middle row.
					textureSource = new GradientPattern2D(textureRegion,
						new Vector2(0, Height / 2), PixelValue.Red,
						new Vector2(Width, Height / 2), PixelValue.Blue);
				}
			}
			else
			{
				if (_texture == null || _texture.PixelRegion.Height < Height)
				{
					if (_texture != null)
						_texture.Dispose();

					// Vertical: value goes from _rangeStart at the top edge to _rangeEnd at the
					// bottom edge.
					textureSource = new GradientPattern2D(textureRegion,
						new Vector2(Width / 2, 0), PixelValue.FromFloat(_rangeStart),
						new Vector2(Width / 2, Height), PixelValue.FromFloat(_rangeEnd));
				}
			}

			if (textureSource != null)
			{
				_texture = GraphicsProvider.CreateSingleTexture2D(textureRegion, 1);
				textureSource.Fill(_texture.LockForWriting());
				_texture.UnlockAll();
			}

			// Labels are created here, so ShowTickValues must be set before the control loads for
			// OnDrawSelf to find them.
			InitTextMarks();
		}

		int TicksNum = 0;
		float[] TickValues = null;
		public bool ShowTicks = false;
		public bool ShowTickValues = true;
		public ColorMap ColorMap = null;

		private void InitTextMarks()
		{
			if (ShowTickValues)
			{
				_valueTexts = new List<Label2D>();
				for (int i = 0; i < TicksNum; i++)
				{
					// Each label's text is the plain ToString of its tick value, so 1f shows as
					// "1".
					Label2D label = new Label2D(GraphicsProvider)
					{
						DrawType = DrawType.Tool,
						ForeColor = Color.Yellow,
						Font = new Font(FontFamily.GenericSansSerif, 6),
						Text = TickValues[i].ToString(),
						AutoSize = true,
						Region = new Region(new Rectangle(0, 0, 0, 0)),
						TextAlign = ContentAlignment.TopCenter,
						Padding = new Padding(0),
						Margin = new Padding(0)
					};

					_valueTexts.Add(label);
					Controls.Add(label);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Releases the gradient texture and then the colour map texture cache.
			Reset();

			if (_textureCache != null)
				_textureCache.Dispose();

			base.Dispose(disposing);
		}

		private void Reset()
		{
			if (_texture != null)
			{
				_texture.Dispose();
				_texture = null;
			}
		}

		/// <summary>
		/// maps a value in [RangeStart, RangeEnd] to [0, 1] range
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		private float MapToMyRange(float f)
		{
			var range = RangeEnd - RangeStart;
			return (f - RangeStart) / range;
		}
		#endregion

		#region Overriden methods

		/// <summary>
		/// Turns ColorMap into a texture for the renderer; disposed with the control.
		/// </summary>
		ColorMapTextureCache _textureCache = new ColorMapTextureCache();
		/// <summary>
		/// Fixed red-to-blue GDI fill along the orientation, independent of ColorMap and the range.
		/// </summary>
		protected override void OnPaintGDI(PaintEventArgs e)
		{
			if (_orientHorizontal)
			{
				using (Brush b = new LinearGradientBrush(ClientRectangle, Color.Red, Color.Blue, LinearGradientMode.Horizontal))
				{
					e.Graphics.FillRectangle(b, ClientRectangle);
				}
			}
			else
			{
				using (Brush b = new LinearGradientBrush(ClientRectangle, Color.Red, Color.Blue, LinearGradientMode.Vertical))
				{
					e.Graphics.FillRectangle(b, ClientRectangle);
				}
			}
		}

		protected override void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
		{
			// Scale then translate, so the unit rectangle covers the control's pixels at Location.
			_worldTx = Matrix.Identity * Matrix.Scaling(Width, Height, 1) * Matrix.Translation(Location.X, Location.Y, 0);
			Matrix proj = Matrix.OrthoOffCenterLH(0, container.Viewport.Width, container.Viewport.Height, 0, 0, 1);

			ITexture2DParams tparams = renderer.NewTexture2DParams();
			{
				tparams.Renderer.WorldTransform = _worldTx;
				tparams.Renderer.ViewTransform = Matrix.Identity;
				tparams.Renderer.ProjectionTransform = proj;
				tparams.Blending.BlendingTechnique = BlendingTechnique.None;

				if (ColorMap != null)
				{
					tparams.ColorMap = _textureCache.GetTexture(GraphicsProvider, ColorMap);
				}
				tparams.Image.Texture = _texture;
				tparams.Image.Intercept = 0;
				// Slope 1 and intercept 0 pass texture values to the colour map as they are.
				tparams.Image.Slope = 1;
				tparams.Vertices3D = GraphicsProvider.UnitRectangle;
				renderer.Draw(tparams);
			}

			int offset;
			if (OrientHorizontal)
			{
				// Start of the mark area: two pixels past the bar's far edge.
				offset = Height + 2;
			}
			else
			{
				offset = Width + 2;
			}
			// Handle tick marks
			if (ShowTicks)
			{
				List<Vector3> verts = new List<Vector3>();
				// Ticks are in the bar's unit space: 5 ticks give steps of 0.25, later scaled by
				// _worldTx.
				float seg = (float)1.0f / (TicksNum - 1);
				for (int i = 0; i < TicksNum; i++)
				{
					if (OrientHorizontal)
					{
						verts.Add(new Vector3(i * seg, 0, 0));
						// Tick length scales with the bar: 0.1 of Height here, so a 128-pixel bar
						// gets 12.8-pixel ticks.
						verts.Add(new Vector3(i * seg, 0.1f, 0));
					}
					else
					{
						verts.Add(new Vector3(0, i * seg, 0));
						verts.Add(new Vector3(0.05f, i * seg, 0));
					}
				}

				Matrix MarkTransform;
				if (OrientHorizontal)
				{
					// Multiplied after _worldTx, so the offset moves the ticks in pixels rather
					// than being scaled.
					MarkTransform = Matrix.Translation(0, offset, 0);
				}
				else
				{
					MarkTransform = Matrix.Translation(offset, 0, 0);
				}
				ISimpleParams simpleParams = renderer.NewSimpleParams();
				{
					simpleParams.Renderer.WorldTransform = _worldTx * MarkTransform;
					simpleParams.Renderer.ViewTransform = Matrix.Identity;
					simpleParams.Renderer.ProjectionTransform = proj;
					simpleParams.Color = PixelValue.Green;
					simpleParams.SetVertices3D(verts, DrawingType.LineList);
					renderer.Draw(simpleParams);
				}
			}

			// Handle text marks
			if (ShowTickValues)
			{
				int seg;
				if (OrientHorizontal)
				{
					// Integer step: Height 128 with 5 ticks gives 32, placing vertical labels at
					// -2, 30, 62, 94 and 126 from Location.Y.
					seg = Width / (TicksNum - 1);
				}
				else
				{
					seg = Height / (TicksNum - 1);
				}

				if (OrientHorizontal)
				{
					for (int i = 0; i < TicksNum; i++)
					{
						// Labels sit four pixels past the tick start, shifted 4 pixels left toward
						// their tick.
						Point loc = new Point(Location.X - 4 + (i * seg), Location.Y + offset + 4);
						_valueTexts[i].Location = loc;
					}
				}
				else
				{
					for (int i = 0; i < TicksNum; i++)
					{
						// Vertical labels go top-down in TickValues order, so the first value
						// appears at the top.
						Point loc = new Point(Location.X + offset + 4, Location.Y + (i * seg) - 2);
						_valueTexts[i].Location = loc;
					}
				}
			}
		}
		#endregion

		private void InitializeComponent()
		{
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
	}//class Gradient2DControl
}//namespace Meltavex.PACS.Graphics.Drawing
