/*
 * Turns a time value into a needle angle around the z axis, using a degrees-per-unit factor that
 * is set from the fragment's range in Awake or by the day-count hooks returned below.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_Sandbox {
public class NeedleView : TimeView{

    float m_toDeg;

    private void Awake() {
        switch(TimeFragment) {
            // Day gets no case here, so its factor stays 0 until the day-count-in-month delegate
            // supplies one.
            case TimeFragmentType.Month:
            case TimeFragmentType.Hour:
                SetMaxValue(12);
                    break;
            case TimeFragmentType.Minute:
            case TimeFragmentType.Second:
                    SetMaxValue(60);
                break;
        }
    }

    public override TimeMgrWithEvent.EventType GetChangeValueFunction() {
        return SetNeedlePosition;
    }

    public override TimeMgrWithEvent.EventType GetChangeDayNumberInYearFunction() {
        if(TimeFragment == TimeFragmentType.Month) {
            return SetMaxValue;
        }
        return base.GetChangeDayNumberInYearFunction();
    }

    public override TimeMgrWithEvent.EventType GetChangeDayNumberInMonthFunction() {
        if(TimeFragment == TimeFragmentType.Day) {
            return SetMaxValue;
        }
        return base.GetChangeDayNumberInMonthFunction();
    }

    void SetMaxValue(float _maxValue) {
        // With 12 the factor is 30 degrees per unit, so value 3 rotates the needle by -90 degrees,
        // which is clockwise in Unity.
        m_toDeg = 360 / _maxValue;
    }

    void SetNeedlePosition(float _newValue) {
        transform.localRotation = Quaternion.Euler(0, 0, -_newValue * m_toDeg);
    }
}
}
