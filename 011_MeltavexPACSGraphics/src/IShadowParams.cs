/*
 * Declares a drop-shadow switch with the shadow's color and 2D offset.
 */
namespace Meltavex.PACS.Graphics {
	public interface IShadowParams : IParamApply, ICloneable<IShadowParams> {
		bool DropShadow { get; set; }

		PixelValue ShadowColor { get; set; }

		Vector2 ShadowOffset { get; set; }
	}
}
