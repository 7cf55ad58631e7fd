/*
 * Settings for one sequence quiz. The four range and count values default to -1, meaning unset,
 * and SuiteQuiz generates a random sequence only when all four are set. MaxDigit 2 limits typed
 * answers to 99.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;

namespace TalreLin.School.Activities.Sequence_Quiz
{
    public class SequenceQuizConfig : ActivityQuizConfig
    {
        public int RangeMin { get; set; }
        public int RangeMax { get; set; }
        public int CountMin { get; set; }
        public int CountMax { get; set; }

        public string Sequence { get; set; }
        public string Answer { get; set; }
        public string Rep { get; set; }

        public int MaxDigit { get; set; }

        public bool Tri { get; set; }
        
        public SequenceQuizConfig()
        {
            RangeMin = -1;
            RangeMax = -1;
            CountMax = -1;
            CountMin = -1;
            Tri = false;
            Sequence = "";
            Answer = "";
            Rep = "Chiffres";
            MaxDigit = 2;
        }
    }
}
