/*
 * One touchable key of the register keypad. It shows spriteOver while pressed, raising KeyDown on
 * touch down and KeyActioned on touch up with its KeyCode. Keypad0 to Keypad9 keys label
 * themselves with their digit at Start. Blink flashes the over sprite a number of times and
 * restarts any blink in progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class KeyboardButton : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer sprite, spriteOver;
        [SerializeField]
        Touchable touchable;
        [SerializeField]
        TextMesh text;
        [SerializeField]
        KeyCode keyCode;

        public delegate void NumericPadButtonEvent(KeyCode keyCode);
        public event NumericPadButtonEvent KeyActioned, KeyDown;

        public KeyCode KeyCode { get { return keyCode; } }

        public void Start()
        {
            touchable.m_TouchUp += OnTouchUp;
            touchable.m_TouchDown += OnTouchDown;

            spriteOver.enabled = false;

            // The digit comes from the offset in the KeyCode enum. Example: Keypad7 minus Keypad0
            // gives 7. Other keys keep their scene text.
            if ((int)keyCode >= (int)KeyCode.Keypad0 &&
               (int)keyCode <= (int)KeyCode.Keypad9)
            {
                text.text = ((int)keyCode - (int)KeyCode.Keypad0).ToString();
            }
        }

        void OnTouchDown()
        {
            spriteOver.enabled = true;

            if (KeyDown != null)
                KeyDown(keyCode);
        }

        void OnTouchUp()
        {
            spriteOver.enabled = false;

            if (KeyActioned != null)
                KeyActioned(keyCode);
        }

        public void Blink(float duration, int times)
        {
            StopAllCoroutines();
            StartCoroutine(BlinkAnimation(duration, times));
        }

        /// <summary>
        /// Each flash lasts duration, and flashes are separated by the same duration. Example:
        /// times 2 gives on, off after d, wait d, on, off after d, so 3d in total. times 0 does
        /// nothing.
        /// </summary>
        IEnumerator BlinkAnimation(float duration, int times)
        {
            for (var i = 0; i < times; i++)
            {
                if (i > 0)
                {
                    yield return new WaitForSeconds(duration);
                }
                spriteOver.enabled = true;
                yield return new WaitForSeconds(duration);
                spriteOver.enabled = false;
            }
        }
    }
}
