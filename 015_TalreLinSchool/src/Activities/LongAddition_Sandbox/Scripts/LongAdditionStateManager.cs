/*
 * Moves long addition progress between a LongAdditionState and the scene. SetState pushes the two
 * numbers into the fast launcher and the operation into the basket. GetState reads those values
 * back, together with the basket's own check of the answer.
 */
using TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript;
using UnityEngine;
using VALROVIA.Basket;
using VALROVIA.Core;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts
{
    public class LongAdditionStateManager : MonoBehaviour, IStateable<LongAdditionState>
    {
        [SerializeField] private BkBasket2 bkBasket;
        [SerializeField] private BasketFastLauncher basketLauncher;
        
        public void SetState(LongAdditionState activityProgression)
        {
            // The state's isGoodAnswer is not applied here; only GetState fills it in.
            basketLauncher.SetNumbers(activityProgression.value1, activityProgression.value2);
            bkBasket.SetIsAddition(activityProgression.isAddition);
        }
        
        public LongAdditionState GetState()
        {
            return
                new LongAdditionState()
                {
                    value1 = basketLauncher.m_FirstNumber,
                    value2 = basketLauncher.m_SecondNumber,
                    isAddition = bkBasket.CurrentIsAddition(),
                    isGoodAnswer = bkBasket.VerifyGoodAnswer()
                };
        }

        
    }
}
