/*
 * Runs the counting-jump quiz round on top of the shared quiz controller. ComputeConfig passes the
 * config's jump limits, platform count, value range and seed to the player, platform-generation
 * and movement systems. It also gives the platform generator the main camera's orthographic size
 * and aspect, shows the first page and switches the local state to Playing. Update then polls the
 * movement system each frame; once it reports isFinished, a short coroutine raises the player's
 * flag and reports a right answer to the base controller. A matching coroutine reports a wrong
 * answer after a delay.
 */
using TalreLin.School.Activities.CountingJump_MiniGame.Systems;
using TalreLin.School.Activities.CountingJump_MiniGame.View;
using TalreLin.School.Core.Activities.Quiz;
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame
{
    public class CountingJumpMiniGame : TalreLin.School.Core.Activities.ActivityController
    {
    }

    public class ScCountingJump_Quiz : ActivityQuizController<CountingJumpQuizConfig>
    {
        /// <summary>
        /// Starts at None, so Update does nothing until ComputeConfig has run and set Playing.
        /// </summary>
        private State state = State.None;

        private enum State
        {
            Playing,
            Won,
            Loose,
            None
        }

        [SerializeField] private PlatformGenerationHorizontalSystem platformGenerationHorizontalSystem;
        [SerializeField] private PlayerMovementHorizontalSystem playerMovementHorizontalSystem;
        [SerializeField] private PlayerSystem playerSystem;
    
        [SerializeField] private GameObject firstPage;

        protected override void Initialize()
        {
            base.Initialize();
            errorNotifier.gameObject.SetActive(false);
        }

        /// <summary>
        /// Camera.main must resolve to an orthographic camera here, because its size and aspect
        /// feed the platform layout.
        /// </summary>
        public override void ComputeConfig(CountingJumpQuizConfig config)
        {
            base.ComputeConfig(config);
            playerSystem.SetMinMaxJump(config.JumpYMin, config.JumpYMax);
            // The camera parameters are handed over before GeneratePlatforms runs with the same
            // vertical jump range.
            platformGenerationHorizontalSystem.InitParamCamera(config.JumpYMin, config.JumpYMax, Camera.main.orthographicSize, Camera.main.aspect, config.JumpXMax);
            platformGenerationHorizontalSystem.GeneratePlatforms(config.NbPlatform, config.ValueMax,config.JumpYMin, config.JumpYMax, config.RandomSeed);

            // The finished flag is reset so that Update does not treat a previous run's finish as
            // a win.
            playerMovementHorizontalSystem.isFinished = false;
            playerMovementHorizontalSystem.maxDistanceHorizontal = config.JumpXMax;

            firstPage.SetActive(true);
            errorNotifier.gameObject.SetActive(false);

            state = State.Playing;
            // The star bar's GUIAnchor component is switched off before the bar is placed at x =
            // -100.
            m_StarBar.GetComponent<GUIAnchor>().enabled = false;
            m_StarBar.transform.position = new Vector3(-100f, 0f, 0f);
        }
        
        private void Update()
        {
            switch (state)
            {
                case State.Playing:
                {
                    if (playerMovementHorizontalSystem.isFinished)
                    {
                        // State leaves Playing before OnWin is called, so the win coroutine starts
                        // only once even though Update keeps running every frame.
                        state = State.Won;
                        OnWin();
                    }
                    break;
                }
            }
        }

        private void OnLoose()
        {
            StartCoroutine(LooseAnimation());
        }
        /// <summary>
        /// Waits 1.5 s before reporting the wrong answer to the base controller.
        /// </summary>
        private IEnumerator LooseAnimation()
        {
            yield return new WaitForSeconds(1.5f);
            WrongAnswer();
            yield return null;
        }

        private void OnWin()
        {
            StartCoroutine(WinAnimation());
        }

        /// <summary>
        /// After 0.5 s the first player's flag is set, and 2 s later the right answer is reported,
        /// for 2.5 s in total.
        /// </summary>
        private IEnumerator WinAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            playerSystem.GetPlayer(0).flag = true;

            yield return new WaitForSeconds(2.0f);
            RightAnswer();
            yield return null;
        }
    }
}
