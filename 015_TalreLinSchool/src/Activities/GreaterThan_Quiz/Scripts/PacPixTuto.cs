/*
 * Plays a hand demonstration of the sign a level expects and repeats it while the player is idle.
 * LaunchTuto queues one series on an ActionMgr: a wait, ComputeLine drawing guide strokes on
 * m_LLRnd, one ActionTutoDraw per target stroke from PacPixMgr.GetLPnt, and a final timestamp.
 * Update ticks that queue; while running, a touch cancels the demo and hides the hand, and once
 * nothing is queued and more than m_Timer (3 s) has passed since the last touch or demo end, the
 * demo launches again. Stop ends the cycle and empties the guide lines.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Tools.SignGLE;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class PacPixTuto : MonoBehaviour
    {
        [Inject] MultiTouchMgr m_TouchMgr;
        public GameObject m_HandTuto;

        public PacPixMgr m_PPXMgr;

        /// <summary>
        /// Style being demonstrated; Stop sets it to -1.
        /// </summary>
        public int m_Style;

        public List<LineRenderer> m_LLRnd = new List<LineRenderer>();

        public GameObject m_TrailTuto;

        public float m_Speed = 1;

        private ActionMgr m_ActMgr = new ActionMgr();

        private float m_Timer = 3f;
        private float m_TimeStamp;

        public bool m_HideOnTouch = true;

        private TutoHand m_TTH;

        private bool m_IsRunning;
        public bool IsRunning
        {
            get { return m_IsRunning; }

        }
        void Awake()
        {
            m_ActMgr.Start();
            m_TTH = m_HandTuto.GetComponent<TutoHand>();
        }

        // Update is called once per frame
        void Update()
        {
            m_ActMgr.Update();
            if (IsRunning)
            {
                if (m_HideOnTouch)
                {
                    if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown ||
                        m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
                    {
                        // Touching restarts the idle timer, so the demo returns only 3 s after the
                        // last touch.
                        m_TimeStamp = Time.time;

                        if (m_ActMgr.GetNbAction() > 0)
                        {
                            m_ActMgr.Clear();
                            m_TTH.SetInvisible();
                        }
                    }
                }

                // Nothing queued and idle long enough: replay the same style with no delay.
                if (m_ActMgr.GetNbAction() == 0 && Time.time - m_TimeStamp > m_Timer)
                {
                    LaunchTuto(m_Style);
                }
            }
            else
            {
                // When stopped, the hand is hidden if it is still visible.
                if (m_TTH.IsVisible())
                {
                    m_TTH.SetInvisible();
                }
            }
        }

        public void Stop()
        {
            m_IsRunning = false;
            m_ActMgr.Clear();
            m_TTH.SetInvisible();
            for (int nI = 0; nI < m_LLRnd.Count; nI++)
            {
                m_LLRnd[nI].SetVertexCount(0);
            }
            m_Style = -1;
        }

        /// <summary>
        /// Replaces any queued demo. ComputeTuto runs right here, so its target points and trail
        /// objects come from the root's transform at launch, while ComputeLine runs only after the
        /// wait.
        /// </summary>
        public void LaunchTuto(int _style, float _delay = 0)
        {
            m_IsRunning = true;
            m_ActMgr.Clear();
            m_Style = _style;
            var aSerie = new ActionSerie();

            var aComputeLine = new ActionDelegate();
            aComputeLine.StartActionEvent += () => ComputeLine(m_Style);

            aSerie.AddAction(new ActionWait(_delay));
            aSerie.AddAction(aComputeLine);
            aSerie.AddAction(ComputeTuto());
            m_ActMgr.Add(aSerie);
        }
        /// <summary>
        /// For each target stroke at z -3, clones m_TrailTuto, sizes it like PacPixMgr's lines,
        /// gives it its own copy of the material and adds a draw action; the first flag is false
        /// only for the first stroke, the second true only for the last. The closing action stamps
        /// the time so the idle wait counts from the demo's end.
        /// </summary>
        private ActionBase ComputeTuto()
        {
            var aS = new ActionSerie();

            var lLPnt = new List<List<Vector3>>();
            lLPnt = m_PPXMgr.GetLPnt(m_Style, -3f);
            for (int nI = 0; nI < lLPnt.Count; nI++)
            {
                GameObject go = GameObject.Instantiate(m_TrailTuto);
                TrailRenderer tr = go.GetComponent<TrailRenderer>();
                float width = m_PPXMgr.m_RootPacpix.transform.localScale.x * 0.5f;

                tr.startWidth = width;
                tr.endWidth = width;

                go.GetComponent<Renderer>().material = GameObject.Instantiate(go.GetComponent<Renderer>().material);
                aS.AddAction(
                    new ActionTutoDraw(m_HandTuto, lLPnt[nI], m_Speed, nI == 0 ? false : true, nI == lLPnt.Count - 1 ? true : false, go)
                    );
            }

            aS.AddAction(() => { m_TimeStamp = Time.time; });
            return aS;
        }

        /// <summary>
        /// Empties every guide renderer and sets its width, then fills one renderer per target
        /// stroke at z 1 after LimitPointDistances; m_LLRnd needs as many renderers as there are
        /// strokes, two for style 0.
        /// </summary>
        public void ComputeLine(int _style)
        {
            var lLPnt = new List<List<Vector3>>();
            lLPnt = m_PPXMgr.GetLPnt(_style, 1f);

            var width = m_PPXMgr.m_RootPacpix.transform.localScale.x * 0.5f;

            for (int nI = 0; nI < m_LLRnd.Count; nI++)
            {
                m_LLRnd[nI].SetVertexCount(0);
                m_LLRnd[nI].SetWidth(width, width);
            }

            for (int nI = 0; nI < lLPnt.Count; nI++)
            {
                List<Vector3> lPos = new List<Vector3>();
                lPos.AddRange(lLPnt[nI]);
                lPos = LPointUtil.LimitPointDistances(lPos, 0.15f, 0.25f);
                m_LLRnd[nI].SetVertexCount(lPos.Count);
                m_LLRnd[nI].SetPositions(lPos.ToArray());
            }
        }
    }
}
