/*
 * Adds the 2D texture binding, named Texture plus suffix, after the shared values.
 */
namespace Meltavex.PACS.Graphics
{
	public class TextureParams2 : TextureParams<ITexture2D>
	{
		public override void ApplyParams(IParamSetter s, string suffix)
		{
			base.ApplyParams(s, suffix);
			s.SetTexture("Texture" + suffix, this.Texture);
		}
	}
}
