/*
 * Lists two multiplayer modes: cooperative and competitive.
 */
namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public enum MultiPlayerMode
    {
        Cooperative, Competitive
    }
}
