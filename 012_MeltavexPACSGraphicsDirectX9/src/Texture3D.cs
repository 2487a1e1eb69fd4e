/*
 * Holds a volume image in a managed-pool Direct3D 9 volume texture. The texture is allocated at
 * construction with sizes set by the caps, and its bytes stay reported to GraphicsRuntime until
 * disposal. Lock calls share one lock object. A write lock covers level 0 and makes read locks
 * return null until UnlockAll releases every recorded level and rebuilds the mip chain. Disposal
 * unlocks any levels still locked before freeing the texture.
 */
using System.Collections.Generic;

using SlimDX;
using SlimDX.Direct3D9;


namespace Meltavex.PACS.Graphics.DirectX9
{
   internal class Texture3D : TextureBase, ITexture3D
   {
      private SlimDX.Direct3D9.VolumeTexture               volumeTexture;
      private int                         _width;
      private int                         _height;
      private int                         _depth;
      private long                        _bytesUsed;

      protected bool                      _lockedForWriting;
      /// <summary>
      /// Levels currently locked. A level locked twice appears twice and is unlocked twice.
      /// </summary>
      protected List<int>                 _lockedlevels = new List<int>();
      protected System.Object             _locker = new System.Object();

      public Texture3D(PixelRegion pr3d, object device, GraphicsCaps caps, int levelCount)
      {
         _pixelRegion = pr3d;

         _width = caps.AdjustVolumeExtent(_pixelRegion.Width);
         _height = caps.AdjustVolumeExtent(_pixelRegion.Height);
         _depth = caps.AdjustVolumeExtent(_pixelRegion.Depth);

         // On each axis where the caps made the extent smaller, the region is cut down to it;
         // adjusted depth 256 with region depth 300 leaves depth 256. DrawBox is carried over from
         // the given region.
         _pixelRegion = new PixelRegion(
            _pixelRegion.X1, _pixelRegion.Y1, _pixelRegion.Z1,
            System.Math.Min(_width, _pixelRegion.Width), System.Math.Min(_height, _pixelRegion.Height), System.Math.Min(_depth, _pixelRegion.Depth), 
            _pixelRegion.PixelInfo
         ) { DrawBox = pr3d.DrawBox };

         this._levelCount = levelCount;

         volumeTexture = new SlimDX.Direct3D9.VolumeTexture(device as Device, _width, _height, _depth, _levelCount, Usage.None, Convert(_pixelRegion.PixelType), Pool.Managed);

         // Width × height × depth × pixel size, so a 256³ volume at 2 bytes per voxel reports
         // 33,554,432 bytes.
         _bytesUsed = _width * _height * _depth * Util.PixelSize(_pixelRegion.PixelType);
         GraphicsRuntime.AdjustUsedBytes(_bytesUsed);

         _transform = _pixelRegion.ComputeTextureTransform(_width, _height, _depth);
      }

      internal SlimDX.Direct3D9.VolumeTexture VolumeTexture
      {
         get
         {
            return this.volumeTexture;
         }
      }

      protected override void DisposeManaged()
      {
         if (volumeTexture != null)
         {
            foreach (int level in _lockedlevels)
            {
               volumeTexture.UnlockBox(level);
            }

            volumeTexture.Dispose();
            volumeTexture = null;

            GraphicsRuntime.AdjustUsedBytes(-_bytesUsed);
            _bytesUsed = 0;
         }
         base.DisposeManaged();
      }

      public int Levels
      {
         get
         {
            // Returns 0 once disposal has released the texture.
            return volumeTexture == null ? 0 : volumeTexture.LevelCount;
         }
      }

      public IPixelDestination LockForWriting()
      {
         lock(_locker)
         {
            DataBox dataBox = volumeTexture.LockBox(0, LockFlags.None);
            // Each call adds another level-0 entry; UnlockAll releases every entry.
            _lockedlevels.Add(0);
            _lockedForWriting = true;
            return new PixelStream(dataBox.Data, _pixelRegion, 0, dataBox.RowPitch, dataBox.SlicePitch);
         }
      }

      public IPixelSource LockForReading(int level)
      {
         lock (_locker)
         {
            if (_lockedForWriting)
            {
               // Returns null while a write lock is open, so callers must check the result.
               return null;
            }

            DataBox dataBox = volumeTexture.LockBox(level, LockFlags.ReadOnly);
            _lockedlevels.Add(level);

            // The following code assumes the actual level data must correspond
            // to the standard 1/8th rule, just like the mip map chain
            VolumeDescription levelDesc = volumeTexture.GetLevelDescription(level);
            int lockedWidth = levelDesc.Width;
            int lockedHeight = levelDesc.Height;
            int lockedDepth = levelDesc.Depth;

            // Other levels scale the region by each axis of the level over the allocated extent; a
            // 64-deep level of a 128-deep texture gives a depth factor of 0.5.
            var levelRegion = level == 0 ? _pixelRegion : PixelRegion.FromScaledPixelRegion(
               _pixelRegion, (float)lockedWidth / (float)_width, (float)lockedHeight / (float)_height,
               (float)lockedDepth / (float)_depth
            );

            return new PixelStream(dataBox.Data, levelRegion, 0, dataBox.RowPitch, dataBox.SlicePitch);
         }
      }

      public void UnlockAll()
      {
         lock (_locker)
         {
            foreach (int level in _lockedlevels)
            {
               volumeTexture.UnlockBox(level);
            }

            _lockedlevels.Clear();

            if (_lockedForWriting)
            {
               _lockedForWriting = false;
               // Mips are rebuilt from level 0 only after a write, once every level is unlocked.
               volumeTexture.FilterTexture(0, Filter.Box);  // Regenerate mips
            }
         }
      }

      public bool IsLocked
      {
         get
         {
            return (_lockedlevels.Count > 0) || _lockedForWriting;
         }
      }

      public int LODBase
      {
         get
         {
            return volumeTexture.LevelOfDetail;
         }

         set
         {
            // Ignored when the value is unchanged or not below the level count.
            if (volumeTexture.LevelOfDetail != value && value < volumeTexture.LevelCount)
            {
               volumeTexture.LevelOfDetail = value;
            }
         }
      }

   }
}
