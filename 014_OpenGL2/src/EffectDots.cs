using Meltavex.PACS.Graphics;

/// <summary>
/// Dots: each vertex is a position and a material value; a drop shadow is drawn first, offset,
/// in its own colour.
/// </summary>
internal class EffectDots
    : EffectBase, IEffectDots
{
    public void Draw(IDotParams settings)
    {
        settings.PrepareForDrawing(context.GraphicsProvider);
        IVertexAttribute vertexList = settings.Vertices4D as IVertexAttribute;
        if (vertexList == null)
            return;
        context.Settings = settings.Renderer;
        Begin();
        SetTexture2D("Image", settings.Image, 0);
        if (settings.DropShadow.DropShadow)
        {
            SetVector4("Color", settings.DropShadow.ShadowColor.ToVector4());
            SetVector2("Offset", settings.DropShadow.ShadowOffset);
            vertexList.Draw(context);
        }
        SetVector4("Color", settings.Color.ToVector4());
        SetVector2("Offset", Vector2.Zero);
        vertexList.Draw(context);
        End();
    }
}
