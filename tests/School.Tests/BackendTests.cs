/*
 * Starts a local OAuth and user-backend server for each test and makes a SignInBrowser the
 * platform browser, so sign-ins happen with no person and no real browser. The server is seeded
 * with the "school" client, a student s1, a teacher t1 and a class g1 with code ABC. SignIn builds
 * an OAuthManager pointed at that server. It sets which user the browser logs in as, then runs
 * authentication to the end. The browser fetches the authorize page and hands the redirect back to
 * the app as a deep link. Services are then called with an OAuthenticator, and the tests check
 * their results and the server's stored state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Cysharp.Threading.Tasks;
using LocalServer;
using Ralvania.Browser;
using UnityEngine;
using UnityEngine.StandIn;
using VALROVIA.Backend;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.OAuth.Async;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Stubs;
using VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.Persistence;
using Xunit;

namespace School.Tests
{
    /// <summary>The OAuth server and user backend replacement, and a browser in which a user signs in.</summary>
    public abstract class BackendTestBase : EngineTest
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own server and
        /// its own seeded users.
        /// </summary>
        protected readonly Server server = Server.Start();
        protected readonly string dir = Directory.CreateTempSubdirectory().FullName;
        protected readonly SignInBrowser browser = new SignInBrowser();

        protected BackendTestBase()
        {
            // PlatformBrowser is static, so Dispose has to put the default browser back before the
            // next test.
            BrowserUtils.PlatformBrowser = browser;
            // The client id and secret must match the ones NewOAuthManager passes in its settings,
            // or the token exchange would not match this client.
            server.Backend.Clients["school"] = "secret";
            server.Backend.AddUser("s1", "Ada");
            server.Backend.AddUser("t1", "Mr T", teacher: true);
            // Class g1 is owned by t1, is joined with code ABC, and starts with no pupils in its
            // profile list.
            server.Backend.AddGroup("g1", "Class A", "ABC", "t1");
        }

        /// <summary>
        /// The browser is restored before the server stops, and the engine base is disposed last.
        /// </summary>
        public override void Dispose()
        {
            BrowserUtils.PlatformBrowser = new DefaultBrowser();
            server.Dispose();
            base.Dispose();
        }

        protected OAuthManager NewOAuthManager()
        {
            var gameObject = new GameObject("OAuthManager");
            gameObject.AddComponent<DeepLinkListener>();
            var oAuth = gameObject.AddComponent<OAuthManager>();
            // Every endpoint is under the local server's base URI. The redirect URI uses the app's
            // own scheme, and it comes back through the deep link.
            oAuth.OverrideSettings(new OAuthSettings
            {
                clientId = "school",
                clientSecret = "secret",
                redirectUri = "school://oauth/callback",
                authorizationEndpoint = server.BaseUri + "oauth/authorize",
                tokenEndpoint = server.BaseUri + "oauth/token",
                revocationEndpoint = server.BaseUri + "oauth/revoke",
                sessionDestructionEndpoint = server.BaseUri + "oauth/logout",
            });
            // Runs one engine frame so that the new components have run before authentication
            // starts.
            Player.Frame();
            return oAuth;
        }

        protected OAuthManager SignIn(string login)
        {
            var oAuth = NewOAuthManager();
            // The browser reads Login when the manager opens the sign-in page, so Login must be
            // set before authenticating.
            browser.Login = login;
            Run(oAuth.AuthenticateAsync());
            return oAuth;
        }

        /// <summary>
        /// Both overloads pass the task to SyncFrames.Run, so a test can wait for an async backend
        /// call in line.
        /// </summary>
        protected static T Run<T>(UniTask<T> task) => SyncFrames.Run(task);

        protected static void Run(UniTask task) => SyncFrames.Run(task);
    }

    /// <summary>The user's browser: it opens the sign-in page as the given user and the app gets the redirect.</summary>
    public sealed class SignInBrowser : IBrowser
    {
        /// <summary>
        /// The user to sign in as. It is appended to the authorize URL as a login query parameter.
        /// </summary>
        public string Login;

        public void OpenURL(string url, bool autoClose = false, bool fullscreen = false)
        {
            // Automatic redirects are off, so the response's Location header can be read instead
            // of followed. That address uses the app's scheme, which HttpClient could not fetch.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            // The parameter is added with "&" when the URL already has a query and with "?"
            // otherwise. .Result blocks until the server answers.
            var redirect = http.GetAsync(url + (url.Contains("?") ? "&" : "?") + "login=" + Login).Result.Headers.Location;
            // Opening the redirect as a deep link returns the authorization response to the app.
            // When there is no Location header, nothing is opened.
            if (redirect != null) DeepLink.Open(redirect.ToString());
        }

        public void Dismiss() { }
        public void ClearBrowsingData() { }
    }

    public class BackendTests : BackendTestBase
    {
        [Fact]
        public void Bearer_header_carries_the_signed_in_token()
        {
            var oAuth = new OAuthManagerStub();
            var authenticator = new OAuthenticator(oAuth);
            // Before the stub authenticates there is no token, so CanAuthenticate is false.
            Assert.False(authenticator.CanAuthenticate);
            oAuth.Authenticate();
            var headers = new System.Collections.Generic.Dictionary<string, string>();
            authenticator.AuthenticateRequestHeaders(headers);
            // The Authorization header is the word "Bearer", a space, and the current access
            // token.
            Assert.Equal("Bearer " + oAuth.CurrentToken.AccessToken, headers["Authorization"]);
        }

        [Fact]
        public void Student_reads_claims_joins_a_class_publishes_a_report_and_gets_a_profile_token()
        {
            // The claim is added on the server before sign-in, so the claim service returns it.
            server.Backend.Users["s1"].claims.Add(new BackendClaim { id = "c1", name = "play", type = "role" });
            var authenticator = new OAuthenticator(SignIn("s1"));
            var host = server.BaseUri.ToString();
            var serializer = new JsonSerializor();

            var claims = Run(new ClaimService(host, serializer) { Authenticator = authenticator }.GetClaimsInfo());
            Assert.Equal("play", claims.Single().Name);

            var groups = new GroupService(host, serializer) { Authenticator = authenticator };
            var joined = Run(groups.JoinGroup("ABC"));
            // Joining by the class code adds the signed-in student. The class's only profile is
            // then Ada, so the owning teacher is not listed among its profiles.
            Assert.Equal("Ada", joined.Profiles.Single().UserName);
            Assert.Equal("g1", Run(groups.GetGroupsInfo()).Single().Id);

            var report = new ActivityReport("s1", "Addition", "easy", "session", 2, true, 30, DateTime.UtcNow, 3, "1.0", new[] { 1, 0 });
            Assert.True(Run(new ActivityReportService(host, serializer) { Authenticator = authenticator }.PublishActivityReport(report)));
            // The server stores each published report as a dictionary keyed by snake_case field
            // names.
            Assert.Equal("Addition", (string)server.Backend.Reports.Single()["activity_name"]);

            var token = Run(new ExternalAuthorizationProviderService(host, serializer) { Authenticator = authenticator }.GetAuthorizationToken("s1"));
            Assert.False(string.IsNullOrEmpty(token));
        }

        [Fact]
        public void Backend_errors_carry_their_status_and_a_missing_session_is_refused()
        {
            var host = server.BaseUri.ToString();
            var groups = new GroupService(host, new JsonSerializor());
            // With no authenticator, the call fails with CannotAuthenticateException and no
            // request is made.
            Assert.Throws<VALROVIA.Backend.Authenticator.CannotAuthenticateException>(() => Run(groups.JoinGroup("ABC")));

            groups.Authenticator = new OAuthenticator(SignIn("s1"));
            // An unknown class code comes back as a BackendException that carries the 404 status.
            Assert.Equal(HttpStatusCode.NotFound, Assert.Throws<BackendException>(() => Run(groups.JoinGroup("XYZ"))).StatusCode);

            var students = new UserStudentService(host, new JsonSerializor()) { Authenticator = groups.Authenticator };
            // A student asking for a student record is refused with 403.
            Assert.Equal(HttpStatusCode.Forbidden, Assert.Throws<BackendException>(() => Run(students.GetStudent("s1"))).StatusCode);
        }

        [Fact]
        public void Teacher_renames_a_student_and_adds_it_to_a_class()
        {
            var authenticator = new OAuthenticator(SignIn("t1"));
            var host = server.BaseUri.ToString();
            var students = new UserStudentService(host, new JsonSerializor()) { Authenticator = authenticator };
            Assert.Equal("Mr T", Run(new UserTeacherService(host, new JsonSerializor()) { Authenticator = authenticator }.GetUserInfo()).UserName);
            // The update is read back through the same service to check that the server kept the
            // new name.
            Run(students.UpdateStudent(new UserStudentInfo("s1", "Ada L")));
            Assert.Equal("Ada L", Run(students.GetStudent("s1")).UserName);
            // Adding s1 to g1 returns the updated class, with s1 as its only profile.
            var group = Run(new GroupService(host, new JsonSerializor()) { Authenticator = authenticator }.AddStudentToGroup("s1", "g1"));
            Assert.Equal("s1", group.Profiles.Single().Id);
        }

        [Fact]
        public void Offline_stubs_join_a_class_by_code_and_refuse_a_student_reading_students()
        {
            // The offline stubs keep everything in memory, with no server and no sign-in. The
            // authenticator stub is built as authenticated user s1.
            var backend = new BackendStub();
            backend.AddStudent(new UserStudentInfo("s1", "Ada"));
            var group = new GroupInfo { Id = "g1", Code = "ABC" };
            backend.Groups.Add(group);
            var authenticator = new AuthenticatorStub(true, "s1");
            var network = new NetworkStub();

            Run(new GroupServiceStub(backend, authenticator, network).JoinGroup("ABC"));
            // The stub joins by adding the profile to the same GroupInfo object, so the local
            // variable shows it.
            Assert.Equal("s1", group.Profiles.Single().Id);

            // global:: reaches the top-level UserBackend namespace, where this stub is declared.
            var students = new global::UserBackend.Users.UserStudentServiceStub(backend, authenticator, network);
            Assert.Equal("Ada", Run(students.GetUserInfo()).UserName);
            // The stub refuses a student reading student records with the same 403 the server
            // returns.
            Assert.Equal(HttpStatusCode.Forbidden, Assert.Throws<BackendException>(() => Run(students.GetStudent("s1"))).StatusCode);
        }
    }
}
