/*
 * Forwards any pointer click on this object to the assigned SignSandboxDemo's ButtonContinue;
 * m_Demo starts null, so it must be set in the inspector.
 */
using TalreLin.School.Core.Configs;
using Zenject;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Sign_Sandbox
{
	public class BT_ContinueDemoQuiz : MonoBehaviour, IPointerClickHandler 
    {
        [SerializeField] private SignSandboxDemo m_Demo = null;

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            // Load second demo
            m_Demo.ButtonContinue();
        }
    }
}
