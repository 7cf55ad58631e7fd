/*
 * Recognizes a handwritten digit from lists of drawn points by matching extracted strokes against
 * the prototype table. AnalyseLLPnt copies the strokes, rejects empty or overly tangled drawings,
 * then finds loops before lines and curves, since both of those searches take the loop list.
 * CompareShapeToModels scores prototypes with NbrRecoOneModel and writes the outcome to the public
 * result fields, which callers read after each analysis. The constructor initializes
 * NbrRecoLetterBk, and the first manager created is the one that fills NbrRecoLetterBk.Inst.
 */
using UnityEngine;

using System.Collections.Generic;

public class NbrRecoMgr
{
    private float m_LengthOfDrawing;
    private Rect m_RectOfDrawing;

    private List<NbrRecoStrokeLine> m_AllLine = new List<NbrRecoStrokeLine>();
    private List<NbrRecoStrokeCurve> m_AllCurve = new List<NbrRecoStrokeCurve>();
    private List<NbrRecoStrokeLoop> m_AllLoop = new List<NbrRecoStrokeLoop>();

    /// <summary>
    /// These expose the live lists; each analysis clears and refills them, so a caller holding a
    /// reference sees the contents change.
    /// </summary>
    public List<NbrRecoStrokeLine> DetectedLines { get { return m_AllLine; } }
    public List<NbrRecoStrokeCurve> DetectedCurves { get { return m_AllCurve; } }
    public List<NbrRecoStrokeLoop> DetectedLoops { get { return m_AllLoop; } }

    public List<List<NbrRecoPnt>> m_LLPnt = new List<List<NbrRecoPnt>>();
    public NbrRecoLetterBk m_LetterBk = new NbrRecoLetterBk();
    /// <summary>
    /// Index into NbrRecoLetterBk.Inst.m_LLetter, not the digit itself; -1 when nothing scored
    /// above the threshold. The digit is m_LLetter[index].GetNum().
    /// </summary>
    public int m_NumLetterFound = -1;
    public bool m_LetterFound = false;
    public float m_ScaleLetterFound;
    public float m_PercentLetterFound;
    public NbrRecoOneModel m_MaxHypoKRM;

    public NbrRecoMgr()
    {
        m_LetterBk.Init();
    }

    private void Clear_LL()
    {
        m_AllLine.Clear();
        m_AllCurve.Clear();
        m_LLPnt.Clear();
    }

    /// <summary>
    /// Clears the lines, curves, copied points and found index; the loop list and the other result
    /// fields keep their values until the next analysis.
    /// </summary>
    public void Reset()
    {
        Clear_LL();
        m_NumLetterFound = -1;
    }

    public void AnalyseLLPnt(List<List<Vector2>> _LLPnt, int _WhichLetter = 0, float _WhichScale = 1, int _SmoothLevel = 3)
    {
        AnalyseLLPnt(_LLPnt.ConvertAll<List<NbrRecoPnt>>(NbrRecoPnt.GetLLV2ToPnt()), _WhichLetter, _WhichScale, _SmoothLevel);
    }

    /// <summary>
    /// _WhichLetter 0 searches every prototype; a value n above 0 scores only m_LLetter[n - 1] at
    /// _WhichScale using _SmoothLevel, so 1 selects "0".
    /// </summary>
    public void AnalyseLLPnt(List<List<NbrRecoPnt>> _LLPnt, int _WhichLetter = 0, float _WhichScale = 1, int _SmoothLevel = 3)
    {
        var aFunc = new NbrRecoRelationFunc();
        aFunc.SetDistEquality(0.2f);
        m_LLPnt.Clear();
        for (var i = 0; i < _LLPnt.Count; i++)
        {
            var aLPnt = new List<NbrRecoPnt>();
            for (var j = 0; j < _LLPnt[i].Count; j++)
            {
                aLPnt.Add(_LLPnt[i][j]);
            }
            m_LLPnt.Add(aLPnt);
        }

        ComputeLength(_LLPnt);
        ComputeRect(_LLPnt);
        var aSize = Mathf.Max(m_RectOfDrawing.width, m_RectOfDrawing.height);
        // Rejects a drawing with no length, such as no points or one repeated point, or whose
        // total path exceeds ten times its larger bounding side: a 100 by 40 box allows up to
        // 1000. Of the result fields, only m_LetterFound is updated on this early return.
        if (m_LengthOfDrawing == 0 || m_LengthOfDrawing > 10 * aSize)
        {
            m_LetterFound = false;
            return;
        }

        SearchAllLoop();
        SearchAllLine();
        if (_WhichLetter == 0)
        {
            // Tries smoothing levels 1, 3 and 5 in turn and stops at the first that yields a
            // match; _SmoothLevel is not used in this branch.
            for (var _SL = 1; _SL <= 5; _SL += 2)
            {
                SearchAllCurve(_SL, m_AllLoop);
                CompareShapeToModels(_WhichLetter, _WhichScale);
                if (m_LetterFound)
                    break;
            }
        }
        else // test score on the models to compare!
        {
            SearchAllCurve(_SmoothLevel, m_AllLoop);
            CompareShapeToModels(_WhichLetter, _WhichScale);
        }
    }

