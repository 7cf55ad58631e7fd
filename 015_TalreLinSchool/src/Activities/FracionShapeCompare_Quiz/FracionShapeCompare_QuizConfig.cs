/*
 * Declares the mode enum nested in the quiz class and the config that quiz reads. By default a
 * question is in COMPARE mode and asks for the bigger fraction (CompareSign 1).
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;

namespace TalreLin.School.Activities.FracionShapeCompare_Quiz
{
    public partial class FracionShapeCompare_Quiz : ActivityQuizController<FracionShapeCompareQuizConfig>
    {
        public enum FractionShapeCompareQuizType
        {
            COMPARE,
            CREATE
        }
    }

    public class FracionShapeCompareQuizConfig : ActivityQuizConfig
    {
        public int NumeratorLeft { get; set; }
        public int DenominatorLeft { get; set; }
        public int NumeratorRight { get; set; }
        public int DenominatorRight { get; set; }
        public bool NumeratorController { get; set; }
        public bool DenominatorController { get; set; }
        public string CircleConfigLeft { get; set; }
        public string CircleConfigRight { get; set; }

        /// <summary>
        /// Parsed by name into FractionShapeCompareQuizType; any other value falls back to COMPARE.
        /// </summary>
        public string QuizType { get; set; }
        /// <summary>
        /// Only the sign is used. Positive asks for bigger and negative for smaller; zero means
        /// equal in CREATE and bigger in COMPARE.
        /// </summary>
        public int CompareSign { get; set; }

        public FracionShapeCompareQuizConfig() : base()
        {
            Back = 1;
            QuizType = "COMPARE";
            CompareSign = 1;
        }

    }
}
