/*
 * A numeric keypad entry field: InitializeKeys numbers the child keys and routes their clicks to
 * OnKeyTouched. OnKeyTouched appends a digit, reports the parsed number through OnCodeChanged, and
 * fires OnCodeValidated when the number equals Code. The delete button and hiding the view both
 * empty the field.
 */
using System;
using System.Collections;
using Ralvania.Synchronization;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess.Views
{
    public class CodeInputView : View
    {
        public Action<int> OnCodeChanged;
        public Action OnCodeValidated;
        [SerializeField] private InputField input;
        [SerializeField] private Transform keyContainer;
        [SerializeField] private Button delete;
        /// <summary>
        /// Maximum number of digits accepted; once reached, further key presses are ignored.
        /// </summary>
        [SerializeField] private int characterLimit = 5;
        /// <summary>
        /// Expected code; -1 means no code is set, and OnCodeValidated then never fires.
        /// </summary>
        [SerializeField] private int code = -1;

        public int CodeInput
        {
            get
            {
                // Empty text reads as 0. Leading zeros are lost in parsing, so "007" reads as 7.
                if (input.text.Length == 0)
                    return 0;
                else
                    return int.Parse(input.text);
            }
        }

        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        public void Clear()
        {
            input.text = null;
        }

        public override void Start()
        {
            base.Start();
            InitializeKeys();
            InitializeButtons();
        }

        private void InitializeKeys()
        {
            CodeInputKeyView[] keys = keyContainer.GetComponentsInChildren<CodeInputKeyView>();
            int value = 1;
            foreach (var key in keys)
            {
                // Keys are numbered in child order from 1 to 9, and the tenth gets 0; an eleventh
                // key would get 11.
                key.Value = value == 10 ? 0 : value;
                key.onTouched += OnKeyTouched;
                value++;
            }
        }

        private void InitializeButtons()
        {
            delete.onClick.AddListener(OnDelete);
        }

        private void OnDelete()
        {
            input.text = null;
        }

        private void OnKeyTouched(CodeInputKeyView key)
        {
            if (input.text.Length < characterLimit)
            {
                input.text += key.Value;
                OnCodeChanged?.Invoke(CodeInput);
                if (code != -1 && code == CodeInput)
                {
                    OnCodeValidated?.Invoke();
                }
            }
        }

        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            // Hiding clears the typed digits before the hide animation runs.
            if (!visible)
                OnDelete();
            yield return base.SetVisibleAnimation(visible);
        }
    }
}
