/*
 * Marks a texture as two-dimensional; it adds nothing to ITexture.
 */
namespace Meltavex.PACS.Graphics {
	public interface ITexture2D : ITexture {
	}
}
