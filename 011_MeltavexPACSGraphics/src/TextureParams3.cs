/*
 * Adds the 3D texture binding, named Texture plus suffix, after the shared values.
 */
namespace Meltavex.PACS.Graphics
{
	public class TextureParams3 : TextureParams<ITexture3D>
	{
		public override void ApplyParams(IParamSetter s, string suffix)
		{
			base.ApplyParams(s, suffix);
			s.SetTexture("Texture" + suffix, this.Texture);
		}
	}
}
