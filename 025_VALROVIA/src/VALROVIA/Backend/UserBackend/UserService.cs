#region Using Directives

using System;
using System.Threading;

using Cysharp.Threading.Tasks;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Networking;

using VALROVIA.Persistence;

#endregion

namespace VALROVIA.Backend.UserBackend {

    public interface IUserInfo {
        string Id { get; }
        string UserName { get; }
    }

    public interface IUserService<T> : Authenticator.IAuthenticable {
        UniTask<T> GetUserInfo(CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// A user as the backend returns it; two infos are equal when type, id and name match.
    /// </summary>
    [Serializable]
    public abstract class UserInfo : IUserInfo, IEquatable<UserInfo> {
        /// <summary>
        /// These fields hold the data; the properties below only wrap them.
        /// </summary>
        [SerializeField] protected string id;
        [SerializeField] protected string username;

        protected UserInfo() { }

        protected UserInfo(string id, string userName) {
            this.id = id;
            username = userName;
        }

        [JsonIgnore]
        public string Id {
            get => id;
            set => id = value;
        }

        [JsonIgnore]
        public string UserName {
            get => username;
            set => username = value;
        }

        /// <summary>
        /// The runtime type must match, so a student and a teacher with the same id and name are
        /// not equal.
        /// </summary>
        public bool Equals(UserInfo other) {
            return other != null && other.GetType() == GetType() && id == other.id && username == other.username;
        }

        public override bool Equals(object obj) {
            return Equals(obj as UserInfo);
        }

        /// <summary>
        /// Multiplies by 397 and XORs, with wraparound allowed by unchecked. A null part counts as
        /// 0. Id and UserName feed this hash, so do not change them while the info is a dictionary
        /// key or in a hash set.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                return ((id != null ? id.GetHashCode() : 0) * 397) ^ (username != null ? username.GetHashCode() : 0);
            }
        }
    }

    /// <summary>A student, that is a child's profile.</summary>
    [Serializable]
    public class UserStudentInfo : UserInfo {
        public UserStudentInfo() { }
        public UserStudentInfo(string id, string userName) : base(id, userName) { }
    }

    /// <summary>A teacher or parent, who manages students and groups.</summary>
    [Serializable]
    public class UserTeacherInfo : UserInfo {
        public UserTeacherInfo() { }
        public UserTeacherInfo(string id, string userName) : base(id, userName) { }
    }

    /// <summary>
    /// Fetches the signed-in user; the backend answers the same endpoint for every kind of user.
    /// </summary>
    public abstract class UserService<T> : BackendService, IUserService<T>, Authenticator.IAuthenticable {
        protected UserService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) { }

        /// <summary>
        /// T decides which user type the answer from the "me" endpoint is read as.
        /// </summary>
        public async UniTask<T> GetUserInfo(CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var request = BuildRequest(BuildEndpoint("api", "v2", "me"));
            request.downloadHandler = new DownloadHandlerBuffer();
            await SendRequest(request, cancellationToken);
            return Deserialize<T>(request.downloadHandler.text);
        }
    }

    public class UserTeacherService : UserService<UserTeacherInfo> {
        public UserTeacherService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) { }
    }
}
