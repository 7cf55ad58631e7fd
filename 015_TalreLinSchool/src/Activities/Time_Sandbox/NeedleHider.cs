/*
 * Clicking toggles whether the linked needle image is drawn, then passes the new state to the
 * child feedback icon, the optional digit mapper and the Callback delegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_Sandbox {
public class NeedleHider : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    Image m_needleLinked;
    [SerializeField]
    Sprite m_ok;
    [SerializeField]
    Sprite m_ko;
    [SerializeField]
    TimeDigitMapper m_digitMapper;

    Image m_feedback;

    public delegate void CallbackType(bool _active);
    public CallbackType Callback;

    private void Awake() {
        // The first child must carry an Image, because every click writes a sprite into it.
        m_feedback = transform.GetChild(0).GetComponent<Image>();
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData _eventData) {
        // The chained assignment flips enabled and yields the new value, so isSelected is true
        // when the needle has just become visible.
        bool isSelected = m_needleLinked.enabled = !m_needleLinked.enabled;
        m_feedback.sprite = isSelected ? m_ok : m_ko;
        if(m_digitMapper) {
            m_digitMapper.Show(isSelected);
        }
        if(Callback != null) {
            Callback(isSelected);
        }
    }
}
}
