/*
 * A numeric keypad view that collects its child KeyboardButtons at start, builds an integer from
 * digit presses up to a digit limit, and reports every key press with the current amount through
 * onKeyActioned. Settings may be injected or serialized, and they supply the sounds and the limit;
 * OsmoSandbox sets maxCaracters from its config. Backspace clears the whole amount rather than one
 * digit, and Return leaves the amount unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TalreLin.School.Core.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Activities.Osmose_Sandbox.View
{
    /// <summary>
    ///   <para>The pad uses a settings configuration to more easily reuse this
    /// component and share setting between NumericKeyPad instances.</para>
    /// </summary>
    public class NumericKeyPad : valrovia.ViewSystem.View
    {
        [Serializable]
        public class Settings
        {
            public AudioClip keySound;
            public AudioClip keyDeleteSound;
            public AudioClip keyReturnSound;
            public AudioClip openCloseSound;
            public int maxCaracters = 7;

            public Settings()
            {
            }
        }

        public delegate void NumericKeyPadEvent(NumericKeyPad pad, KeyCode keyCode, int amount);

        /// <summary>
        /// InjectOptional lets the scene run without a Settings binding, and in that case the
        /// serialized instance stays in use.
        /// </summary>
        [Header("NumericKeyPad")]
        [SerializeField]
        [UsedImplicitly]
        [InjectOptional]
        private Settings settings;

        [SerializeField]
        [UsedImplicitly]
        private Text screen;

        [SerializeField]
        [UsedImplicitly]
        private List<KeyboardButton> buttons;

        private int amount = 0;

        public event NumericKeyPadEvent onKeyActioned;

        public Settings Setting => settings;

        public override void Start()
        {
            base.Start();

            screen.text = "";
            // Replaces the serialized list with every active KeyboardButton in this object's
            // hierarchy, so a button assigned only in the inspector is not wired.
            buttons = this.GetComponentsInChildren<KeyboardButton>().ToList();
            buttons.ForEach(b => InitializeButton(b));
        }

        /// <summary>
        /// Clears the amount and shows 0, whereas Start leaves the screen blank.
        /// </summary>
        public void Reset()
        {
            amount = 0;
            screen.text = amount.ToString();
        }

        private void InitializeButton(KeyboardButton b)
        {
            b.OnKeyActioned += OnKeyActioned;
        }

        private void OnKeyActioned(KeyCode keyCode)
        {
            switch (keyCode)
            {
                case KeyCode.Backspace:
                    if (settings.keyDeleteSound != null)
                        SoundMgr.PlaySoundOnCam(settings.keyDeleteSound, 0.4f, false);
                    Reset();
                    break;
                case KeyCode.Return:
                    if (settings.keyReturnSound != null) SoundMgr.PlaySoundOnCam(settings.keyReturnSound, 0.4f, false);
                    break;
                case KeyCode.Alpha0:
                case KeyCode.Alpha1:
                case KeyCode.Alpha2:
                case KeyCode.Alpha3:
                case KeyCode.Alpha4:
                case KeyCode.Alpha5:
                case KeyCode.Alpha6:
                case KeyCode.Alpha7:
                case KeyCode.Alpha8:
                case KeyCode.Alpha9:
                    if (settings.keySound) SoundMgr.PlaySoundOnCam(settings.keySound, 0.4f, false);
                    var digitCount = NumberUtility.GetDigitCount(amount);
                    // A digit is appended only while the amount has fewer digits than
                    // maxCaracters. The second clause also accepts a digit when the limit is one
                    // and the amount is a lone 0 counted as one digit, so 0 becomes 0*10 + 7 = 7.
                    // With a limit of 2, pressing 4 then 5 gives 45, and a further 3 is ignored,
                    // leaving 45.
                    if (digitCount < settings.maxCaracters ||
                        digitCount == 1 && settings.maxCaracters == 1 && amount == 0)
                    {
                        amount *= 10;
                        amount += (int)keyCode - (int)KeyCode.Alpha0;
                    }

                    // The screen is refreshed even when the digit was rejected.
                    screen.text = amount.ToString();
                    break;
            }

            // Raised for every key after it is handled, including keys that no case matches, and
            // it carries the amount as it now stands.
            if (onKeyActioned != null)
                onKeyActioned(this, keyCode, amount);
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            // The open/close sound plays for both showing and hiding, before the base animation
            // runs.
            if (settings.openCloseSound)
                SoundMgr.PlaySoundOnCam(settings.openCloseSound, 0.4f, false);
            yield return base.SetVisibleAnimation(visible);
        }
    }
}
