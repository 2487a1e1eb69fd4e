/*
 * Holds the drop-shadow colour, black by default, and the pixel offset, (1, -1) by default.
 * ApplyParams sends nothing; SimpleParams and TextParams read these values in their
 * ApplyDropShadow.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class ShadowParams : IShadowParams, IParamApply, ICloneable<IShadowParams>
	{
		// Fields
		private bool dropShadow;

		// Properties
		public bool DropShadow
		{
			get
			{
				return dropShadow;
			}
			set
			{
				dropShadow = value;
			}
		}

		public PixelValue ShadowColor { get; set; }

		public Vector2 ShadowOffset { get; set; }

		public ShadowParams()
		{
			ShadowColor = PixelValue.Black;
			ShadowOffset = new Vector2(1.0f, -1.0f);
		}

		public IShadowParams Clone(bool deep)
		{
			return (IShadowParams)MemberwiseClone();
		}

		public void ApplyParams(IParamSetter s)
		{
		}
	}
}
