using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.WebCache
{
    // Provides a Cache-like interface to the local StreamingAssets cache.
    // Implements IResourceHandler and ICachedResourceHandler while being a pretty dumb implementation. Basically it allow to include resources in the StreamingAssets folder (as Cache allow to include cached files)

    // Cache is the opaque interface for downloaded assets.
    // IResourceHandler acts like a proxy for a specific type of resource.
    // LocalStreamingassetsCached is the implementation of a proxy to the Local StreamingAssets Cache
    public class LocalStreamingAssetsCache : ICachedResourceHandler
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
                var path = Path.Combine(Application.streamingAssetsPath, uri);
                // A path containing "://" can only be read through WWW, so the synchronous call
                // rejects it.
                if (path.Contains("://") || path.Contains(":///"))
                {
                    throw new System.InvalidOperationException("GetResource doesn't support async loading of files. Use LoadResource instead.");
                }
                else
                {
                    var bytes   = File.ReadAllBytes(path);
                    target	= new Resource(bytes);
                }
            }

            return target;
        }

        public System.Collections.IEnumerator LoadResource(string uri)
        {
            IResource target = null;
            if (resourceCache.ContainsKey(uri))
            {
                var path = Path.Combine(Application.streamingAssetsPath, uri);
                byte[] bytes;
                if (path.Contains("://") || path.Contains(":///"))
                {
                    // The coroutine yields while WWW loads, then yields the resource, or null when
                    // the URI is not registered.
                    WWW www = new WWW(path);
                    yield return www;
                    bytes   = www.bytes;
                }
                else
                {
                    bytes   = File.ReadAllBytes(path);
                }
                target      = new Resource(bytes);
            }
            yield return target;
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

            RegisterOperation operation = new RegisterOperation(uris.Count);
            operation.Progression	= uris.Count;
            operation.IsDone	= true;
            return operation;
        }
    }
}
