/*
 * Clicking flips the active state of the first child, which must exist; the required Image gives
 * the pointer click something to hit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Time_Sandbox
{
    [RequireComponent(typeof(Image))]
    public class ToggleUIElement : MonoBehaviour, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData _eventData)
        {
            GameObject child = transform.GetChild(0).gameObject;
            child.SetActive(!(child.activeSelf));
        }
    }
}
