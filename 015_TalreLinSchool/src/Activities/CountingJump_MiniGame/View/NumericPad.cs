/*
 * Drives a pad of number buttons. SetValues labels and shows one button for each nonzero integer
 * in a range and hides the rest. Each button click is forwarded as onNumberClick together with
 * this pad. LateUpdate pushes a changed colour to all buttons, also in edit mode.
 */
using TalreLin.Entities;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.CountingJump_MiniGame.View
{
    [ExecuteInEditMode]
    public class NumericPad : EntityProperty
    {

        public Color color;
        private Color colorOld;

        [SerializeField]
        private NumericPadButton[] buttons;

        public event NumericPadEvent onNumberClick;

        void OnDestroy()
        {
            foreach (NumericPadButton b in buttons)
                b.onClick -= OnButtonClicked;
        }

        /// <summary>
        /// Zero is skipped, and negatives are relabelled in reverse order. For minValue -3 and
        /// maxValue 3, the labels come out as -1, -2, -3, 1, 2, 3. The buttons array must hold at
        /// least as many entries as there are nonzero values in the range.
        /// </summary>
        public void SetValues(int minValue, int maxValue, bool ShowPlusSign)
        {
            int buttonIndex = 0;
            for (int i = minValue; i <= maxValue; i++)
            {
                if (i == 0) continue;
                int buttonValue = i;
                if (i < 0)
                {
                    // Example with minValue -3: i = -3 gives -3 + 3 - 1 = -1, and i = -1 gives -3
                    // + 1 - 1 = -3.
                    buttonValue = minValue - i - 1;
                }
                InitializeButton(buttons[buttonIndex], buttonValue, ShowPlusSign);
                buttons[buttonIndex].gameObject.SetActive(true);
                buttonIndex++;
            }

            // Buttons left over after the range are hidden, so a smaller range can reuse a pad
            // built for a larger one.
            for (int i = buttonIndex; i < buttons.Length; i++)
            {
                buttons[i].gameObject.SetActive(false);
            }
        }

        public void LateUpdate()
        {
            // Because the class runs in edit mode, changing color in the Inspector repaints the
            // buttons without entering play mode.
            if (color != colorOld) UpdateColor();
        }

        private void UpdateColor()
        {
            colorOld = color;
            foreach (NumericPadButton b in buttons)
            {
                b.SetColor(color);
            }
        }

        private void InitializeButton(NumericPadButton b, int value, bool showPlusSign)
        {
            b.Init(value, showPlusSign);
            // Any earlier handler is removed first, so calling SetValues again on the same buttons
            // still fires each click once.
            b.onClick -= OnButtonClicked;
            b.onClick += OnButtonClicked;
        }

        private void OnButtonClicked(int value)
        {
            if (onNumberClick != null)
                onNumberClick(this, value);
        }

        public class Factory : Factory<NumericPad>
        {
        }
        public class FactoryNegative : Factory<NumericPad>
        {
        }

        public delegate void NumericPadEvent(NumericPad numericPad, int i);
    }
}
