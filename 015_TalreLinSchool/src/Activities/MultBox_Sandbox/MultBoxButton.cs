/*
 * Forwards a pointer press on this object to the sandbox screen, which steps the multiplier up or
 * down according to m_IsUpButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultBoxButton : MonoBehaviour, IPointerDownHandler {
        [SerializeField]
        private ScMultbox_Sandbox m_ScMultbox_SandBox;
        public bool m_IsUpButton;

        public void OnPointerDown(PointerEventData _Data) {
            m_ScMultbox_SandBox.AddOneToMultiplier(m_IsUpButton);
        }
    }
}
