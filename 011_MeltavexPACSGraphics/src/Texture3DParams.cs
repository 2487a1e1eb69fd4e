/*
 * Collects the settings for drawing a 3D volume texture: four sub-parameter objects plus panorama,
 * color, selection, translation and clip/highlight maps, scalar factors and clipping planes.
 * ComputeFlags turns which of these are set into an EffectTechnique3D bit mask unless
 * OverrideFlags is given. ApplyParams writes the inherited vertex values, then each sub-object's
 * values, then this class's own textures and values into an IParamSetter. The constructor creates
 * every sub-object, and both methods read them without null checks, so they must stay non-null.
 * Clone copies the object either shallowly or with deep copies of the sub-objects.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics
{
	public class Texture3DParams : Vertex3D6DParams, ITexture3DParams, IVertex3DParams, IVertex3D6DParams, IVertexBaseParams, IParamApply, IDisposable, ICloneable<ITexture3DParams>
	{
		/// <summary>
		/// Renderer, Blending, Volume and Lighting can only be replaced from within the class,
		/// which the constructor and Clone do.
		/// </summary>
		private IRendererParams _renderer;

		public IRendererParams Renderer
		{
			get
			{
				return this._renderer;
			}
			private set
			{
				this._renderer = value;
			}
		}

		private IBlendingParams _blending;

		public IBlendingParams Blending
		{
			get
			{
				return this._blending;
			}
			private set
			{
				this._blending = value;
			}
		}

		private ITextureParams<ITexture3D> _volume;

		public ITextureParams<ITexture3D> Volume
		{
			get
			{
				return this._volume;
			}
			private set
			{
				this._volume = value;
			}
		}

		private ILightingParams _lighting;

		public ILightingParams Lighting
		{
			get
			{
				return this._lighting;
			}
			private set
			{
				this._lighting = value;
			}
		}

		/// <summary>
		/// A non-null color map adds Colorize in ComputeFlags and is bound as the ColorMap texture.
		/// </summary>
		private ITexture2D _colorMap;

		public ITexture2D ColorMap
		{
			get
			{
				return this._colorMap;
			}
			set
			{
				this._colorMap = value;
			}
		}

		private IPanoramaParams _panorama;

		public IPanoramaParams Panorama
		{
			get
			{
				return this._panorama;
			}
			set
			{
				this._panorama = value;
			}
		}

		private bool _useSphericalCoord;

		public bool UseSphericalCoord
		{
			get
			{
				return this._useSphericalCoord;
			}
			set
			{
				this._useSphericalCoord = value;
			}
		}

		/// <summary>
		/// Defaults to 1 in the constructor and is passed unchanged as AlphaMultiplier.
		/// </summary>
		private float _alphaMultiplier;

		public float AlphaMultiplier
		{
			get
			{
				return this._alphaMultiplier;
			}
			set
			{
				this._alphaMultiplier = value;
			}
		}

		/// <summary>
		/// Defaults to 1; ApplyParams sends it to the setter as a float.
		/// </summary>
		private int _planeCount;

		public int PlaneCount
		{
			get
			{
				return this._planeCount;
			}
			set
			{
				this._planeCount = value;
			}
		}

		private ITexture2D _selectionMap;

		public ITexture2D SelectionMap
		{
			get
			{
				return this._selectionMap;
			}
			set
			{
				this._selectionMap = value;
			}
		}

		private ITexture3D _translationMap;

		public ITexture3D TranslationMap
		{
			get
			{
				return this._translationMap;
			}
			set
			{
				this._translationMap = value;
			}
		}

		/// <summary>
		/// One texture serves two flags: ClippingTexture needs UseClipTexture and HighlightTexture
		/// needs UseHighlightTexture, and each also needs this to be non-null. It is bound under
		/// the name ClipTexture.
		/// </summary>
		private ITexture3D _clipHighlightTexture;

		public ITexture3D ClipHighlightTexture
		{
			get
			{
				return this._clipHighlightTexture;
			}
			set
			{
				this._clipHighlightTexture = value;
			}
		}

		/// <summary>
		/// ComputeFlags adds ARGBDecode whenever this differs from Vector4.Zero, so a single
		/// non-zero component is enough.
		/// </summary>
		private Vector4 _argbFactors;

		public Vector4 ArgbFactors
		{
			get
			{
				return this._argbFactors;
			}
			set
			{
				this._argbFactors = value;
			}
		}

		/// <summary>
		/// Only a null check decides the ClippingPlanes flag, so an empty sequence still turns it
		/// on; the sequence goes to SetClipping as given.
		/// </summary>
		private IEnumerable<Plane> _clippingPlanes;

		public IEnumerable<Plane> ClippingPlanes
		{
			get
			{
				return this._clippingPlanes;
			}
			set
			{
				this._clippingPlanes = value;
			}
		}

		private bool _useTextureCoords;

		public bool UseTextureCoords
		{
			get
			{
				return this._useTextureCoords;
			}
			set
			{
				this._useTextureCoords = value;
			}
		}

		private bool _clipTextureEdge;

		public bool ClipTextureEdge
		{
			get
			{
				return this._clipTextureEdge;
			}
			set
			{
				this._clipTextureEdge = value;
			}
		}

		private bool _useClipTexture;

		public bool UseClipTexture
		{
			get
			{
				return this._useClipTexture;
			}
			set
			{
				this._useClipTexture = value;
			}
		}

		private bool _useHighlightTexture;

		public bool UseHighlightTexture
		{
			get
			{
				return this._useHighlightTexture;
			}
			set
			{
				this._useHighlightTexture = value;
			}
		}

		/// <summary>
		/// Creating each sub-object here lets ComputeFlags and ApplyParams dereference them
		/// directly. Panorama has a public setter, so it must not be set to null before either of
		/// them runs.
		/// </summary>
		public Texture3DParams()
		{
			this.Blending = new BlendingParams();
			this.Lighting = new LightingParams();
			this.Panorama = new PanoramaParams();
			this.Renderer = new RendererParams();
			this.Volume = new TextureParams3();
			this.AlphaMultiplier = 1f;
			this.PlaneCount = 1;
		}

		/// <summary>
		/// MemberwiseClone copies every field, so a shallow clone shares the sub-objects, textures,
		/// clipping planes and inherited vertex data with this one. With deep set, only the five
		/// sub-objects are replaced by their own deep clones, and a null one stays as the copied
		/// null.
		/// </summary>
		public ITexture3DParams Clone(bool deep)
		{
			Texture3DParams texture3DParams = (Texture3DParams)this.MemberwiseClone();
			if (deep)
			{
				if (this.Blending != null)
				{
					texture3DParams.Blending = this.Blending.Clone(true);
				}
				if (this.Lighting != null)
				{
					texture3DParams.Lighting = this.Lighting.Clone(true);
				}
				if (this.Panorama != null)
				{
					texture3DParams.Panorama = this.Panorama.Clone(true);
				}
				if (this.Renderer != null)
				{
					texture3DParams.Renderer = this.Renderer.Clone(true);
				}
				if (this.Volume != null)
				{
					texture3DParams.Volume = this.Volume.Clone(true);
				}
			}
			return texture3DParams;
		}

		/// <summary>
		/// When set, ComputeFlags returns this value as is and ignores every other property.
		/// </summary>
		private EffectTechnique3D? _overrideFlags;

		public EffectTechnique3D? OverrideFlags
		{
			get
			{
				return this._overrideFlags;
			}
			set
			{
				this._overrideFlags = value;
			}
		}

		/// <summary>
		/// Starts from None and ORs in one flag per active option. For example, a set ColorMap, a
		/// Tent MagFilter, VR blending and Sample6 lighting give Colorize | TentFilter |
		/// Sample6Lighting, plus whatever the remaining checks add.
		/// </summary>
		public EffectTechnique3D ComputeFlags()
		{
			if (this.OverrideFlags.HasValue)
			{
				return this.OverrideFlags.Value;
			}
			EffectTechnique3D effectTechnique3D = EffectTechnique3D.None;
			if (this.ColorMap != null)
			{
				effectTechnique3D |= EffectTechnique3D.Colorize;
			}
			if (this.SelectionMap != null)
			{
				effectTechnique3D |= EffectTechnique3D.IntensitySelection;
			}
			if (this.UseTextureCoords)
			{
				effectTechnique3D |= EffectTechnique3D.TextureCoord;
			}
			if (this.ClippingPlanes != null)
			{
				effectTechnique3D |= EffectTechnique3D.ClippingPlanes;
			}
			if (this.TranslationMap != null)
			{
				effectTechnique3D |= EffectTechnique3D.TranslationMap;
			}
			if (this.ClipTextureEdge)
			{
				effectTechnique3D |= EffectTechnique3D.ClipTextureEdge;
			}
			if (this.UseClipTexture && this.ClipHighlightTexture != null)
			{
				effectTechnique3D |= EffectTechnique3D.ClippingTexture;
			}
			if (this.UseHighlightTexture && this.ClipHighlightTexture != null)
			{
				effectTechnique3D |= EffectTechnique3D.HighlightTexture;
			}
			if (this.ArgbFactors != Vector4.Zero)
			{
				effectTechnique3D |= EffectTechnique3D.ARGBDecode;
			}
			if (this.Panorama.DoPanorama)
			{
				effectTechnique3D |= EffectTechnique3D.PanoramaView;
			}
			if (this.UseSphericalCoord)
			{
				effectTechnique3D |= EffectTechnique3D.SphericalCoord;
			}
			// Linear, the TextureParams default, and any other value not listed add no filter
			// flag.
			switch (this.Volume.MagFilter)
			{
				case FilteringTechnique.Bell:
					effectTechnique3D |= EffectTechnique3D.BellFilter;
					break;
				case FilteringTechnique.BSpline:
					effectTechnique3D |= EffectTechnique3D.BSplineFilter;
					break;
				case FilteringTechnique.Parameterized:
					effectTechnique3D |= EffectTechnique3D.ParameterizedFilter;
					break;
				case FilteringTechnique.Tent:
					effectTechnique3D |= EffectTechnique3D.TentFilter;
					break;
			}
			// Only camera-direction lighting contributes a flag.
			switch (this.Lighting.LightingDirection)
			{
				case LightingDir.Camera:
					effectTechnique3D |= EffectTechnique3D.CameraLighting;
					break;
			}
			// The sampling lighting flags are added only when blending uses the VR technique; with
			// any other technique the lighting technique is ignored.
			if (this.Blending.BlendingTechnique == BlendingTechnique.VR)
			{
				switch (this.Lighting.LightingTechnique)
				{
					case LightingTechnique.Sample3:
						effectTechnique3D |= EffectTechnique3D.Sample3Lighting;
						break;
					case LightingTechnique.Sample6:
						effectTechnique3D |= EffectTechnique3D.Sample6Lighting;
						break;
					case LightingTechnique.Sample24:
						effectTechnique3D |= EffectTechnique3D.Sample24Lighting;
						break;
				}
			}
			if (this.Volume.HasPixelPadding)
			{
				effectTechnique3D |= EffectTechnique3D.PixelPadding;
			}
			return effectTechnique3D;
		}

		/// <summary>
		/// The base values go first, then the sub-objects, then this object's own values. The
		/// volume is written with suffix "1", so its names reach the setter as Intercept1, Texture1
		/// and so on.
		/// </summary>
		public override void ApplyParams(IParamSetter s)
		{
			base.ApplyParams(s);
			this.Renderer.ApplyParams(s);
			this.Blending.ApplyParams(s);
			this.Volume.ApplyParams(s, "1");
			this.Lighting.ApplyParams(s);
			this.Panorama.ApplyParams(s);
			s.SetTexture("ColorMap", this.ColorMap);
			s.SetValue("AlphaMultiplier", this.AlphaMultiplier);
			s.SetValue("PlaneCount", (float)this.PlaneCount);
			s.SetTexture("SelectionMap", this.SelectionMap);
			s.SetTexture("TranslationMap", this.TranslationMap);
			s.SetTexture("ClipTexture", this.ClipHighlightTexture);
			s.SetValue("ArgbFactors", this.ArgbFactors);
			s.SetClipping(this.ClippingPlanes);
		}
	}
}
