/*
 * Runs a quiz built from a mission. ComputeConfig hides the star bar and loads the MissionInfo for
 * the configured ID, using a locale-specific ID for nn-NO. It then gives that mission to
 * MissionController at step 0 and subscribes to its step and finish events. A wrong step shows an
 * error and plays one sound, and a correct step plays another. When the mission ends, the
 * controller is hidden and the end screen is shown. LaunchStarBBarWin later shows the star bar
 * again and calls RightAnswer.
 */
using System.Collections;
using System.Collections.Generic;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Products;
using UnityEngine;
using Zenject;
using VALROVIA.Glocalization;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Mission_Quiz {
    public class MissionQuizConfig : TalreLin.School.Core.Activities.ActivityQuizConfig {
        public string MissionID { get; set; }
    }

    public class Mission_Quiz : ActivityQuizController<MissionQuizConfig> {

        [Inject]
        private ActivityQuizViewController view;

        [Inject]
        private IProductResourceLoader resourceLoader;

        [Inject]
        private LocaleManager localeManager;

        [SerializeField]
        private MissionInfo currentMission;

        [SerializeField]
        private MissionController missionController;

        [SerializeField]
        private GameObject endGO;

        [SerializeField]
        private Image endImage;

        public override void ComputeConfig(MissionQuizConfig config) {
            this.view.SetStarbarActive(false);

            base.ComputeConfig(config);

            string missionID = config.MissionID;

            // For a UI locale of nn-NO, an ID of M1 loads "Missions/M1_nn".
            if(this.localeManager.CurrentLocaleUI == "nn-NO") {
                missionID += "_nn";
            }
            
            this.currentMission = this.resourceLoader.LoadProduct<MissionInfo>("Missions/" + missionID);
            // The end screen is hidden whether or not the mission loaded.
            endGO.SetActive(false);
            if (this.currentMission != null) {
                Debug.Log("Start Mission : " + config.MissionID);
                this.missionController.SetMission(this.currentMission);
                this.missionController.SetStep(0);
                // Each call to ComputeConfig adds these handlers again, so after two calls every
                // event reaches them twice.
                this.missionController.onStepInCorrect += this.OnWrongAnswer;
                this.missionController.onStepCorrect += this.OnCorrectAnswer;
                this.missionController.onMissionFinished += this.OnMissionFinished;
                this.endImage.sprite = currentMission.FinalImage;
            }
            else {
                // The message shows the configured ID, not the locale-suffixed one that was looked
                // up.
                Debug.LogError("Mission Quiz Error : Cann  not find mission -> " + config.MissionID);
            }
        }

        protected void OnWrongAnswer(int _step) {
            this.errorNotifier.DisplayError();
            SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f);
        }
        protected void OnCorrectAnswer(int _step) {
            SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.4f);
        }

        protected void OnMissionFinished(MissionInfo _mission) {
            this.missionController.gameObject.SetActive(false);
            this.endGO.SetActive(true);
        }


        public void LaunchStarBBarWin() {
            StartCoroutine(EndAninm());
        }

        IEnumerator EndAninm() {
            this.view.SetStarbarActive(true);
            // Both steps run as soon as StartCoroutine is called, before the single yield.
            this.RightAnswer();

            yield return null;
        }
    }
}
