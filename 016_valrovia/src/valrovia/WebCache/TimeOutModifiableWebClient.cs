/*
 * Extends WebClient with a configurable inactivity timeout, which is also set on each WebRequest.
 * A stopwatch restarts when a request is created and whenever download progress is reported.
 * Reading IsBusy aborts the request, raises DownloadTimeouted and cancels once the time since the
 * last progress exceeds the timeout.
 */
using System;
using System.Net;
using System.Diagnostics;
namespace VALROVIA.WebCache
{
    /// <summary>
    /// See: https://learn.microsoft.com/en-us/dotnet/api/system.net.webclient?view=net-8.0 and https://learn.microsoft.com/en-us/dotnet/framework/network-programming/how-to-request-data-using-the-webrequest-class
    /// </summary>
    public class TimeOutModifiableWebClient : WebClient
    {
        private int timeout = 30 * 1000; //30 seconds

        public int TimeoutInMinute
        {
            // Reports whole units through integer division: the default 30000 ms reads as 30
            // seconds but 0 minutes.
            get => this.timeout / (60 * 1000);
            set => this.timeout = value * 60 * 1000;
        }
        public int TimeoutInSecond
        {
            get => this.timeout / (1000);
            set => this.timeout = value * 1000;
        }
        public int TimeoutInMilliSecond
        {
            get => this.timeout;
            set => this.timeout = value;
        }

        /// <summary>
        /// Under user define timeout time, CancelAsync() will not be called and the download progress will be freezing.
        /// </summary>
        public event DownloadTimeoutedEventHandler DownloadTimeouted;
        public delegate void DownloadTimeoutedEventHandler(object sender, long freezedProgressionTime);


        Stopwatch stopwatch = new Stopwatch();

        WebRequest wr;
        protected override WebRequest GetWebRequest(Uri uri)
        {
            stopwatch.Restart();
            base.DownloadProgressChanged += (sender, args) => {
                stopwatch.Reset();
                stopwatch.Start();
            };
            wr = base.GetWebRequest(uri);
            wr.Timeout = this.timeout;
            return wr;
        }

        private bool timeouted;

        private bool CheckIfHaveTimeouted()
        {
            long elapsed = stopwatch.ElapsedMilliseconds;
            // Once set, timeouted stays true, so IsBusy reports false for the rest of this
            // client's life.
            if (elapsed > timeout)
            {
                timeouted = true;
                wr.Abort();
                if (DownloadTimeouted != null) DownloadTimeouted(this, elapsed);
                base.CancelAsync();
            }
            return this.timeouted;
        }

        /// <summary>
        /// Callers must read this through this type rather than through WebClient to get the
        /// timeout check. The check runs only while the base client is still busy.
        /// </summary>
        public new bool IsBusy => base.IsBusy && !CheckIfHaveTimeouted();
    }
}
