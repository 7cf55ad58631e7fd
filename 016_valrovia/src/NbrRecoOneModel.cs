/*
 * Scores how well the drawn features (detected lines, curves, loops and raw point strokes) fit one
 * letter model. For each model stroke, candidate Hypot matches are collected from the detected
 * features. ComputeRecognition then seeds GlobalHypot combinations from the first stroke's
 * candidates and extends them stroke by stroke, keeping candidates whose offset agrees with the
 * running mean offset. Each combination is scored by its stroke relations against the model links
 * and by the share of drawn path its features cover, minus the share covered by negated features.
 * CreateLStrokeFromGlobalHypot_LL indexes m_LLHypot, so it must be filled first.
 */
using System.Collections.Generic;
using UnityEngine;

public class NbrRecoOneModel {
    /// <summary>
    /// One candidate match between a single model stroke and detected features: a line hypothesis
    /// spans m_P1 to m_P2 and may absorb several nearly collinear detected lines, while a curve or
    /// loop hypothesis holds one feature's center. The ID lists hold indices into the detected
    /// line, curve and loop lists.
    /// </summary>
    public class Hypot {
        public enum Type {
            Line, Curve, Loop
        }
        public Vector2 m_P1 = Vector2.zero, m_P2 = Vector2.zero;
        public List<int> m_LHLineID = new List<int>();

        public Vector2 m_Center = Vector2.zero;
        public List<int> m_LHCurveID = new List<int>();
        public List<int> m_LHLoopID = new List<int>();
        /// <summary>
        /// Defaults to Line, which AddLineToHypot_LL relies on when it creates a hypothesis without
        /// setting this field.
        /// </summary>
        public Type m_Type;

        /// <summary>
        /// Model stroke this hypothesis was made for; its center is subtracted to turn positions
        /// into offsets, and its m_IsNegated flag decides whether matched IDs count as negative
        /// features.
        /// </summary>
        public NbrRecoStrokeBase m_ModelStroke;

        /// <summary>
        /// Lines recompute the midpoint on each call, since AddLineToHypot_LL may have moved the
        /// endpoints; curves and loops return the stored center.
        /// </summary>
        public Vector2 GetCenter() {
            if (m_Type == Type.Line) {
                m_Center = (m_P1 + m_P2) * 0.5f;
            }
            return m_Center;
        }

        /// <summary>
        /// Offset of the hypothesis center from the model stroke center scaled by _Scale;
        /// combinations compare these offsets, so a letter drawn shifted still matches as long as
        /// every stroke is shifted alike.
        /// </summary>
        public Vector2 GetRelativCenter(float _Scale) {
            if (m_Type == Type.Line) {
                m_Center = (m_P1 + m_P2) * 0.5f;
            }
            return m_Center - m_ModelStroke.GetCenter() * _Scale;
        }

