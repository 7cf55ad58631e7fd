/*
 * Fades a renderer's material alpha to zero over a duration and can then destroy its GameObject.
 * The constructor sets all of this up by adding an interpolation action to this series and, when
 * deletion is requested, a delegate action as well.
 */
using System;
using UnityEngine;
using VALROVIA.Core.Math;

public class ActFadeSprite : ActionSerie
{
    Renderer m_SpriteRnd;
    float m_Duration;
    bool m_Delete;
    Ease m_Eqt;
    
    public ActFadeSprite(Renderer _sptRnd, float _duration, bool _delete = true, Ease _eqt = Ease.Linear)
    {
        {
            m_SpriteRnd = _sptRnd;
            m_Duration = _duration;
            m_Eqt = _eqt;
            m_Delete = _delete;
            // The start alpha is read once, at construction, not when the series starts.
            float fStart =  m_SpriteRnd.material.color.a;
            float fEnd = 0;
            ActionInterpolate ActInt = new ActionInterpolate(m_Eqt, fStart, fEnd, m_Duration);
            ActInt.m_UpdateValue += () =>
            {
                // Guards against the renderer being destroyed while the fade is still running.
                if (m_SpriteRnd != null)
                {
                    Color col = m_SpriteRnd.material.color;
                    col.a = ActInt.GetValue();
                    m_SpriteRnd.material.color = col;
                }
            };
            ActionDelegate ActDele = new ActionDelegate();
            ActDele.StartActionEvent += () =>
            {
                UnityEngine.Object.Destroy(m_SpriteRnd.gameObject);
            };
    
            AddAction(ActInt);
            if (m_Delete) AddAction(ActDele);
        }
    }
}
