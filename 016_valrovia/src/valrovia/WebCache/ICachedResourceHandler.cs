/*
 * Resource handler that also registers URL lists for caching and can clear the cache.
 */
using System.Collections.Generic;

namespace VALROVIA.WebCache
{
    public interface ICachedResourceHandler : IResourceHandler
    {
        RegisterOperation Register(List<string> _urls);
        void ClearCache();
    }
}
