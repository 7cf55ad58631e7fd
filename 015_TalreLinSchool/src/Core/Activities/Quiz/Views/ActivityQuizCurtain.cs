/*
 * Runs the animated transition between quiz questions on a full-screen curtain. The curtain's
 * lower anchor drops to cover the screen, and the caller's hide callback runs while everything is
 * covered. The question text is then set and shown on a ribbon that grows to the centre and
 * settles as a strip along the bottom, before the curtain lifts and the buttons come back.
 * ResetButtonEnabled is the shared flag that decides whether the reset button reappears at the end
 * of each transition.
 */
using System.Collections;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
    public class ActivityQuizCurtain : MonoBehaviour
    {
		#region VARIABLES : Private

        [SerializeField] private RectTransform curtainRect;
        [SerializeField] private Text textQuestion;
        [SerializeField] private Text textNumericalQuestion;
        [SerializeField] private GameObject validateButton;
        [SerializeField] private GameObject resetButton;
        [SerializeField] private RectTransform ribbonRect;

        #endregion
		
        #region VARIABLES : Public

        /// <summary>
        /// Remembers whether the reset button is wanted, because DisplayNewQuestion hides both
        /// buttons and restores the reset button only when this is true.
        /// </summary>
        public bool ResetButtonEnabled { get; private set; }

        public GameObject ValidateButton => validateButton;
        public GameObject ResetButton => resetButton;

        #endregion

        #region METHODS : Public

        public event System.Action OnValidate;

        public event System.Action OnResetQuestion;

        public void ValidateAnswer()
        {
            OnValidate?.Invoke();
        }

        public void ResetQuestion()
        {
            OnResetQuestion?.Invoke();
        }

        public void EnableResetButton(bool _value)
        {
            ResetButtonEnabled = _value;
            resetButton.SetActive(_value);
        }

        /// <summary>
        /// Stopping every coroutine on this behaviour first means only one transition runs at a
        /// time; an interrupted transition never reaches its own finished callback.
        /// </summary>
        public void NewQuestion(string _question, string _numericalQuestion, System.Action _aninmationFinished = null,
            System.Action _screenHide = null)
        {
            StopAllCoroutines();
            StartCoroutine(DisplayNewQuestion(_question, _numericalQuestion, _aninmationFinished, _screenHide));
        }

        public IEnumerator DisplayNewQuestion(string _question, string _numericalQuestion,
            System.Action _aninmationFinished = null, System.Action _screenHide = null)
        {
            // Collapses the ribbon's anchors to the bottom-centre point, so it starts from zero
            // anchored size before it grows.
            ribbonRect.anchorMax = new Vector2(0.5f, 0f);
            ribbonRect.anchorMin = new Vector2(0.5f, 0f);

            // Texts are cleared before the curtain closes, so the previous question is not visible
            // during the transition.
            textQuestion.text = "";
            textNumericalQuestion.text = "";
            yield return ShowCurtain();
            // Invoked while the curtain fully covers the screen, so callers can swap content
            // without it being seen.
            _screenHide?.Invoke();
            validateButton.SetActive(false);
            resetButton.SetActive(false);

            textQuestion.text = "";
            yield return new WaitForSeconds(0.5f);
            textQuestion.text = _question;
            textNumericalQuestion.text = _numericalQuestion;
            ComputeQuestionTextAnchors(_question, _numericalQuestion);

            // Grows the ribbon over 1 s to the central box spanning 0.3 to 0.7 on both axes, then
            // holds it for a second.
            yield return AnimationUtils.LerpRectAnchor(ribbonRect, new Vector2(0.3f, 0.3f), new Vector2(0.7f, 0.7f), 1f,
                Ease.QuadIn);
            yield return new WaitForSeconds(1f);

            // Moves the ribbon to a strip across the full width and the bottom 10% of the parent.
            yield return AnimationUtils.LerpRectAnchor(ribbonRect, new Vector2(0f, 0f), new Vector2(1f, 0.1f), 0.5f,
                Ease.QuadOut);
            yield return new WaitForSeconds(0.5f);

            yield return HideCurtain();
            validateButton.SetActive(true);
            if (ResetButtonEnabled) resetButton.SetActive(true);

            _aninmationFinished?.Invoke();
        }

        /// <summary>
        /// Splits the question area between the two texts. With only the question, it fills the
        /// whole area. With only the numerical part, that part fills it. With both, or with
        /// neither, the question takes the top 40% (y 0.6 to 1) and the numerical text the bottom
        /// 60%. A text that is unused gets zero-size anchors at the bottom-left corner.
        /// </summary>
        protected void ComputeQuestionTextAnchors(string _text, string _num)
        {
            Vector2 textMin = Vector2.zero;
            Vector2 textMax = Vector2.zero;
            Vector2 numMin = Vector2.zero;
            Vector2 numMax = Vector2.zero;

            if (string.IsNullOrEmpty(_text) && !string.IsNullOrEmpty(_num))
            {
                numMax = new Vector2(1f, 1f);
            }
            else if (!string.IsNullOrEmpty(_text) && string.IsNullOrEmpty(_num))
            {
                textMax = new Vector2(1f, 1f);
            }
            else
            {
                textMin = new Vector2(0f, 0.6f);
                textMax = new Vector2(1f, 1f);
                numMin = new Vector2(0f, 0f);
                numMax = new Vector2(1f, 0.6f);
            }

            textQuestion.rectTransform.anchorMin = textMin;
            textQuestion.rectTransform.anchorMax = textMax;
            textNumericalQuestion.rectTransform.anchorMin = numMin;
            textNumericalQuestion.rectTransform.anchorMax = numMax;
        }

        /// <summary>
        /// Only anchorMin.y moves, and x is forced to 0. The duration scales with the distance, at
        /// 0.75 s per full parent height: closing from 1 to -0.2 takes 1.2 × 0.75 = 0.9 s. Each
        /// item from AnimationUtils.Lerp is yielded on, so its frame timing is kept, and any float
        /// it yields is applied to the curtain.
        /// </summary>
        private IEnumerator LerpCurtain(float _endValue, Ease ease)
        {
            float start = curtainRect.anchorMin.y;
            float endValue = _endValue;
            float duration = Mathf.Abs(start - endValue) * 0.75f;
            IEnumerator lerpIterator = AnimationUtils.Lerp(start, endValue, duration, ease);

            while (lerpIterator.MoveNext())
            {
                float value = endValue;
                if (lerpIterator.Current != null && lerpIterator.Current is float y)
                {
                    value = y;
                    curtainRect.anchorMin = new Vector2(0f, value);
                }

                yield return lerpIterator.Current;

            }
        }

        public void HideInputs()
        {
            validateButton.SetActive(false);
            resetButton.SetActive(false);
        }

        private IEnumerator ShowCurtain()
        {
            // The target -0.2 lies below the parent's bottom edge.
            yield return LerpCurtain(-0.2f, Ease.QuadIn);
        }

        private IEnumerator HideCurtain()
        {
            // The target 1 is the parent's top edge.
            yield return LerpCurtain(1f, Ease.QuadOut);
        }

        #endregion

    }
}
