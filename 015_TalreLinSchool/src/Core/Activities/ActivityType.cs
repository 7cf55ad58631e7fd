/*
 * Lists the activity kinds: sandbox, quiz and mini-game.
 */
namespace TalreLin.School.Core.Activities
{
    public enum ActivityType
    {
        Sandbox, Quiz, MiniGame
    }
}
