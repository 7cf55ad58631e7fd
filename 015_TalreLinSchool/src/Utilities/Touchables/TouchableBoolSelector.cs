/*
 * Cycles through bool values. Awake makes the inspector-assigned m_EvtBool the event raised on
 * each change.
 */
using UnityEngine;
using UnityEngine.Events;



namespace TalreLin.School.Utilities.Touchables
{
    public class TouchableBoolSelector : TouchableValueSelector<bool>
    {
        public Eventbool m_EvtBool;

        void Awake()
        {
            m_EvtOnChanged = m_EvtBool;
        }
    }
}
