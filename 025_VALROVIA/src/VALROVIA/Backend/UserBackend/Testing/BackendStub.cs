#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Cysharp.Threading.Tasks;

using UnityEngine;

#endregion

namespace VALROVIA.Backend.UserBackend.Testing {

    /// <summary>
    /// EmulateNetwork applies these in order: the delay, then the network error, then the status
    /// code.
    /// </summary>
    public interface INetworkStub {
        /// <summary>Seconds each emulated request takes.</summary>
        float Delay { get; }
        bool NetworkError { get; }
        HttpStatusCode StatusCode { get; }
    }

    /// <summary>A service stub whose network the NetworkStubBinder can swap.</summary>
    public interface INetworkServiceStub {
        INetworkStub Network { get; set; }
    }

    /// <summary>The authenticator of the emulated session: whether it can authenticate, and as whom.</summary>
    public interface IAuthenticatorStub : Authenticator.IAuthenticator {
        string UserId { get; }
    }

    public interface IUserStub {
        IUserInfo UserInfo { get; }
    }

    public interface IBackendStub {
        IEnumerable<ClaimInfo> Claims { get; }
        ClaimInfo GetClaimFromStub(ClaimInfo claim);
        IEnumerable<UserStub<UserStudentInfo>> Students { get; }
        IEnumerable<UserStub<UserTeacherInfo>> Teachers { get; }
        List<GroupInfo> Groups { get; }
        List<ActivityReport> Reports { get; }
    }

    [Serializable]
    public class UserStub<T> : IUserStub where T : IUserInfo {
        public T User;
        public IUserInfo UserInfo => User;
    }

    [Serializable]
    public class NetworkStub : INetworkStub {
        [SerializeField] private float delay;
        [SerializeField] private bool networkError;
        /// <summary>
        /// Defaults to OK, so a new stub lets requests through.
        /// </summary>
        [SerializeField] private HttpStatusCode statusCode = HttpStatusCode.OK;

        public float Delay { get => delay; set => delay = value; }
        public bool NetworkError { get => networkError; set => networkError = value; }
        public HttpStatusCode StatusCode { get => statusCode; set => statusCode = value; }
    }

    [Serializable]
    public class AuthenticatorStub : IAuthenticatorStub {
        [SerializeField] private bool canAuthenticate;
        [SerializeField] private string userId;

        public AuthenticatorStub(bool canAuthenticate, string userId = null) {
            this.canAuthenticate = canAuthenticate;
            this.userId = userId;
        }

        public bool CanAuthenticate { get => canAuthenticate; set => canAuthenticate = value; }
        public string UserId { get => userId; set => userId = value; }

        /// <summary>
        /// The bearer token is the user id itself. Dictionary.Add throws if the headers already
        /// hold "Authorization".
        /// </summary>
        public void AuthenticateRequestHeaders(Dictionary<string, string> headers) {
            headers.Add("Authorization", "Bearer " + userId);
        }
    }

    /// <summary>The data of the emulated backend, edited in the installer asset or by tests.</summary>
    [Serializable]
    public class BackendStub : IBackendStub {
        [SerializeField] private List<ClaimInfo> claims = new List<ClaimInfo>();
        [SerializeField] private List<UserStub<UserStudentInfo>> students = new List<UserStub<UserStudentInfo>>();
        [SerializeField] private List<UserStub<UserTeacherInfo>> teachers = new List<UserStub<UserTeacherInfo>>();
        [SerializeField] private List<GroupInfo> groups = new List<GroupInfo>();
        /// <summary>
        /// This field has no [SerializeField], so Unity does not save it. Published reports start
        /// empty in every instance.
        /// </summary>
        private readonly List<ActivityReport> reports = new List<ActivityReport>();

        public IEnumerable<ClaimInfo> Claims => claims;
        public IEnumerable<UserStub<UserStudentInfo>> Students => students;
        public IEnumerable<UserStub<UserTeacherInfo>> Teachers => teachers;
        /// <summary>
        /// Returned as the live lists, so services change the backend's data in place.
        /// </summary>
        public List<GroupInfo> Groups => groups;
        public List<ActivityReport> Reports => reports;

        /// <summary>A copy, so callers cannot change the backend's claims.</summary>
        public ClaimInfo GetClaimFromStub(ClaimInfo claim) {
            return new ClaimInfo { Id = claim.Id, Name = claim.Name, Type = claim.Type };
        }

        public void AddStudent(UserStudentInfo student) => students.Add(new UserStub<UserStudentInfo> { User = student });
        public void AddTeacher(UserTeacherInfo teacher) => teachers.Add(new UserStub<UserTeacherInfo> { User = teacher });
    }

    /// <summary>
    /// Base of the in-memory services: each call first emulates the authenticator and the network,
    /// then works on the backend stub as the user the authenticator stands for.
    /// </summary>
    public abstract class BackendServiceStub : INetworkServiceStub {
        private readonly IAuthenticatorStub authenticator;

        public IBackendStub Backend { get; }
        public INetworkStub Network { get; set; }

        protected BackendServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network) {
            Backend = backend;
            this.authenticator = authenticator;
            Network = network;
        }

        /// <summary>
        /// Returns a faulted task instead of throwing, so the exception surfaces where the task is
        /// awaited.
        /// </summary>
        protected UniTask EmulateAuthenticator() {
            return authenticator.CanAuthenticate
                ? UniTask.CompletedTask
                : UniTask.FromException(new Authenticator.CannotAuthenticateException(AuthenticatorUtility.AuthenticationIsNotReadyMessage));
        }

        /// <summary>
        /// The cancellation check also runs when Delay is zero or negative. Only statuses 200–299
        /// pass: 204 passes, while 199 and 304 throw.
        /// </summary>
        protected async UniTask EmulateNetwork(CancellationToken cancellationToken) {
            if (Network.Delay > 0)
                await UniTask.Delay(TimeSpan.FromSeconds(Network.Delay), cancellationToken: cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            if (Network.NetworkError)
                throw new BackendNetworkException("Emulated network error");
            if ((int)Network.StatusCode < 200 || (int)Network.StatusCode > 299)
                throw new BackendException(Network.StatusCode, "Emulated");
        }

        /// <summary>The signed-in user, null when the backend does not know them.</summary>
        protected IUserStub GetUser() {
            // Students are searched before teachers, and the first id match wins. A null UserId
            // matches a user whose id is null.
            return Backend.Students.Concat<IUserStub>(Backend.Teachers).FirstOrDefault(u => u.UserInfo.Id == authenticator.UserId);
        }

        /// <summary>
        /// An id the backend does not know becomes 401 Unauthorized, not a null result.
        /// </summary>
        protected UniTask<IUserInfo> EmulateGetUser() {
            var user = GetUser();
            return user == null
                ? UniTask.FromException<IUserInfo>(new BackendException(HttpStatusCode.Unauthorized, "Unknown user"))
                : UniTask.FromResult(user.UserInfo);
        }
    }

    public class ActivityReportServiceStub : BackendServiceStub, IActivityReportService, Authenticator.IAuthenticable {
        public Authenticator.IAuthenticator Authenticator { get; set; }

        public ActivityReportServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network) : base(backend, authenticator, network) { }

        /// <summary>
        /// The authenticator is checked before the network, so a failed authentication skips the
        /// delay. The report is stored only after both pass, and the result is always true.
        /// </summary>
        public async UniTask<bool> PublishActivityReport(ActivityReport activityReport, CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            Backend.Reports.Add(activityReport);
            return true;
        }
    }
}
