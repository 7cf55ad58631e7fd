/*
 * Raises the Callback event whenever a pointer press arrives with a click count of exactly two,
 * that is, a double press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.Time_Sandbox {
public class HiddenTriClic : MonoBehaviour, IPointerDownHandler{

    public delegate void EventType();
    public event EventType Callback;

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {	    
	    if(eventData.clickCount == 2 && Callback != null) {
	        Callback();
        }
    }
}
}
