/*
 * Runs the pancake learning mode as a quiz. Each config starts a new game unless progression is
 * already full, and a completed game counts as a right answer and then fills the star bar. At
 * initialization the star bar's anchor is switched off and the bar is parked to the side; it is
 * reactivated when a game is won.
 */
using System.Collections;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;
using VALROVIA.MultWario.Pancake;

namespace TalreLin.School.Activities.Pancake_Quiz
{
    public class ScPanCake_Quiz : ActivityQuizController<PanCakeQuizConfig>
    {
        [Header("Pancake")]
        [SerializeField]
        private Pancake pancake_MiniGame;
        
        [SerializeField]
        private Pancake_LearningMode pancake_LearningMode;

        protected override void Initialize()
        {
            base.Initialize();

            // HasWon is subscribed here and again in ComputeConfig, which drops the earlier
            // subscription first, so a completion calls it once.
            this.pancake_LearningMode.OnGameCompleteAction += HasWon;

            // Disabling the GUIAnchor keeps it from placing the bar again, so the move to x = -100
            // holds.
            var lGUIAnchor = this.m_StarBar.GetComponent<GUIAnchor>();
            lGUIAnchor.enabled = false;
            this.m_StarBar.transform.position = new Vector3(-100, 0, 0);
        }

        private void OnDestroy() 
        {
            // The Unity null check skips unsubscribing when the learning mode was destroyed first.
            if (this.pancake_LearningMode)
            {
                this.pancake_LearningMode.OnGameCompleteAction -= HasWon;
            }
        }

        public override void ComputeConfig(PanCakeQuizConfig config)
        {
            // Once progression is full, no new game starts and the subscription is left as it was.
            if (this.progressionController.IsFull()) return;
            
            base.ComputeConfig(config);

            this.pancake_LearningMode.OnGameCompleteAction -= HasWon;
            this.pancake_LearningMode.OnGameCompleteAction += HasWon;
            this.pancake_LearningMode.StartNewGame(config.Table, config.StartMultiplier, config.EndMultiplier);
        }
        
        public void HasWon()
        {
            RightAnswer();
            
            StartCoroutine(StarBarPatch());
        }

        public void HasLost()
        {
            this.errorNotifier.DisplayError();
            WrongAnswer();
            
            // A zero-value step still recomputes the step at once (_immediate), so a loss reaches progression.
            this.progressionController.AddStep(0, _immediate: true);
        }

        IEnumerator StarBarPatch()
        {
            this.m_StarBar.gameObject.SetActive(true);
            
            // Two frames pass after the bar is reactivated, and only then is progression set to 1.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            this.SetProgression(1);
        }
    }
}
