/*
 * Stores a PixelRegion volume in a 3D GL texture and moves its pixels between memory and GL. The
 * constructor sizes the texture from caps-adjusted extents, charges the bytes to GraphicsRuntime
 * and binds once to set the sampling parameters. Writing takes two steps: LockForWriting hands out
 * a PixelStream over a fresh buffer, then UnlockAll uploads it as level 0, builds mipmaps and
 * drops the buffer. LockForReading copies one level back into a new stream whose region is scaled
 * to that level. Both paths bind to unit 0 first, while Levels and SetBaseLevel act on whatever 3D
 * texture is currently bound.
 */
using System;
using System.IO;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.OpenGL2;
using Tao.OpenGl;

internal class VolumeTexture
    : TextureBase, ITexture3D
{
    private int width;
    private int height;
    private int depth;
    /// <summary>
    /// Set by LockForWriting and cleared by UnlockAll once mipmaps are generated.
    /// </summary>
    protected bool locked;

    internal VolumeTexture(PixelRegion pixelRegion, GraphicsCaps caps, int levels)
        : base(levels)
    {
        region = pixelRegion;

        width = caps.AdjustVolumeExtent(region.Width);
        height = caps.AdjustVolumeExtent(region.Height);
        depth = caps.AdjustVolumeExtent(region.Depth);
        
        // Size of level 0 in bytes; for example, 256 by 256 by 128 at 2 bytes per pixel is
        // 16,777,216, and DisposeManaged subtracts the same amount.
        allocatedBytes = width * height * depth * Util.PixelSize(region.PixelType);
        GraphicsRuntime.AdjustUsedBytes(allocatedBytes);

        textureTransform = region.ComputeTextureTransform(width, height, depth);
        
        // Binding once applies the wrap and filter parameters; no image storage exists until
        // UnlockAll uploads one.
        AssignToSampler(0, false);

        // Must detach texture
        Gl.glBindTexture(Gl.GL_TEXTURE_3D, 0);
    }

    internal override void AssignToSampler(int sampler, bool fixedPipeline)
    {
        // If the name is already in the shared table, the 3D target on the requested unit is
        // unbound and the slot cleared; MarkUsed below then records the name again.
        if (FindBoundIndex() >= 0)
        {
            // Change the current binding
            Gl.glActiveTexture(Gl.GL_TEXTURE0 + sampler);
            Gl.glBindTexture(Gl.GL_TEXTURE_3D, 0);

            // Remove this texture from the cache
            boundTextures[FindBoundIndex()] = 0;
        }

        // Bind a new texture
        Gl.glActiveTexture(Gl.GL_TEXTURE0 + sampler);
        Gl.glBindTexture(Gl.GL_TEXTURE_3D, textureId);

        MarkUsed();

        if (fixedPipeline)
        {
            Gl.glEnable(Gl.GL_TEXTURE_3D);
        }
        else
        {
            Gl.glDisable(Gl.GL_TEXTURE_3D);
        }

        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_WRAP_S, (int)wrapMode);
        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_WRAP_T, (int)wrapMode);
        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_WRAP_R, (int)wrapMode);

        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_MAG_FILTER, (int)magFilter);
        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_MIN_FILTER, (int)minFilter);

        // MAX_LEVEL stays at GL's default unless a positive level count was given.
        if (levelCount > 0)
        {
            Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_MAX_LEVEL, levelCount);
        }
    }

    #region ITexture3D Members

    /// <summary>
    /// Reads GL_TEXTURE_MAX_LEVEL from whichever 3D texture is bound on the active unit, so this
    /// texture must be bound first.
    /// </summary>
    public int Levels
    {
        get
        {
            int levels = 0;

            Gl.glGetTexParameteriv(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_MAX_LEVEL, out levels);

            return levels;
        }
    }

    public IPixelSource LockForReading(int level)
    {
        AssignToSampler(0, false);

        int bytesPerPixel = Util.PixelSize(region.PixelType);

        int levelWidth = width;
        // The out arguments replace the initial values with the level size GL reports; for
        // example, level 1 of a 256-wide texture reports 128.
        Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_3D, level, Gl.GL_TEXTURE_WIDTH, out levelWidth);

        int levelHeight = height;
        Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_3D, level, Gl.GL_TEXTURE_HEIGHT, out levelHeight);

        int levelDepth = depth;
        Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_3D, level, Gl.GL_TEXTURE_DEPTH, out levelDepth);

        byte[] pixels = new byte[levelWidth * levelHeight * levelDepth * bytesPerPixel];

        PixelFormatInfo desc = GetPixelFormat(region.PixelType);
        Gl.glGetTexImage(Gl.GL_TEXTURE_3D, level, desc.GetFormat(), desc.GetDataType(), pixels);

        MemoryStream stream = new MemoryStream(pixels);

        // Level 0 keeps the original region; other levels scale it per axis by the level size over
        // the base size, for example 128/256 = 0.5.
        PixelRegion levelRegion = level == 0 ? region :
            PixelRegion.FromScaledPixelRegion(region,
                (float)levelWidth / (float)width,
                (float)levelHeight / (float)height,
                (float)levelDepth / (float)depth);

        return new PixelStream(stream, levelRegion, 0, levelWidth * bytesPerPixel, levelWidth * levelHeight * bytesPerPixel);
    }

    public IPixelDestination LockForWriting()
    {
        int bytesPerPixel = Util.PixelSize(region.PixelType);
        int length = width * height * depth * bytesPerPixel;

        // The capacity covers the whole volume, so the array that GetBuffer hands GL in UnlockAll
        // holds width by height by depth pixels.
        pixelBuffer = new MemoryStream(length);
		locked = true;

        return new PixelStream(pixelBuffer, region, 0,
            width * bytesPerPixel, width * height * bytesPerPixel);
    }

    public void UnlockAll()
    {
        if (pixelBuffer != null)
        {
            PixelFormatInfo desc = GetPixelFormat(PixelRegion.PixelType);

            AssignToSampler(0, false);

            // Ensure we read the memory correctly
            Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

            Gl.glTexImage3D(
                Gl.GL_TEXTURE_3D,
                0,
                desc.GetInternalFormat(),
                width, height, depth,
                0,
                desc.GetFormat(), desc.GetDataType(),
                pixelBuffer.GetBuffer());

            // Mipmaps are rebuilt from the new level 0 only on the upload that follows
            // LockForWriting.
            if (locked)
            {
                locked = false;
                Gl.glGenerateMipmapEXT(Gl.GL_TEXTURE_3D);
            }

            // Dropping the buffer makes a later UnlockAll without a new LockForWriting do nothing.
            pixelBuffer.Close();
            pixelBuffer.Dispose();
            pixelBuffer = null;
        }
    }

    public bool IsLocked
    {
        get { return locked; }
    }

    #endregion

    public new int GetMagFilter()
    {
        int baseLevel = 0;

        Gl.glGetTexParameteriv(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_BASE_LEVEL, out baseLevel);

        return baseLevel;
    }

    public void SetBaseLevel(int baseLevel)
    {
        Gl.glTexParameteri(Gl.GL_TEXTURE_3D, Gl.GL_TEXTURE_BASE_LEVEL, baseLevel);
    }
}
