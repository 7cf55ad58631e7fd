/*
 * Reports a URL's cache status and loads resources by URL.
 */
using System.Collections;

namespace VALROVIA.WebCache
{
    public interface IResourceHandler
    {
        ResourceStatus GetResourceStatus( string _url );

        /// <summary>
        /// The attribute makes compilers warn callers to switch to LoadResource.
        /// </summary>
        [System.Obsolete("Use IResourceHandler.LoadResource instead")]
        IResource GetResource( string _url );

        /// <summary>
        /// Returns an IEnumerator, so it can be stepped, for example as a Unity coroutine, rather
        /// than returning the resource directly.
        /// </summary>
        IEnumerator LoadResource( string _url );
    }
}
