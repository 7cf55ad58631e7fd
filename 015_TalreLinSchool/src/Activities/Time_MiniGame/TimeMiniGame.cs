/*
 * Declares the time mini-game as an activity controller that adds no members of its own.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.Time_MiniGame
{
    public class TimeMiniGame : ActivityController
    {
    }
}
