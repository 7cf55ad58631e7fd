/*
 * Quiz settings: Representation and Value are '|'-separated strings, TimeDisplay feeds the curtain
 * close step, and Back defaults to 1.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.SushiBlitz_Quiz {
    public class SushiBlitzQuizConfig : ActivityQuizConfig {
        public string Representation { get; set; }
        public string Value { get; set; }
        public float TimeDisplay { get; set; }
        
        public SushiBlitzQuizConfig() {
            Back = 1;
        }
    }
}
