/*
 * Draws 3D math passes; obtained from IDriverRenderer.GetEffectMath3D.
 */
namespace Meltavex.PACS.Graphics {
	public interface IEffectMath3D {
		void Draw(IMath3DParams settings);
	}
}
