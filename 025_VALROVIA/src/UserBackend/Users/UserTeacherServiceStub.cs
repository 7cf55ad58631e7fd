using UserBackend.Users;
using VALROVIA.Backend.UserBackend.Testing;

namespace VALROVIA.Backend.UserBackend {
    /// <summary>In-memory teacher service: the signed-in teacher from the backend stub.</summary>
    public class UserTeacherServiceStub : UserServiceStubBase<UserTeacherInfo> {
        public UserTeacherServiceStub(IBackendStub backend, IAuthenticatorStub authenticator, INetworkStub network) : base(backend, authenticator, network) { }
    }
}
