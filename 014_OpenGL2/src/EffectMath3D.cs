/*
 * Draws two volumes combined in one pass. After preparing the settings and handing their renderer
 * to the context, it binds both volumes and the colour map between Begin and End on samplers 0 to
 * 2, and the 3D TranslationMap on sampler 3. It also sets the colour transform and the DoSum and
 * DoSquare switches. It then draws Vertices3D if that is a VertexList3D, else Vertices6D if that
 * is a VertexList6D.
 */
using Meltavex.PACS.Graphics;

/// <summary>
/// Combines Volume (sampler 0) and Volume2 (sampler 1) through the colour transform.
/// </summary>
internal class EffectMath3D
    : EffectBase, IEffectMath3D
{
    public void Draw(IMath3DParams settings)
    {
        settings.PrepareForDrawing(context.GraphicsProvider);
        context.Settings = settings.Renderer;
        Begin();
        SetTextureParams3D(null, settings.Volume, 0, "1");
        SetTextureParams3D(null, settings.Volume2, 1, "2");
        SetTexture2D("ColorMap", settings.ColorMap, 2);
        SetTexture3D("TranslationMap", settings.TranslationMap, 3);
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
