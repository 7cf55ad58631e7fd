/*
 * Turns the panel's two digit inputs and option toggles into a basket launch.
 * OnOpenBasketButtonCliked reads the inputs into m_FirstNumber, m_SecondNumber and a new BkOption.
 * It rejects a subtraction whose first number is smaller, then passes everything to m_OnOpen,
 * hides the panel and speaks the operation. The BkOption it builds carries BasketIsWon and
 * BasketIsClosing as callbacks, so a win plays the end feedback and a close shows this panel
 * again. m_IsAddition changes only through OnButtonPlusOrMinus.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.NumericalInput.Write;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using VALROVIA.Basket;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
    public class BasketFastLauncher : MonoBehaviour
    {
        [SerializeField]
        NumericalWriteInputUInt writeInputTop;
        [SerializeField]
        NumericalWriteInputUInt writeInputBottom;
        [SerializeField]
        InputField m_InputFirstNumber;
        [SerializeField]
        InputField m_InputSecondNumber;
        [SerializeField]
        Button m_OpenBasketButton;
        [SerializeField]
        Button m_ButtonPlus;
        [SerializeField]
        Button m_ButtonMinus;
        [SerializeField]
        Toggle m_TogglePlus;
        [SerializeField]
        Toggle m_ToggleMinus;
        [SerializeField]
        Toggle m_ToggleNumbers;
        [SerializeField]
        Toggle m_ToggleNoom;
        [SerializeField]
        Toggle m_TogglePlaceValue;
        [SerializeField]
        Toggle m_ToggleEasy;
        [SerializeField]
        Toggle m_ToggleErrorPossible;

        /// <summary>
        /// Starts as addition. Only OnButtonPlusOrMinus changes it, and ReadInput leaves it as it
        /// is.
        /// </summary>
        bool m_IsAddition = true;
        public int m_FirstNumber { get; private set; }
        public int m_SecondNumber { get; private set; }
        /// <summary>
        /// Overwritten on every ReadInput with the result of BkOptionBk.CreateBkOption.
        /// </summary>
        BkOption m_BasketOption = new BkOption();

        bool m_HasSaidYeah;
        /// <summary>
        /// Id of the last spoken sentence, or -1 before any. A new launch checks it so it does not
        /// start speaking while that sentence is still playing.
        /// </summary>
        int numberSoundLastSentenceId = -1;

        [SerializeField]
        FeedbackPlayer m_AnimEnd;

        /// <summary>
        /// Receives the first number, second number, addition flag and options. It may be null, and
        /// the launch still hides the panel and speaks.
        /// </summary>
        public System.Action<int, int, bool, BkOption> m_OnOpen;

        void Start()
        {
            // Caps both digit inputs at 9999, so each operand has at most four digits.
            writeInputTop.MaxValue = writeInputBottom.MaxValue = 9999;
            RefreshValue();

            useGUILayout = false;
        }

        /// <summary>
        /// Returns false without launching when a subtraction would go below zero, and fills
        /// _ErrorMessage; for example 3 and 7 give "3 &lt; 7   !". Otherwise it returns true after
        /// launching.
        /// </summary>
        public bool OnOpenBasketButtonCliked(ref string _ErrorMessage)
        {
            ReadInput();
            if (!m_IsAddition && m_FirstNumber < m_SecondNumber)
            {
                _ErrorMessage = m_FirstNumber.ToString() + " < " + m_SecondNumber.ToString() + "   !";
				return false;
            }
            if (m_OnOpen != null)
            {
                m_OnOpen(m_FirstNumber, m_SecondNumber, m_IsAddition, m_BasketOption);
            }

            // The panel is hidden whether or not a listener exists. BasketIsClosing, called
            // through the option callback, brings it back.
            ShowPanel(false);

            // Speech is skipped while the previous sentence is still playing, so quick repeated
            // launches do not overlap. The stored id is replaced only when new speech starts.
            if (!NbrSoundMgr.IsStillPlayingSentence(numberSoundLastSentenceId))
            {
                if (m_IsAddition)
                {
                    numberSoundLastSentenceId = BkBasketFunc.SayCompleteAddition(m_FirstNumber, m_SecondNumber, true, NbrSoundMgr.Option.BASE);
                }
                else
                {
                    numberSoundLastSentenceId = BkBasketFunc.SayCompleteSubtraction(m_FirstNumber, m_SecondNumber, true, NbrSoundMgr.Option.BASE);
                }
            }
			return true;
        }

        void RefreshValue()
        {
            m_InputFirstNumber.text = m_FirstNumber.ToString();
            m_InputSecondNumber.text = m_SecondNumber.ToString();
        }

        void ReadInput()
        {
            // The numbers come from the digit widgets, not from the InputFields that RefreshValue
            // writes.
            m_FirstNumber = (int)writeInputTop.Value;
            m_SecondNumber = (int)writeInputBottom.Value;

            // Later toggles win. If several are on, PlaceValue beats Noom, which beats Numbers,
            // and with none on the mode stays Apple.
            string visuMode = "Apple";
            if (m_ToggleNumbers.isOn) { visuMode = "Numbers"; }
            if (m_ToggleNoom.isOn) { visuMode = "Noom"; }
            if (m_TogglePlaceValue.isOn) { visuMode = "PlaceValue"; }
            bool easyMode = m_ToggleEasy.isOn;
            bool errorPossible = m_ToggleErrorPossible.isOn;
            m_BasketOption = BkOptionBk.CreateBkOption(visuMode, easyMode, errorPossible);
            // The callbacks are attached after creation, so the basket can report a win and a
            // close back to this panel.
            m_BasketOption.m_CallBackOnWin = BasketIsWon;
            m_BasketOption.m_CallBackOnClose = BasketIsClosing;
        }

        public void ShowPanel(bool _On)
        {
            gameObject.SetActive(_On);
        }

        public void BasketIsWon()
        {
            m_AnimEnd.Play();
        }

        public void BasketIsClosing()
        {
            ShowPanel(true);
        }

        public void OnButtonClear()
        {
            m_FirstNumber = 0;
            m_SecondNumber = 0;
            writeInputTop.ResetValue();
            writeInputBottom.ResetValue();
        }

        public void OnButtonPlusOrMinus()
        {
            // The plus toggle alone decides the operation. The button swap is skipped when
            // m_ButtonPlus is unassigned.
            m_IsAddition = m_TogglePlus.isOn;
            if (m_ButtonPlus != null)
            {
                m_ButtonPlus.gameObject.SetActive(m_IsAddition);
                m_ButtonMinus.gameObject.SetActive(!m_IsAddition);
            }
        }

        /// <summary>
        /// Only stores the values and does not touch the digit widgets, so the next ReadInput
        /// overwrites them from those widgets.
        /// </summary>
        public void SetNumbers(int val1, int val2)
        {
            m_FirstNumber = val1;
            m_SecondNumber = val2;
        }
    }
}
