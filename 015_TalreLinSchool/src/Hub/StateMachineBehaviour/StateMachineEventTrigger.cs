/*
 * Animator state behaviour that invokes the StateEnter UnityEvent, set up in the inspector, each
 * time its state is entered, so scene objects can react to that animator state.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Hub.StateMachineBehaviour
{
    public class StateMachineEventTrigger : UnityEngine.StateMachineBehaviour
    {
        public UnityEvent StateEnter;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            StateEnter.Invoke();
        }
    }
}