        /// <summary>
        /// For lines, _Percent weights m_P1, so 0.25 gives the point three quarters of the way from
        /// m_P1 to m_P2 and 0.75 the point a quarter of the way. The non-line branch returns the
        /// plain center without the offset; IsCompatibleHypot only calls this for lines.
        /// </summary>
        public Vector2 GetRelativCenterPercent(float _Percent, float _Scale) {
            if (m_Type == Type.Line) {
                return m_P1 * _Percent + m_P2 * (1 - _Percent) - m_ModelStroke.GetCenter() * _Scale;
            }
            return m_Center;
        }
    }
    /// <summary>
    /// One combination choosing a hypothesis for each model stroke. m_LNumHypot holds, per model
    /// stroke in order, the index of the chosen hypothesis in that stroke's list, or -1 when a
    /// negated stroke has none; the Neg lists collect IDs matched by negated strokes, and
    /// m_RelativCenter is the mean offset of the positive features.
    /// </summary>
    public class GlobalHypot {
        public Vector2 m_RelativCenter = Vector2.zero;
        public List<int> m_LGHLineID = new List<int>();
        public List<int> m_LGHCurveID = new List<int>();
        public List<int> m_LGHLoopID = new List<int>();
        public List<int> m_LGHNegLineID = new List<int>();
        public List<int> m_LGHNegCurveID = new List<int>();
        public List<int> m_LNumHypot = new List<int>();
        public GlobalHypot() { }
        /// <summary>
        /// Copies every list so that branches made from one combination in AddToGlobalHypot do not
        /// share or alter each other's lists.
        /// </summary>
        public GlobalHypot(GlobalHypot _Model) {
            m_RelativCenter = _Model.m_RelativCenter;
            m_LGHLineID = new List<int>();
            m_LGHLineID.AddRange(_Model.m_LGHLineID);
            m_LGHCurveID = new List<int>();
            m_LGHCurveID.AddRange(_Model.m_LGHCurveID);
            m_LGHLoopID = new List<int>();
            m_LGHLoopID.AddRange(_Model.m_LGHLoopID);
            m_LGHNegLineID = new List<int>();
            m_LGHNegLineID.AddRange(_Model.m_LGHNegLineID);
            m_LGHNegCurveID = new List<int>();
            m_LGHNegCurveID.AddRange(_Model.m_LGHNegCurveID);
            m_LNumHypot = new List<int>();
            m_LNumHypot.AddRange(_Model.m_LNumHypot);
        }
    }

    /// <summary>
    /// Best combination of the last ComputeRecognition call; it is only replaced when a combination
    /// scores above zero.
    /// </summary>
    private GlobalHypot m_MaxHypothesisOfLastReco;
    /// <summary>
    /// When a horizontal or vertical model line carries exactly this tolerance, it is tightened to
    /// c_ThresholdAlphaTwoVertLines.
    /// </summary>
    public const float c_ThresholdAlphaTwoLines = 35;
    private const float c_ThresholdAlphaTwoVertLines = 25;
    private const float c_ThresholdAlphaContinueLine = 20;
    /// <summary>
    /// The distances below are multiplied by m_Scale; at a scale of 2, lines merge within 0.1, line
    /// combinations accept within 0.5 and curve or loop combinations within 1.0.
    /// </summary>
    private const float c_DistTwoLinesAreSame = 0.05f;
    private const float c_DistHypotAcceptable = 0.25f;
    private const float c_DistHypotCurveAcceptable = 0.5f;
    private const float c_NegativeFeatureAttenuationFactor = 1.0f;
    /// <summary>
    /// Overwritten by the constructor; also scales model stroke centers in GetRelativCenter.
    /// </summary>
    private float m_Scale = 2;
    private NbrRecoLetterPto m_Model;
    private List<NbrRecoStrokeLine> m_LLine;
    private List<NbrRecoStrokeCurve> m_LCurve;
    private List<NbrRecoStrokeLoop> m_LLoop;
    /// <summary>
    /// Raw drawn points per stroke; their m_Used flags are read and then reset while scoring each
    /// combination.
    /// </summary>
    private List<List<NbrRecoPnt>> m_LLPnt;
    /// <summary>
    /// Outer index is the model stroke index, inner index the candidate hypothesis; rebuilt by each
    /// ComputeRecognition call and indexed through GlobalHypot.m_LNumHypot.
    /// </summary>
    List<List<Hypot>> m_LLHypot = new List<List<Hypot>>();
    bool m_Verbose = false;

