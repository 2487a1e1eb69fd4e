/*
 * Collects vertices into consecutive sublists, each tracked by a vertex count, and draws them
 * through Direct3D 9. AddVertex and AddVertices append to the shared vertex list and grow the
 * count of the newest sublist. StartNewList opens another sublist. On the first Draw that finds
 * vertices, all of them are copied into one managed vertex buffer. Each sublist is then drawn as
 * its own call at its running start offset, using the size of T as stride and a vertex format
 * chosen from T. DrawingType must be set to a drawable value before drawing, or primitive counting
 * throws.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using SlimDX.Direct3D9;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.DirectX9
{
    /// <summary>
    /// It is used to draw a list of vertices
    /// The vertices is composed by lists of data.
    /// Used for many vertices (150K+)
    /// </summary>
    internal class VertexList<T> : ObjectBase, IVertexList<T>
        where T : struct
    {
        /// <summary>
        /// All vertices of all sublists, in order; a sublist starts right after the sum of the
        /// counts before it.
        /// </summary>
        protected List<T> _vertices;
        /// <summary>
        /// One count per sublist; only the last entry grows when vertices are added.
        /// </summary>
        protected List<int> _vertexCounts;
        /// <summary>
        /// Created lazily by Draw and released in DisposeManaged.
        /// </summary>
        protected VertexBuffer _vertexBuffer;

        public VertexList()
        {
            _drawingType = DrawingType.None;
            _vertices = new List<T>();
            _vertexCounts = new List<int>();
            // Opens the first sublist so _vertexCounts is never empty and the add methods always
            // have a last entry to update.
            StartNewList();
        }

        #region IVertexList

        protected DrawingType _drawingType;
        public DrawingType DrawingType
        {
            get { return _drawingType; }
            set { _drawingType = value; } 
        }

        public void AddVertex(T vertex)
        {
            _vertices.Add(vertex);
            _vertexCounts[_vertexCounts.Count - 1]++;
        }

        public void AddVertices(IEnumerable<T> vertices)
        {
            int oldCount = _vertices.Count;
            _vertices.AddRange(vertices);
            // The added count is taken from the list's growth, so any enumerable works without
            // being counted first.
            _vertexCounts[_vertexCounts.Count - 1] += _vertices.Count - oldCount;
        }

        public void StartNewList()
        {
            _vertexCounts.Add(0);
        }
        #endregion

        #region IDrawable

        public virtual void Draw(IDriverRenderer iRenderer)
        {
            // The buffer is built once, from the vertices present at that moment; an empty list
            // leaves it null and nothing is drawn.
            if (_vertexBuffer == null && _vertices.Count > 0)
                LoadContent(iRenderer);

            if (_vertexBuffer != null)
            {
                Device device = GetDevice(iRenderer);

                device.VertexFormat = GetVertexFormat();
                device.SetStreamSource(0, _vertexBuffer, 0, System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)));

                int drewVertexCount = 0;
                int drewPrimitiveCount = 0;
                foreach (int vertexCount in _vertexCounts)
                {
                    // With LineList and counts [4, 3], the first call draws 2 lines from vertex 0
                    // and the second draws 1 line from vertex 4, leaving the odd vertex unused.
                    int primitiveCount = GetPrimitiveCount(vertexCount);
                    // Empty sublists give zero, and strip or fan sublists shorter than two
                    // vertices give negative counts; both are skipped.
                    if (primitiveCount > 0)
                        device.DrawPrimitives(GetPrimitiveType(), drewVertexCount, primitiveCount);
                    drewVertexCount += vertexCount;
                    drewPrimitiveCount += primitiveCount;
                }
            }
        }
        #endregion

        private void LoadContent(IDriverRenderer iRenderer)
        {
            if (_vertices.Count > 0)
            {
                _vertexBuffer = new VertexBuffer(GetDevice(iRenderer), _vertices.Count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)), Usage.WriteOnly, VertexFormat.None, Pool.Managed);
                // An offset and size of 0 lock the whole buffer.
                _vertexBuffer.Lock(0, 0, LockFlags.None).WriteRange(_vertices.ToArray());
                _vertexBuffer.Unlock();
            }
        }

        private VertexFormat GetVertexFormat()
        {
            if (typeof(T) == typeof(Vector3))
                return VertexFormat.Position;
            if (typeof(T) == typeof(Vector4))
                return VertexFormat.Position | VertexFormat.PointSize;
            if (typeof(T) == typeof(Vertex6))
                return VertexFormat.Position | VertexFormat.Texture1 | TexCoordSize3(0);
            throw new Exception("VertexFormat is unknown for type: " + typeof(T).ToString());
        }

        /// <summary>
        /// Direct3D 9 keeps each texture coordinate set's size in two bits starting at bit 16, so
        /// index 1 with size 1 gives 3 &lt;&lt; 18.
        /// </summary>
        public static VertexFormat TexCoordSize1(int index)
        {
            return (VertexFormat)(3 << (index * 2 + 16));
        }

        public static VertexFormat TexCoordSize2(int index)
        {
            return (VertexFormat)(0 << (index * 2 + 16));
        }

        public static VertexFormat TexCoordSize3(int index)
        {
            return (VertexFormat)(1 << (index * 2 + 16));
        }

        public static VertexFormat TexCoordSize4(int index)
        {
            return (VertexFormat)(2 << (index * 2 + 16));
        }


        protected virtual int GetPrimitiveCount(int numVertices)
        {

            switch (_drawingType)
            {
                case DrawingType.LineList: return numVertices / 2;
                case DrawingType.LineStrip: return numVertices - 1;
                case DrawingType.TriangleList: return numVertices / 3;
                case DrawingType.TriangleStrip: return numVertices - 2;
                case DrawingType.TriangleFan: return numVertices - 2;
                case DrawingType.Dots: return numVertices;
                default: throw new Exception("DrawingType is unknown: " + _drawingType.ToString());
            }
        }

        protected virtual PrimitiveType GetPrimitiveType()
        {
            switch (_drawingType)
            {
                case DrawingType.LineList: return PrimitiveType.LineList;
                case DrawingType.LineStrip: return PrimitiveType.LineStrip;
                case DrawingType.TriangleList: return PrimitiveType.TriangleList;
                case DrawingType.TriangleStrip: return PrimitiveType.TriangleStrip;
                case DrawingType.TriangleFan: return PrimitiveType.TriangleFan;
                case DrawingType.Dots: return PrimitiveType.PointList;
                default: throw new Exception("GenericPrimitiveType is unknown: " + _drawingType.ToString());
            }
        }
        
        // IDisposable can be inherited
        protected override void DisposeManaged()
        {
            if (_vertexBuffer != null)
            {
                _vertexBuffer.Dispose();
                // Clearing the field lets a later Draw build a new buffer from _vertices.
                _vertexBuffer = null;
            }
            base.DisposeManaged();
        }

        /// <summary>
        /// Returns the live list itself rather than a copy.
        /// </summary>
        public List<T> GetVertices()
        {
            return _vertices;
        }
    }
}
