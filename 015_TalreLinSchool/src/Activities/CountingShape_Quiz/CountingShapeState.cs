/*
 * State machine for a CountingShape round, advanced by the game calling Update. PresentQuestion
 * eases the number to count in over 0.7 s, then moves to WaitAnswer. StartStateCountAnswer works
 * only in WaitAnswer; it starts the CountingShapeShowError animation and enters CountAnswerYes or
 * CountAnswerError. Those states wait for the animation, then report 1 or 0 through NextAnswer,
 * with the success path playing the end feedback first. The constructor looks up the scene object
 * "Resolution", so that object must exist when this is created.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeState
    {
        private State m_State;
        private CountingShapeGame m_CountingShapeGame;
        private float m_StartTime;
        private int m_NbBouncedObject;
        private int m_ExpectedAnswer;
        private int m_ChildAnswer;
        private bool m_HasSaidYeah;
        private CountingShapeShowError m_CountingShapeShowError = new CountingShapeShowError();

        public CountingShapeState(CountingShapeGame _Master)
        {
            m_CountingShapeGame = _Master;
            m_CountingShapeShowError.Init(m_CountingShapeGame, GameObject.Find("Resolution"));
        }

        public enum State
        {
            StartGame = 0,
            PresentQuestion,
            WaitAnswer,
            CountAnswerYes,
            CountAnswerError,
            EndOfGame
        }

        /// <summary>
        /// Every state change resets the timer, the bounce counter and the success-feedback flag.
        /// </summary>
        public void StartState(State _whichState)
        {
            m_StartTime = Time.time;
            m_State = _whichState;
            m_NbBouncedObject = 0;
            m_HasSaidYeah = false;
        }

        public bool Update()
        {
            if (m_State == State.PresentQuestion) UpdatePresentQuestion();
            if (m_State == State.CountAnswerError) UpdateCountAnswerError();
            if (m_State == State.CountAnswerYes) UpdateCountAnswerYes();

            m_CountingShapeShowError.Update();
            return true;
        }

        public void StartStateCountAnswer(int _ExpectedAnswer, int _ChildAnswer)
        {
            // Answers that arrive while a question is being presented or checked are ignored.
            if (m_State != State.WaitAnswer) return;

            NbrSoundMgr.PlayNumber(_ChildAnswer);

            m_ExpectedAnswer = _ExpectedAnswer;
            m_ChildAnswer = _ChildAnswer;

            if (_ExpectedAnswer == _ChildAnswer)
            {
                m_CountingShapeShowError.StartStateShowBar(_ChildAnswer, _ExpectedAnswer);
                StartState(State.CountAnswerYes);
            }
            else
            {
                m_CountingShapeShowError.StartStateShowBar(_ChildAnswer, _ExpectedAnswer);
                StartState(State.CountAnswerError);
            }
        }

        public bool UpdateCountAnswerError()
        {
            if (m_CountingShapeShowError.IsFinished())
            {
                m_CountingShapeGame.NextAnswer(0);
                return false;
            }
            return true;
        }

        public bool UpdateCountAnswerYes()
        {
            if (m_CountingShapeShowError.IsFinished())
            {
                // m_HasSaidYeah makes Play fire only once; NextAnswer(1) is called only after the
                // feedback reports it has finished.
                if (!m_HasSaidYeah)
                {
                    m_HasSaidYeah = true;
                    m_CountingShapeGame.m_AnimEnd.Play();
                }

                if (m_HasSaidYeah && m_CountingShapeGame.m_AnimEnd.HasFinished())
                {
                    m_CountingShapeGame.NextAnswer(1);
                    return false;
                }

                return false;
            }

            return true;
        }

        public void BounceObjects(int HowMuch, float Delay)
        {
            // The index grows by HowMuch every Delay seconds. Example: Delay 1, HowMuch 2 and 1.6
            // s elapsed give 3. Each call bounces at most one object, so a late frame catches up
            // over later frames.
            int tmpCurrentBouncing = Mathf.FloorToInt((Time.time - m_StartTime) / Delay * HowMuch);
            if (tmpCurrentBouncing >= m_NbBouncedObject)
            {
                if (tmpCurrentBouncing < m_ChildAnswer || tmpCurrentBouncing < m_ExpectedAnswer)
                {
                    // Example: child 3 and expected 5 make objects 0-2 matches and objects 3-4
                    // mismatches.
                    bool IsMatch = m_NbBouncedObject < m_ChildAnswer && m_NbBouncedObject < m_ExpectedAnswer;

                    if (IsMatch) SoundMgr.PlaySoundOnCam("Sounds/blok2", 0.4f, false);
                    else SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f, false);

                    m_CountingShapeGame.BounceGameObject(m_NbBouncedObject, IsMatch);
                    m_NbBouncedObject++;
                }
            }
        }

        public void StartStatePresentQuestion()
        {
            StartState(State.PresentQuestion);
            // Starts the number at full size and hides the error number.
            m_CountingShapeGame.SetSpriteToCountMovement(0f);
            m_CountingShapeGame.m_ShowNumError.gameObject.SetActive(false);
        }

        public bool UpdatePresentQuestion()
        {
            float Duration = 0.7f;
            bool IsPresentingQuestion = true;
            // The frame that ends the state passes t just above 1.
            float t = (Time.time - m_StartTime) / Duration;
            if (Time.time > m_StartTime + Duration)
            {
                StartState(State.WaitAnswer);
                IsPresentingQuestion = false;
            }

            m_CountingShapeGame.SetSpriteToCountMovement(t);

            return IsPresentingQuestion;
        }
    }
}