    public NbrRecoOneModel(NbrRecoLetterPto _Model, List<NbrRecoStrokeLine> _LLine, List<NbrRecoStrokeCurve> _LCurve, List<NbrRecoStrokeLoop> _LLoop, List<List<NbrRecoPnt>> _LLPnt, float _Scale) {
        m_Model = _Model;
        m_LLine = _LLine;
        m_LCurve = _LCurve;
        m_LLoop = _LLoop;
        m_LLPnt = _LLPnt;
        m_Scale = _Scale;
    }
    /// <summary>
    /// Merges a detected line into an existing line hypothesis for the same model stroke, or starts
    /// a new one. A candidate must be within 20 degrees of the hypothesis direction; among those,
    /// the one with the smallest endpoint-to-segment gap, measured both ways, is chosen.
    /// </summary>
    private void AddLineToHypot_LL(ref List<Hypot> _LHypot, NbrRecoStrokeLine _Stroke, NbrRecoStrokeLine _Line, int LineID) {
        // la starts at the angle limit but serves as the distance bound; the acceptance test after
        // the loop decides the merge.
        float la = c_ThresholdAlphaContinueLine;
        int lsi = -1;
        for (int hp = 0; hp < _LHypot.Count; hp++) {
            Hypot hyp = _LHypot[hp];
            float ang = UnityEngine.Mathf.Abs(Vector2.Angle(hyp.m_P2 - hyp.m_P1, _Line.m_P2 - _Line.m_P1));
            if (hyp.m_Type == Hypot.Type.Line && ang < c_ThresholdAlphaContinueLine) {
                // dist beetween Points
                float l1 = VALROVIA.Core.Math.GeometryUtil.DistPntSegment(_Line.m_P1, hyp.m_P1, hyp.m_P2);
                float l2 = VALROVIA.Core.Math.GeometryUtil.DistPntSegment(_Line.m_P2, hyp.m_P1, hyp.m_P2);
                float lm1 = Mathf.Min(l1, l2);

                float l3 = VALROVIA.Core.Math.GeometryUtil.DistPntSegment(hyp.m_P1, _Line.m_P1, _Line.m_P2);
                float l4 = VALROVIA.Core.Math.GeometryUtil.DistPntSegment(hyp.m_P2, _Line.m_P1, _Line.m_P2);

                float lm2 = Mathf.Min(l3, l4);

                float dist = Mathf.Min(lm1, lm2);
                if (dist < la) {
                    la = dist;
                    lsi = hp;
                }
            }
        }
        // Merge only when the closest gap is under 0.05 times m_Scale.
        if (lsi != -1 && la < c_DistTwoLinesAreSame * m_Scale) {
            Hypot hyp = _LHypot[lsi];
            //Modification des extremites
            float k1 = Vector2.Dot(_Line.m_P1 - hyp.m_P1, hyp.m_P2 - hyp.m_P1) / (hyp.m_P2 - hyp.m_P1).sqrMagnitude;
            float k2 = Vector2.Dot(_Line.m_P2 - hyp.m_P1, hyp.m_P2 - hyp.m_P1) / (hyp.m_P2 - hyp.m_P1).sqrMagnitude;
            if (k1 < k2) {
                if (k1 < 0) {
                    hyp.m_P1 = _Line.m_P1;
                }
                if (k2 > 1) {
                    hyp.m_P2 = _Line.m_P2;
                }
            } else {
                if (k2 < 0) {
                    hyp.m_P1 = _Line.m_P2;
                }
                if (k1 > 1) {
                    hyp.m_P2 = _Line.m_P1;
                }
            }
            hyp.m_LHLineID.Add(LineID);
        } else {
            // No close line: start a new hypothesis, whose m_Type keeps its default, Line.
            Hypot hyp = new Hypot();
            hyp.m_P1 = _Line.m_P1;
            hyp.m_P2 = _Line.m_P2;
            hyp.m_LHLineID.Add(LineID);
            hyp.m_ModelStroke = _Stroke;
            _LHypot.Add(hyp);
        }
    }

    /// <summary>
    /// Each matching curve becomes its own hypothesis; unlike lines, curves and loops are never
    /// merged.
    /// </summary>
    private void AddCurveToHypot_LL(ref List<Hypot> _LHypot, NbrRecoStrokeCurve _Stroke, NbrRecoStrokeCurve _Curve, int CurveID) {
        Hypot hyp = new Hypot();
        hyp.m_Type = Hypot.Type.Curve;
        hyp.m_Center = _Curve.GetCenter();
        hyp.m_LHCurveID.Add(CurveID);
        hyp.m_ModelStroke = _Stroke;
        _LHypot.Add(hyp);
    }

