/*
 * Holds the settings for one finger quiz: the forced value list, the random range, the deck limit,
 * the display time and which representation to show, with defaults set in the constructor.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.FingerBlitz_Quiz
{
    public class FingerBlitzQuizConfig : ActivityQuizConfig
    {
        public FingerBlitzQuizConfig()
        {
            // An empty list means the quiz draws a random value between ValueMin and ValueMax.
            LForceValue = "";
            ValueMin = 12;
            ValueMax = 40;
            // With -1 the deck limit falls back to ValueMax.
            DeckLimit = -1;
            TimeDisplay = 2.5f;
            // "ChildFinger" selects finger figures; any other text selects the Dede
            // representation.
            Rep = "ChildFinger";
        }
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int DeckLimit { get; set; }
        public string LForceValue { get; set; }
        public float TimeDisplay { get; set; }
        public string Rep { get; set; }
    }
}
