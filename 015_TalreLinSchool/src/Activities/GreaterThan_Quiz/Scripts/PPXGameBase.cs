/*
 * Base class for the games GreaterThanGame starts and stops, built on the quiz controller.
 * StartPPXGame clears queued actions, marks the game running and calls StartInternal. StopPPXGame
 * clears the running flag and the actions. Each UpdateInternal runs the base update, then the
 * UpdateGame hook only while the game is running, then ticks actionManager.
 */
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class PPXGameBase : ActivityQuizController<GreaterThanQuizConfig>
    {
        public AudioClip m_Consigne;
        
        public GreaterThanGame m_PPXGame;
        public bool m_GameIsRunning;

        /// <summary>
        /// Replaces the base Start without calling it; the quiz itself is started through
        /// StartPPXGame.
        /// </summary>
        protected override void Start()
        {
            firstUp = false;
            InitializeTimeTracking();
        }
        
        protected override void UpdateInternal()
        {
            base.UpdateInternal();
            
            if (m_GameIsRunning)
            {
                UpdateGame();
            };

            actionManager.Update();
        }
        
        protected virtual void UpdateGame()
        {
        }

        public virtual void StartPPXGame()
        {
            m_GameIsRunning = true;
            actionManager.Clear();
            
            StartInternal();
        }

        public virtual void StopPPXGame()
        {
            m_GameIsRunning = false;
            actionManager.Clear();
        }
    }
}
