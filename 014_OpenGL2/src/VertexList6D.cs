/*
 * Draws each Vertex6 in immediate mode as a 3D texture coordinate plus a position, for
 * VertexListBase.Draw.
 */
using Meltavex.PACS.Graphics;
using Tao.OpenGl;

internal class VertexList6D
    : VertexListBase<Vertex6>, IVertexList6D
{
    #region IVertexList<Vertex6> Members

    public override void DrawVertex(Meltavex.PACS.Graphics.Vertex6 v)
    {
        // The texture coordinate must come first, because glVertex3f captures the current texture
        // coordinate.
        Gl.glTexCoord3f(v.TextureCoordinate.X, v.TextureCoordinate.Y, v.TextureCoordinate.Z);
        Gl.glVertex3f(v.Position.X, v.Position.Y, v.Position.Z);
    }

    #endregion
}
