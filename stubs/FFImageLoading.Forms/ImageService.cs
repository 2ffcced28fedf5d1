// Stand-in for FFImageLoading's image service (ImageService.Instance, CacheType), which NuGet does
// not serve here. The stand-in views keep no cache: Forms' Image reads its source every time it is
// set, so there is never a stale copy to drop and invalidating finds nothing to do.
using FFImageLoading.Cache;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false) => Task.CompletedTask;
    }
}
