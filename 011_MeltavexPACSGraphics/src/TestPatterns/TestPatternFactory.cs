/*
 * Builds level-of-detail test textures: each list of sources is a stack of checkerboard bands, one
 * band per level. The Create methods ask the graphics provider for textures, lock each one for
 * writing, fill it with a fresh list of sources and unlock it. Band height and check size both
 * double from one level to the next, so each band has checks of a different size.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.TestPatterns
{

    public static class TestPatternFactory
    {
        // ///////////////////////////////////////////////////////////////////
        public static IEnumerable<IPixelSource> GetLodTest2DSources(int size, int levelCount)
        {
            List<IPixelSource> pixelSources = new List<IPixelSource>();

            if (levelCount <= 0)
            {
                // When no level count is given, floor(log2(size)) is used; for example, a size of
                // 256 gives 8.
                levelCount = (int)Math.Floor(Math.Log(size) / Math.Log(2));
            }

            for (int level = 0; level < levelCount; level ++)
            {
                int levelSize = 1 << level;

                // Level 0 covers rows 0 and 1 with single-pixel checks; level L > 0 covers rows
                // 2^L up to 2^(L+1) - 1 with checks of 2^L pixels. With three levels that gives
                // rows 0-1 with check 1, rows 2-3 with check 2 and rows 4-7 with check 4, so the
                // bands tile the first 2^levelCount rows without overlap.
                int levelOffset = level == 0 ? 0 : levelSize;
                int levelHeight = level == 0 ? 2 : levelSize;

                CheckerboardPattern pattern = new CheckerboardPattern(
                    new PixelRegion(0, levelOffset, size, levelHeight, new PixelInfo(PixelType.Unknown)),
                    PixelValue.Blue, PixelValue.Yellow, levelSize);

                pixelSources.Add(pattern);
            }

            return pixelSources;
        }

        // ///////////////////////////////////////////////////////////////////
        public static IEnumerable<ITexture2D> CreateLodTest2D(IGraphicsProvider graphicsProvider,
            int levelCount)
        {
            // The texture size is 2^levelCount, which matches the rows the bands cover; a
            // levelCount of 3 gives 8 by 8.
            return CreateLodTest2D(graphicsProvider, 1 << levelCount, levelCount);
        }

        // ///////////////////////////////////////////////////////////////////
        public static IEnumerable<ITexture2D> CreateLodTest2D(IGraphicsProvider graphicsProvider,
            int size, int levelCount)
        {
            IEnumerable<ITexture2D> textures =
                graphicsProvider.CreateTextures2D(
                    new PixelRegion(size, size, PixelType.ARGB), levelCount);

            foreach (ITexture2D texture in textures)
            {
                IPixelDestination pixelDestination = texture.LockForWriting();
                // The sources are rebuilt for each texture, so every texture gets the same bands.
                IEnumerable<IPixelSource> pixelSources = GetLodTest2DSources(size, levelCount);

                foreach (IPixelSource ps in pixelSources)
                {
                    ps.Fill(pixelDestination);
                }

                // Each texture is unlocked after its fill and before the next one is locked.
                texture.UnlockAll();
            }
            return textures;
        }

        // ///////////////////////////////////////////////////////////////////
        public static IEnumerable<IPixelSource> GetLodTest3DSources(int levelCount)
        {
            List<IPixelSource> pixelSources = new List<IPixelSource>();

            int fullSize = 1 << levelCount;

            for (int level = 0; level < levelCount; level++)
            {
                int levelSize = 1 << level;

                int levelOffset = level == 0 ? 0 : levelSize;
                int levelHeight = level == 0 ? 2 : levelSize;

                // The banding along y is the same as in the 2D case, but each band spans all of x
                // and z, so the checks alternate on all three axes; the second color has every
                // channel set to zero.
                CheckerboardPattern pattern = new CheckerboardPattern(
                    new PixelRegion(0, levelOffset, 0, fullSize,
                        levelHeight, fullSize, new PixelInfo(PixelType.Unknown)),
                    PixelValue.White, PixelValue.FromByte(0, 0, 0, 0), levelSize);

                pixelSources.Add(pattern);
            }

            return pixelSources;
        }

        // ///////////////////////////////////////////////////////////////////
        public static IEnumerable<ITexture3D> CreateLodTest3D(IGraphicsProvider graphicsProvider,
            int levelCount)
        {
            int size = 1 << levelCount;
            IEnumerable<ITexture3D> textures =
                graphicsProvider.CreateTextures3D(
                    new PixelRegion(size, size, size, PixelType.ARGB), levelCount);

            foreach (ITexture3D texture in textures)
            {
                IPixelDestination pixelDestination = texture.LockForWriting();
                IEnumerable<IPixelSource> pixelSources = GetLodTest3DSources(levelCount);

                foreach (IPixelSource ps in pixelSources)
                {
                    ps.Fill(pixelDestination);
                }

                texture.UnlockAll();
            }
            return textures;
        }
    }

}
