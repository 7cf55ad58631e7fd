/*
 * Keeps a list of PPXGameBase games and switches which one runs: Start runs the first entry, and
 * SetCurrentGame stops the current game before starting the new one. Its own ActionMgr is started
 * in Awake and ticked every Update. In the editor only, S and P restart the first game and M
 * switches to the second, which needs at least two entries.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.SignGLE;
using TalreLin.School.Core.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.GreaterThan_Quiz.Scripts
{
    public class GreaterThanGame : MonoBehaviour
    {
        private ActionMgr m_ActMgr = new ActionMgr();
        
        public PacPixMgr m_PPXMgr;
        public PPXGameBase m_CurrentGame;

        public List<PPXGameBase> m_LGame = new List<PPXGameBase>();

        private int m_CurrentGameIdx;

        public bool m_KillPacPixBeforeBeat = true;

        void Awake()
        {
            m_ActMgr.Start();
        }

        // Use this for initialization
        private void Start()
        {
            Init();
        }

        private void Init()
        {
            SetCurrentGame(m_LGame[0]);
        }

        private void Update()
        {
            m_ActMgr.Update();

            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.S))
                {
                    Init();
                }

                if (Input.GetKeyDown(KeyCode.P))
                {
                    SetCurrentGame(m_LGame[0]);
                }

                if (Input.GetKeyDown(KeyCode.M))
                {
                    SetCurrentGame(m_LGame[1]);
                }
            }
        }

        /// <summary>
        /// Copies m_KillPacPixBeforeBeat onto PPXGameGLE games before StartPPXGame, so the game has
        /// the setting when it starts. Other PPXGameBase types skip this step.
        /// </summary>
        public void SetCurrentGame(PPXGameBase _ppx)
        {
            if (m_CurrentGame != null)
            {
                m_CurrentGame.StopPPXGame();
            }

            m_CurrentGame = _ppx;

            if (m_CurrentGame is PPXGameGLE)
            {
                (m_CurrentGame as PPXGameGLE).m_KillPacPixBeforeBeat = m_KillPacPixBeforeBeat;
            }

            m_CurrentGame.StartPPXGame();
        }

        /// <summary>
        /// m_CurrentGameIdx starts at 0, so the first call switches to m_LGame[1]. Moving past the
        /// last entry throws ArgumentOutOfRangeException from the List indexer.
        /// </summary>
        public void NextGame()
        {
            ++m_CurrentGameIdx;
            SetCurrentGame(m_LGame[m_CurrentGameIdx]);
        }
    }
}
