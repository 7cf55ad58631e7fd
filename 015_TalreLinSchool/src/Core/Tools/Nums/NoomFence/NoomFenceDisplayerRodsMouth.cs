/*
 * Adds an animated mouth to a horizontal rod display and opens or closes it as fences approach and
 * merge. Each time the rods are redrawn, the previous animator is destroyed and its merge
 * subscriptions are dropped. A fresh animator is then instantiated under the rod, hidden,
 * subscribed to the merger's enter and exit events and the mergeable's merge events, and given the
 * new value and base. Clearing the rods destroys it.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using TalreLin.School.Core.Tools.Nums.NoomFence;
using SortingGroup = UnityEngine.Rendering.SortingGroup;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceDisplayerRodsMouth : MonoBehaviour
    {
        [SerializeField] private NoomFenceDisplayerRods rod;
        [SerializeField] private NoomFenceAnimator noomFenceAnimatorPrefab;

        [SerializeField] private NoomFenceAnimator mouthsAnimator;

        [SerializeField] private NoomFenceMerger noomFenceMerger;
        [SerializeField] private NoomFenceMergeable noomFenceMergeable;

        private void Awake()
        {
            rod.Refreshed.AddListener(HandleViewRefreshed);
            rod.Cleared.AddListener(HandleCleared);
        }

        private void CreateAnimatedMouths()
        {
            // The null check keeps the merger and mergeable handlers from being subscribed twice;
            // HandleViewRefreshed nulls the field first, so each refresh builds a new animator.
            if (mouthsAnimator == null)
            {
                noomFenceMerger.onEnter += HandleNoomFenceMergableEnter;
                noomFenceMerger.onExit += HandleNoomFenceMergableExit;

                noomFenceMergeable.mergeStarts += HandleStartMerge;
                noomFenceMergeable.beforeManualMerge += HandleBeforeManualMerge;
                
                mouthsAnimator = Instantiate(noomFenceAnimatorPrefab);
                mouthsAnimator.transform.SetParent(rod.transform);
                mouthsAnimator.transform.localScale = Vector3.one;
                mouthsAnimator.gameObject.SetActive(false);
            }
        }
        
        private void HandleStartMerge(NoomFenceMergeable targetFence, NoomFenceMergeable megedInFence)
        {
            // Stops the mouth only when this fence is the merge target; the laser display, by
            // contrast, reacts when its fence is the one merged in.
            if (noomFenceMergeable == targetFence)
            {
                mouthsAnimator.Stop();
            }
        }

        private void HandleBeforeManualMerge()
        {
            mouthsAnimator.gameObject.SetActive(true);
            mouthsAnimator.OpenMouth();
        }

        /// <summary>
        /// A fence entering the merger shows the animator and opens the mouth; leaving it stops the
        /// animation without hiding it.
        /// </summary>
        private void HandleNoomFenceMergableEnter(NoomFenceMerger noomFenceMerger, NoomFenceMergeable noomFenceMergeable)
        {
            mouthsAnimator.gameObject.SetActive(true);
            mouthsAnimator.OpenMouth();
        }

        private void HandleNoomFenceMergableExit(NoomFenceMerger noomFenceMerger, NoomFenceMergeable noomFenceMergeable)
        {
            mouthsAnimator.Stop();
        }

        private void HandleViewRefreshed(int _value, int _numberBase)
        {
            ClearAnimatedMouths();
            CreateAnimatedMouths();
            
            mouthsAnimator.UpdateValue(_value, _numberBase);
        }

        private void HandleCleared()
        {
            ClearAnimatedMouths();
        }

        private void ClearAnimatedMouths()
        {
            if (mouthsAnimator != null)
            {
                // Since we're destoying, we don't need to do the tween.kill stuff.
                Destroy(mouthsAnimator.gameObject);
            }
            
            mouthsAnimator = null;

            // Unsubscribing runs even when no animator existed; removing handlers that were never
            // added does nothing.
            noomFenceMerger.onEnter -= HandleNoomFenceMergableEnter;
            noomFenceMerger.onExit -= HandleNoomFenceMergableExit;
            
            noomFenceMergeable.mergeStarts -= HandleStartMerge;
            noomFenceMergeable.beforeManualMerge -= HandleBeforeManualMerge;
        }

        void Destroy()
        {
            ClearAnimatedMouths();
            
            if (rod != null)
            {
                rod.Refreshed.RemoveListener(HandleViewRefreshed);
                rod.Cleared.RemoveListener(HandleCleared);
            }
        }
    }
}
