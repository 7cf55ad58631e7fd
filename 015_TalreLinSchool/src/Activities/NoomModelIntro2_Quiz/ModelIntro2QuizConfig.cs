/*
 * Holds one round's settings: operand templates whose x or y gets a number from RangeMin to
 * RangeMax, and whether addition is asked.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NoomModelIntro2_Quiz
{
    public class ModelIntro2QuizConfig : ActivityQuizConfig
    {
        public string ValueX { get; set; }
        public string ValueY { get; set; }
        public int RangeMin { get; set; }
        public int RangeMax { get; set; }
        public bool IsAddition { get; set; }
    }
}