    private void AddLoopToHypot_LL(ref List<Hypot> _LHypot, NbrRecoStrokeLoop _Stroke, NbrRecoStrokeLoop _Loop, int LoopID) {
        Hypot hyp = new Hypot();
        hyp.m_Type = Hypot.Type.Loop;
        hyp.m_Center = _Loop.GetCenter();
        hyp.m_LHLoopID.Add(LoopID);
        hyp.m_ModelStroke = _Stroke;
        _LHypot.Add(hyp);
    }
    /// <summary>
    /// Builds all candidate hypotheses for one model stroke by scanning the detected features of
    /// the same kind.
    /// </summary>
    private List<Hypot> ComputeLHypotPerFeature_LL(NbrRecoStrokeBase _Stroke) {
        List<Hypot> LHyp = new List<Hypot>();
        if (_Stroke is NbrRecoStrokeLine) {
            NbrRecoStrokeLine stroke = (NbrRecoStrokeLine)_Stroke;
            float localAngleTolerance = stroke.m_AngleTolerance;
            // Horizontal or vertical model lines carrying exactly c_ThresholdAlphaTwoLines get the
            // stricter 25 degrees; any other tolerance is kept.
            if (stroke.IsHorizontal() || stroke.IsVertical()) {
                if (stroke.m_AngleTolerance == c_ThresholdAlphaTwoLines) {
                    localAngleTolerance = c_ThresholdAlphaTwoVertLines;
                }
            }
            for (int n = 0; n < m_LLine.Count; n++)
            {
                NbrRecoStrokeLine _RecoStroke = m_LLine[n];
                // A detected line must sit at the same position relative to a loop as the model
                // line, unless the model line accepts InAndOut.
                bool _PosOnLoopMatches = _RecoStroke.m_PosOnLoop == stroke.m_PosOnLoop || stroke.m_PosOnLoop == NbrRecoStrokeLine.Position.InAndOut;
                if (_PosOnLoopMatches && _RecoStroke.CompareAngle(stroke) < localAngleTolerance) {
                    AddLineToHypot_LL(ref LHyp, stroke, m_LLine[n], n);
                }
            }
        }
        if (_Stroke is NbrRecoStrokeCurve) {
            for (int n = 0; n < m_LCurve.Count; n++) {
                // Curve candidates need a coefficient above 0.5 against the model stroke; loops
                // below use the same bar.
                if (m_LCurve[n].GetLoopCoefForModel(_Stroke as NbrRecoStrokeCurve) > 0.5f) {
                    AddCurveToHypot_LL(ref LHyp, _Stroke as NbrRecoStrokeCurve, m_LCurve[n], n);
                }
            }
        }
        if (_Stroke is NbrRecoStrokeLoop) {
            for (int n = 0; n < m_LLoop.Count; n++) {
                if (m_LLoop[n].GetLoopCoefForModel(_Stroke as NbrRecoStrokeLoop) > 0.5f) {
                    AddLoopToHypot_LL(ref LHyp, _Stroke as NbrRecoStrokeLoop, m_LLoop[n], n);
                }
            }
        }
        return LHyp;
    }
    /// <summary>
    /// The result is ordered like m_Model.m_LStroke, which lets m_LNumHypot positions stand for
    /// model strokes.
    /// </summary>
    private List<List<Hypot>> ComputeAllHypotForEachFeature() {
        List<List<Hypot>> LLHyp = new List<List<Hypot>>();
        if (m_Verbose)
            UnityEngine.Debug.Log("Modele has " + m_Model.m_LStroke.Count.ToString() + "Stroke");
        for (int n = 0; n < m_Model.m_LStroke.Count; n++) {
            List<Hypot> LHyp = ComputeLHypotPerFeature_LL(m_Model.m_LStroke[n]);
            if (m_Verbose)
                UnityEngine.Debug.Log("Stroke(" + n.ToString() + ") has " + LHyp.Count.ToString() + "Hypot");
            LLHyp.Add(LHyp);
        }
        return LLHyp;
    }
    /// <summary>
    /// Each candidate of the first model stroke seeds one combination and becomes its first
    /// m_LNumHypot entry.
    /// </summary>
    private List<GlobalHypot> StartGlobalHypot(List<Hypot> LHypot0) {
        List<GlobalHypot> LGHyp = new List<GlobalHypot>();
        for (int k = 0; k < LHypot0.Count; k++) {
            GlobalHypot gh = new GlobalHypot();
            gh.m_RelativCenter = LHypot0[k].GetRelativCenter(m_Scale);
            gh.m_LGHLineID.AddRange(LHypot0[k].m_LHLineID);
            gh.m_LGHCurveID.AddRange(LHypot0[k].m_LHCurveID);
            gh.m_LGHLoopID.AddRange(LHypot0[k].m_LHLoopID);
            gh.m_LNumHypot.Add(k);
            LGHyp.Add(gh);
        }
        return LGHyp;
    }
    /// <summary>
    /// Lines compare the combination's mean offset with the line's midpoint and two quarter points,
    /// taking the nearest, so a long line passes if any is within 0.25 times m_Scale; curves and
    /// loops test only their center, against the wider 0.5 times m_Scale.
    /// </summary>
    private bool IsCompatibleHypot(GlobalHypot _GH, Hypot _Hypot) {
        Vector2 v1 = _GH.m_RelativCenter;
        Vector2 v2 = _Hypot.GetRelativCenter(m_Scale);
        float dist = Vector2.Distance(v1, v2);
        if (_Hypot.m_Type == Hypot.Type.Line) {
            // c_DistHypotAcceptable doubles here as the 0.25 interpolation weight.
            Vector2 v3 = _Hypot.GetRelativCenterPercent(c_DistHypotAcceptable, m_Scale);
            Vector2 v4 = _Hypot.GetRelativCenterPercent(0.75f, m_Scale);
            dist = Mathf.Min(dist, Vector2.Distance(v1, v3));
            dist = Mathf.Min(dist, Vector2.Distance(v1, v4));
            return dist < c_DistHypotAcceptable * m_Scale;
        }
        return dist < c_DistHypotCurveAcceptable * m_Scale;
    }
    /// <summary>
    /// Replaces every combination by one branch per compatible candidate of the next model stroke,
    /// so the count can multiply with each stroke. A combination with no compatible candidate is
    /// dropped, unless the stroke is negated, in which case it continues with -1 as its entry.
    /// </summary>
    private void AddToGlobalHypot(ref List<GlobalHypot> _LGH, List<Hypot> LHypotI) {
        List<GlobalHypot> tmpLGH = new List<GlobalHypot>();
        // LHypotI is an element of m_LLHypot, so the reference lookup gives its model stroke
        // index.
        int strokeIdx = m_LLHypot.IndexOf(LHypotI);
        bool isNegated = strokeIdx >= 0 && m_Model.m_LStroke[strokeIdx].m_IsNegated;
        for (int k = 0; k < _LGH.Count; k++) {
            GlobalHypot gh = _LGH[k];
            bool found = false;
            for (int p = 0; p < LHypotI.Count; p++) {
                if (IsCompatibleHypot(gh, LHypotI[p])) {
                    GlobalHypot newgh = new GlobalHypot(gh);
                    // Running mean of the offset over positive features: with nbf = 2, mean (0,0)
                    // and new offset (0.3,0), the result is (0.1,0). Negated IDs go to the Neg
                    // lists and never count in nbf; loop IDs always go to the positive list.
                    int nbf = newgh.m_LGHLineID.Count + newgh.m_LGHCurveID.Count + newgh.m_LGHLoopID.Count;
                    newgh.m_RelativCenter = (newgh.m_RelativCenter * nbf + LHypotI[p].GetRelativCenter(m_Scale)) / (nbf + 1);
                    if (LHypotI[p].m_ModelStroke.m_IsNegated) {
                        newgh.m_LGHNegLineID.AddRange(LHypotI[p].m_LHLineID);
                        newgh.m_LGHNegCurveID.AddRange(LHypotI[p].m_LHCurveID);
                    } else {
                        newgh.m_LGHLineID.AddRange(LHypotI[p].m_LHLineID);
                        newgh.m_LGHCurveID.AddRange(LHypotI[p].m_LHCurveID);
                    }
                    newgh.m_LGHLoopID.AddRange(LHypotI[p].m_LHLoopID);
                    newgh.m_LNumHypot.Add(p);
                    tmpLGH.Add(newgh);
                    found = true;
                }
            }
            if (!found && isNegated) {
                GlobalHypot newgh = new GlobalHypot(gh);
                newgh.m_LNumHypot.Add(-1);
                tmpLGH.Add(newgh);
            }
        }
        if (m_Verbose) {
            UnityEngine.Debug.Log("AddToGlobalHypot: " + tmpLGH.Count.ToString() + " hypots");
        }
        _LGH.Clear();
        _LGH.AddRange(tmpLGH);
    }
    /// <summary>
    /// Rebuilds strokes in model stroke order from the chosen hypotheses, one per m_LNumHypot
    /// entry, with null where a negated stroke had no match, so the relation table lines up with
    /// the model's link table.
    /// </summary>
    private List<NbrRecoStrokeBase> CreateLStrokeFromGlobalHypot_LL(GlobalHypot _GH) {
        List<NbrRecoStrokeBase> res = new List<NbrRecoStrokeBase>();
        for (int i = 0; i < _GH.m_LNumHypot.Count; i++) {
            int ni = _GH.m_LNumHypot[i];
            if (ni == -1) {
                res.Add(null);
            } else {
                // i is the model stroke index and ni the hypothesis index within that stroke's
                // list.
                Hypot hyp = m_LLHypot[i][ni];
                if (hyp.m_Type == Hypot.Type.Line) {
                    NbrRecoStrokeLine stroke = new NbrRecoStrokeLine(hyp.m_P1, hyp.m_P2, hyp.m_ModelStroke.m_IsNegated, NbrRecoStrokeLine.Position.None, -1f);
                    res.Add(stroke);
                } else if (hyp.m_Type == Hypot.Type.Curve) {
                    NbrRecoStrokeCurve curve = new NbrRecoStrokeCurve(hyp.m_Center.x, hyp.m_Center.y, 0, 0, hyp.m_ModelStroke.m_IsNegated);
                    res.Add(curve);
                } else {
                    NbrRecoStrokeLoop loop = new NbrRecoStrokeLoop(hyp.m_Center.x, hyp.m_Center.y, 0.3f, hyp.m_ModelStroke.m_IsNegated);
                    res.Add(loop);
                }
            }
        }
        return res;
    }
    /// <summary>
    /// Maps the positive line, curve and loop IDs of a combination back to the detected features;
    /// negated IDs are left out.
    /// </summary>
    public List<NbrRecoStrokeBase> GetLStrokeUsedInGlobalHypot(GlobalHypot _GH) {
        List<NbrRecoStrokeBase> res = new List<NbrRecoStrokeBase>();
        for (int i = 0; i < _GH.m_LNumHypot.Count; i++)
        {
            for (int k = 0; k < _GH.m_LGHLineID.Count; k++)
            {
                NbrRecoStrokeBase stroke = m_LLine[_GH.m_LGHLineID[k]];
                res.Add(stroke);
            }

            for (int k = 0; k < _GH.m_LGHCurveID.Count; k++)
            {
                NbrRecoStrokeBase stroke = m_LCurve[_GH.m_LGHCurveID[k]];
                res.Add(stroke);
            }

            for (int k = 0; k < _GH.m_LGHLoopID.Count; k++)
            {
                NbrRecoStrokeBase stroke = m_LLoop[_GH.m_LGHLoopID[k]];
                res.Add(stroke);
            }
        }
        return res;
    }
    /// <summary>
    /// Multiplies the compatibility coefficients of every stroke pair; row i holds relations to the
    /// later strokes, hence Count - i - 1 entries. With three strokes that is (i, j) = (0,0),
    /// (0,1), (1,0). One zero coefficient makes the product zero; ignored model relations and null
    /// computed relations leave it unchanged.
    /// </summary>
    private float GetLinkCompCoef_LL(List<List<NbrRecoRelation>> _LLR1, List<List<NbrRecoRelation>> _LLR2) {
        float res = 1;
        for (int i = 0; i < _LLR1.Count; i++) {
            for (int j = 0; j < _LLR1.Count - i - 1; j++) {
                NbrRecoRelation r1 = _LLR1[i][j];
                NbrRecoRelation r2 = _LLR2[i][j];
                if (r1.m_Ignore == false && r2 != null)
                    res *= r1.GetCompCoef(r2);
            }
        }
        return res;
    }

