/*
 * Holds the settings shared by every texture binding: intensity intercept and slope, a texture
 * transform, the magnification filter with its two parameters, and a pixel padding range.
 * ApplyParams writes each value under its name with a caller-given suffix, and the 2D and 3D
 * subclasses add the texture itself.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public abstract class TextureParams<T> : ITextureParams<T>, IParamApplyWithSuffix, ICloneable<ITextureParams<T>> where T : ITexture
	{
		private T _texture;

		public T Texture
		{
			get
			{
				return this._texture;
			}
			set
			{
				this._texture = value;
			}
		}

		private float _intercept;

		public float Intercept
		{
			get
			{
				return this._intercept;
			}
			set
			{
				this._intercept = value;
			}
		}

		private float _slope;

		public float Slope
		{
			get
			{
				return this._slope;
			}
			set
			{
				this._slope = value;
			}
		}

		private Matrix _textureTransform;

		public Matrix TextureTransform
		{
			get
			{
				return this._textureTransform;
			}
			set
			{
				this._textureTransform = value;
			}
		}

		private FilteringTechnique _magFilter;

		public FilteringTechnique MagFilter
		{
			get
			{
				return this._magFilter;
			}
			set
			{
				this._magFilter = value;
			}
		}

		private float _parameterizedFilterB;

		public float ParameterizedFilter_B
		{
			get
			{
				return this._parameterizedFilterB;
			}
			set
			{
				this._parameterizedFilterB = value;
			}
		}

		private float _parameterizedFilterC;

		public float ParameterizedFilter_C
		{
			get
			{
				return this._parameterizedFilterC;
			}
			set
			{
				this._parameterizedFilterC = value;
			}
		}

		private bool _hasPixelPadding;

		public bool HasPixelPadding
		{
			get
			{
				return this._hasPixelPadding;
			}
			set
			{
				this._hasPixelPadding = value;
			}
		}

		private float _pixelPaddingMin;

		public float PixelPaddingMin
		{
			get
			{
				return this._pixelPaddingMin;
			}
			set
			{
				this._pixelPaddingMin = value;
			}
		}

		private float _pixelPaddingMax;

		public float PixelPaddingMax
		{
			get
			{
				return this._pixelPaddingMax;
			}
			set
			{
				this._pixelPaddingMax = value;
			}
		}

		/// <summary>
		/// The defaults give an identity intensity mapping (intercept 0, slope 1), an identity
		/// transform and Linear filtering.
		/// </summary>
		public TextureParams()
		{
			this.Intercept = 0f;
			this.Slope = 1f;
			this.TextureTransform = Matrix.Identity;
			this.MagFilter = FilteringTechnique.Linear;
		}

		/// <summary>
		/// The deep argument is ignored: the copy is always memberwise, so Texture is shared with
		/// the original.
		/// </summary>
		public ITextureParams<T> Clone(bool deep)
		{
			return (ITextureParams<T>)this.MemberwiseClone();
		}

		/// <summary>
		/// Texture must be non-null, since its transform and pixel region are read. The transform
		/// sent is this object's TextureTransform multiplied by the texture's own. With suffix "1"
		/// the names become Intercept1, Slope1, Filter1 and so on.
		/// </summary>
		public virtual void ApplyParams(IParamSetter s, string suffix)
		{
			s.SetValue("Intercept" + suffix, this.Intercept);
			s.SetValue("Slope" + suffix, this.Slope);
			s.SetValue("ParameterizedFilter_B" + suffix, this.ParameterizedFilter_B);
			s.SetValue("ParameterizedFilter_C" + suffix, this.ParameterizedFilter_C);
			s.SetValue("HasPixelPadding" + suffix, this.HasPixelPadding);
			s.SetValue("PixelPaddingMin" + suffix, this.PixelPaddingMin);
			s.SetValue("PixelPaddingMax" + suffix, this.PixelPaddingMax);
			s.SetFiltering("Filter" + suffix, this.MagFilter);
			s.SetValue("TextureTransform" + suffix, this.TextureTransform * this.Texture.TextureTransform);
			s.SetValue("TextureSize" + suffix, (Vector3)this.Texture.PixelRegion.Size);
			s.SetValue("Grayscale" + suffix, this.IsGrayscale(this.Texture.PixelRegion.PixelType));
		}

		/// <summary>
		/// Bit, unsigned byte, unsigned and signed short and A8L8 count as grayscale; every other
		/// pixel type does not.
		/// </summary>
		private bool IsGrayscale(PixelType pixelType)
		{
			switch (pixelType)
			{
				case PixelType.Bit:
				case PixelType.UnsignedByte:
				case PixelType.UnsignedShort:
				case PixelType.SignedShort:
				case PixelType.A8L8:
					return true;
				default:
					return false;
			}
		}
	}
}
