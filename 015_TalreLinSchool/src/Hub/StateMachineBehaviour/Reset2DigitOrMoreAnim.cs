/*
 * Animator state behaviour that sets the animator's 2DigitOrMore bool back to false each time its
 * state is entered.
 */
using UnityEngine;

namespace TalreLin.School.Hub.StateMachineBehaviour
{
    public class Reset2DigitOrMoreAnim : UnityEngine.StateMachineBehaviour
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool ("2DigitOrMore", false);
        }
    }
}