    /// <summary>
    /// Called with the detected loops, so a combination qualifies only when it uses as many loop
    /// IDs as loops were detected.
    /// </summary>
    private bool HasSameLoopNb(List<NbrRecoStrokeLoop> _LStrokeModel, GlobalHypot _GHypot)
    {
        return (_GHypot.m_LGHLoopID.Count == _LStrokeModel.Count);
    }

    /// <summary>
    /// Share of the drawn path length covered by the combination's positive features. The point
    /// loop reads m_Used flags it never sets itself, so it depends on the Validate calls above, and
    /// it resets every flag it reads, leaving all points cleared for the next measure.
    /// </summary>
    private float ComputePercentLetterUsedByPnt(GlobalHypot GH) {
        //prior computation
        for (int i = 0; i < GH.m_LGHLineID.Count; i++)
            m_LLine[GH.m_LGHLineID[i]].Validate();

        for (int i = 0; i < GH.m_LGHCurveID.Count; i++)
            m_LCurve[GH.m_LGHCurveID[i]].Validate();

        for (int i = 0; i < GH.m_LGHLoopID.Count; i++)
            m_LLoop[GH.m_LGHLoopID[i]].Validate();
        //Compute
        float result = 0;
        float pathLength = 0;
        bool lowerPntIsValidated = false;
        bool upperPntIsValidated = false;
        for (int f = 0; f < m_LLPnt.Count; f++) {
            List<NbrRecoPnt> stroke = m_LLPnt[f];
            if (stroke.Count > 0) {
                NbrRecoPnt lowerPnt = stroke[0];
                NbrRecoPnt upperPnt = lowerPnt;
                lowerPntIsValidated = (upperPnt.m_Used);
                for (int n = 1; n < stroke.Count; n++) {
                    upperPnt = stroke[n];
                    upperPntIsValidated = upperPnt.m_Used;
                    // A segment counts only when both its endpoints are used. Example: points
                    // (0,0) used, (1,0) used, (2,0) unused give 1 covered out of 2, so 0.5.
                    if (lowerPntIsValidated && upperPntIsValidated) {
                        result += Vector2.Distance(lowerPnt, upperPnt);
                    }
                    pathLength += Vector2.Distance(lowerPnt, upperPnt);
                    lowerPnt.m_Used = false;
                    lowerPntIsValidated = upperPntIsValidated;
                    lowerPnt = upperPnt;
                }
                // Clears the last point, which the loop only reaches as upperPnt; for a one-point
                // stroke it is the only point.
                upperPnt.m_Used = false;
            }
        }
        return result / pathLength;
    }
    /// <summary>
    /// Same path coverage measure as ComputePercentLetterUsedByPnt, but over features matched by
    /// negated strokes; both start from cleared flags only because each resets every flag it reads.
    /// </summary>
    private float ComputeNegativePercent(GlobalHypot GH) {
        //prior computation
        for (int i = 0; i < GH.m_LGHNegLineID.Count; i++)
            m_LLine[GH.m_LGHNegLineID[i]].Validate();

        for (int i = 0; i < GH.m_LGHNegCurveID.Count; i++)
            m_LCurve[GH.m_LGHNegCurveID[i]].Validate();
        //Compute
        float result = 0;
        float pathLength = 0;
        bool lowerPntIsValidated = false;
        bool upperPntIsValidated = false;
        for (int f = 0; f < m_LLPnt.Count; f++) {
            List<NbrRecoPnt> stroke = m_LLPnt[f];
            if (stroke.Count > 0) {
                NbrRecoPnt lowerPnt = stroke[0];
                NbrRecoPnt upperPnt = lowerPnt;
                lowerPntIsValidated = (upperPnt.m_Used);
                for (int n = 1; n < stroke.Count; n++) {
                    upperPnt = stroke[n];
                    upperPntIsValidated = upperPnt.m_Used;
                    if (lowerPntIsValidated && upperPntIsValidated) {
                        result += Vector2.Distance(lowerPnt, upperPnt);
                    }
                    pathLength += Vector2.Distance(lowerPnt, upperPnt);
                    lowerPnt.m_Used = false;
                    lowerPntIsValidated = upperPntIsValidated;
                    lowerPnt = upperPnt;
                }
                upperPnt.m_Used = false;
            }
        }
        return result * NbrRecoOneModel.c_NegativeFeatureAttenuationFactor / pathLength;
    }

