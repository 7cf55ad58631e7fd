/*
 * Spawns a rated popup over each good slice. Every frame, Update looks through the slice system's
 * slices and handles each one that has just begun and is good. For such a slice it starts a
 * coroutine that waits half a second and creates a feedback view at the slice's middle point. The
 * message and colour come from the feedbacks list, chosen by how far the cut was from its target.
 * Messages are replaced from localization at Start, by list position.
 */
using TalreLin.AccountServices.Localization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class RodSliceFeedbackViewSystem : MonoBehaviour
    {
        [Inject] IInstantiator instantiator;
        [SerializeField] private Transform popupContainer;
        [SerializeField] private SliceSystem.SliceSystem sliceSystem;
        [SerializeField] private RodSliceFeedbackView rodSliceFeedbackPrefab;
        [SerializeField] private List<RodSliceFeedback> feedbacks;


        private void Start()
        {
            LocalizeFeedbacks();
        }

        private void LocalizeFeedbacks()
        {
            var i = 0;
            foreach (var f in feedbacks)
            {
                // The key's suffix is the list position, so reordering the list in the inspector
                // changes which localized text each entry gets.
                f.message = LegacyLocalizationManager.Get($"Gym.Activity.SliceGame.Feedback_{i}");
                i++;
            }
        }

        private void Update()
        {
            foreach (var slice in sliceSystem.Slices)
            {
                if (slice.JustBegun && slice.GoodSlice)
                {
                    StartCoroutine(ShowGoodPopUp(slice));
                }
            }
        }

        private IEnumerator ShowGoodPopUp(SliceSystem.Slice slice)
        {
            yield return new WaitForSeconds(0.5f);
            var popup = instantiator.InstantiatePrefabForComponent<RodSliceFeedbackView>(rodSliceFeedbackPrefab);
            popup.transform.SetParent(popupContainer);
            popup.transform.localScale = Vector3.one;
            popup.transform.position = slice.GetMiddlePoint();

            var percentageSliceErrorSelected = slice.sliceable.GetSlicePercentageError(slice.enterPosition, slice.exitPosition);
            // The error is scaled by the list count, divided by the sliceable's epsilon and
            // clamped to a valid index. E.g. with 4 feedbacks, error 0.01 and epsilon 0.04,
            // 4*0.01/0.04 = 1 picks feedbacks[1]; any error at or beyond the epsilon picks the
            // last entry.
            int i = Mathf.Clamp(Mathf.RoundToInt(feedbacks.Count * percentageSliceErrorSelected / slice.sliceable.SlicePercentageEpsilon), 0, feedbacks.Count - 1);
            RodSliceFeedback feedback = feedbacks[i];
            popup.Show($"{feedback.message}!!!", feedback.color, true);
        }
    }
}
