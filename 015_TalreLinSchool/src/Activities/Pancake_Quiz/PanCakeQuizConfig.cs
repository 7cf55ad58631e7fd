/*
 * Pancake quiz options: the multiplication table and the multiplier range handed to the learning
 * mode's StartNewGame. The defaults are the 5 table from 1 to 7.
 */
using TalreLin.School.Core.Activities;
using JetBrains.Annotations;

namespace TalreLin.School.Activities.Pancake_Quiz
{
    [UsedImplicitly]
    public class PanCakeQuizConfig : ActivityQuizConfig
    {
        public int Table { get; set; }
        public int StartMultiplier { get; set; }
        public int EndMultiplier { get; set; }
        
        public PanCakeQuizConfig()
        {
            this.Table = 5;
            this.StartMultiplier = 1;
            this.EndMultiplier = 7;
        }
    }
}
