/*
 * Wraps a UI Button that shows an integer and reports that integer through onClick when pressed.
 * The value and its label are set by Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CountingJump_MiniGame.View
{
    [RequireComponent(typeof(Button))]
    public class NumericPadButton : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        public Action<int> onClick;

        private Button button;
        private int value;

        void Awake()
        {
            // The Button listener is attached once in Awake and removed in OnDestroy, so Init can
            // be called again freely.
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }

        public void SetColor(Color color)
        {
            button.image.color = color;
        }

        public void Init(int val, bool showPlusSign)
        {
            value = val;
            // A plus sign is added only for positive values when requested: 3 becomes "+3", while
            // -2 stays "-2" and 0 stays "0".
            string plusSign = showPlusSign && val > 0 ? "+" : "";
            text.text = string.Format("{0}{1}", plusSign, value);
        }

        private void OnClick()
        {
            if (onClick != null)
                onClick(value);
        }
    }
}
