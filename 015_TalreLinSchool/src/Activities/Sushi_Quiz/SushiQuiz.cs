/*
 * Runs a multiplication or division quiz built on sushi manipulatives, in one of two answer modes.
 * ComputeConfig shows the question text at once. A moment later, SetupQuestionCoroutine reads the
 * current config, configures the pipes, drag creators, trash, slasher and pedestal, and seeds the
 * arena. It then either opens the numerical input (Keyboard) or subscribes the Validate button
 * (Manipulative). Every sushi that appears, whether made by a tool or by the arena setup, goes
 * through OnSushiCreated, which parents it under dirArena; validation later counts the sushi under
 * that transform. A right answer plays endAnim, whose End event calls RightAnswer, while a wrong
 * answer goes through WrongAnswer, which may reveal the tools.
 */
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Tools.SushiMultiPedestal;
using TalreLin.School.Core.Tools.SushiSlasher;
using Zenject;
using UnityEngine;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Activities.Sushi_Quiz
{
    public class SushiQuiz : ActivityQuizController<SushiQuizConfig>
    {
        #region Variables
        [Inject]
        private ActivityQuizTextBoxView quizTextBox;

        [Inject]
        private NumericalInputMultiplexer inputMultiplexer;

        [SerializeField]
        private Sushi sushiPrefab;

        // End validation animation controller
        [SerializeField]
        private FeedbackPlayer endAnim;
        /// <summary>
        /// Parent of every sushi in play. ClearAllChild on this object and
        /// GetComponentsInChildren&lt;Sushi&gt; during validation both rely on OnSushiCreated
        /// reparenting each sushi here.
        /// </summary>
        [SerializeField]
        private Transform dirArena;

        [SerializeField]
        private PipeSushi sushiPipeVertical;

        [SerializeField]
        private PipeSushi sushiPipeHorizontal;

        [SerializeField]
        private SushiDragCreator sushiDragCreatorVertical;

        [SerializeField]
        private SushiDragCreator sushiDragCreatorHorizontal;

        [SerializeField]
        private Trash trash;

        [SerializeField]
        private SushiSlasher sushiSlasher;

        [SerializeField]
        private SushiSlasherQuotitionModeSwitcher sushiSlasherQuotitionModeSwitcher;

        [SerializeField]
        private SushiMultiPedestal sushiPedestal;

        // Spot on belt for new sushi generation
        [SerializeField]
        private BoxCollider born;

        [SerializeField]
        private GameObject sushiPipeBelt;

        [SerializeField]
        private List<GameObject> toHide = new List<GameObject>();

        /// Should the manipulative content be displayed
        /// in case of wrong answer
        private bool displayContentOnError;

        // Current user input
        private INumericalInput<uint> currentInput = null;

        /// <summary>
        /// Sushi representations allowed for new sushi. The list is rebuilt from config.SushiRep
        /// for each question and passed to each sushi's display manager in OnSushiCreated.
        /// </summary>
        private List<SushiDisplayerType> availableSushiReps = new List<SushiDisplayerType>();

        /// <summary>
        /// These starting values are replaced in SetupQuestionCoroutine. firstParam and secondParam
        /// are the values that ValidateManipulative and OpenInputAndRequest check answers against.
        /// </summary>
        private string currentQuestion = "4*3";
        private int firstParam = 4;
        private int secondParam = 3;

        #endregion

        #region Methods

        #region Initialisation

        /// <summary>
        /// Hooks every sushi source to OnSushiCreated and the end animation to RightAnswer, so
        /// success is reported only once endAnim finishes. OnDestroy removes the same handlers.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            endAnim.End += this.RightAnswer;

            sushiPipeVertical.OnSushiCreated += OnSushiCreated;

            sushiPipeHorizontal.OnSushiCreated += OnSushiCreated;
            sushiSlasher.OnSushiCreated += OnSushiCreated;
            sushiDragCreatorVertical.OnSushiCreated += OnSushiCreated;
            sushiDragCreatorHorizontal.OnSushiCreated += OnSushiCreated;

            // The reset button rebuilds the arena from ArenaContent and leaves the tools'
            // visibility as it is.
            quizTextBox.EnableResetButton(true);
            quizTextBox.onReset += ResetArenaContent;

        }


        #endregion

        #region Content management

        /// <summary>
        /// Common entry point for every new sushi. When a display manager is found, it limits which
        /// representations the sushi may use. The born box is handed to the draggable part, and the
        /// trash registers the object so it can be thrown away. Reparenting under dirArena makes
        /// the sushi count in ValidateManipulative and be removed on the next arena clear.
        /// </summary>
        private void OnSushiCreated(Sushi _sushi)
        {
            var sushiDisplayManager = _sushi.gameObject.GetComponentRecu<SushiDisplayerManager>();
            if (sushiDisplayManager != null)
            {
                sushiDisplayManager.SetAvailableTypes(availableSushiReps);
            }

            var draggableSushi = _sushi.gameObject.GetComponentRecu<DraggableSushi>();
            draggableSushi.m_BornBox = born;

            trash.RegisterGO(_sushi.gameObject);
            _sushi.transform.SetParent(dirArena);
        }

        /// <summary>
        /// Reset-button handler: clears the arena and recreates ArenaContent at random positions,
        /// with x between -2 and 2, y between -2 and 0 and z always 0. Each sushi then runs through
        /// OnSushiCreated like a tool-made one.
        /// </summary>
        public void ResetArenaContent()
        {
            dirArena.gameObject.ClearAllChild();
            EquationQuizUtility.GetSushiFromEquations(progressionController.CurrentConfig.ArenaContent, instantiator, sushiPrefab).ForEach(x =>
            {
                x.transform.position = new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 0f), 0);
                OnSushiCreated(x);
            });
        }

        #endregion

        #region Configuration management
        /// <summary>
        /// The question text is shown right away, while the arena and input setup run later in
        /// SetupQuestionCoroutine. ManipulativeOnError is stored first so that WrongAnswer can read
        /// it.
        /// </summary>
        public override void ComputeConfig(SushiQuizConfig config)
        {
            base.ComputeConfig(config);

            displayContentOnError = config.ManipulativeOnError;
            var questionText = "";
            var questionNum = "";

            ComputeQuestion(config, out questionText, out questionNum);

            StartCoroutine(SetupQuestionCoroutine());

            quizTextBox.DisplayQuestion(questionText, questionNum);
        }

        /// <summary>
        /// Display the question depending on the answer mode
        /// </summary>
        /// <param name="_conf"></param>
        /// <param name="_questionText"></param>
        /// <param name="_questionNum"></param>
        private void ComputeQuestion(SushiQuizConfig _conf, out string _questionText, out string _questionNum)
        {
            _questionText = "";
            _questionNum = "";

            var displayType = _conf.QuizDisplayType.Parse(Humanizer.DisplayTypeEnum.Numerical);

            // The unknown is written as x in QuizValue and shown as ?, so "4*x" is rendered from
            // "4*?". Replace is case-sensitive, so an upper-case X is left unchanged.
            _questionNum = EquationQuizUtility.DisplayEquation(_conf.QuizValue.Replace("x", "?"),
                     displayType);

            // Only Keyboard and Manipulative get a prompt. Any other AnswerMode leaves the
            // question text empty and is reported later by SetupQuestionCoroutine.
            if (_conf.AnswerMode == "Keyboard")
            {
                _questionText = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.HowMuch");
            }
            else if (_conf.AnswerMode == "Manipulative")
            {
                _questionText = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make") + " :";
            }
        }

        /// <summary>
        /// Runs 0.05 seconds after ComputeConfig and reads progressionController.CurrentConfig
        /// rather than the config passed there. The numerical input is fetched on the first run
        /// only and reused afterwards.
        /// </summary>
        private IEnumerator SetupQuestionCoroutine()
        {
            yield return new WaitForSeconds(0.05f);

            if(currentInput == null)
            {
                currentInput = inputMultiplexer.GetInput<uint>();
            }
            var config = progressionController.CurrentConfig;
            dirArena.gameObject.ClearAllChild();

            trash.gameObject.SetActive(config.ShowTrash);

            currentQuestion = config.QuizValue;
            availableSushiReps.Clear();
            availableSushiReps = GetSushiReps(config.SushiRep);
            // ManipulativeOnError is passed as the hide flag. With it on, every tool starts hidden
            // and the arena stays empty until WrongAnswer calls SetupContent again without hiding.
            SetupContent(config, config.ManipulativeOnError);

            switch (config.AnswerMode)
            {
                // Keyboard mode, Validation is refusing the hand, should be mostly the same
                // as an exercise, opening the numerical input and checking against user input
                // every time numerical input return a result
                case "Keyboard":
                    // Keyboard mode decodes with the second argument true. OpenInputAndRequest
                    // then compares the typed number with firstParam alone.
                    DecodeStringOperation(currentQuestion, true, out firstParam, out secondParam);
                    OpenInputAndRequest();
                    break;

                // Manipulative Mode, Validation is via a button, saying that the current content
                // on screen is the good one
                // Numerical input should be hidden in this case
                case "Manipulative":
                    inputMultiplexer.Hide(currentInput);
                    // Manipulative mode decodes with false, and ValidateManipulative reads the two
                    // factors from firstParam and secondParam.
                    DecodeStringOperation(currentQuestion, false, out firstParam, out secondParam);

                    quizTextBox.onValidate += ValidateManipulative;
                    break;
                default:
                    Debug.LogError("Answer Mode not recognized : " + config.AnswerMode + " in " + config.Name);
                    break;
            }

            // The Validate button is shown only in Manipulative mode. An unrecognized mode
            // therefore leaves neither a button nor a numerical input to answer with.
            quizTextBox.EnableValidateButton(config.AnswerMode == "Manipulative");
        }

        /// <summary>
        /// Clears the arena, then either hides everything or applies each tool's visibility from
        /// the config. In the second case it also seeds ArenaContent and configures the slasher and
        /// pedestal, and both pipes are put back in single-pipe mode each time.
        /// </summary>
        private void SetupContent(SushiQuizConfig _conf, bool _forceHide = false)
        {
            dirArena.gameObject.ClearAllChild();

            if (_forceHide)
            {
                HideAllContent();
                return;
            }

            sushiPipeVertical.gameObject.SetActive(_conf.SushiPipeVertical);
            sushiPipeVertical.SetDoublePipeMode(false);

            sushiPipeHorizontal.gameObject.SetActive(_conf.SushiPipeHorizontal);
            sushiPipeHorizontal.SetDoublePipeMode(false);

            sushiPipeBelt.gameObject.SetActive(_conf.BeltPipe);

            sushiDragCreatorVertical.gameObject.SetActive(_conf.DragCreatorVertical);
            sushiDragCreatorHorizontal.gameObject.SetActive(_conf.DragCreatorHorizontal);

            EquationQuizUtility.GetSushiFromEquations(_conf.ArenaContent, instantiator, sushiPrefab).ForEach(x =>
            {
                x.transform.position = new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 0f), 0);
                OnSushiCreated(x);
            });

            SetupDivMachines(_conf.MachineDiv);
            SetupSpotMachines(_conf.MachineSpot);
        }

        /// <summary>
        /// Turns off every tool except the trash, whose visibility is set separately from
        /// ShowTrash.
        /// </summary>
        private void HideAllContent()
        {
            sushiPipeVertical.gameObject.SetActive(false);
            sushiPipeHorizontal.gameObject.SetActive(false);
            sushiSlasher.gameObject.SetActive(false);
            sushiPedestal.gameObject.SetActive(false);
            sushiPipeBelt.gameObject.SetActive(false);
            sushiDragCreatorVertical.gameObject.SetActive(false);
            sushiDragCreatorHorizontal.gameObject.SetActive(false);
        }

        /// <summary>
        /// MachineDiv drives the slasher, which is hidden when the value is empty or "0". SetValue
        /// gets the parsed number, or 1 when parsing fails or gives zero or less. For example, "3"
        /// shows the slasher with 3, and "0" hides it with 1. Both slasher modes are enabled on
        /// every call.
        /// </summary>
        private void SetupDivMachines(string _divConf)
        {
            sushiSlasher.Reset();
            var isActive = string.IsNullOrEmpty(_divConf) == false && _divConf != "0";
            sushiSlasher.gameObject.SetActive(isActive);

            sushiSlasherQuotitionModeSwitcher.ConfigureEnabledModes(true, true);
            int trueDivConf;
            int.TryParse(_divConf, out trueDivConf);
            sushiSlasher.SetValue(trueDivConf > 0 ? trueDivConf : 1);
        }

        /// <summary>
        /// The pedestal shows for any MachineSpot other than empty or "0" and is shifted left by
        /// the parsed count, so "4" places it at x = -4 with 4 pedestals. An unparseable value
        /// gives 0, which leaves it at x = 0 with its count unchanged.
        /// </summary>
        private void SetupSpotMachines(string _spotConf)
        {
            var isActive = string.IsNullOrEmpty(_spotConf) == false && _spotConf != "0";
            int trueSpotConf;
            int.TryParse(_spotConf, out trueSpotConf);

            sushiPedestal.gameObject.SetActive(isActive);
            sushiPedestal.transform.localPosition = new Vector3(-trueSpotConf, 0);

            if (trueSpotConf > 0)
            {
                sushiPedestal.SetPedestalCount(trueSpotConf);
            }
        }

        /// <summary>
        /// The result keeps enum order, not config order, and each member appears at most once.
        /// Matching is by exact, case-sensitive enum name, and unknown names and the empty piece in
        /// "A||B" are dropped. An empty string gives an empty list.
        /// </summary>
        private List<SushiDisplayerType> GetSushiReps(string _rep)
        {
            List<SushiDisplayerType> returnedList = new List<SushiDisplayerType>();


            var configArray = _rep.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var values = Enum.GetValues(typeof(SushiDisplayerType));
            foreach (SushiDisplayerType sushiRep in values)
            {
                if (configArray.Contains(sushiRep.ToString()))
                {
                    returnedList.Add(sushiRep);
                }
            }

            return returnedList;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Success needs exactly one sushi under dirArena. When secondParam is above 1, its two
        /// factors must match the question in either order, so for 4*3 a 3×4 or a 4×3 sushi passes.
        /// Otherwise only the product must equal firstParam, so with firstParam 6 a 2×3 sushi
        /// passes. Zero or several sushi count as wrong.
        /// </summary>
        private void ValidateManipulative()
        {
            bool success = false;

            var sushis = dirArena.GetComponentsInChildren<Sushi>();

            if (sushis.Length == 1)
            {
                if (secondParam > 1)
                {
                    success = sushis[0].Multiplier == secondParam && sushis[0].Multiplicand == firstParam;
                    success |= sushis[0].Multiplier == firstParam && sushis[0].Multiplicand == secondParam;
                }
                else
                {
                    success = sushis[0].Multiplier * sushis[0].Multiplicand == firstParam;
                }
            }

            if (success)
            {
                quizTextBox.GoodAnswer();
                // Unsubscribing stops further Validate presses from being graded. RightAnswer runs
                // later, from endAnim's End event.
                quizTextBox.onValidate -= ValidateManipulative;
                endAnim.Play();
                for (int i = 0; i < sushis.Length; i++)
                {
                    Destroy(sushis[i].gameObject);
                }
            }
            else
            {
                WrongAnswer();
            }
        }

        /// <summary>
        /// Awaits one numerical entry, passing firstParam as the correct value. If the input is
        /// hidden, the method returns without grading. A wrong value goes through WrongAnswer and
        /// reopens the request, so the prompt repeats until the right value is entered or the input
        /// is hidden.
        /// </summary>
        private async void OpenInputAndRequest()
        {
            var (isHidden, tmpInput) = await inputMultiplexer.RequestInput(correctValue: (uint) firstParam);

            if (isHidden)
            {
                return;
            }

            if (tmpInput == firstParam)
            {
                quizTextBox.GoodAnswer();
                endAnim.Play();
                inputMultiplexer.Hide(currentInput);
            }
            else
            {
                WrongAnswer();
                OpenInputAndRequest();
            }
        }
        #endregion

        #region ErrorManagement


        /// <summary>
        /// Reports the error to the notifier and the text box. When ManipulativeOnError is set,
        /// SetupContent runs again without hiding, which reveals the tools and recreates the arena
        /// content, clearing whatever the learner built. The base handling runs last.
        /// </summary>
        protected override void WrongAnswer()
        {
            errorNotifier.DisplayError();
            quizTextBox.WrongAnswer();

            if (displayContentOnError)
            {
                SetupContent(progressionController.CurrentConfig);
            }

            base.WrongAnswer();
        }
        #endregion

        #region utils
        /// <summary>
        /// /!\ Only works for MULT and Div because call non generic methods
        /// </summary>
        /// <param name="_Equation"></param>
        /// <param name="forceEquation"></param>
        /// <param name="firstParam"></param>
        /// <param name="secondParam"></param>
        private void DecodeStringOperation(string _Equation, bool forceEquation, out int firstParam, out int secondParam)
        {
            // The out parameters share names with the fields that callers bind to them, so these
            // assignments write those fields. Strings containing '/' are always decoded with true.
            // Results are rounded with Mathf.RoundToInt, which sends halves to the even integer:
            // 2.5 gives 2 and 3.5 gives 4.
            float firstResult = 0, secondResult = 0;
            if (_Equation.Contains('/'))
            {
                EquationQuizUtility.DecodeStringDivision(_Equation, true, ref firstResult, ref secondResult);
            }
            else
            {
                EquationQuizUtility.DecodeStringMultiplication(_Equation, forceEquation, ref firstResult, ref secondResult);
            }

            firstParam = Mathf.RoundToInt(firstResult);
            secondParam = Mathf.RoundToInt(secondResult);
        }
        #endregion

        /// <summary>
        /// Mirrors StartInternal and the Manipulative subscription. Removing onValidate when it was
        /// never added has no effect.
        /// </summary>
        private void OnDestroy()
        {
            endAnim.End -= this.RightAnswer;
            sushiPipeVertical.OnSushiCreated -= OnSushiCreated;

            sushiPipeHorizontal.OnSushiCreated -= OnSushiCreated;
            sushiSlasher.OnSushiCreated -= OnSushiCreated;
            sushiDragCreatorVertical.OnSushiCreated -= OnSushiCreated;
            sushiDragCreatorHorizontal.OnSushiCreated -= OnSushiCreated;
            quizTextBox.onReset -= ResetArenaContent;

            quizTextBox.onValidate -= ValidateManipulative;
        }

        #endregion
    }
}
