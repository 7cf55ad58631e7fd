/*
 * Receives a reset call that takes no arguments and returns nothing.
 */
namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems.api
{
    public interface IResetable
    {
        void OnReset();
    }
}
