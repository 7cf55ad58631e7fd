/*
 * Lets the user drag a new sushi out of a dispenser. While dragging, the pointer's offset from the
 * creator is snapped to whole grid sizes and shown on a preview sushi. On release, a real sushi is
 * instantiated through Zenject with those sizes, ejected with a tween and announced through
 * OnSushiCreated. OnBeginDrag, OnDrag and OnEndDrag share sushiValues and dragDelta and must run
 * in that order. isVertical picks which lower quadrant the drag grows into and how sizes map onto
 * the sushi, and isDivision is copied onto both the preview and each created sushi.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Zenject;


namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator
{
    public class SushiDragCreator : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler, ISushiCreator
    {
        const float EjectionTweenDuration = 0.35f;

        // ----------------------------------------------------------------------------
        // INJECTIONS
        [Inject]
        private DiContainer factory;

        // ----------------------------------------------------------------------------
        // UNITY -> INSPECTOR
        [SerializeField]
        private Sushi sushiPrefab;
        [SerializeField]
        private Transform sushiContainer;
        [SerializeField]
        private bool isVertical = true;

        [SerializeField]
        private bool isDivision = false;


        [SerializeField]
        private Sushi sushi;

        [SerializeField]
        private Transform box;
        [SerializeField]
        private CircleCollider2D circleCollider;
        [SerializeField]
        private GameObject draggableNoom;
        [SerializeField]
        private Transform icon;
        [SerializeField]
        private Vector2 ejectForce = new Vector2(2f, 2f);

        [SerializeField]
        private AudioClip creationAudioClip;

        [SerializeField]
        private Animation tapPipeAnimation;

        public event Action<Sushi> OnSushiCreated;
        public event Action<SushiDragCreator> OnDragStart;
        public event Action<SushiDragCreator> OnDragEnd;

        // ----------------------------------------------------------------------------
        // PRIVATE VARIABLES

        private Camera mainCamera;

        /// <summary>
        /// Last snapped drag size: x is at least 1 on vertical creators and at most -1 otherwise,
        /// and y is at most -1 once OnDrag has run; it is reset to zero at drag start and end.
        /// </summary>
        private Vector2Int sushiValues = Vector2Int.zero;

        /// <summary>
        /// World-space offset from the creator to the pointer, after OnDrag's half-size shifts;
        /// CreateSushi reads it to decide whether the drag went far enough.
        /// </summary>
        private Vector3 dragDelta = Vector2.zero;

        /// <summary>
        /// Only stores the flag; it reaches the preview at the next OnBeginDrag and each new sushi
        /// in CreateSushi.
        /// </summary>
        public bool DivisionMode
        {
            get { return isDivision; }
            set { isDivision = value; }
        }

        private void Awake()
        {
            mainCamera = Camera.main;
            tapPipeAnimation.gameObject.SetActive(false);

            if (!isVertical)
            {
                box.localPosition = new Vector3(1f, 0.86f, 0f);
                box.localEulerAngles = new Vector3(0f, 0f, 135f);
                sushiContainer.localPosition = new Vector3(1.1f, 0.5f, 0f);
                circleCollider.offset = new Vector2(0.5f, 0.5f);
                icon.localEulerAngles = new Vector3(0f, 0f, -45f);
                tapPipeAnimation.transform.localEulerAngles = new Vector3(0f, 0f, 135f);
            }
        }

        #region Event Handlers

        public void OnPointerClick(PointerEventData eventData)
        {
            tapPipeAnimation.gameObject.SetActive(true);
            tapPipeAnimation.Stop();
            tapPipeAnimation.Play();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Keeps the pointer release that ends this drag from also playing the tap animation in
            // OnPointerClick.
            eventData.eligibleForClick = false;
            tapPipeAnimation.Stop();
            tapPipeAnimation.gameObject.SetActive(false);

            // Kills tweens registered with the noom object as target and puts the noom back at the
            // origin before it follows the pointer.
            DOTween.Kill(draggableNoom);
            draggableNoom.transform.localPosition = Vector3.zero;

            sushi.SetIsVertical(isVertical);
            sushi.DivisionMode = isDivision;
            sushi.gameObject.SetActive(true);
            sushiValues = Vector2Int.zero;

            if (null != OnDragStart)
            {
                this.OnDragStart(this);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Uses the sizes from the last OnDrag; the preview is then emptied and hidden.
            CreateSushi(sushiValues.x, sushiValues.y);
            sushi.SetValues(0, 0);
            sushi.gameObject.SetActive(false);

            sushiValues = Vector2Int.zero;

            if (null != OnDragEnd)
            {
                this.OnDragEnd(this);
            }
        }

        private void RefreshSushiFeedback(int _x, int _y)
        {
            // OnDrag keeps each size at magnitude 1 or more, so the preview is hidden only for a 1
            // by 1 size.
            if (Mathf.Abs(_x) < 2 && Mathf.Abs(_y) < 2)
            {
                sushi.gameObject.SetActive(false);
            }
            else
            {
                sushi.gameObject.SetActive(true);
            }

            // Vertical creators pass the y size first and horizontal ones pass the x size first;
            // CreateSushi uses the same mapping.
            if (isVertical)
            {
                sushi.SetValues(Mathf.Abs(_y), Mathf.Abs(_x));
            }
            else
            {
                sushi.SetValues(Mathf.Abs(_x), Mathf.Abs(_y));
            }

            sushi.transform.localPosition = ComputeLocalPosition(_x, _y);
        }

        /// <summary>
        /// Keeps negative components and zeroes positive ones, placing the sushi's origin at its
        /// most negative corner. Example: (3, -4) gives (0, -4, 0) and (-3, -4) gives (-3, -4, 0).
        /// </summary>
        private Vector3 ComputeLocalPosition(int _x, int _y)
        {
            var x = _x < 0 ? _x : 0;
            var y = _y < 0 ? _y : 0;
            return new Vector3(x, y, 0); ;
        }

        private void CreateSushi(int _x, int _y)
        {
            // Measured after OnDrag's 0.7 shifts, so in raw pointer terms a drag counts when x is
            // above -0.2 on a vertical creator, below 0.2 on a horizontal one, or when y is at or
            // below -0.3.
            if (
                (isVertical && dragDelta.x > 0.5f)
                || (!isVertical && dragDelta.x < -0.5f)
                || dragDelta.y <= -1f
                )
            {
                var newSushi = factory.InstantiatePrefab(sushiPrefab.gameObject).GetComponent<Sushi>();
                newSushi.transform.SetParent(sushiContainer);
                newSushi.DivisionMode = isDivision;
                newSushi.SetIsVertical(isVertical);
                if (isVertical)
                {
                    newSushi.SetValues(Mathf.Abs(_y), Mathf.Abs(_x));
                }
                else
                {
                    newSushi.SetValues(Mathf.Abs(_x), Mathf.Abs(_y));
                }
                newSushi.transform.localPosition = ComputeLocalPosition(_x, _y);

                // Parented first so the local position matches the preview, then detached so the
                // sushi keeps that world position independently of the creator.
                newSushi.transform.SetParent(null);

                // Stays off until ResetCreator runs at the end of the ejection punch tween.
                circleCollider.enabled = false;
                box.DOPunchScale(new Vector3(0.1f, 0.3f, 0f), 0.2f, 1, 0f).SetEase(Ease.InBack);

                SoundMgr.PlaySoundOnCam(creationAudioClip, 0.4f);

                AnimateEjection(newSushi);

                if (null != OnSushiCreated)
                {
                    this.OnSushiCreated(newSushi);
                }
            }
            else
            {
                // If sushi is too small to be created, just reset the creator back to its origin
                if (!draggableNoom.activeSelf)
                {
                    // Reached only when the noom was hidden behind the preview; after a 1 by 1
                    // drag the noom is still showing and nothing is reset here.
                    ResetCreator();
                }
            }
        }

        private void AnimateEjection(Sushi newSushi)
        {
            draggableNoom.SetActive(false);

            // We only incur a vertical ejection, horizontal ejection depends on whether we're vertical creator or not
            Vector3 ejectTarget = newSushi.transform.position + Vector3.down * ejectForce.y;
            // Example with the default ejectForce of (2, 2): a vertical creator sends the sushi 2
            // down and 2 right, and a horizontal one sends it 2 down and 2 left.
            if (isVertical)
            {
                ejectTarget.x += ejectForce.x;
            }
            else
            {
                ejectTarget.x -= ejectForce.x;
            }

            // Both tweens last 0.35 × 0.75 = 0.2625 s; when the punch tween completes, control
            // passes to ResetCreator.
            newSushi.transform.DOMove(ejectTarget, EjectionTweenDuration * 0.75f);
            newSushi.transform.DOPunchScale(Vector3.one * 0.15f, EjectionTweenDuration * 0.75f, 1, 0).OnComplete(ResetCreator);
        }

        /// <summary>
        /// Also called by the division switcher. Completes any running noom tween, restarts the
        /// noom from a fixed offset for the current orientation, eases it back to the origin over 1
        /// s and turns the collider back on.
        /// </summary>
        public void ResetCreator()
        {
            draggableNoom.SetActive(true);
            draggableNoom.transform.DOComplete();
            if (isVertical)
            {
                draggableNoom.transform.localPosition = new Vector3(-0.54f, 0.54f, 1f);
            }
            else
            {
                draggableNoom.transform.localPosition = new Vector3(0.6f, 0.6f, 1f);
            }

            draggableNoom.transform.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.OutBack);

            circleCollider.enabled = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 screenEventPos = eventData.position;

            var worldPos = mainCamera.ScreenToWorldPoint(screenEventPos);
            dragDelta = worldPos - transform.position;

            draggableNoom.transform.position = worldPos;

            // Snap draggable noom to closest quadrant
            if (isVertical)
            {
                dragDelta.x += 0.7f;// Fits halfsize of noom
                // Clamps the noom to the lower-right quadrant of the creator (x ≥ 0, y ≤ 0); the
                // horizontal branch uses the lower-left quadrant instead.
                draggableNoom.transform.localPosition =
                    new Vector3(Mathf.Max(0, draggableNoom.transform.localPosition.x),
                                Mathf.Min(0, draggableNoom.transform.localPosition.y),
                                0);
                // Rounded up and kept at 1 or more. Example: raw x 2.1 becomes 2.8 and then 3; raw
                // x -1 becomes -0.3, rounds to 0 and is raised to 1.
                sushiValues.x = Mathf.CeilToInt(dragDelta.x);
                sushiValues.x = Mathf.Max(sushiValues.x, 1);
            }
            else
            {
                dragDelta.x -= 0.7f;// Fits halfsize of noom
                draggableNoom.transform.localPosition =
                    new Vector3(Mathf.Min(0, draggableNoom.transform.localPosition.x),
                                Mathf.Min(0, draggableNoom.transform.localPosition.y),
                                0);
                // Mirror of the vertical case: rounded down and kept at -1 or less, so raw -2.1
                // becomes -2.8 and then -3.
                sushiValues.x = Mathf.FloorToInt(dragDelta.x);
                sushiValues.x = Mathf.Min(sushiValues.x, -1);
            }

            dragDelta.y -= 0.7f;// Fits halfsize of noom
            // Example: raw y -1.5 becomes -2.2 and floors to -3; any raw y at or above -0.3 gives
            // -1.
            sushiValues.y = Mathf.FloorToInt(dragDelta.y);
            sushiValues.y = Mathf.Min(sushiValues.y, -1);

            RefreshSushiFeedback(sushiValues.x, sushiValues.y);

            // The noom and the preview are never visible together: the noom shows only while the
            // preview is hidden.
            draggableNoom.SetActive(!sushi.gameObject.activeSelf);
        }

        #endregion
    }
}
