/*
 * A leaf term holding unsigned text plus a separate sign. Input strings are split into sign and
 * text on entry, and Clone rebuilds the signed text so the sign survives. Parse picks MthTermeNum
 * for anything that reads as an invariant-culture number and MthTermeStr otherwise, so "2.5"
 * becomes a number and "x" a string term.
 */
using System;
using System.Globalization;

namespace TALRETRA.Math.Equation
{
    public class MthTermeStr : MthTermeBase
    {
        public string SzValue { get { return m_SzValue; } }
        public string SzSignedValue { get { return GetSignedValue_LL(); } }
        
        protected string m_SzValue = "";

        public MthTermeStr(string _value)
        {
            SetValue_LL(_value);
        }

        public override MthTermeBase Clone()
        {
            var terme = new MthTermeStr(SzSignedValue);
            
            if (m_Pow != null)
            {
                terme.SetPow(m_Pow.Clone());
            }

            terme.m_PowGetSigned = m_PowGetSigned;

            return terme;
        }

        protected internal override string Print_LL(int _signed = 0, bool _pow = false)
        {
            string lRes = "";

            // With _signed above zero the sign text always leads; below zero a sign is shown only
            // when negative; zero prints the bare value. An exponent is appended after "^" only
            // when _pow is set.
            if (_signed > 0) {lRes += MthTermesUtils.MthSignToString(m_Sign, true);}
            lRes += m_SzValue;
            if (_signed < 0 && m_Sign == MthSign.NEGATIV)
            {
                lRes = lRes.Insert(0, MthTermesUtils.MthSignToString(m_Sign, false));
            }
            if (_pow && m_Pow != null) { lRes += "^" + m_Pow.Print_LL(_signed, _pow); }


            return lRes;
        }
        protected void SetValue_LL(string _value)
        {
            // The sign comes from the first character, then every leading + and - is stripped, so
            // "-x" gives a negative "x".
            string val = _value;
            var sign = MthSign.POSITIV;

            if(val == "")
            {
                UnityEngine.Debug.Log("Ooops");
            }
            // An empty string is logged and kept as an empty positive value.
            if (val != "" && val[0] == '-')
            {
                sign = MthSign.NEGATIV;
            }
            val = val.TrimStart('+', '-');
            SetValue_LL(val, sign);
        }
        protected void SetValue_LL(string _value, MthSign _sign)
        {
            m_Sign = _sign;
            m_SzValue = _value;
        }

        private string GetSignedValue_LL()
        {
            // The result always carries an explicit sign, such as "+x" or "-x", which the string
            // constructor splits back into sign and text.
            return ((m_Sign == MthSign.POSITIV) ? "+" : "-") + m_SzValue;
        }
        
        public static MthTermeStr Parse(string _value)
        {
            MthTermeStr terme = null;

            float val = 0;

            if (float.TryParse(_value, NumberStyles.Number, CultureInfo.InvariantCulture, out val))
            {
                terme = new MthTermeNum(val);
            }
            else
            {
                terme = new MthTermeStr(_value);
            }

            return terme;
        }
    }
}
