/*
 * Passes any pointer click on this object to ButtonContinue on the assigned MegaSandboxDemo, which
 * needs an EventSystem and raycaster in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Mega_Sandbox {
    public class BT_ContinueDemoNoom : MonoBehaviour, IPointerClickHandler {
        [SerializeField] private MegaSandboxDemo m_Demo;


        public void OnPointerClick(PointerEventData pointerEventData) {
            m_Demo.ButtonContinue();
        }
    }
}
