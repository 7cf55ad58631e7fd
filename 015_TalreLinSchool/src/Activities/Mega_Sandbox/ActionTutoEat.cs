/*
 * Plays a scripted tutorial gesture with the hand object, going from the top area of one Nums to
 * the top of another. StartAction places the hand beside the first Nums and builds an ActionSerie:
 * ActionTutoAD and ActionTutoClicDownUp with true, a 0.3 s wait, an ActionTutoMove to the target,
 * another wait, then the same two steps with false in reverse order. Update_LL only forwards to
 * that series, so StartAction must run first, because m_AS is created there.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.Mega_Sandbox {
    
    public class ActionTutoEat : ActionTutobase  {
        readonly GameObject m_HandAnim;
        readonly Nums m_NumsToTake;
        readonly Nums m_NumsEater;
        readonly float m_Speed;

        ActionSerie m_AS;


        public ActionTutoEat(GameObject _Hand, Nums _NumsToTake, Nums _NumsEater, float _repeatTime = 2, float _speed = 1) : base(_Hand) {
            m_HandAnim = _Hand;
            m_NumsToTake = _NumsToTake;
            m_NumsEater = _NumsEater;
            m_Speed = _speed;
            
        }


        public override void StartAction() {
            base.StartAction();
            
            m_AS = new ActionSerie();

            Vector3 offsetHand = new Vector3(-1, -1.1f, 0);
            // The start point rises with the stack: for Value 4 the hand sits at the Nums position
            // plus (-1, -1.1 + 2, -0.1), that is (-1, 0.9, -0.1).
            m_HandAnim.transform.position = m_NumsToTake.transform.position + offsetHand + new Vector3(0, m_NumsToTake.Value * 0.5f, -0.1f);
            // The target tracks the eater's height: for Value 3 it is the eater position plus (0,
            // 2.5, -0.1).
            Vector3 posTarget = m_NumsEater.transform.position + new Vector3(0, m_NumsEater.Value - 0.5f, -0.1f);
            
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
            
            // Only the series result is returned, so this action reports whatever the series
            // reports.
            return m_AS.Update_LL();
        }

        
    }
}
