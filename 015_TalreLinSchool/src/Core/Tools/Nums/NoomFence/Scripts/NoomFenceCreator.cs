/*
 * Lets the user drag a value out of a pipe handle to create number fences, and keeps track of
 * every fence on the board. Drag events from the addition, subtraction and ruler handles feed
 * OnNoomDragged. The first drag past a small distance instantiates a fence, and later drags
 * convert the handle offset into its value. On release the fence is either cancelled (value zero)
 * or ejected, then handed to the trash, automatic layout, merging and expression labels. The
 * fields named BeingCreated hold the single in-progress fence and are cleared together by
 * ResetDragHandle. The two toggle switches choose laser (negative) versus positive fences and dots
 * versus nooms display, and a cap on total absolute value blocks new creation.
 */
using DG.Tweening;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Nums.NoomFence.Scripts
{
    public class NoomFenceCreator : MonoBehaviour
    {
        [Inject] protected IInstantiator factoryGameObject;
        [Inject] MultiTouchMgr multiTouchManager;

        [Tooltip("Handles to drag and create NoomFences")]
        [SerializeField]
        Dragable noomDragHandleAddition;
        [SerializeField]
        Dragable noomDragHandleSubtraction;
        [SerializeField]
        Dragable rulerDragHandle;
        [SerializeField]
        float ejectForce = 3;
        [SerializeField]
        GameObject dragHandleIconNooms;
        [SerializeField]
        GameObject dragHandleIconLaser;
        [SerializeField]
        GameObject dragHandleIconDots;

        [SerializeField]
        GameObject noomFencePrefab;
        [SerializeField]
        Poubelle.Trash trash;
        [SerializeField]
        NoomFenceExpressionTextLabel noomFenceExpressionTextLabelPrefab;
        [SerializeField]
        NoomFenceExpressionManager noomFenceExpressionManager;
        [SerializeField]
        NoomFenceAutomaticLayout noomFenceAutomaticLayout;

        [SerializeField]
        ToggleSliderSnap representationSwitch;
        [SerializeField]
        ToggleSliderSnap operationSwitch;
        [SerializeField]
        NoomFenceSlicer noomFenceSlicer;

        [SerializeField]
        GameObject onboardingAnimation;
        [SerializeField]
        Animator animator;
        [SerializeField]
        Animation tapPipeAnimation;

        [SerializeField]
        AudioSource audioSource;
        [SerializeField]
        AudioClip noomfenceCreationClip;
        [SerializeField]
        AudioClip laserCreationClip;

        [SerializeField]
        Camera mainCamera;

        private Dragable currentNoomDragHandle;
        private GameObject currentNoomDragHandleIcon;

        /// <summary>
        /// Fences added through AddNoomfenceToScene. The fence still being dragged out is not
        /// listed until EjectNoomfence adds it.
        /// </summary>
        List<NoomFence> fencesInScene = new List<NoomFence>();
        /// <summary>
        /// Non-null exactly while a fence is being dragged out. OnNoomDragged uses this to choose
        /// between creating and resizing.
        /// </summary>
        private ValuableBase valuableBeingCreated = null;
        public NoomFence NoomFenceBeingCreated { get { return noomFenceBeingCreated; } }
        private NoomFence noomFenceBeingCreated = null;
        private GoAvoidance noomFenceBeingCreatedAvoidance;
        private DraggableNoomFence noomFenceBeingCreatedDraggable;
        private NoomFenceMergeable noomFenceBeingCreatedMergeable;

        /// <summary>
        /// Arc tween for the non-layout ejection. IsAnimatingEjection checks it so drags and
        /// repositioning are ignored mid-flight.
        /// </summary>
        Tween ejectionTween;
        /// <summary>
        /// True when the operation switch selects subtraction. New fences then get negated values
        /// and the LASER displayer.
        /// </summary>
        bool createLaser = false;

        const float EjectionTweenDuration = 0.5f;
        const float EjectionJumpHeight = 1.5f;
        const float ShakeInstensity = 0.3f;

        /// <summary>
        /// Cap on the sum of absolute fence values. CheckMaxFencesInScene compares against it.
        /// </summary>
        const int MaxValueInScene = 200;
        bool canCreateMoreFences = true;

        /// <summary>
        /// Place value used when converting handle offset to a value, and passed on to every new
        /// fence and label.
        /// </summary>
        int numberBase = 10;

        bool onboardingComplete = false;

        public List<NoomFence> FencesInScene { get { return fencesInScene; } }

        public int NumberBase { set => numberBase = value; }

        /// <summary>
        /// Signed sum, so fences of 25 and -10 give 15, unlike the absolute sum used by the cap
        /// check.
        /// </summary>
        public int GetTotalFencesValue()
        {
            int totalFenceValue = 0;
            fencesInScene.ForEach(x => { totalFenceValue += x.Value; });
            return totalFenceValue;
        }

        /// <summary>
        /// Wires every handle, switch, slicer and trash event to this component, starts in
        /// addition/nooms mode and schedules the onboarding hint after 3 seconds.
        /// </summary>
        void Awake()
        {
            noomDragHandleAddition.m_OnNewPos += OnNoomDragged;
            noomDragHandleAddition.m_TouchDown += OnAdditionDragHandleTouchDown;
            noomDragHandleAddition.m_ClickedUp += OnPipeClicked;
            noomDragHandleSubtraction.m_OnNewPos += OnNoomDragged;
            noomDragHandleSubtraction.m_TouchDown += OnSubtractionDragHandleTouchDown;
            noomDragHandleSubtraction.m_ClickedUp += OnPipeClicked;

            rulerDragHandle.m_OnNewPos += OnRulerDragged;

            noomDragHandleAddition.m_DraggedEnd += OnNoomDragEnd;
            noomDragHandleSubtraction.m_DraggedEnd += OnNoomDragEnd;
            rulerDragHandle.m_DraggedEnd += OnRulerDragEnd;
            rulerDragHandle.m_ClickedUpTch += OnRulerClickedUp;

            representationSwitch.OnToggle.AddListener(OnRepresentationSwitchValueChanged);
            operationSwitch.OnToggle.AddListener(OnAdditionSubtractionValueChanged);

            noomFenceSlicer.eventSlice.AddListener(OnNoomFenceSlicingCreatesNewFence);
            noomFenceSlicer.eventDestroy.AddListener(OnNoomFenceDestroyed);

            trash.m_EvtDestroyGo.AddListener(OnNoomfenceTrashed);

            currentNoomDragHandle = noomDragHandleAddition;
            SetDragHandleIcon(dragHandleIconNooms);

            onboardingAnimation.SetActive(false);
            this.Invoke("ShowOnboardingAnimation", 3f);
        }

        /// <summary>
        /// Restarts the 3-second onboarding timer only when becoming visible, so a hidden tool
        /// never shows the hint.
        /// </summary>
        public void ToggleVisible(bool visible)
        {
            this.CancelInvoke("ShowOnboardingAnimation");
            if (visible)
                this.Invoke("ShowOnboardingAnimation", 3f);

            rulerDragHandle.gameObject.SetActive(visible);
            animator.gameObject.SetActive(visible);
        }

        void ShowOnboardingAnimation()
        {
            onboardingAnimation.SetActive(true);
        }

        void SetDragHandleIcon(GameObject newActiveIcon)
        {
            HideAllDragHandleIcons();
            currentNoomDragHandleIcon = newActiveIcon;
            currentNoomDragHandleIcon.SetActive(true);
        }

        void HideAllDragHandleIcons()
        {
            dragHandleIconNooms.SetActive(false);
            dragHandleIconLaser.SetActive(false);
            dragHandleIconDots.SetActive(false);
        }

        /// <summary>
        /// Compares the handle's xy offset from its rest position against 0.5, ignoring z. For
        /// example, offset (0.3, 0.35) has magnitude about 0.46 and creates nothing yet.
        /// </summary>
        bool IsDragDistanceEnoughToCreateNoom()
        {
            return ((Vector2)currentNoomDragHandle.transform.localPosition).magnitude > 0.5f;
        }

        /// <summary>
        /// A tap on the ruler acts as a drag to the tapped point followed by a release, so one tap
        /// creates and ejects a fence of that value.
        /// </summary>
        void OnRulerClickedUp(Touchable t)
        {
            if (IsAnimatingEjection())
                return;

            OnRulerDragged(t);
            OnRulerDragEnd();
        }

        /// <summary>
        /// Moves the current handle to the pointer's world position, keeping the handle's own z so
        /// it stays on its plane. The move is then treated as a normal handle drag.
        /// </summary>
        void OnRulerDragged(Touchable t)
        {
            if (IsAnimatingEjection())
                return;
            Vector3 mousePos = multiTouchManager.MousePosition();
            Vector3 worldMousePos = mainCamera.ScreenToWorldPoint(mousePos);
            worldMousePos.z = currentNoomDragHandle.transform.position.z;
            currentNoomDragHandle.transform.position = worldMousePos;
            OnNoomDragged(t);
            currentNoomDragHandleIcon.SetActive(false);
        }

        /// <summary>
        /// Clamping first means the value is always read from a position inside the allowed area.
        /// When the cap is reached the handle is pinned at zero, so no fence can be created.
        /// </summary>
        void OnNoomDragged(Touchable t)
        {
            ClampDragArea();
            if (valuableBeingCreated == null)
            {
                if (IsDragDistanceEnoughToCreateNoom())
                {
                    CreateNoom();
                }
            }
            else
            {
                int noomValue = ConvertDistanceToNoomValue();
                if (valuableBeingCreated.Value != noomValue)
                {
                    valuableBeingCreated.SetValue(noomValue, 1000f);
                }

                // The pipe icon stays visible only while the value is still zero.
                currentNoomDragHandleIcon.SetActive(Mathf.Abs(noomValue) < 1);
            }
        }

        /// <summary>
        /// Touching a handle re-evaluates the cap and shakes the pipe as feedback when no more
        /// fences are allowed.
        /// </summary>
        void OnAdditionDragHandleTouchDown()
        {
            CheckMaxFencesInScene();
            if (!canCreateMoreFences)
                StartCoroutine(ShakeCoroutine(animator.transform));
        }

        void OnSubtractionDragHandleTouchDown()
        {
            CheckMaxFencesInScene();
            if (!canCreateMoreFences)
                StartCoroutine(ShakeCoroutine(animator.transform));
        }

        /// <summary>
        /// Stop before Play restarts the tap animation from its start even if it is already
        /// running.
        /// </summary>
        void OnPipeClicked()
        {
            if (canCreateMoreFences)
            {
                tapPipeAnimation.Stop();
                tapPipeAnimation.Play();
            }
            else
            {
                StartCoroutine(ShakeCoroutine(animator.transform));
            }
        }

        private IEnumerator ShakeCoroutine(Transform transformToShake)
        {
            yield return TalreLin.School.Utilities.AnimationUtils.Shake(transformToShake, 0.5f, ShakeInstensity, false, true, null);
        }

        /// <summary>
        /// The x range of 0..10 limits the tens part, and y runs from 0.35 up to the number base.
        /// Because the ceiling of 0.35 is 1, a created fence always has at least one unit.
        /// </summary>
        void ClampDragArea()
        {
            if (canCreateMoreFences)
            {
                Vector3 pos = currentNoomDragHandle.transform.localPosition;
                pos.x = Mathf.Clamp(pos.x, 0, 10);
                pos.y = Mathf.Clamp(pos.y, 0.35f, numberBase); // cannot have less than 1 numberBase^0 in a single noomfence
                currentNoomDragHandle.transform.localPosition = pos;
            }
            else
            {
                currentNoomDragHandle.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Whole x steps count as groups of numberBase and y rounds up to units. With base 10,
        /// x=2.3 and y=4.1 give 2*10 + 5 = 25, clamped to 0..100, and negated to -25 in laser mode.
        /// </summary>
        int ConvertDistanceToNoomValue()
        {
            int noomValue = Mathf.FloorToInt(currentNoomDragHandle.transform.localPosition.x) * numberBase + Mathf.CeilToInt(currentNoomDragHandle.transform.localPosition.y);
            noomValue = Mathf.Clamp(noomValue, 0, 100);
            if (createLaser)
            {
                noomValue = -noomValue;
            }
            return noomValue;
        }

        /// <summary>
        /// Anchors the in-progress fence at local (0.5, 0, 0) of this creator and copies its scale,
        /// so the fence follows the pipe.
        /// </summary>
        void UpdateNoomFenceBeingCreatedPosition()
        {
            if (noomFenceBeingCreated != null)
            {
                noomFenceBeingCreated.transform.position = transform.TransformPoint(new Vector3(0.5f, 0, 0));
                noomFenceBeingCreated.transform.localScale = transform.localScale;
            }
        }

        /// <summary>
        /// DOTween.IsTweening on the transform also covers the scale tweens from ScaleOnEjection,
        /// not just the arc tween.
        /// </summary>
        bool IsAnimatingEjection()
        {
            if (noomFenceBeingCreated != null && DOTween.IsTweening(noomFenceBeingCreated.transform))
                return true;
            if (ejectionTween != null && ejectionTween.IsPlaying())
                return true;
            return false;
        }

        /// <summary>
        /// Running in LateUpdate places the fence after this frame's other position changes. It is
        /// skipped during ejection so the tween alone moves the fence.
        /// </summary>
        void LateUpdate()
        {
            if (IsAnimatingEjection())
                return;

            UpdateNoomFenceBeingCreatedPosition();
        }

        /// <summary>
        /// Starts an interactive creation. Merging and avoidance stay off until ejection, and the
        /// fence is not yet in fencesInScene or registered with the trash.
        /// </summary>
        void CreateNoom()
        {
            onboardingAnimation.SetActive(false);
            this.CancelInvoke("ShowOnboardingAnimation");
            GameObject noomfence = factoryGameObject.InstantiatePrefab(noomFencePrefab);
            noomFenceBeingCreated = noomfence.GetComponent<NoomFence>();
            noomFenceBeingCreated.NumberBase = numberBase;
            valuableBeingCreated = noomfence.GetComponent<ValuableBase>();
            valuableBeingCreated.SetValue(ConvertDistanceToNoomValue(), 1000f);
            noomFenceBeingCreatedMergeable = noomfence.GetComponent<NoomFenceMergeable>();
            noomFenceBeingCreatedMergeable.MergeEnable = false;
            //// Move away avoidable entities
            noomFenceBeingCreatedAvoidance = noomfence.GetComponentInChildren<GoAvoidance>();
            noomFenceBeingCreatedAvoidance.m_IsActive = false;
            noomFenceBeingCreatedDraggable = noomfence.GetComponentInChildren<DraggableNoomFence>();

            var displayerManager = noomfence.GetComponentInChildren<NoomFenceDisplayerManager>();
            if (createLaser)
            {
                displayerManager.SetDisplayer(NoomFenceDisplayerType.LASER);
            }
            else
            {
                var representation = representationSwitch.IsOn ? NoomFenceDisplayerType.DOTS : NoomFenceDisplayerType.NOOMS;
                displayerManager.SetDisplayer(representation);
            }

            UpdateNoomFenceBeingCreatedPosition();
            AddExpressionLabel(valuableBeingCreated);
        }

        /// <summary>
        /// Creates a finished fence in one step, with no drag or ejection, at a random spot with x
        /// in -2..2 and y in -4..-2. It then runs the same hand-off steps as CreationComplete. The
        /// value is taken as given, without the 0..100 clamp.
        /// </summary>
        void CreateNoom(int noomValue)
        {
            //// Creation ////
            onboardingAnimation.SetActive(false);
            GameObject noomfence = factoryGameObject.InstantiatePrefab(noomFencePrefab);
            noomFenceBeingCreated = noomfence.GetComponent<NoomFence>();
            noomFenceBeingCreated.NumberBase = numberBase;
            valuableBeingCreated = noomfence.GetComponent<ValuableBase>();
            valuableBeingCreated.SetValue(noomValue, 1000f);
            var displayerManager = noomfence.GetComponentInChildren<NoomFenceDisplayerManager>();
            if (noomValue < 0)
                displayerManager.SetDisplayer(NoomFenceDisplayerType.LASER);
            else
                displayerManager.SetDisplayer(representationSwitch.IsOn ? NoomFenceDisplayerType.DOTS : NoomFenceDisplayerType.NOOMS);
            noomFenceBeingCreated.transform.position = new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), UnityEngine.Random.Range(-2.0f, -4.0f), 0);

            AddExpressionLabel(valuableBeingCreated);
            AddNoomfenceToScene(noomFenceBeingCreated);

            trash.RegisterGO(valuableBeingCreated.gameObject);
            currentNoomDragHandle.gameObject.SetActive(true);
            noomFenceAutomaticLayout.AddNoomfence(noomFenceBeingCreated);
            ResetDragHandle();
        }

        /// <summary>
        /// For example, "12|-3||0" splits into "12", "-3" and "0". The empty entry is dropped and 0
        /// is skipped, so this creates 12 and a -3 laser.
        /// </summary>
        public void GetNoomFromString(string str)
        {
            List<string> values = str.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (values.Count > 0)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    try
                    {
                        int noomValue = int.Parse(values[i]);
                        if (noomValue != 0)
                        {
                            CreateNoom(noomValue);
                        }
                    }
                    catch (FormatException)
                    {
                        // Any fences from earlier entries in the string have already been created
                        // when this is thrown. Only FormatException is rewrapped, so an
                        // out-of-range number surfaces as OverflowException.
                        throw new FormatException(str + " : is not a valid formatting");
                    }
                }
            }
        }

        /// <summary>
        /// Uses absolute values, so fences of 100 and -100 total 200 and block creation. The
        /// animator flag is synced, and any pending create trigger is cleared when blocked.
        /// </summary>
        void CheckMaxFencesInScene()
        {
            int totalValueInScene = 0;
            fencesInScene.ForEach(x => { totalValueInScene += Mathf.Abs(x.Value); });
            canCreateMoreFences = totalValueInScene < MaxValueInScene;
            animator.SetBool("canCreateMoreFences", canCreateMoreFences);
            if (!canCreateMoreFences)
                animator.ResetTrigger("createNoomfence");
        }

        /// <summary>
        /// Builds a label that follows the valuable's value and registers it as a term in the
        /// expression manager.
        /// </summary>
        void AddExpressionLabel(ValuableBase valuable)
        {
            NoomFenceExpressionTextLabel noomFenceExpressionTextLabel = Instantiate(noomFenceExpressionTextLabelPrefab);

            noomFenceExpressionTextLabel.Valuable = valuable;
            noomFenceExpressionTextLabel.NumberBase = numberBase;
            noomFenceExpressionTextLabel.AutoUpdateWhenValueChanges();
            noomFenceExpressionManager.AddTerm(noomFenceExpressionTextLabel);
        }

        /// <summary>
        /// Ruler releases during an ejection are dropped so they cannot end the in-flight fence's
        /// creation.
        /// </summary>
        void OnRulerDragEnd()
        {
            if (IsAnimatingEjection())
                return;
            OnNoomDragEnd();
        }

        /// <summary>
        /// A release with a non-zero value ejects the fence, a zero value discards it, and a
        /// release before any fence existed just snaps the handle back.
        /// </summary>
        void OnNoomDragEnd()
        {
            if (valuableBeingCreated != null)
            {
                if (Mathf.Abs(valuableBeingCreated.Value) > 0)
                {
                    CompleteOnboarding();
                    EjectNoomfence();
                }
                else
                {
                    CancelCreation();
                }
            }
            else
            {
                ResetDragHandle();
            }
        }

        /// <summary>
        /// Onboarding only counts as complete once a fence larger than 10 in magnitude has been
        /// made.
        /// </summary>
        void CompleteOnboarding()
        {
            if (Mathf.Abs(valuableBeingCreated.Value) > 10)
            {
                this.onboardingComplete = true;
            }
        }

        /// <summary>
        /// Removes the label before destroying the object, and brings the hint back if the board is
        /// empty and onboarding is unfinished.
        /// </summary>
        void CancelCreation()
        {
            noomFenceExpressionManager.DestroyExpressionLabelForObject(valuableBeingCreated.gameObject);
            UnityEngine.Object.Destroy(valuableBeingCreated.gameObject);
            ResetDragHandle();
            if (fencesInScene.Count == 0 && !this.onboardingComplete)
                onboardingAnimation.SetActive(true);
        }

        /// <summary>
        /// Adding to the scene first makes the cap and merge subscriptions cover the new fence.
        /// With automatic layout the hand-off is immediate. Otherwise the handle is hidden and
        /// avoidance enabled until the arc tween ends.
        /// </summary>
        void EjectNoomfence()
        {
            animator.SetTrigger("createNoomfence");
            AddNoomfenceToScene(noomFenceBeingCreated);

            if (noomFenceAutomaticLayout.IsEnabled())
            {
                ScaleOnEjection();
                CreationComplete();
            }
            else
            {
                currentNoomDragHandle.gameObject.SetActive(false);
                noomFenceBeingCreatedAvoidance.m_IsActive = true;
                ScaleOnEjection();
                AnimateNoomfenceEjection();
            }

            // Sound creation
            audioSource.clip =
            createLaser ?
            laserCreationClip :
            noomfenceCreationClip;
            audioSource.Play();
        }

        /// <summary>
        /// Completing the tween jumps the fence to its end point and fires EjectionComplete, so
        /// grabbing the fence mid-flight finishes its hand-off first.
        /// </summary>
        void CancelEjectionOnDragStart()
        {
            ejectionTween.Complete();
        }

        /// <summary>
        /// Moves the fence linearly to ejectForce right and 2 up, plus a sine hump of 1.5. With
        /// ejectForce 3 from (0,0), the halfway point is (1.5, 1 + 1.5) = (1.5, 2.5). OutExpo
        /// easing applies to the progress value.
        /// </summary>
        void AnimateNoomfenceEjection()
        {
            Vector3 initialPosition = noomFenceBeingCreated.transform.position;
            Vector3 endPosition = noomFenceBeingCreated.transform.position + Vector3.right * ejectForce + Vector3.up * 2;
            float animPercent = 0f;
            ejectionTween = DOTween.To(() => { return animPercent; }, (y) => { animPercent = y; }, 1, EjectionTweenDuration).OnUpdate(() =>
            {
                Vector2 animPosition = Vector2.Lerp(initialPosition, endPosition, animPercent);
                animPosition.y += EjectionJumpHeight * Mathf.Sin(animPercent * Mathf.PI);
                noomFenceBeingCreated.transform.position = animPosition;
            }).SetEase(Ease.OutExpo);
            ejectionTween.onComplete += EjectionComplete;
            noomFenceBeingCreatedDraggable.m_DraggedStart += CancelEjectionOnDragStart;
        }

        /// <summary>
        /// A fence enlarged by the creator's scale shrinks back to 1, and any other fence gets a
        /// short punch instead.
        /// </summary>
        void ScaleOnEjection()
        {
            if (noomFenceBeingCreated.transform.localScale.x > 1)
            {
                // Make it smaller
                noomFenceBeingCreated.transform.DOScale(Vector3.one, EjectionTweenDuration).SetEase(Ease.InOutBack);

            }
            else
            {
                // Make it bigger
                noomFenceBeingCreated.transform.DOPunchScale(Vector3.one * 0.15f, 0.375f, 1, 0f);
            }
        }

        /// <summary>
        /// Unsubscribes both the tween callback and the drag-start hook before the shared
        /// references are cleared by ResetDragHandle.
        /// </summary>
        void EjectionComplete()
        {
            // Cleanup
            if (ejectionTween != null)
                ejectionTween.onComplete -= EjectionComplete;
            ejectionTween = null;
            noomFenceBeingCreatedDraggable.m_DraggedStart -= CancelEjectionOnDragStart;

            CreationComplete();
        }

        /// <summary>
        /// Final hand-off of the in-progress fence. Merging, disabled since CreateNoom, is switched
        /// on only here.
        /// </summary>
        void CreationComplete()
        {
            trash.RegisterGO(valuableBeingCreated.gameObject);
            currentNoomDragHandle.gameObject.SetActive(true);
            noomFenceAutomaticLayout.AddNoomfence(noomFenceBeingCreated);
            noomFenceBeingCreatedMergeable.MergeEnable = true;
            ResetDragHandle();
        }

        /// <summary>
        /// Snaps both the current handle and the ruler handle home and clears every in-progress
        /// reference, so the next drag starts a new fence.
        /// </summary>
        void ResetDragHandle()
        {
            currentNoomDragHandleIcon.SetActive(true);
            currentNoomDragHandle.transform.localPosition = Vector3.zero; // fast reset instead of tween
            rulerDragHandle.transform.localPosition = Vector3.zero; // ruler handle needs to reset together
            valuableBeingCreated = null;
            noomFenceBeingCreatedAvoidance = null;
            noomFenceBeingCreatedDraggable = null;
            noomFenceBeingCreatedMergeable = null;
            noomFenceBeingCreated = null;
        }

        /// <summary>
        /// Laser mode swaps the active handle to the subtraction one and starts its looping sprite
        /// animation. Otherwise the addition handle shows the dots or nooms icon to match the
        /// representation switch.
        /// </summary>
        void UpdateActiveDragHandleIcon()
        {
            if (createLaser)
            {
                currentNoomDragHandle = noomDragHandleSubtraction;
                SetDragHandleIcon(dragHandleIconLaser);
                dragHandleIconLaser.GetComponentInChildren<SpriteSheet>().PlayAnim(0.15f, true, new int[] { 0, 1, 2, 3, 4, 5, 6 });
            }
            else
            {
                currentNoomDragHandle = noomDragHandleAddition;
                if (representationSwitch.IsOn)
                {
                    SetDragHandleIcon(dragHandleIconDots);
                }
                else
                {
                    SetDragHandleIcon(dragHandleIconNooms);
                }
            }
        }

        /// <summary>
        /// Drops entries whose objects were destroyed before iterating. Only positive fences switch
        /// display, so lasers keep theirs. SetValue with the same value is called to refresh the
        /// label.
        /// </summary>
        void OnRepresentationSwitchValueChanged(bool status)
        {
            fencesInScene.RemoveAll(x => x == null);
            var representation = status ? NoomFenceDisplayerType.DOTS : NoomFenceDisplayerType.NOOMS;
            //// change representations for existing Noomfences
            foreach (var fence in fencesInScene)
            {
                if (fence.Value > 0)
                {
                    fence.GetComponentInChildren<NoomFenceDisplayerManager>().SetDisplayer(representation);
                    fence.SetValue(fence.Value); //Trigger expression update
                }
            }
            UpdateActiveDragHandleIcon();
        }

        /// <summary>
        /// Clears any queued create trigger so the animator cannot play it in the new mode, and
        /// restarts the onboarding timer unless onboarding is complete.
        /// </summary>
        void OnAdditionSubtractionValueChanged(bool operationSwitchValue)
        {
            createLaser = operationSwitchValue;
            animator.SetBool("isAddition", !createLaser);
            animator.ResetTrigger("createNoomfence");

            UpdateActiveDragHandleIcon();

            if (createLaser)
            {
                StartCoroutine(PlaySoundWithDelay(laserCreationClip, 0.8f));
            }

            onboardingAnimation.SetActive(false);
            this.CancelInvoke("ShowOnboardingAnimation");
            if (!this.onboardingComplete)
                this.Invoke("ShowOnboardingAnimation", 3f);
        }

        IEnumerator PlaySoundWithDelay(AudioClip audioClip, float delay)
        {
            yield return new WaitForSeconds(delay);
            SoundMgr.PlaySoundOnCam(audioClip, 0.4f, false);
        }

        /// <summary>
        /// Shared cleanup for fences removed by the slicer, the trash, the fence's own OnRemove or
        /// DestroyAll. It unsubscribes, removes the fence from the list, layout and expression,
        /// then recalculates the cap.
        /// </summary>
        void OnNoomFenceDestroyed(NoomFence noomFence)
        {
            noomFence.GetComponentInChildren<NoomFenceMerger>().onMergeRequest -= OnFencesMergeRequest;
            noomFence.OnRemove -= OnNoomFenceDestroyed;
            fencesInScene.Remove(noomFence);
            noomFenceAutomaticLayout.RemoveNoomfence(noomFence);
            noomFenceExpressionManager.DestroyExpressionLabelForObject(noomFence.gameObject);
            CheckMaxFencesInScene();
        }

        /// <summary>
        /// Each fence added here is paired with the unsubscriptions in OnNoomFenceDestroyed.
        /// </summary>
        void AddNoomfenceToScene(NoomFence noomFence)
        {
            fencesInScene.Add(noomFence);
            noomFence.OnRemove += OnNoomFenceDestroyed;
            CheckMaxFencesInScene();
            noomFence.GetComponentInChildren<NoomFenceMerger>().onMergeRequest += OnFencesMergeRequest;
        }

        /// <summary>
        /// Merge requests run as coroutines on this component, so they keep going after the request
        /// handler returns.
        /// </summary>
        void OnFencesMergeRequest(NoomFenceMerger merger, NoomFenceMergeable mergeable)
        {
            StartCoroutine(merger.ComputeMerge(mergeable));
        }

        /// <summary>
        /// The slice result may already have an expression term, so a label is only added when none
        /// exists for it.
        /// </summary>
        void OnNoomFenceSlicingCreatesNewFence(NoomFence slicedNoomFence)
        {
            var valuable = slicedNoomFence.GetComponent<ValuableBase>();
            AddNoomfenceToScene(slicedNoomFence);
            noomFenceAutomaticLayout.AddNoomfence(slicedNoomFence);

            if (!noomFenceExpressionManager.HasTermForValuable(valuable))
            {
                AddExpressionLabel(valuable);
            }
        }

        void OnNoomfenceTrashed(GameObject trashedGameObject)
        {
            var fence = trashedGameObject.GetComponent<NoomFence>();
            if (fence != null)
            {
                OnNoomFenceDestroyed(fence);
            }
        }

        /// <summary>
        /// Reverses every subscription made in Awake and AddNoomfenceToScene. The merger null check
        /// lets fences without one be skipped.
        /// </summary>
        private void Destroy()
        {
            foreach (var fence in fencesInScene)
            {
                fence.OnRemove -= OnNoomFenceDestroyed;
                var merger = fence.GetComponentInChildren<NoomFenceMerger>();
                if (merger != null)
                    merger.onMergeRequest -= OnFencesMergeRequest;
            }
            noomDragHandleAddition.m_OnNewPos -= OnNoomDragged;
            noomDragHandleAddition.m_TouchDown -= OnAdditionDragHandleTouchDown;
            noomDragHandleAddition.m_ClickedUp -= OnPipeClicked;
            noomDragHandleSubtraction.m_OnNewPos -= OnNoomDragged;
            noomDragHandleSubtraction.m_TouchDown -= OnSubtractionDragHandleTouchDown;
            noomDragHandleSubtraction.m_ClickedUp -= OnPipeClicked;

            rulerDragHandle.m_OnNewPos -= OnRulerDragged;

            noomDragHandleAddition.m_DraggedEnd -= OnNoomDragEnd;
            noomDragHandleSubtraction.m_DraggedEnd -= OnNoomDragEnd;
            rulerDragHandle.m_DraggedEnd -= OnRulerDragEnd;
            rulerDragHandle.m_ClickedUpTch -= OnRulerClickedUp;

            representationSwitch.OnToggle.RemoveListener(OnRepresentationSwitchValueChanged);
            operationSwitch.OnToggle.RemoveListener(OnAdditionSubtractionValueChanged);

            noomFenceSlicer.eventSlice.RemoveListener(OnNoomFenceSlicingCreatesNewFence);
            noomFenceSlicer.eventDestroy.RemoveListener(OnNoomFenceDestroyed);

            trash.m_EvtDestroyGo.RemoveListener(OnNoomfenceTrashed);
        }

        /// <summary>
        /// Iterates a copy because OnNoomFenceDestroyed removes each fence from fencesInScene.
        /// </summary>
        public void DestroyAll()
        {
            NoomFence[] copy = new NoomFence[fencesInScene.Count()];
            fencesInScene.CopyTo(copy);
            foreach (var fence in copy)
            {
                OnNoomFenceDestroyed(fence);
                UnityEngine.Object.Destroy(fence.gameObject);
            }
        }
    }
}
