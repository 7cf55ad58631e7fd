using System;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.UserSession;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine.UI;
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

        Ralvania.Profiles.IProfile LoginAsStudent()
        {
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "s1";
            SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Login());
            return container.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>().Current;
        }

        static bool TransitionOver() => UnityEngine.Object.FindObjectOfType<TalreLin.Transitions.MonoTransitioner>() == null;

        static T Make<T>(Transform parent, params (string field, object value)[] fields) where T : Component
        {
            var item = new GameObject(typeof(T).Name).AddComponent<T>();
            item.transform.SetParent(parent);
            return Set(item, fields);
        }

        /// <summary>Sets serialized fields as the scene would.</summary>
        static T Set<T>(T item, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
                for (var type = item.GetType(); type != null; type = type.BaseType)
                    type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)?.SetValue(item, value);
            return item;
        }

        [Fact]
        public void AClaimGrantedWhilePausedTurnsExplorationModeOnAndReloadsTheSessionOnResume()
        {
            LoginAsStudent();
            var hubLoads = 0;
            SceneContext.RegisterScene("ProfileContext", _ => { });
            SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            SyncFrames.Run(container.Resolve<IUserPlaySessionManager>().Start());
            var sessions = container.Resolve<IProfileSessionManager>();
            var played = sessions.GetCurrent().PlaySession;
            // The scene's refresh controller, injected before its Awake as the scene context does (any pause counts here).
            var item = new GameObject("ExplorationClaimRefresh");
            item.SetActive(false);
            container.Inject(Set(item.AddComponent<ExplorationClaimRefreshController>(), ("pauseInterval", 0f)));
            item.SetActive(true);
            Player.Frame();
            var mode = container.Resolve<ExplorationMode>();
            Assert.False(mode.Enabled);

            online.server.Backend.Users["s1"].claims.Add(new LocalServer.BackendClaim { id = "c1", name = "exploration", type = "role" });
            Player.Pause(true);
            Player.RunFrames(2);
            Player.Pause(false);
            SyncFrames.Run(UniTask.WaitUntil(() => hubLoads == 2 && TransitionOver()));

            Assert.True(mode.Enabled);
            Assert.NotSame(played, sessions.GetCurrent().PlaySession);
        }
    
        [Fact]
        public void AStudentStillSignedInIsWelcomedBackAndStartsTheSessionFromTheAvatar()
        {
            var profile = LoginAsStudent();
            profile.SetAvatar("owl");
            profile.SetCultureName("en-US");
            var hubLoads = 0;
            SceneContext.RegisterScene("ProfileContext", _ => { });
            SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            Button launch = null;
            WelcomeBackMenuView welcome = null;
            SceneContext.RegisterScene("ScLoginAccess", context =>
            {
                context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { Resources.Load<LoginAccessMode>("AccountServices/Online").DefaultStartSceneController };
                // The login scene's screens: this path shows only the welcome-back one, the others stay inactive.
                var others = new GameObject("Others").transform;
                others.gameObject.SetActive(false);
                others.SetParent(context.transform);
                var screens = new Component[] { Make<UserTypeSelectionMenuController>(others), Make<AvatarSelectionMenuController>(others), Make<JoinClassMenuController>(others), Make<UnconventionalOnboardingMenuController>(others) }.ToList();
                var at = context.transform;
                welcome = Make<WelcomeBackMenuView>(at, ("invisibleOnStart", true), ("visible", false), ("profile", new ProfileViewData()), ("wrongUserButton", Make<Button>(at)), ("wrongUserButtonText", Make<Text>(at)), ("welcomeBackMessage", Make<Text>(at)));
                launch = Make<Button>(at);
                Set(welcome, ("profileAvatarView", Make<ProfileAvatarView>(at, ("image", Make<Image>(at)), ("launch", launch), ("profile", new ProfileViewData()))));
                screens.Add(Make<WelcomeBackMenuController>(at, ("screen", welcome)));
                SceneContext.ExtraBindingsInstallMethod = scene => screens.ForEach(screen => scene.Bind(screen.GetType()).FromInstance(screen));
            });

            UnityEngine.SceneManagement.SceneManager.LoadScene("ScLoginAccess");
            // Hidden until the flow's welcome-back screen plays and shows it.
            SyncFrames.Run(UniTask.WaitUntil(() => welcome.Visible));
            Player.RunFrames(5); // the screens' Start (which listens to the avatar) runs a frame after they show
            Assert.Equal(0, hubLoads);
            launch.onClick.Invoke();
            SyncFrames.Run(UniTask.WaitUntil(() => hubLoads > 0));
            Player.RunFrames(10);

            Assert.Same(profile, container.Resolve<IProfileSessionManager>().GetCurrent().Profile);
        }
    }
}
