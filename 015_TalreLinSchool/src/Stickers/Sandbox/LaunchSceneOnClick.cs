/*
 * Whenever the assigned button is clicked, loads the configured scene in Single mode as a sibling
 * through the injected scene context loader. The listener is attached in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Stickers.Sandbox
{
    using Zenject.SceneContextHierarchy;

    public class LaunchSceneOnClick : MonoBehaviour
    {
        [Inject]
        private ISceneContextLoader sceneManager;

        [SerializeField]
        private Button button;

        [SerializeField]
        private string scene;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            sceneManager.LoadSceneAsync(scene, LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
        }
    }
}
