using Meltavex.PACS.Graphics;
using Tao.OpenGl;

/// <summary>
/// Reads the texture limits of the current GL context into GraphicsCaps. GL 2 textures need not
/// be powers of two, and 16-bit luminance is a core format.
/// </summary>
internal static class CapsFactory
{
    internal static GraphicsCaps Create()
    {
        int maxTexture;
        int maxVolume;
        Gl.glGetIntegerv(Gl.GL_MAX_TEXTURE_SIZE, out maxTexture);
        Gl.glGetIntegerv(Gl.GL_MAX_3D_TEXTURE_SIZE, out maxVolume);

        return new GraphicsCaps
        {
            MaxWidth = maxTexture,
            MaxHeight = maxTexture,
            MaxVolume = maxVolume,
            Pow2 = false,
            L16 = true
        };
    }
}
