/*
 * On button click, runs a screen transition. During it, the demo profile context scene is loaded
 * as the single scene, and the demo scene is then loaded as that context's child. Any exception
 * from the transition or the loads is logged instead of rethrown.
 */
using UnityEngine;
using TalreLin.Transitions;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;
using TalreLin.Zenject.SceneContextHierarchy;
using Zenject;

namespace TalreLin.School.Demo
{
  public class DemoLauncher : MonoBehaviour
  {
    [Inject]
    private SceneContextLoader profileContextManager;
    [Inject]
    private ITransitioner transitioner;
    [SerializeField]
    private Button button;

    private void Start()
    {
      button.onClick.AddListener(OnClickHandler);
    }

    private void OnClickHandler()
    {
      // The returned task is not awaited here, because Launch catches and logs its own exceptions.
      Launch();
    }

    private async UniTask Launch()
    {
      try {
        await transitioner.Transition(
          async token =>
          {
            var profileContextLoader = await profileContextManager
              .LoadSceneAsync("DemoProfileContext", LoadSceneMode.Single);
            await profileContextLoader
              .LoadSceneAsync("ScDemo", LoadSceneMode.Single, LoadSceneRelationship.Child);
          }
        );
      }
      catch (System.Exception ex)
      {
        Debug.LogException(ex);
      }
    }
  }
}
