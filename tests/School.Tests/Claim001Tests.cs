using System;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.UserSession;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>Exploration mode and the login screens on the online account services (Online2Tests' set-up, local servers).</summary>
    public class Claim001Tests : IDisposable
    {
        readonly Online2Tests online = new Online2Tests();
        readonly DiContainer container = ProjectContext.Instance.Container;

        public void Dispose() => online.Dispose();

        [Fact]
        public void AClaimGrantedWhilePausedTurnsExplorationModeOnAndReloadsTheSessionOnResume()
        {
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "s1";
            SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Login());
            var hubLoads = 0;
            SceneContext.RegisterScene("ProfileContext", _ => { });
            SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            SyncFrames.Run(container.Resolve<IUserPlaySessionManager>().Start());
            var sessions = container.Resolve<IProfileSessionManager>();
            var played = sessions.GetCurrent().PlaySession;
            // The scene's refresh controller, injected before its Awake as the scene context does (any pause counts here).
            var item = new GameObject("ExplorationClaimRefresh");
            item.SetActive(false);
            var controller = item.AddComponent<ExplorationClaimRefreshController>();
            typeof(ExplorationClaimRefreshController).GetField("pauseInterval", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, 0f);
            container.Inject(controller);
            item.SetActive(true);
            Player.Frame();
            var mode = container.Resolve<ExplorationMode>();
            Assert.False(mode.Enabled);

            online.server.Backend.Users["s1"].claims.Add(new LocalServer.BackendClaim { id = "c1", name = "exploration", type = "role" });
            Player.Pause(true);
            Player.RunFrames(2);
            Player.Pause(false);
            SyncFrames.Run(UniTask.WaitUntil(() => hubLoads == 2));

            Assert.True(mode.Enabled);
            Assert.NotSame(played, sessions.GetCurrent().PlaySession);
        }
    }
}
