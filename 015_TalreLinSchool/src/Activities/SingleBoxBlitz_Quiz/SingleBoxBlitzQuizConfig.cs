/*
 * Holds the single-box quiz settings: two fixed operands, a random range that overrides them when
 * both bounds are non-negative, which boxes and the equation to show, a display time and a deck
 * limit, with defaults set in the constructor.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;

namespace TalreLin.School.Activities.SingleBoxBlitz_Quiz
{
	public class SingleBoxBlitzQuizConfig : ActivityQuizConfig
    {
        public SingleBoxBlitzQuizConfig()
        {
            DspLeft = true;
            DspRight = true;
            DspEqt = true;
            Value1 = 6;
            Value2 = 9;

            // With the exclusive upper bound of the int Random.Range used by the controller, 6 and
            // 10 give operands 6 to 9.
            ValueMin = 6;
            ValueMax = 10;

            TimeDsp = 1;
            DeckLimit = 10;
        }

        public int ValueMin { get; set; }
        public int ValueMax { get; set; }


        public int Value1 { get; set; }
        public int Value2 { get; set; }
        public float TimeDsp { get; set; }


        public bool DspLeft { get; set; }
        public bool DspRight { get; set; }
        public bool DspEqt { get; set; }


        public int DeckLimit { get; set; }
    }
}
