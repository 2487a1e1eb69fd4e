/*
 * Wraps one GL texture name with the sampling settings, byte accounting and pixel-format lookup
 * that texture classes share. The constructor reserves the name, and subclasses push wrapMode,
 * magFilter and minFilter into GL when their AssignToSampler binds it. A static eight-slot table
 * of texture names is shared by all instances: MarkUsed records a name after a bind, and
 * FindBoundIndex lets a subclass find and clear that entry before binding again. DisposeManaged
 * frees any pending pixel buffer, deletes the GL name and returns allocatedBytes to
 * GraphicsRuntime, so a subclass must set allocatedBytes to exactly what it added.
 */
using System;
using System.IO;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.OpenGL2;
using Tao.OpenGl;

namespace Meltavex.PACS.Graphics.OpenGL2
{
    /// <summary>
    /// Values equal the GL tokens, so AssignToSampler can cast them to int for glTexParameteri;
    /// clamp-to-edge is the only wrap mode offered.
    /// </summary>
    internal enum TextureWrap
    {
        GL_CLAMP_TO_EDGE = 33071,
    }

    /// <summary>
    /// Magnification has no mipmap modes because GL only samples mip levels when minifying.
    /// </summary>
    internal enum MagFilter
    {
        GL_NEAREST = 9728,
        GL_LINEAR = 9729,
    }

    /// <summary>
    /// Only the mipmap modes read the levels that UnlockAll generates; with the default GL_LINEAR,
    /// only level 0 is sampled.
    /// </summary>
    internal enum MinFilter
    {
        GL_NEAREST = 9728,
        GL_LINEAR = 9729,
        GL_LINEAR_MIPMAP_NEAREST = 9985,
        GL_LINEAR_MIPMAP_LINEAR = 9987,
    }
}

