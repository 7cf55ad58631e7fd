/*
 * Drives the login-access controller against the backend test base's local server and sign-in
 * browser, with the student user service adapted to the plain user service interface. One test
 * uses a file storage under the base's directory to simulate an app restart: it saves, then builds
 * a new OAuth manager and storage that reload the session. The other tests use memory storage and
 * check logout, the exception types for a missing or refused session, and the Rx OAuth manager's
 * refresh and revoke.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Stubs;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using Xunit;

namespace School.Tests
{
    /// <summary>
    /// Uses the server, browser and dir fields and the Run, NewOAuthManager and SignIn helpers of
    /// BackendTestBase.
    /// </summary>
    public class LoginTests : BackendTestBase
    {
        /// <summary>The student service seen as the plain user service that LoginAccessController takes.</summary>
        sealed class StudentUserService : IUserService<IUserInfo>
        {
            readonly UserStudentService students;
            public StudentUserService(UserStudentService students) => this.students = students;
            /// <summary>
            /// The Authenticator is forwarded both ways, so whatever the controller assigns reaches
            /// the student service.
            /// </summary>
            public IAuthenticator Authenticator { get => students.Authenticator; set => students.Authenticator = value; }
            /// <summary>
            /// Awaits the student info and returns it typed as IUserInfo.
            /// </summary>
            public async UniTask<IUserInfo> GetUserInfo(CancellationToken cancellationToken = default) => await students.GetUserInfo(cancellationToken);
        }

        FileBaseDataStorage Storage()
        {
            var storage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), Path.Combine(dir, "save.json")));
            // Reads save.json only if an earlier Save wrote it, so the first call starts empty and
            // a later call sees the saved session.
            if (File.Exists(Path.Combine(dir, "save.json"))) storage.Load();
            return storage;
        }

        LoginAccessController Controller(OAuthManager oAuth, IFullDataStorage storage) =>
            new LoginAccessController(oAuth, new StudentUserService(new UserStudentService(server.BaseUri.ToString(), new JsonSerializor())), storage);

        [Fact]
        public void Login_refresh_keep_across_restart_and_logout()
        {
            // The browser signs in as whichever user Login names.
            browser.Login = "s1";
            var storage = Storage();
            var oAuth = NewOAuthManager();
            var controller = Controller(oAuth, storage);
            Assert.Equal("Ada", Run(controller.Login()).UserName);
            Assert.True(controller.LoggedInAndSessionValid());

            var firstToken = oAuth.CurrentToken.AccessToken;
            Assert.Equal("s1", Run(controller.RefreshSession()).Id);
            // A refresh yields a new access token.
            Assert.NotEqual(firstToken, oAuth.CurrentToken.AccessToken);
            // Saved explicitly, because the restarted storage reads only the file.
            storage.Save();

            var restartedOAuth = NewOAuthManager();
            var restartedStorage = Storage();
            var restarted = Controller(restartedOAuth, restartedStorage);
            // LoadSession restores the student user and the same access token into the new OAuth
            // manager.
            restarted.LoadSession();
            Assert.IsType<UserStudentInfo>(restarted.CurrentUser);
            Assert.Equal(oAuth.CurrentToken.AccessToken, restartedOAuth.CurrentToken.AccessToken);
            Assert.Equal("s1", Run(restarted.CheckOrRefreshSession()).Id);

            Assert.Equal("s1", Run(restarted.Logout()).Id);
            Assert.False(restarted.LoggedIn);
            // Logout also removes the stored session key.
            Assert.False(restartedStorage.HasKey(LoginAccessController.serializationKey));
        }

        [Fact]
        public void Logout_ends_the_session()
        {
            browser.Login = "s1";
            var controller = Controller(NewOAuthManager(), new MemoryDataStorage());
            Run(controller.Login());
            Run(controller.Logout());
            Assert.True(controller.SessionExpired);
        }

        [Fact]
        public void No_session_raises_LoginException_and_a_refused_refresh_LoginAccessException()
        {
            var controller = Controller(NewOAuthManager(), new MemoryDataStorage());
            // With no session yet, CheckOrRefreshSession throws LoginException.
            Assert.Throws<LoginException>(() => Run(controller.CheckOrRefreshSession()));

            browser.Login = "s1";
            Run(controller.Login());
            // Once the user is removed from the backend, the refresh is refused with
            // LoginAccessException.
            server.Backend.Users.Remove("s1");
            Assert.Throws<LoginAccessException>(() => Run(controller.RefreshSession()));
        }

        [Fact]
        public void Rx_manager_refreshes_then_revokes_and_a_revoked_session_cannot_refresh()
        {
            var oAuth = SignIn("s1");
            var rx = oAuth.gameObject.AddComponent<OAuthRxManager>();
            // The Rx manager's private baseManager field is set by reflection so that it wraps the
            // signed-in OAuth manager.
            typeof(OAuthRxManager).GetField("baseManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rx, oAuth);
            var before = oAuth.CurrentToken.AccessToken;

            Assert.NotEqual(before, Run(rx.RefreshToken().ToUniTask()).AccessToken);
            // Revoking returns true and clears CurrentToken, after which a refresh fails.
            Assert.True(Run(rx.RevokeToken().ToUniTask()));
            Assert.Null(oAuth.CurrentToken);
            Assert.ThrowsAny<Exception>(() => Run(rx.RefreshToken().ToUniTask()));
        }
    }
}
