/*
 * Plays a short celebration: a sound, then two objects scaled up and back down. Start starts its
 * own action manager and Update advances it each frame. Anim clears anything pending and queues
 * the sequence.
 */
using UnityEngine;

namespace TalreLin.School.Activities.MoneyBlitz_Quiz
{
    public class NumsYeahAnim : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_GPLeft;
        [SerializeField]
        private GameObject m_GPRight;
        ActionMgr m_ActMgr = new ActionMgr();
        private void Start()
        {
            m_ActMgr.Start();
        }
        private void Update()
        {

            m_ActMgr.Update();
        }
        public void Anim()
        {
            m_ActMgr.Clear();
            m_ActMgr.Add(Anim_LL());

        }

        public ActionBase Anim_LL()
        {
            ActionSerie l_seq = new ActionSerie();
            ActionDelegate l_root = new ActionDelegate();
            l_root.StartActionEvent += () =>
            {
                SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.4f);
            };
            // Scales both objects from 0 to 3 over one second with a back-out ease, which
            // overshoots before settling.
            ActionInterpolate ActInt = new ActionInterpolate(VALROVIA.Core.Math.Ease.BackOut, 0, 3, 1f);
            ActInt.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt.GetValue();
            };

            // Then shrinks them from 3 to 0 over 0.3 seconds, so both end hidden at scale zero.
            ActionInterpolate ActInt3 = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadOut, 3, 0, 0.3f);
            ActInt3.m_UpdateValue += () =>
            {
                m_GPLeft.transform.localScale = Vector3.one * ActInt3.GetValue();
                m_GPRight.transform.localScale = Vector3.one * ActInt3.GetValue();
            };

            l_seq.AddAction(l_root);
            l_seq.AddAction(ActInt);
            l_seq.AddAction(ActInt3);

            return l_seq;

        }
    }

}
