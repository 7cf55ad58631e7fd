/*
 * Acts as the auto-mode button. Clicks are forwarded through the OnClick action, and SetState
 * recolours the icon and replays a punch-scale bump on the background and the icon.
 */
namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    using System;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class GroupingPlatformAutoModeToggler : MonoBehaviour
    {
        public Action OnClick;
        [SerializeField] private float bumpScaleFactor = 1.1f;
        [SerializeField] private float bumpScaleDuration = 0.5f;
        [SerializeField] private int bumpScaleVibrato = 2;
        [SerializeField] private float bumpScaleElasticity;
        [SerializeField] private float bumpIconFactor = 0.8f;
        [SerializeField] private Image background;
        [SerializeField] private Image icon;
        [SerializeField] private Button button;
        [SerializeField] private Color colorEnabled;
        [SerializeField] private Color colorDisabled;

        private Tween bumpBackground;
        private Tween bumpIcon;

        private void Start()
        {
            // Tweens are built once and paused, with auto-kill off, so SetState can restart them
            // on every change instead of creating new ones.
            bumpBackground = background.transform.DOPunchScale(new Vector3(bumpScaleFactor, bumpScaleFactor, bumpScaleFactor), bumpScaleDuration,
                bumpScaleVibrato, bumpScaleElasticity).SetAutoKill(false).Pause();
            // The icon punches less than the background: with the defaults, 1.1 times 0.8 gives
            // 0.88.
            bumpIcon = icon.transform.DOPunchScale(
                new Vector3(bumpScaleFactor * bumpIconFactor, bumpScaleFactor * bumpIconFactor, bumpScaleFactor * bumpIconFactor),
                bumpScaleDuration, bumpScaleVibrato, bumpScaleElasticity).SetAutoKill(false).Pause();
            button.onClick.AddListener(OnClickHandler);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnClickHandler);
        }
        
        private void OnClickHandler()
        {
            if (OnClick != null)
            {
                OnClick();
            }
        }

        public void SetState(bool state)
        {
            // The on state shows colorEnabled and the off state colorDisabled.
            icon.color = state ? colorEnabled : colorDisabled;

            // If SetState runs before Start has built the tweens, only the colour changes.
            bumpBackground?.Restart();
            bumpIcon?.Restart();
        }
    }
}
