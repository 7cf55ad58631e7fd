/*
 * Passes when the scene's CompteurBox shows m_Target and, if m_TestLevierDoors is set, the
 * NumBox100 lever doors are in the m_LevieDoorsIsDown position.
 */
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
	public class AchievementCentrinette : AchievementComponent, IAchievementEvaluator
	{
		[SerializeField]
		private int m_Target;
		[SerializeField]
		private bool m_TestLevierDoors;
		[SerializeField]
		private bool m_LevieDoorsIsDown;

		public bool Evaluate ()
		{
			var chiffrier = FindObjectOfType<CompteurBox> ();

			if (chiffrier.GetValue () != m_Target){
				return false;
			}

			// The NumBox100 is looked up only when the door test is enabled.
			if (m_TestLevierDoors && FindObjectOfType<NumBox100> ().LevierDoorsIsDown () != m_LevieDoorsIsDown) {
				return false;
			}
			return true;
		}
	}
}
