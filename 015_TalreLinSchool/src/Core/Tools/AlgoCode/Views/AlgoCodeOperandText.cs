/*
 * Operand node view whose displayed token is the text of a UI label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public class AlgoCodeOperandText : AlgoCodeNodeView, IAlgoCodeTokenDisplayer
    {
        [SerializeField]
        Text text;

        public string TokenText { get => text.text; set => text.text = value; }
    }

}
