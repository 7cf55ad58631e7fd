/*
 * Sets the ghost quiz defaults: a whole circle (denominator 1) with its divider kept, the asset
 * "Circle1", and 1/3 as the target fraction.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.FractionShapeGhost_Quiz
{
    public class FractionShapeGhostQuizConfig : ActivityQuizConfig
    {
        public bool DenominatorController { get; set; }
        public int CircleDenonminator { get; set; }
        public int NumeratorQuiz { get; set; }
        public int DenominatorQuiz { get; set; }
        public string CircleConfig { get; set; }

        public FractionShapeGhostQuizConfig() : base()
        {
            DenominatorController = true;
            CircleDenonminator = 1;
            NumeratorQuiz = 1;
            DenominatorQuiz = 3;
            Back = 1;
            CircleConfig = "Circle1";
        }
    }
}
