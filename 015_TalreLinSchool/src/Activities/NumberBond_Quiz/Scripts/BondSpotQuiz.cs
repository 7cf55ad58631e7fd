/*
 * A quiz slot that takes an integer from whatever is dropped on its ValuableSpot and shows it as
 * coloured text. When the spot reports a loose valuable, the slot reads its value and destroys the
 * dropped object. It then raises its callbacks, and SetValue fires m_OnFilled first. Other code
 * can fill the slot directly with SetValue, empty it to the unknown-variable literal with Reset,
 * or fill it from text already on screen with SelfFilled.
 */
using System;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Utilities;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NumberBond_Quiz.Scripts
{
    public class BondSpotQuiz : MonoBehaviour
    {
        [Inject]
        private IColorBundle m_ColBk;
        [SerializeField] private ValuableSpot m_VlbSpot;
        [SerializeField] private TextMesh m_Text;
        private bool m_Filled;
        private int m_Value;
        public bool m_BlockFilled;
        public Action m_OnFilled;
        public Action m_OnValueDroped;
        public Action<BondSpotQuiz> m_OnValueDropedBSQ;

        public bool m_NumberIsInColor=true;

        void Start()
        {
            // The handler is attached in Start, so only drops computed after Start reach
            // OnCompute.
            m_VlbSpot.m_OnCompute += OnCompute;
        }
        
        public bool IsFilled
        {
            get =>m_Filled;
            set => m_Filled = value;
        }

        public int Value => m_Value;

        private void OnCompute(ValuableBase _vlb){
            // Only valuables with no parent, lying loose at the scene root, are taken.
            if (_vlb != null && _vlb.transform.parent == null) {
                // Accepted unless m_BlockFilled is set and the slot already holds a value. With
                // blocking off, a new drop overwrites the previous value.
                if (!m_BlockFilled || (m_BlockFilled && !m_Filled)) {
                    _vlb.transform.parent = transform;
                    SetValue (_vlb.IntValue);
                    Destroy (_vlb.gameObject); 
                    if (m_OnValueDropedBSQ != null) {
                        m_OnValueDropedBSQ (this);
                    }
                    if (m_OnValueDroped != null) {
                        m_OnValueDroped ();  
                    }
                }
            }
        }

        public void SetValue (int _value){
            m_Filled = true;
            m_Value = _value;
            m_Text.text = m_Value.ToString ();
            if ( m_NumberIsInColor ) {
                // The colour is looked up by the number's text, falling back to black; a value of
                // 7 looks up "7".
                m_Text.color = m_ColBk.GetColor(m_Value.ToString (), Color.black);
            } else {
                m_Text.color = Color.black;
            }
            if (m_OnFilled != null) {
                m_OnFilled ();
            }
        }

        public void Reset (){
            m_Filled = false;
            m_Value = 0;
            m_Text.text = EquationQuizUtility.UnknownVariableLiteral;
            m_Text.color = Color.black;
        }

        /// <summary>
        /// If the text is not an integer, as after Reset, nothing changes. Otherwise m_OnFilled
        /// fires, but neither drop callback does.
        /// </summary>
        public void SelfFilled (){
            int val = 0;
            if (int.TryParse (m_Text.text, out val)) {
                SetValue (val);
            }
        }
    }
}
