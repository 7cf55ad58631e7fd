/*
 * Holds the tunable settings for the counting-jump quiz: highest value, vertical jump range,
 * horizontal jump reach, platform count and random seed. The constructor's defaults are values up
 * to 10, vertical jumps from -5 to 5, a reach of 5, 30 platforms and seed 5.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.CountingJump_MiniGame
{
    public class CountingJumpQuizConfig : ActivityQuizConfig
    {
        public int ValueMax { get; set; }

        public int JumpYMin { get; set; }
        public int JumpYMax { get; set; }
        public int JumpXMax { get; set; }

        public int NbPlatform { get; set; }

        public int RandomSeed { get; set; }

        public CountingJumpQuizConfig() : base()
        {
            ValueMax = 10;
            JumpYMin = -5;
            JumpYMax = 5;
            JumpXMax = 5;

            NbPlatform = 30;
            RandomSeed = 5;
        }
    }
}
