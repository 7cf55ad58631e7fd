/*
 * A keypad key view that sends its button clicks on as its configured KeyCode through
 * OnKeyActioned, labels digit keys with their digit, and can run a timed blink coroutine.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.School.Activities.Osmose_Sandbox.View
{
    public class KeyboardButton : valrovia.ViewSystem.View
    {
        public delegate void KeyboardButtonEvent(KeyCode keyCode);

        [SerializeField]
        [UsedImplicitly]
        private Text text;

        [SerializeField]
        [UsedImplicitly]
        private Button button;

        [SerializeField]
        [UsedImplicitly]
        private KeyCode keyCode;

        public KeyCode KeyCode => keyCode;

        public event KeyboardButtonEvent OnKeyActioned;

        public override void Start()
        {
            base.Start();
            button.onClick.AddListener(OnClick);

            // Digit keys get a label from their offset to Alpha0, so Alpha7 shows 7; other keys
            // keep their text, and a key with no text component gets no label.
            if (text && keyCode >=  KeyCode.Alpha0 && keyCode <= KeyCode.Alpha9)
                text.text = ((int)keyCode-(int)KeyCode.Alpha0).ToString();
        }


        private void OnClick()
        {
            if (OnKeyActioned != null)
                OnKeyActioned(keyCode);
        }

        public void Blink(float duration, int times)
        {
            // Running coroutines are stopped first, so a new blink replaces one already in
            // progress instead of overlapping it.
            StopAllCoroutines();
            StartCoroutine(BlinkAnimation(duration, times));
        }

        private IEnumerator BlinkAnimation(float duration, int times)
        {
            // Each pass waits one duration, and every pass after the first waits an extra duration
            // before that, so duration 0.2 with times 3 runs 0.2 + 0.4 + 0.4 = 1.0 seconds; times
            // 0 ends at once.
            for (int i = 0; i < times; i++)
            {
                if (i > 0) 
                    yield return new WaitForSeconds(duration);
                yield return new WaitForSeconds(duration);
            }
        }
    }
}
