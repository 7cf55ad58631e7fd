/*
 * Base for components that show one time fragment, chosen in the inspector. TimeSandboxManager
 * subscribes the handlers returned by the three getters to the clock's events. The defaults return
 * null, which subscribes nothing.
 */
using TalreLin.School.Core.Activities;
using UnityEngine;

namespace TalreLin.School.Activities.Time_Sandbox
{
    public abstract class TimeView : MonoBehaviour
    {
        [SerializeField]
        private TimeFragmentType timeFragment;

        public TimeFragmentType TimeFragment
        { get { return timeFragment; } }

        public virtual TimeMgrWithEvent.EventType GetChangeValueFunction()
        {
            return null;
        }

        public virtual TimeMgrWithEvent.EventType GetChangeDayNumberInYearFunction()
        {
            return null;
        }

        public virtual TimeMgrWithEvent.EventType GetChangeDayNumberInMonthFunction()
        {
            return null;
        }

    }
}
