/*
 * Draws a volume in one pass. It prepares the settings, hands their renderer to the context, then
 * binds the volume and colour map between Begin and End. It draws Vertices3D if that is a
 * VertexList3D, else Vertices6D if that is a VertexList6D, else nothing.
 */
using Meltavex.PACS.Graphics;

/// <summary>
/// Volume: the volume on sampler 0, its colour map on sampler 1.
/// </summary>
internal class Effect3D
    : EffectBase, IEffect3D
{
    public void Draw(ITexture3DParams settings)
    {
        settings.PrepareForDrawing(context.GraphicsProvider);
        context.Settings = settings.Renderer;
        Begin();
        SetTextureParams3D(null, settings.Volume, 0);
        SetTexture2D("ColorMap", settings.ColorMap, 1);
        if (settings.Vertices3D is VertexList3D)
            (settings.Vertices3D as VertexList3D).Draw(context);
        else if (settings.Vertices6D is VertexList6D)
            (settings.Vertices6D as VertexList6D).Draw(context);
        End();
    }
}
