/*
 * A view that keeps a float and shows it as text. ShowText hides or shows only the text, so a
 * blank can keep its value while looking empty.
 */
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{
    public class NumberView : View
    {
        [SerializeField]
        Text textView;

        private float value;

        public float Value
        {
            get { return value; }
        }

        public void SetValue(float _value)
        {
            value = _value;
            textView.text = _value.ToString();
        }

        public void ShowText(bool _value)
        {
            textView.enabled = _value;
        }
    }
}
