/*
 * Creates wait-for-tap actions for this object with the injected touch manager, using a 1.5-second
 * default delay.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext
{
    public class ObjectWaitNext : MonoBehaviour
    {
		[Inject] private MultiTouchMgr m_TouchMgr = null;

        public ActionWaitNext CreateActionWaitNext(float _DelayMin = 1.5f)
        {
            ActionWaitNext actionWaitNext = new ActionWaitNext(gameObject, _DelayMin, m_TouchMgr);
            return actionWaitNext;
        }
    }
}
