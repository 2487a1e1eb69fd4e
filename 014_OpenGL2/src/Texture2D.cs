/*
 * Wraps a GL 2D texture whose size is padded by the graphics caps, for CPU uploads, per-level
 * read-back and use as a render target. The constructor binds the texture, turns on automatic
 * mipmap generation and unbinds it. For an Unknown pixel type it creates a framebuffer at once;
 * otherwise GetFramebuffer creates one when first needed. LockForWriting hands out a buffer, and
 * UnlockAll uploads it as level 0 and builds mipmaps. LockForReading copies a level back with
 * glGetTexImage. Most methods bind the texture to unit 0 through AssignToSampler before touching
 * GL state.
 */
using System;
using Meltavex.PACS.Graphics;
using Tao.OpenGl;
using System.Diagnostics;

using System.IO;

/// <summary>
/// Besides ITexture2D, this class supplies the width, height and framebuffer values OpenGlRenderer
/// uses for render targets.
/// </summary>
class Texture2D : TextureBase, ITexture2D
{
    /// <summary>
    /// Set true when a framebuffer is created and passed to readers, since GL stores rendered rows
    /// from the bottom up.
    /// </summary>
    bool yFlipped; // Use Y Flipping or not?
        /// <summary>
        /// Padded dimensions from the caps, which may be larger than the region; framebuffer and
        /// renderbuffer stay 0 until created and are deleted in DisposeManaged.
        /// </summary>
        int textureWidth, textureHeight, framebuffer;
        int renderbuffer;


        /// <summary>
        /// Hides the base member and returns the padded width, which SetRenderTarget uses as the
        /// viewport width.
        /// </summary>
        public new int GetMagFilter()
        {
            return textureWidth;
        }

        /// <summary>
        /// Hides the base member and returns the padded height; AssignToSampler calls
        /// base.FindBoundIndex, not this one.
        /// </summary>
        public new int FindBoundIndex()
        {
            return textureHeight;
        }

        /// <summary>
        /// Binds the texture to unit 0 and reads GL_TEXTURE_MAX_LEVEL, leaving the texture bound
        /// there.
        /// </summary>
        public int Levels
        {
            get
            {
                int depth = 0;

                AssignToSampler(0, false);

                Gl.glGetTexParameteriv(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAX_LEVEL, out depth);

                return depth;
            }
        }

        public int GetFramebuffer()
        {
            if (framebuffer == 0)
                CreateFramebuffer();
            return framebuffer;
        }

