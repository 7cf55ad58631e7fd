/*
 * Round settings read by CountingShape2Game.ComputeConfig: inclusive ranges for the total shapes
 * and for the target count. Parts is an optional fraction text; when it is non-empty it replaces
 * the FindMin..FindMax target.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.CountingShape2_Quiz
{
    public class CountingShape2QuizConfig : ActivityQuizConfig
    {
        public int NbTotalMin
        {
            get;
            set;
        }

        public int NbTotalMax
        {
            get;
            set;
        }

        public int FindMin
        {
            get;
            set;
        }

        public int FindMax
        {
            get;
            set;
        }
        
        public string Parts { get; set; }

    }
}
