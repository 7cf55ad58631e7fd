// Stands in for UniRx's ObservableWebRequest add-on (UnityWebRequest calls as observables), which the npm package of
// UniRx does not ship. Written for this project from its caller (016 ProfilingOnlineReporter): the request goes out
// through the stand-in UnityWebRequest, the observable gives the response text or an error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.Networking;

namespace UniRx
{
    public static partial class ObservableWebRequest
    {
        /// <summary>PUT of the data; timeout in seconds (0: none). A failed request ends in an error.</summary>
        public static IObservable<string> Put(string url, byte[] data, Dictionary<string, string> headers = null, IProgress<float> progress = null, int timeout = 0)
        {
            return Observable.FromCoroutine<string>((observer, cancellation) => Fetch(UnityWebRequest.Put(url, data), headers, timeout, observer, progress, cancellation));
        }

        static IEnumerator Fetch(UnityWebRequest request, Dictionary<string, string> headers, int timeout, IObserver<string> observer, IProgress<float> progress, CancellationToken cancellation)
        {
            using (request)
            {
                if (headers != null)
                    foreach (var header in headers) request.SetRequestHeader(header.Key, header.Value);
                request.timeout = timeout;
                var operation = request.SendWebRequest();
                while (!operation.isDone)
                {
                    if (cancellation.IsCancellationRequested)
                    {
                        request.Abort();
                        yield break;
                    }
                    progress?.Report(request.uploadProgress);
                    yield return null;
                }
                if (cancellation.IsCancellationRequested) yield break;
                if (request.result != UnityWebRequest.Result.Success)
                {
                    observer.OnError(new Exception(request.error));
                    yield break;
                }
                observer.OnNext(request.downloadHandler.text);
                observer.OnCompleted();
            }
        }
    }
}
