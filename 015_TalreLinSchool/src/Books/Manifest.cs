/*
 * Maps page keys to page URIs for all books of a BookInfoFetcher. CreateFromBookInfoFetcher builds
 * it once: it fills the map from every BookInfo's pages, then sets Loaded. Keys take the form
 * name_index, and per-book queries select entries whose key text before the last underscore equals
 * the BookName's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace TalreLin.School.Books
{
    public class Manifest : IBookManifest, IManifest, IEnumerable<KeyValuePair<String, String>>
    {
        private Dictionary<String, String> map;
        private readonly BookInfoFetcher bookInfoFetcher;

        public bool Loaded { get; private set; }

        /// <summary>
        /// A missing key throws ManifestException rather than KeyNotFoundException.
        /// </summary>
        public String this[String _key]
        {
            //the key is made of the book name and the index (see BookPageKey) and referenced the URI (relative or not) of the corresponding page
            get
            {
                if(!map.ContainsKey(_key))
                {
                    throw new ManifestException("Key not in manifest: " + _key + "\nRegenerate manifest with scripts/gen_book_urls.rb?");
                }

                return map[_key];
            }
        }
        private Manifest(BookInfoFetcher bookInfoFetcher)
        {
            this.bookInfoFetcher = bookInfoFetcher;
            map = new Dictionary<string, string>();
        }

        public static Manifest CreateFromBookInfoFetcher(BookInfoFetcher bookInfoFetcher, bool forceRefresh = true)
        {
            var manifest = new Manifest(bookInfoFetcher);
            
            manifest.LoadAllBooks(forceRefresh);
            
            // Set only after the map is filled, so SetVignette coroutines waiting on Loaded never
            // read an empty map.
            manifest.Loaded = true;

            return manifest;
        }

        /// <summary>
        /// ToDictionary throws ArgumentException if two pages produce the same key; after the
        /// Clear, map is replaced entirely anyway.
        /// </summary>
        private void LoadAllBooks(bool forceRefresh)
        {
            if(forceRefresh)
            {
                map.Clear();
            }

            map = bookInfoFetcher.GetAllBookInfo()
                                 .SelectMany(bookInfo => bookInfo.Pages)
                                 .ToDictionary(bookPage => bookPage.index, bookPage => bookPage.uri);
        }

        private IEnumerable<KeyValuePair<String, String>> ExtractBookManifest(BookName _book)
        {
            
            if(_book == BookName.Unknown)
            {
                throw new ArgumentException("Cannot find Unknown " +
                                            "book!");
            }
            // For "Algebra_12" the prefix is "Algebra"; a key without an underscore makes
            // Substring throw ArgumentOutOfRangeException.
            return map.Where(keyValue => keyValue.Key.Substring(0, keyValue.Key.LastIndexOf("_")).Equals(_book.ToString()));
        }

        public List<String> GetBookPageUris(BookName _book)
        {
            return ExtractBookManifest(_book).Select(keyValue => keyValue.Value).ToList();
        }

        public List<String> GetBookPageKeys(BookName _book)
        {
            return ExtractBookManifest(_book).Select(keyValue => keyValue.Key).ToList();
        }

        /// <summary>
        /// Uses the first matching key in dictionary enumeration order, which need not be the
        /// smallest number; "Algebra_07" gives 7, and a book with no pages gives 0.
        /// </summary>
        public int GetFirstIndexOf(BookName _book)
        {
            List<string> pageKeys = GetBookPageKeys(_book);
            if (pageKeys.Count == 0) return 0;
            return int.Parse(pageKeys[0].Substring(pageKeys[0].LastIndexOf('_') + 1));
        }

        public IEnumerator<KeyValuePair<string,string>> GetEnumerator()
        {
            return map.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return map.GetEnumerator();
        }
    }

    public class ManifestException : Exception
    {
        public ManifestException()
        {
        }

        public ManifestException(string message) : base(message)
        {
        }

        public ManifestException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
