/*
 * Turns each slice on a rod into game results. Every frame, Update looks for slices that have just
 * begun, updates the rod's gradation references through ApplyCutGood or ApplyCutBad, raises
 * onRightSlice or onWrongSlice, and starts an animation coroutine on the sliceable. A good slice
 * is coloured with a material chosen by its error and hides the rod's overlay. It is then cut,
 * marked finished and moved under the destroyed container before the slice ends. A bad slice plays
 * its animation, with the error material once enough bad cuts are counted, and then ends.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceSystem : EntitySystem
    {
        [Header("Dependencies")]
        [Enject(andUpdate: true)] EntityModel<RodSliceable> rods;
        [SerializeField] private Transform destroyedContainer;
        [SerializeField] private Material rodErrorMaterial;
        [SerializeField] private List<Material> rodFeedbackMaterials;

        [Header("Parameters")]
        [SerializeField] private bool showErrorFeedback = true;
        [SerializeField] private int rodErrorFeedbackThreshold = 3; // it will start to show bad feedbacks when the counter of bad slices is equal to this

        private SliceSystem.SliceSystem sliceSystem;

        public event Action onRightSlice;
        public event Action onWrongSlice;

        public override void Start()
        {
            base.Start();
            sliceSystem = this.GetSystem<SliceSystem.SliceSystem>();
        }

        private void Update()
        {
            foreach (var slice in sliceSystem.Slices)
            {
                if (slice.JustBegun)
                {
                    var rod = slice.sliceable.GetComponent<RodSliceable>();

                    if (slice.GoodSlice)
                    {
                        // Running the coroutine on the sliceable ties its lifetime to that object
                        // rather than to this system.
                        slice.sliceable.StartCoroutine(AnimateGoodSlice(slice));
                        rod.ApplyCutGood(slice.GetRightPointLocal().y);
                        if (onRightSlice != null)
                        {
                            onRightSlice();
                        }
                    }
                    else
                    {
                        slice.sliceable.StartCoroutine(AnimateBadSlice(slice));
                        // A bad cut passes the rod value at the cut height, while a good cut
                        // passes the local height and lets the rod convert it.
                        rod.ApplyCutBad(rod.GetValueFromLocalY(slice.GetRightPointLocal().y));
                        if (onWrongSlice != null)
                        {
                            onWrongSlice();
                        }
                    }
                }
            }
        }

        private IEnumerator AnimateGoodSlice(Slice slice)
        {
            var percentageSliceErrorSelected = slice.sliceable.GetSlicePercentageError(slice.enterPosition, slice.exitPosition);
            // The material index is derived exactly like the popup message index, from the error
            // over the sliceable's epsilon, clamped to the list.
            int shaderFeedbackIndex = Mathf.Clamp(Mathf.RoundToInt(rodFeedbackMaterials.Count * percentageSliceErrorSelected / slice.sliceable.SlicePercentageEpsilon), 0, rodFeedbackMaterials.Count - 1);
            var coroutine = StartCoroutine(slice.sliceable.AnimateGoodSlice(slice.enterPosition, slice.exitPosition, 0.75f, rodFeedbackMaterials[shaderFeedbackIndex], 50, 0, 0.1f));
            yield return new WaitForSeconds(0.75f);
            var rodSliceable = slice.sliceable.GetComponent<RodSliceable>();
            rodSliceable.HideOverlayInformation();
            yield return new WaitForSeconds(0.6f);
            // The cut happens after the 0.75 s animation wait plus a further 0.6 s once the
            // overlay is hidden; ending the slice still waits for the colour animation to finish.
            slice.CutSlice(slice.sliceable.GetSlicePercentageError(slice.enterPosition, slice.exitPosition));
            rodSliceable.EndCut();
            rodSliceable.transform.SetParent(destroyedContainer, true);
            yield return coroutine;
            slice.End();
        }

        private IEnumerator AnimateBadSlice(Slice slice)
        {
            var rodSliceable = slice.sliceable.GetComponent<RodSliceable>();
            // The coroutine runs up to its first yield inside StartCoroutine, so this check sees
            // the count before ApplyCutBad increments it. With a threshold of 3, the error
            // material first shows on the third bad cut, when the count read here is 2.
            yield return StartCoroutine(slice.sliceable.AnimateBadSlice(slice.enterPosition, slice.exitPosition, 0.75f, showErrorFeedback && rodSliceable.CutBadCount >= rodErrorFeedbackThreshold - 1 ? rodErrorMaterial : null));
            slice.End();
        }
    }
}
