/*
 * Describes one activity report and sends it to the backend. Unity's serializer cannot store
 * ActivityReport's DateTime or its achievement dictionary, so the callbacks copy them into a
 * string and a list of name/flag pairs before serialization and rebuild them afterward. The same
 * callbacks are wired to the .NET serialization attributes, so serializers that honor those
 * attributes trigger them too. For upload, ToJson writes the body by hand with snake_case keys,
 * and the service posts it after checking that authentication is ready.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

using Cysharp.Threading.Tasks;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Networking;

using VALROVIA.Persistence;

#endregion

namespace VALROVIA.Backend.UserBackend {
    
    [Serializable]
    public struct ActivityReport : ISerializationCallbackReceiver, IEquatable<ActivityReport> {
        
        /// <summary>
        /// Flattened form of one achievements entry, used because Unity cannot serialize a
        /// dictionary directly.
        /// </summary>
        [Serializable]
        public struct AchievementCompletion :  IEquatable<AchievementCompletion> {
            [SerializeField] public string achievementName;
            [SerializeField] public bool completed;
            
            public bool Equals(AchievementCompletion other) {
                return achievementName == other.achievementName && completed == other.completed;
            }

            public override bool Equals(object obj) {
                return obj is AchievementCompletion && Equals((AchievementCompletion) obj);
            }

            public override int GetHashCode() {
                unchecked {
                    // Mixes the name hash and the flag hash so that pairs equal under Equals hash
                    // alike; a null name contributes 0.
                    return ((achievementName != null ? achievementName.GetHashCode() : 0) * 397) ^ completed.GetHashCode();
                }
            }
        }
        
        [SerializeField] public string profileId;
        [SerializeField] public string activity;
        [SerializeField] public string activityConfigurationName;
        [SerializeField] public string sessionName;
        [SerializeField] public int year;
        [SerializeField] public bool started;
        [SerializeField] public int timeSpent;
        /// <summary>
        /// Kept out of Newtonsoft output; its serialized copy is serializableReportedAt, written in
        /// round-trip format.
        /// </summary>
        [JsonIgnore] public DateTime reportedAt;
        [SerializeField] public int stars;
        [SerializeField] public string version;

        /// <summary>
        /// Written as a JSON array by ToJson; the constructor replaces null with an empty array.
        /// </summary>
        [SerializeField] public int[] errorsPerStep;
        
        [JsonIgnore] public Dictionary<string, bool> achievements;
        /// <summary>
        /// Only the serialization callbacks write these two fields.
        /// </summary>
        [SerializeField] private string serializableReportedAt;
        [SerializeField] private List<AchievementCompletion> serializableAchievements;

        
        public ActivityReport(string profileId, 
            string activity, string activityConfigurationName, string sessionName, int year,
            bool started, int timeSpent, 
            DateTime reportedAt,
            int stars,
            string version,
        int [] errorsPerStep = null, 
            Dictionary<string, bool> achievements = null
        ) {
            this.profileId = profileId;
            this.activity = activity;
            this.activityConfigurationName = activityConfigurationName;
            this.sessionName = sessionName;
            this.year = year;
            this.started = started;
            this.timeSpent = timeSpent;
            this.reportedAt = reportedAt;
            this.stars = stars;
            this.version = version;
            
            // For reports built through this constructor, null arguments become empty collections,
            // so ToJson and OnBeforeSerialize can enumerate them without null checks.
            this.errorsPerStep = errorsPerStep ?? new int[0];
            this.achievements = achievements ?? new Dictionary<string, bool>();
            
            // A struct constructor must assign every field; these placeholders are overwritten by
            // OnBeforeSerialize.
            this.serializableReportedAt = "";
            this.serializableAchievements = null;
        }

        public void OnBeforeSerialize() {
            // The list is rebuilt from scratch on each call, so entries removed from the
            // dictionary do not linger in it.
            serializableReportedAt = FormatDate(reportedAt);
            serializableAchievements = new List<AchievementCompletion>();
            foreach (KeyValuePair<string, bool> achievement in achievements) {
                serializableAchievements.Add(new AchievementCompletion() {
                    achievementName = achievement.Key,
                        completed = achievement.Value,
                });
            }
        }
        
        public void OnAfterDeserialize() {
            // If the stored string cannot be parsed, the report falls back to the current local
            // time and the failure is logged.
            reportedAt = ParseDate(serializableReportedAt, DateTime.Now);
            // Existing entries are kept and overwritten by name, so with duplicate names the last
            // one wins: [("a", false), ("a", true)] leaves a = true.
            achievements = achievements ?? new Dictionary<string, bool>();
            foreach (AchievementCompletion achievementCompletion in serializableAchievements) {
                achievements[achievementCompletion.achievementName] = achievementCompletion.completed;
            }
        }

        /// <summary>
        /// Hooks the same conversion into serializers that honor the .NET serialization callback
        /// attributes, such as Newtonsoft.
        /// </summary>
        [System.Runtime.Serialization.OnSerializingAttribute]
        public void OnBeforeSerialize(System.Runtime.Serialization.StreamingContext context) {
            OnBeforeSerialize();
        }
        
        [System.Runtime.Serialization.OnDeserializedAttribute]
        public void OnAfterSerialize(System.Runtime.Serialization.StreamingContext context) {
            OnAfterDeserialize();
        }

        //Warning Manual JSON Write to fit with the backend ActivityReport
        public string ToJson() {
            // Keys are written in a fixed order, separated by commas with no trailing one; for
            // example, year 3 and started true appear as "year": 3,"started": true. String values
            // are placed between quotes as they are.
            var sb = new StringBuilder();
            sb.Append("{")
                .Append(JsonFormatKeyValue("profile_id", profileId)).Append(',')
                .Append(JsonFormatKeyValue("configuration_name", activityConfigurationName)).Append(',')
                .Append(JsonFormatKeyValue("activity_name", activity)).Append(',')
                .Append(JsonFormatKeyValue("session_key", sessionName)).Append(',')
                .Append(JsonFormatKeyValue("year", year)).Append(',')
                .Append(JsonFormatKeyValue("started", started)).Append(',')
                .Append(JsonFormatKeyValue("time_spent", timeSpent)).Append(',')
                .Append(JsonFormatKeyValue("reported_at", FormatDate(reportedAt))).Append(',')
                .Append(JsonFormatKeyValue("stars", stars)).Append(',')
                .Append(JsonFormatKeyValue("version", version)).Append(',')
                .Append(JsonFormatKeyValue("errors_per_step", errorsPerStep)).Append(',')
                .Append(JsonFormatKeyValue("achievements", achievements))
                .Append("}");
            return sb.ToString();
        }

        private string FormatDate(DateTime dateTime) {
            // The "o" round-trip pattern with the invariant culture gives an ISO 8601 string with
            // fractional seconds, plus "Z" for UTC times or the offset for local times.
            return dateTime.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the fallback instead of throwing, so one bad value cannot abort deserialization
        /// of the whole report.
        /// </summary>
        private DateTime ParseDate(string dateTime, DateTime defaultDateTime) {
            DateTime parsedDateTime = defaultDateTime;
            try {
                parsedDateTime = DateTime.Parse(dateTime);
            } catch (Exception e) {
                Debug.Log("Impossible to parse date, string: " + dateTime);
                Debug.LogException(e);
            }
            return parsedDateTime;
        }

        private string JsonFormatKeyValue(string key, string value) {
            return "\"" + key + "\": \"" + value + "\"";
        }
        private string JsonFormatKeyValue(string key, int value) {
            // Numbers are written unquoted, e.g. key "stars" with 2 gives "stars": 2.
            return string.Format("\"{0}\": {1}", key, value);
        }

        private string JsonFormatKeyValue(string key, bool value) {
            return "\"" + key + "\": " + (value ? "true" : "false");
        }

        private string JsonFormatKeyValue(KeyValuePair<string, bool> keyValuePair) {
            return JsonFormatKeyValue(keyValuePair.Key, keyValuePair.Value);
        }

        private string JsonFormatKeyValue(string key, int[] value) {
            // Elements are joined with bare commas: {0, 2, 1} becomes "errors_per_step": [0,2,1],
            // and an empty array gives [].
            return "\"" + key + "\": [" + string.Join(",", value.Select(val => val.ToString()).ToArray()) + "]";
        }
        
        private string JsonFormatKeyValue(string key, Dictionary<string, bool> value) {
            // Builds a JSON object from the report's achievements field, with each pair written as
            // a boolean entry, e.g. {"a": true, "b": false}.
            return "\"" + key + "\": " + "{" + string.Join(", ", achievements.Select(JsonFormatKeyValue).ToArray()) + "}";
        }

        /// <summary>
        /// Value equality over every field. The array and dictionary are compared element by
        /// element in enumeration order, so dictionaries holding the same entries in a different
        /// order may compare unequal.
        /// </summary>
        public bool Equals(ActivityReport other) {
            return profileId == other.profileId 
                   && activity == other.activity 
                   && activityConfigurationName == other.activityConfigurationName 
                   && sessionName == other.sessionName 
                   && year == other.year 
                   && started == other.started 
                   && timeSpent == other.timeSpent 
                   && reportedAt.Equals(other.reportedAt) && stars == other.stars 
                   && version == other.version
                   && CheckSequenceEquals(errorsPerStep, other.errorsPerStep)
                   && CheckSequenceEquals(achievements, other.achievements);
        }

        private bool CheckSequenceEquals<T>(IEnumerable<T> s1, IEnumerable<T> s2) {
            // Two nulls are equal and a null never equals a non-null; otherwise the elements are
            // compared in order.
            if (s1 == null || s2 == null) {
                return object.ReferenceEquals(s1, s2);
            }
            return s1.SequenceEqual(s2);
        }
        
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            return obj is ActivityReport && Equals((ActivityReport) obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Each field is folded in by multiplying by 397 and then XOR-ing, with overflow
                // wrapping inside unchecked; null strings contribute 0.
                var hashCode = (profileId != null ? profileId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (activity != null ? activity.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (activityConfigurationName != null ? activityConfigurationName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (sessionName != null ? sessionName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ year;
                hashCode = (hashCode * 397) ^ started.GetHashCode();
                hashCode = (hashCode * 397) ^ timeSpent;
                hashCode = (hashCode * 397) ^ reportedAt.GetHashCode();
                hashCode = (hashCode * 397) ^ stars;
                hashCode = (hashCode * 397) ^ (version != null ? version.GetHashCode() : 0);
                // The array and dictionary are hashed element by element in enumeration order,
                // matching Equals.
                hashCode = (hashCode * 397) ^ (errorsPerStep != null ? errorsPerStep.Aggregate(17, (h, e) => h * 31 + e) : 0);
                hashCode = (hashCode * 397) ^ (achievements != null ? achievements.Aggregate(17, (h, p) => h * 31 + (((p.Key != null ? p.Key.GetHashCode() : 0) * 397) ^ p.Value.GetHashCode())) : 0);
                return hashCode;
            }
        }
    }

    
    
    public interface IActivityReportService {
        UniTask<bool> PublishActivityReport(ActivityReport activityReport, CancellationToken cancellationToken = default(CancellationToken));
    }
    
    public class ActivityReportService : BackendService, IActivityReportService, Authenticator.IAuthenticable {
        
        public ActivityReportService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) {}

        public async UniTask<bool> PublishActivityReport(ActivityReport activityReport,CancellationToken cancellationToken = default(CancellationToken)) {
            // Throws before any request is built if the authenticator is missing or not ready.
            AuthenticatorUtility.AssertAuthenticationReady(this);
            // POSTs the hand-written JSON, encoded as UTF-8, to api/v2/reports under the
            // configured endpoint.
            var request = BuildRequest(BuildEndpoint("api", "v2", "reports"), "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(activityReport.ToJson())) { contentType = "application/json" };
            await SendRequest(request, cancellationToken);
            // SendRequest throws for HTTP and connection failures, so reaching here means success;
            // the result only tells whether the server sent back a non-empty body.
            return !string.IsNullOrEmpty(request.downloadHandler.text);
        }

    }
    
    
}
