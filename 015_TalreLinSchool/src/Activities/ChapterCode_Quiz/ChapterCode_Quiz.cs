/*
 * Runs a code-entry quiz. The first config's Code becomes the number to find, a numeric input is
 * requested asynchronously, and each submitted value shows a win or lose panel. A correct answer
 * plays the end feedback, records one progression step and fills the star bar two frames later. A
 * wrong answer reports an error, and Update returns to the question after three seconds. The input
 * is requested again after every answer, so the loop stops only when the input reports a quit.
 */
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.InputType;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using System.Collections;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.ChapterCode_Quiz
{
    public class ChapterCodeQuizConfig : ActivityQuizConfig 
    {
        public string Chapter {get;set;}
        public int Code {get;set;}
    }

    public class ChapterCode_Quiz : ActivityQuizController<ChapterCodeQuizConfig>
    {
        [Inject] private NumericalInputMultiplexer inputMultiplexer;

        [SerializeField]
        private int theCodeToFind;

        [SerializeField]
        private GameObject question;
        [SerializeField]
        private GameObject win;
        [SerializeField]
        private GameObject loose;

        [SerializeField]
        private FeedbackPlayer animEnd;

        [SerializeField] private NumericalInputType writeInputType;
        
        private float timeAnswer;
        private INumericalInput<uint> writeInput;

        protected override void StartInternal()
        {
            // RequestInput needs this input, so it is fetched and capped at 9999 before the base
            // startup runs.
            writeInput = this.inputMultiplexer.GetInput<uint>(writeInputType);
            writeInput.MaxValue = 9999u;
            base.StartInternal();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Only the first config is applied; with an empty list, no input is ever requested.
            if (configs.Count > 0)
                ComputeConfig(configs[0]);
        }

        public override void ComputeConfig(ChapterCodeQuizConfig config)
        {
            base.ComputeConfig(config);
            this.theCodeToFind = config.Code;
            RequestInput();
            question.SetActive(true);
            win.SetActive(false);
            loose.SetActive(false);
            // The star bar's anchor is switched off and the bar is placed at (100, 0, 0);
            // StarBarPatch later activates it and sets progression to 1.
            m_StarBar.GetComponent<GUIAnchor>().enabled = false;
            m_StarBar.transform.position = new Vector3(100f, 0f, 0f);
        }

        private async void RequestInput()
        {
            // The expected code is passed along as a uint; a quit result ends the loop without
            // testing anything.
            var (isQuit, inputValue) = await inputMultiplexer.RequestInput(writeInput, (uint) theCodeToFind);
            if (isQuit)
                return;
            TestSecretCode((int)inputValue);
        }

        private void TestSecretCode(int _answer)
        {
            question.SetActive(false);
            // The stored time lets Update hide the lose panel three seconds after a wrong answer.
            timeAnswer = Time.time;
            if (_answer == theCodeToFind)
            {
                win.SetActive(true);
                animEnd.Play();
                progressionController.AddStep(1, false);
                StartCoroutine(StarBarPatch());
            }
            else
            {
                loose.SetActive(true);
                errorNotifier.DisplayError();
            }
            // Requesting again at once lets the player enter another code, after a win as well as
            // after a loss.
            RequestInput();
        }

        private void Update()
        {
            if(loose.activeInHierarchy && Time.time > this.timeAnswer + 3f)
            {
                loose.SetActive(false);
                question.SetActive(true);
            }
        }

        private IEnumerator StarBarPatch()
        {
            m_StarBar.gameObject.SetActive(true);
            // Progression is set only after two end-of-frame waits following the bar's activation.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            SetProgression(1f);
        }
    }
}
