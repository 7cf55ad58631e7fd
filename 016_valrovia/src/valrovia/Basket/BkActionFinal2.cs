/*
 * Speaks the full operation as a win, waits for the sentence to end, shows the OK sprite on the
 * basket, then after 0.7 s calls the optional win callback and finishes. Update_LL runs steps 0 to
 * 2 in order, and since the checks fall through, steps 0 and 1 can both pass in one frame.
 */
namespace VALROVIA.Basket
{
    using UnityEngine;

    using VALROVIA.Core.Math;

    public class BkActionFinal2 : ActionBase
    {
        private System.Action m_CallbackOnWin;
        private BkBasket2 m_Bask;
        private float m_StartTime;
        private int m_Step;
        /// <summary>
        /// Id of the sentence started in StartAction; step 0 polls it until playback stops.
        /// </summary>
        private int m_SentenceID = -1;

        public BkActionFinal2(BkBasket2 _Bask, System.Action _CallbackOnWin)
        {
            this.m_CallbackOnWin = _CallbackOnWin;
            this.m_Bask = _Bask;
            this.m_Step = 0;
        }

        public override void StartAction()
        {
            base.StartAction();
            
            m_SentenceID = BkBasketFunc.SayCompleteOperation(m_Bask, NbrSoundMgr.Option.WIN);
        }

        public override bool Update_LL()
        {
            base.Update_LL();

            if (m_Step == 0 && NbrSoundMgr.IsStillPlayingSentence(m_SentenceID) == false)
            {
                m_Step = 1;
            }
            
            if (m_Step == 1)
            {
                m_Bask.ShowSpriteOKOnBasket();
                m_Step = 2;
                m_StartTime = Time.time;
            }
            
            if (m_Step == 2)
            {
                // The 0.7 s count starts when the OK sprite is shown, not when the action starts.
                if ((Time.time - m_StartTime) > 0.7f)
                {
                    if (this.m_CallbackOnWin != null)
                    {
                        m_CallbackOnWin();
                    }
                    
                    return false;
                }
            }
            
            return true;
            
        }
    }
}
