/*
 * Generic clone contract in which the caller chooses deep or shallow copying.
 */
namespace Meltavex.PACS.Graphics {
	public interface ICloneable<T> {
		T Clone(bool deep);
	}
}
