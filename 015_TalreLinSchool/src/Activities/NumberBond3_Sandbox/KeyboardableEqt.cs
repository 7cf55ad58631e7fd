/*
 * Shows one number of an equation in a TextMesh and fills it from a shared numeric input, which
 * the injected multiplexer supplies in Awake. Select subscribes to that input's value changes,
 * turns on the highlight object, opens the keyboard and raises onSelected, so each typed value is
 * written to the text through SetValue. When the input request ends, the subscription is dropped
 * and onValidate fires unless the request was cancelled. UnSelect also drops the subscription, and
 * it can hide the keyboard.
 */
using System;
using TalreLin.NumericalInput;
using UnityEngine;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;


namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
	public class KeyboardableEqt : MonoBehaviour, IKeyboardable
	{

        public Action onValidate;
        public Action<KeyboardableEqt> onSelected;

#region [INJECT]
        [Inject]
        NumericalInputMultiplexer inputMultiplexer;
        
#endregion

        [SerializeField] TalreLin.NumericalInput.InputType.NumericalInputType inputType;
        [SerializeField] private string m_DefaultVal="";

        [SerializeField] private GameObject m_FeedBack;
        [SerializeField] TextMesh text;

        public TextMesh Text => text;

        bool isFilled;
        public bool IsFilled => isFilled;

        INumericalInput<uint> currentInput;

        private void Awake(){

            // Awake reads the injected multiplexer, so injection must already have happened when
            // it runs.
            currentInput = inputMultiplexer.GetInput<uint>(inputType);
        }

        private void OnDestroy(){

            // Removing a handler that was never added does nothing in C#, so this works even if
            // the slot was never selected.
            currentInput.onValueChanged -= InputValueChanged;


        }

        private void InputValueChanged(uint value){


            SetValue((int)value);

        }



        /// <summary>
        /// Writes the decimal text of the value, so 7 shows as "7", and marks the slot filled.
        /// </summary>
        public void SetValue(int _value)
        {
            string TmpVal = _value.ToString();
                if(TmpVal.Length > 0){
                    text.text = TmpVal;
                    isFilled = true;
                }
                else ResetValue();
            
        }

        public void Select(){

            // The handler is added before the keyboard opens so that the first typed digit already
            // reaches this slot.
            currentInput.onValueChanged += InputValueChanged;

            m_FeedBack.SetActive(true);

            RequestInput();

            onSelected?.Invoke(this);

        }

        public void UnSelect(bool closeInput){

            currentInput.onValueChanged -= InputValueChanged;

            m_FeedBack.SetActive(false);

            if(closeInput){
                inputMultiplexer.Hide(currentInput);
            }
        }

        /// <summary>
        /// The multiplexer's response holds a cancel flag in Item1. The subscription is removed
        /// whether or not the request was cancelled, so later typing cannot write into this slot.
        /// </summary>
        private async void RequestInput(){

            var response = await inputMultiplexer.RequestInput(currentInput);
            bool cancel = response.Item1;

            currentInput.onValueChanged -= InputValueChanged;

            if(cancel)
                return;

            onValidate?.Invoke();

        }

        /// <summary>
        /// Puts back the placeholder text from m_DefaultVal and clears the filled flag.
        /// </summary>
        public void ResetValue(){

            text.text = m_DefaultVal;
            isFilled = false;
        }

        #region [KEYBOARDABLE]
            /// <summary>
            /// Both IKeyboardable members are empty, so this slot never shows an error state.
            /// </summary>
            public void ClearErrorState(){}
            public void ShowErrorState(){}
        #endregion

        public override string ToString()
		{
			return text.text;
		}
	}
	
}
