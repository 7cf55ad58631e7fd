/*
 * Plays a horizontal swipe across one Nums as a tutorial gesture. StartAction puts the hand left
 * of the stack and builds an ActionSerie that runs ActionTutoAD and ActionTutoClicDownUp with
 * true, waits, moves right, waits and repeats both steps with false. Update_LL forwards to the
 * series, which exists only after StartAction.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.Mega_Sandbox {
    
    public class ActionTutoSlice : ActionTutobase  {
        GameObject m_HandAnim;
        Nums m_NumsToSlice;

        float m_Speed;
        float m_RepeatTime;

        ActionSerie m_AS;


        public ActionTutoSlice(GameObject _HandAnim, Nums _NumsToSlice, float _repeatTime = 2, float _speed = 1) : base(_HandAnim) {
            m_HandAnim = _HandAnim;
            m_NumsToSlice = _NumsToSlice;
            m_Speed = _speed;
            m_RepeatTime = _repeatTime;
            
        }


        public override void StartAction() {
            base.StartAction();
            
            m_AS = new ActionSerie();

            Vector3 offsetHand = new Vector3(-1, -1.1f, 0);
            // For Value 4 the hand starts at the Nums position plus (-3, 0.9, -0.1), combining the
            // shared offset with an extra 2 to the left.
            m_HandAnim.transform.position = m_NumsToSlice.transform.position + offsetHand + new Vector3(-2, m_NumsToSlice.Value * 0.5f, -0.1f);
            // The swipe ends 2 units right of the stack at half its Value in height, so for Value
            // 4 the target is (2, 2, -0.1).
            Vector3 posTarget = m_NumsToSlice.transform.position + new Vector3(2, m_NumsToSlice.Value * 0.5f, -0.1f);
            
            m_AS.AddAction(new ActionTutoAD(m_HandAnim, true));
            m_AS.AddAction(new ActionTutoClicDownUp(m_HandAnim, true));
            m_AS.AddAction(new ActionWait(0.3f));
            m_AS.AddAction(new ActionTutoMove(m_HandAnim, posTarget, m_Speed));
            m_AS.AddAction(new ActionWait(0.3f));
            m_AS.AddAction(new ActionTutoClicDownUp(m_HandAnim, false));
            m_AS.AddAction(new ActionTutoAD(m_HandAnim, false));

            m_AS.StartAction();
        }


        public override bool Update_LL() {
            base.Update_LL(); 
            
            return m_AS.Update_LL();
        }

        
    }
}
