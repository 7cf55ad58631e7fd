/*
 * Fades a text hint in while a TimedButton's timer runs and fades it out when the timer ends or is
 * reset. The fade uses DOTween's DOColor over showTextDuration seconds.
 */
using DG.Tweening;
using TalreLin.AccountServices.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CountingJump_MiniGame.View
{
    [RequireComponent(typeof(TimedButton))]
    public class TimedButtonTextHint : MonoBehaviour
    {
        [SerializeField]
        private TimedButton button;

        [SerializeField]
        private Text text;
        [SerializeField]
        private float showTextDuration = 0.3f;

        private void Start()
        {
            Color c = text.color;
            // The hint starts fully transparent but keeps its RGB, so later fades change only the
            // alpha.
            text.color = new Color(c.r, c.g, c.b, 0);
            button.TimerStart.AddListener(OnTimeButtonStart);
            button.TimerEnd.AddListener(OnTimeButtonEnd);
            // A reset is handled in the same way as an end, hiding the hint.
            button.TimerReset.AddListener(OnTimeButtonEnd);
        }

        private void OnTimeButtonStart(TimedButton button)
        {
            SetTextHintActive(true);
        }

        private void OnTimeButtonEnd(TimedButton button)
        {
            SetTextHintActive(false);
        }

        private void OnDestroy()
        {
            // The button may already be destroyed when this component is torn down, so
            // unregistering is skipped in that case.
            if (button == null) return;
            button.TimerStart.RemoveListener(OnTimeButtonStart);
            button.TimerEnd.RemoveListener(OnTimeButtonEnd);
            button.TimerReset.RemoveListener(OnTimeButtonEnd);
        }

        public void SetTextHintActive(bool active)
        {
            Color c = text.color;
            c.a = active ? 1 : 0;

            text.DOColor(c, showTextDuration);
        }
    }
}
