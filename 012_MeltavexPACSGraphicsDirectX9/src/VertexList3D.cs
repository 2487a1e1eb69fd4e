
/*
 * Declares this driver's list of Vector3 vertices, with all behaviour coming from the VertexList
 * base.
 */
namespace Meltavex.PACS.Graphics.DirectX9
{
   internal class VertexList3D : VertexList<Vector3>, IVertexList3D
   {
      public VertexList3D() : base() { }
   }
}
