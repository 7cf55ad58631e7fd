/*
 * Cache states a resource URL can be in, as returned by GetResourceStatus.
 */
namespace VALROVIA.WebCache
{
    public enum ResourceStatus
    {
        Uncached,
        Cached,
        Caching,
        NotRequested
    }
}
