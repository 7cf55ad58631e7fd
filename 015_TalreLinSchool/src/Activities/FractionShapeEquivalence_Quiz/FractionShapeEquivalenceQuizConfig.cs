/*
 * Holds the two fractions, the editing flags and the circle config names for the equivalence quiz.
 * Only Back gets a set value, so the numbers start at 0, the flags at false and the names at null.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.FractionShapeEquivalence_Quiz
{
    public class FractionShapeEquivalenceQuizConfig : ActivityQuizConfig
    {
        public int NumeratorLeft { get; set; }
        public int DenominatorLeft { get; set; }
        public int NumeratorRight { get; set; }
        public int DenominatorRight { get; set; }
        public bool NumeratorController { get; set; }
        public bool DenominatorController { get; set; }
        public string CircleConfigLeft { get; set; }
        public string CircleConfigRight { get; set; }

        public FractionShapeEquivalenceQuizConfig() : base()
        {
            Back = 1;
        }
    }
}
