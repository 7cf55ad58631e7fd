/*
 * On a pointer click, points the injected config bypasser at a fixed demo quiz config and then
 * loads the ScGreaterThan scene in single mode as a sibling, through the injected scene-context
 * loader.
 */
using TalreLin.School.Core.Configs;
using Zenject;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Sign_Sandbox
{
    public class BT_GoToDemoQuiz : MonoBehaviour, IPointerClickHandler 
    {
        [Inject] private ISceneContextLoader sceneManager = null;
        [Inject] protected ConfigBypasser configBypasser = default;

        /// <param name="pointerEventData">Current event.</param>
        public void OnPointerClick(PointerEventData pointerEventData)
        {
            // Load the golden path
            configBypasser.SetConfigFile("Demo/Gym_GreaterThan_Quiz_Demo");
            // Runs after SetConfigFile, so the bypass is already in place when the scene load
            // starts.
            sceneManager.LoadSceneAsync("ScGreaterThan", LoadSceneMode.Single, LoadSceneRelationship.Sibling);
        }
    }
}
