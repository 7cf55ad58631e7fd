/*
 * Collects the child KeyboardButtons at Start and forwards each button's KeyActioned as its own
 * event, so listeners subscribe once. Blink runs a sweep: each key other than Return flashes in
 * child order with a sound and a random 0.05 to 0.10 s gap. After 0.2 s, Return flashes four times
 * as long with the sound at half volume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class Keyboard : MonoBehaviour
    {
        public delegate void CashRegisterNumericPadEvent(KeyCode keycode);
        public event CashRegisterNumericPadEvent KeyActioned;

        [SerializeField]
        float blinkDuration = 0.2f;

        List<KeyboardButton> buttons;

        [SerializeField]
        AudioClip blinkKeyboardClip;
        
        public void Start()
        {
            // Buttons are collected only here, so children added later are neither wired nor
            // blinked.
            buttons = GetComponentsInChildren<KeyboardButton>().ToList();

            foreach (KeyboardButton button in buttons)
            {
                button.KeyActioned += OnKeyActioned;
            }


        }

        public KeyboardButton GetButton(KeyCode keycode)
        {
            // Returns the first match, or null when no button has the key.
            return buttons.Find((b) => b.KeyCode == keycode);
        }

        void OnKeyActioned(KeyCode keyCode)
        {
            if (KeyActioned != null)
                KeyActioned(keyCode);
        }

        public void Blink()
        {
            StopAllCoroutines();
            StartCoroutine(BlinkAnimation());
        }

        public IEnumerator BlinkAnimation()
        {
            foreach (var b in buttons)
            {
                if (b.KeyCode != KeyCode.Return)
                {
                    b.Blink(blinkDuration, 1);
                    if (blinkKeyboardClip != null)
                    {
                        SoundMgr.PlaySoundOnCam(blinkKeyboardClip, 0.8f);
                    }
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.10f));
                }
            }
            yield return new WaitForSeconds(0.2f);
            if (blinkKeyboardClip != null)
            {
                SoundMgr.PlaySoundOnCam(blinkKeyboardClip, 0.4f);
            }
            // Return flashes last, for four times blinkDuration.
            buttons.Find((b) => b.KeyCode == KeyCode.Return).Blink(blinkDuration * 4, 1);
        }
    }
}
