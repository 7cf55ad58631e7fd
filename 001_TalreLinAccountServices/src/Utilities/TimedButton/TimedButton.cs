using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TalreLin.AccountServices.Utilities
{
    /// <summary>
    /// A button that must be held down for a while: TimerEnd fires once the hold lasted duration
    /// seconds; letting go earlier restarts the timer.
    /// </summary>
    public class TimedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable]
        public class TimedButtonEvent : UnityEvent<TimedButton> { }

        [SerializeField] private float duration = 2f;
        [SerializeField] private TimedButtonEvent timerEnd = new TimedButtonEvent();

        private float? heldSince;

        public TimedButtonEvent TimerEnd => timerEnd;

        public void OnPointerDown(PointerEventData eventData)
        {
            heldSince = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            heldSince = null;
        }

        private void Update()
        {
            if (heldSince == null || Time.time - heldSince.Value < duration)
                return;
            heldSince = null;
            timerEnd.Invoke(this);
        }
    }
}