    /// <summary>
    /// Sums point-to-point distances within each stroke; a stroke with one point adds nothing, and
    /// gaps between strokes are not counted.
    /// </summary>
    private void ComputeLength(List<List<NbrRecoPnt>> _LLPnt)
    {
        m_LengthOfDrawing = 0;
        for (var i = 0; i < _LLPnt.Count; i++)
        {
            var aLength = 0.0f;
            var aLPnt = _LLPnt[i];
            for (var j = 1; j < aLPnt.Count; j++)
            {
                var aDist = Vector2.Distance(aLPnt[j - 1], aLPnt[j]);
                aLength += aDist;
            }
            m_LengthOfDrawing += aLength;
        }
    }

    private void ComputeRect(List<List<NbrRecoPnt>> _LLPnt)
    {
        m_RectOfDrawing = new Rect(float.MaxValue, float.MaxValue, 0, 0);
        var aMaxX = float.MinValue;
        var aMaxY = float.MinValue;
        for (var i = 0; i < _LLPnt.Count; i++)
        {
            for (var j = 0; j < _LLPnt[i].Count; j++)
            {
                var aPnt = (Vector2)_LLPnt[i][j];
                if (aPnt.x < m_RectOfDrawing.x)
                    m_RectOfDrawing.x = aPnt.x;
                if (aPnt.y < m_RectOfDrawing.y)
                    m_RectOfDrawing.y = aPnt.y;
                if (aPnt.x > aMaxX)
                    aMaxX = aPnt.x;
                if (aPnt.y > aMaxY)
                    aMaxY = aPnt.y;
            }
        }
        m_RectOfDrawing.width = aMaxX - m_RectOfDrawing.x;
        m_RectOfDrawing.height = aMaxY - m_RectOfDrawing.y;
    }

    private void SearchAllLine()
    {
        m_AllLine.Clear();
        for (var i = 0; i < m_LLPnt.Count; i++)
        {
            // Largest distance between any two points of this stroke, handed to FindLines together
            // with the loops already found.
            var aBiggestDist = GetBiggestSegmentDist_LL(m_LLPnt[i]);
            var aLLine = NbrRecoStrokeLine.FindLines(m_LLPnt[i], aBiggestDist, m_AllLoop);
            m_AllLine.AddRange(aLLine);
        }
    }

    private void SearchAllLoop()
    {
        m_AllLoop.Clear();
        var aLLoop = NbrRecoStrokeLoop2D.FindAllLoop(m_LLPnt);
        m_AllLoop.AddRange(aLLoop);
    }

    /// <summary>
    /// Keeps both end points and puts midpoints of neighbouring points between them. With _AddPnt
    /// every pair is used, so 5 points become 6; without it the first and last pairs are skipped,
    /// so those 6 points become 5 again.
    /// </summary>
    private List<NbrRecoPnt> SmoothLPnt_LL(List<NbrRecoPnt> _LPnt, bool _AddPnt)
    {
        var aLPnt = new List<NbrRecoPnt>();
        aLPnt.Add(_LPnt[0]);
        var aFirstIndex = 1;
        var aLastIndex = _LPnt.Count;
        if (!_AddPnt)
        {
            aFirstIndex += 1;
            aLastIndex -= 1;
        }
        for (var j = aFirstIndex; j < aLastIndex; j++)
        {
            var aNewPnt = (NbrRecoPnt)(((Vector2)_LPnt[j - 1] + (Vector2)_LPnt[j]) * 0.5f);
            aLPnt.Add(aNewPnt);
        }
        aLPnt.Add(_LPnt[_LPnt.Count - 1]);
        return aLPnt;
    }

    /// <summary>
    /// Keeps only points farther than NbrRecoRelationFunc.m_DistSame from every point of every
    /// loop, so curve search sees the drawing with its loops cut out; points before and after a
    /// loop end up adjacent in one list.
    /// </summary>
    private List<NbrRecoPnt> GetLPntRemovingLoops_LL(List<NbrRecoPnt> _LPnt, List<NbrRecoStrokeLoop> LLoop)
    {
        var aLPnt = new List<NbrRecoPnt>();

        for (var i = 0; i < _LPnt.Count; i++)
        {
            var aPnt = _LPnt[i];
            var aNotInLoop = true;
            for (var j = 0; j < LLoop.Count && aNotInLoop; j++)
            {
                var aLoop = LLoop[j];
                for (var k = 0; k < aLoop.m_LPnt.Count; k++)
                {
                    if (Vector2.Distance(aPnt, aLoop.m_LPnt[k]) < NbrRecoRelationFunc.m_DistSame)
                    {
                        aNotInLoop = false;
                    }
                }
            }
            if (aNotInLoop)
            {
                aLPnt.Add(aPnt);
            }
        }
        return aLPnt;
    }

