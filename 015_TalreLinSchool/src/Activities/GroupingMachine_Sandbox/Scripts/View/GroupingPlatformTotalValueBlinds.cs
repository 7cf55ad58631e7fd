/*
 * Hides or reveals a platform's total value behind a blind. A click from DragableEventButton,
 * which ignores drags, toggles visibility in the model, and the model's change event drives the
 * animation. Start kills any running tween and snaps the blind to the current state, so nothing
 * animates when the scene opens.
 */
using DG.Tweening;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    public class GroupingPlatformTotalValueBlinds : MonoBehaviour
    {
        [SerializeField] private DragableEventButton button;
        [SerializeField] private GroupingPlatformModel model;
        [SerializeField] private Transform blinds;

        private void Awake()
        {
            button.Clicked.AddListener(OnClick);
            model.TotalValueVisibilityChanged.AddListener(OnTotalValueVisibilityChangedChanged);
        }

        private void Start()
        {
            blinds.DOKill();
            blinds.localScale = model.TotalValueVisible ? Vector3.zero : Vector3.one;
        }

        private void OnTotalValueVisibilityChangedChanged()
        {
            if (model.TotalValueVisible)
            {
                // A visible total shrinks the blind to zero, and a hidden one grows it back to
                // full size, both over 0.3 s.
                blinds.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InExpo);
            }
            else
            {
                blinds.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutExpo);
            }
        }

        private void OnClick()
        {
            model.ToggleTotalValueVisibility();
        }

        private void OnDestroy()
        {
            button.Clicked.RemoveListener(OnClick);
            model.TotalValueVisibilityChanged.RemoveListener(OnTotalValueVisibilityChangedChanged);
        }
    }
}
