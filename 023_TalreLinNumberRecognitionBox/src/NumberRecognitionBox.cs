/*
 * Turns a hand-drawn stroke on a slate into a recognised digit. When a stroke ends, a coroutine
 * waits `recogniseDelay`, captures the drawing against a solid background and crops and scales it
 * to 28×28. It then thresholds the result into black-and-white `OutputTexture`, hands that to the
 * recognizer and publishes the best-scoring index through `CurrentNumber`. Starting a new stroke
 * cancels any pending recognition, so strokes drawn within the delay are read together.
 * `isDrawing` and `isRecognizeNumber` gate the `CurrentNumber` setter, so outside code cannot
 * overwrite the result while a stroke or a recognition is in progress.
 */
using System;
using System.Collections;
using DG.Tweening;
using TalreLin.NumberRecognitionBox.NumberRecognizer;
using TalreLin.ScreenShoter;
using TalreLin.Slate;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.NumberRecognitionBox
{
    public class NumberRecognitionBox : MonoBehaviour
    {
        [SerializeField] private NumberRecognizerBase numberRecoginzer;

        [SerializeField] private CanvasScreenShoter screenShoter;
        [SerializeField] private Slate.Slate slate;
        [SerializeField] private Text textNumber;

        [SerializeField] private Image colorBackground;
        [SerializeField] private ParticleSystem fxShowNumber;

        [SerializeField] private float recogniseDelay = 0.5f;
        [SerializeField] private GameObject[] screenShotHideObjects;

        private Coroutine numberRecognizeCoroutine;
        private bool isRecognizeNumber;

        /// <summary>
        /// -1 means "no digit": the label shows empty text and no feedback animation plays.
        /// </summary>
        private int currentNumber = -1;
        private Sequence animationSequence;
        private bool isDrawing;

        public event Action<int> onValidated;
        /// <summary>
        /// Raw scores from the last recognition, one per class index; `null` until the first
        /// recognition finishes.
        /// </summary>
        public float[] Results { get; private set; }

        public int CurrentNumber
        {
            get => currentNumber;
            set
            {
                // Skips the update while drawing or recognising. It also skips when the value is
                // unchanged and already shown; an unchanged value with an empty label still
                // passes, so the digit can be redisplayed after a stroke cleared the text.
                if ((currentNumber == value && !String.IsNullOrEmpty(textNumber.text)) || isDrawing || isRecognizeNumber)
                    return;

                currentNumber = value;
                textNumber.text = currentNumber < 0 ? "" : currentNumber.ToString();
                // Listeners are notified even for -1, so they also learn when nothing was
                // recognised.
                onValidated?.Invoke(currentNumber);

                if (!gameObject.activeSelf || currentNumber < 0) return;

                ChangeTextFeedback();
            }
        }

        public Texture2D OutputTexture { get; private set; }

        private void Start()
        {
            colorBackground.enabled = false;
            textNumber.text = "";
            // Fixed 28×28 target that every recognition overwrites; the recognizer and the
            // debugger both read this same instance.
            OutputTexture = new Texture2D(28, 28, TextureFormat.RGB24, false);
            
            slate.onDrawBegin += OnDrawBegin;
            slate.onDrawEnd += OnDrawEnd;

            var main = fxShowNumber.main;
            main.startColor = textNumber.color;
        }

        private void OnDestroy()
        {
            slate.onDrawBegin -= OnDrawBegin;
            slate.onDrawEnd -= OnDrawEnd;
        }

        public void SetTargetCamera(Camera cam) => screenShoter.TargetCamera = slate.TargetCamera = cam;

        private void OnDrawBegin(Vector2 pos)
        {
            isDrawing = true;
            // A new stroke cancels the countdown from the previous stroke and blanks the label
            // until the next result.
            StopRecognize();
            textNumber.text = "";
        }

        private void OnDrawEnd(Vector2 pos)
        {
            isDrawing = false;
            StopRecognize();
            // Restarting here makes the delay count from the last stroke's end, so multi-stroke
            // digits are captured whole.
            numberRecognizeCoroutine = StartCoroutine(NumberRecognizeCoroutine());
        }

        private void StopRecognize()
        {
            if (numberRecognizeCoroutine == null) return;
            StopCoroutine(numberRecognizeCoroutine);
            numberRecognizeCoroutine = null;

            // Only reset when a coroutine was actually running; a finished coroutine has already
            // cleared the flag itself.
            isRecognizeNumber = false;
        }

        private IEnumerator NumberRecognizeCoroutine()
        {
            isRecognizeNumber = true;
            yield return new WaitForSeconds(recogniseDelay);

            animationSequence.Kill();

            // The solid background and the hidden objects give the capture a uniform colour around
            // the strokes, which `AdjustTexture` relies on to find the drawing's bounds.
            colorBackground.enabled = true;
            foreach (var hideObj in screenShotHideObjects)
                hideObj.SetActive(false);

            var tex = screenShoter.TakeScreenShot(50, true);
            yield return new WaitForEndOfFrame();

            colorBackground.enabled = false;
            // The slate is cleared once the capture has been taken, so the next stroke starts on
            // an empty surface.
            slate.Reset();
            foreach (var hideObj in screenShotHideObjects)
                hideObj.SetActive(true);

            var bgColor = colorBackground.color;
            // Alpha is forced to 1 for the colour used both by `AdjustTexture` and by the
            // per-pixel test below.
            bgColor = new Color(bgColor.r, bgColor.g, bgColor.b, 1);

            tex = tex.AdjustTexture(bgColor, 28, 8);
            yield return new WaitForEndOfFrame();

            // `AdjustTexture` returns `null` when the strokes don't span at least two columns and
            // two rows, so a blank or too-thin drawing just resets the box.
            if (tex == null)
            {
                Clear();
                yield break;
            }

            for (var i = 0; i < tex.width; i++)
            {
                for (var j = 0; j < tex.height; j++)
                {
                    // Inverts into model format: background pixels become black and stroke pixels
                    // white.
                    var pixel = IsColorsClose(tex.GetPixel(i, j), bgColor) ? Color.black : Color.white;
                    OutputTexture.SetPixel(i, j, pixel);
                }
            }

            OutputTexture.Apply();
            yield return new WaitForEndOfFrame();

            // Must be cleared before the `CurrentNumber` assignment below, otherwise the setter
            // would reject the result.
            isRecognizeNumber = false;
            Results = numberRecoginzer.Execute(OutputTexture);

            //find highest number
            var maxFloat = float.MinValue;
            var maxIndex = -1;
            for (var i = 0; i < Results.Length; i++)
            {
                var r = Results[i];
                // A score must be at least 0.4 and beat earlier ones; e.g. [0.1, 0.7, 0.2] gives
                // 1, while [0.3, 0.35] leaves -1 (nothing recognised).
                if (maxFloat < r && r >= 0.4f)
                {
                    maxFloat = r;
                    maxIndex = i;
                }
            }

            CurrentNumber = maxIndex;
            numberRecognizeCoroutine = null;
        }

        private bool IsColorsClose(Color origin, Color compare)
        {
            // Compares only the summed RGB brightness. Against a white background (sum 3), a pixel
            // (0.9, 0.9, 0.95) sums to 2.75; the difference of 0.25 is not below the limit, so it
            // counts as stroke.
            return Mathf.Abs(origin.r + origin.g + origin.b - compare.r - compare.g - compare.b) < 0.25f;
        }


        public void SetVisible(bool visible, bool animate = true)
        {
            // Hiding or showing ends any stroke state, and hiding also cancels pending
            // recognition.
            isDrawing = false;
            var localScale = visible ? Vector3.one : Vector3.zero;

            if (!visible)
                StopRecognize();

            if (!animate)
            {
                transform.DOKill();
                transform.localScale = localScale;
                gameObject.SetActive(visible);
                return;
            }

            if (visible) gameObject.SetActive(true);

            // Killing earlier tweens stops an older hide's `OnComplete` from deactivating the
            // object after it has been shown again.
            transform.DOKill();
            transform.DOScale(localScale, 0.25f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                if (!visible) gameObject.SetActive(false);
            });
        }

        private void ChangeTextFeedback()
        {
            fxShowNumber.Play();
            animationSequence.Kill();
            animationSequence = DOTween.Sequence();
            // A quick squash-and-stretch (0.1 s out, 0.1 s back); the previous sequence is killed
            // first so the scales don't stack.
            animationSequence.Append(transform.DOScale(new Vector3(0.9f, 1.2f), 0.1f))
                .Append(transform.DOScale(Vector3.one, 0.1f)).SetTarget(this);
        }

        public void Clear()
        {
            // The feedback plays only if a digit was on screen.
            if (!String.IsNullOrEmpty(textNumber.text))
                ChangeTextFeedback();

            StopRecognize();

            slate.Reset();

            // Assigns the field directly, bypassing the setter, so `onValidated` is not raised on
            // clear.
            currentNumber = -1;
            textNumber.text = "";
        }
    }
}
