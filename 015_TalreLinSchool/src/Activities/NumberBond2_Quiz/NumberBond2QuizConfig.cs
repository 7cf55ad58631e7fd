/*
 * Settings for one number-bond quiz round. A Value or ValueL of -1 makes ComputeConfig pick at
 * random, from the integer range and the split fraction range.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.NumberBond2_Quiz {
    public class NumberBond2QuizConfig : ActivityQuizConfig {
        public int Value { get; set; }
        public int ValueL { get; set; }
        public int RValueMin { get; set; }
        public int RValueMax { get; set; }
        /// <summary>
        /// Fraction of the whole given to the left part; the result is clamped to 1..whole-1.
        /// </summary>
        public float RValueCutMin { get; set; }
        public float RValueCutMax { get; set; }
        public bool Mode { get; set; }
        public bool ShowSubtraction { get; set; }


        public NumberBond2QuizConfig() {
            Value = -1;
            ValueL = -1;
            Mode = true;
            RValueMax = 10;
            RValueMin = 2;
            RValueCutMin = 0.1f;
            RValueCutMax = 0.9f;
            ShowSubtraction = false;
        }
    }
}
