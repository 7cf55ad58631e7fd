/*
 * Emulates the user and student backend services in memory. Each call first awaits the
 * authenticator and network emulation inherited from BackendServiceStub, then reads or edits
 * records held by the backend stub instead of sending a request. The generic base returns the
 * current user's info cast to the requested type. The student stub adds lookup and rename of a
 * student by id, and refuses both when the emulated current user is itself a student.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading;

using Cysharp.Threading.Tasks;
using UserBackend.Student;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Testing;

#endregion

namespace UserBackend.Users {
    [System.Serializable]
    public abstract class UserServiceStubBase<T>: BackendServiceStub, IUserService<T>, VALROVIA.Backend.Authenticator.IAuthenticable where T : class, IUserInfo, new() {
        protected UserServiceStubBase(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network) : base(backend, authenticator, network) { }

        public VALROVIA.Backend.Authenticator.IAuthenticator Authenticator { get; set; }

        /// <summary>
        /// Authentication and network emulation run before the lookup, so their emulated failures
        /// surface ahead of a not-found error. If the stored info is not a T, the `as` cast yields
        /// null rather than throwing.
        /// </summary>
        public async UniTask<T> GetUserInfo(CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            var user = GetUser();
            if (user == null)
                throw new BackendException(HttpStatusCode.NotFound, "User not found");
            return user.UserInfo as T;
        }
    }
    
    public class UserStudentServiceStub : UserServiceStubBase<UserStudentInfo>, IStudentService {

        public UserStudentServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network) : base(backend, authenticator, network) {}
        
        public async UniTask<UserStudentInfo> UpdateStudent(UserStudentInfo profile, CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            var user = await EmulateGetUser();
            // A caller whose own info is a student gets 403, so only non-student users may read or
            // edit students here.
            if (user is UserStudentInfo)
                throw new BackendException(HttpStatusCode.Forbidden, "Emulated");
            var backendStudent = Backend.Students.FirstOrDefault(s => s.UserInfo.Id == profile.Id);
            if (backendStudent == null)
                throw new BackendException(HttpStatusCode.NotFound, "user " + profile.Id + " not found" );
            // Only the user name is copied from the profile, and every other field of the stored
            // record is left as it was. The stored record is returned, not the argument.
            backendStudent.User.UserName = profile.UserName;
            return backendStudent.User;
        }

        public async UniTask<UserStudentInfo> GetStudent(string id, CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            var user = await EmulateGetUser();
            if (user is UserStudentInfo)
                throw new BackendException(HttpStatusCode.Forbidden, "Emulated");
            var backendStudent = Backend.Students.FirstOrDefault(s => s.UserInfo.Id == id);
            if (backendStudent == null)
                throw new BackendException(HttpStatusCode.NotFound, "user " + id + " not found" );
            return backendStudent.User;
        }
    }

}