        /// <summary>
        /// Accepted only in the range 0 to Levels-1, and other values are silently ignored; with 4
        /// levels, 0 to 3 are valid.
        /// </summary>
        public int LODBase
        {
            get { return unusedCount; }
            set
            {
                if (value >= 0 && value < Levels)
                {
                    unusedCount = value;

                    AssignToSampler(0, false);
                    Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_BASE_LEVEL, unusedCount);
                }
            }
        }

        /// <summary>
        /// Texture-environment LOD bias applies to texture unit 0 as a whole, not just to this
        /// texture.
        /// </summary>
        public float LODBias
        {
            get { return unusedScale; }
            set
            {
                unusedScale = value;

                AssignToSampler(0, false);
                Gl.glTexEnvf(Gl.GL_TEXTURE_FILTER_CONTROL, Gl.GL_TEXTURE_LOD_BIAS, unusedScale);
            }
        }

        public IntPtr SurfaceComPointer
        {
            get { return IntPtr.Zero; }
        }


    /// <summary>
    /// textureTransform maps region coordinates into the padded texture, so when the caps widen a
    /// 300-pixel region, only the first 300 columns hold image data.
    /// </summary>
    internal Texture2D(PixelRegion pixelRegion, GraphicsCaps caps, int levelCount)
        : base(levelCount)
    {
        region = pixelRegion;
        textureWidth = caps.AdjustWidth(region.Width);
        textureHeight = caps.AdjustHeight(region.Height);
        textureTransform = region.ComputeTextureTransform(textureWidth, textureHeight, 1);

        AssignToSampler(0, false);

        // Makes GL regenerate the lower levels whenever level 0 is uploaded.
        Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_GENERATE_MIPMAP, Gl.GL_TRUE);

        Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);

        // An Unknown pixel type means the texture is used only as a render target, so its
        // framebuffer and storage are made now.
        if (pixelRegion.PixelType == PixelType.Unknown)
        {
            CreateFramebuffer();
        }
    }

    #region Texture2D Members

    protected override void DisposeManaged()
    {
        if (framebuffer != 0)
        {
            Gl.glDeleteFramebuffersEXT(1, ref framebuffer);
            framebuffer = 0;
        }

        if (renderbuffer != 0)
        {
            Gl.glDeleteRenderbuffersEXT(1, ref renderbuffer);
            renderbuffer = 0;
        }



        base.DisposeManaged();
    }

    #endregion

    #region ITexture2DInternal members

    /// <summary>
    /// If the base reports a bound slot, it unbinds on this sampler unit and clears that slot
    /// before binding this texture. Every call reapplies wrap, filter, base-level and, when
    /// levelCount is above 0, max-level parameters. fixedPipeline enables GL_TEXTURE_2D for
    /// fixed-function texturing and disables it otherwise.
    /// </summary>
    internal override void AssignToSampler(int sampler, bool fixedPipeline)
    {
        if (base.FindBoundIndex() >= 0)
        {
            Gl.glActiveTexture(Gl.GL_TEXTURE0 + sampler);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
            boundTextures[base.FindBoundIndex()] = 0;
        }

        {
            Gl.glActiveTexture(Gl.GL_TEXTURE0 + sampler);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureId);
            CheckGlError();
            if (fixedPipeline)
                Gl.glEnable(Gl.GL_TEXTURE_2D);
            else
                Gl.glDisable(Gl.GL_TEXTURE_2D);

            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, (int)wrapMode);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, (int)wrapMode);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, (int)magFilter);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, (int)minFilter);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_BASE_LEVEL, LODBase);

            if (levelCount > 0)
            {
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAX_LEVEL, levelCount);
            }
        }
    }

    #endregion

    #region lock semantics

    /// <summary>
    /// Asks GL for the level's real size and allocates width*height*pixelSize bytes based on the
    /// region's pixel type. Below level 0 the region is scaled by the level-to-texture ratio; a
    /// padded width of 512 with a level width of 256 gives 0.5.
    /// </summary>
    public IPixelSource LockForReading(int level)
    {
        AssignToSampler(0, false);

        int pixelSize = Util.PixelSize(region.PixelType);
        int width = textureWidth;
        Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, level, Gl.GL_TEXTURE_WIDTH, out width);
        int height = textureHeight;
        Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, level, Gl.GL_TEXTURE_HEIGHT, out height);
        byte[] memory = new byte[width * height * pixelSize];
        MemoryStream stream = new MemoryStream(memory);

        PixelFormatInfo textureState = GetPixelFormat(region.PixelType);

        Gl.glGetTexImage(Gl.GL_TEXTURE_2D, level, textureState.GetFormat(), textureState.GetDataType(), memory);

        PixelRegion levelRegion = level == 0 ? region : PixelRegion.FromScaledPixelRegion(region, (float)width / (float)textureWidth, (float)height / (float)textureHeight);

        return new PixelStream(stream, levelRegion, 0, width * pixelSize) { YFlipped = yFlipped };
    }

    /// <summary>
    /// Allocates the whole padded texture, for example 512*256*4 = 524288 bytes, reports it to
    /// GraphicsRuntime and returns a stream with a row stride of textureWidth*pixelSize; nothing
    /// reaches GL until UnlockAll.
    /// </summary>
    public IPixelDestination LockForWriting()
    {
        int pixelSize = Util.PixelSize(region.PixelType);

        allocatedBytes = textureWidth * textureHeight * pixelSize;
        GraphicsRuntime.AdjustUsedBytes((long)(allocatedBytes));

        pixelBuffer = new MemoryStream((int)allocatedBytes);
        return new PixelStream(pixelBuffer, region, 0, textureWidth * pixelSize);
    }

    /// <summary>
    /// Does nothing when not locked. Unpack alignment 1 lets rows of any byte width be read tightly
    /// packed. Mipmaps are built unless levelCount is 1, and a GLU error is only traced. The buffer
    /// is then released, so IsLocked turns false.
    /// </summary>
    public void UnlockAll()
    {
        if (pixelBuffer != null)
        {
            PixelFormatInfo textureState = GetPixelFormat(PixelRegion.PixelType);

            AssignToSampler(0, false);
            Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, textureState.GetInternalFormat(), textureWidth, textureHeight, 0, textureState.GetFormat(), textureState.GetDataType(), pixelBuffer.GetBuffer());

            if (levelCount != 1)
            {
                if (Tao.OpenGl.Glu.gluBuild2DMipmaps(Gl.GL_TEXTURE_2D, textureState.GetInternalFormat(), textureWidth, textureHeight, textureState.GetFormat(), textureState.GetDataType(), pixelBuffer.GetBuffer()) != 0) System.Diagnostics.Trace.WriteLine("Error generating Mipmaps!");
            }

            pixelBuffer.Close();
            pixelBuffer.Dispose();
            pixelBuffer = null;
        }
    }

    public bool IsLocked
    {
        get { return pixelBuffer != null; }
    }

    #region FBO Support
    /// <summary>
    /// Picks a format GL accepts, allocates storage with no data and attaches level 0 as color
    /// attachment 0 of a new framebuffer, which stays bound on return. It throws if the framebuffer
    /// is incomplete, with a separate message for an unsupported format.
    /// </summary>
    protected void CreateFramebuffer()
    {
        yFlipped = true;

        PixelType pixelType = FindFramebufferPixelType(region.PixelType);

        allocatedBytes = textureWidth * textureHeight * Util.PixelSize(pixelType);

        GraphicsRuntime.AdjustUsedBytes((long)(allocatedBytes));

        PixelFormatInfo textureState = GetPixelFormat(pixelType);

        AssignToSampler(0, false);
        Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, textureState.GetInternalFormat(), textureWidth, textureHeight, 0, textureState.GetFormat(), textureState.GetDataType(), null);

        Gl.glGenFramebuffersEXT(1, out framebuffer);
        Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, framebuffer);
        Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, textureId, 0);
        int status = Gl.glCheckFramebufferStatusEXT(Gl.GL_FRAMEBUFFER_EXT);

        if (status != Gl.GL_FRAMEBUFFER_COMPLETE_EXT)
        {
            if (status == Gl.GL_FRAMEBUFFER_UNSUPPORTED_EXT)
            {
                throw new Exception("Unsupported.");
            }
            else
            {
                throw new Exception("Error creating framebuffer");
            }
        }
    }

    /// <summary>
    /// Walks the list from the first entry equal to start, or from the beginning for Unknown, and
    /// returns the first type whose proxy allocation keeps the width and internal format. Example:
    /// RGB tries RGB, then A8L8. If nothing fits, or start is not in the list, it returns ARGB.
    /// </summary>
    private PixelType FindFramebufferPixelType(PixelType start)
    {
        PixelType pixelTypeBase = PixelType.ARGB;
        PixelType[] pixelTypes = new PixelType[] { PixelType.ABGR32F, PixelType.ABGR32F, PixelType.ABGR32F, PixelType.Float, PixelType.ARGB, PixelType.RGB, PixelType.A8L8 };

        bool isStarted = false;
        foreach (PixelType type in pixelTypes)
        {
            if (start != PixelType.Unknown)
            {
                if (type == start) isStarted = true;

                if (!isStarted) continue;
            }   

            PixelFormatInfo textureState = GetPixelFormat(type);

            // A proxy allocation uses no memory, and GL reports width 0 when the format or size
            // cannot be allocated.
            Gl.glTexImage2D(Gl.GL_PROXY_TEXTURE_2D, 0, textureState.GetInternalFormat(), textureWidth, textureHeight, 0, textureState.GetFormat(), textureState.GetDataType(), null);

            int width = 0;
            int f = 0;
            Gl.glGetTexLevelParameteriv(Gl.GL_PROXY_TEXTURE_2D, 0, Gl.GL_TEXTURE_WIDTH, out width);
            Gl.glGetTexLevelParameteriv(Gl.GL_PROXY_TEXTURE_2D, 0, Gl.GL_TEXTURE_INTERNAL_FORMAT, out f);

            if (width == textureWidth && f == textureState.GetInternalFormat())
            {
                pixelTypeBase = type;
                break;
            }
        }
        return pixelTypeBase;
    }
    #endregion
    #endregion
}
