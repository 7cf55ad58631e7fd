/*
 * Cycles through colors. Awake makes the inspector-assigned m_EvtColor the event raised on each
 * change.
 */
using UnityEngine;
using UnityEngine.Events;



namespace TalreLin.School.Utilities.Touchables
{
    public class TouchableColorSelector : TouchableValueSelector<Color>
    {
       public EventColor m_EvtColor;

        void Awake()
        {
            m_EvtOnChanged = m_EvtColor;
        }
    }
}
