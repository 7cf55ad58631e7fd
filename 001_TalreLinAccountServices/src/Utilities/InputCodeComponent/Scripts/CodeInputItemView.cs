using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Utilities.InputCodeComponent.Scripts
{
    /// <summary>
    /// One box of a code input: shows one character, and a cursor while selected.
    /// </summary>
    public class CodeInputItemView : MonoBehaviour
    {
        [SerializeField] private Text text;
        [SerializeField] private GameObject cursor;

        /// <summary>
        /// The character shown, '\0' when empty.
        /// </summary>
        public char Content { get; private set; }

        public void Fulfill(char character)
        {
            Content = character;
            text.text = character.ToString();
        }

        public void Empty()
        {
            Content = '\0';
            text.text = string.Empty;
        }

        public void Select()
        {
            cursor.SetActive(true);
        }

        public void Deselect()
        {
            cursor.SetActive(false);
        }
    }
}
