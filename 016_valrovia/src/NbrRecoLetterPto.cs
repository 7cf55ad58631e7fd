/*
 * Holds one digit prototype: its strokes with every curve placed ahead of the other strokes, their
 * summed length, and the stroke relations computed with an equality distance of 0.05.
 */
using System.Collections.Generic;

public class NbrRecoLetterPto
{
    public string m_Name;

    public List<NbrRecoStrokeBase> m_LStroke = new List<NbrRecoStrokeBase>();

    public List<List<NbrRecoRelation>> m_LLStrokeLink;

    public float m_Length;
    public bool m_IsInverted;

    public NbrRecoLetterPto(string _Name, params NbrRecoStrokeBase[] AStroke)
    {
        m_Name = _Name;
        m_IsInverted = false;
        for (var i = 0; i < AStroke.Length; i++)
            if (AStroke[i] is NbrRecoStrokeCurve)
                m_LStroke.Add(AStroke[i]);
        for (var i = 0; i < AStroke.Length; i++)
            if (!(AStroke[i] is NbrRecoStrokeCurve))
                m_LStroke.Add(AStroke[i]);
        m_Length = 0;
        foreach (var aStroke in m_LStroke)
            m_Length += aStroke.GetLength();
        var aFunc = new NbrRecoRelationFunc();
        aFunc.SetDistEquality(0.05f);
        m_LLStrokeLink = aFunc.ComputeStrokeRelation(m_LStroke);
    }

    /// <summary>
    /// Returns the first name character as a digit, so "42Inv" gives 4; an empty name gives -1, and
    /// a non-digit first character makes int.Parse throw.
    /// </summary>
    public int GetNum()
    {
        if (m_Name.Length >= 1)
        {
            return int.Parse(m_Name[0].ToString());
        }
        return -1;
    }
}
