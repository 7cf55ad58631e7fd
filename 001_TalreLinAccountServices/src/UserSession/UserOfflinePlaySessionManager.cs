/*
 * Runs the offline play session. Start runs a transition that loads the MainMenu scene inside its
 * callback, and Quit does the same for the ScLoginAccess scene. The callback's cancellation token
 * is not used, so the scene load is not cancelled through it.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.AccountServices.UserSession
{
    public class UserOfflinePlaySessionManager : IUserPlaySessionManager
    {
        private readonly ITransitioner transitioner;

        public UserOfflinePlaySessionManager(ITransitioner transitioner)
        {
            this.transitioner = transitioner;
        }

        public async UniTask Start()
        {
            await transitioner.Transition(async token =>
            {
                await SceneManager.LoadSceneAsync("MainMenu").ToUniTask();
            }); 
        }

        public async UniTask Quit()
        {
            await transitioner.Transition(async token =>
            {
                await SceneManager.LoadSceneAsync("ScLoginAccess").ToUniTask();
            });
        }
    }
}
