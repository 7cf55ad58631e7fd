/*
 * Hint that walks the tutorial hand across a list of targets in list order. The hint can launch
 * only when, after destroyed entries are pruned, the list is non-empty, every target is active in
 * the hierarchy, and the base conditions hold. ComputeAction builds one series: show the hand at a
 * fixed viewport point, move it to the first target, press, slide through the rest, release, hide
 * the hand, then rearm the hint.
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
using System.Collections.Generic;

namespace VALROVIA.Basket
{
    public class BkTutoClicListPosition : BkTutoBase
    {
        public List<Transform> m_TargetToClic;

        public override bool IsLaunchable()
        {
            // Destroyed Unity objects compare equal to null, so this removes targets destroyed
            // after they were added.
            m_TargetToClic.RemoveAll(x => x == null);
            if (m_TargetToClic.Count == 0)
                return false;

            // if all m_TargetToClic are active
            bool result = true;
            for (int i = 0; i < m_TargetToClic.Count; ++i)
            {
                if (m_TargetToClic[i].gameObject.activeInHierarchy == false)
                {
                    result = false;
                }
            }

            if (result == true && base.IsLaunchable())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adding through here keeps each transform in the list at most once.
        /// </summary>
        public void SetTarget(Transform t)
        {
            if (m_TargetToClic.Contains(t) == false)
                m_TargetToClic.Add(t);
        }

        public void CleanTarget()
        {
            m_TargetToClic.Clear();
        }

        public override ActionBase ComputeAction()
        {
            // Viewport start point: 30% across and 60% up; the hand is snapped there before the
            // series runs.
            Vector3 anchorPosOffScreen = new Vector3(0.3f, 0.6f, 1);
            Vector3 anchorPos = m_TargetToClic[0].position;
            Vector3 viewport = Camera.main.WorldToViewportPoint(anchorPos);
            // Replaces the camera distance that WorldToViewportPoint puts in z, so every move ends
            // at the same depth.
            viewport.z = 0.5f;
            Vector3 targetPos = viewport;
            m_Hand.GetComponent<GUIAnchor>().m_ViewportPosition = anchorPosOffScreen;
            m_Hand.GetComponent<GUIAnchor>().RefreshPos();

            ActionSerie act = new ActionSerie();

            act.AddAction(new ActionTutoAD(m_Hand, true));
            act.AddAction(new BkActionTutoMoveAnchor(m_Hand, anchorPosOffScreen, targetPos, 0.5f));

            act.AddAction(new ActionTutoClicDownUp(m_Hand, true));

            // Each leg starts where the previous one ended, and its last argument is the viewport
            // distance; for example, (0.2,0.5) to (0.5,0.9) gives 0.5.
            for (int i = 1; i < m_TargetToClic.Count; ++i)
            {
                if (i < m_TargetToClic.Count)
                {
                    anchorPosOffScreen = targetPos;
                    anchorPos = m_TargetToClic[i].position;
                    viewport = Camera.main.WorldToViewportPoint(anchorPos);
                    viewport.z = 0.5f;
                    targetPos = viewport;
                }

                float distance = Vector3.Distance(anchorPosOffScreen, targetPos) * 1;
                act.AddAction(new BkActionTutoMoveAnchor(m_Hand, anchorPosOffScreen, targetPos, distance));
            }

            act.AddAction(new ActionWait(0.5f));
            act.AddAction(new ActionTutoClicDownUp(m_Hand, false));

            act.AddAction(new ActionWait(0.5f));
            act.AddAction(new ActionTutoAD(m_Hand, false));
            ActionDelegate add = new ActionDelegate();
            // Runs at the end of the series and rearms the hint with the repeat delay, unless it
            // was marked understood in the meantime.
            add.StartActionEvent += () =>
            {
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
