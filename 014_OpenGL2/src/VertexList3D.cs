/*
 * Draws each Vector3 as one immediate-mode glVertex3f inside the glBegin and glEnd issued by
 * VertexListBase.Draw.
 */
using Meltavex.PACS.Graphics;
using Tao.OpenGl;

internal class VertexList3D
    : VertexListBase<Vector3>, IVertexList3D
{
    #region IVertexList<Vector3> Members

    public override void DrawVertex(Vector3 v)
    {
        Gl.glVertex3f(v.X, v.Y, v.Z);
    }

    #endregion
}
