/*
 * A clickable toggle between 12- and 24-hour display: each click first raises SwitchDisplay, then
 * ChangeState stores Is12, writes 12 or 24 into the first child's Text and raises Remap12 or
 * Remap24.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_Sandbox {
public class Switch12_24 : MonoBehaviour, IPointerClickHandler {

    public delegate void EventType();
    public event EventType Remap12;
    public event EventType Remap24;
    public event EventType SwitchDisplay;
    public bool Is12 { get; private set; }

    public void Init(bool is12){
	    if(SwitchDisplay != null) {
            SwitchDisplay();
        }
        // Init applies the given state directly instead of toggling it.
        ChangeState(is12);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData _eventData) {
        if(SwitchDisplay != null) {
            SwitchDisplay();
        }
        ChangeState(!Is12);
    }

    void ChangeState(bool _is12) {
        Is12 = _is12;
        transform.GetChild(0).GetComponent<Text>().text = _is12 ? "12" : "24";
        if(_is12) {
            if(Remap12 != null) {
                Remap12();
            }
        } else if(Remap24 != null) {
            Remap24();
        }
    }
}
}
