/*
 * Per-level settings: an inclusive range for the total number of objects and an inclusive range
 * for the answer count, read by CountingShapeGame.ComputeConfig.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeQuizConfig : ActivityQuizConfig
    {
        public int NbTotalMin { get; set; }
        public int NbTotalMax { get; set; }
        public int FindMin { get; set; }
        public int FindMax { get; set; }
    }
}
