/*
 * Animates a block of text as a binary "matrix" that appears or dissolves while a CanvasGroup
 * alpha is stepped toward a target. Awake fixes the block size from the length of the authored
 * text. Appear and Disappear pass a target string to AnimateMatrixSequence, which swaps characters
 * in random order over several frames. Both set the shared animating flag while they run. Update
 * uses that flag to pause its per-frame scrolling of the text while a sequence is under way.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.View
{
    public class HackMatrixView : MonoBehaviour
    {
        public bool AnimateUpdate
        {
            get => animateUpdate; set => animateUpdate = value;
        }

        [SerializeField]
        private CanvasGroup canvas;
        [SerializeField]
        private Text text;
        [SerializeField]
        private float appearDuration = 2;
        [SerializeField]
        private float disappearDuration = 2;

        #region Debug Fields

        [Header("Debug")]
        [SerializeField]
        private bool appear;
        [SerializeField]
        private bool disappear;
        [SerializeField]
        private bool animateUpdate;

        #endregion

        /// <summary>
        /// Length of the authored text, read once in Awake; every generated matrix uses this many
        /// characters.
        /// </summary>
        private int numberCharacters;

        /// <summary>
        /// Set by Appear and Disappear while a sequence runs, so Update stops rotating the text the
        /// sequence is editing.
        /// </summary>
        bool animating;

        #region Unity lifecycle
        void Awake()
        {
            // The text authored in the scene only sets the size: a 40-character placeholder gives
            // a 40-character matrix, blanked to spaces here.
            numberCharacters = text.text.Length;
            text.text = GenerateMatrix(numberCharacters, new char[] { ' ' });
        }

        #region Unity Editor

        /// <summary>
        /// Inspector-only triggers: ticking appear or disappear resets the box, stops any running
        /// sequence and plays the animation once.
        /// </summary>
        void OnValidate()
        {
            if (disappear)
            {
                disappear = false;
                StopAllCoroutines();
                StartCoroutine(Disappear());
            }
            if (appear)
            {
                appear = false;
                StopAllCoroutines();
                StartCoroutine(Appear());
            }
        }
        #endregion

        #endregion

        #region Appear And Disappear
        /// <summary>
        /// Activates the object first, because coroutines and tweens need it active in the
        /// hierarchy; when visible is false it deactivates the object after Disappear completes.
        /// </summary>
        public IEnumerator SetVisibleAsync(bool visible)
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
            if (visible)
            {
                canvas.DOFade(1, 0.5f);
                yield return Appear();
            }
            else
            {
                canvas.DOFade(1, 0.5f);
                yield return Disappear();
            }
            if (!visible)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds count characters, each picked at random from chars (for example {'0','1'} gives
        /// "0110..."); count 0 gives an empty string.
        /// </summary>
        public string GenerateMatrix(int count, char[] chars)
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < count; i++)
            {
                var c = chars[Random.Range(0, chars.Length)];
                builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Fisher–Yates shuffle in place: each pass swaps position n with a random index in 0..n,
        /// so lists of zero or one item stay unchanged.
        /// </summary>
        public static void Shuffle<T>(List<T> list)
        {
            System.Random rng = new System.Random();

            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
        #endregion

        #region Update
        void Update()
        {
            if (!animating && animateUpdate && text.text.Length > 0)
            {
                // Moves the last character to the front every frame, so "abc" becomes "cab", which
                // makes the text scroll.
                text.text = text.text[text.text.Length - 1].ToString() + text.text.Substring(0, text.text.Length - 1);
            }
        }
        #endregion

        #region Animations
        public IEnumerator Appear()
        {
            yield return Appear(appearDuration);
        }
        public IEnumerator Appear(float duration)
        {
            animating = true;
            // The text is blanked first, so the digits fill in over empty space rather than over
            // the previous pattern.
            string newCharacters = GenerateMatrix(numberCharacters, new char[] { '0', '1' });
            string emptyCharacters = GenerateMatrix(numberCharacters, new char[] { ' ' });
            text.text = emptyCharacters;

            yield return AnimateMatrixSequence(newCharacters, duration, 1);
            animating = false;
        }

        public IEnumerator Disappear()
        {
            yield return Disappear(disappearDuration);
        }
        public IEnumerator Disappear(float duration)
        {
            animating = true;
            // Swaps every character for a space in random order, aiming the canvas alpha at 0.
            yield return AnimateMatrixSequence(GenerateMatrix(numberCharacters, new char[] { ' ' }), duration, 0);
            animating = false;
        }

        /// <summary>
        /// Replaces each character of text with the one at the same index in newMatrix, visiting
        /// indices in shuffled order and adding to the canvas alpha at each step. newMatrix must be
        /// no longer than the current text, because indices come from newMatrix.Length.
        /// </summary>
        public IEnumerator AnimateMatrixSequence(string newMatrix, float duration, float alpha)
        {
            StringBuilder builder = new StringBuilder();
            List<int> shuffledIds = new List<int>();
            for (int i = 0; i < newMatrix.Length; i++)
            {
                shuffledIds.Add(i);
            }
            Shuffle(shuffledIds);
            int c = 0;
            float round;
            float aOrigin = canvas.alpha;
            float amount = Mathf.Abs(alpha - aOrigin);
            float sign = Mathf.Sign(alpha - aOrigin);

            int count = 0;
            // Characters per frame needed to finish in duration: 100 characters, duration 2 and
            // deltaTime 0.016 give 0.8, which rounds to 1 per frame; a result of 0 yields after
            // every character.
            round = Mathf.Round(Time.deltaTime * shuffledIds.Count / duration);
            for (int i = 0; i < shuffledIds.Count; i++)
            {
                c = shuffledIds[i];
                builder.Length = 0;
                builder.Append(text.text);
                // The start index c and count 1 limit the replacement to the single character at
                // position c.
                builder.Replace(text.text[c], newMatrix[c], c, 1);
                text.text = builder.ToString();
                count++;

                var progression = i / (float)shuffledIds.Count;
                // Each step adds amount times the step's fraction of the total, so later
                // characters move alpha more than earlier ones.
                canvas.alpha += amount * progression * sign;

                // After round swaps the coroutine waits one frame and re-reads deltaTime, so the
                // pace follows the current frame rate.
                if (count >= round)
                {
                    yield return null;
                    count = 0;
                    round = Mathf.Round(Time.deltaTime * shuffledIds.Count / duration);
                }
            }
        }
        #endregion


    }
}