    private void SearchAllCurve(int _SmoothLevel, List<NbrRecoStrokeLoop> LLoop)
    {
        m_AllCurve.Clear();

        for (var i = 0; i < m_LLPnt.Count; i++)
        {
            var aLPnt = GetLPntRemovingLoops_LL(m_LLPnt[i], LLoop);
            // Needs at least three points left after loop removal; shorter remainders produce no
            // curves for that stroke.
            if (aLPnt.Count > 2)
            {
                var aLPnt2 = new List<NbrRecoPnt>();
                // Passes alternate between adding and removing one point, so the final list has as
                // many points as aLPnt: level 1 runs two passes, level 3 six, level 5 ten.
                // FindCurves receives both the smoothed and the unsmoothed points.
                var aLPnt1 = SmoothLPnt_LL(aLPnt, true);
                for (var j = 0; j < _SmoothLevel - 1; j++)
                {
                    aLPnt2 = SmoothLPnt_LL(aLPnt1, false);
                    aLPnt1 = SmoothLPnt_LL(aLPnt2, true);
                }
                aLPnt2 = SmoothLPnt_LL(aLPnt1, false);

                var aLCurve = NbrRecoStrokeCurve.FindCurves(aLPnt2, aLPnt);
                m_AllCurve.AddRange(aLCurve);
            }
        }
    }

    private float GetBiggestSegmentDist_LL(List<NbrRecoPnt> _LPnt)
    {
        var aDist = 0.0f;
        for (var i = 0; i < _LPnt.Count - 1; i++)
        {
            for (var j = i + 1; j < _LPnt.Count; j++)
            {
                var aD = Vector2.Distance(_LPnt[i], _LPnt[j]);
                if (aD > aDist)
                    aDist = aD;
            }
        }
        return aDist;
    }

    private void CompareShapeToModels(int _WhichLetter = 0, float _WhichScale = 1)
    {
        var aRatio = 0.75f; // seuil du pourcentage de reconnaissance. doit etre superieur a 75%.
        m_NumLetterFound = -1;
        m_ScaleLetterFound = -1;
        m_MaxHypoKRM = null;
        //test all the base registered.
        if (_WhichLetter == 0)
        {
            for (var i = 0; i < NbrRecoLetterBk.Inst.m_LLetter.Count; i++)
            {
                // Tries scales 0.5, 0.7 and so on up to 1.9, eight sizes per prototype. The strict
                // comparison raises aRatio to the best score so far, so a later candidate must
                // beat it, and ties keep the earlier prototype or scale: 0.80 followed by 0.80
                // keeps the first.
                for (var _Size = 0.5f; _Size <= 2.0f; _Size += 0.2f)
                {
                    var aHypoKRM = new NbrRecoOneModel(NbrRecoLetterBk.Inst.m_LLetter[i], m_AllLine, m_AllCurve, m_AllLoop, m_LLPnt, _Size);
                    var aPercentRecognition = aHypoKRM.ComputeRecognition(false);
                    if (aPercentRecognition > aRatio)
                    {
                        aRatio = aPercentRecognition;

                        m_NumLetterFound = i;
                        m_ScaleLetterFound = _Size;
                        m_PercentLetterFound = aRatio;
                        m_MaxHypoKRM = aHypoKRM;
                    }
                }
            }
        }
        else // test score on the models to compare!
        {
            // Scores one prototype with the detailed flag set and logs the detected line end
            // points; the result counts as found whatever the score, and m_MaxHypoKRM stays null.
            var aHypoKRM = new NbrRecoOneModel(NbrRecoLetterBk.Inst.m_LLetter[_WhichLetter - 1], m_AllLine, m_AllCurve, m_AllLoop, m_LLPnt, _WhichScale);
            var aStrAllLine = "AllLine ";
            for (var pp = 0; pp < m_AllLine.Count; pp++)
            {
                aStrAllLine += " : " + m_AllLine[pp].m_P1.ToString() + m_AllLine[pp].m_P2.ToString();
            }
            Debug.Log(aStrAllLine);

            aRatio = aHypoKRM.ComputeRecognition(true);
            m_NumLetterFound = _WhichLetter - 1;
            m_ScaleLetterFound = _WhichScale;
            m_PercentLetterFound = aRatio;
        }
        if (m_NumLetterFound == -1)
        {
            m_LetterFound = false;
            return;
        }
        m_LetterFound = true;
    }
}