internal abstract class TextureBase
    : GraphicsObject
{
    /// <summary>
    /// GL texture name from glGenTextures; it is set to 0 on disposal, so a second disposal skips
    /// the delete.
    /// </summary>
    protected int textureId;
    protected int unusedValue;
    protected MemoryStream pixelBuffer;
    protected int levelCount;
    protected int unusedCount;
    protected float unusedScale;
    /// <summary>
    /// Bytes this texture added to the GraphicsRuntime total; DisposeManaged subtracts exactly this
    /// amount.
    /// </summary>
    protected long allocatedBytes;
    protected PixelRegion region;
    
    internal abstract void AssignToSampler(int sampler, bool fixedPipeline);

    public PixelRegion PixelRegion
    {
        get { return region; }
    }

    protected Matrix textureTransform = Matrix.Identity;

    protected TextureWrap wrapMode = TextureWrap.GL_CLAMP_TO_EDGE;
    protected MagFilter magFilter = MagFilter.GL_LINEAR;
    protected MinFilter minFilter = MinFilter.GL_LINEAR;

    /// <summary>
    /// Only reserves a GL name, which needs a current GL context; no image storage exists until a
    /// subclass uploads one.
    /// </summary>
    internal TextureBase(int levelCount)
    {
        Gl.glGenTextures(1, out textureId);

        this.levelCount = levelCount;
    }

    internal int GetTextureHandle()
    {
        return textureId;
    }

    public Matrix TextureTransform
    {
        get { return textureTransform; }
    }

    internal TextureWrap GetTextureWrapMode()
    {
        return wrapMode;
    }

    /// <summary>
    /// These setters only store the value; GL sees it the next time a subclass's AssignToSampler
    /// binds the texture and reapplies the parameters.
    /// </summary>
    internal void SetWrapMode(TextureWrap wrapMode)
    {
        this.wrapMode = wrapMode;
    }

    internal MagFilter GetMagFilter()
    {
        return magFilter;
    }

    internal void SetMagFilter(MagFilter filter)
    {
        magFilter = filter;
    }

    internal MinFilter GetMinFilter()
    {
        return minFilter;
    }

    internal void SetMinFilter(MinFilter filter)
    {
        minFilter = filter;
    }

    /// <summary>
    /// Each step clears its field after releasing it, so a repeated call deletes nothing and
    /// subtracts zero bytes.
    /// </summary>
    protected override void DisposeManaged()
    {
        if (pixelBuffer != null)
        {
            pixelBuffer.Dispose();
            pixelBuffer = null;
        }

        // Delete the texture handle
        if (textureId != 0)
        {
            Gl.glDeleteTextures(1, new int[] { textureId });
            textureId = 0;
        }

        // Adjust the total VRAM of the runtime
        GraphicsRuntime.AdjustUsedBytes(-allocatedBytes);
        allocatedBytes = 0;

        base.DisposeManaged();
    }

    /// <summary>
    /// Returns the format and component type that describe the bytes in memory, plus the internal
    /// format GL stores; an unlisted PixelType throws.
    /// </summary>
    protected PixelFormatInfo GetPixelFormat(PixelType format)
    {
        switch (format)
        {
            case PixelType.UnsignedByte:
                return new PixelFormatInfo(
                    TextureFormat.GL_LUMINANCE,
                    TextureType.GL_UNSIGNED_BYTE,
                    TextureInternalFormat.GL_LUMINANCE8
                    );

            case PixelType.UnsignedShort:
                return new PixelFormatInfo(
                    TextureFormat.GL_LUMINANCE,
                    TextureType.GL_UNSIGNED_SHORT,
                    TextureInternalFormat.GL_LUMINANCE16
                    );

            case PixelType.Float:
                return new PixelFormatInfo(
                    TextureFormat.GL_LUMINANCE,
                    TextureType.GL_SHORT,
                    TextureInternalFormat.GL_LUMINANCE16
                    );

            case PixelType.RGB:
                return new PixelFormatInfo(
                    TextureFormat.GL_RGB,
                    TextureType.GL_UNSIGNED_BYTE,
                    TextureInternalFormat.GL_RGB8
                    );

            // With GL_BGRA and unsigned bytes, each pixel is read as blue, green, red, alpha in
            // memory order.
            case PixelType.ARGB:
                return new PixelFormatInfo(
                    TextureFormat.GL_BGRA,
                    TextureType.GL_UNSIGNED_BYTE,
                    TextureInternalFormat.GL_RGBA8
                    );

            // The packed REV type reads one 32-bit word per pixel: red in bits 0 to 9, green in 10
            // to 19, blue in 20 to 29 and alpha in 30 to 31.
            case PixelType.ABGR10:
                return new PixelFormatInfo(
                    TextureFormat.GL_RGBA,
                    TextureType.GL_UNSIGNED_INT_2_10_10_10_REV,
                    TextureInternalFormat.GL_RGB10_A2
                    );

            case PixelType.ABGR16:
                return new PixelFormatInfo(
                    TextureFormat.GL_RGBA,
                    TextureType.GL_UNSIGNED_SHORT,
                    TextureInternalFormat.GL_RGB16
                    );

            case PixelType.ABGR16F:
                return new PixelFormatInfo(
                    TextureFormat.GL_RGBA,
                    TextureType.GL_HALF_FLOAT,
                    TextureInternalFormat.GL_RGBA16F_ARB
                    );

            case PixelType.ABGR32F:
                return new PixelFormatInfo(
                    TextureFormat.GL_RGBA,
                    TextureType.GL_FLOAT,
                    TextureInternalFormat.GL_RGBA32F_ARB
                    );

            case PixelType.A8L8:
                return new PixelFormatInfo(
                    TextureFormat.GL_LUMINANCE_ALPHA,
                    TextureType.GL_UNSIGNED_BYTE,
                    TextureInternalFormat.GL_LUMINANCE8_ALPHA8
                    );

            default:
                throw new Exception("Unable to create pixel type " + format.ToString());
        }
    }

    /// <summary>
    /// Scans the shared slots and returns the one holding this name, or -1; a slot index is not a
    /// texture unit, since MarkUsed takes the first free slot.
    /// </summary>
    protected int FindBoundIndex()
    {
        for (int i = 0; i < boundTextures.Length; i++)
        {
            if (boundTextures[i] == textureId)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Records this texture id in the first free unit slot once it has been bound, so the next
    /// AssignToSampler finds it and resets that binding.
    /// </summary>
    protected void MarkUsed()
    {
        // A name already in the table is not recorded twice, and if all eight slots are filled
        // nothing is recorded.
        if (FindBoundIndex() >= 0)
            return;
        for (int i = 0; i < boundTextures.Length; i++)
        {
            if (boundTextures[i] == 0)
            {
                boundTextures[i] = textureId;
                return;
            }
        }
    }

    /// <summary>
    /// This is a static cache of 8 unit slots, shared by every texture instance, filled by MarkUsed.
    /// </summary>
    static protected int[] boundTextures = new int[8];
}
