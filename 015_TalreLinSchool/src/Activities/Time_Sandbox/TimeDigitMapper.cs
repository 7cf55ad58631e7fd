/*
 * Rebuilds this object's children as centred Text digits over a range, so the required
 * RadialLayout spreads them round a dial. Every Remap destroys the previous digits first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_Sandbox {
[RequireComponent(typeof(UnityEngine.UI.Extensions.RadialLayout))]
public class TimeDigitMapper : MonoBehaviour {
    [SerializeField]
    TimeFragmentType timeFragment;

    [SerializeField]
    Font m_digitFont;
    [SerializeField]
    int m_digitSize;
    [SerializeField]
    Color m_digitColor;
    [SerializeField]
    bool m_Fix24DigitForHour;

    public TimeFragmentType TimeFragment {
        get { return timeFragment; }
    }

    public void Remap1_12() {
        Remap(0, 12, 1);
    }

    public void Remap13_24() {
        Remap(12, 24, 1);
        // Destroy only takes effect at the end of the frame, but new children are appended last,
        // so this relabels the newest digit: 24, or the 12 added under the hour flag.
        transform.GetChild(transform.childCount - 1).GetComponent<Text>().text = "0";
    }

    public void Remap1_60(int _step = 5) {
        Remap(0, 60, _step);
    }

    void Remap(int _from, int _to, int _step) {
        Clean();

        RectTransform rt = transform as RectTransform;
        // With the flag on an Hour mapper the loop stops one early and a 12 digit is appended: 1
        // to 11 then 12, or 13 to 23 then 12.
        bool is24 = timeFragment == TimeFragmentType.Hour && m_Fix24DigitForHour;
        if(is24) {
            --_to;
        }
        
        // Starting at _from + _step skips the lower bound: Remap1_60 with step 5 yields 5, 10 …
        // 60, twelve digits.
        for(int i = _from + _step; i <= _to; i+=_step) {
            GameObject go = new GameObject("Digit_" + i);
            go.AddRectransform(rt);
            Text t = go.AddComponent<Text>();
            t.text = i.ToString();
            t.font = m_digitFont;
            t.fontSize = m_digitSize;
            t.color = m_digitColor;
            t.alignment = TextAnchor.MiddleCenter;
        }

        if(is24) {
            GameObject go = new GameObject("Digit_24");
            go.AddRectransform(rt);
            Text t = go.AddComponent<Text>();
            t.text = "12";
            t.font = m_digitFont;
            t.fontSize = m_digitSize;
            t.color = m_digitColor;
            t.alignment = TextAnchor.MiddleCenter;
        }
    }

    void Clean() {
        for(int i = transform.childCount - 1; i >= 0; --i) {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void Show(bool _show) {
        gameObject.SetActive(_show);
    }
}
}
