/*
 * Holds the data for one fraction-shape question: the target fraction, the fraction the circle
 * starts with, which circle parts the learner may control, an optional circle resource name and
 * the mode name. The constructor sets the defaults: exact matching only, QUIZ mode and a Back of
 * 1.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.FractionShape_Quiz
{
    public class FractionShapeQuizConfig : ActivityQuizConfig
    {
        public int NumeratorQuiz { get; set; }
        public int DenominatorQuiz { get; set; }

        public int NumeratorCircle { get; set; }
        public int DenominatorCircle { get; set; }

        public bool NumeratorController { get; set; }
        public bool DenominatorController { get; set; }

        public string CircleConfig { get; set; }

        /// <summary>
        /// This is parsed by name into FractionShape_Quiz.FractionShapeQuizType, so it must read
        /// MANIPULATIVE or QUIZ.
        /// </summary>
        public string QuizType { get; set; }

        public bool AllowEquilavent { get; set; }

        public FractionShapeQuizConfig() : base()
        {
            AllowEquilavent = false;
            QuizType = "QUIZ";
            Back = 1;
        }
    }
}