    /// <summary>
    /// Returns -1 when no combination survives; otherwise the best score among combinations with
    /// the right loop count, or 0 if none scores above 0. A score is the lower of path coverage and
    /// relation coefficient, minus negative coverage: 0.8, 0.6 and 0.1 give 0.5.
    /// </summary>
    public float ComputeRecognition(bool _Verbose = false) {
        m_Verbose = _Verbose;
        m_LLHypot = ComputeAllHypotForEachFeature();
        // The first model stroke's candidates seed the combinations, so the model needs at least
        // one stroke.
        List<GlobalHypot> LGH = StartGlobalHypot(m_LLHypot[0]);
        for (int i = 1; i < m_LLHypot.Count; i++) {
            AddToGlobalHypot(ref LGH, m_LLHypot[i]);
        }
        if (LGH.Count == 0) return -1;
        NbrRecoRelationFunc _RelFunc = new NbrRecoRelationFunc();
        // 0.2 times m_Scale, which is 0.4 at a scale of 2.
        _RelFunc.SetDistEquality(0.2f * m_Scale);
        // Chercher le meilleur LGH
        float maxReco = 0;
        for (int i = 0; i < LGH.Count; i++) {
            List<NbrRecoStrokeBase> tmpLStrokeCurves = CreateLStrokeFromGlobalHypot_LL(LGH[i]);
            List<List<NbrRecoRelation>> tmpLLRelationModel = _RelFunc.ComputeStrokeRelation(tmpLStrokeCurves);
            float tmpCompCoef = this.GetLinkCompCoef_LL(m_Model.m_LLStrokeLink, tmpLLRelationModel);
            bool hasSameLoopNb = HasSameLoopNb(m_LLoop, LGH[i]);
            // This call and the next both validate features and clear all point flags, so each
            // combination is measured from scratch.
            float percentOfPntIsUsedbyLetter = this.ComputePercentLetterUsedByPnt(LGH[i]);
            float negativePercent = ComputeNegativePercent(LGH[i]);
            float tmpReco = Mathf.Min(percentOfPntIsUsedbyLetter,tmpCompCoef) - negativePercent;
            if (hasSameLoopNb && tmpReco > maxReco) {
                maxReco = tmpReco;
                m_MaxHypothesisOfLastReco = LGH[i];
            }
        }
        return maxReco;
    }

    public GlobalHypot MaxHypothesisOfLastReco {
        get { return m_MaxHypothesisOfLastReco; }
    }
    public NbrRecoLetterPto Model {
        get { return m_Model; }
    }
    public List<NbrRecoStrokeLine> LLine {
        get { return m_LLine; }
    }
    public List<NbrRecoStrokeCurve> LCurve {
        get { return m_LCurve; }
    }
    public List<NbrRecoStrokeLoop> LLoop {
        get { return m_LLoop; }
    }
    public List<List<Hypot>> LLHypot {
        get { return m_LLHypot; }
    }
}
