/*
 * Two actions speak a question aloud through NbrSoundMgr while the game shows a talking face, and
 * an extension turns a parsed expression into the words to say. The equation action plays a
 * sentence from a word list and blinks the face on a timer. The number action shows the face for
 * the whole playback. Both keep the play id returned at start, poll it on each update, and clear
 * the face through SoundEclairGame.ShowFace once playback stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core;
using static TalreLin.School.Activities.SoundBlitz_Quiz.SoundEclair_EquationUtil;
using valrovia.Expressions;

namespace TalreLin.School.Activities.SoundBlitz_Quiz
{
    /// <summary>
    /// Speaks a list of words as one sentence. The constructor's callback is handed to NbrSoundMgr
    /// along with the sentence; the game passes SetVerificationValue here, which takes a word
    /// index.
    /// </summary>
    public class SoundEclair_ActionSayEquation : ActionBase
    {
        private SoundEclairGame m_Game;

        private int m_IDPlay = 0;

        private List<string> m_LWordToSay;

        private Action<int> m_CallBack = null;

        private GameObject m_FaceTalk = null;

        /// <summary>
        /// La sélection de l'ampleur de la voix de l'enfant
        /// </summary>
        private NbrSoundMgr.Option m_Option = NbrSoundMgr.Option.BASE;

        private float m_StartTime = 0;

        public SoundEclair_ActionSayEquation(SoundEclairGame _Game, List<string> LWordToSay, Action<int> _CallBack, NbrSoundMgr.Option _Option, GameObject _FaceTalk)
        {
            m_Game = _Game;
            m_LWordToSay = LWordToSay;
            m_CallBack = _CallBack;
            m_Option = _Option;
            m_FaceTalk = _FaceTalk;
        }

        public override void StartAction()
        {
            base.StartAction();
            // The returned id is the only link to this playback and Update_LL polls it, so
            // StartAction must run before any update.
            m_IDPlay = NbrSoundMgr.PlayNumberSentence(m_LWordToSay, m_Option, m_CallBack);
            m_StartTime = Time.time;
        }

        public override bool Update_LL()
        {
            bool tIsPlaying = NbrSoundMgr.IsStillPlayingSentence(m_IDPlay);
            // Elapsed seconds times 3, floored, switches between even and odd every third of a
            // second, so the face blinks. For example, 0.2 s gives 0 (shown) and 0.5 s gives 1
            // (hidden).
            if (Mathf.FloorToInt((Time.time - m_StartTime) * 3f) % 2 == 0)
            {
                m_Game.ShowFace(m_FaceTalk);
            }
            else
            {
                m_Game.ShowFace(null);
            }

            // Runs after the blink step so the face is off once the sentence ends, whatever the
            // blink phase was.
            if (!tIsPlaying)
            {
                m_Game.ShowFace(null);
            }
            return tIsPlaying;
        }
    }

    public class SoundEclair_ActionSayNumber : ActionBase
    {
        private SoundEclairGame m_Game = null;

        private int m_IDPlay = 0;

        private int m_NumToSay = 0;

        private GameObject m_FaceTalk = null;

        /// <summary>
        /// La sélection de l'ampleur de la voix de l'enfant
        /// </summary>
        private NbrSoundMgr.Option m_Option = NbrSoundMgr.Option.BASE;

        public SoundEclair_ActionSayNumber(SoundEclairGame _Game, int Num, NbrSoundMgr.Option _Option, GameObject _FaceTalk)
        {
            m_Game = _Game;
            m_NumToSay = Num;
            m_Option = _Option;
            m_FaceTalk = _FaceTalk;
        }

        public override void StartAction()
        {
            base.StartAction();
            // Unlike the equation action, the face is turned on once and stays on until playback
            // stops.
            m_Game.ShowFace(m_FaceTalk);
            m_IDPlay = NbrSoundMgr.PlayNumber(m_NumToSay, m_Option);
        }

        public override bool Update_LL()
        {
            bool tIsPlaying = NbrSoundMgr.IsStillPlayingSentence(m_IDPlay);
            if (!tIsPlaying)
            {
                m_Game.ShowFace(null);
            }
            return tIsPlaying;
        }
    }

    public static class ExpressionExtensions
    {
        public static IEnumerable<string> ToSoundSentence(this Expression expression)
        {
            // Operator tokens are replaced by their spoken name from GetOperatorName, and every
            // other token keeps its text, in token order.
            return expression.ProcessTokens().Select(t => t.IsOperator() ? SoundEclair_EquationUtil.GetOperatorName(t.Text) : t.Text);
        }

    }
}
