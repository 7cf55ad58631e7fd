/*
 * Prepares the profile scenes without a transition. It first refreshes exploration claims with a
 * two-second limit. It then runs the same already-loaded check as the session's Start and loads
 * only the ProfileContext scene or the ScHubProgression child that is missing.
 */
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.Commands;
using TalreLin.Zenject.SceneContextHierarchy;
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Profiles
{
    [CreateAssetMenu(menuName = "TalreLin/School/Create ProfileSessionStartCommand", fileName = "ProfileSessionStartCommand", order = 1)]
    public class ProfileSessionStartCommand : CommandScriptableObject
    {
        [Inject] private readonly SceneContextLoader sceneContextLoader;
        [Inject] private readonly IExplorationClaimController explorationClaimController;

        public override async UniTask Execute(CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
        {
            // The linked source cancels when the caller's token does or after 2000 ms, whichever
            // comes first. Only the refresh receives this token.
            var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cancellation.CancelAfterSlim(2000);

            // Scene checks wait for the claims refresh to finish.
            await explorationClaimController.Refresh(cancellation.Token);

            await UniTask.Yield();

            bool profileContextLoaded = SceneManager.GetSceneByName("ProfileContext").isLoaded;
            bool profileChildLoaded = false;
            // Scenes without a registered context leave the flag unchanged. The loop ends at the
            // first context that names Profile as a parent contract.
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
                return;
            }

            // When ProfileContext is loaded but no Profile child is, the existing scene's loader
            // is resolved from its container instead of loading the scene again.
            ISceneContextLoader profileContext = !profileContextLoaded
                ? await sceneContextLoader.LoadSceneAsync("ProfileContext", LoadSceneMode.Single, LoadSceneRelationship.None)
                : sceneContextLoader.Registry.GetContainerForScene(SceneManager.GetSceneByName("ProfileContext")).Resolve<ISceneContextLoader>();

            // The child is loaded only when no Profile-contract scene exists. This also covers the
            // case where ProfileContext was just freshly loaded.
            if (!profileChildLoaded)
            {
                await profileContext.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Child);
            }
        }
    }
}
