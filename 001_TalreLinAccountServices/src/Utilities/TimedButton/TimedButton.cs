using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TalreLin.AccountServices.Utilities
{
    /// <summary>
    /// A button that must be held down for a while: TimerStart fires on press, TimerEnd once the hold
    /// lasted duration seconds; letting go earlier fires TimerReset and restarts the timer.
    /// </summary>
    public class TimedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable]
        public class TimedButtonEvent : UnityEvent<TimedButton> { }

        public float duration = 2f;
        [SerializeField] private TimedButtonEvent timerStart = new TimedButtonEvent();
        [SerializeField] private TimedButtonEvent timerEnd = new TimedButtonEvent();
        [SerializeField] private TimedButtonEvent timerReset = new TimedButtonEvent();

        private float? heldSince;

        public TimedButtonEvent TimerStart => timerStart;
        public TimedButtonEvent TimerEnd => timerEnd;
        public TimedButtonEvent TimerReset => timerReset;

        public void OnPointerDown(PointerEventData eventData)
        {
            heldSince = Time.time;
            timerStart.Invoke(this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (heldSince != null) timerReset.Invoke(this);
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
