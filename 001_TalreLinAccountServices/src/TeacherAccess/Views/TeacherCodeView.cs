/*
 * Wraps the code entry view for the teacher prompt: Code reads the typed number and Clear empties
 * it. The explanation label shows Explanation followed by teacher mode's humanized code index. The
 * label is rebuilt when Explanation is set and whenever teacher mode reports a code change, a
 * subscription that lasts from Start to OnDestroy.
 */
using UnityEngine;
using valrovia.ViewSystem;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess.Views
{
    public class TeacherCodeView : View
    {
        [Inject] private TeacherMode teacherMode;
        [SerializeField] private CodeInputView inputView;
        [SerializeField] private Text explanationText;

        private string explanation;
        public string Explanation
        {
            get { return explanation; }
            set
            {
                explanation = value;
                Refresh();
            }
        }
        
        public int Code => inputView.CodeInput; 

        public void Clear()
        {
            inputView.Clear();
        }

        private void Refresh()
        {
            explanationText.text = explanation + teacherMode.GetHumanizedCodeIndex();
        }

        private void Start()
        {
            base.Start();
            teacherMode.onTeacherCodeChanged += Refresh;
        }

        private void OnDestroy()
        {
            teacherMode.onTeacherCodeChanged -= Refresh;
        }
    }
}
