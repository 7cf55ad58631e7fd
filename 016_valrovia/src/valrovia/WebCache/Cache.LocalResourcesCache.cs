using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.WebCache
{
    // Provides a Cache-like interface to the local resource cache.
    // Implements IResourceHandler and ICachedResourceHandler while being a pretty dumb implementation. Basically it allow to include resources in the Resources folder (as Cache allow to include cached files)

    // Cache is the opaque interface for downloaded assets.
    // IResourceHandler acts like a proxy for a specific type of resource.
    // LocalResourcesCached is the implementation of a proxy to the Local Resources Cache
    public class LocalResourcesCache : ICachedResourceHandler
    {
        private Dictionary<string, bool> resourceCache = new Dictionary<string, bool>();

        public class Resource : IResource
        {
            private byte[] bytes;
            public Resource(byte[] _data) {bytes = _data;}
            public byte[] Bytes { get { return bytes; } }
        }

        public void ClearCache()
        {
            resourceCache.Clear();
        }
        
        public IResource GetResource(string uri)
        {
            IResource target = null;
            if (resourceCache.ContainsKey(uri))
            {
                // Unloads unused assets before each load.
                Resources.UnloadUnusedAssets();
                string extension = Path.GetExtension(uri);
                // Resources paths have no extension, so it is removed. Replace removes every copy
                // of it, e.g. "a.txt/b.txt" becomes "a/b".
                string resourcePath = string.IsNullOrEmpty(extension) ? uri : uri.Replace(extension, "");
                target	= new Resource(Resources.Load<TextAsset>(resourcePath).bytes);
            }

            // Null for unregistered URIs; Resources.Load returning null for a registered URI
            // throws.
            return target;
        }

        public System.Collections.IEnumerator LoadResource(string uri)
        {
            yield return GetResource(uri);
        }

        public ResourceStatus GetResourceStatus(string uri)
        {
            if (resourceCache.ContainsKey(uri))
            {
                return ResourceStatus.Cached;
            }

            return ResourceStatus.NotRequested;
        }

        public RegisterOperation Register(List<string> uris)
        {
            foreach (string u in uris)
            {
                resourceCache[u]	= true;
            }

            // Registration is instant, so the operation returned is already done.
            RegisterOperation operation = new RegisterOperation(uris.Count);
            operation.Progression	= uris.Count;
            operation.IsDone	= true;
            return operation;
        }
    }
}
