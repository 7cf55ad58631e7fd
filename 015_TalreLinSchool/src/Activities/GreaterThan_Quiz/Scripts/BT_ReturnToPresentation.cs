/*
 * Handles clicks on a return button: a pointer click asks the injected scene loader to load the
 * ScDemo scene, in single mode and as a sibling scene context.
 */
using TalreLin.Analytics;
using TalreLin.School.Demo;
using TalreLin.Treatments;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class BT_ReturnToPresentation : MonoBehaviour, IPointerClickHandler
    {
        [Inject] private ISceneContextLoader sceneManager;
        
        public void OnPointerClick(PointerEventData pointerEventData)
        {
            sceneManager.LoadSceneAsync("ScDemo", LoadSceneMode.Single, LoadSceneRelationship.Sibling);
        }
    }
}
