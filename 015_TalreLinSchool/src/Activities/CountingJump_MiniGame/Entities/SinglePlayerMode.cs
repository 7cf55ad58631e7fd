/*
 * Lists two single-player modes, by height or by time.
 */
namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public enum SinglePlayerMode
    {
        Height, Time
    }
}
