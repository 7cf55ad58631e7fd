/*
 * Fetches and caches one product's book list for the current UI locale. Initialize asks
 * GetRawBookBundle for a bundle. That method reads persistent storage under a locale-specific key
 * unless a refresh is forced, and otherwise downloads BookInfoBundle.json synchronously from a URI
 * built from root, the app's major version, the product and, for non-default locales, the culture
 * name. A non-empty download is stored for the next run. An empty or failed download yields an
 * empty bundle, so Initialize raises OnFetchError and keeps whatever bundle it held before. The
 * nested BookInfo type expands each book's index range into BookPage key/URI pairs, which Manifest
 * turns into its page map.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using VALROVIA.Glocalization;
using VALROVIA.Persistence;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Utilities;
using TalreLin.Analytics;
using TalreLin.School.Products;

namespace TalreLin.School.Books
{
    /// <summary>
    /// Resolves the book list for one product in the current UI locale, keeping it in persistent
    /// storage under storageKey (plus the culture name when the UI locale is not the default) so
    /// later runs can skip the network.
    /// </summary>
    public class BookInfoFetcher
    {
        /// <summary>
        /// Raised by Initialize, with a localized message, when neither storage nor the web gave a
        /// non-empty book list.
        /// </summary>
        public delegate void BookLocationExceptionEvent(Exception exception);
        public event BookLocationExceptionEvent OnFetchError;

        /// <summary>
        /// Base storage key; GetRawBookBundle appends "." and the culture name for a non-default UI
        /// locale, for example storageKey + ".fr-FR", so each locale keeps its own list.
        /// </summary>
        public const string storageKey = "BookLocation.BookBundle";

        /// <summary>The content host (a setting: the host or a test points it at a local server before books are fetched).</summary>
        public static string root = "https://content.example/";

        /// <summary>
        /// In milliseconds, as WebRequest.Timeout expects, so a fetch waits about five seconds at
        /// most for a response.
        /// </summary>
        private const int defaultTimeout = 5000;

        private readonly string product;
        private readonly IFullDataStorage dataStorage;
        private readonly LocaleManager localeManager;

        /// <summary>
        /// Null until an Initialize call succeeds; a failed Initialize leaves the previous value in
        /// place.
        /// </summary>
        private BookInfoBundle bookInfoBundle;

        public BookInfoBundle GetBookInfoBundle()
        {
            return bookInfoBundle;
        }

        /// <summary>
        /// Front-facing constructor, solely depends on product name rather than a full product definition.
        /// </summary>
        public BookInfoFetcher(string product, IFullDataStorage dataStorage, LocaleManager localeManager)
        {
            this.product = product;
            this.dataStorage = dataStorage;
            this.localeManager = localeManager;
        }
        
        /// <summary>
        /// Constructor that also shares the public constructor's behaviour, but instead of accepting only a product name - the constructor can parse this 
        /// information directly from a full product definition.
        /// </summary>
        public BookInfoFetcher(ProductInfo productInfo, IFullDataStorage dataStorage, LocaleManager localeManager) : this(productInfo.Name, dataStorage, localeManager)
        {
        }

        /// <summary>
        /// Needs at least one successful call before GetAllBookInfo or GetAllBookName, which read
        /// bookInfoBundle directly.
        /// </summary>
        public void Initialize(bool forceRefresh = false)
        {
            // Without forceRefresh a bundle stored for the current UI locale wins.
            var fetchedBookInfoBundle = GetRawBookBundle(forceRefresh);

            // A null bundle and an empty list both count as failure; an empty bundle is what
            // GetRawBookBundle returns when the download fails.
            if (fetchedBookInfoBundle == null || !fetchedBookInfoBundle.Books.Any())
            {
                OnFetchError?.Invoke(new Exception(LegacyLocalizationManager.Get(locateErrorLocalizationKey)));

                return;
            }

            bookInfoBundle = fetchedBookInfoBundle;
        }

        public IEnumerable<BookInfo> GetAllBookInfo()
        {
            return bookInfoBundle.Books;
        }

        public IEnumerable<BookName> GetAllBookName()
        {
            return bookInfoBundle.Books.Select(bookInfo => bookInfo.BookName);
        }

        /// <summary>
        /// Pairs a page key (index) with its URI; the implicit conversions map index to Key and uri
        /// to Value, so pages can become dictionary entries and back.
        /// </summary>
        public class BookPage
        {
            public string index;
            public string uri;

            public static implicit operator BookPage(KeyValuePair<string,string> kvp)
            {
                return new BookPage
                {
                    index = kvp.Key,
                    uri = kvp.Value
                };
            }
            
            public static implicit operator KeyValuePair<string,string>(BookPage bookPage)
            {
                return new KeyValuePair<string, string>(bookPage.index, bookPage.uri);
            }
        }

        [Serializable]
        public sealed class BookInfo : IEquatable<BookInfo>
        {
            [SerializeField]
            public string bookName;

            [SerializeField]
            public string pageFormat;

            [SerializeField]
            public string pathFormat;

            [SerializeField]
            public int firstPageIndex;
        
            [SerializeField]
            public int lastPageIndex;

            /// <summary>
            /// Enum.Parse throws if bookName matches no BookName member; JsonIgnore keeps this
            /// derived value out of serialized data.
            /// </summary>
            [JsonIgnore]
            public BookName BookName => (BookName) Enum.Parse(typeof(BookName), bookName);

            /// <summary>
            /// Yields PageCount pages from firstPageIndex: with first 1 and last 3 the numbers are
            /// 1, 2, 3, and a pageFormat such as "Algebra_{0}" gives keys Algebra_1 to Algebra_3.
            /// If lastPageIndex is two or more below firstPageIndex, the count is negative and
            /// Enumerable.Range throws ArgumentOutOfRangeException.
            /// </summary>
            [JsonIgnore]
            public IEnumerable<BookPage> Pages => Enumerable.Range(firstPageIndex, PageCount).Select(GetPageWithIndex);

            [JsonIgnore]
            public int PageCount => lastPageIndex - firstPageIndex + 1;

            /// <summary>
            /// Both format strings receive the same integer, so a page's key and URI always carry
            /// the same number.
            /// </summary>
            private BookPage GetPageWithIndex(int index)
            {
                return new BookPage
                {
                    index = string.Format(pageFormat, index),
                    uri = string.Format(pathFormat, index)
                };
            }
            
            /// <summary>
            /// Compares all five fields; GetHashCode combines the same fields, so the two agree in
            /// LINQ set operations such as Except.
            /// </summary>
            public bool Equals(BookInfo other)
            {
                return bookName == other.bookName
                       && pageFormat == other.pageFormat
                       && pathFormat == other.pathFormat
                       && firstPageIndex == other.firstPageIndex
                       && lastPageIndex == other.lastPageIndex;
            }

            public override bool Equals(object obj)
            {
                return obj is BookInfo other && Equals(other);
            }

            public override int GetHashCode()
            {
                // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing;
                // null strings contribute 0.
                unchecked
                {
                    var hashCode = (bookName != null ? bookName.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (pageFormat != null ? pageFormat.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (pathFormat != null ? pathFormat.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ firstPageIndex;
                    hashCode = (hashCode * 397) ^ lastPageIndex;
                    return hashCode;
                }
            }
        }
        
        [Serializable]
        public sealed class BookInfoBundle : IEquatable<BookInfoBundle>
        {
            [SerializeField]
            private List<BookInfo> books;
            /// <summary>
            /// Replaces a null list, such as one left by JSON without a books field, with an empty
            /// one, so callers never see a null Books.
            /// </summary>
            public List<BookInfo> Books { get => books ?? (books = new List<BookInfo>()); set => books = value; }

            /// <summary>
            /// True when every book in this bundle also appears in other, by BookInfo equality;
            /// books found only in other are not checked.
            /// </summary>
            public bool Equals(BookInfoBundle other)
            {
                return !this.Books.Except(other.Books).Any();
            }

            public override bool Equals(object obj)
            {
                return obj is BookInfoBundle other && Equals(other);
            }

            public override int GetHashCode()
            {
                return Books.GetHashCode();
            }
        }
        
        private const string bookBundleFileName = "BookInfoBundle.json";

        /// <summary>
        /// Example: if the major version is 3, the product is Alpha and the UI locale is a
        /// non-default fr-FR, the result is root + "3/Alpha/Gym/fr-FR/BookInfoBundle.json"; for the
        /// default locale the culture segment is left out.
        /// </summary>
        private string BookBundleUri
        {
            get
            {
                var query = new StringBuilder()
                    .Append(root)
                    .Append(AppInfoUtility.GetVersionMajor())
                    .Append("/")
                    .Append(product)
                    .Append("/")
                    .Append("Gym/");

                var defaultLocale = localeManager.DefaultLocaleUI;
                var locale = localeManager.CurrentLocaleUI;

                if (defaultLocale != locale)
                {
                    query.Append(locale.CultureName)
                        .Append("/");
                }

                query.Append(bookBundleFileName);

                return query.ToString();
            }
        }

        private const string locateErrorLocalizationKey = "Gym.Hub.CouldNotLocateBooks";
        
        /// <summary>
        /// Sources are tried in order: the stored bundle (skipped when forceRefresh is set), then
        /// the web; a failed download gives an empty bundle rather than null.
        /// </summary>
        private BookInfoBundle GetRawBookBundle(bool forceRefresh = false)
        {
            // The key names the culture as BookBundleUri does, so each UI locale keeps its own list.
            var key = localeManager.DefaultLocaleUI != localeManager.CurrentLocaleUI
                ? storageKey + "." + localeManager.CurrentLocaleUI.CultureName : storageKey;

            // check persistence
            if (!forceRefresh && dataStorage.HasKey(key)
                              && dataStorage.TryGetSafe<BookInfoBundle>(key, out var cachedBundle,
                                  (k, v) => dataStorage.DeleteKey(k)))
            {
                // TryGetSafe is given a delegate that deletes the entry under the key it receives;
                // when the read does not succeed, control falls through to the web fetch.
                return cachedBundle;
            }

            // try to fetch from web
            var bundleJson = FetchWebBookBundle();

            BookInfoBundle bundle = null;
            // try to serialize json from web fetch
            if (!string.IsNullOrEmpty(bundleJson))
            {
                bundle = JsonUtility.FromJson<BookInfoBundle>(bundleJson);
                
                // Only a non-empty list is stored, so an empty response never creates or
                // overwrites a cached entry and the next run tries the network again.
                if (bundle.Books.Any())
                {
                    dataStorage.Set(key, bundle);
                }
            }
            else
            {
                // fallbacks & determinism
                bundle = new BookInfoBundle();
            }

            return bundle;
        }

        /// <summary>
        /// A synchronous GET that blocks the calling thread until the body is read or the timeout
        /// elapses. Any exception, timeouts and HTTP errors included, is logged and turned into an
        /// empty string, which GetRawBookBundle treats as a failed fetch.
        /// </summary>
        private string FetchWebBookBundle()
        {
            var uri = BookBundleUri;
            string bundleJson;
            try
            {
                var request = WebRequest.Create(uri);
                request.Method = "GET";
                request.Timeout = defaultTimeout;
                var reader = new System.IO.StreamReader(request.GetResponse().GetResponseStream());
                bundleJson = reader.ReadToEnd();
            }
            catch (Exception e)
            {
                bundleJson = "";
                Debug.LogErrorFormat("Something went wrong when retrieving content from {0}: {1}", uri, e);
            }

            return bundleJson;
        }
    }
}
