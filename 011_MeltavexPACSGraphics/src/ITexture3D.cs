/*
 * A three-dimensional texture that also reports whether it is currently locked.
 */
namespace Meltavex.PACS.Graphics {
	public interface ITexture3D : ITexture {
		bool IsLocked { get; }
	}
}
