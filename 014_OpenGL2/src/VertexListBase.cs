/*
 * Collects vertices into consecutive runs and draws each run as a separate GL batch of the current
 * DrawingType. vertices holds all runs back to back, and vertexCounts holds one length per run.
 * The constructor opens the first run, AddVertex and AddVertices grow the last run, and
 * StartNewList opens another. With useVBO set to false inside Draw, Draw walks the counts with a
 * running start index and passes each vertex to the subclass's DrawVertex between glBegin and
 * glEnd.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics;
using Tao.OpenGl;

internal abstract class VertexListBase<T>
    : GraphicsObject, IVertexList<T>
    where T : struct
{
    /// <summary>
    /// Holds DrawingType's zero value until SetDrawingType is called; one type applies to every
    /// run.
    /// </summary>
    protected DrawingType drawingType = default(DrawingType);
    /// <summary>
    /// GL buffer name created by UploadVertices; 0 means no buffer exists.
    /// </summary>
    protected int vertexBuffer;

    /// <summary>
    /// Draw relies on the counts in vertexCounts summing to vertices.Count. GetVertices returns
    /// this live list, so vertices added through it bypass the counts.
    /// </summary>
    protected List<T> vertices;
    protected List<int> vertexCounts;

    protected VertexListBase()
    {
        vertices = new List<T>();
        vertexCounts = new List<int>();

        // Opens the first run, so AddVertex always has a last count to increment.
        StartNewList();
    }

    public DrawingType GetDrawingType()
    {
        return drawingType;
    }

    public void SetDrawingType(DrawingType type)
    {
        drawingType = type;
    }

    /// <summary>
    /// Turns a run's vertex count into a primitive count. For 7 vertices: LineList gives 3 (integer
    /// division drops the leftover vertex), LineStrip 6, TriangleList 2, TriangleStrip and
    /// TriangleFan 5, and Dots 7.
    /// </summary>
    protected virtual int GetPrimitiveCount(int numVertices)
    {
        switch (drawingType)
        {
            case DrawingType.LineList:         return numVertices / 2;
            case DrawingType.LineStrip:     return numVertices - 1;
            case DrawingType.TriangleList:     return numVertices / 3;
            case DrawingType.TriangleStrip: return numVertices - 2;
            case DrawingType.TriangleFan:   return numVertices - 2;
            case DrawingType.Dots:        return numVertices;
            default:
                throw new Exception("DrawingType is unknown: " + drawingType.ToString());
        }
    }

    protected virtual int GetPrimitiveType()
    {
        switch (drawingType)
        {
            case DrawingType.LineList:         return Gl.GL_LINES;
            case DrawingType.LineStrip:     return Gl.GL_LINE_STRIP;
            case DrawingType.TriangleList:     return Gl.GL_TRIANGLES;
            case DrawingType.TriangleStrip: return Gl.GL_TRIANGLE_STRIP;
            case DrawingType.TriangleFan:   return Gl.GL_TRIANGLE_FAN;
            case DrawingType.Dots:        return Gl.GL_POINTS;
            default:
                throw new Exception("DrawingType is unknown: " + drawingType.ToString());
        }
    }

    protected override void DisposeManaged()
    {
        if (vertexBuffer != 0)
        {
            Gl.glDeleteBuffers(1, ref vertexBuffer);
            vertexBuffer = 0;
        }

        base.DisposeManaged();
    }

    public void AddVertex(T vertex)
    {
        vertices.Add(vertex);
        vertexCounts[vertexCounts.Count - 1]++;
    }

    /// <summary>
    /// The added count is the list size after minus the size before, so any IEnumerable works
    /// without knowing its length in advance.
    /// </summary>
    public void AddVertices(IEnumerable<T> vertices)
    {
        int oldCount = this.vertices.Count;

        this.vertices.AddRange(vertices);
        vertexCounts[vertexCounts.Count - 1] += this.vertices.Count - oldCount;
    }

    /// <summary>
    /// Later vertices go into a new batch with its own glBegin and glEnd, so a new strip or fan
    /// does not connect to the previous one.
    /// </summary>
    public void StartNewList()
    {
        vertexCounts.Add(0);
    }

    protected void UploadVertices()
    {
        if (vertices.Count > 0)
        {
            // The byte size is the vertex count times the marshalled size of T; for example, 100
            // vertices of a 24-byte struct take 2400 bytes.
            int numBytes = vertices.Count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));

            // First generate vertex buffer object
            Gl.glGenBuffers(1, out vertexBuffer);
            Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, vertexBuffer);
            Gl.glBufferData(Gl.GL_ARRAY_BUFFER, (IntPtr)numBytes, vertices.ToArray(), Gl.GL_STATIC_DRAW);
        }
    }

    public virtual void Draw(IDriverRenderer renderer)
    {
        bool useVBO = false;

        // Ensure that we create a VBO (if one isn't already there!)
        if (useVBO && vertices.Count > 0 && vertexBuffer == 0)
        {
            UploadVertices();
        }
        
        if ((useVBO && vertexBuffer != 0) || (!useVBO && vertices.Count > 0))
        {
            if (useVBO)
            {
                Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, vertexBuffer);

                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);

                Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
                Gl.glDisableClientState(Gl.GL_INDEX_ARRAY);
                Gl.glDisableClientState(Gl.GL_EDGE_FLAG_ARRAY);
                Gl.glDisableClientState(Gl.GL_SECONDARY_COLOR_ARRAY);
                Gl.glDisableClientState(Gl.GL_FOG_COORDINATE_ARRAY);

                // The stride is the size of T, so each vertex starts one struct later, and the
                // position is read from offset 0.
                Gl.glVertexPointer(3, Gl.GL_FLOAT, System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)), IntPtr.Zero);

                if (this is IVertexAttribute)
                {
                    // Layout is assumed to be [Position] [Attribute]
                    Gl.glEnableVertexAttribArray((this as IVertexAttribute).GetMaterialAttribute());
                    // The attribute is read as one float placed directly after the Vector3
                    // position in each vertex.
                    Gl.glVertexAttribPointer((this as IVertexAttribute).GetMaterialAttribute(), 1, Gl.GL_FLOAT, Gl.GL_FALSE,
                        System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)),
                        new IntPtr(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Vector3))));
                }

                if ((object)this is VertexList6D)
                {
                    // Layout is assumed to be [Position] [TexCoord]
                    Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);

                    Gl.glTexCoordPointer(3, Gl.GL_FLOAT, System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)),
                        new IntPtr(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Vector3))));
                }
                else
                {
                    Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                }
            }

            int startIndex = 0;

            // Example: counts [4, 3] draw vertices 0 to 3 as one batch; startIndex then becomes 4,
            // and vertices 4 to 6 form the next batch.
            foreach (int primCount in vertexCounts)
            {
                int primCount2 = GetPrimitiveCount(primCount);

                if (useVBO)
                {
                    Gl.glDrawArrays(GetPrimitiveType(), startIndex, primCount);
                }
                else
                {
                    Gl.glBegin(GetPrimitiveType());

                    for (int j = startIndex; j < startIndex + primCount; j++)
                    {
                        DrawVertex(vertices[j]);
                    }

                    Gl.glEnd();
                }

                startIndex += primCount;
            }

            if (useVBO)
            {
                Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, 0);

                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
        }
    }

    #region IVertexList<T> Members

    public List<T> GetVertices()
    {
        return vertices;
    }

    public abstract void DrawVertex(T vertex);

    #endregion
}
