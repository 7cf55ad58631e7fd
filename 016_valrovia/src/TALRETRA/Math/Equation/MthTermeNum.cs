/*
 * A numeric leaf that keeps its magnitude both as a float and as text, with the sign stored
 * separately in the inherited m_Sign.
 */
using System;
using UnityEngine;

namespace TALRETRA.Math.Equation
{
    public class MthTermeNum : MthTermeStr
    {
        protected float m_NumValue;

        public float NumValue { get { return m_NumValue; } }
        public float NumSignedValue { get { return m_NumValue * (m_Sign == MthSign.POSITIV ? 1 : -1); } }

        public override MthTermeBase Clone()
        {
            // Passing the signed value carries the sign into the copy.
            var terme = new MthTermeNum(NumSignedValue);
            
            if (m_Pow != null)
            {
                terme.SetPow(m_Pow.Clone());
            }

            terme.m_PowGetSigned = m_PowGetSigned;

            return terme;
        }

        public MthTermeNum(float _value) : base(_value.ToString())
        {
            SetNumValue_LL(_value);
        }

        public void SetValue(float _value)
        {
            SetNumValue_LL(_value);
        }

        protected void SetNumValue_LL(float _value)
        {
            // For -3.5 this stores 3.5, the text "3.5" and a negative sign, so NumSignedValue
            // gives back -3.5; zero stays positive because Mathf.Sign(0) is 1.
            m_NumValue = Mathf.Abs(_value);
            var sign = Mathf.Sign(_value);
   
            m_SzValue = Mathf.Abs(_value).ToString();
            SetValue_LL(m_SzValue, sign < 0 ? MthSign.NEGATIV : MthSign.POSITIV);
        }
    
    }
}
