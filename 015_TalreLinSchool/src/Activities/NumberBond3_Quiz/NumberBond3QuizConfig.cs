/*
 * Quiz settings for a three-part bond: main, left and right values plus X, all 0 by default, with
 * Equation on and ShowSubtraction, ShowEquationAtStart and ShowNoomAtStart off.
 */
namespace TalreLin.School.Activities.NumberBond3_Quiz
{
	public class NumberBond3QuizConfig : Core.Activities.ActivityQuizConfig
	{
		public int MainVal { get; set; }

		public int LeftVal { get; set; }

		public int RightVal { get; set; }

		public int X { get; set; }

		public bool Equation { get; set; }

		public bool ShowSubtraction { get; set; }

		public bool ShowEquationAtStart { get; set; }

		public bool ShowNoomAtStart { get; set; }

		public NumberBond3QuizConfig()
		{
			MainVal = 0;
			LeftVal = 0;
			RightVal = 0;
			X = 0;
			Equation = true;
			ShowSubtraction = false;
			ShowEquationAtStart = false;
			ShowNoomAtStart = false;
		}
	}
}
