/*
 * Draws text from one vertex list in up to two passes: when the drop shadow is on, first in the
 * shadow colour shifted by its offset, then in the text colour at zero offset, both over the glyph
 * image set once.
 */
using Meltavex.PACS.Graphics;

/// <summary>
/// Text quads textured with the glyph image, with an optional drop shadow drawn first.
/// </summary>
internal class EffectText
    : EffectBase, IEffectText
{
    public void Draw(ITextParams settings)
    {
        settings.PrepareForDrawing(context.GraphicsProvider);
        VertexList3D vertexList = settings.Vertices3D as VertexList3D;
        // Any other vertex list draws nothing; returning here skips Begin, so no End is owed.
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
