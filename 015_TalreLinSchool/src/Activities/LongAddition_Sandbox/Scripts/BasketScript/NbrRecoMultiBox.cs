/*
 * Records touch strokes as lists of world points and notes, for each stroke, the first NbrRecoBox
 * it passes over. Once the touch has been released for m_DelayAfterWrite seconds, it runs
 * recognition on each run of consecutive strokes that share a box. Prepare creates the boxes
 * through m_BoxMgr and, if asked, a morph manager. Each call to Update then drives capture, the
 * delayed analysis and any morph animation. m_LLPnt and m_LBoxWhereIsDrawing are parallel lists
 * indexed by stroke, and they are added to and cleared together. The recogniser m_Reco is static,
 * so every instance shares it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
#pragma warning disable 0618
    [Obsolete]
    public class NbrRecoMultiBox : MonoBehaviour
    {
        [Inject]
        MultiTouchMgr m_TouchMgr;
        [SerializeField]
        NbrRecoBoxMgr m_BoxMgr;
        private static NbrRecoMgr m_Reco = new NbrRecoMgr();

        /// <summary>
        /// Index i here and in m_LBoxWhereIsDrawing refers to the same stroke.
        /// </summary>
        List<List<Vector2>> m_LLPnt = new List<List<Vector2>>();
        List<NbrRecoBox> m_LBoxWhereIsDrawing = new List<NbrRecoBox>();
        /// <summary>
        /// Index of the stroke being drawn, which is the last one added.
        /// </summary>
        int m_CurrentList = 0;

        float m_Scale = 1;
        /// <summary>
        /// Seconds without any touch after the last input before analysis runs.
        /// </summary>
        float m_DelayAfterWrite = 1.5f;

        /// <summary>
        /// Time.time of the most recent frame with a touch. The delay before analysis is counted
        /// from here.
        /// </summary>
        float m_LastTimeWrite = 0;
        bool m_WritingHasStarted = false;

        float m_MorphDuration = 1.0f;
        float m_DurationAfterMorph = 1.0f;

        bool m_UseMorphing;
        bool m_UseMorphingForInversed;

        public Color m_DrawingColor = Color.blue;


        bool m_IsMorphing;
        NbrMorphMgr m_Morph;

        void Start()
        {
            useGUILayout = false;
        }

        public void Prepare(List<Bounds> _LBounds, bool _UseMorphing = false, bool _UseMorphingForInversed = false)
        {
            m_UseMorphing = _UseMorphing;
            m_UseMorphingForInversed = _UseMorphingForInversed;
            if (m_UseMorphing || m_UseMorphingForInversed)
            {
                m_Morph = new NbrMorphMgr();
            }
            StartBoxMgr(_LBounds);
        }

        public void StartBoxMgr(List<Bounds> _LBounds)
        {
            m_BoxMgr.Prepare();
            for (int i = 0; i < _LBounds.Count; i++)
            {
                m_BoxMgr.AddBox(_LBounds[i]);
            }
        }

        public void UpdateBounds(List<Bounds> _LBounds)
        {
            for (int i = 0; i < _LBounds.Count; i++)
            {
                m_BoxMgr.UpdateBounds(i, _LBounds[i]);
            }
        }

        public int GetNbBox()
        {
            return m_BoxMgr.GetNbBox();
        }

        public NbrRecoBox GetBox(int i)
        {
            return m_BoxMgr.GetBox(i);
        }

        public List<NbrRecoBox> GetLBox()
        {
            return m_BoxMgr.GetLBox();
        }

        public NbrRecoBoxMgr GetRecoBoxMgr()
        {
            return m_BoxMgr;
        }

        public bool Update()
        {
            bool lRes = false;
            // The pointer position comes from the mouse position converted by the main camera,
            // while the press state comes from m_TouchMgr.
            Vector2 Pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);


            int nbPnt = CountNbPntInList();
            // Once 300 points are stored in total, new strokes and new points are ignored, but
            // m_LastTimeWrite still advances while the touch lasts.
            int maxPnt = 300;

            // A press starts a new stroke with its first point and a null box slot, which the
            // check further down fills.
            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown && nbPnt < maxPnt)
            {
                m_WritingHasStarted = true;
                m_LLPnt.Add(new List<Vector2>());
                m_CurrentList = m_LLPnt.Count - 1;
                m_LLPnt[m_CurrentList].Add(Pos);

                m_LBoxWhereIsDrawing.Add(null);
            }

            if (m_WritingHasStarted && m_TouchMgr.CurrentState != MultiTouchMgr.TouchState.None)
            {
                if (m_LLPnt.Count > 0 && nbPnt < maxPnt)
                {
                    List<Vector2> lPnt = m_LLPnt[m_CurrentList];
                    Vector2 prevPnt = lPnt[lPnt.Count - 1];
                    // Points closer than 0.2 × m_Scale to the previous one are dropped to thin the
                    // stroke. With m_Scale at 1, a move of 0.1 units adds nothing.
                    if (Vector2.Distance(Pos, prevPnt) > m_Scale * 0.2f)
                    {
                        m_LLPnt[m_CurrentList].Add(Pos);
                    }
                }

                m_LastTimeWrite = Time.time;
            }

            // A stroke's box is the first one its pointer enters. Later boxes it crosses are
            // ignored.
            if (m_WritingHasStarted && m_LBoxWhereIsDrawing[m_CurrentList] == null && m_TouchMgr.CurrentState != MultiTouchMgr.TouchState.None)
            {
                NbrRecoBox lBox = m_BoxMgr.FindBox(Pos);
                if (lBox != null && m_LBoxWhereIsDrawing[m_CurrentList] == null)
                {
                    m_LBoxWhereIsDrawing[m_CurrentList] = lBox;
                }
            }

            if (m_WritingHasStarted && m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
            {
                // A lone tap, meaning a single stroke of one point, clears the box under it and
                // discards the stroke.
                if (m_LLPnt.Count == 1 && m_LLPnt[0].Count == 1)
                {
                    NbrRecoBox lBox = m_BoxMgr.FindBox(m_LLPnt[0][0]);
                    if (lBox != null)
                    {
                        lBox.Reset();
                    }
                    ClearLPnt();
                }
                // On release with more than one stroke, the release point is appended only when it
                // is far enough from the last point and lies outside every box.
                if (m_LLPnt.Count > 1 && nbPnt < maxPnt)
                {
                    List<Vector2> lPnt = m_LLPnt[m_CurrentList];
                    if (lPnt.Count > 0)
                    {
                        Vector2 prevPnt = lPnt[lPnt.Count - 1];
                        if (Vector2.Distance(Pos, prevPnt) > m_Scale * 0.2f)
                        {
                            if (m_BoxMgr.FindBox(Pos) == null)
                            {
                                m_LLPnt[m_CurrentList].Add(Pos);
                            }
                        }
                    }
                }
            }

            // Analysis waits until there is no touch and the delay has passed since the last
            // input. It also waits while a running morph is still active.
            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.None && m_WritingHasStarted && Time.time > m_LastTimeWrite + m_DelayAfterWrite)
            {
                if (!m_IsMorphing || m_Morph == null || !m_Morph.IsMorphing)
                {
                    lRes = DoAnalyse();
                    ClearLPnt();
                }
            }

            // While a morph runs, the return value no longer comes from the analysis. It is true
            // only on the frame ManualUpdate reports true, which also ends the morph.
            if (m_IsMorphing)
            {
                if (m_Morph == null) { return false; }
                if (m_Morph.IsMorphing)
                {
                    m_IsMorphing = !m_Morph.ManualUpdate();
                    return !m_IsMorphing;
                }
                return false;
            }

            return lRes;
        }

        public void ClearLPnt()
        {
            m_WritingHasStarted = false;
            m_LLPnt.Clear();
            m_LBoxWhereIsDrawing.Clear();
        }
        public void ClearContent()
        {
            ClearLPnt();
            m_BoxMgr.ClearContent();
        }

        public int CountNbPntInList()
        {
            int lNbTot = 0;
            for (int i = 0; i < m_LLPnt.Count; i++)
            {
                lNbTot += m_LLPnt[i].Count;
            }
            return lNbTot;
        }

        /// <summary>
        /// Walks the strokes in runs. Each DoOneAnalyse returns the end of its run in endInList,
        /// which becomes the next start, so strokes 0 and 1 in box A and stroke 2 in box B give two
        /// analyses. Returns true if any run was recognised.
        /// </summary>
        public bool DoAnalyse()
        {
            int startInList = 0;
            int endInList = 0;
            bool lRes = false;
            while (startInList < m_LLPnt.Count)
            {
                lRes |= DoOneAnalyse(startInList, ref endInList);
                startInList = endInList;
            }

            return lRes;
        }

        /// <summary>
        /// Groups only adjacent strokes. Boxes A, A, B, A give runs [0,2), [2,3) and [3,4), so the
        /// last A stroke is analysed apart from the first two. The end is always past the start,
        /// which keeps DoAnalyse moving forward.
        /// </summary>
        private NbrRecoBox FindPartOfListInSameTray(int _startInList, ref int _endInList)
        {
            NbrRecoBox box = m_LBoxWhereIsDrawing[_startInList];
            _endInList = _startInList + 1;
            while (_endInList < m_LBoxWhereIsDrawing.Count)
            {
                if (box != m_LBoxWhereIsDrawing[_endInList])
                {
                    break;
                }
                _endInList++;
            }
            return box;
        }

        private List<List<Vector2>> FormatListOfPnt(int _startInList, int _endInList, ref int countPnt)
        {
            countPnt = 0;
            List<List<Vector2>> LLPntReco = new List<List<Vector2>>();
            for (int i = _startInList; i < _endInList; i++)
            {
                List<Vector2> LPntReco = new List<Vector2>();
                for (int j = 0; j < m_LLPnt[i].Count; j++)
                {
                    // Divides by m_Scale before recognition. With the default of 1 the points are
                    // unchanged.
                    Vector2 P_Rco = m_LLPnt[i][j] / m_Scale;
                    countPnt++;
                    LPntReco.Add(P_Rco);
                }
                LLPntReco.Add(LPntReco);
            }
            return LLPntReco;
        }

        public bool DoOneAnalyse(int _startInList, ref int _endInList)
        {
            int nbPnt = 0;
            NbrRecoBox box = FindPartOfListInSameTray(_startInList, ref _endInList);
            // Strokes that started outside every box are skipped without any sound.
            if (box == null)
            {
                return false;
            }
            // The box is cleared before recognition, so a failed attempt leaves it empty instead
            // of keeping an older digit.
            box.Reset();
            List<List<Vector2>> LLPntReco = FormatListOfPnt(_startInList, _endInList, ref nbPnt);


            // A group holding a single point is not analysed.
            if (nbPnt > 1)
            {
                Rect boundingBoxOrig = new Rect();
                // The original bounding box is taken before resizing, because StartMorph receives
                // it.
                if (m_UseMorphing || m_UseMorphingForInversed)
                {
                    boundingBoxOrig = LLPntUtil.GetBoundingBox(LLPntReco);
                }
                LLPntUtil.ResizeAndCenterLLP(ref LLPntReco, 1.5f);
                m_Reco.AnalyseLLPnt(LLPntReco, 0, 1, 3);
                if (m_Reco.m_LetterFound)
                {
                    box.SetRecognitionResult(m_Reco.m_NumLetterFound);
                    box.m_RecoDone = true;
                    box.m_ModelName = NbrRecoLetterBk.Inst.m_LLetter[m_Reco.m_NumLetterFound].m_Name;
                    bool reversedModel = box.m_ModelName.EndsWith("Inv");
                    box.m_Value = NbrRecoLetterBk.Inst.m_LLetter[m_Reco.m_NumLetterFound].GetNum();

                    // Morphing plays for every recognised digit when m_UseMorphing is set.
                    // Otherwise, with m_UseMorphingForInversed, it plays only for models whose
                    // name ends in Inv.
                    if (m_UseMorphing || (reversedModel && m_UseMorphingForInversed))
                    {
                        m_Morph.StartMorph(m_Reco.m_MaxHypoKRM, boundingBoxOrig, m_MorphDuration, m_DurationAfterMorph);
                        m_IsMorphing = true;
                    }
                    return true;
                }
                else
                {
                    // An unrecognised group plays the RecoUnknown sound at 0.2.
                    VALROVIA.Basket.BkSoundMgr.Inst.PlaySound("RecoUnknown", 0.2f);
                }
            }
            return false;
        }



        /// <summary>
        /// Only strokes that have a box are drawn. Screen y is flipped because GUI coordinates
        /// start at the top, while WorldToScreenPoint starts at the bottom.
        /// </summary>
        public void OnGUI()
        {
            for (int i = 0; i < m_LLPnt.Count; i++)
            {
                if (m_LBoxWhereIsDrawing[i] != null)
                {
                    for (int j = 0; j < m_LLPnt[i].Count - 1; j++)
                    {
                        Vector2 pnt1 = Camera.main.WorldToScreenPoint(m_LLPnt[i][j]);
                        Vector2 pnt2 = Camera.main.WorldToScreenPoint(m_LLPnt[i][j + 1]);

                        pnt1.y = Screen.height - pnt1.y;
                        pnt2.y = Screen.height - pnt2.y;
                        NbrRecoGUIDraw.DrawLine(pnt1, pnt2, 5, m_DrawingColor);
                    }
                }
            }

            // During a morph, the morphed feature points are drawn in the same colour and width as
            // the strokes.
            if (m_UseMorphing || m_UseMorphingForInversed)
            {
                if (m_Morph.IsMorphing)
                {
                    for (int i = 0; i < m_Morph.MorphedFeatures.Count; i++)
                    {
                        List<NbrRecoPnt> lPnt = m_Morph.MorphedFeatures[i].m_LPnt;
                        for (int j = 0; j < lPnt.Count - 1; j++)
                        {
                            Vector2 pnt1 = Camera.main.WorldToScreenPoint(lPnt[j]);
                            Vector2 pnt2 = Camera.main.WorldToScreenPoint(lPnt[j + 1]);

                            pnt1.y = Screen.height - pnt1.y;
                            pnt2.y = Screen.height - pnt2.y;
                            NbrRecoGUIDraw.DrawLine(pnt1, pnt2, 5, m_DrawingColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True from the first press until ClearLPnt runs after analysis or a tap.
        /// </summary>
        public bool IsWrittingHasStarted()
        {
            return m_WritingHasStarted;
        }
    }
#pragma warning restore 0618
}
