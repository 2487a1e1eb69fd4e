using Meltavex.PACS.Graphics;
using Tao.OpenGl;

/// <summary>
/// Vertex list whose vertices carry one attribute after the position: X, Y, Z are the position
/// and W goes to the shader's material attribute.
/// </summary>
internal class IVertexAttribute
    : VertexListBase<Vector4>, IVertexList4D
{
    /// <summary>
    /// Attribute slot 0 is the position, so the material value takes slot 1.
    /// </summary>
    private const int MaterialAttribute = 1;

    public int GetMaterialAttribute()
    {
        return MaterialAttribute;
    }

    public override void DrawVertex(Vector4 v)
    {
        Gl.glVertexAttrib1f(MaterialAttribute, v.W);
        Gl.glVertex3f(v.X, v.Y, v.Z);
    }
}
