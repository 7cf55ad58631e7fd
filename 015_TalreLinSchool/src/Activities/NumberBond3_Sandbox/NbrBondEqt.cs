/*
 * An equation row with three input slots (first operand, second operand, result) and fixed sign
 * and equals texts, filled in that order. StartEqt resets the row and selects the first slot. The
 * selected slot becomes current and gets the onValidate hook, and each validation moves on to the
 * next slot until the result slot calls TestComplete. The row's text, such as "3 + 4 = 7", is
 * checked against Answers and onComplete reports the result. A correct answer also removes one
 * matching string from each linked row's answers.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public class NbrBondEqt : MonoBehaviour
    {
        public event Action<NbrBondEqt> onSelected;
        public event Action<NbrBondEqt, bool> onComplete;

        [SerializeField] private string m_DefaultV1 = "...";
        [SerializeField] private string m_DefaultV2 = "...";
        [SerializeField] private string m_DefaultSign = "+";
        [SerializeField] private string m_DefaultRslt = "...";
        [SerializeField] private string m_DefaulEql = "=";

        [SerializeField] private TextMesh m_TSign;
        [SerializeField] private TextMesh m_TEqual;
        [SerializeField] private KeyboardableEqt keyboardableEqt0;
        [SerializeField] private KeyboardableEqt keyboardableEqt1;
        [SerializeField] private KeyboardableEqt keyboardableEqtResult;

        [SerializeField] private Color colorOn = Color.black;
        [SerializeField] private Color colorOff = Color.grey;

        /// <summary>
        /// Other rows that share answers with this one; AddLinkedEqt skips duplicates.
        /// </summary>
        public List<NbrBondEqt> LinkedEqtList { get; } = new List<NbrBondEqt>();

        public bool IsCorrect { get; set; }

        private KeyboardableEqt currentKeyboardableEqt;

        /// <summary>
        /// Answers returns this same list instance, so linked rows remove entries from it directly.
        /// </summary>
        private List<string> answers = new List<string>();
        public List<string> Answers => answers;

        private void Awake()
        {
            keyboardableEqt0.onSelected += KeyboardableEqtSelect;
            keyboardableEqt1.onSelected += KeyboardableEqtSelect;
            keyboardableEqtResult.onSelected += KeyboardableEqtSelect;
        }

        private void OnDestroy()
        {
            keyboardableEqt0.onSelected -= KeyboardableEqtSelect;
            keyboardableEqt1.onSelected -= KeyboardableEqtSelect;
            keyboardableEqtResult.onSelected -= KeyboardableEqtSelect;

            // Only the current slot ever holds the onValidate subscription, so that is the only
            // one to remove.
            if (currentKeyboardableEqt != null) currentKeyboardableEqt.onValidate -= OnValidate;
        }

        public void StartEqt()
        {
            Reset();

            keyboardableEqt0.Select();
        }

        public void SetLAnswer(List<string> _answer)
        {
            answers.Clear();
            answers.AddRange(_answer);
        }

        public void AddLinkedEqt(NbrBondEqt _eqt)
        {
            if (!LinkedEqtList.Contains(_eqt))
                LinkedEqtList.Add(_eqt);
        }

        public void ClearLinkedEqt()
        {
            LinkedEqtList.Clear();
        }

        void OnValidate()
        {
            if (currentKeyboardableEqt == null) return;

            // Passing false keeps the keyboard open while focus moves to the next slot: first
            // operand, then second, then result, then the check.
            UnSelect(false);

            if (currentKeyboardableEqt == keyboardableEqt0)
            {
                keyboardableEqt1.Select();
            }
            else if (currentKeyboardableEqt == keyboardableEqt1)
            {
                keyboardableEqtResult.Select();
            }
            else TestComplete();
        }

        private void TestComplete()
        {
            // The text must match an answer exactly, spaces included. Slots "3", "4", "7" with "+"
            // and "=" give "3 + 4 = 7".
            IsCorrect = answers.Contains(ToString());

            onComplete?.Invoke(this, IsCorrect);

            if (IsCorrect && LinkedEqtList.Count > 0)
            {
                string rslt = ToString();

                // The break stops after the first match, so each linked row loses at most one copy
                // of the string.
                for (int i = 0; i < LinkedEqtList.Count; i++)
                {
                    for (int j = 0; j < LinkedEqtList[i].Answers.Count; j++)
                    {
                        if (LinkedEqtList[i].Answers[j] == rslt)
                        {
                            LinkedEqtList[i].Answers.Remove(rslt);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes straight into the TextMesh objects without going through SetValue, so the slots'
        /// IsFilled flags stay as they were.
        /// </summary>
        private void SetEqt(string _v1, string _sign, string _v2, string _rslt, string _equal = "=")
        {
            keyboardableEqt0.Text.text = _v1;
            keyboardableEqt1.Text.text = _v2;
            m_TSign.text = _sign;
            keyboardableEqtResult.Text.text = _rslt;
            m_TEqual.text = _equal;
        }

        public void Reset()
        {
            // Closes the keyboard before putting back the "..." placeholders and the default sign
            // and equals texts.
            UnSelect(true);
            SetEqt(m_DefaultV1, m_DefaultSign, m_DefaultV2, m_DefaultRslt, m_DefaulEql);
            IsCorrect = false;
        }

        public void SetActive(bool active)
        {
            // When the row is turned off, the keyboard closes first. The row is then greyed with
            // colorOff and its slot components are disabled.
            if (!active) UnSelect(true);

            Color col = active ? colorOn : colorOff;

            keyboardableEqt0.Text.color = col;
            keyboardableEqt1.Text.color = col;
            keyboardableEqtResult.Text.color = col;

            m_TSign.color = col;
            m_TEqual.color = col;

            keyboardableEqt0.enabled = active;
            keyboardableEqt1.enabled = active;
            keyboardableEqtResult.enabled = active;
        }

        private void KeyboardableEqtSelect(KeyboardableEqt eqt)
        {
            // If the learner picks another slot, the previous one is unselected but the keyboard
            // stays open.
            if (eqt != currentKeyboardableEqt) UnSelect(false);

            currentKeyboardableEqt = eqt;
            // Removing the handler before adding it keeps one subscription when the same slot is
            // selected again.
            currentKeyboardableEqt.onValidate -= OnValidate;
            currentKeyboardableEqt.onValidate += OnValidate;

            onSelected?.Invoke(this);
        }

        public void UnSelect(bool closeInput=true)
        {
            // The current slot stays referenced after this, so a later UnSelect works on the same
            // slot again.
            if (currentKeyboardableEqt == null)
                return;

            currentKeyboardableEqt.UnSelect(closeInput);
            currentKeyboardableEqt.onValidate -= OnValidate;
        }

        /// <summary>
        /// Joins the five texts with single spaces. TestComplete and linked rows compare answers in
        /// this form.
        /// </summary>
        public override string ToString()
        {
            return "" +
                   keyboardableEqt0.Text.text + " " +
                   m_TSign.text + " " +
                   keyboardableEqt1.Text.text + " " +
                   m_TEqual.text + " " +
                   keyboardableEqtResult.Text.text;
        }
    }
}
