/*
 * Draws a text label with IMGUI for a fixed time, optionally revealing it letter by letter and
 * moving or fading it between keyframes. Every constructor goes through Create, which sets the
 * text and builds exactly two keyframes: the start at time 0 and the end at the duration. Some
 * constructors then replace the end keyframe or set alphas. Update_LL interpolates position and
 * alpha from the keyframes, and OnGUI draws the label centred on that position until the duration
 * has passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionShowText : ActionBase
{
    public List<PosTarget> m_LPosTarget = new List<PosTarget>();
    public string m_Text;

    public bool m_UseTextMgr = true;
    public Vector2 m_Pos;
    public Color m_TextColor;
    public float m_Alpha;
    public bool m_LetterByLetter = true;
    public float m_NbLetterPerSec = 30f;
    public float m_HowLong;
    public string m_StyleName = "Basic";

    public float m_StartTime;
    public float m_TexteAlpha;
    public TextAnchor m_Anchor = TextAnchor.MiddleCenter;
    public int m_SkinSize;
    /// <summary>
    /// Size of the label box; OnGUI centres this box on m_Pos, and the Rect constructor overrides
    /// it.
    /// </summary>
    float m_Width = 500f;
    float m_Height = 300f;

    public ActionShowText(Vector2 _Pos, int _SkinSize, string _Text, float _HowLong, string _StyleName = "Basic")
    {
        Create(_Pos, _SkinSize, _Text, _HowLong, Color.clear);
        m_StyleName = _StyleName;
    }

    public ActionShowText(Vector2 _Pos, int _SkinSize, string _Text, float _HowLong, Color _TextColor, bool _LetterByLetter = true, string _StyleName = "Basic")
    {
        Create(_Pos, _SkinSize, _Text, _HowLong, _TextColor);
        m_LetterByLetter = _LetterByLetter;
        m_StyleName = _StyleName;
    }

    public ActionShowText(Vector2 _StartPos, Vector2 _EndPos, int _SkinSize, string _Text, float _HowLong, string _StyleName = "Basic")
	{
        Create(_StartPos, _SkinSize, _Text, _HowLong, Color.clear);

        PosTarget P = new PosTarget(_EndPos, _HowLong, 1f);
        // Replaces the end keyframe made by Create, so the text slides from the start position to
        // _EndPos over the duration.
        m_LPosTarget[1] = P;
        m_StyleName = _StyleName;
    }

    public ActionShowText(Vector2 _Pos, int _SkinSize, float _StartAlpha, float _EndAlpha, string _Text, float _HowLong, string _StyleName = "Basic")
	{
        Create(_Pos, _SkinSize, _Text, _HowLong, Color.clear);

        // The keyframe alphas drive the fade; m_Alpha is seeded too, so a draw before the first
        // update already uses the start alpha.
        m_LPosTarget[0].m_Alpha = _StartAlpha;
        m_Alpha = _StartAlpha;
        m_LPosTarget[1].m_Alpha = _EndAlpha;
        m_StyleName = _StyleName;
    }

    public ActionShowText(Rect _Rect, int _SkinSize, string _Text, float _HowLong, Color _TextColor, bool _LetterByLetter = true, string _StyleName = "Basic")
    {
        Vector2 _Pos = new Vector2(_Rect.x, _Rect.y);
        // The rect's x and y become the label centre, not its top-left corner, because OnGUI
        // subtracts half the width and height.
        m_Width = _Rect.width;
        m_Height = _Rect.height;
        Create(_Pos, _SkinSize, _Text, _HowLong, _TextColor);
        m_LetterByLetter = _LetterByLetter;
        m_StyleName = _StyleName;
    }

    void Create(Vector2 _Pos, int _SkinSize, string _Text, float _HowLong, Color _TextColor)
    {
        m_Pos = _Pos;
        m_Alpha = 1f;

        m_Text = _Text;
        m_HowLong = _HowLong;
        m_TextColor = _TextColor;
        m_SkinSize = _SkinSize;

        // Clearing leaves exactly two keyframes, which ComputeInter and the constructors that
        // index entry 1 rely on.
        m_LPosTarget.Clear();
        PosTarget P = new PosTarget(_Pos, 0f, 1f);
        m_LPosTarget.Add(P);
        P = new PosTarget(_Pos, _HowLong, 1f);
        m_LPosTarget.Add(P);

    }

    public void SetStartingPos(Vector2 _P)
    {
        PosTarget P = new PosTarget(_P, 0f, 1f);
        m_LPosTarget[0] = P;
        m_Pos = _P;
    }

    /// <summary>
    /// Finds the keyframe segment holding the elapsed time and the 0..1 fraction within it. The
    /// loop keeps the last keyframe, excluding the final one, whose time is before the elapsed
    /// time, so _iSeg + 1 always exists. Example: keyframes at 0 and 2 s and 0.5 s elapsed; the
    /// loop does not run, so _iSeg = 0 and _InterT = 0.25.
    /// </summary>
    public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
    {
        float T = _T - m_StartTime;

        _iSeg = 0;
        for (int i = 1; i < m_LPosTarget.Count - 1; i++)
        {
            if (m_LPosTarget[i].m_Time < T)
                _iSeg = i;
        }

        _InterT = (T - m_LPosTarget[_iSeg].m_Time) / (m_LPosTarget[_iSeg + 1].m_Time - m_LPosTarget[_iSeg].m_Time);
        _InterT = Mathf.Clamp01(_InterT);
    }

    public void ComputePos(float _T)
    {
        int iSeg = 0;
        float InterT = 0f;
        this.ComputeInter(ref iSeg, ref InterT, _T);

        m_Pos = m_LPosTarget[iSeg].m_P * (1f - InterT) + m_LPosTarget[iSeg + 1].m_P * InterT;
        m_Alpha = m_LPosTarget[iSeg].m_Alpha * (1f - InterT) + m_LPosTarget[iSeg + 1].m_Alpha * InterT;
    }

    public override void StartAction()
    {
        m_StartTime = Time.time;
    }

    public override bool Update_LL()
    {
        float CurrentT = Time.time;

        // OnGUI applies the same test, so the label stops drawing at the moment the action reports
        // it is finished.
        if (CurrentT - m_StartTime >= m_HowLong)
            return false;
        ComputePos(CurrentT);
        return true;
    }

    public override void OnGUI()
    {
        float CurrentT = Time.time;

        if (CurrentT - m_StartTime >= m_HowLong)
            return;

        Rect R = new Rect();
        R.x = m_Pos.x - m_Width / 2f;
        R.y = m_Pos.y - m_Height / 2f;
        R.width = m_Width;
        R.height = m_Height;

        Color TextColor = GUI.color;
        // Color.clear means no explicit colour, which falls back to the current GUI colour; alpha
        // always comes from the keyframe interpolation.
        if (m_TextColor != Color.clear)
            TextColor = m_TextColor;

        TextColor.a = m_Alpha;

        // letter by letter
        string finalText = m_Text;
        if (m_LetterByLetter)
        {
            // The visible letter count grows with elapsed time: at 30 letters per second, 0.5 s
            // shows 15 characters, and once the count reaches the text length the whole string is
            // shown.
            int NbLetter = (int)(m_NbLetterPerSec * (CurrentT - m_StartTime));

            if (NbLetter >= 0 && NbLetter < finalText.Length)
                finalText = finalText.Substring(0, NbLetter);
        }

        // GUI.color is restored after drawing so that later IMGUI calls are not tinted.
        Color OldColor = GUI.color;
        GUI.color = TextColor;
        GUIStyle Style = new GUIStyle(GUI.skin.label);
        Style.alignment = m_Anchor;
        GUI.Label(R, finalText, Style);
        GUI.color = OldColor;
    }
}
