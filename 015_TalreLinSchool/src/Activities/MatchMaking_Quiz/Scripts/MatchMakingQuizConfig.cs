/*
 * Settings for the matching quiz: a value range, a pair-count range, representation or bundle
 * names in LRep, forced values and a combination type. The defaults give values 1 to 10 and 2 to 5
 * pairs. LForceValue "null" means no forced values, and the null CombinationType falls back to
 * Numerical.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.MatchMaking_Quiz.Scripts
{
    public class MatchMakingQuizConfig : ActivityQuizConfig
    {
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int NbrMin { get; set; }
        public int NbrMax { get; set; }
        public string LRep { get; set; }
        public string LForceValue { get; set; }
        
        public string CombinationType { get; set; }


        public MatchMakingQuizConfig() {
            ValueMin = 1;
            ValueMax = 10;
            NbrMin = 2;
            NbrMax = 5;
            LRep = "Pomme/Chiffres";
            LForceValue = "null";
        }
    }
}
