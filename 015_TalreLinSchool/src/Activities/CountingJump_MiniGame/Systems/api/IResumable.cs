/*
 * Receives paired pause and resume calls, neither taking arguments.
 */
namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems.api
{
    public interface IResumable
    {
        void OnPause();
        void OnResume();
    }
}
