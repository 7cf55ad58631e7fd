using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Utilities.Touchables
{
    public class TouchableStringSelector : TouchableValueSelector<string>
    {
        public EventString m_EvtSz;
        
        void Awake()
        {
            // The inspector-visible typed event replaces the generic field, so listeners set on
            // m_EvtSz receive changes.
            m_EvtOnChanged = m_EvtSz;
        }
    }
}
