/*
 * Each ClicButton call flips the assigned panel object between active and inactive.
 */
namespace TalreLin.School.Activities.MultGrid_Sandbox.Script
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class MSBButtonShowPanel : MonoBehaviour
    {
        [SerializeField] private GameObject m_PanelToClose = null;

        public void ClicButton() { m_PanelToClose.SetActive(!m_PanelToClose.activeSelf); }
    }
}
