/*
 * Draws letterbox bars: two black rectangles at the top and bottom of the screen that grow to one
 * eighth of the screen height, stay while visible, and shrink back once StartDisappearing is
 * called. StartAction begins the Appearing phase, Update_LL advances the height from the
 * fixed-time clock and recomputes both rectangles, and OnGUI paints them with the loaded texture
 * tinted black. The action ends only after the disappearing phase completes.
 */
using UnityEngine;

public class ActionFakeCinemaScreen : ActionBase
{
    public enum State
    {
        Invisible,
        Appearing,
        Visible,
        Disappearing
    }

    public State m_State;
    public float m_StartTime;

    public float m_BlackRectHeight;

    public float m_BlackRectHeightFinal;

    public Rect m_RectTop;

    public Rect m_RectBottom;

    public float m_ApparitionLength = 1.0f;

    public Texture2D m_Tex;

    public ActionFakeCinemaScreen() : base()
    {
        m_Tex = Resources.Load("Images/Fx/white64") as Texture2D;
    }

    public override void StartAction()
    {
        m_StartTime = Time.fixedTime;
        m_State = State.Appearing;
        m_BlackRectHeight = 0;
        // Integer division: a 1085-pixel-high screen gives 135 rather than 135.625.
        m_BlackRectHeightFinal = Screen.height / 8;
        ComputeRect();
    }

    public void StartDisappearing()
    {
        m_StartTime = Time.fixedTime;
        m_State = State.Disappearing;
    }

    public override bool Update_LL()
    {
        switch (m_State)
        {
            case State.Appearing:
                // Linear growth: with the default 1 second length and a 135-pixel target, 0.5 s in
                // gives 67.5 pixels, and the check below clamps any overshoot.
                m_BlackRectHeight = (Time.fixedTime - m_StartTime) * m_BlackRectHeightFinal / m_ApparitionLength;
                if (Time.fixedTime > m_StartTime + m_ApparitionLength)
                {
                    m_State = State.Visible;
                    m_BlackRectHeight = m_BlackRectHeightFinal;
                }
                break;
            case State.Disappearing:
                m_BlackRectHeight = m_BlackRectHeightFinal -
                                    ((Time.fixedTime - m_StartTime) * m_BlackRectHeightFinal / m_ApparitionLength);
                // Only this branch returns false, so while Visible the action keeps running until
                // StartDisappearing is called.
                if (Time.fixedTime > m_StartTime + m_ApparitionLength)
                {
                    m_State = State.Invisible;
                    m_BlackRectHeight = 0;
                    ComputeRect();
                    return false;
                }
                break;
        }

        ComputeRect();

        return true;
    }

    public void ComputeRect()
    {
        m_RectTop.x = 0;
        m_RectTop.y = 0;
        m_RectTop.width = Screen.width;
        m_RectTop.height = m_BlackRectHeight;

        m_RectBottom.x = 0;
        m_RectBottom.y = Screen.height - m_BlackRectHeight;
        m_RectBottom.width = Screen.width;
        m_RectBottom.height = m_BlackRectHeight;
    }

    public override void OnGUI()
    {
        if (m_State != State.Invisible)
        {
            Color previousColor = GUI.color;
            GUI.color = Color.black;
            GUI.DrawTexture(m_RectTop, m_Tex);
            GUI.DrawTexture(m_RectBottom, m_Tex);
            GUI.color = previousColor;
        }
    }
}
