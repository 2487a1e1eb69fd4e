/*
 * Draws two images combined in one pass. After preparing the settings and handing their renderer
 * to the context, it binds both images and the colour map between Begin and End on samplers 0 to
 * 2. It also sets the colour transform and the DoSum and DoSquare switches. It then draws
 * Vertices3D if that is a VertexList3D, else Vertices6D if that is a VertexList6D.
 */
using Meltavex.PACS.Graphics;

/// <summary>
/// Combines Image (sampler 0) and Image2 (sampler 1) through the colour transform.
/// </summary>
internal class EffectMath2D
    : EffectBase, IEffectMath2D
{
    public void Draw(IMath2DParams settings)
    {
        settings.PrepareForDrawing(context.GraphicsProvider);
        context.Settings = settings.Renderer;
        Begin();
        SetTextureParams2D(null, settings.Image, 0, "1");
        SetTextureParams2D(null, settings.Image2, 1, "2");
        SetTexture2D("ColorMap", settings.ColorMap, 2);
        SetMatrix("ColorTransform", settings.ColorTransform);
        SetBool("DoSum", settings.DoSum);
        SetBool("DoSquare", settings.DoSquare);
        if (settings.Vertices3D is VertexList3D)
            (settings.Vertices3D as VertexList3D).Draw(context);
        else if (settings.Vertices6D is VertexList6D)
            (settings.Vertices6D as VertexList6D).Draw(context);
        End();
    }
}
