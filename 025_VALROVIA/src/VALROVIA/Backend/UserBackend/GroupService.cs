/*
 * Reads and changes the groups a user belongs to. GroupInfo models one group with its id, name,
 * join code and student profiles, and compares and hashes by all of them; GroupInfoCollection
 * wraps an array of groups in an object with a groups field. GroupService asserts authentication
 * before each call, then sends an authorized request under api/v2/groups. It uses GET for one
 * group or the list, and POST with a small JSON body to join by code or to add a profile to a
 * group. Every response body is deserialized into a GroupInfo or an array of them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;

using Cysharp.Threading.Tasks;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Networking;

using VALROVIA.Persistence;
using HttpStatusCode = VALROVIA.Backend.HttpStatusCode;


#endregion

namespace VALROVIA.Backend.UserBackend {
    
    [Serializable]
    public class GroupInfoCollection {
        public GroupInfo[] groups;
    }

    [Serializable]
    public sealed class GroupInfo : IEquatable<GroupInfo> {
        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string code;
        /// <summary>
        /// Initialized so a new group starts with an empty list rather than null.
        /// </summary>
        [SerializeField] private List<UserStudentInfo> profiles = new List<UserStudentInfo>();

        [JsonIgnore]
        public string Id {
            get => id;
            set => id = value;
        }
        
        [JsonIgnore]
        public string Name {
            get => name;
            set => name = value;
        }
        
        [JsonIgnore]
        public string Code {
            get => code;
            set => code = value;
        }
        
        [JsonIgnore]
        public IEnumerable<UserStudentInfo> Profiles {
            get => profiles;
            // The value is copied to a new list before clearing, so assigning a group's own
            // Profiles back to it keeps the items instead of emptying its own source first. A null
            // value leaves the list cleared, and AddRange then throws ArgumentNullException.
            set {
                var items = value?.ToList();
                profiles = profiles ?? new List<UserStudentInfo>();
                profiles.Clear();
                profiles.AddRange(items);
            }
        }

        public bool Equals(GroupInfo other) {
            if (other ==  null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Profiles must match element by element in the same order, so the same students in a
            // different order make the groups unequal.
            return id == other.id && name == other.name && code == other.code && profiles.SequenceEqual(other.profiles);
        }

        public override bool Equals(object obj) {
            var other = obj as GroupInfo;
            return other != null && (ReferenceEquals(this, other) || Equals(other));
        }

        public override int GetHashCode() {
            unchecked {
                // Hashes the same fields Equals compares, multiplying by 397 and XOR-ing, with
                // overflow wrapping inside unchecked.
                var hashCode = (id != null ? id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (name != null ? name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (code != null ? code.GetHashCode() : 0);
                // The profile list is hashed element by element, in order, to match Equals.
                if (profiles != null)
                    foreach (var profile in profiles)
                        hashCode = (hashCode * 397) ^ EqualityComparer<UserStudentInfo>.Default.GetHashCode(profile);
                return hashCode;
            }
        }
    }

    public interface IGroupService {
        UniTask<GroupInfo> GetGroupInfo(string groupId, CancellationToken cancellationToken = default(CancellationToken));
        UniTask<GroupInfo[]> GetGroupsInfo(CancellationToken cancellationToken = default(CancellationToken));
        UniTask<GroupInfo> JoinGroup(string groupCode, CancellationToken cancellationToken = default(CancellationToken));
        UniTask<GroupInfo> AddStudentToGroup(string profileId, string groupId, CancellationToken cancellationToken = default(CancellationToken));
    }
    
    public class GroupService : BackendService, IGroupService, Authenticator.IAuthenticable {
        public GroupService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) {}

        public async UniTask<GroupInfo> GetGroupInfo(string groupId, CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            // The group id becomes the last path segment, giving api/v2/groups/{groupId}.
            var endPoint = BuildEndpoint("api", "v2", "groups", groupId);
            var request = BuildRequest(endPoint);
            request.downloadHandler = new DownloadHandlerBuffer();
            await SendRequest(request, cancellationToken);
            return Deserialize<GroupInfo>(request.downloadHandler.text);
        }

        public async UniTask<GroupInfo[]> GetGroupsInfo(CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var endPoint = BuildEndpoint("api", "v2", "groups");
            var request = BuildRequest(endPoint);
            request.downloadHandler = new DownloadHandlerBuffer();
            await SendRequest(request, cancellationToken);
            // The body is deserialized straight into an array, so it must be a top-level JSON
            // array rather than a GroupInfoCollection.
            return Deserialize<GroupInfo[]>(request.downloadHandler.text);
        }
        
        public async UniTask<GroupInfo> JoinGroup(string groupCode, CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var request = BuildRequest(BuildEndpoint("api", "v2", "groups", "join"), "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            // The body is built by concatenation, so code AB12 gives { "group_code": "AB12" }; the
            // code is inserted between the quotes as it is.
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes("{ \"group_code\": \"" + groupCode + "\" }")) { contentType = "application/json" };
            await SendRequest(request, cancellationToken);
            return Deserialize<GroupInfo>(request.downloadHandler.text);
        }

        public async UniTask<GroupInfo> AddStudentToGroup(string profileId, string groupId, CancellationToken cancellationToken = default) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            // Posts to api/v2/groups/{groupId}/profiles with the body { "profile_id": "<id>" },
            // and the reply is deserialized as a GroupInfo.
            var request = BuildRequest(BuildEndpoint("api", "v2", "groups", groupId, "profiles"), "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes("{ \"profile_id\": \"" + profileId + "\" }")) { contentType = "application/json" };
            await SendRequest(request, cancellationToken);
            return Deserialize<GroupInfo>(request.downloadHandler.text);
        }
        
    }

}
