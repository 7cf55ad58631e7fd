/*
 * Steps one counting question through presentation and answer checking for the counting-shape
 * game. StartStatePresentQuestion animates the sprite to count for 0.7 s and then waits for an
 * answer. StartStateCountAnswer starts the shared correction sequence in CountingShape2ShowError.
 * When that sequence finishes, the game's NextAnswer receives 1 after the end animation for a
 * right answer, or 0 straight away for a wrong one. Update must be called every frame and also
 * drives the correction sequence.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape2_Quiz
{
    public class CountingShape2State
    {
        private readonly CountingShape2ShowError m_CountingShape2ShowError = new CountingShape2ShowError();

        private readonly CountingShape2Game m_CountingShape2Game;

        private State m_State;
        private float m_StartTime;
        private int m_NbBouncedObject;
        private int m_ExpectedAnswer;
        private int m_ChildAnswer;

        private bool m_HasSaidYeah;

        public enum State
        {
            StartGame,
            PresentQuestion,
            WaitAnswer,
            CountAnswerYes,
            CountAnswerError,
            EndOfGame,
        };

        public CountingShape2State( CountingShape2Game _Master)
        {
            m_CountingShape2Game = _Master;
            // A GameObject named Resolution must exist in the scene when this object is
            // constructed, because the correction sequence looks up its boxes under it.
            m_CountingShape2ShowError.Init(m_CountingShape2Game, GameObject.Find("Resolution"));
        }
        
        /// <summary>
        /// Every state change restarts the timer and the bounce count used by BounceObjects.
        /// </summary>
        public void StartState(State _whichState)
        {
            m_StartTime = Time.time;
            m_State = _whichState;
            m_NbBouncedObject = 0;
        }

        /// <summary>
        /// Always returns true. The correction sequence is updated after the state checks, whatever
        /// the current state.
        /// </summary>
        public bool Update()
        {
            if (m_State == State.PresentQuestion)
                UpdatePresentQuestion();

            if (m_State == State.CountAnswerYes)
                UpdateCountAnswerYes();

            if (m_State == State.CountAnswerError)
                UpdateCountAnswerError();
            
            m_CountingShape2ShowError.Update();
            return true;
        }

        public bool IsShowingQuestion()
        {
            return m_State == State.PresentQuestion;
        }

        /// <summary>
        /// Both branches run the same box sequence. Only the follow-up state differs, which decides
        /// whether the success animation plays.
        /// </summary>
        public void StartStateCountAnswer( int _ExpectedAnswer, int _ChildAnswer)
        {
            m_ExpectedAnswer = _ExpectedAnswer;
            m_ChildAnswer = _ChildAnswer;
            
            if( _ExpectedAnswer == _ChildAnswer )
            {
                m_HasSaidYeah = false;
                m_CountingShape2ShowError.StartStateShowBar(_ChildAnswer, _ExpectedAnswer );
                StartState(State.CountAnswerYes);
            }
            else
            {
                m_CountingShape2ShowError.StartStateShowBar(_ChildAnswer, _ExpectedAnswer);
                StartState(State.CountAnswerError);
            }
        }

        /// <summary>
        /// Returns false on the frames where NextAnswer(0) is called and true while the sequence is
        /// still running.
        /// </summary>
        public bool UpdateCountAnswerError()
        {
            if( m_CountingShape2ShowError.IsFinished())
            {
                m_CountingShape2Game.NextAnswer(0);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Bounces at most one object per call, spread evenly so that HowMuch objects go off within
        /// Delay seconds. With HowMuch 10 and Delay 2 s, object 0 goes at once and one more follows
        /// every 0.2 s.
        /// </summary>
        public void BounceObjects( int HowMuch, float Delay )
        {
            // Launch the GameObject bounce
            if (Mathf.FloorToInt( (Time.time-m_StartTime) / Delay * HowMuch ) >= m_NbBouncedObject)
            {
                // Stops once the count has passed both the child's answer and the expected answer.
                if (m_NbBouncedObject >= m_ChildAnswer && m_NbBouncedObject >= m_ExpectedAnswer)
                {
                    return;
                }

                // With a child answer of 3 and an expected answer of 5, objects 0–2 are flagged
                // inner only, and objects 3 and 4 are flagged outer only.
                bool BoiteExterieur = m_NbBouncedObject >= m_ChildAnswer || !(m_NbBouncedObject < m_ExpectedAnswer);
                bool BoiteInterieur = m_NbBouncedObject < m_ChildAnswer;

                m_CountingShape2Game.BounceGameObject(m_NbBouncedObject, BoiteInterieur, BoiteExterieur);
                ++m_NbBouncedObject;
            }
        }

        /// <summary>
        /// The end animation starts once, on the first frame the sequence is finished, and
        /// NextAnswer(1) waits until that animation reports it has finished.
        /// </summary>
        public bool UpdateCountAnswerYes()
        {
            if (m_CountingShape2ShowError.IsFinished())
            {
                if (!m_HasSaidYeah)
                {
                    m_HasSaidYeah = true;
                    m_CountingShape2Game.m_AnimEnd.Play();
                }

                if (m_HasSaidYeah && m_CountingShape2Game.m_AnimEnd.HasFinished())
                {
                    m_CountingShape2Game.NextAnswer(1);
                    return false;
                }
            }
            return true;
        }

        public void StartStatePresentQuestion()
        {
            StartState(State.PresentQuestion);
            m_CountingShape2Game.SetSpriteToCountMovement(0.0f);

            m_CountingShape2Game.m_ShowNumError.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// The ratio is computed before the state switch, so the last call passes a value at or
        /// just above 1; for example 0.72 s gives about 1.03. The method returns false on that
        /// frame.
        /// </summary>
        public bool UpdatePresentQuestion()
        {
            float l_MovingDuration = 0.7f;
            bool l_Moving = true;
            float l_Ratio = (Time.time - m_StartTime) / l_MovingDuration;

            if (Time.time > m_StartTime + l_MovingDuration)
            {
                StartState(State.WaitAnswer);
                l_Moving = false;

                // The number is spoken only for plain counting questions; equation questions skip
                // it.
                if (m_CountingShape2Game.m_CurrentQuestionIsEquation == false)
                {
                    NbrSoundMgr.PlayNumber(m_CountingShape2Game.m_CurrentQuestion);
                }
            }

            m_CountingShape2Game.SetSpriteToCountMovement(l_Ratio);
            return l_Moving;
        }
    }
}
