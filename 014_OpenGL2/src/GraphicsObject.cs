using System;
using Tao.OpenGl;

/// <summary>
/// Base of the OpenGL objects: Dispose runs DisposeManaged once, and CheckGlError turns a pending
/// GL error into an exception.
/// </summary>
internal abstract class GraphicsObject : IDisposable
{
    private bool disposed;

    public void Dispose()
    {
        if (disposed)
            return;
        disposed = true;
        DisposeManaged();
        GC.SuppressFinalize(this);
    }

    protected virtual void DisposeManaged()
    {
    }

    protected void CheckGlError()
    {
        int error = Gl.glGetError();
        if (error != Gl.GL_NO_ERROR)
            throw new InvalidOperationException(string.Format("OpenGL error 0x{0:X4} in {1}", error, GetType().Name));
    }
}
