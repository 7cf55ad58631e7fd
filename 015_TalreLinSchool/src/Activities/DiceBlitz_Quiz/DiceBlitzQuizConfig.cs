/*
 * Per-question settings for the dice addition quiz: the fixed addends or a range to draw them
 * from, how long the dice show, and what is displayed.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Utilities;

namespace TalreLin.School.Activities.DiceBlitz_Quiz
{
    public class DiceBlitzQuizConfig : ActivityQuizConfig
    {

        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int Value1 { get; set; }
        public int Value2 { get; set; }
        public float TimeDsp { get; set; }
        public bool DspDice { get; set; }
        public bool DspEqt { get; set; }

        /// <summary>
        /// With these defaults the range is used, so the addends are 6 to 9.
        /// </summary>
        public DiceBlitzQuizConfig()
        {
	        DspDice = true;
	        DspEqt = true;
            Value1 = 6;
            Value2 = 9;
	        ValueMin = 6;
	        ValueMax = 10;
            TimeDsp = 1f;
        }

    }
}
