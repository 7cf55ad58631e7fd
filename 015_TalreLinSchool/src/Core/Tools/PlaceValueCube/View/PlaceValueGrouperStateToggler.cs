/*
 * Button widget for the grouper state. Clicks are relayed through the OnClick action. SetState
 * fires an Animator trigger named after the state and replays a punch-scale bump on the background
 * and the icon. The two DOTween punch tweens are built once in Start, kept alive with
 * SetAutoKill(false) and paused, so each SetState restarts them instead of creating new ones.
 */
using System;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using Zenject;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueGrouperStateToggler : MonoBehaviour
    {
        public Action OnClick;
        
        [SerializeField] private Image background;
        [SerializeField] private Image icon;
        [SerializeField] private Animator animator;
        [SerializeField] private Button button;

        [SerializeField] 
        private float bumpScaleFactor = 1.1f;
        [SerializeField] 
        private float bumpScaleDuration = 0.5f;
        [SerializeField] 
        private int bumpScaleVibrato = 2;
        [SerializeField] 
        private float bumpScaleElasticity;
        [SerializeField] 
        private float bumpIconFactor = 0.8f;
        
        private Tween bumpBackground;
        private Tween bumpIcon;
        
        private void Start()
        {
            // The punch vector is the offset added to the current scale at the peak. With the
            // default factor of 1.1, the background briefly grows by 1.1 on each axis.
            bumpBackground = background.transform.DOPunchScale(new Vector3(bumpScaleFactor, bumpScaleFactor, bumpScaleFactor), bumpScaleDuration, bumpScaleVibrato, bumpScaleElasticity).SetAutoKill(false).Pause();
            // The icon's punch is scaled down by bumpIconFactor; with the defaults that is 1.1 ×
            // 0.8 = 0.88 per axis.
            bumpIcon = icon.transform.DOPunchScale(new Vector3(bumpScaleFactor * bumpIconFactor, bumpScaleFactor * bumpIconFactor, bumpScaleFactor * bumpIconFactor), bumpScaleDuration, bumpScaleVibrato, bumpScaleElasticity).SetAutoKill(false).Pause();
            button.onClick.AddListener(OnClickHandler);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnClickHandler);
        }

        private void OnClickHandler()
        {
            // Clicks with no subscriber are dropped.
            if (OnClick != null) {
                OnClick();
            }
        }

        /// <summary>
        /// Start must have run first, because the tweens are created there. state must name an
        /// Animator trigger parameter.
        /// </summary>
        public void SetState(string state) {
            animator.SetTrigger(state);
            bumpBackground.Restart();
            bumpIcon.Restart();
        }
    }
}
