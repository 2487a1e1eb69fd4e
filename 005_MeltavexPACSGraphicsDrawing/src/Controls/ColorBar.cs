/*
 * Draws a colour bar for a volume colour map: a one-texel-thick float gradient from RangeStart to
 * RangeEnd is loaded as a 3D texture, then coloured through the current colour map when the
 * renderer draws the control. LoadTexture must run before drawing, because it builds that texture
 * and creates the value, manual and threshold labels that OnDrawSelf later positions. Label values
 * come from LabelMin and LabelMax, and the same range places the manual and threshold labels and
 * ticks. Marks and labels sit beside the bar, below it when horizontal and to its right when
 * vertical.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.TestPatterns;

using Pen = System.Drawing.Pen;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class ColorBar : TransparentControl {
		#region private member variables, constants
		/// <summary>
		/// Ends of the gradient written into the volume texture; the setters dispose the textures
		/// so the next LoadTexture rebuilds with the new range.
		/// </summary>
		private float _rangeStart = 0.0f;
		private float _rangeEnd = 1.0f;
		private IDrawingContainer _container = null;
		private ITexture2D _texture = null;
		/// <summary>
		/// Maps the renderer's unit rectangle onto the control's pixel rectangle; rebuilt on every
		/// draw.
		/// </summary>
		private Matrix _worldTx;
		/// <summary>
		/// Evenly spaced value labels, one per entry of LabelValues, created by InitLabelTexts.
		/// </summary>
		private List<Label2D> _labels = null;
		/// <summary>
		/// Labels for values given through SetManualLabelValue; index i here matches index i of
		/// _manualLabelValues.
		/// </summary>
		private List<Label2D> _manualLabels = null;
		private List<float> _manualLabelValues = null;
		/// <summary>
		/// Created only when ShowLabelText is true at LoadTexture time; until then ThresholdValue
		/// only stores the number.
		/// </summary>
		private Label2D _thresholdLabel = null;
		private float _thresholdValue = 0;
		/// <summary>
		/// Distance in pixels from the bar's near edge to the tick marks, and from there to the
		/// label column; both are recomputed in OnDrawSelf.
		/// </summary>
		private int _markOffset = 0;
		private int _labelOffset = 0;
		private int _labelFont = 6;
		/// <summary>
		/// Pixel gap between bar and ticks and between ticks and labels.
		/// </summary>
		private int _markPadding = 2;
		/// <summary>
		/// Tick length in pixels, drawn across the bar's long axis.
		/// </summary>
		private int _tickmarkLen = 4;
		private ColorMap _colorMap = null;
		private VolumeSettings _volumeSettings;
		/// <summary>
		/// Turns a ColorMap into a texture for the renderer; disposed with the control.
		/// </summary>
		private ColorMapTextureCache _textureCache = new ColorMapTextureCache();
		/// <summary>
		/// Float texture holding the gradient values that the colour map colours.
		/// </summary>
		private ITexture3D _volumeTex = null;
		private float _alphaMultiplier = 2f;
		private System.ComponentModel.IContainer components;
		#endregion

		#region public properties
		public float RangeStart
		{
			get { return _rangeStart; }
			// Disposing here means a changed range only shows after LoadTexture is called again.
			set { _rangeStart = value; Reset(); }
		}

		public float RangeEnd
		{
			get { return _rangeEnd; }
			set { _rangeEnd = value; Reset(); }
		}

		[DefaultValue(false), Category("Appearance"),
		Description("True: Draw from left to right. False: Draw from top to bottom.")]
		public bool OrientHorizontal { get; set; }

		public IDrawingContainer DrawingContainer
		{
			get { return _container; }
			set { _container = value; }
		}

		public DrawType DrawType
		{
			get { return DrawType.Tool; }
		}

		public float ThresholdValue
		{
			get { return _thresholdValue; }
			set
			{
				// Format "0.#" keeps at most one decimal, so 12.34 shows as "12.3" and 12 as "12".
				if (_thresholdValue != value)
				{
					_thresholdValue = value;
					if (_thresholdLabel != null)
					{
						_thresholdLabel.Text = value.ToString("0.#");
					}
				}
			}
		}
		public int TicksCount { get; set; }
		public float[] LabelValues { get; set; }
		public bool ShowTicks { get; set; }
		public bool ShowLabelText { get; set; }
		public ColorMap ColorMap
		{
			// The backing field is overwritten from VolumeSettings on every read, so a value
			// assigned through the setter is replaced on the next read; VolumeSettings must be set
			// first or this read throws.
			get
			{
				if (DrawingContainer is FusionContainer3D)
				{
					_colorMap = VolumeSettings.FusionColorMap;
				}
				else
				{
					_colorMap = VolumeSettings.ColorMap;
				}
				return _colorMap;
			}
			set { _colorMap = value; }
		}

		public VolumeSettings VolumeSettings
		{
			get { return _volumeSettings; }
			set { _volumeSettings = value; }
		}

		public float AlphaMultiplier
		{
			get { return _alphaMultiplier; }
			set { _alphaMultiplier = value; }
		}
		public bool HasPixelPadding { get; set; }
		public float PixelPaddingValue { get; set; }
		public float LabelMax { get; set; }
		public float LabelMin { get; set; }
		public bool IsAutoLabel { get; set; }



		#endregion

		#region public methods
		public ColorBar()
		{
			InitializeComponent();
			// Placeholder values; InitLabelTexts replaces them with values computed from LabelMin
			// and LabelMax when labels are shown.
			LabelValues = new float[] { 1, 2, 3, 4, 5 };
			TicksCount = LabelValues.Length;
			// An empty region leaves no part of the window itself visible; the bar appears only
			// through OnDrawSelf.
			this.Region = new Region(new Rectangle(0, 0, 0, 0));
			IsAutoLabel = true;
			ShowLabelText = true;
			ShowTicks = false;
			_labels = new List<Label2D>();
			_manualLabels = new List<Label2D>();
			_manualLabelValues = new List<float>();
		}

		public ColorBar(int posX, int posY)
			: this()
		{
			Width = 32;
			Height = 128;
			Location = new Point(posX, posY);
		}

		public ColorBar(int width, int height, int posX, int posY)
			: this()
		{
			Width = width;
			Height = height;
			Location = new Point(posX, posY);
		}

		protected override void Dispose(bool disposing)
		{
			// Textures are released before the colour map cache and before the base control is
			// disposed.
			Reset();

			if (_textureCache != null)
				_textureCache.Dispose();

			base.Dispose(disposing);
		}

		public void LoadTexture()
		{
			IPixelSource textureSource = null;
			IPixelSource volumeSource = null;

			var textureRegion = new PixelRegion(Width, Height, PixelType.UnsignedByte);
			PixelRegion volumeRegion = null;

			if (OrientHorizontal)
			{
				if (_volumeTex == null || _volumeTex.PixelRegion.Width < Width)
				{
					if (_volumeTex != null)
						_volumeTex.Dispose();

					// A Width x 1 x 1 float volume: one value per pixel column along the bar.
					volumeRegion = new PixelRegion(Width, 1, 1, PixelType.Float);
					PixelRegion region = volumeRegion;
					Vector3 p1 = new Vector3(0, 0, 0);
					Vector3 p2 = new Vector3(Width, 0, 0);
					// Value rises linearly from _rangeStart at x = 0 to _rangeEnd at x = Width.
					volumeSource = new GradientPattern3D(region, p1, PixelValue.FromFloat(_rangeStart), p2, PixelValue.FromFloat(_rangeEnd));
					_volumeTex = GraphicsProvider.CreateSingleTexture3D(volumeRegion, 1);
					volumeSource.Fill(_volumeTex.LockForWriting());
					_volumeTex.UnlockAll();
				}
			}
			else
			{
				if (_volumeTex == null || _volumeTex.PixelRegion.Height < Height)
				{
					if (_volumeTex != null)
						_volumeTex.Dispose();

					volumeRegion = new PixelRegion(1, Height, 1, PixelType.Float);
					PixelRegion region = volumeRegion;
					// Vertical bars put _rangeStart at y = Height and _rangeEnd at y = 0, the
					// reverse of screen order, so the start value sits at the bottom.
					Vector3 p1 = new Vector3(0, Height, 0);
					Vector3 p2 = new Vector3(0, 0, 0);
					volumeSource = new GradientPattern3D(region, p1, PixelValue.FromFloat(_rangeStart), p2, PixelValue.FromFloat(_rangeEnd));
				}
			}

			if (textureSource != null)
			{
				_texture = GraphicsProvider.CreateSingleTexture2D(textureRegion, 1);
				textureSource.Fill(_texture.LockForWriting());
				_texture.UnlockAll();
			}

			_volumeTex = GraphicsProvider.CreateSingleTexture3D(volumeRegion, 1);
			volumeSource.Fill(_volumeTex.LockForWriting());
			_volumeTex.UnlockAll();

			// Labels are built last, after the texture, and only here, so manual values must be
			// registered before this call.
			InitLabelTexts();
		}

		private void InitLabelTexts()
		{
			if (ShowLabelText)
			{
				// Overwrites LabelValues and TicksCount; GetLabelValues always returns at least
				// min and max, so TicksCount is at least 2 afterwards.
				LabelValues = GetLabelValues(LabelMin, LabelMax).ToArray();
				TicksCount = LabelValues.Length;
				for (int i = 0; i < TicksCount; i++)
				{
					Label2D value = CreateLabel(LabelValues[i].ToString("0.#"));
					_labels.Add(value);
					this.Controls.Add(value);
				}

				// Each registered manual value gets its own label, paired by index with
				// _manualLabelValues.
				foreach (float _manualLabelValue in _manualLabelValues)
				{
					_manualLabels.Add(CreateLabelFromValue(_manualLabelValue));
				}
				if (_manualLabels.Count > 0)
				{
					this.Controls.AddRange(_manualLabels.ToArray());
				}

				_thresholdLabel = CreateLabelFromValue(ThresholdValue);
				this.Controls.Add(_thresholdLabel);
			}
		}


		private void Reset()
		{
			if (_texture != null)
			{
				_texture.Dispose();
				_texture = null;
			}

			if (_volumeTex != null)
			{
				_volumeTex.Dispose();
				_volumeTex = null;
			}
		}

		/// <summary>
		/// maps a value in [RangeStart, RangeEnd] to [0, 1] range
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		private float MapToMyRange(float f)
		{
			// With RangeStart 0 and RangeEnd 4, f = 1 gives 0.25; equal ends divide by zero and
			// give an infinite or NaN float.
			var range = RangeEnd - RangeStart;
			return (f - RangeStart) / range;
		}

		#endregion

		#region Overriden methods

		/// <summary>
		/// Plain red-to-blue GDI fill along the bar's orientation; it does not use the colour map.
		/// </summary>
		protected override void OnPaintGDI(PaintEventArgs e)
		{
			if (OrientHorizontal)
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
			// Scale first, then translate: the unit rectangle becomes Width x Height pixels placed
			// at Location.
			_worldTx = Matrix.Scaling(Width, Height, 1) * Matrix.Translation(Location.X, Location.Y, 0);
			// Orthographic projection with top 0 and bottom at the viewport height, so world units
			// are pixels with y growing downward.
			Matrix proj = Matrix.OrthoOffCenterLH(0, container.Viewport.Width, container.Viewport.Height, 0, 0, 1);

			// Without VolumeSettings the ColorMap getter cannot run, so nothing is drawn and
			// labels keep their previous positions.
			if (VolumeSettings == null)
				return;

			ITexture3DParams tparams = renderer.NewTexture3DParams();
			{
				tparams.Renderer.WorldTransform = _worldTx;
				tparams.Renderer.ViewTransform = Matrix.Identity;
				tparams.Renderer.ProjectionTransform = proj;
				tparams.Lighting.LightingTechnique = LightingTechnique.None;
				tparams.Blending.BlendingTechnique = BlendingTechnique.None;
				var cm = this.ColorMap;
				if (cm != null)
				{
					// The cache supplies a texture for the map, so the per-draw call does not
					// rebuild it.
					tparams.ColorMap = _textureCache.GetTexture(GraphicsProvider, cm);
				}
				if(cm != null && cm is ColorMapTissues)
				{
					// Defaults of slope 1 and intercept 0 stay in effect when there is no
					// container or no Image3DModel in its scene.
					var slope = 1.0f;
					var intercept = 0.0f;
					if(this.DrawingContainer != null)
					{
						// Tissue maps take slope and intercept from the pixel info of the first
						// image model in the scene, so the bar matches how that image is coloured.
						Image3DModel baseImage = this.DrawingContainer.Scene.GetFirstDecendantOfType<Image3DModel>();
						if(baseImage != null)
						{
							(cm as ColorMapTissues).GetSlopeIntercept(baseImage.Texture.PixelRegion.PixelInfo.SignShifted,
								baseImage.Texture.PixelRegion.PixelInfo.RescaleSlope,
								baseImage.Texture.PixelRegion.PixelInfo.RescaleIntercept,
								out slope, out intercept);
						}
					}
					tparams.Volume.Slope = slope;
					tparams.Volume.Intercept = intercept;
				}
				else
				{
					// Other maps use the slope and intercept that VolumeSettings reports.
					tparams.Volume.Intercept = VolumeSettings.GetIntercept(null);
					tparams.Volume.Slope = VolumeSettings.GetSlope(null);
				}
				tparams.PlaneCount = 1;

				tparams.AlphaMultiplier = _alphaMultiplier;
				tparams.Volume.Texture = _volumeTex;
				tparams.Vertices3D = GraphicsProvider.UnitRectangle;
				renderer.Draw(tparams);
			}

			// Handle tick marks
			if (OrientHorizontal)
			{
				// The bar's thickness: labels and ticks start right after the bar's far edge.
				_markOffset = Height;
			}
			else
			{
				_markOffset = Width;
			}
			if (ShowTicks)
			{
				// Example: a vertical bar 32 wide with ticks gets _markOffset 34 and then
				// _labelOffset 34 + 2 + 4 = 40; without ticks, _labelOffset is 32 + 2 = 34.
				_markOffset += _markPadding;
				var markVertices = GetTickMarkVertices();

				// Tick vertices are in pixels relative to the bar's corner, so only a translation
				// is needed, no scaling.
				Matrix markTx = Matrix.Translation(Location.X, Location.Y, 0);
				if (OrientHorizontal)
				{
					markTx *= Matrix.Translation(0, _markOffset, 0);
				}
				else
				{
					markTx *= Matrix.Translation(_markOffset, 0, 0);
				}

				ISimpleParams simpleParams = renderer.NewSimpleParams();
				{
					simpleParams.Renderer.WorldTransform = markTx;
					simpleParams.Renderer.ViewTransform = Matrix.Identity;
					simpleParams.Renderer.ProjectionTransform = proj;
					simpleParams.Color = PixelValue.Green;
					simpleParams.SetVertices3D(markVertices, DrawingType.LineList);
					renderer.Draw(simpleParams);
				}
			}

			_labelOffset = _markOffset + _markPadding + (ShowTicks ? _tickmarkLen : 0);
			if (ShowLabelText)
			{
				int seg;
				if (OrientHorizontal)
				{
					// Integer division: Height 130 with 5 ticks gives 32-pixel steps, while
					// GetTickMarkVertices uses 32.5.
					seg = Width / (TicksCount - 1);
				}
				else
				{
					seg = Height / (TicksCount - 1);
				}

				Point loc;
				if (OrientHorizontal)
				{
					int y = Location.Y + _labelOffset;
					for (int i = 0; i < TicksCount; i++)
					{
						// The -4 shift matches the one in CalculateLabelLocation, so manual and
						// threshold labels line up with these.
						loc = new Point(Location.X + (i * seg) - 4, y);
						_labels[i].Location = loc;
					}
				}
				else
				{
					int x = Location.X + _labelOffset;
					for (int i = 0; i < TicksCount; i++)
					{
						loc = new Point(x, Location.Y + (i * seg) - 8);
						// Filled in reverse so LabelValues[0], the minimum, sits at the bottom,
						// matching the gradient's direction.
						_labels[TicksCount - 1 - i].Location = loc;
					}
				}

				for (int i = 0; i < _manualLabels.Count; i++)
				{
					// Manual labels are placed by value within LabelMin..LabelMax, not by tick
					// index.
					_manualLabels[i].Location = CalculateLabelLocation(_manualLabelValues[i]);
				}
				_thresholdLabel.Location = CalculateLabelLocation(ThresholdValue);
			}
		}

		private IEnumerable<Vector3> GetTickMarkVertices()
		{
			var result = new List<Vector3>();
			float seg;
			if (OrientHorizontal)
			{
				seg = ((float)Width - 0) / (TicksCount - 1);
				for (int i = 0; i < TicksCount; i++)
				{
					result.Add(new Vector3(i * seg, 0, 0));
					// Each tick is a pair of points for the line list, _tickmarkLen long across
					// the bar.
					result.Add(new Vector3(i * seg, _tickmarkLen, 0));
				}
			}
			else
			{
				seg = ((float)Height - 0) / (TicksCount - 1);
				for (int i = 0; i < TicksCount; i++)
				{
					result.Add(new Vector3(0, i * seg, 0));
					result.Add(new Vector3(_tickmarkLen, i * seg, 0));
				}
			}

			// Extra ticks at each manual value, placed by the same LabelMin..LabelMax mapping as
			// their labels.
			for (int i = 0; i < _manualLabels.Count; i++)
			{
				Point loc = CalculateTickMarkLocation(_manualLabelValues[i]);
				if (OrientHorizontal)
				{
					result.Add(new Vector3(loc.X, 0, 0));
					result.Add(new Vector3(loc.X, _tickmarkLen, 0));
				}
				else
				{
					result.Add(new Vector3(0, loc.Y, 0));
					result.Add(new Vector3(_tickmarkLen, loc.Y, 0));
				}
			}

			// A threshold tick is added only once its label exists, that is after LoadTexture with
			// ShowLabelText on.
			if (_thresholdLabel != null)
			{
				Point loc = CalculateTickMarkLocation(ThresholdValue);
				if (OrientHorizontal)
				{
					result.Add(new Vector3(loc.X, 0, 0));
					result.Add(new Vector3(loc.X, _tickmarkLen, 0));
				}
				else
				{
					result.Add(new Vector3(0, loc.Y, 0));
					result.Add(new Vector3(_tickmarkLen, loc.Y, 0));
				}
			}
			return result;
		}

		private IEnumerable<float> GetLabelValues(float min, float max)
		{
			var result = new List<float>();
			int labelsCount = 4;
			// Splits the range into four parts; the three inner values are added only when each
			// part is at least 1.
			float seg = (max - min) / labelsCount;
			if (seg >= 1)
			{
				for (int i = 1; i < labelsCount; i++)
				{
					// Inner values are truncated to whole numbers: min 0.5 and max 10.5 give seg
					// 2.5 and inner values 3, 5 and 8.
					result.Add((int)(min + seg * i));
				}
			}
			// Min and max always frame the list: 0..100 gives 0, 25, 50, 75, 100, while 0..2 gives
			// only 0 and 2.
			result.Insert(0, min);
			result.Add(max);
			return result;
		}

		private void CalculateLabelOffsets(IEnumerable<float> labelValues)
		{
			List<float> offsets = new List<float>();
			foreach (var val in labelValues)
			{
			}
		}

		private Point CalculateLabelLocation(float val)
		{
			int x, y;

			if (OrientHorizontal)
			{
				y = Location.Y + _labelOffset;
				x = Location.X - 4;
				// Example: Width 128, LabelMin 0, LabelMax 100 and val 25 give Location.X - 4 +
				// 32.
				x += (int)((float)Width * (val - LabelMin) / (LabelMax - LabelMin));
			}
			else
			{
				x = Location.X + _labelOffset;
				y = Location.Y - 8;
				// Inverted so LabelMin lands at the bottom: Height 128 and val 25 give Location.Y
				// - 8 + 96.
				y += (int)((float)Height * (1 - (val - LabelMin) / (LabelMax - LabelMin)));
			}
			return new Point(x, y);
		}

		private Label2D CreateLabelFromValue(float val)
		{
			return CreateLabel(val.ToString("0.#"));
		}

		private Label2D CreateLabel(string text)
		{
			Label2D label = new Label2D(GraphicsProvider)
			{
				DrawType = DrawType.Tool,
				ForeColor = Color.Yellow,
				Font = new Font(FontFamily.GenericSansSerif, _labelFont),
				Text = text,
				AutoSize = true,
				Region = new Region(new Rectangle(0, 0, 0, 0)),
				TextAlign = ContentAlignment.TopCenter,
				Padding = new Padding(0),
				Margin = new Padding(0)
			};
			return label;
		}

		public void SetManualLabelValue(float val)
		{
			// Only the value is stored; its label and tick appear if this is called before
			// LoadTexture.
			_manualLabelValues.Add(val);
		}

		private Point CalculateTickMarkLocation(float val)
		{
			int x, y;

			if (OrientHorizontal)
			{
				y = 0;
				// Same mapping as CalculateLabelLocation without the label shifts, relative to the
				// bar's corner.
				x = (int)((float)Width * (val - LabelMin) / (LabelMax - LabelMin));
			}
			else
			{
				x = 0;
				y = (int)((float)Height * (1 - (val - LabelMin) / (LabelMax - LabelMin)));
			}
			return new Point(x, y);
		}
		#endregion

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

	}//class ColorBar

}//namespace Meltavex.PACS.Graphics.Drawing
