/*
 * A button that switches teacher mode: turning it off happens at once, while turning it on first
 * requires the teacher code through the view controller. Each change is logged to analytics, and
 * the button image swaps between the active and inactive sprites.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess.Views
{
    public class TeacherModeToggle : MonoBehaviour
    {
        [Inject] private TeacherModeViewController teacherAccess;
        [Inject] private TeacherMode teacherMode;
        [Inject] private IAnalytics analytics;
        [SerializeField] private Button toggle;
        [SerializeField] private Image image;
        [SerializeField] private Sprite activeSprite;
        [SerializeField] private Sprite inactiveSprite;

        public void Start()
        {
            toggle.onClick.AddListener(OnToggleRequest);
            // Shows the current state before any click.
            Refresh();
        }

        private void OnDestroy()
        {
            toggle.onClick.RemoveListener(OnToggleRequest);
        }

        private void OnToggleRequest()
        {
            if (teacherMode.Active)
            {
                SetTeacherMode(false);
                return;
            }
            ToggleRequestAsync().Forget();
        }

        private async UniTask ToggleRequestAsync()
        {
            // SuppressCancellationThrow returns true when the prompt was cancelled or refused, so
            // only an accepted code switches the mode on.
            if (await teacherAccess.RequestAccess(this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow() == false)
                SetTeacherMode(true);
        }

        private void SetTeacherMode(bool active)
        {
            analytics.LogEvent("Toggle Teacher Mode", new Dictionary<string, object>()
            {
                {"enable", active},
            });
            teacherMode.Active = active;
            // Uses the value just set rather than reading teacherMode back.
            Refresh(active);
        }

        private void Refresh()
        {
            Refresh(teacherMode.Active);
        }

        private void Refresh(bool active)
        {
            image.sprite = active ? activeSprite : inactiveSprite;
        }
    }
}
