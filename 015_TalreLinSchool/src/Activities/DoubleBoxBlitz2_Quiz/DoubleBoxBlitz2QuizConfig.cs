/*
 * Settings for the double-box quiz, read by DlbBoxEclairGame2.ComputeConfig. Value1 and Value2 are
 * separator-split lists where a picked 0 means a random value from ValueMin up to but excluding
 * ValueMax. A TimeDsp of zero or less switches to a manual curtain, and Sign "+" adds while any
 * other string subtracts. The defaults give 6 + 9 with both boxes and the equation visible and
 * TimeDsp 1.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.DoubleBoxBlitz2_Quiz
{
    public class DoubleBoxBlitz2QuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }

        /// <summary>
        /// Passed to the curtain close as its first argument in the timed mode.
        /// </summary>
        public float TimeDsp { get; set; }
        /// <summary>
        /// When false, the box starts at scale zero and is grown back during the answer check.
        /// </summary>
        public bool DspLeft { get; set; }
        public bool DspRight { get; set; }
        public bool DspEqt { get; set; }
        public string Sign { get; set; }
        public string Rep { get; set; }

        public DoubleBoxBlitz2QuizConfig() : base()
        {
            DspLeft = true;
            DspRight = true;
            DspEqt = true;
            Value1 = "6";
            Value2 = "9";
            ValueMin = 6;
            ValueMax = 10;
            TimeDsp = 1;
            Sign = "+";
            Rep = "Nums";
        }
    }
}
