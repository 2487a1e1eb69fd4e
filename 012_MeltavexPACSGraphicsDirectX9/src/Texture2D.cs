/*
 * Backs a 2D image with a Direct3D 9 texture that takes one of two forms: a default-pool render
 * target with a vertically flipping texture transform, or a managed-pool texture the CPU can lock.
 * Creation is deferred. The Texture getter and LockForWriting build the writable form, while the
 * Surface getter and an unknown pixel type build the render target; switching forms discards the
 * old texture through Clear. Each allocation reports its byte size to GraphicsRuntime, and Clear
 * gives it back. Locks are recorded in a list and released together by UnlockAll, which rebuilds
 * mips after writes and disposes temporary read copies.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using SlimDX.Direct3D9;
using RectangleF = System.Drawing.RectangleF;

namespace Meltavex.PACS.Graphics.DirectX9
{
   internal class Texture2D : TextureBase, ITexture2D
   {
      protected Texture _texture;
      protected Surface _surface;
      protected Device _device;
      protected int _width;
      protected int _height;
      /// <summary>
      /// Bytes currently reported to GraphicsRuntime for this texture; zero when nothing is
      /// allocated.
      /// </summary>
      private long _bytesUsed;
      protected Format _format;

      /// <summary>
      /// Records which texture and level a lock applies to, and whether it was a write lock that
      /// needs mip regeneration.
      /// </summary>
      protected class LockedLevel
      {
         internal Texture Texture       { get; private set; }
         internal int Level             { get; private set; }
         internal bool Writable         { get; private set; }

         internal LockedLevel(Texture texture, int level, bool writable)
         {
            this.Texture         = texture;
            this.Level           = level;
            this.Writable        = writable;
         }
      }

      /// <summary>
      /// Can hold this object's own texture or temporary system-memory copies; UnlockAll disposes
      /// only the copies.
      /// </summary>
      protected List<LockedLevel> _lockedlevels = new List<LockedLevel>();

      public Texture2D(PixelRegion pixReg2D, object device, GraphicsCaps caps, int levelCount)
      {
         this._pixelRegion = pixReg2D;
         this._device = device as Device;

         _width   = caps.AdjustWidth(_pixelRegion.Width);
         _height  = caps.AdjustHeight(_pixelRegion.Height);

         this._transform = _pixelRegion.ComputeTextureTransform(_width, _height, 1);

         this._levelCount = levelCount;

         // An unknown pixel type creates the render target at once, letting GetPreferredPixelType
         // choose the format; other types wait until first use.
         if (pixReg2D.PixelType == PixelType.Unknown)
         {
            CreateAsRenderTarget();
         }
      }

      protected void CreateAsRenderTarget()
      {
         // Releases any earlier texture and its reported bytes before allocating again.
         Clear();

         var pixelType  = GetPreferredPixelType(_device, _pixelRegion.PixelType);

         // The region keeps its position, size and presentation id but takes the chosen pixel
         // type, which later Convert and PixelSize calls then use.
         _pixelRegion = new PixelRegion(_pixelRegion.X1, _pixelRegion.Y1, _pixelRegion.Width, _pixelRegion.Height, new PixelInfo(pixelType) { PresentationId = _pixelRegion.PresentationID });

         // Counts the top level only: width × height × pixel size. A 512 × 512 texture at 8 bytes
         // per pixel reports 2,097,152 bytes.
         _bytesUsed = _width * _height * Util.PixelSize(pixelType);
         GraphicsRuntime.AdjustUsedBytes(_bytesUsed);

         _format = Convert(_pixelRegion.PixelType);
         _texture = new Texture(_device, _width, _height, _levelCount, Usage.RenderTarget, _format, Pool.Default);
         _surface = _texture.GetSurfaceLevel(0);

         // Scales coordinates to the used part of the texture, negates y, then adds 1 so rows are
         // mirrored. With row vectors, y = 0 maps to 1 and y = 1 maps to 1 − Height/_height, which
         // is 0.25 for a 384-row region in a 512-row texture.
         _transform =
            Matrix.Scaling((float)_pixelRegion.Width / (float)_width, (float)_pixelRegion.Height / (float)_height, 1.0f) *
            Matrix.Scaling(1.0f, -1.0f, 1.0f) *
            Matrix.Translation(0.0f, 1.0f, 0.0f);
      }

      protected void CreateAsWritableTexture()
      {
         Clear();

         _format = Convert(_pixelRegion.PixelType);               
         // The managed pool lets the texture be locked and filtered from the CPU.
         _texture = new Texture(_device, _width, _height, _levelCount, Usage.None, _format, Pool.Managed);

         _bytesUsed = _width * _height * Util.PixelSize(_pixelRegion.PixelType);
         GraphicsRuntime.AdjustUsedBytes(_bytesUsed);
      }

      internal Texture Texture
      {
         get
         {
            // The first access without a texture builds the writable managed form.
            if (_texture == null)
            {
               CreateAsWritableTexture();
            }
            return _texture;
         }
      }

      internal Surface Surface
      {
         get
         {
            // A missing surface rebuilds the texture as a render target, discarding any writable
            // texture that was there.
            if (_surface == null)
            {
               CreateAsRenderTarget();
            }

            return _surface;
         }
      }

      public IntPtr SurfaceComPointer
      {
         get { return Surface.ComPointer; }
      }

      protected void Clear()
      {
         if (_surface != null)
         {
            _surface.Dispose();
            _surface = null;
         }

         if (_texture != null)
         {
            _texture.Dispose();
            _texture = null;

            GraphicsRuntime.AdjustUsedBytes(-_bytesUsed);
            _bytesUsed = 0;
         }
      }

      protected override void DisposeManaged()
      {
         Clear();
         base.DisposeManaged();
      }

      public int Levels
      {
         get { return _texture.LevelCount; }
      }

      public int LODBase
      {
         get
         {
            return _texture.LevelOfDetail;
         }
         set
         {
            // Ignored when the value is unchanged or not below the level count.
            if (_texture.LevelOfDetail != value && value < _texture.LevelCount)
            {
               _texture.LevelOfDetail = value;
            }
         }
      }

      public override float LODBias
      {
         get
         {
            // Reads and writes sampler stage 0 of the device, so the bias applies to whatever
            // texture is bound there, not to this texture alone. A failed set is only written to
            // the trace.
            _LODBias = _device.GetSamplerState<float>(0, SamplerState.MipMapLodBias);
            return _LODBias;
         }
         set
         {
            _LODBias = value;
            Result result = _device.SetSamplerState(0, SamplerState.MipMapLodBias, value);
            if (result.IsFailure)
            {
               System.Diagnostics.Trace.WriteLine(result.Name);
            }
         }
      }

      public IPixelDestination LockForWriting()
      {
         // Default-pool render targets are not lockable, so the texture is rebuilt in the managed
         // pool and its rendered contents are lost.
         if (_texture == null || _texture.IsDefaultPool)
         {
            Clear();
            CreateAsWritableTexture();
         }

         // Locks the whole top level and records the lock as writable, so UnlockAll rebuilds the
         // mips.
         var dataRect = _texture.LockRectangle(0, LockFlags.None);

         _lockedlevels.Add(new LockedLevel(_texture, 0, true));

         return new PixelStream(dataRect.Data, _pixelRegion, 0, dataRect.Pitch);
      }

      public IPixelSource LockForReading(int level)
      {
         SurfaceDescription levelDesc;
         DataRectangle dataRect;

         // Reading a default-pool texture always goes through a system-memory copy; this branch
         // covers levels the texture itself does not have.
         if (_texture.IsDefaultPool && level >= _texture.LevelCount)
         {
            // If this is graphics card memory and the requested level is not available, auto-generate
            // the appropriate mip map level, then copy it to a data buffer and lock that instead of
            // using the graphics card memory copy. A bit wasteful but better than not being able to
            // Lock rectangle!!!
            var sysMemBase = new Texture(_device, _width, _height, 0, Usage.None, _format, Pool.SystemMemory);
            // The copy was created with 0 levels, which gives a full mip chain. Level 0 is filled
            // from the render target and the other levels are generated from it, then the
            // requested level is locked.
            var renderTarget = sysMemBase.GetSurfaceLevel(0);
            _device.GetRenderTargetData(_surface, renderTarget);
            sysMemBase.FilterTexture(0, Filter.Linear);  // Generate mips using linear filtering
            renderTarget.Dispose();

            levelDesc   = sysMemBase.GetLevelDescription(level);
            dataRect    = sysMemBase.LockRectangle(level, LockFlags.ReadOnly);

            // Not this object's own texture, so UnlockAll disposes the copy.
            _lockedlevels.Add(new LockedLevel(sysMemBase, level, false));
         }
         else if (_texture.IsDefaultPool)
         {
            // NOTE: Pixel data is flipped already so don't do it here!!!
            levelDesc = _texture.GetLevelDescription(level);
            // A render-target texture sized to the requested level receives a linear-filtered
            // downscale of level 0. That result is then copied into a system-memory texture that
            // can be locked.
            var renderTexture = new Texture(_device, levelDesc.Width, levelDesc.Height, 0, Usage.RenderTarget, _format, Pool.Default);
            var renderTarget  = renderTexture.GetSurfaceLevel(0);

            _device.StretchRectangle(_texture.GetSurfaceLevel(0), renderTarget, TextureFilter.Linear);

            var lockableTexture     = new Texture(_device, levelDesc.Width, levelDesc.Height, 0, Usage.None, _format, Pool.SystemMemory);

            var lockableRenderTarget = lockableTexture.GetSurfaceLevel(0);
            _device.GetRenderTargetData(renderTarget, lockableRenderTarget);

            renderTarget.Dispose();
            renderTexture.Dispose();
            lockableRenderTarget.Dispose();

            // The copy holds the requested level as its level 0, so level 0 is the one locked.
            dataRect = lockableTexture.LockRectangle(0, LockFlags.ReadOnly);

            _lockedlevels.Add(new LockedLevel(lockableTexture, 0, false));
         }
         else
         {
            // Managed textures are locked in place at the requested level.
            levelDesc = _texture.GetLevelDescription(level);
            dataRect = _texture.LockRectangle(level, LockFlags.ReadOnly);
            _lockedlevels.Add(new LockedLevel(_texture, level, false));
         }

         var lockedWidth   = levelDesc.Width;
         var lockedHeight  = levelDesc.Height;

         // Other levels scale the region by the level's size over the allocated size; a 256-wide
         // level of a 512-wide texture gives a factor of 0.5.
         var levelRegion = level == 0 ? _pixelRegion : PixelRegion.FromScaledPixelRegion(_pixelRegion, (float)lockedWidth / (float)_width, (float)lockedHeight / (float)_height);

         return new PixelStream(dataRect.Data, levelRegion, 0, dataRect.Pitch);
      }

      public virtual void UnlockAll()
      {
         foreach (var lockedLevel in _lockedlevels)
         {
            lockedLevel.Texture.UnlockRectangle(lockedLevel.Level);

            // Only write locks rebuild the mips, from level 0 with a box filter.
            if (lockedLevel.Writable)
            {
               // Regenerate mips for this texture level
               lockedLevel.Texture.FilterTexture(0, Filter.Box);
            }

            // Temporary read copies are disposed here; this object's own texture is kept.
            if (lockedLevel.Texture != this._texture)
            {
               lockedLevel.Texture.Dispose();
            }
         }

         _lockedlevels.Clear();
      }

      public bool IsLocked
      {
         get { return _lockedlevels.Count > 0; }
      }

      public void Draw(IDriverRenderer renderer)
      {
         var viewport   = (renderer as DriverRenderer).Viewport;

         // Draw the image in the center of the screen

         int imageHeight      = _surface.Description.Height;
         int imageWidth       = _surface.Description.Width;
         var src              = new System.Drawing.Rectangle(0, 0, imageWidth, imageHeight);

         // Compares aspect ratios without division. An image narrower than the viewport fills its
         // height with bars at the sides; otherwise it fills the width. For a 1000×500 image in an
         // 800×600 viewport, 600,000 < 400,000 is false, so drawHeight = 500·800/1000 = 400 and
         // top = (600 − 400)/2 = 100.
         bool imageBeatsScreen = imageWidth * viewport.Height < viewport.Width * imageHeight;
         int drawHeight = (imageBeatsScreen) ? viewport.Height : imageHeight * viewport.Width / imageWidth;
         int drawWidth = (imageBeatsScreen) ? imageWidth * viewport.Height / imageHeight : viewport.Width;
         int left = (imageBeatsScreen) ? (viewport.Width - drawWidth) / 2 : 0;
         int top = (imageBeatsScreen) ? 0 : (viewport.Height - drawHeight) / 2;

         var dst = new System.Drawing.Rectangle(left, top, drawWidth, drawHeight);

         StretchRect(renderer, src, dst);
      }

      public void StretchRect(IDriverRenderer renderer, System.Drawing.Rectangle srcRect, System.Drawing.Rectangle dstRect)
      {
         var device = GetDevice(renderer);
         // Copies the given part of the surface into the device's current render target 0 with no
         // filtering.
         device.StretchRectangle(_surface, srcRect, device.GetRenderTarget(0), dstRect, TextureFilter.None);
      }

      internal static PixelType GetPreferredPixelType(Device device, PixelType requestedType)
      {
         // Returned when no candidate passes the checks below.
         var pixelType  = PixelType.ABGR16;

         var candidateTypes = new[] { 
            PixelType.ABGR16F, 
            PixelType.ABGR32F, 
            PixelType.ABGR32F, 
            PixelType.ABGR32F, 
            PixelType.ABGR16, 
            PixelType.RGB, 
            PixelType.RGB 
         };

         bool testForNext = false;

         // With a known requested type, candidates are skipped until that type appears, and it and
         // every later entry are then tested. A requested type missing from the list tests nothing
         // and yields ABGR16, while Unknown tests the list from the start.
         foreach(var candidateType in candidateTypes)
         {
            if (requestedType != PixelType.Unknown)
            {
               if (candidateType == requestedType)
               {
                  testForNext = true;
               }
               if (!testForNext)
               {
                  continue;
               }
            }

            var result = Convert(candidateType);

            // A candidate must work as a volume texture that supports blending after the pixel
            // shader, and must be convertible to X8R8G8B8 on the hardware device.
            var isSupported = GraphicsProvider.Direct3D.CheckDeviceFormat(
               device.Capabilities.AdapterOrdinal, DeviceType.Hardware,
               Format.X8R8G8B8, Usage.QueryPostPixelShaderBlending, ResourceType.VolumeTexture, result
            );

            var supportsConversion = isSupported && GraphicsProvider.Direct3D.CheckDeviceFormatConversion(
               device.Capabilities.AdapterOrdinal,
               DeviceType.Hardware,
               result,
               Format.X8R8G8B8
            );

            if (isSupported && supportsConversion)
            {
               pixelType = candidateType;
               break;
            }
         }         

         return pixelType;
      }
   }
}
