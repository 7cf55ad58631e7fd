/*
 * Turns finger strokes into one of three two-stroke signs and spawns a PacPix for it. Each frame
 * Update either advances the morph animation or runs UpdateTouch, which records positions while a
 * touch is held. On release the stroke is thinned (PrepareLPnt), split into straight runs
 * (ComputeLine, IsALine_LL) and pruned of short runs (CleanLLines). Runs collect in m_LLine across
 * releases; once there are two, they are classed as parallel (style 0) or by ComputeSens (1 or
 * -1), and an allowed style is morphed onto the GetLPnt targets before CreatePacPix spawns the
 * result under m_RootPacpix. Start must run before Update, since it caches the renderers and
 * builds both Morphers.
 */
using TalreLin.School.Core.Tools.SignGLE;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using VALROVIA.Core.Math;
using Zenject;


namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class PacPixMgr : MonoBehaviour
    {
        /// <summary>
        /// Raw touch positions of the current stroke in screen coordinates; PrepareLPnt converts
        /// them to world space on release.
        /// </summary>
        public List<Vector3> m_LPos = new List<Vector3>();
        /// <summary>
        /// Straight runs found so far; it persists between strokes so a sign can be drawn as two
        /// separate strokes, and only Clear and DestroyLines empty it.
        /// </summary>
        private List<List<Vector3>> m_LLine = new List<List<Vector3>>();

        public GameObject m_PacPix;

        public GameObject m_TrailRenderer1;
        public GameObject m_TrailRenderer2;

        public GameObject m_LineRd1;
        public GameObject m_LineRd2;

        /// <summary>
        /// Trail object moved under the finger: the first trail until one line exists, then the
        /// second; Clear resets it to the first.
        /// </summary>
        private GameObject m_Currenttrail;

        private TrailRenderer m_TR;
        private TrailRenderer m_TR2;

        private LineRenderer m_LR1;
        private LineRenderer m_LR2;

        /// <summary>
        /// Styles a drawn pair may have to be accepted; PacPixProgression rewrites this list per
        /// level, and any other style makes the lines explode.
        /// </summary>
        public List<int> m_LAllowed = new List<int>() { -1, 0, 1 };
        /// <summary>
        /// Samples in the current touch; trails start emitting only from the second one, so a bare
        /// tap leaves no mark.
        /// </summary>
        private int m_CountDragPoints = 0;

        /// <summary>
        /// Time at Start; Update lengthens the trail lifetime from it.
        /// </summary>
        private float m_TimeStamp;
        /// <summary>
        /// Time of the last touch sample or of the first line's completion; a single line left
        /// untouched for more than 2 seconds is destroyed.
        /// </summary>
        private float m_TimeStamp2;

        private Morpher m_Mpr1;
        private Morpher m_Mpr2;
        /// <summary>
        /// While true, Update only advances the morphers and ignores touch.
        /// </summary>
        private bool m_MorphStart;

        /// <summary>
        /// Style of the last pair: 0 for parallel lines, otherwise 1 or -1 from ComputeSens.
        /// </summary>
        private int m_CurrentStyle;

        public GameObject m_ParticleExplosion;

        public GameObject m_RootPacpix;

        public Action<PacPix> m_OnPPXCreated;

        /// <summary>
        /// When true, each accepted sign gets a fresh root object placed between the two lines, and
        /// GetLPnt and CreatePacPix_LL then work relative to it.
        /// </summary>
        public bool m_NewRoot = false;

        [Inject] IInstantiator instantiator;
        [Inject] MultiTouchMgr m_TouchMgr;

        // Use this for initialization
        void Start()
        {
            m_TimeStamp = Time.time;
            m_TR = m_TrailRenderer1.GetComponent<TrailRenderer>();
            m_TR2 = m_TrailRenderer2.GetComponent<TrailRenderer>();
            m_LR1 = m_LineRd1.GetComponent<LineRenderer>();
            m_LR2 = m_LineRd2.GetComponent<LineRenderer>();
            m_Currenttrail = m_TrailRenderer1;
            m_Mpr1 = new Morpher(m_LR1);
            m_Mpr2 = new Morpher(m_LR2);

        }

        private void UpdateTouch()
        {

            // No touch: drop this stroke's samples and stop both trails; lines already in m_LLine
            // stay.
            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.None)
            {
                m_LPos.Clear();
                m_CountDragPoints = 0;
                m_TR.emitting = false;
                m_TR2.emitting = false;
            }

            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag
                || m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
            {
                m_TimeStamp2 = Time.time;
                m_LPos.Add(m_TouchMgr.MousePosition());
                // z is zeroed so the trail stays on the drawing plane whatever depth
                // ScreenToWorldPoint returns.
                Vector3 rpos = Camera.main.ScreenToWorldPoint(m_TouchMgr.MousePosition());
                rpos.z = 0;
                m_Currenttrail.transform.position = rpos;
                m_CountDragPoints++;
                if (m_CountDragPoints > 1)
                {
                    m_TR.emitting = true;
                    m_TR2.emitting = true;
                }
            }

            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
            {
                // On release the stroke is thinned and converted, and any straight runs found are
                // added to those left by earlier strokes.
                List<Vector3> lLimited = PrepareLPnt(m_LPos);

                // A thinned stroke of fewer than 20 points is passed again through
                // LimitPointDistances, with the smaller limits 0.05 and 0.08 instead of
                // PrepareLPnt's 0.15 and 0.25.
                if (lLimited.Count < 20)
                {
                    lLimited = LPointUtil.LimitPointDistances(lLimited, 0.05f, 0.08f);
                }

                ComputeLine(lLimited);
                CleanLLines();

                string sz = "";
                sz += "Line Count : " + m_LLine.Count.ToString() + "\n";
                for (int nI = 0; nI < m_LLine.Count; nI++)
                {
                    sz += "Line " + nI.ToString() + " : " + m_LLine[nI].Count.ToString() + "\n";
                }

                // Exactly two lines make a candidate sign; only their first and last points are
                // used for the parallel test, with 0.5 passed to AreLinesParallel.
                if (m_LLine.Count == 2)
                {

                    bool bParal = EqualUtil.AreLinesParallel(
                        m_LLine[0][0],
                        m_LLine[0][m_LLine[0].Count - 1],
                        m_LLine[1][0],
                        m_LLine[1][m_LLine[1].Count - 1],
                        0.5f
                        );

                    m_CurrentStyle = 0;

                    // Non-parallel lines are merged in drawing order and classed by ComputeSens,
                    // which never returns 0, so style 0 only ever means parallel.
                    if (!bParal)
                    {
                        List<Vector3> lPnt = new List<Vector3>();
                        lPnt.AddRange(m_LLine[0]);
                        lPnt.AddRange(m_LLine[1]);
                        m_CurrentStyle = ComputeSens(lPnt);
                    }


                    if (m_LAllowed.Contains(m_CurrentStyle))
                    {

                        if (m_NewRoot)
                        {
                            GameObject rootPac = new GameObject();
                            Vector3 p = Vector3.zero;
                            if (m_CurrentStyle == 0)
                            {
                                p.x = (m_LLine[0][0].x + m_LLine[0][m_LLine[0].Count - 1].x) * 0.5f + (m_LLine[1][0].x + m_LLine[1][m_LLine[1].Count - 1].x) * 0.5f;
                                p.x *= 0.5f;
                                p.y = (m_LLine[0][0].y + m_LLine[0][m_LLine[0].Count - 1].y) * 0.5f + (m_LLine[1][0].y + m_LLine[1][m_LLine[1].Count - 1].y) * 0.5f;
                                p.y *= 0.5f;
                            }
                            else
                            {
                                p.x = (m_LLine[0][m_LLine[0].Count - 1].x + m_LLine[1][0].x) * 0.5f;
                                p.y = (m_LLine[0][m_LLine[0].Count - 1].y + m_LLine[1][0].y) * 0.5f;
                            }
                            p.z = 0;
                            rootPac.transform.position = p;
                            m_RootPacpix = rootPac;

                        }
                        // Clear runs after InitMorpher; it empties only the outer m_LLine list, so
                        // the inner lists handed to the morphers keep their points.
                        InitMorpher(m_CurrentStyle);
                        m_MorphStart = true;

                        Clear();
                    }
                    else
                    {
                        DestroyLines();


                    }


                }
                else if (m_LLine.Count > 2)
                {
                    DestroyLines();
                }
                else if (m_LLine.Count == 1)
                {
                    m_TimeStamp2 = Time.time;
                    m_Currenttrail = m_TrailRenderer2;
                }
                else if (m_LLine.Count == 0)
                {
                    Clear();
                }

            }
            // Timeout for an unfinished sign, checked on every frame without a touch.
            if (m_TouchMgr.CurrentState != MultiTouchMgr.TouchState.Drag
                 && m_TouchMgr.CurrentState != MultiTouchMgr.TouchState.ClickDown
                 && m_LLine.Count == 1)
            {
                if (Time.time - m_TimeStamp2 > 2f)
                {
                    DestroyLines();
                }
            }
        }

        /// <summary>
        /// Subsamples with a stride of round(count / 5), at least 1, then converts to world space
        /// and applies LimitPointDistances with 0.15 and 0.25. For example 23 samples give stride 5
        /// and keep indices 0, 5, 10, 15, 20; 2 samples give stride 0, raised to 1, so both are
        /// kept.
        /// </summary>
        private List<Vector3> PrepareLPnt(List<Vector3> _lPos)
        {
            List<Vector3> lLimited = new List<Vector3>();

            int n5OnTen = Mathf.RoundToInt((float)_lPos.Count / 5f);

            if (n5OnTen <= 0)
            {
                n5OnTen = 1;
            }

            for (int nI = 0; nI < _lPos.Count; nI += n5OnTen)
            {
                lLimited.Add(_lPos[nI]);
            }

            for (int nI = 0; nI < lLimited.Count; nI++)
            {
                lLimited[nI] = Camera.main.ScreenToWorldPoint(lLimited[nI]);
            }

            return LPointUtil.LimitPointDistances(lLimited, 0.15f, 0.25f);
        }

        /// <summary>
        /// Returns to the start of a sign: forgets all lines, wipes both trails and goes back to
        /// the first trail.
        /// </summary>
        private void Clear()
        {

            m_LLine.Clear();
            m_TR.Clear();
            m_TR2.Clear();
            m_Currenttrail = m_TrailRenderer1;
        }

        /// <summary>
        /// Gathers the points before Clear empties m_LLine, then spawns a particle explosion at
        /// every tenth point (indices 0, 10, 20, ...) with z set to -1; two 12-point lines give 24
        /// points and 3 explosions.
        /// </summary>
        private void DestroyLines()
        {
            List<Vector3> lPntAll = new List<Vector3>();
            for (int nI = 0; nI < m_LLine.Count; nI++)
            {
                lPntAll.AddRange(m_LLine[nI]);
            }
            Clear();
            for (int nI = 0; nI < lPntAll.Count; nI += 10)
            {

                Vector3 rPos = lPntAll[nI];
                rPos.z = -1f;
                GameObject.Instantiate(m_ParticleExplosion, rPos, m_ParticleExplosion.transform.rotation);
            }
        }

        /// <summary>
        /// Acts only with more than two lines: drops any line shorter than a third of the average
        /// length, rounded. For counts 12, 12 and 2 the average is 26/3 ≈ 8.67, a third is 2.89,
        /// rounded to 3, so the 2-point line goes and two remain.
        /// </summary>
        private void CleanLLines()
        {
            if (m_LLine.Count > 2)
            {
                float moyPntCount = 0;
                for (int nI = 0; nI < m_LLine.Count; nI++)
                {
                    moyPntCount += (float)m_LLine[nI].Count;

                }
                moyPntCount /= (float)m_LLine.Count;
                moyPntCount /= 3f;
                int pntMin = Mathf.RoundToInt(moyPntCount);

                for (int nI = 0; nI < m_LLine.Count; nI++)
                {
                    if (m_LLine[nI].Count < pntMin)
                    {
                        m_LLine.RemoveAt(nI);
                        // Step back so the element shifted into the removed slot is checked too.
                        nI--;
                    }
                }
            }


        }
        // Update is called once per frame
        void Update()
        {
            // Trail lifetime is 5 seconds plus the time since Start, so it only grows.
            m_TR.time = m_TR2.time = Time.time - m_TimeStamp + 5;

            if (m_MorphStart)
            {
                m_Mpr1.Morphe();
                m_Mpr2.Morphe();
                // Both morphers must finish; then the PacPix is spawned and the morph lines are
                // emptied.
                if (!m_Mpr1.IsMorphing && !m_Mpr2.IsMorphing)
                {
                    m_MorphStart = false;
                    CreatePacPix(m_CurrentStyle);
                    m_LR1.SetVertexCount(0);
                    m_LR2.SetVertexCount(0);
                }
            }
            else
            {
                UpdateTouch();
            }


            // Runs every frame, during morphing too, so widths follow the root's scale.
            ComputeSizeLine();

        }

        /// <summary>
        /// Width is half the root's x scale, e.g. scale 0.4 gives 0.2, applied to both line
        /// renderers and both trails.
        /// </summary>
        private void ComputeSizeLine()
        {
            float width = m_RootPacpix.transform.localScale.x * 0.5f;
            m_LR1.SetWidth(width, width);
            m_LR2.SetWidth(width, width);
            m_TR.startWidth = width;
            m_TR.endWidth = width;
            m_TR2.startWidth = width;
            m_TR2.endWidth = width;
        }

        /// <summary>
        /// Targets come from GetLPnt at z 0. Style 0 morphs each drawn line onto its own target
        /// segment; both nonzero styles join the two lines into one list and morph it with m_Mpr1
        /// onto the single three-point target.
        /// </summary>
        private void InitMorpher(int _style)
        {

            var lLPnt = GetLPnt(_style, 0f);
            if (_style == 0)
            {
                m_Mpr1.InitMorphe(m_LLine[0], lLPnt[0]);
                m_Mpr2.InitMorphe(m_LLine[1], lLPnt[1]);
            }
            else if (_style > 0)
            {
                List<Vector3> lPnt = new List<Vector3>();
                lPnt.AddRange(m_LLine[0]);
                lPnt.AddRange(m_LLine[1]);
                m_Mpr1.InitMorphe(lPnt, lLPnt[0]);
            }
            else if (_style < 0)
            {
                List<Vector3> lPnt = new List<Vector3>();
                lPnt.AddRange(m_LLine[0]);
                lPnt.AddRange(m_LLine[1]);
                m_Mpr1.InitMorphe(lPnt, lLPnt[0]);
            }
        }
        /// <summary>
        /// Builds target strokes in the root's local space and moves them to world space with
        /// TransformPoint. Style 0 gives two horizontal segments from x -1 to 1 at y 0.75 and
        /// -0.75; a positive style gives one chevron through (-0.3, 1.5), (1, 0), (-0.3, -1.5) with
        /// its tip on the right; a negative style mirrors it with the tip at (-1, 0). _z is applied
        /// before the transform, so it is a local depth.
        /// </summary>
        public List<List<Vector3>> GetLPnt(int _style, float _z = 0f)
        {
            List<List<Vector3>> lLPnt = new List<List<Vector3>>();
            if (_style == 0)
            {
                lLPnt.Add(new List<Vector3>());
                lLPnt.Add(new List<Vector3>());
                lLPnt[0].Add(new Vector3(-1f, 0.75f, _z));
                lLPnt[0].Add(new Vector3(1f, 0.75f, _z));
                lLPnt[1].Add(new Vector3(-1f, -0.75f, _z));
                lLPnt[1].Add(new Vector3(1f, -0.75f, _z));
            }
            else if (_style > 0)
            {
                lLPnt.Add(new List<Vector3>());
                lLPnt[0].Add(new Vector3(-0.3f, 1.5f, _z));
                lLPnt[0].Add(new Vector3(1f, 0f, _z));
                lLPnt[0].Add(new Vector3(-0.3f, -1.5f, _z));
            }
            else if (_style < 0)
            {
                lLPnt.Add(new List<Vector3>());
                lLPnt[0].Add(new Vector3(0.3f, 1.5f, _z));
                lLPnt[0].Add(new Vector3(-1f, 0f, _z));
                lLPnt[0].Add(new Vector3(0.3f, -1.5f, _z));
            }

            for (int nW = 0; nW < lLPnt.Count; nW++)
            {
                for (int nI = 0; nI < lLPnt[nW].Count; nI++)
                {
                    var p = lLPnt[nW][nI];
                    lLPnt[nW][nI] = m_RootPacpix.transform.TransformPoint(p);
                }
            }

            return lLPnt;
        }

        /// <summary>
        /// Spawns the PacPix and hands it to m_OnPPXCreated when a handler is set.
        /// </summary>
        private void CreatePacPix(int _style)
        {
            PacPix ppx = CreatePacPix_LL(_style);
            if (m_OnPPXCreated != null)
            {

                m_OnPPXCreated(ppx);
            }
        }
        public PacPix CreatePacPix_LL(int _style)
        {

            // Instantiated through Zenject's IInstantiator so its injected fields are filled;
            // ComputeStyle receives the style cast to GLESignTypes, which relies on that enum's
            // values lining up with -1, 0 and 1.
            var go = instantiator.InstantiatePrefab(m_PacPix);
            PacPix pix = go.GetComponent<PacPix>();
            pix.ComputeStyle((GLESignTypes)_style);

            var renders = go.GetComponentsInChildren<Renderer>();

            // Every child renderer is moved to the root's layer so the PacPix draws on the same
            // layer as the root.
            renders.ToList().ForEach(r => r.gameObject.layer = m_RootPacpix.layer);

            // The local values below are set after SetParent, so they are relative to the root.
            go.transform.SetParent(m_RootPacpix.transform);
            go.transform.localPosition = new Vector3(0, 0, -0.5f);
            go.transform.localScale = Vector3.one;
            go.transform.rotation = Quaternion.identity;

            return pix;
        }

        private bool IsAline(List<Vector3> _lPnt)
        {
            return IsAline(_lPnt, 0, _lPnt.Count);
        }

        private bool IsAline(List<Vector3> _lPnt, int _start, int _end)
        {
            return IsALine_LL(_lPnt, 35f, 4, _start, _end);
        }

        /// <summary>
        /// For each index from _start while nI &lt; _end - _step, the angle between the step to the
        /// next point and the chord _step points ahead must not exceed _AngMAx degrees (35 and 4
        /// via IsAline). A range with end - start ≤ _step has nothing to test and counts as
        /// straight.
        /// </summary>
        private bool IsALine_LL(List<Vector3> _lPnt, float _AngMAx, int _step, int _start, int _end)
        {
            for (int nI = _start; nI < _end - _step; nI += 1)
            {
                Vector3 v1 = _lPnt[nI] - _lPnt[nI + 1];
                Vector3 v2 = _lPnt[nI] - _lPnt[nI + _step];
                if (Vector3.Angle(v1, v2) > _AngMAx)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes xMax as the larger x of the first and last point and counts points beyond it; more
        /// points beyond gives 1, otherwise -1, ties included. A stroke through x 0, 1, 2, 1, 0.1
        /// has xMax 0.1 and three points beyond it against two, so it returns 1, the tip-right
        /// style.
        /// </summary>
        private int ComputeSens(List<Vector3> _lpnt)
        {
            float xMax = Mathf.Max(_lpnt[0].x, _lpnt[_lpnt.Count - 1].x);

            int nLeft = 0;
            int nRight = 0;
            for (int nI = 0; nI < _lpnt.Count; nI++)
            {
                if (_lpnt[nI].x <= xMax)
                {
                    nLeft++;
                }
                else
                {
                    nRight++;
                }
            }

            if (nLeft < nRight)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }


        /// <summary>
        /// Grows a window from nStart to nLen one point at a time while IsAline accepts it, keeping
        /// a copy of the last accepted window in lLineTmp. When a bend breaks it, that copy is
        /// stored as a line if it has more than 3 points and the next window starts at the break;
        /// the last window is stored the same way after the loop. Ten collinear points stay
        /// accepted throughout and end as one 10-point line. Fewer than 3 input points add nothing.
        /// </summary>
        private bool ComputeLine(List<Vector3> _lpnt)
        {
            bool bRet = false;

            const int sizeMin = 3;
            var lCurPnt = _lpnt;
            var lLineTmp = new List<Vector3>();

            if (lCurPnt.Count >= sizeMin)
            {
                bool bContinue = true;

                int nStart = 0;
                int nLen = 2;
                while (bContinue)
                {
                    bool bIsALine = IsAline(lCurPnt, nStart, nLen);
                    if (!bIsALine)
                    {
                        // lLineTmp is cleared once stored, so the same run is not stored again.
                        if (lLineTmp.Count > sizeMin)
                        {
                            bRet = true;
                            var lUsed = new List<Vector3>(lLineTmp);
                            m_LLine.Add(lUsed);
                            lLineTmp.Clear();
                        }
                        nStart = nLen;
                    }
                    else
                    {
                        lLineTmp.Clear();
                        for (int nJ = nStart; nJ < nLen + 1; nJ++)
                        {
                            lLineTmp.Add(lCurPnt[nJ]);
                        }
                    }

                    // The loop stops once nLen reaches the point count, so nLen is always a valid
                    // index inside it.
                    nLen++;
                    bContinue = nLen < lCurPnt.Count;

                }


                if (lLineTmp.Count > sizeMin)
                {

                    bRet = true;
                    var lUsed = new List<Vector3>(lLineTmp);
                    m_LLine.Add(lUsed);

                }
            }
            return bRet;
        }
    }
}
