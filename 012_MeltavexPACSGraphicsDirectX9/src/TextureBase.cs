/*
 * Holds state shared by texture wrappers: a texture transform starting at identity, a pixel
 * region, an LOD bias starting at zero that subclasses may override, and a level count.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class TextureBase : ObjectBase
	{
		protected Matrix _transform = Matrix.Identity;
		protected PixelRegion _pixelRegion;
		protected float _LODBias = 0.0f;
		protected int _levelCount = 0;

		public PixelRegion PixelRegion
		{
			get	{ return _pixelRegion; }
		}
		
		public virtual float LODBias
		{
			set	{ _LODBias = value; }
			get	{ return _LODBias; }
		}
		
		public Matrix TextureTransform
		{
			get	{ return _transform; }
		}
	}
}
