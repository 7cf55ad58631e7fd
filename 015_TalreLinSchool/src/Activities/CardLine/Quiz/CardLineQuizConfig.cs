/*
 * Settings for one card line quiz question, with defaults of five cards valued 1 to 5, no timer,
 * no rounding and the bundle's own verification mode.
 */
using TalreLin.School.Core.Activities;
using Newtonsoft.Json;

namespace TalreLin.School.Activities.CardLine.Quiz {
    public class CardLineQuizConfig : ActivityQuizConfig {
        public string CardType { get; set; }
        public int CardCount { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float Timer { get; set; }
        public bool Round { get; set; }
        public CardVerificationModeOverride VerificationModeOverride { get; set; }

        public CardLineQuizConfig() : base() {
            Back = 1;
            CardType = "Noom";
            CardCount = 5;
            MinValue = 1.0f;
            MaxValue = 5.0f;
            // A Timer of 0 leaves the quiz untimed, since CardLineQuiz only shows a timer for
            // positive values.
            Timer = default;
            Round = default;
            VerificationModeOverride = CardVerificationModeOverride.AsIs;
        }
    }
}
