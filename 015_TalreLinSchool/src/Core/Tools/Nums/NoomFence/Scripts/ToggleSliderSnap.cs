/*
 * Turns a UI slider into a two-state switch that snaps to 0 or 1 on release and reports the new
 * state through OnToggle. Update records the per-frame change of the slider value. OnPointerUp
 * uses it to pick a side: a still tap flips the state, and a drag continues in its direction of
 * motion. The value is then tweened there and the event fires on completion.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Nums.NoomFence.Scripts
{
    public class ToggleSliderSnapEvent : UnityEvent<bool>
    {
    }

    public class ToggleSliderSnap : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField]
        private Slider slider;
        public bool IsOn { 
            get
            {
                return slider.value > 0.5f;
            }
            set
            {
                slider.value = value ? 1f : 0f;
                OnToggleComplete();
            }
        }

        public ToggleSliderSnapEvent OnToggle = new ToggleSliderSnapEvent();

        float valueOnPointerDown;
        float previousValue;
        float slideSpeed;
        void Update()
        {
            // Positive when the value moved toward 0 during the last frame.
            slideSpeed = previousValue - slider.value;
            previousValue = slider.value;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            valueOnPointerDown = slider.value;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            float target = slider.value;
            // No movement in the last frame: a tap in place toggles from the value at press, and a
            // tiny drag uses its total change since the press as the speed.
            if (Mathf.Abs(slideSpeed) <= float.Epsilon)
            {
                // Mouse pressed with no drag
                if (eventData.pressPosition == eventData.position)
                {
                    slideSpeed = 0f; // Reset speed
                    target = valueOnPointerDown < 0.5f ? 1 : 0; // Toggle to opposite
                }
                else // Mouse pressed with very small drag
                {
                    slideSpeed = valueOnPointerDown - slider.value; // Assume small speed
                }
            }

            if (Mathf.Abs(slideSpeed) > float.Epsilon)
            {
                // Pushes the target half a step in the direction of motion before rounding. A
                // value of 0.4 moving toward 1 becomes 0.9 and rounds to 1.
                target += 0.5f * -Mathf.Sign(slideSpeed);
                target = Mathf.Clamp01(target);
            }
            target = Mathf.Round(target);
            float distance = Mathf.Abs(slider.value - target);
            // The duration scales with the distance left, so a full 0-to-1 snap takes about a
            // third of a second.
            DOTween.To(() => { return slider.value; }, x => { slider.value = x; }, target, distance / 3).SetEase(Ease.InOutExpo).OnComplete(OnToggleComplete);
        }

        void OnToggleComplete()
        {
            OnToggle.Invoke(slider.value > 0.5f);
        }
    }
}
