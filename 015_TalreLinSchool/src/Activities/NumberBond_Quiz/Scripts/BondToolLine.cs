/*
 * BondToolBase variant that shows a top value and its split into left and right parts, each
 * coloured from colorBundle by its digits. SetValue fills the top and raises m_OnNewBond.
 * SetSubValue derives the right part from the top and the left part. Reset empties all three and
 * marks the tool unfilled.
 */
using TalreLin.School.Activities.NumberBond_Sandbox.Scripts;
using TalreLin.School.Core.Utilities;
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond_Quiz.Scripts
{
	public class BondToolLine : BondToolBase
	{
		public override void SetValue (int _value){
			m_IsFilled = true;
			m_CurrentValue = _value;
			m_TextUp.text = m_CurrentValue.ToString ();
			m_TextUp.color = colorBundle.GetColor(m_CurrentValue.ToString (), Color.black);
			if (m_OnNewBond != null) {
				m_OnNewBond ();
			}
		}

		public override void SetSubValue (int _valueLeft){
			m_ValueLeft = _valueLeft;
			// With a top of 10 and a left of 3, the right is 7. A left larger than the top gives a
			// negative right.
			m_ValueRight = m_CurrentValue - m_ValueLeft;
			m_TextLeft.text = m_ValueLeft.ToString ();
			m_TextLeft.color = colorBundle.GetColor(m_ValueLeft.ToString (), Color.black);
			m_TextRight.text = m_ValueRight.ToString ();
			m_TextRight.color = colorBundle.GetColor(m_ValueRight.ToString (), Color.black);
		}

		public override void Reset (){
			m_CurrentValue = 0;
			m_TextUp.text = EquationQuizUtility.UnknownVariableLiteral;
			m_TextUp.color = Color.black;
			m_TextLeft.text = "";
			m_TextRight.text = "";
			m_ValueLeft = 0;
			m_ValueRight = 0;
			m_IsFilled = false;
		}
	}
}
