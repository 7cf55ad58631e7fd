/*
 * A single digit key of the code keypad. Clicking its button hands the key itself to onTouched, so
 * one handler can serve every key and read its Value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.TeacherAccess.Views
{
    public class CodeInputKeyView : View
    {
        public Action<CodeInputKeyView> onTouched;
        [SerializeField] private Button button;
        [SerializeField] private int value;

        public int Value
        {
            get { return value; }
            // Setting the value also writes it into the first child Text and renames the
            // GameObject to that digit.
            set
            {
                this.value = value;
                GetComponentInChildren<Text>().text = this.value.ToString();
                name = this.value.ToString();
            }
        }

        public override void Start()
        {
            base.Start();
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (onTouched != null)
                onTouched(this);
        }
    }
}
