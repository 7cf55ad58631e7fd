/*
 * Shows a two-operand equation on four text meshes for the first value, second value, result and
 * operator sign. IsRight joins their text into one equation string, parses and simplifies it with
 * MthEquation, then compares the printed sides. It gives a verdict only after SetFilled has been
 * called. Reset puts "_" in the three value slots and clears the filled flag but leaves the sign
 * alone.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond_Sandbox.Scripts
{
    public class EqtDsp : MonoBehaviour
    {
        [SerializeField]
        private TextMesh m_V1;

        [SerializeField]
        private TextMesh m_V2;

        [SerializeField]
        private TextMesh m_V3;

        [SerializeField]
        private TextMesh m_Sign;

        private bool m_IsFilled;

        #region Getters && Setters

        public TextMesh V1
        {
            get { return m_V1; }
        }

        public TextMesh V2
        {
            get { return m_V2; }
        }

        public TextMesh V3
        {
            get { return m_V3; }
        }

        public bool IsFilled
        {
            get { return m_IsFilled; }
        }

        #endregion Getters && Setters

        #region Public API

        /// <summary>Set first part of the equation</summary>
        public void SetV1(string _value, Color _col)
        {
            m_V1.text = _value;
            m_V1.color = _col;
        }

        /// <summary>Set second part of the equation</summary>
        public void SetV2(string _value, Color _col)
        {
            m_V2.text = _value;
            m_V2.color = _col;
        }

        /// <summary>Set the result part of the equation</summary>
        public void SetV3(string _value, Color _col)
        {
            m_V3.text = _value;
            m_V3.color = _col;
        }

        /// <summary>Set the operator sign of the equation</summary>
        public void SetSign(string _value, Color _col)
        {
            m_Sign.text = _value;
            m_Sign.color = _col;
        }

        /// <summary>Set the filled equation</summary>
        public void SetFilled()
        {
            m_IsFilled = true;
        }

        /// <summary>Reset equation.</summary>
        public void Reset()
        {
            // The sign text is not reset, so the operator stays across resets.
            SetV1("_", Color.black);
            SetV2("_", Color.black);
            SetV3("_", Color.black);
            m_IsFilled = false;
        }

        public bool IsRight()
        {
            // An unfilled equation is never checked and always returns false.
            if (m_IsFilled)
            {
                // The string has the form "3 + 4 = 7", built from V1, sign, V2 and V3 with spaces
                // between them.
                TALRETRA.Math.Equation.MthEquation eq = TALRETRA.Math.Equation.MthEquation.Parse(m_V1.text + " " + m_Sign.text + " " + m_V2.text + " = " + m_V3.text);
                TALRETRA.Math.Equation.MthEquationSimplifier.SimplifyEquation(eq, false);

                // Both sides are printed with the same arguments after simplifying, so the result
                // is a plain string comparison of the two sides.
                return eq.LeftMember.Print(1, false) == eq.RightMember.Print(1, false);
            }

            return false;
        }

        #endregion Public API
    }
}
