/*
 * Supplies the app's profile session manager and the session type it hands out. Sessions are built
 * through an injected factory, and each one drives scene loading for a profile's play. Start
 * creates a play session and checks whether the ProfileContext scene and a Profile-contract child
 * scene are already loaded. It reuses them if both are, and otherwise loads what is missing inside
 * a transition. Reload swaps the ScHubProgression child, and Quit pauses play and leaves for a
 * menu scene chosen by user type. A separate asset command loads both scenes without any check.
 */
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.Zenject.SceneContextHierarchy;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Zenject;
using TalreLin.Transitions;
using UnityEngine;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.Commands;

namespace TalreLin.School.Profiles
{
    public class ProfileSessionManager : Ralvania.Profiles.Session.ProfileSessionManager, IInitializable
    {
        public class Session : Ralvania.Profiles.Session.ProfileSession
        {
            private readonly SceneContextLoader sceneContextLoader;
            private readonly IUserTypeManager userTypeManager;
            private readonly ITransitioner transitioner;

            /// <summary>
            /// This is the loader resolved from the ProfileContext scene's container. Start sets it
            /// and Reload uses it, so Start must complete before Reload is called.
            /// </summary>
            private ISceneContextLoader profileContext;

            public Session(SceneContextLoader sceneContextLoader, IProfile profile, IUserTypeManager userTypeManager, ITransitioner transitioner)
                : base(profile)
            {
                this.sceneContextLoader = sceneContextLoader;
                this.userTypeManager = userTypeManager;
                this.transitioner = transitioner;
            }

            public override async UniTask<IProfilePlaySession> Start()
            {
                // A new play session is created on every Start. It is returned even if scene
                // loading below fails.
                PlaySession = new ProfilePlaySession(Profile);

                try
                {
                    // Defers to the next player-loop step before scene state is read.
                    await UniTask.Yield();

                    bool profileContextLoaded = SceneManager.GetSceneByName("ProfileContext").isLoaded;
                    bool profileChildLoaded = false;
                    // Scans every loaded scene. The flag is overwritten for each scene that has a
                    // registered context, so the loop stops at the first context whose parent
                    // contracts include Profile. For example, with scenes [A, B] where only B's
                    // context names Profile, A leaves the flag false and B sets it true, which
                    // ends the loop.
                    for (int i = 0; i < SceneManager.sceneCount; i++)
                    {
                        Scene scene = SceneManager.GetSceneAt(i);
                        SceneContext context = sceneContextLoader.Registry.TryGetSceneContextForScene(scene);
                        if (context != null)
                        {
                            profileChildLoaded = context.ParentContractNames.Contains("Profile");
                        }

                        if (profileChildLoaded)
                        {
                            break;
                        }
                    }

                    if (profileContextLoaded && profileChildLoaded)
                    {
                        // We're already in the only acceptable configuration,
                        // No need to reload or double load, return to be ready in 1 click. 
                        profileContext = sceneContextLoader.Registry.GetContainerForScene(SceneManager.GetSceneByName("ProfileContext")).Resolve<ISceneContextLoader>();
                        return PlaySession;
                    }

                    // ProfileContext is loaded as a new Single scene only when it is absent.
                    // Otherwise the loader already registered in its container is resolved.
                    await transitioner.Transition(async token =>
                    {
                        // profileContext is also set when Start returns early. Reload uses it, so
                        // every path of Start assigns it.
                        profileContext = !profileContextLoaded
                            ? await sceneContextLoader.LoadSceneAsync("ProfileContext", LoadSceneMode.Single, LoadSceneRelationship.None)
                            : sceneContextLoader.Registry.GetContainerForScene(SceneManager.GetSceneByName("ProfileContext")).Resolve<ISceneContextLoader>();

                        if (!profileChildLoaded)
                        {
                            // The hub scene is loaded as a child of the ProfileContext loader, and
                            // only when no Profile-contract scene was found.
                            await profileContext.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Child);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions are logged rather than rethrown, so the caller still receives the
                    // play session.
                    Debug.LogException(ex);
                }

                return PlaySession;
            }

            public override async UniTask<IProfilePlaySession> Reload()
            {
                await transitioner.Transition(async (token) =>
                {
                    // The hub scene is unloaded first when present, so the load that follows
                    // starts from a fresh instance.
                    if (profileContext.IsLoaded("ScHubProgression"))
                    {
                        await profileContext.UnloadSceneAsync("ScHubProgression");
                    }

                    await profileContext.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Child);
                });

                return PlaySession;
            }

            public override async UniTask<IProfilePlaySession> Quit()
            {
                // PlaySession is cleared before pausing and before the scene change, and the
                // previous play session is returned to the caller.
                var profilePlaySession = PlaySession;

                PlaySession = null;
                profilePlaySession.Pause();

                await transitioner.Transition(async token =>
                {
                    // Explorer users go to MainMenu. Every other user type goes to ScLoginAccess.
                    await sceneContextLoader.LoadSceneAsync(userTypeManager.UserType == UserType.Explorer
                        ? "MainMenu"
                        : "ScLoginAccess", LoadSceneMode.Single, LoadSceneRelationship.None);
                });

                return profilePlaySession;
            }
        }

        private readonly IFactory<IProfile, IProfileSession> factory;

        public ProfileSessionManager(IProfileManager profileManager, IFactory<IProfile, IProfileSession> factory)
            : base(profileManager)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Sessions come from the injected factory, so the container supplies their loader,
        /// user-type manager and transitioner.
        /// </summary>
        protected override IProfileSession CreateProfileContext(IProfile profile)
        {
            return factory.Create(profile);
        }

        public void Initialize()
        {

        }
    }

    /// <summary>
    /// Loads ProfileContext, then ScHubProgression as its child, every time. It neither checks what
    /// is already loaded nor plays a transition.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/School/Create ProfileSessionReloadCommand", fileName = "ProfileSessionReloadCommand", order = 1)]
    public class ProfileSessionReloadCommand : CommandScriptableObject
    {
        [Inject] private readonly SceneContextLoader sceneContextLoader;

        public override async UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
        {
            ISceneContextLoader profileContext = await sceneContextLoader.LoadSceneAsync("ProfileContext", LoadSceneMode.Single, LoadSceneRelationship.None);
            await profileContext.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Child);
        }
    }
}
