/*
 * Cycles through ints. Awake makes the inspector-assigned m_EvtInt the event raised on each
 * change.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Utilities.Touchables
{
    public class TouchableIntSelector : TouchableValueSelector<int>
    {
        public EventInt m_EvtInt;
        
        void Awake()
        {
            m_EvtOnChanged = m_EvtInt;
        }
    }
}
