/*
 * Holds serializable settings for a number-reading quiz: a random value range, a display style
 * name and an optional fixed quiz expression. Defaults are words, range 0 to 100, a back step of 1
 * and no fixed value.
 */
using System;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using Humanizer;

namespace TalreLin.School.Activities.AlphaNumber2_Quiz {
    [Serializable]
    public class AlphaNumber2QuizConfig : ActivityQuizConfig {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public string DisplayType { get; set; }
        public string QuizValue { get; set; }

        public AlphaNumber2QuizConfig() {
            DisplayType = "Words";
            ValueMin = 0;
            ValueMax = 100;
            Back = 1;
            // An empty QuizValue makes the quiz draw a random value from the range instead.
            QuizValue = "";
        }
    }
}
