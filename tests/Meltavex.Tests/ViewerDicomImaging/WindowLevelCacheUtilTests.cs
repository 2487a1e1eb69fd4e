/*
 * Checks the per-study, per-image store in WindowLevelCacheUtil. A second entry for the same image
 * does not replace the first, and removing the study drops its images.
 */
using System;
using Meltavex.Pacs.ViewerDicomImaging;
using Xunit;

namespace Meltavex.Tests.ViewerDicomImaging
{
    public class WindowLevelCacheUtilTests
    {
        [Fact]
        public void FirstWindowLevelCachedForAnImageIsKeptUntilTheStudyIsRemoved()
        {
            // Fresh GUIDs keep these keys apart from anything else held by the shared instance.
            string study = Guid.NewGuid().ToString(), image = Guid.NewGuid().ToString();
            var cache = WindowLevelCacheUtil.Instance;

            cache.CacheImageWindowLevelInfo(study, image, new WindowLevelInfo { Window = 400, Level = 40 });
            cache.CacheImageWindowLevelInfo(study, image, new WindowLevelInfo { Window = 2000, Level = 500 });

            Assert.Equal(400, cache.GetImageWindowLevelInfo(study, image).Window);
            cache.RemoveStudyWindowLevelCache(study);
            Assert.Null(cache.GetImageWindowLevelInfo(study, image));
        }
    }
}
