/*
 * Resolves book pages to sprites. A page number becomes a key made of the current book's enum
 * name, an underscore and the number. The manifest maps that key to a URL, and the resource
 * handler reports whether the URL is cached and loads its bytes, which LoadByteImage turns into a
 * new Sprite. Results reach callers through OnResultResource, with their user data passed back
 * unchanged, or, for LoadSpritePage, as the last value the coroutine yields. The constructor picks
 * the handler once: a streaming-assets handler with every book's page URIs registered up front, or
 * a disk cache that DownloadBook fills one book at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using VALROVIA.WebCache;

namespace TalreLin.School.Books
{
    public class BookPageLoader
    {
        public BookName Book { get; private set; }
        
        /// <summary>
        /// Hosts the coroutines that DisplayBookPage starts, since this class is not a
        /// MonoBehaviour itself.
        /// </summary>
        private readonly MonoBehaviour m_MB;
        private readonly IBookManifest m_manifest;
        private readonly IResourceHandler m_resourceHandler;

        public delegate void EventRequestPageType(string _key, object _userData);

        /// <summary>
        /// raised when a page image is requested,
        /// the key and the userdata have been passed through
        /// </summary>
        public event EventRequestPageType OnRequestResource;

        public delegate void EventGetPageType(string _key, ResourceStatus _status, Sprite _page, object _userData);

        /// <summary>
        /// raised when the image has just been loaded (or not)
        /// the key, the userdata and the success are delivered
        /// </summary>
        public event EventGetPageType OnResultResource;

        /// <summary>
        /// IBookManifest and _localResourceHandler are exposed separately so we can write mock manifests to
        /// test the download logic
        /// </summary>
        /// <param name="_manifest"></param>
        /// <param name="_localResourceHandler"></param>
        public BookPageLoader(IBookManifest _manifest, bool _localResourceHandler, MonoBehaviour _mb)
        {
            m_manifest = _manifest;
            m_MB = _mb;
            Book = BookName.Unknown;

            if (_localResourceHandler)
            {
                m_resourceHandler = new LocalStreamingAssetsCache();

                ICachedResourceHandler localResourceHandler = m_resourceHandler as ICachedResourceHandler;

                // Every enum value except Unknown has its page URIs registered with the local
                // handler during construction.
                foreach (BookName bookName in Enum.GetValues(typeof(BookName)))
                    if (bookName != BookName.Unknown)
                        localResourceHandler.Register(m_manifest.GetBookPageUris(bookName));
            } else
            {
                const string cacheDirectory = "Cached";
                const bool generateBaseUrl = false;
                const bool useBackupToRedownload = true;
                const int dataBufferSize = 10000;

                string localPath = System.IO.Path.Combine(Application.persistentDataPath, cacheDirectory);

                m_resourceHandler = new Cache(localPath, generateBaseUrl, useBackupToRedownload, dataBufferSize);
            }
        }


        public void SetBook(BookName _book)
        {
            if (_book == BookName.Unknown)
                throw new ArgumentException("Cannot set to Unknown book!");
            this.Book = _book;
        }

        public string GenerateKey(int _page)
        {
            // For example Book = BookName.Image and page 12 give "Image_12"; unlike
            // BookHelper.GetBookName, no "Book_" prefix is added.
            return new StringBuilder().Append(this.Book).Append("_").Append(_page.ToString()).ToString();
        }

        public void DisplayBookPage(int _page, object _userData)
        {
            // Only this path raises OnRequestResource, and the coroutine it starts raises
            // OnResultResource for failures as well as successes.
            Loading(GenerateKey(_page), _userData);
        }

        public IEnumerator LoadSpritePage(BookName _book, int _page, object _userData = null)
        {
            if (_book == BookName.Unknown)
                throw new ArgumentException("Cannot get Unknown book's page sprite!");

            // Book is swapped only long enough to build the key, so the current book is left as it
            // was. The saved value is assigned directly rather than through SetBook, which lets an
            // Unknown book be restored.
            var current_book = this.Book;
            this.SetBook(_book);

            string key = this.GenerateKey(_page);

            this.Book = current_book;
            // Runs with both error and result events off: a page that is not cached ends without
            // any event, and a loaded sprite is delivered only as the final yielded value.
            yield return Loading_Internal(key, false, _userData);
        }

        private void Loading(string _key, object _userData)
        {
            if (this.OnRequestResource != null)
                this.OnRequestResource(_key, _userData);
            // StartCoroutine runs Loading_Internal up to its first yield at once, so a page that
            // is not cached raises its failure event before this method returns.
            m_MB.StartCoroutine(Loading_Internal(_key, true, _userData, true));
        }

        private IEnumerator Loading_Internal(string _key, bool _withErrorEvents = true, object _userData = null, bool _onResultResourceEvent = false)
        {
            string url = "";
            try
            {
                // A key missing from the manifest throws ManifestException. It is logged and
                // leaves url null, and the handler is still asked for the status of that null url.
                url = m_manifest[_key];
            }
            catch(ManifestException)
            {
                Debug.LogWarning("No " + _key + " found in manifest!");
                url = null;
            }

            var status = m_resourceHandler.GetResourceStatus(url);
            // Any status other than Cached is reported with a null sprite, and no load is
            // attempted.
            if (status != ResourceStatus.Cached)
            {
                if (this.OnResultResource != null && _withErrorEvents)
                    this.OnResultResource(_key, status, null, _userData);

                yield break;
            }
            yield return LoadImageFromResource(url, _key, _userData, _onResultResourceEvent);
        }

        private IEnumerator LoadImageFromResource(string url, string _key, object _userData, bool _onResultResourceEvent)
        {
            System.Collections.IEnumerator corout = this.m_resourceHandler.LoadResource(url);
            // The handler's enumerator is stepped by hand so each value it yields is passed on for
            // Unity to wait on; its last Current is then read as the loaded IResource.
            while (corout.MoveNext())
            {
                yield return corout.Current;
            }
            var resource = corout.Current as IResource;
            // Each load creates a new Texture2D, which the receiver must destroy once it no longer
            // needs it.
            Sprite sprite = LoadByteImage.LoadToNewSprite(resource.Bytes);
            if (_onResultResourceEvent && this.OnResultResource != null)
                this.OnResultResource(_key, ResourceStatus.Cached, sprite, _userData);
            yield return sprite;
        }

        /// <summary>
        /// Download Book to local cache
        /// </summary>
        /// <param name="_book"></param>
        /// <returns></returns>
        public RegisterOperation DownloadBook(BookName _book)
        {
            if (_book == BookName.Unknown)
                throw new ArgumentException("Cannot download Unknown book!");

            var resourceHandler = this.m_resourceHandler as ICachedResourceHandler;
            return resourceHandler.Register(this.m_manifest.GetBookPageUris(_book));
        }

        public List<int> GetAllPagesIdx()
        {
            // A page number is the text after the key's last underscore, so "Image_12" gives 12; a
            // non-numeric suffix makes int.Parse throw.
            return this.m_manifest.GetBookPageKeys(this.Book).Select(key => int.Parse(key.Substring(key.LastIndexOf('_') + 1))).ToList();
        }

        public void ClearCache()
        {
            var resourceHandler = this.m_resourceHandler as ICachedResourceHandler;
            resourceHandler.ClearCache();
        }

        public void AbortDownloadOnQuit()
        {
            // Only the disk Cache can abort, and only while it is running; with the local handler
            // nothing happens.
            var resourceHandler = this.m_resourceHandler as Cache;
            if (resourceHandler != null && resourceHandler.IsRunning)
            {
                resourceHandler.AbortRegistering();
            }
        }

        /// <summary>
        /// Reports every URL as Cached and fetches the bytes with WWW on each load, storing nothing
        /// locally.
        /// </summary>
        class WebGLResourceHandler : IResourceHandler
        {
            public ResourceStatus GetResourceStatus(string _url)
            {
                return ResourceStatus.Cached;
            }

            class Resource : IResource
            {
                public byte[] Bytes { get; }

                public Resource(byte[] _data)
                {
                    this.Bytes = _data;
                }
            }

            public IResource GetResource(string _url)
            {
                throw new NotSupportedException("GetResource not supported in this class");
            }

            public IEnumerator LoadResource(string _url)
            {
                IResource resource = null;
                byte[] data;

                if (!_url.Contains("http://") && !_url.Contains("https://"))
                {
                    var streamingAssetsPath = Application.streamingAssetsPath;
                    streamingAssetsPath = "https://assets.example/BookDemo/StreamingAssets";
                    _url = System.IO.Path.Combine(streamingAssetsPath, _url);
                }
                Debug.Log("Loading " + _url);

                if (_url.Contains("://") || _url.Contains(":///"))
                {
                    WWW www = new WWW(_url);
                    yield return www;
                    data = www.bytes;
                }
                else
                {
                    throw new ArgumentException("new a URL not " + _url);
                }
                resource = new Resource(data);
                // The resource is yielded last because LoadImageFromResource reads the
                // enumerator's final Current as the result.
                yield return resource;
            }
        }
    }
}
