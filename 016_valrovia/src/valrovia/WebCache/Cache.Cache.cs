/*
 * Downloads URLs into files in a local folder and reports their state. Register queues URLs and
 * runs DownloadQueue either on a worker thread or inline. DownloadQueue takes one URL at a time,
 * starts an asynchronous download through DownloadOne, spins until it ends, then raises the shared
 * EditableRegisterOperation. The queue, m_currentlyDownloaded, m_isDone, m_thread and m_registerOp
 * are shared with GetResourceStatus and later Register calls, and are mostly touched under m_lock.
 * When the queue runs dry the loop clears the thread and operation fields, so the next Register
 * starts a fresh count and a new thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;

namespace VALROVIA.WebCache
{
    public partial class Cache : ICachedResourceHandler
    {
        private readonly bool	m_verbose ;
        private readonly bool	m_threaded;
        private readonly string m_baseCacheFolder;
        /// <summary>
        /// Per-download timeout in milliseconds handed to each web client; the default of 10000
        /// means 10 seconds.
        /// </summary>
        private readonly int    m_timeout;
        
        /// <summary>
        /// Set when the download loop finds the queue empty; read and reset through
        /// IsDoneRegistering.
        /// </summary>
        private bool				m_isDone	= false;
        /// <summary>
        /// Worker running DownloadQueue; null when idle, which is what IsRunning reports.
        /// </summary>
        private Thread				m_thread	= null;
        /// <summary>
        /// Progress object shared by every Register call made while a batch is running; null
        /// between batches.
        /// </summary>
        private EditableRegisterOperation	m_registerOp	= null;

        private Queue<string>	m_urls				= new Queue<string>();
        private object			m_lock				= new object();
        /// <summary>
        /// URL being fetched right now, or empty; it lets GetResourceStatus report Caching.
        /// </summary>
        private string			m_currentlyDownloaded	= "";

        public Cache(string _baseCacheFolder, bool _verbose = false, bool _threaded = true, int _timeout = 10000)
        {
            m_baseCacheFolder = _baseCacheFolder;
            m_verbose         = _verbose;
            m_threaded        = _threaded;
            m_timeout         = _timeout;

            // Creates the cache folder up front so downloads have somewhere to write.
            if (!Directory.Exists(m_baseCacheFolder))
            {
                Directory.CreateDirectory(m_baseCacheFolder);
            }
        }

        public bool IsDoneRegistering
        {
            get
            {
                bool ret;
                lock (m_lock)
                {
                    ret	= m_isDone;
                }
                return ret;
            }
            set
            {
                lock (m_lock)
                {
                    m_isDone	= value;
                }
            }
        }

        public bool IsRunning
        {
            get
            { 
                // Goes false again once the loop clears m_thread after draining the queue.
                return m_thread != null;
            }
        }

        /// <summary>
        /// Stops the worker, drops queued URLs and forgets the current operation, so the next
        /// Register begins a new count with a new thread.
        /// </summary>
        public void AbortRegistering()
        {
            m_thread.Abort();
            lock (m_lock)
            {
                m_urls.Clear();
                m_currentlyDownloaded = "";
            }
            m_thread	= null;
            m_registerOp	= null;
        }

        private string URLToFilePath(string _url)
        {
            // Names each file after the URL's hash code, with a minus sign turned into 'M' so the
            // name has no dash; for example, a hash of -1234 gives the file M1234 in the cache
            // folder.
            return Path.Combine(m_baseCacheFolder, _url.GetHashCode().ToString().Replace('-', 'M'));
        }

        // This is in a separate method to protect the main (unity) thread from crashing because the HttpWebRequest and the file system are not available at construction time
        RegisterOperation ICachedResourceHandler.Register(List<string> _urls)
        {
            // Threaded mode returns at once with an operation still in progress; sequential mode
            // returns only after the whole queue has been processed.
            if (m_threaded)
                return RegisterThreaded(_urls);
            else
                return RegisterSequentiel(_urls);
        }

        private RegisterOperation RegisterThreaded(List<string> _urls)
        {
            EditableRegisterOperation op;
            IsDoneRegistering = false;
            lock (m_lock)
            {
                _urls.ForEach(url => m_urls.Enqueue(url));
                m_isDone = false;
                // A batch already running keeps its operation, and new URLs only raise Total, so
                // both callers watch the same object; registering 3 URLs and then 2 more gives
                // Total 5.
                if (m_registerOp == null)
                {
                    m_registerOp = new EditableRegisterOperation(_urls.Count);
                }
                else
                {
                    m_registerOp.AmmendList(_urls.Count);
                }

                // A new thread is made only when none exists. A worker that is still looping will
                // dequeue the added URLs itself, so Start runs only on a thread that has not
                // started yet.
                if (m_thread == null)
                    m_thread = new Thread(new ThreadStart(DownloadQueue));
                if (m_thread.ThreadState == ThreadState.Unstarted)
                    m_thread.Start();

                op = m_registerOp;
            }

            return op;
        }

        /// <summary>
        /// Runs the download loop on the calling thread, so it blocks until every queued URL has
        /// finished or failed.
        /// </summary>
        private RegisterOperation RegisterSequentiel(List<string> _urls)
        {
            IsDoneRegistering = false;
            _urls.ForEach(url => m_urls.Enqueue(url));
            if (m_registerOp == null)
            {
                m_registerOp = new EditableRegisterOperation(_urls.Count);
            }
            else
            {
                m_registerOp.AmmendList(_urls.Count);
            }
            DownloadQueue();
            return m_registerOp;
        }

		/// <summary>
		/// Starts one asynchronous download of url into its hashed file and returns the client so
		/// the caller can poll IsBusy. An error or a timeout deletes the partial file and counts a
		/// failure on operation.
		/// </summary>
		private TimeOutModifiableWebClient DownloadOne(string url, EditableRegisterOperation operation)
        {
			TimeOutModifiableWebClient wc = new TimeOutModifiableWebClient();
			wc.TimeoutInMilliSecond = m_timeout;
			// Verbose mode only adds logging handlers; they do not change the outcome.
			if (m_verbose)
            {
				wc.DownloadProgressChanged += (object sender, DownloadProgressChangedEventArgs args) => {
					UnityEngine.Debug.Log(((string)args.UserState) + "    downloaded " + args.BytesReceived + " of " + args.TotalBytesToReceive + " bytes. " + args.ProgressPercentage + "% complete...");
				};

				wc.DownloadFileCompleted += (object sender, AsyncCompletedEventArgs args) => {
					UnityEngine.Debug.Log(((string)args.UserState) + "    downloaded finished! Error? " + args.Error?.ToString() + "    From url=" + url);
				};
			}

			// A failed download must not leave a file behind, or GetResourceStatus would report it
			// as Cached.
			wc.DownloadFileCompleted += (object sender, AsyncCompletedEventArgs args) => {
				if (args.Error != null)
                {
					File.Delete (URLToFilePath (url));
					operation.IncFailure ();
				}
			};

			// Fake bandaid : we generate a custom catchable error when timeout appears
			wc.DownloadTimeouted += (object sender, long timeout) => {
				File.Delete (URLToFilePath (url));
				operation.IncFailure ();
			};

			wc.DownloadFileAsync(new Uri(url), URLToFilePath(url));
			return wc;
        }

        /// <summary>
        /// Worker loop that takes URLs one at a time until the queue is empty. Downloads never
        /// overlap, so m_currentlyDownloaded names at most one URL.
        /// </summary>
        private void DownloadQueue()
        {
            string url = "";
            bool hasUrl = true;
            while (hasUrl)
            {
                lock (m_lock)
                {
                    // The empty check and the dequeue share the lock, so a threaded Register
                    // cannot add a URL between them unnoticed.
                    hasUrl = m_urls.Count > 0;
                    if (hasUrl)
                        url = m_urls.Dequeue();
                    m_currentlyDownloaded = hasUrl ? url : "";
                    // An empty queue ends the batch. Clearing m_thread and m_registerOp inside the
                    // same lock lets the next RegisterThreaded see no worker and start a new one.
                    if (!hasUrl)
                    {
                        m_isDone	= true;
                        m_thread	= null;
                        m_registerOp	= null;
                    }
                }

                if (hasUrl)
                {
                    // DownloadOne is async so we keep iterating
                    var wc = DownloadOne(url, m_registerOp);

                    // so we actually WAIT for url to be downloaded
                    do
                    {
                    } while (wc.IsBusy);

                    lock (m_lock)
                    {
                        // Progression counts every attempt, failed ones included, so IsDone turns
                        // true once all URLs have been tried; Failure tells how many of them
                        // failed.
                        m_registerOp.IncFinished();
                    }
                }
            }

            if (m_verbose)
                UnityEngine.Debug.Log("Downloaded everything!");
        }

        /// <summary>
        /// Checks in order whether the URL is being downloaded now, is still queued, or has a file
        /// on disk. The download check comes first because the target file can already exist while
        /// it is being written. A URL whose download failed has had its file deleted and so reads
        /// as NotRequested.
        /// </summary>
        ResourceStatus IResourceHandler.GetResourceStatus(string _url)
        {
            if (_url == null)
                return ResourceStatus.NotRequested;

            bool _bQueued = false;
            bool _bDownloading = false;

            lock (m_lock)
            {
                _bDownloading = m_currentlyDownloaded == _url;
            }

            if (_bDownloading)
                return ResourceStatus.Caching;

            lock (m_lock)
            {
                _bQueued = m_urls.Contains(_url);
            }

            if (_bQueued)
                return ResourceStatus.Uncached;

            if (File.Exists(URLToFilePath(_url)))
                return ResourceStatus.Cached;

            return ResourceStatus.NotRequested;
        }

        IResource IResourceHandler.GetResource(string _url)
        {
            // Reads the whole cached file synchronously; File.ReadAllBytes throws if no file
            // exists for the URL.
            return new Resource(File.ReadAllBytes(URLToFilePath(_url)));
        }

        System.Collections.IEnumerator IResourceHandler.LoadResource(string _url)
        {
            // Reads the file at once and yields a single Resource, so the coroutine finishes in
            // one step.
            var data = File.ReadAllBytes(URLToFilePath(_url));
            yield return new Resource(data);
        }

        void ICachedResourceHandler.ClearCache()
        {
            // Removes every cached file by deleting the folder recursively, then recreates it
            // empty for later downloads.
            Directory.Delete(m_baseCacheFolder, true);
            Directory.CreateDirectory(m_baseCacheFolder);
        }
    }
}
