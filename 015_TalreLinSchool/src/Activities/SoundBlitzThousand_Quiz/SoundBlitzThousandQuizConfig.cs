/*
 * Quiz config: a random number range, or an equation for the robot to say.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.SoundBlitzThousand_Quiz
{
	public class SoundBlitzThousandQuizConfig : ActivityQuizConfig
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public string EquationToSay { get; set; }
    }
}
