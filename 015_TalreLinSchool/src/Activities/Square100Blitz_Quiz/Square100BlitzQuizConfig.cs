/*
 * Settings for a quiz round: the value range or forced values, the deck size, the display time,
 * and whether the model and answer boxes start open.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Square100Blitz_Quiz
{
    public class Square100BlitzQuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int DeckLimit { get; set; }
        public string LForceValue { get; set; }
        
        public float TimeDisplay { get; set; }
        public bool OpenModel { get; set; }
        public bool OpenAnswer { get; set; }

        public Square100BlitzQuizConfig()
        {
            LForceValue = "";
            ValueMin = 0;
            ValueMax = 100;
            // A DeckLimit of -1 leaves the deck size to ValueMax, because the larger of the two is
            // used.
            DeckLimit = -1;
            TimeDisplay = 1;
            OpenAnswer = true;
            OpenModel = true;
        }
    }
}
