/*
 * Works like the total value blind but for the platform's own value, toggled through
 * ToggleValueVisibility and ValueVisibilityChanged. The blind is set without animation in Start
 * and then animated on each change. Listeners are added in Awake and removed in OnDestroy.
 */
using DG.Tweening;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    public class GroupingPlatformValueBlinds : MonoBehaviour
    {
        [SerializeField] private DragableEventButton button;
        [SerializeField] private GroupingPlatformModel model;
        [SerializeField] private Transform blinds;

        private void Awake()
        {
            button.Clicked.AddListener(OnClick);
            model.ValueVisibilityChanged.AddListener(OnValueVisibilityChangedChanged);
        }

        private void Start()
        {
            blinds.DOKill();
            blinds.localScale = model.ValueVisible ? Vector3.zero : Vector3.one;
        }

        private void OnValueVisibilityChangedChanged()
        {
            if (model.ValueVisible)
            {
                // A scale of zero uncovers the value and a scale of one covers it.
                blinds.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InExpo);
            }
            else
            {
                blinds.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutExpo);
            }
        }

        private void OnClick()
        {
            model.ToggleValueVisibility();
        }

        private void OnDestroy()
        {
            button.Clicked.RemoveListener(OnClick);
            model.ValueVisibilityChanged.RemoveListener(OnValueVisibilityChangedChanged);
        }
    }
}
