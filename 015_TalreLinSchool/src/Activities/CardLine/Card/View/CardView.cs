/*
 * Displays one card: it picks which thumbnail shows the card's content, toggles its back face and
 * verification label, and turns drags from the Movable into its own drag events. Refresh must be
 * called after setting the content properties, since those setters only store values. While
 * dragged, the card gets its own Canvas so it is drawn on top, and that canvas is removed a second
 * after release. FlipAnimation shuffles a list of options, spins the card through them with
 * repeated half-turns and lands on the chosen one before playing the success effects.
 */
using TalreLin.School.Activities.CardLine.Card.Model;
using TalreLin.School.Activities.CardLine.Card.View.Thumbnails;
using TalreLin.School.Stickers.Views.Movable;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.View
{
    public class CardView : MonoBehaviour
    {
        [Inject]
        private DiContainer injector;

        [Header("Dependencies")]
        [SerializeField]
        private Movable movable;
        [SerializeField]
        private Transform thumbnailContainer;
        [SerializeField]
        private CardTextThumbnail textThumbnail;
        [SerializeField]
        private CardAudioThumbnail audioThumbnail;
        [SerializeField]
        private CardImageThumbnail imageThumbnail;
        [SerializeField]
        private Text verificationText;
        [SerializeField]
        private ParticleSystem rightParticles, wrongParticles;
        [SerializeField]
        private CanvasGroup back;

        [Header("Parameters")]
        [SerializeField]
        private bool refreshOnStart;

        [Serializable]
        public class Settings
        {
            /// <summary>
            /// One clip per event: success, failure, the flip's lift-off, each turn, and the final
            /// landing on the chosen content.
            /// </summary>
            public AudioClip audioSuccess, audioFailure, audioFly, audioTurn, audioChosen;
        }

        /// <summary>
        /// Either set in the Inspector or replaced by a container binding; when no binding exists
        /// the serialized value stays.
        /// </summary>
        [SerializeField, Inject(Optional = true), Tooltip("Might be overriden or set by Injection")]
        private Settings settings;


        [SerializeField]
        private CardThumbnailType thumbnailType;
        [SerializeField]
        private CardThumbnailView customThumbnailPrefab;

        [SerializeField]
        private float contentValue;
        [SerializeField]
        private string contentText;
        [SerializeField]
        private Sprite contentImage;
        [SerializeField]
        private string contentVerification;
        [SerializeField]
        private CardVerificationMode verificationMode;

        /// <summary>
        /// Created on the first drag and reused until DestroyCanvas removes them.
        /// </summary>
        private Canvas canvas;
        private GraphicRaycaster raycaster;
        /// <summary>
        /// Instantiated once for the Custom type, then only shown or hidden by later Refresh calls.
        /// </summary>
        private CardThumbnailView customThumbnail;

        public delegate void CardViewEvent(CardView card);

        public event CardViewEvent onBeginDrag;
        public event CardViewEvent onDrag;
        public event CardViewEvent onEndDrag;

        /// <summary>
        /// Pending DestroyCanvas run; a new drag stops it so the canvas being reused is not
        /// destroyed mid-drag.
        /// </summary>
        private Coroutine moveCoroutine;

        private void Start()
        {

            movable.MoveBegin += OnMoveBegin;
            movable.Move += OnMove;
            movable.MoveEnd += OnMoveEnd;

            // Only Always shows the label from the start; other modes wait for SuccessAnimation or
            // the end of a flip.
            ShowVerification = verificationMode == CardVerificationMode.Always;

            // When false, the owner must call Refresh, as CardViewManager.PopulateCardView does.
            if (refreshOnStart)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Shows only the thumbnail matching thumbnailType, pushes the stored value, text and
        /// sprite into it, and copies the verification string to its label; the Custom type throws
        /// InvalidOperationException when no prefab is set.
        /// </summary>
        public void Refresh()
        {
            textThumbnail.gameObject.SetActive(thumbnailType == CardThumbnailType.Text);
            imageThumbnail.gameObject.SetActive(thumbnailType == CardThumbnailType.Image);
            audioThumbnail.gameObject.SetActive(thumbnailType == CardThumbnailType.Audio);

            if (thumbnailType == CardThumbnailType.Custom)
            {
                if (!customThumbnailPrefab)
                {
                    throw new InvalidOperationException("Custom thumbnail prefab not found");
                }
                // The custom instance is created under thumbnailContainer through the container,
                // so it receives its injections, and is kept for later calls.
                customThumbnail = customThumbnail ?? injector.InstantiatePrefabForComponent<CardThumbnailView>(customThumbnailPrefab, thumbnailContainer);
            }

            if (customThumbnail)
            {
                customThumbnail.gameObject.SetActive(thumbnailType == CardThumbnailType.Custom);
            }


            // Selection relies on activeSelf, so a thumbnail is found even while the card itself
            // is inactive.
            CardThumbnailView t = null;
            t = textThumbnail.gameObject.activeSelf ? textThumbnail : t;
            t = imageThumbnail.gameObject.activeSelf ? imageThumbnail : t;
            t = audioThumbnail.gameObject.activeSelf ? audioThumbnail : t;
            // Checked last, so an active custom thumbnail wins over the built-in ones.
            t = customThumbnail ? customThumbnail.gameObject.activeSelf ? customThumbnail : t : t;

            t.SetContent(contentValue, contentText, contentImage);


            verificationText.text = contentVerification;
        }

        #region ContentThumbnail   

        public CardThumbnailType ThumbnailType { get => thumbnailType; set => thumbnailType = value; }

        public Sprite ContentImage { get => contentImage; set => contentImage = value; }
        public float ContentValue { get => contentValue; set => contentValue = value; }
        public string ContentText { get => contentText; set => contentText = value; }
        public string ContentVerification { get => contentVerification; set => contentVerification = value; }
        public CardVerificationMode VerificationMode { get => verificationMode; set => verificationMode = value; }
        /// <summary>
        /// Shown means fully opaque; any alpha other than exactly 1 reads as false.
        /// </summary>
        public bool ShowBack { get => back.alpha == 1; set => back.alpha = value ? 1 : 0; }
        /// <summary>
        /// The getter uses activeInHierarchy while the setter sets activeSelf, so it reads false
        /// while the card itself is inactive even right after being set to true.
        /// </summary>
        public bool ShowVerification { get => verificationText.gameObject.activeInHierarchy; set => verificationText.gameObject.SetActive(value); }

        /// <summary>
        /// Maps straight to the Movable component's enabled flag.
        /// </summary>
        public bool Interactable { get => movable.enabled; set => movable.enabled = value; }
        public CardThumbnailView CustomThumbnailPrefab { get => customThumbnailPrefab; set => customThumbnailPrefab = value; }

        #endregion

        /// <summary>
        /// Lifts the card above its siblings with an override-sorting Canvas on the UI layer; the
        /// GraphicRaycaster is added because a nested canvas needs its own raycaster for its
        /// graphics to receive pointer events.
        /// </summary>
        private void OnMoveBegin(Movable movable, Vector3 position)
        {
            if (moveCoroutine != null) StopCoroutine(moveCoroutine);
            canvas = canvas ? canvas : movable.gameObject.AddComponent<Canvas>();
            raycaster = raycaster ? raycaster : movable.gameObject.AddComponent<GraphicRaycaster>();
            canvas.overrideSorting = true;
            // Order rises by 2 here and falls by 1 on release, so a card dragged again before its
            // canvas is removed ends higher each time: 0 to 2 on the first drag, 1 on release, 3
            // on the next drag.
            canvas.sortingOrder += 2;
            canvas.sortingLayerName = "UI";

            onBeginDrag?.Invoke(this);
        }

        private void OnMove(Movable movable, Vector3 position)
        {
            onDrag?.Invoke(this);
        }

        private void OnMoveEnd(Movable movable, Vector3 position)
        {
            // Lowering by one keeps the dropped card above ordinary content until the temporary
            // canvas is removed.
            canvas.sortingOrder -= 1;
            moveCoroutine = StartCoroutine(DestroyCanvas(movable));

            onEndDrag?.Invoke(this);
        }

        /// <summary>
        /// Runs a second after release; the raycaster goes first because GraphicRaycaster requires
        /// a Canvas on the same object, so the canvas cannot be removed while it is there.
        /// </summary>
        private IEnumerator DestroyCanvas(Movable movable)
        {
            yield return new WaitForSeconds(1.0f);
            DestroyImmediate(raycaster);
            DestroyImmediate(canvas);
            moveCoroutine = null;
        }

        public void SuccessAnimation()
        {
            // Verification text appears only for OnSuccess and the modes above it in the enum.
            ShowVerification = verificationMode >= CardVerificationMode.OnSuccess;
            SoundMgr.PlaySoundOnCam(settings.audioSuccess, 0.4f);
            rightParticles.Play();
        }

        /// <summary>
        /// Unlike SuccessAnimation, leaves the verification label as it is.
        /// </summary>
        public void FailureAnimation()
        {
            SoundMgr.PlaySoundOnCam(settings.audioFailure, 0.4f);
            wrongParticles.Play();
        }

        /// <summary>
        /// Shuffles the caller's list in place, then flips through sprite options; chosen must be
        /// in the list, because IndexOf returns -1 otherwise and options[-1] throws when the flip
        /// lands.
        /// </summary>
        public IEnumerator FlipAnimation(List<Sprite> options, Sprite chosen)
        {
            options.Shuffle();

            yield return FlipInternal(options.Count, options.IndexOf(chosen), (index) => ContentImage = options[index]);
        }

        /// <summary>
        /// Same as the sprite version, but each shown text is passed through
        /// MathExpressionFormatter first.
        /// </summary>
        public IEnumerator FlipAnimation(List<string> options, string chosen)
        {
            options.Shuffle();

            yield return FlipInternal(options.Count, options.IndexOf(chosen), (index) => ContentText = VALROVIA.MathExpression.MathExpressionFormatter.Format(options[index]));
        }

        /// <summary>
        /// Shows the back, lifts the card to double scale, then runs half-turns of 0.1 s each: the
        /// x scale shrinks from sTarget to 0, the content changes while the card is edge-on, and it
        /// grows back. Once 1.5 s have passed, the next completed grow sets the chosen content,
        /// reveals the front and ends the loop; a pop to 2.5 times and an elastic return to the
        /// original scale follow before SuccessAnimation. optionsCount must be above zero, as it is
        /// used as a modulo.
        /// </summary>
        public IEnumerator FlipInternal(int optionsCount, int chosenIndex, System.Action<int> setContentCallback)
        {
            ShowVerification = false;
            ShowBack = true;

            // Option 0 fills the card before it lifts off.
            setContentCallback(0);
            Refresh();

            var sOri = transform.localScale.x;
            var sTarget = sOri * 2;

            var sX = sTarget;
            SoundMgr.PlaySoundOnCam(settings.audioFly, 0.4f);
            yield return AnimationUtils.Scale(transform, sOri, sTarget, 0.55f, VALROVIA.Core.Math.Ease.BackOut, VALROVIA.Core.Math.Ease.BackOut);

            var elapsed = 0.0f;
            var duration = 1.5f;

            var dir = 1.0f;

            var flipElapsed = 0.0f;
            var flipDuration = 0.1f;
            var flipEase = VALROVIA.Core.Math.Ease.SineIn;

            // Continues until the time is used up, the card is back at full width and the last
            // half-turn was a grow; i is the next option to show.
            for (int i = 0; elapsed < duration || sX != sTarget || dir == -1;)
            {
                flipElapsed = 0;
                while (flipElapsed < flipDuration)
                {
                    elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0, duration);
                    flipElapsed = Mathf.Clamp(flipElapsed + Time.deltaTime, 0, flipDuration);

                    // dir 1 means shrinking from sTarget to 0 (a = sTarget, a + b = 0); dir -1
                    // means growing from 0 to sTarget.
                    var a = dir == 1.0f ? sTarget : 0.0f;
                    var b = dir == 1.0f ? -sTarget : sTarget;
                    // With sOri 1, sTarget is 2, so each shrinking half moves sX from 2 to 0 over
                    // 0.1 s with a sine-in ease.
                    sX = VALROVIA.Core.Math.Interpolation.Interpolate(a, a + b, flipElapsed, flipDuration, flipEase);

                    // Y stays at double height throughout, so only the width animates, which reads
                    // as a turn around the vertical axis.
                    transform.localScale = new Vector3(sX, sOri * 2, sOri);
                    yield return null;
                }

                dir *= -1;

                // After a shrink the back shows while the card grows; after a grow the front
                // returns for the next shrink, so each option is seen while the card narrows.
                ShowBack = dir == -1;

                if (dir == -1)
                {
                    SoundMgr.PlaySoundOnCam(settings.audioTurn, 0.4f);
                    setContentCallback(i);
                    // Cycles through 0 to count - 1; with three options the order is 0, 1, 2, 0
                    // and so on.
                    i = ++i % optionsCount;
                }
                // Only true right after a growing half, since a shrinking half ends at sX 0; with
                // 0.1 s halves and 1.5 s this is about the sixteenth half.
                if (elapsed >= duration && sX == sTarget)
                {
                    setContentCallback(chosenIndex);
                    ShowBack = false;
                    ShowVerification = verificationMode >= CardVerificationMode.OnSuccess;
                }

                Refresh();
            }

            // Not awaited, so the pop runs alongside the chosen sound and the 0.8 s wait.
            StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, sOri * 2.5f, 0.3f, VALROVIA.Core.Math.Ease.CubicOut, VALROVIA.Core.Math.Ease.CubicOut));
            SoundMgr.PlaySoundOnCam(settings.audioChosen, 0.4f);
            yield return new WaitForSeconds(0.8f);
            // SuccessAnimation starts 0.4 s into this 0.6 s elastic return, before the scale
            // settles.
            StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, sOri, 0.6f, VALROVIA.Core.Math.Ease.ElasticOut, VALROVIA.Core.Math.Ease.ElasticOut));
            yield return new WaitForSeconds(0.4f);

            SuccessAnimation();
        }
    }
}
