#region Using Directives

using System.Linq;
using System.Threading;

using Cysharp.Threading.Tasks;

using VALROVIA.Backend.UserBackend.Testing;

#endregion

namespace VALROVIA.Backend.UserBackend {
    /// <summary>
    /// In-memory groups: students see and join groups, teachers see all groups and add students.
    /// </summary>
    public class GroupServiceStub : BackendServiceStub, IGroupService, Authenticator.IAuthenticable {
        public Authenticator.IAuthenticator Authenticator { get; set; }

        public GroupServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network) : base(backend, authenticator, network) { }

        public async UniTask<GroupInfo> GetGroupInfo(string groupId, CancellationToken cancellationToken = default(CancellationToken)) {
            var groups = await GetGroupsInfo(cancellationToken);
            return groups.FirstOrDefault(g => g.Id == groupId) ?? throw new BackendException(HttpStatusCode.NotFound, "group " + groupId + " not found");
        }

        public async UniTask<GroupInfo[]> GetGroupsInfo(CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            var user = await EmulateGetUser();
            return Backend.Groups.Where(g => !(user is UserStudentInfo) || g.Profiles.Any(p => p.Id == user.Id)).ToArray();
        }

        public async UniTask<GroupInfo> JoinGroup(string groupCode, CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            var student = await EmulateGetUser() as UserStudentInfo;
            if (student == null)
                throw new BackendException(HttpStatusCode.Forbidden, "Emulated");
            var group = Backend.Groups.FirstOrDefault(g => g.Code == groupCode);
            if (group == null)
                throw new BackendException(HttpStatusCode.NotFound, "group code " + groupCode + " not found");
            AddProfile(group, student);
            return group;
        }

        public async UniTask<GroupInfo> AddStudentToGroup(string profileId, string groupId, CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            if (await EmulateGetUser() is UserStudentInfo)
                throw new BackendException(HttpStatusCode.Forbidden, "Emulated");
            var group = Backend.Groups.FirstOrDefault(g => g.Id == groupId);
            var student = Backend.Students.FirstOrDefault(s => s.UserInfo.Id == profileId);
            if (group == null || student == null)
                throw new BackendException(HttpStatusCode.NotFound, "group " + groupId + " or user " + profileId + " not found");
            AddProfile(group, student.User);
            return group;
        }

        private static void AddProfile(GroupInfo group, UserStudentInfo student) {
            if (group.Profiles.All(p => p.Id != student.Id))
                group.Profiles = group.Profiles.Append(student).ToList();
        }
    }
}
