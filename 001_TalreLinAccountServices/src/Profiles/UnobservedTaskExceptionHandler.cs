/*
 * Logs the exceptions that UniTask reports as unobserved, from the moment Initialize subscribes
 * until Dispose unsubscribes. Backend and cloud storage network exceptions found anywhere in the
 * inner exception chain get a plain log line, and everything else is logged as an exception.
 */
using System;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using UnityEngine;
using Zenject;
using VALROVIA.Backend;

namespace TalreLin.AccountServices.Profiles
{
    public class UnobservedTaskExceptionHandler : IInitializable, IDisposable
    {
        public void Initialize()
        {
            UniTaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private void OnUnobservedTaskException(Exception exception)
        {
            if (NeedsToBeIgnored(exception))
            {
                Debug.Log($"Ignoring exception: {exception.Message}. Type: {exception.GetType()}");
            }
            else
            {
                // Wraps the original so its message, type and stack trace show in the text while
                // the original stays attached as the inner exception.
                Debug.LogException(new Exception(
                    $"Unobserved exception: {exception.Message}, type: {exception.GetType()}, stack: {exception.StackTrace}", exception));
            }
        }

        private static bool NeedsToBeIgnored(Exception exception)
        {
            // Each level is checked here first, and then the recursion below follows
            // InnerException until it finds a network exception or reaches the end of the chain.
            // For example, an exception wrapping a CloudStorageNetworkException is ignored.
            if (exception is BackendNetworkException || exception is CloudStorageNetworkException)
            {
                return true;
            }

            // By convention exceptions may be wrapped in inner exceptions because we must sometimes route exceptions through
            // threads, which loses stack traces.
            return exception.InnerException is not null && NeedsToBeIgnored(exception.InnerException);
        }

        public void Dispose()
        {
            UniTaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        }
    }
}
