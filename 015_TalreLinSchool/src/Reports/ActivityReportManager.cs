/*
 * Queues activity reports, sends them through IActivityReportService when the user is logged in
 * with a valid session, and stores unsent reports plus a count of capacity hits in profile data
 * storage. Initialize loads both values and hooks the counter to the queue's capacity event, and
 * Dispose cancels any running send and writes both back. Publish enqueues and calls SendQueue,
 * which either starts one background send over a snapshot of the queue or, without a valid
 * session, just persists. After a send, the queue is rebuilt from the failed reports followed by
 * those published meanwhile, persisted, and sent again if new reports arrived. Nothing is queued
 * or sent while settings.isEnabled is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Utilities;
using TalreLin.Analytics.AmplitudeWeb;
using TalreLin.School.Utilities;
using Newtonsoft.Json;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.Reports
{
    public class ActivityReportManager : IInitializable, IDisposable
    {
        /// <summary>
        /// Storage keys for the capacity counter and the JSON queue. They are written on Dispose,
        /// on SendQueue without a session and after each send, and read back in Initialize.
        /// </summary>
        public const string queueCapacityReachedStorageKey = "ActivityReportManager.MaximumReportsReachedOccurences";
        public const string queueStorageKey = "ActivityReportManager.ReportsToSendQueue";

        /// <summary>
        /// Capacity given to every CappedQueue created here, including the queue rebuilt after each
        /// send and the one inside State.
        /// </summary>
        public const int maximalQueueSize = 600;

        /// <summary>
        /// The amount of milliseconds to wait before letting the request die.
        /// </summary>
        const int timeoutMilliseconds = 1000;

        [Inject]
        private Settings settings;

        [Inject]
        private IActivityReportService activityReportService;
        [Inject]
        private ILoginAccessController loginAccessController;
        [Inject(Id = "Profile")]
        private IFullDataStorage dataStorage;

        /// <summary>
        /// Replaced by the persisted queue in Initialize and by a rebuilt queue after every send.
        /// </summary>
        private CappedQueue<ActivityReport> reportsToSend = new CappedQueue<ActivityReport>(maximalQueueSize);

        /// <summary>
        /// One source per send. SendQueue disposes and replaces it each time it starts a send, and
        /// Dispose cancels it.
        /// </summary>
        private CancellationTokenSource sendQueueCancellation;

        /// <summary>
        /// True from the start of SendQueueAsync until the rebuilt queue is stored. While it is
        /// set, SendQueue returns early, so only one send loop runs at a time.
        /// </summary>
        private bool sending;

        private JsonSerializor serializer = new JsonSerializor();

        /// <summary>
        /// Incremented by the queue's OnCapacityReached event and persisted next to the queue.
        /// </summary>
        private int maximumReportsReachedCount = 0;
        
        private bool IsEnabled => settings.isEnabled;

        [Serializable]
        public class Settings
        {
            [SerializeField] 
            public bool isEnabled;
        }

        [Serializable]
        public class State : IEquatable<State>
        {
            public int maximumReportsReachedCount;
            public CappedQueue<ActivityReport> reportsToSend;

            public State(int maximumReportsReachedCount = 0, int maximalQueueSize = ActivityReportManager.maximalQueueSize)
            {
                this.maximumReportsReachedCount = maximumReportsReachedCount;
                reportsToSend = new CappedQueue<ActivityReport>(maximalQueueSize);
            }

            #region Equality members

            public bool Equals(State other)
            {
                if (ReferenceEquals(null, other)) return false;
                if (ReferenceEquals(this, other)) return true;
                // Compares the counts, then the set difference under ActivityReport's default
                // equality, so order and repeat counts are ignored. For example, [a, a, b] and [a,
                // b, b] both hold 3 items and leave nothing after Except, so they compare equal.
                return maximumReportsReachedCount == other.maximumReportsReachedCount &&
                       reportsToSend.Count == other.reportsToSend.Count && !reportsToSend.Except(other.reportsToSend).Any();
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != this.GetType()) return false;
                return Equals((State)obj);
            }

            public override int GetHashCode()
            {
                var value = maximumReportsReachedCount;
                value = (value * 397) ^ (reportsToSend != null ? reportsToSend.GetHashCode() : 0);
                return value;
            }

            #endregion
        }
        
        /// <summary>
        /// Copies the current queue into a new CappedQueue, so the returned State does not share
        /// the live queue object with the manager.
        /// </summary>
        public State GetState() => new State(maximalQueueSize: maximalQueueSize)
        {
            maximumReportsReachedCount = maximumReportsReachedCount,
            reportsToSend = new CappedQueue<ActivityReport>(maximalQueueSize, reportsToSend)
        };

        #region Initialization and destruction
        
        /// <summary>
        /// The handler is attached after the persisted queue is assigned. Attaching it first would
        /// hook the startup queue, which is then discarded.
        /// </summary>
        public void Initialize()
        {
            reportsToSend = LoadPersistedQueue();
            maximumReportsReachedCount = LoadPersistedReachedCount();
            reportsToSend.OnCapacityReached += IncrementCapacityReachedCount;
        }

        /// <summary>
        /// Cancels the token given to a running send, then writes the queue and counter so unsent
        /// reports are there for the next Initialize.
        /// </summary>
        public void Dispose()
        {
            sendQueueCancellation?.Cancel();
            sendQueueCancellation?.Dispose();
            
            reportsToSend.OnCapacityReached -= IncrementCapacityReachedCount;
            
            PersistQueue(reportsToSend);
            PersistReachedCount(maximumReportsReachedCount);
        }

        #endregion

        /// <summary>
        /// Publishes a report to be proceeded when possible.
        /// </summary>
        /// <param name="activityReport">The report to publish.</param>
        public void Publish(ActivityReport activityReport)
        {
            if (!IsEnabled)
            {
                return;
            }

            // A malformed report is only logged; it is still queued and sent.
            LogIfPoorlyStructured(activityReport);
            reportsToSend.Enqueue(activityReport);
            SendQueue();
        }
        
        /// <summary>
        /// Enqueues the whole batch before a single SendQueue call, so one send covers all of it.
        /// </summary>
        public void Publish(IEnumerable<ActivityReport> reports)
        {
            if (!IsEnabled)
            {
                return;
            }
            
            foreach(var report in reports)
            {
                LogIfPoorlyStructured(report);
                reportsToSend.Enqueue(report);
            }
            
            SendQueue();
        }

        /// <summary>
        /// Reports a missing activity, configuration or session name through Debug.LogException
        /// without throwing, so publishing carries on.
        /// </summary>
        private static void LogIfPoorlyStructured(ActivityReport report)
        {
            if (string.IsNullOrEmpty(report.activity) || string.IsNullOrEmpty(report.activityConfigurationName) || string.IsNullOrEmpty(report.sessionName))
            {
                Debug.LogException(new PoorlyStructuredActivityReportException(report));
            }
        }

        /// <summary>
        /// Will send the content of the queue, only loging in and
        /// ensuring connection is established can stop this call.
        /// </summary>
        public void SendQueue()
        {
            if (!IsEnabled || reportsToSend.Count == 0)
            {
                return;
            }
            
            if (loginAccessController.LoggedInAndSessionValid())
            {
                // A send already running sends the reports published meanwhile once it is done.
                if (sending)
                {
                    return;
                }
                // Only reached when no send is running, so the previous source belongs to a
                // finished send and can be disposed before it is replaced.
                sendQueueCancellation?.Dispose();
                sendQueueCancellation = new CancellationTokenSource();
                // Forget runs the send in the background, so SendQueue returns before any request
                // completes.
                SendQueueAsync(sendQueueCancellation.Token).Forget();
            }
            else
            {
                // Without a valid session the reports stay queued and are written to storage, so
                // they survive until a later call finds a valid session.
                PersistQueue(this.reportsToSend);
                PersistReachedCount(maximumReportsReachedCount);
                return;
            }
        }
        
        /// <summary>
        /// Sends reports one at a time, awaiting each request before starting the next.
        /// </summary>
        private async UniTask SendQueueAsync(CancellationToken cancellationToken)
        {
            sending = true;
            // Works on a snapshot. Reports enqueued while sending stay in the queue and are sent
            // next.
            var reportsToSendAgain = new List<ActivityReport>(reportsToSend);
            // The loop walks this second copy because reportsToSendAgain shrinks inside it.
            var attemptedReports = new List<ActivityReport>(reportsToSend);

            int failedRequests = 0;
            int successfulRequests = 0;

            foreach (var report in attemptedReports)
            {
                try
                {
                    bool success = await activityReportService.PublishActivityReport(report, cancellationToken);
                    // A false result is turned into an exception, so rejected requests and
                    // throwing requests are counted and logged by the same catch.
                    if (!success) throw new ActivityReportNotSentException(report, "Failed to send the activity report");

                    successfulRequests++;
                    // Remove drops the first matching report, so once the loop ends only failures
                    // remain in the list.
                    reportsToSendAgain.Remove(report);
                }
                catch (Exception e)
                {
                    failedRequests++;
                    // Only the inner exception's message is printed. For the
                    // ActivityReportNotSentException thrown above, which has no inner exception,
                    // the last field is empty.
                    Debug.LogWarningFormat(
                        "{0} for {1}, {2}, {3} ({4})", 
                        "Failed to send activity report", report.activity, report.activityConfigurationName, report.profileId, e.InnerException == null ? "" :  e.InnerException.Message
                    );
                }
            }

            Debug.Log($"Send reports completed: {successfulRequests} successfully sent, {failedRequests} failed. {reportsToSendAgain.Count} will be sent again.");
            
            // The new queue holds the failures and the reports enqueued meanwhile, and has no
            // capacity handler attached, so capacity hits after this are no longer counted.
            var enqueuedMeanwhile = reportsToSend.Skip(attemptedReports.Count).ToList();
            this.reportsToSend = new CappedQueue<ActivityReport>(maximalQueueSize, reportsToSendAgain.Concat(enqueuedMeanwhile));
            PersistQueue(this.reportsToSend);
            PersistReachedCount(maximumReportsReachedCount);
            sending = false;

            // Failures alone do not trigger another send; they wait for the next Publish or
            // SendQueue call. Reports that arrived during the send are sent right away unless
            // Dispose cancelled the token.
            if (enqueuedMeanwhile.Count > 0 && !cancellationToken.IsCancellationRequested)
            {
                SendQueue();
            }
        }

        #region Queue persistance

        /// <summary>
        /// A missing key gives an empty queue. Empty content is reported and also gives an empty
        /// queue, but its key is kept. Content that fails to parse is reported, its key deleted and
        /// an empty queue returned. Any other exception propagates to Initialize.
        /// </summary>
        private CappedQueue<ActivityReport> LoadPersistedQueue()
        {
            if (!dataStorage.HasKey(queueStorageKey))
            {
                return new CappedQueue<ActivityReport>(maximalQueueSize);
            }

            try
            {
                var content = dataStorage.GetString(queueStorageKey, "[]");

                if (string.IsNullOrEmpty(content))
                {
                    BugFix.Report($"null or empty {queueStorageKey} in {GetType()}");
                   
                    return new CappedQueue<ActivityReport>(maximalQueueSize);
                }

                // Reads the JSON array of reports that PersistQueue writes.
                var activityReports = serializer.Deserialize<ActivityReport[]>(content);
                return new CappedQueue<ActivityReport>(maximalQueueSize, activityReports);
            }
            catch (Exception e)
            {
                if (!(e is InvalidCastException || e is JsonReaderException || e is JsonSerializationException))
                {
                    throw;
                }
                
                BugFix.Report($"corrupted {queueStorageKey} in {GetType()}");
                
                dataStorage.DeleteKey(queueStorageKey);
                return new CappedQueue<ActivityReport>(maximalQueueSize);
            }
        }

        private void PersistQueue(CappedQueue<ActivityReport> reportsQueue)
        {
            var content = serializer.Serialize(reportsQueue.ToArray());
            dataStorage.SetString(queueStorageKey, content);
        }

        #endregion

        #region Queue full count persistance 

        /// <summary>
        /// Mirrors LoadPersistedQueue for the counter, except that empty content also deletes the
        /// key. Text that int.Parse rejects, such as "abc", is treated as corrupted and resets the
        /// count to 0.
        /// </summary>
        private int LoadPersistedReachedCount()
        {
            if (!dataStorage.HasKey(queueCapacityReachedStorageKey))
            {
                return 0;
            }

            try
            {
                var content = dataStorage.GetString(queueCapacityReachedStorageKey, "0");
                
                if (string.IsNullOrEmpty(content))
                {
                    BugFix.Report($"null or empty {queueCapacityReachedStorageKey} in {GetType()}");

                    dataStorage.DeleteKey(queueCapacityReachedStorageKey);
                    return 0;
                }
                
                return int.Parse(content);
            }
            catch (Exception e)
            {
                if (!(e is InvalidCastException || e is JsonReaderException || e is JsonSerializationException || e is FormatException))
                {
                    throw;
                }
                
                BugFix.Report($"corrupted {queueCapacityReachedStorageKey} in {GetType()}");
                
                dataStorage.DeleteKey(queueCapacityReachedStorageKey);
                return 0;
            }
        }
        
        private void PersistReachedCount(int count)
        {
            // Stored as text and read back with int.Parse in LoadPersistedReachedCount.
            dataStorage.SetString(queueCapacityReachedStorageKey, count.ToString());
        }

        private void IncrementCapacityReachedCount()
        {
            maximumReportsReachedCount++;
        }
        
        #endregion
    }
}
