/*
 * Runs a sushi-counting quiz question. ComputeConfig clears curtain callbacks, queued actions,
 * coroutines and the verification views. It then starts CreateQuestion, which queues a series of
 * steps. The curtains close, arrays are built from Value, the curtains open to show them, close
 * again after TimeDisplay, and numeric input is requested. The expected answer is the sum of
 * Multiplier × Multiplicand over all arrays. After input, the right or wrong coroutine reopens the
 * curtains and counts every array column by column into the right-hand view. It then tints the
 * left-hand view and reports the result to the base controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ease = VALROVIA.Core.Math.Ease;
using TalreLin.NumericalInput;
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator;
using TalreLin.School.Utilities;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace TalreLin.School.Activities.SushiBlitz_Quiz
{
    public class SushiBlitz_Quiz : ActivityQuizController<SushiBlitzQuizConfig>
    {
        #region private fields and properties
        [Inject] private NumericalInputMultiplexer inputMultiplexer;

        [SerializeField] private VerificationView verificationViewLeft;
        [SerializeField] private VerificationView verificationViewRight;
        
        [SerializeField] private Transform sushiContainer;
        [SerializeField] private Sushi sushiPrefab;
        
        /// <summary>
        /// Arrays of the current question, in Value order; filled by CreateSushis and walked during
        /// verification.
        /// </summary>
        private List<Sushi> currentSushis = new List<Sushi>();
        [SerializeField] private Curtains curtainManager;
        [SerializeField] private FeedbackPlayer animEnd;

        /// <summary>
        /// Expected total for the current question, rebuilt in CreateSushis.
        /// </summary>
        private int currentAnswer;
        /// <summary>
        /// Running count shown during verification; reset to 0 at the start of each count.
        /// </summary>
        private int verificationValue;
        #endregion

        #region Unity methods
        protected override void StartInternal() {
            curtainManager.Init();
            base.StartInternal();
        }
        #endregion

        public override void ComputeConfig(SushiBlitzQuizConfig config)
        {
            base.ComputeConfig(config);
            // Drops callbacks, pending actions and coroutines of a previous question, so none of
            // them runs into the new one.
            curtainManager.m_OnOpened = null;
            curtainManager.m_OnClosed = null;
            actionManager.Clear();
            curtainManager.Reset();
            StopAllCoroutines();
            
            currentSushis.Clear();

            verificationViewRight.SetVisible(false);
            verificationViewLeft.SetVisible(false);
            verificationViewRight.SetColor(Color.white);
            verificationViewLeft.SetColor(Color.white);
            
            verificationViewRight.transform.localScale = Vector3.one;
            verificationViewLeft.transform.localScale = Vector3.one;

            StartCoroutine(CreateQuestion(config));
        }

        /// <summary>
        /// Called once per highlighted column with the array's Multiplier: an array with
        /// Multiplicand 4 and Multiplier 3 adds 3 four times, ending at 12.
        /// </summary>
        void IncrementVerificationValue(float _value) {
            verificationValue += Mathf.RoundToInt(_value);
            verificationViewRight.SetValue(verificationValue.ToString());
        }

        IEnumerator ShowVerification() {
            var verificationSerie = new ActionSerie();
            
            verificationSerie.AddAction(curtainManager.Open_LL(false, true));
            verificationSerie.AddAction(ActionStarBarSetVisible(true));
            
            actionManager.Add(verificationSerie);
            // Waits until the action manager has no actions left at all, not just this series,
            // then runs the column count.
            yield return new WaitWhile(() => actionManager.GetNbAction() > 0);
            yield return SushisVerificationCoroutine();
        }
        IEnumerator RightAnswerCoroutine() {
            yield return ShowVerification();

            // Started without waiting, so the green pulse plays alongside the end feedback; the
            // wrong path instead waits for its red pulse and then one more second.
            StartCoroutine(AnimateVerificationView(verificationViewLeft, Color.green));
            
            animEnd.Play();
            yield return new WaitWhile(() => animEnd.IsPlaying());
            
            RightAnswer();
        }
        IEnumerator WrongAnswerCoroutine() {
            yield return ShowVerification();
            errorNotifier.DisplayError();
            yield return AnimateVerificationView(verificationViewLeft, Color.red);
            yield return new WaitForSeconds(1f);
            WrongAnswer();
            progressionController.AddStep(0, true);
        }
        IEnumerator AnimateVerificationView(VerificationView _view, Color _color) {
            _view.SetColor(_color);
            // Scales the view from 0.25 up to 1 with an elastic ease. Only float values from the
            // enumerator are applied, but every yielded value is passed on to Unity.
            var lerp = AnimationUtils.Lerp(0.25f, 1, 1.5f, Ease.ElasticOut);    
            while (lerp.MoveNext()) {
                if (lerp.Current is float currentValue) {
                    _view.transform.localScale = Vector3.one * currentValue;
                }
                yield return lerp.Current;
            } 
        }

        IEnumerator SushisVerificationCoroutine() {
            verificationValue = 0; 
            for (int i = 0; i < currentSushis.Count; i++) {
                yield return SushisHighlightColumns(currentSushis[i], IncrementVerificationValue);
                yield return new WaitForSeconds(0.1f);
            }
            yield return null;
        }
        IEnumerator SushisHighlightColumns(Sushi _sushi, Action<float> _callback = null) {
            // Adds a half-transparent white overlay anchored to the left edge of the displayer,
            // with zero offsets so its width follows anchorMax.x alone.
            var rectTransform = new GameObject("Ainmation", typeof(RectTransform))
                .GetComponent<RectTransform>();
            var sushiDisplayer = _sushi.gameObject.GetComponentRecu<SushiDisplayerManager>();
            
            rectTransform.SetParent(sushiDisplayer.transform);
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;
            
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = new Vector2(0, 1);
            
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.gameObject.AddComponent<Image>().color = new Color(1, 1, 1, 0.5f);

            // Each column covers an equal share of the width: Multiplicand 4 gives step 0.25, so
            // anchorMax.x grows 0→0.25→0.5→0.75→1.
            var step = 1f / _sushi.Multiplicand;
            
            for (int i = 0; i < _sushi.Multiplicand; i++)
            {
                // Each column grows over 0.05 and is followed by a 0.5-second pause before the
                // next.
                var lerp = AnimationUtils.Lerp(step * i, step * (i + 1), 0.05f, Ease.Linear);    
                while (lerp.MoveNext()) {
                    if (lerp.Current is float currentValue) {
                        rectTransform.anchorMax = new Vector2(currentValue, 1);
                    }
                    yield return lerp.Current;
                } 
                _callback?.Invoke(_sushi.Multiplier);
                yield return new WaitForSeconds(0.5f);
            }
        }
        
        IEnumerator CreateQuestion(SushiBlitzQuizConfig _conf) {
            // Defers queuing the question by one frame after ComputeConfig.
            yield return null;
            var questionSerie = new ActionSerie();

            questionSerie.AddAction(curtainManager.Close_LL(0, false, true));

            var createAction = new ActionDelegate();
            createAction.StartActionEvent += () =>
            {
                // Runs when this action starts, after the curtains have closed, removing the
                // previous question's arrays before building new ones.
                sushiContainer.gameObject.ClearAllChild();
                CreateSushis(_conf);
            };

            questionSerie.AddAction(createAction);
            questionSerie.AddAction(curtainManager.Open_LL(true, true));
            questionSerie.AddAction(ActionStarBarSetVisible(false));
            questionSerie.AddAction(curtainManager.Close_LL(_conf.TimeDisplay, true, true));

            var inputAction = new ActionDelegate();
            inputAction.StartActionEvent += OpenInputAndRequest;
            
            questionSerie.AddAction(inputAction);
            
            actionManager.Add(questionSerie);
        }

        private void CreateSushis(SushiBlitzQuizConfig _conf) {
            var displayerTypes = GetSushiDisplayerTypes(_conf.Representation);
            // GetSushis throws ArgumentException on a bad token, which stops this create step
            // before currentAnswer is computed.
            currentSushis = GetSushis(_conf.Value);

            currentAnswer = 0;
            
            currentSushis.ForEach(x =>
            {
                // For Value "3*4|2*5" the answer becomes 12 + 10 = 22.
                currentAnswer += x.Multiplier * x.Multiplicand;
                // Each sushi is placed inside its own RectTransform wrapper named after it, and
                // the wrapper goes into the container.
                var transform = new GameObject(x.gameObject.name, typeof(RectTransform))
                    .GetComponent<RectTransform>();

                x.transform.SetParent(transform);
                x.transform.localPosition = Vector3.zero;
                x.transform.localScale = Vector3.one;

                var displayer = x.gameObject.GetComponentRecu<SushiDisplayerManager>();
                // When no listed representation parsed, the displayer keeps the prefab's own type.
                if (displayerTypes.Count > 0) {
                    displayer.SetDisplayer(displayerTypes.GetElt(false));
                }

                transform.SetParent(sushiContainer);
                transform.localScale = Vector3.one;
            });
        }

        List<SushiDisplayerType> GetSushiDisplayerTypes(string _representation) {
            List<SushiDisplayerType> displayerTypes;

            displayerTypes = new List<SushiDisplayerType>();
            // Splits on '|' and silently skips names that aren't SushiDisplayerType values, so an
            // empty or fully invalid string yields an empty list.
            _representation
                .Split(new []{'|'}, StringSplitOptions.RemoveEmptyEntries)
                .ToList()
                .ForEach(x =>
                {
                    var type = SushiDisplayerType.DOTS;
                    if(!EnumUtilility.TryParse<SushiDisplayerType>(x, out type))
                        return;
                    displayerTypes.Add(type);
                });
            
            return displayerTypes;
        }
        List<Sushi> GetSushis(string _value) {
            var sushis = new List<Sushi>();
            _value
                .Split(new []{'|'}, StringSplitOptions.RemoveEmptyEntries)
                .ToList()
                .ForEach(x =>
                {
                    // Each token must be exactly two numbers joined by '*'. "3*" or "3*4*5" fall
                    // through to the exception below.
                    var values = x.Split(new []{'*'}, StringSplitOptions.RemoveEmptyEntries);
                    
                    var a = 0;
                    var b = 0;

                    // NumberStyles.Float with the invariant culture accepts signs, surrounding
                    // spaces, a '.' decimal point and an exponent, but the parsed value must still
                    // be a whole int.
                    if (values.Length == 2 
                        && int.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                        && int.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b)) {

                        // Instantiated without a parent; CreateSushis moves it into a wrapper
                        // under the container.
                        var sushi = Instantiate(sushiPrefab);
                        sushi.SetValues(a, b);
                        
                        sushis.Add(sushi);
                        return;
                    }
             
                    throw new ArgumentException("SushiBlitzQuiz : can not parse into Sushi : " + x);
                });
            return sushis;
        }
        #region User input
        async void OpenInputAndRequest() {
            // When the first item of the response is true, nothing is shown and no answer is
            // judged.
            var response = await inputMultiplexer.RequestInput<uint>();
            if (response.Item1) {
                return;
            }

            // The left view shows the typed answer, while the right view starts at "0" and is
            // counted up during verification.
            verificationViewRight.SetVisible(true);
            verificationViewRight.SetValue("0");
            verificationViewLeft.SetVisible(true);
            verificationViewLeft.SetValue(response.Item2.ToString());
            
            // Only an exact match with currentAnswer takes the right-answer path.
            StartCoroutine(response.Item2 == currentAnswer ? RightAnswerCoroutine() : WrongAnswerCoroutine());
        }
        #endregion
    }

}
