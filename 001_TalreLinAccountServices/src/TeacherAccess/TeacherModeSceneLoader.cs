/*
 * Loads a configured scene when the button is clicked, but only once teacher mode is on; if it is
 * off, the user is asked for the teacher code first. A flag blocks repeated clicks while a request
 * or a load is under way.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherModeSceneLoader : MonoBehaviour
    {
        [Inject] private TeacherModeViewController teacherAccess;
        [Inject] private TeacherMode teacherMode;
        [Inject(Optional = true)]
        [SerializeField] private ScriptableSceneTransitioner transitioner;
        
        public string sceneToLoad;
        public Button button;
        /// <summary>
        /// Stays true after a successful start so the scene load is not triggered twice, and is
        /// reset only when access is refused or cancelled.
        /// </summary>
        public bool isRequestAccessInProgress;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            RequestAccessAsync().Forget();
        }

        private async UniTask RequestAccessAsync()
        {
            if (!isRequestAccessInProgress)
            {
                isRequestAccessInProgress = true;

                var activated = teacherMode.Active;
                if (!activated)
                    activated = await teacherAccess.RequestAccess(this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow() == false;
                
                if (activated)
                    transitioner.Transition(async (token) => await UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneToLoad).ToUniTask());
                else
                    isRequestAccessInProgress = false;
            }
        }
    }
}
