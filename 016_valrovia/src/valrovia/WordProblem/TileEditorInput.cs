/*
 * Drives the Animator bool "focus" from a child InputField. Update clears the focused state only
 * when focus changes and the field's text is empty, so a field holding text stays focused.
 * ValueChanged sets the state as soon as non-empty text arrives while unfocused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(Animator))]
    public class TileEditorInput : MonoBehaviour
    {

        Animator animator;
        InputField inputfield;
        bool isFocused;


        void Awake()
        {
            animator = GetComponent<Animator>();
            inputfield = GetComponentInChildren<InputField>();

            inputfield.onValueChanged.AddListener(ValueChanged);
        }

        void Update()
        {
            if (isFocused == inputfield.isFocused || !string.IsNullOrEmpty(inputfield.text)) return; // '!isFocused' remained ture bug...have to check text value too

            isFocused = inputfield.isFocused;
            animator.SetBool("focus", isFocused);
        }

        void ValueChanged(string val)
        {
            if (isFocused || string.IsNullOrEmpty(val)) return;

            isFocused = true;
            animator.SetBool("focus", isFocused);
        }
    }
}
