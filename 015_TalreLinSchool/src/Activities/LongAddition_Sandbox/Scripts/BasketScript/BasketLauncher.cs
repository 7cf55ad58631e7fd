/*
 * Builds a setup panel for a basket exercise. Start fills each dropdown with its labels, hooks the
 * open button, and shows the default numbers 5 and 3 along with the defaults of a BkOption. When
 * the button is pressed, ReadInput copies the text fields and dropdown indices back into the
 * numbers, m_IsAddition and the same BkOption instance, which then goes to m_OnOpen. RefresValue
 * and ReadInput must use the same index mapping for each dropdown, because some lists put the true
 * case at index 0 and others at index 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Basket;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
    public class BasketLauncher : MonoBehaviour
    {

        [SerializeField]
        InputField m_InputFirstNumber;
        [SerializeField]
        InputField m_InputSecondNumber;
        [SerializeField]
        Dropdown m_DropdownOperation;

        [SerializeField]
        Dropdown m_DropdownModelOrNumber;
        [SerializeField]
        Dropdown m_DropdownGuideMode;

        [SerializeField]
        Dropdown m_DropdownGraphicModel;

        [SerializeField]
        Dropdown m_DropdownMaxInHand;
        [SerializeField]
        Dropdown m_DropdownShowArrowToCarry;
        [SerializeField]
        Dropdown m_DropdownDoVoiceHelp;
        [SerializeField]
        Button m_OpenBasketButton;
        [SerializeField]
        Dropdown m_DropdownShowBubbleMinus;
        [SerializeField]
        Dropdown m_DropdownShowPlateMinus;
        [SerializeField]
        Dropdown m_DropdownShowSlotBox;

        int m_FirstNumber = 5;
        int m_SecondNumber = 3;

        bool m_IsAddition = true;
        /// <summary>
        /// One instance is kept and changed by every ReadInput. Any field not set there keeps its
        /// earlier value across launches.
        /// </summary>
        BkOption m_BasketOption = new BkOption();

        public System.Action<int, int, bool, BkOption> m_OnOpen;

        void Start()
        {
            m_OpenBasketButton.onClick.AddListener(OnOpenBasketButtonCliked);
            // One list is reused for every dropdown. AddOptions creates the dropdown's own option
            // entries from the strings, so clearing the list afterwards does not empty the
            // dropdown. The order of the labels is the index each one gets.
            List<string> lOperation = new List<string>();
            lOperation.Add("Addition");
            lOperation.Add("Subtraction");
            m_DropdownOperation.ClearOptions();
            m_DropdownOperation.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("Model");
            lOperation.Add("Number");
            m_DropdownModelOrNumber.ClearOptions();
            m_DropdownModelOrNumber.AddOptions(lOperation);

            m_DropdownGraphicModel.ClearOptions();
			// Graphic model entries come from BkModelBk. Their indices are converted back and
			// forth with GetModelNumber and GetModel.
			m_DropdownGraphicModel.AddOptions(BkModelBk.GetLModelNames());

            lOperation.Clear();
            // Guide mode labels are the enum names in declaration order. Index i casts back to the
            // matching enum in ReadInput only if the enum values run 0, 1, 2 and so on.
            string[] lGuideModeName = System.Enum.GetNames(typeof(BkOption.GuideMode));
            for (int i = 0; i < lGuideModeName.Length; i++)
            {
                lOperation.Add(lGuideModeName[i]);
            }
            m_DropdownGuideMode.ClearOptions();
            m_DropdownGuideMode.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("No Limit In Hand");
            lOperation.Add("Max One In Hand");
            m_DropdownMaxInHand.ClearOptions();
            m_DropdownMaxInHand.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("Show Arrow To Carry");
            lOperation.Add("No   Arrow To Carry");
            m_DropdownShowArrowToCarry.ClearOptions();
            m_DropdownShowArrowToCarry.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("No Voice Help");
            lOperation.Add("Do Voice Help");
            m_DropdownDoVoiceHelp.ClearOptions();
            m_DropdownDoVoiceHelp.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("Show Bubble Minus");
            lOperation.Add("No   Bubble Minus");
            m_DropdownShowBubbleMinus.ClearOptions();
            m_DropdownShowBubbleMinus.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("Show Plate Minus");
            lOperation.Add("No   Plate Minus");
            m_DropdownShowPlateMinus.ClearOptions();
            m_DropdownShowPlateMinus.AddOptions(lOperation);

            lOperation.Clear();
            lOperation.Add("Show Slotbox");
            lOperation.Add("No   Slotbox");
            m_DropdownShowSlotBox.ClearOptions();
            m_DropdownShowSlotBox.AddOptions(lOperation);


            // Runs after every dropdown is filled, because it assigns indices into those option
            // lists.
            RefresValue();
        }

        /// <summary>
        /// When no listener is registered, the inputs are still read into the fields but the panel
        /// stays visible.
        /// </summary>
        void OnOpenBasketButtonCliked()
        {
            ReadInput();
            if (m_OnOpen != null)
            {
                m_OnOpen(m_FirstNumber, m_SecondNumber, m_IsAddition, m_BasketOption);
                ShowPanel(false);
            }
        }

        void RefresValue()
        {
            m_InputFirstNumber.text = m_FirstNumber.ToString();
            m_InputSecondNumber.text = m_SecondNumber.ToString();

            // Addition is index 0 and Subtraction index 1, matching the label order in Start.
            m_DropdownOperation.value = m_IsAddition?0:1;
            m_DropdownOperation.RefreshShownValue();

            // The enum is cast straight to an index, so the Model/Number label order must match
            // the VisuMode values.
            m_DropdownModelOrNumber.value = (int)m_BasketOption.m_VisuMode;
            m_DropdownModelOrNumber.RefreshShownValue();

            m_DropdownGuideMode.value = (int)m_BasketOption.m_GuideMode;
            m_DropdownGuideMode.RefreshShownValue();

			m_DropdownGraphicModel.value = BkModelBk.GetModelNumber(m_BasketOption.m_ModelName);
            m_DropdownGraphicModel.RefreshShownValue();


            // Max One In Hand and Do Voice Help sit at index 1, so true maps to 1. The Show
            // dropdowns put true at index 0 instead.
            m_DropdownMaxInHand.value = m_BasketOption.m_MaxOneItemInHand?1:0;
            m_DropdownMaxInHand.RefreshShownValue();

            m_DropdownShowArrowToCarry.value = m_BasketOption.m_ShowArrowToCarry?0:1;
            m_DropdownShowArrowToCarry.RefreshShownValue();

            m_DropdownDoVoiceHelp.value = m_BasketOption.m_DoVoiceHelp?1:0;
            m_DropdownDoVoiceHelp.RefreshShownValue();


            m_DropdownShowBubbleMinus.value = m_BasketOption.m_ShowBubbleMinus?0:1;
            m_DropdownShowBubbleMinus.RefreshShownValue();

            m_DropdownShowPlateMinus.value = m_BasketOption.m_ShowPlateMinus?0:1;
            m_DropdownShowPlateMinus.RefreshShownValue();

            m_DropdownShowSlotBox.value = m_BasketOption.m_ShowSlotBox?0:1;
            m_DropdownShowSlotBox.RefreshShownValue();
        }

        void ReadInput()
        {
            // A failed parse, such as empty text or "abc", sets the number to 0 instead of keeping
            // the previous value.
            int.TryParse(m_InputFirstNumber.text, out m_FirstNumber);
            int.TryParse(m_InputSecondNumber.text, out m_SecondNumber);

            m_IsAddition = m_DropdownOperation.value==0;

            m_BasketOption.m_VisuMode = (BkOption.VisuMode)m_DropdownModelOrNumber.value;
            m_BasketOption.m_GuideMode = (BkOption.GuideMode)m_DropdownGuideMode.value;

			m_BasketOption.m_ModelName = BkModelBk.GetModel(m_DropdownGraphicModel.value).m_ModelNameStr;

            m_BasketOption.m_MaxOneItemInHand = m_DropdownMaxInHand.value==1;
            m_BasketOption.m_ShowArrowToCarry = m_DropdownShowArrowToCarry.value==0;
            m_BasketOption.m_DoVoiceHelp = m_DropdownDoVoiceHelp.value==1;
            // The close button is enabled on every launch, whatever the dropdowns say.
            m_BasketOption.m_ShowButtonClose = true;
            m_BasketOption.m_ShowBubbleMinus = m_DropdownShowBubbleMinus.value==0;
            m_BasketOption.m_ShowPlateMinus = m_DropdownShowPlateMinus.value==0;
            m_BasketOption.m_ShowSlotBox = m_DropdownShowSlotBox.value==0;

        }




        public void ShowPanel(bool _On)
        {
            gameObject.SetActive(_On);
        }


        /// <summary>
        /// Called when the basket closes, so the setup panel becomes visible again.
        /// </summary>
        public void BasketIsClosing()
        {
            ShowPanel(true);
        }

    }
}
