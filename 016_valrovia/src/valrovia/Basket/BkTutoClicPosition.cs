/*
 * Single-target hint. The hand slides from a fixed viewport point to one transform, then a
 * follower component keeps it on the target while it taps twice. Afterwards the follower is
 * removed, and the hint is rearmed unless it was understood. It can launch only with an active
 * target and the base conditions met.
 */
using TALRETRA;
using TALRETRA.Utils;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using TalreLin;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.Basket
{
    public class BkTutoClicPosition : BkTutoBase
    {
        public Transform m_TargetToClic;

        public override bool IsLaunchable()
        {
            if (base.IsLaunchable() && m_TargetToClic != null && m_TargetToClic.gameObject.activeInHierarchy)
                return true;

            return false;
        }

        public void SetTarget(Transform t)
        {
            // The first target is kept; later calls are ignored while one is set.
            if (m_TargetToClic == null)
                m_TargetToClic = t;
        }

        public override ActionBase ComputeAction()
        {
            Vector3 anchorPosOffScreen = new Vector3(0.3f, 0.6f, 1);
            Vector3 anchorPos = m_TargetToClic.position;
            Vector3 viewport = Camera.main.WorldToViewportPoint(anchorPos);
            viewport.z = 0.5f;
            Vector3 targetPos = viewport;
            m_Hand.GetComponent<GUIAnchor>().m_ViewportPosition = anchorPosOffScreen;
            m_Hand.GetComponent<GUIAnchor>().RefreshPos();

            ActionSerie act = new ActionSerie();

            // Go To
            act.AddAction(new ActionTutoAD(m_Hand, true));
            act.AddAction(new BkActionTutoMoveAnchor(m_Hand, anchorPosOffScreen, targetPos, 0.5f));

            // Queued after the move, so the hand tracks the target even if it moves during the
            // taps.
            ActionDelegate startFollow = new ActionDelegate();
            startFollow.StartActionEvent += () =>
            {
                GUIAnchorForceFollowTransform follow = m_Hand.AddComponent<GUIAnchorForceFollowTransform>();
                follow.m_ToFollow = m_TargetToClic.gameObject;
            };

            act.AddAction(startFollow);

            // Two press-release taps; each press and each release is followed by a half-second
            // wait, except the last release.
            act.AddAction(new ActionTutoClicDownUp(m_Hand, true));
            act.AddAction(new ActionWait(0.5f));
            act.AddAction(new ActionTutoClicDownUp(m_Hand, false));

            act.AddAction(new ActionWait(0.5f));

            act.AddAction(new ActionTutoClicDownUp(m_Hand, true));
            act.AddAction(new ActionWait(0.5f));
            act.AddAction(new ActionTutoClicDownUp(m_Hand, false));

            act.AddAction(new ActionTutoAD(m_Hand, false));
            ActionDelegate add = new ActionDelegate();
            add.StartActionEvent += () =>
            {
                // Removes the follower added earlier, so the next run starts with a fresh one.
                Destroy(m_Hand.GetComponent<GUIAnchorForceFollowTransform>());

                if (m_PersitantData.m_IsUnderstood == false)
                {
                    isLaunched = false;
                    m_Timer = m_TimeRepeat;
                    m_TimeStamp = Time.time;
                }
            };
            act.AddAction(add);
            return act;
        }
    }
}
