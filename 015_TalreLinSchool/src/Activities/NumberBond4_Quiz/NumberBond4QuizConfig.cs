/*
 * Data for one NbrBond4Quiz question: the three bond values, the unknown chosen by the sign of X,
 * which displays show and which curtains open, and the Rep and group strings used to build the
 * valuables.
 */
using UnityEngine.Serialization;

namespace TalreLin.School.Activities.NumberBond4_Quiz
{
    public class NumberBond4QuizConfig : Core.Activities.ActivityQuizConfig
    {
        public int X { get; set; }

        public int SumValue { get; set; }

        public int LeftValue { get; set; }
        public int RightValue { get; set; }

        public bool ShowSum { get; set; }
        public bool ShowLeft { get; set; }
        public bool ShowRight { get; set; }

        public string Rep { get; set; }
        public string LeftGroup { get; set; }
        public string RightGroup { get; set; }

        public bool CurtainLeft { get; set; }
        public bool CurtainRight { get; set; }
    }
}
